/*
 * Maps level ranges to background prefabs; getLevelBGData returns the first entry whose inclusive
 * range holds the level, so 1 to 10 covers both 1 and 10, or null when no entry does.
 */
using UnityEngine;

[System.Serializable]
public class LevelBGData
{
    public int m_startLevel;
    public int m_endLevel;
    public GameObject m_perfab;  
}

public class LevelBGConfig : ScriptableObject {

    public LevelBGData[] m_datas;

    public LevelBGData getLevelBGData(int level)
    {
        for(int i=0;i<m_datas.Length;++i)
        {
            if(m_datas[i].m_startLevel<=level&&m_datas[i].m_endLevel>=level)
                return m_datas[i];
        }
        return null;
    }


}
