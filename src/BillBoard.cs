/*
 * Each LateUpdate turns this object so its local -z points back along the view direction of the
 * camera named Camera3D, which is found once in Awake, and copies the same local rotation to every
 * transform in m_trans. The direction is taken in the parent's space with its x part removed, so
 * the turn is only about the parent's x axis.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{

    private Camera m_camera;
    private Transform m_tran;
    public Transform[] m_trans;
    void Awake()
    {
        foreach (Camera camera in Camera.allCameras)
        {
            if (camera.gameObject.name == "Camera3D")
            {
                m_camera = camera;
                break;
            }
        }
        m_tran = transform;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        Vector3 vRet = new Vector3(0, 0, 1);
        vRet = m_camera.transform.TransformDirection(vRet);
        vRet = m_tran.parent.InverseTransformDirection(vRet);
        vRet.x = 0;
        vRet = -vRet;

        Vector3 vDefault = new Vector3(0, 0, -1);

        Quaternion quaternion = Quaternion.FromToRotation(vDefault, vRet);
        m_tran.localRotation = quaternion;

        for (int i = 0; i < m_trans.Length; i++)
        {
            m_trans[i].localRotation = quaternion;
        }
    }
}
