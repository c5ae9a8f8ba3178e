/*
 * Clones a diamond object under this container, strips the children of its "CapInstance1" child,
 * and moves the clone's start point from the 3D camera's view into the UI camera's space. It then
 * plays the clone's position, scale and alpha tweens. Every clone stays alive until the last
 * running position tween finishes, and then all of them are destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiamondCopy : MonoBehaviour
{
    static DiamondCopy m_instance;
    /// <summary>
    /// Number of clones whose position tween has not yet finished.
    /// </summary>
    private int m_copyCount;
    public Camera m_camrea;
    public Camera m_uiCamera;
    List<GameObject> m_list = new List<GameObject>();
    public static DiamondCopy Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// 复制产生钻石
    /// </summary>
    /// <param name="go"></param>
    public void copyDiamond(GameObject go)
    {
        GameObject ins = Object.Instantiate(go) as GameObject;
        Transform child = UIToolkits.FindComponent<Transform>(ins.transform, "CapInstance1");
        for (int i = 0; i < child.childCount; i++)
        {
            Object.Destroy(child.GetChild(i).gameObject);
        }

        ins.transform.parent = this.transform;  //把钻石的实例放在最后幕布上
        TweenPosition tp = ins.GetComponent<TweenPosition>();
        // A one-element array, so the conversion loop runs once, for the tween's start point.
        Vector3[] v3 = new Vector3[] { tp.from};

        for (int i = 0; i < v3.Length; i++)
        {
            // Source parent local space to world, then world to the 3D camera's viewport, then to
            // the UI camera's world space, then to this container's local space. Zeroing z puts
            // the result on the UI plane.
            v3[i] = go.transform.parent.TransformPoint(v3[i]);
            v3[i] = m_camrea.WorldToViewportPoint(v3[i]);
            v3[i] = m_uiCamera.ViewportToWorldPoint(v3[i]); //换摄像机
            v3[i] = this.transform.InverseTransformPoint(v3[i]); //从世界坐标到本地坐标
            v3[i].z = 0;
        }
        
        tp.from = v3[0];
        // The serialized end point is passed through InverseTransformPoint, so it is read as a
        // world position.
        tp.to = ins.transform.parent.InverseTransformPoint(tp.to);
        tp.ResetToBeginning();
        tp.Play();
        m_copyCount++;
        tp.AddOnFinished(onPlayOver);
        m_list.Add(ins);

        TweenScale ts = ins.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.Play(true);

        TweenAlpha ta = ins.GetComponentInChildren<TweenAlpha>();
        ta.ResetToBeginning();
        ta.Play(true);
    }

    /// <summary>
    /// Three clones launched together are all destroyed only when the third finishes; after two
    /// have finished, the count is 1 and nothing is cleared.
    /// </summary>
    public void onPlayOver()
    {
        m_copyCount--;       
        if (m_copyCount <= 0)
        {
            clear();
        }
    }

    public void clear()
    {
        for (int i = 0; i < m_list.Count; i++)
        {
            Object.Destroy(m_list[i]);
        }
        m_list.Clear();
    }

    void Awake()
    {
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
