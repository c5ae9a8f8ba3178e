/*
 * Loads skill and ward tables from text resources into static lists and keeps per-skill progress
 * in m_Skills. It saves skill levels, steps and equipped slots through SaveDataInJson and player
 * prefs. Constructing the first instance sets Singleton, parses both tables in OnLoad, then copies
 * the saved "SkillsData" levels, or zeros, into m_Skills; constructing a second one throws.
 * GetSkillConfig finds a DataSkill row in m_Configs by name and level with a linear search. The
 * array helpers index m_Skills from 0 to 12, so the Skills table must produce at least 13
 * statuses. IsSkillEffecting checks the equipped slot, the skill level and a per-skill roll before
 * showing the skill effect window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One row of the ward table. List position is the ward level; SkillPanelTutorial reads m_time at
/// the player's ward level as the heart interval.
/// </summary>
public class WardConfig
{
    public int m_moon;
    public int m_time;
}

public class SkillManager 
{
    /// <summary>
    /// Thirteen saved skill levels, filled only by the constructor.
    /// </summary>
    private int[] m_skillsDataArray;

    /// <summary>
    /// These lists are static, so only the first instance's OnLoad fills them; they are never
    /// cleared here.
    /// </summary>
    public static List<DataSkill> m_Configs = new List<DataSkill>();
    public static List<SkillStatus> m_Skills = new List<SkillStatus>();

    public static List<WardConfig> m_wardConfigs = new List<WardConfig>();

    public static SkillManager Singleton
    {
        get;
        private set;
    }

    /// <summary>
    /// Levels below 1 are clamped to 1, so callers pass 0 to get a skill's first-level row. Returns
    /// the first row whose name and level both match, or null.
    /// </summary>
    public static DataSkill GetSkillConfig(string skName, int lvl)
    {
        lvl = Mathf.Max(1, lvl);
        if (skName == "SK_Invalid")
        {
            return null;
        }
        foreach (DataSkill skill in m_Configs)
        {
            if (skName == skill.m_Name && lvl == skill.m_skLvl)
            {
                return skill;
            }
        }
        return null;
    }

    public int getSkillAlertNum()
    {
        int result = 0;
        for(int i=0; i<m_Skills.Count; i++)
        {
            SkillStatus ss = m_Skills[i];
            DataSkill ds = GetSkillConfig(ss.m_skName, 0);
            // Counts skills still at level 0 whose first-level unlock stage equals the last
            // available stage, and only once more than 35 stages are available. Example: with 40
            // available, a skill unlocking at 39 counts.
            if(GlobalVars.AvailabeStageCount>35 && ss.m_curLevel==0 && ds.m_LevelToUnlock==GlobalVars.AvailabeStageCount-1)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Total moon scraps spent across every skill's bought levels.
    /// </summary>
    public int changeSkillsToMoon()
    {
        int result = 0;
        for (int i = 0; i < m_Skills.Count; i++)
        {
            result += changeSkillToMoon(i);
        }
        return result;
    }

    public bool isSkillUnlock(SkillStatus ss)
    {
        DataSkill ds = GetSkillConfig(ss.m_skName, ss.m_curLevel);
        // Looks up the row for the current level; because of the clamp, a level-0 skill uses its
        // level-1 row.
        return  ds.m_LevelToUnlock < GlobalVars.AvailabeStageCount;
    }

    int changeSkillToMoon(int skill)
    {
        int level = m_Skills[skill].m_curLevel;
        int result = 0;
        // Adds each bought level's cost, skipping levels with no row. Example: level 3 with costs
        // 10, 20 and 40 gives 70.
        for (int i = 1; i <= level; i++)
        {
            DataSkill d = GetSkillConfig(m_Skills[skill].m_skill_id.ToString(), i);
            if(d!=null)
            result += d.m_NeedMoonScrap;
        }

        return result;
    }

    public void loadFromSave()
    {
        InitSkillStatusArray();
        // Also restores the player's ward level from the "ward" key.
        GlobalVars.m_Player.m_curLevel = SaveDataInJson.Instance.GetInt("ward");
    }

	// Use this for initialization
	void OnLoad () {
        // Each non-empty row becomes one DataSkill; any line containing "//" anywhere is skipped.
        // Columns in order: 0 id and name, 1 description, 2 effect, 3 level, 4 data, 5 moon cost,
        // 6 random fix value, 7 unlock stage, 8 sort order, 9 visible flag (1 means visible).
        // Column 0 must parse as a SkillType name and the numeric columns must parse, or the parse
        // calls throw.
        string content = ResourceManager.Singleton.LoadTextFile("Skills");
        StringReader reader = new StringReader(content);
        string line = string.Empty;
        line = reader.ReadLine();
        bool hasStatus = false;
        while (line != null)
        {
            if (line.Contains("//"))
            {
                line = reader.ReadLine();
                continue;
            }
            if (string.IsNullOrEmpty(line))
            {
                line = reader.ReadLine();
                continue;
            }
            string[] strs = ResourceManager.loadTextDataFromString(line);
            if (strs.Length > 0)
            {
                DataSkill config = new DataSkill();
                config.m_visible = int.Parse(strs[9])==1;
                config.m_skill_id = (SkillType)System.Enum.Parse(typeof(SkillType), strs[0]);
                // Only the first row seen for each skill id creates a SkillStatus; hasStatus is
                // reset after every line so each row is checked on its own.
                foreach (SkillStatus skill in m_Skills)
                {
                    if (skill.m_skill_id == config.m_skill_id)
                    {
                        hasStatus = true;
                    }
                }
                if (!hasStatus)
                {
                    SkillStatus status = new SkillStatus();
                    status.m_skill_id = config.m_skill_id;
                    status.m_skName = strs[0];
                    m_Skills.Add(status);
                    hasStatus = false;
                }
                config.m_Name = strs[0];
                config.m_skDes = strs[1];
                config.m_skEffect = strs[2];
                config.m_skLvl = Convert.ToInt32(strs[3]);
                config.m_Data = float.Parse(strs[4]);
                config.m_NeedMoonScrap = int.Parse(strs[5]);
                config.m_RandomFixValue = int.Parse(strs[6]);
                config.m_LevelToUnlock = int.Parse(strs[7]);
                config.m_sortNum = int.Parse(strs[8]);
                m_Configs.Add(config);
            }
            line = reader.ReadLine();
            hasStatus = false;
        }
        reader.Close();

        // Ward rows give the time from column 1 and the moon value from column 2, appended in file
        // order.
        string content2 = ResourceManager.Singleton.LoadTextFile("The Ward");
        reader = new StringReader(content2);
        line = reader.ReadLine();
        while (line != null)
        {
            if (line.Contains("//"))
            {
                line = reader.ReadLine();
                continue;
            }
            if (string.IsNullOrEmpty(line))
            {
                line = reader.ReadLine();
                continue;
            }
            string[] strs = ResourceManager.loadTextDataFromString(line);
            if (strs.Length > 0)
            {
                WardConfig config = new WardConfig();
                config.m_moon = int.Parse(strs[2]);
                config.m_time = int.Parse(strs[1]);
                m_wardConfigs.Add(config);
            }
            line = reader.ReadLine();
        }
        reader.Close();
    }

    /// <summary>
    /// OnLoad must run before ArrayToSkillsStatus, because that method indexes the m_Skills entries
    /// that OnLoad creates.
    /// </summary>
    public SkillManager()
    {
        if (Singleton == null)
        {
            Singleton = this;
            OnLoad();
            m_skillsDataArray = new int[13];
            if (!SaveDataInJson.Instance.HasKeyArray("SkillsData"))
            {
                for (int i = 0; i < 13; i++)
                {
                    m_skillsDataArray[i] = 0;
                }
                ArrayToSkillsStatus(m_skillsDataArray);
            }
            else
            {
                // Reads exactly 13 saved levels, one per m_Skills position.
                m_skillsDataArray = SaveDataInJson.Instance.GetIntArray("SkillsData", "ArkEncodingIntArrayData", 13);
                ArrayToSkillsStatus(m_skillsDataArray);
            }
        }
        else 
        {
            throw new Exception();
        }
    }

    public SkillType intToSkillTypeEnum(int skillInt)
    {
        // Values above 13 map to SK_Invalid; anything else is cast straight to SkillType.
        if (skillInt > 13)
        {
            Debug.Log("=========intToSkillTypeEnum:" + skillInt);
            return SkillType.SK_Invalid;
        }
        return (SkillType)System.Enum.ToObject(typeof(SkillType), skillInt);
    }

    /// <summary>
    /// Without saved data, each of the 13 statuses is reset to id i+1 at level 0, its next cost is
    /// taken from the level-1 row, and zeros are saved. With saved data, the next cost comes from
    /// the row for level+1; at the top level no row exists, so m_curNextMoonScrap keeps its
    /// previous value.
    /// </summary>
    public void InitSkillStatusArray()
    {
        int[] dataArr = new int[13];

        if (!SaveDataInJson.Instance.HasKeyArray("SkillsData"))
        {
            for (int i = 0; i < 13; i++)
            {
                m_Skills[i].m_skill_id = (SkillType)(i + 1);
                m_Skills[i].m_skName = ((SkillType)(i + 1)).ToString();
                m_Skills[i].m_curLevel = 0;
                m_Skills[i].m_curNextMoonScrap = GetSkillConfig(intToSkillTypeEnum(i + 1).ToString(), 1).m_NeedMoonScrap;
                dataArr[i] = 0;
            }
            Singleton.SaveToSkillData(dataArr);
        }
        else
        {
            dataArr = SaveDataInJson.Instance.GetIntArray("SkillsData", "ArkEncodingIntArrayData", 13);
            for (int i = 0; i < 13; i++)
            {
                m_Skills[i].m_curLevel = dataArr[i];
                m_Skills[i].m_skill_id = (SkillType)(i + 1);
                m_Skills[i].m_skName = ((SkillType)(i + 1)).ToString();
                DataSkill ds = GetSkillConfig(m_Skills[i].m_skName, m_Skills[i].m_curLevel + 1);
                if(ds !=null)
                {
                    m_Skills[i].m_curNextMoonScrap = ds.m_NeedMoonScrap;
                }
            }
        }
       

    }

    /// <summary>
    /// Counts level rows 1 through 14 in order while Exp reaches each row's m_skLvl, and returns at
    /// the first row it does not reach; missing rows are skipped. Example: Exp 2 with rows at
    /// levels 1, 2 and 3 gives 2.
    /// </summary>
    public int CalcSkillLevel(int Exp, string iSkill)
    {
        int level = 0;
        DataSkill data;
        for (int i = 0; i <= 13; i++)
        {
            data = GetSkillConfig(iSkill, i + 1);
            if (data != null)
            {
                if (Exp - data.m_skLvl >= 0)
                {
                    level++;
                }
                else
                {
                    return level;
                }
            }
        }

        return level;
    }

    public static bool IsSkillEffecting(SkillType t, bool skill_is_in_game = true)
    {
        #region 检查本关卡 有没有携带此技能
        // mNeedCheckSkill is cleared once a skill fires, so later in-game checks return false
        // until something sets it again.
        if (skill_is_in_game && !GameLogic.Singleton.mNeedCheckSkill) return false;
        bool try_activate = false;
        bool is_equipped = false;
        foreach (SkillType skill in GlobalVars.m_Player.m_SkillSlot)
        {
            if (skill == t)
            {
                is_equipped = true;
                break;
            }
        }

        if (!is_equipped) return false;
        #endregion

        #region 技能有没有升级,等级大于0并且。。。
        SkillStatus ss = GetSkill(t);
        if (ss == null || ss.m_curLevel == 0) return false;
        #endregion

        bool is_occur = ss.IsOccur();
        // Most skills fire only when IsOccur succeeds; Charity and FirstShot fire whenever they
        // are equipped and levelled; any other type never fires.
        switch (t)
        {
            case SkillType.AddLinear:
            case SkillType.BonusExp:
            case SkillType.BonusMoonScrap:
            case SkillType.AddBomb:
            case SkillType.Retreat:
            case SkillType.ShockBomb:
            case SkillType.MedicRainbow:
            case SkillType.BonusScore:
            case SkillType.SuperLinear:
            case SkillType.SuperBomb:
            case SkillType.AddRainbow:
                try_activate = is_occur;
                break;
            case SkillType.Charity:
            case SkillType.FirstShot:
                try_activate = true;
                break;

            default:
                try_activate = false;
                break;
        }

        if (try_activate)
        {
            Debug.Log("=============Set Execute skill " + t.ToString());
            UIWindowManager.Singleton.GetUIWindow<UISkillEffect>().SetData(t);
            UIWindowManager.Singleton.GetUIWindow<UISkillEffect>().ShowWindow();
            GameLogic.Singleton.mNeedCheckSkill = false;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only the first m_AvailableSlotNum slots are checked; locked slots are ignored.
    /// </summary>
    public bool hasEmpty()
    {
        for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
        {
            if (GlobalVars.m_Player.m_SkillSlot[i] == SkillType.SK_Invalid)
            {
                return true;
            }
        }
        return false;
    }

    public bool isEquipped(SkillType t)
    {
        for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
        {
           if(GlobalVars.m_Player.m_SkillSlot[i] == t)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unequips any slotted skill whose first-level row is marked not visible.
    /// </summary>
    public void checkSlot()
    {
        for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
        {
            if (GlobalVars.m_Player.m_SkillSlot[i] != SkillType.SK_Invalid)
            {
                DataSkill d = GetSkillConfig(GlobalVars.m_Player.m_SkillSlot[i].ToString(), 0);
                if (!d.m_visible)
                {
                    GlobalVars.m_Player.m_SkillSlot[i] = SkillType.SK_Invalid;
                }
            }
        }

    }

    /// <summary>
    /// Three entries. SaveCurSkillSlot writes all three, so slots beyond m_AvailableSlotNum keep
    /// whatever values the array last held.
    /// </summary>
    int[] tempSlotArray = new int[3];

    public void SaveCurSkillSlot()
    {
        for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
        {
            tempSlotArray[i] = (int)GlobalVars.m_Player.m_SkillSlot[i];
        }
        SaveDataInJson.Instance.SetIntArray("SkillSlot", tempSlotArray);
    }

    //必须保证在Load Anti Cheat 值之后使用
    public void LoadCurSkillSlot()
    {
        // Reads three saved slots but restores only the unlocked ones.
        tempSlotArray = SaveDataInJson.Instance.GetIntArray("SkillSlot", "ArkEncodingIntArrayData", 3);
        for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
        {
            GlobalVars.m_Player.m_SkillSlot[i] = (SkillType)tempSlotArray[i];
        }
    }

    public void SaveCurSkillsData()
    {
        Singleton.SaveToSkillData(SkillsStatusToArray());
    }

    public static SkillStatus GetSkill(SkillType t)
    {
        foreach (SkillStatus skill in m_Skills)
        {
            if (skill.m_skill_id == t) return skill;
        }
        return null;
    }

    /// <summary>
    /// m_Skills position i becomes array entry i, matching the id i+1 mapping set in
    /// InitSkillStatusArray.
    /// </summary>
    public int[] SkillsStatusToArray()
    {
        int[] ret = new int[13];
        
        for (int i = 0; i < 13; i++)
        {
            ret[i] = m_Skills[i].m_curLevel;
        }
        return ret;
    }

    public void ArrayToSkillsStatus(int[] skillsArray)
    {
        for (int i = 0; i < 13; i++)
        {
            m_Skills[i].m_curLevel = skillsArray[i];
        }
    }

    /// <summary>
    /// Steps are kept in player prefs under "sstep", apart from the JSON save data.
    /// </summary>
    public void SaveSkillsStep()
    {
        int[] steps = new int[13];
        for(int i=0; i<13; i++)
        {
            steps[i] = m_Skills[i].GetStep();
        }
        Utils.SetPlayerPerfsIntArray("sstep", steps);
    }

    public void LoadSkillStep()
    {
        int[] steps = Utils.GetPlayerPrefsIntArray("sstep");
        // If nothing was saved, the steps stay unchanged; a shorter saved array updates only its
        // first entries.
        if (steps == null) return;
        for (int i = 0; i < 13; i++)
        {
            if (i < steps.Length)
            {
                m_Skills[i].SetStep(steps[i]);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Saving levels always saves the steps as well.
    /// </summary>
    public void SaveToSkillData(int[] skill_data)
    {
        SaveDataInJson.Instance.SetIntArray("SkillsData", skill_data);
        SaveSkillsStep();
    }
}
