/*
 * Defines level quests and converts them to and from Hashtable and ArrayList trees.
 * LevelQuestDatas holds one LevelQuestGroup per level, and each group holds that level's quests in
 * order. The order matters because a quest's index becomes its bit in the saved stars.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelQuest
{
    /// <summary>
    /// Indexed by the integer value of m_blockColor, so the entries follow that enum's values.
    /// </summary>
    public static string[] m_colorId = new string[]{
                    "Color_None",
                    "Color_Purple",
                    "Color_Green",
                    "Color_Blue",
                    "Color_Yellow",
                    "Color_Red",
                    "Color_Orange",
                    "Color_Cyan"};
    /// <summary>
    /// Indexed by the integer value of m_blockType in the same way.
    /// </summary>
    public static string[] m_typeId = new string[]{
                    "Type_Normal",
                    "Type_Plus",
                    "Type_Line",
                    "Type_Dir0",
                    "Type_Dir1",
                    "Type_Dir2",
                    "Type_Bomb",
                    "Type_EatAColor",
					"Type_WenXiang",
					"Type_Countdown",
					"Type_Cage",
					"Type_Ice",
					"Type_Rock",
					"Type_Chocolate",
					"Type_Nut",
                    "Type_Allspecial"};

    public ConditionType m_condition;
    public int m_conditionValue;
    public LevelQuestTargetType m_target;
    public CapsColor m_blockColor;
    public BlockType m_blockType;
    public int m_targetValue;
    public bool m_stopWhenSugerRush;
    public string m_icon;
    public string m_des;
    public int m_reward=10;

    /// <summary>
    /// Fills the tokens in the localized description: |l| with the condition value, |gc| with the
    /// color name, |gt| with the type name and |gn| with the target count.
    /// </summary>
    public string getDesText()
    {
        string text = Localization.Get(m_des);
        text = text.Replace("|l|", m_conditionValue.ToString());
        text = text.Replace("|gc|", Localization.Get(m_colorId[(int)m_blockColor]));
        string typeText = Localization.Get(m_typeId[(int)m_blockType]);
        // In English the type name gets a plural s when more than one is needed, so a target of 3
        // reads with an s.
        if (CapsAppLaugher.Instance.CurLanguage == Language.English && m_targetValue > 1)
        {
            typeText += "s";
        }
        text = text.Replace("|gt|", typeText);
        text = text.Replace("|gn|", m_targetValue.ToString());
        return text;

    }

    /// <summary>
    /// Stores enums as ints and the bool as 1 or 0, under short keys that fromJson reads back.
    /// </summary>
    public Hashtable toJson()
    {
        Hashtable ht = new Hashtable();
        ht["con"] = (int)m_condition;
        ht["conV"] = m_conditionValue;
        ht["tar"] = (int)m_target;
        ht["tarV"] = m_targetValue;
        ht["color"] = (int)m_blockColor;
        ht["type"] = (int)m_blockType;
        ht["suger"] = m_stopWhenSugerRush?1:0;
        ht["icon"] = m_icon;
        ht["des"] = m_des;
        ht["rew"] = m_reward;
        return ht;
    }

    /// <summary>
    /// Every key must be present and must hold an int wherever one is cast; a suger value other
    /// than 1 reads as false.
    /// </summary>
    public void fromJson(Hashtable ht)
    {
        m_condition = (ConditionType)(int)ht["con"];
        m_conditionValue = (int)ht["conV"];
        m_target = (LevelQuestTargetType)(int)ht["tar"];
        m_targetValue = (int)ht["tarV"];
        m_blockColor = (CapsColor)(int)ht["color"];
        m_blockType = (BlockType)(int)ht["type"];
        m_stopWhenSugerRush = (int)ht["suger"] == 1;
        m_icon = ht["icon"].ToString();
        m_des = ht["des"].ToString();
        m_reward = (int) ht["rew"];
    }
}

[System.Serializable]
public class LevelQuestGroup
{
    public LevelQuest[] m_quest;

    public ArrayList toJson()
    {
        ArrayList al = new ArrayList();
        for (int i = 0; i < m_quest.Length; i++)
        {
            al.Add(m_quest[i].toJson());
        }
        return al;
    }

    public void fromJson(ArrayList al)
    {
        // Replaces the array and keeps the list's order.
        m_quest = new LevelQuest[al.Count];
        for (int i = 0; i < al.Count; i++)
        {
            m_quest[i] = new LevelQuest();
            m_quest[i].fromJson((Hashtable)al[i]);
        }
    }
}



public class LevelQuestDatas : ScriptableObject {

    public LevelQuestGroup[] m_quests;

    public ArrayList toJson()
    {
        ArrayList al = new ArrayList();
        for (int i = 0; i < m_quests.Length; i++)
        {
            al.Add(m_quests[i].toJson());
        }
        return al;
    }

    public void fromJson(ArrayList al)
    {
        // Replaces the whole table; the list index is the level index used by the quest handler.
        m_quests = new LevelQuestGroup[al.Count];
        for (int i = 0; i < al.Count; i++)
        {
            m_quests[i] = new LevelQuestGroup();
            m_quests[i].fromJson((ArrayList)al[i]);
        }
    }
}
