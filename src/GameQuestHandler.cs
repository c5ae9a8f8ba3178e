using UnityEngine;
using System.Collections.Generic;

public class GameQuestHandler : MonoBehaviour {



    private static GameQuestHandler m_instance;
    public static GameQuestHandler Instance
    {
        get
        {
            return m_instance;
        }
    }

    private bool m_enable = false;

    private List<GameQuestCheck> m_checkList=new List<GameQuestCheck>();
    public List<GameQuestCheck> CheckList
    {
        get
        {
            return m_checkList;
        }
    }
    private Dictionary<GameEventType, HashSet<GameQuestCheck>> m_eventMap = new Dictionary<GameEventType, HashSet<GameQuestCheck>>();

    void Awake()
    {
        m_instance = this;
    }
    void OnDestroy()
    {
        m_instance = null;
    }

    public void init(int level)
    {
    }

    public static BlockType getBlockType(TSpecialBlock sb)
    {
        int i = (int)sb;
        if (i >= 2)
        {
            i += 1;
        }
        return (BlockType)i;
    }
    public static CapsColor getBlockColor(TBlockColor c)
    {
        int i = (int)c;
        if (i >= 8)
        {
            return CapsColor.EColor_None;
        }
        else
        {
            return (CapsColor)i;
        }

    }

	// Use this for initialization
	void Start () {
	
	}

    public void setQuestTips(UISprite[] icons)
    {
        for (int j = 0; j < m_checkList.Count; j++)
        {
            string sp = "Quest_Star";
            if (m_checkList[j].m_state == -1)
            {
                sp = "Quest_StarOFF";
            }
            else if (m_checkList[j].m_state == 1)
            {
                sp = "Quest_StarON";
            }
            icons[j].spriteName = sp;
        }
    }
	
    public void onEvent(GameEventType type, params object[] datas)
    {
    }

    public void save(int level)
    {
    }


	public void gameUpdate()
	{
	}
}
