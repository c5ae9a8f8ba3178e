/*
 * Keeps one background instance under this object and replaces it when a new level maps to a
 * different prefab; the static Instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class GameBgController : MonoBehaviour {

    private static GameBgController m_instance;
    private GameObject m_lastPrefab;
    private GameObject m_bg;
    private int m_lastLevel = -1;
    public static GameBgController Instance
    {
        get { return m_instance; }
    }
    public void changeBg(int level)
    {
        if(m_lastLevel == level)return;
        m_lastLevel=level;
        LevelBGData data = DataManager.Instance.m_levelBg.getLevelBGData(level);
        // Levels that share a prefab keep the existing instance instead of rebuilding it.
        if(m_lastPrefab==data.m_perfab)return;
        m_lastPrefab=data.m_perfab;
        if(m_bg!=null)Object.Destroy(m_bg);
        m_bg = Object.Instantiate(data.m_perfab) as GameObject;
        m_bg.transform.parent=transform;
        m_bg.transform.localPosition=Vector3.zero;
        m_bg.transform.localScale=Vector3.one;
    }

    void Awake()
    {
        m_instance = this;
    }
    void OnDestroy()
    {
        m_instance = null;
    }
    void Start() { }

    void Update() { }
}
