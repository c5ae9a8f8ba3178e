/*
 * Runs the quests of the current stage. init builds one GameQuestCheck per quest of the level and
 * maps each event type to the checks that listen for it. onEvent forwards events through that map,
 * gameUpdate polls every check, and save settles and stores the results. When the level has no
 * quest group, m_enable stays false and every later call does nothing; Instance is set in Awake
 * and cleared in OnDestroy.
 */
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
        // Clearing first lets init be called again for a new stage without keeping old checks.
        m_checkList.Clear();
        m_eventMap.Clear();
        // Stages past the quest table have no quests.
        m_enable = level < DataManager.Instance.m_levelQuests.m_quests.Length;
        if (!m_enable)
        {
            return;
        }
        LevelQuestGroup group = DataManager.Instance.m_levelQuests.m_quests[level];
        for (int i = 0; i < group.m_quest.Length; i++)
        {
            GameQuestCheck check = new GameQuestCheck(group.m_quest[i]);
            // Flags quests already done in saved progress so that save does not pay their reward
            // again.
            check.m_hasFinishBefore = GlobalVars.isLevelQuestFinish(level, i);
            m_checkList.Add(check);
            foreach (GameEventType type in check.getListenedEvent())
            {
                if (!m_eventMap.ContainsKey(type))
                {
                    // A check that listens for several events is added to the set of each one.
                    m_eventMap[type] = new HashSet<GameQuestCheck>();
                }
                m_eventMap[type].Add(check);
            }
        }
    }

    /// <summary>
    /// Converts a TSpecialBlock to a BlockType by skipping the BlockType value 2: values 0 and 1
    /// map unchanged, 2 becomes 3 and 3 becomes 4.
    /// </summary>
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
        // Color values from 8 up map to EColor_None; lower values are cast directly.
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

    /// <summary>
    /// Sets one star sprite per quest according to its state, so icons needs at least as many
    /// entries as there are quests.
    /// </summary>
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
        if (!m_enable)
        {
            return;
        }
        // The end bonus ends the quests that may not count it.
        if (type == GameEventType.sugerRush)
        {
            // The rush is not routed through the event map; it only closes the quests marked
            // m_stopWhenSugerRush, which then count as failed.
            foreach (GameQuestCheck check in m_checkList)
            {
                if (check.m_data.m_stopWhenSugerRush)
                {
                    check.stop();
                }
            }
            return;
        }
        HashSet<GameQuestCheck> checks;
        if (m_eventMap.TryGetValue(type, out checks))
        {
            foreach (GameQuestCheck check in checks)
            {
                check.receiveEvent(type, datas);
            }
        }
    }

    /// <summary>
    /// End of the stage: quests still open have failed; the done ones are kept as bits of
    /// GlobalVars.StageQuestStarArray[level], and those done for the first time pay their reward.
    /// </summary>
    public void save(int level)
    {
        if (!m_enable)
        {
            return;
        }
        for (int i = 0; i < m_checkList.Count; i++)
        {
            m_checkList[i].stop();
            if (m_checkList[i].m_state == 1)
            {
                // Quest i sets bit i: finishing quests 0 and 2 adds 5 to the stored value.
                GlobalVars.StageQuestStarArray[level] |= 1 << i;
                if (!m_checkList[i].m_hasFinishBefore)
                {
                    DataManager.Instance.addGold(m_checkList[i].m_data.m_reward);
                    DataManager.Instance.addLocalGold(m_checkList[i].m_data.m_reward);
                }
            }
        }
        // Writes the whole star array, then saves the file.
        SaveDataInJson.Instance.SetIntArray("qeustStars", GlobalVars.StageQuestStarArray);
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
    }


	public void gameUpdate()
	{
		if (!m_enable)
		{
			return;
		}
		// Polls each check so that time limits and score targets are tested every frame.
		foreach (GameQuestCheck check in m_checkList)
		{
			check.update();
		}
	}
}
