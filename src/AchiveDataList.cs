/*
 * Defines achievement tiers grouped by AchievementType, indexes the groups by type in init, and
 * then turns the weichat and FaceBook groups on or off according to which payment components are
 * enabled. init must run before RefreshEnable or any use of m_dict, which stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AchiveData
{
    public string m_title;
    public string m_des;
    public string m_rewardId;
    public int m_rewardNum;
    public int m_targetNum;
}

[Serializable]
public class AchiveGroup
{
    public AchievementType m_type;
    public bool m_showProcess;
    public int m_order;
    public bool m_isActive;
    public AchiveData[] m_datas;
    /// <summary>
    /// Returns the highest tier index whose m_targetNum is not above target; with ascending targets
    /// 5, 10, 20, target 12 returns 1, target 3 returns -1 and target 25 returns 2.
    /// </summary>
    public int getLevelFromTarget(int target)
    {
        int res = m_datas.Length - 1;
        for (int i = 0; i < m_datas.Length; i++)
        {
            if (target < m_datas[i].m_targetNum)
            {
                res = i - 1;
                break;
            }
        }
        return res;
    }
}

public class AchiveDataList : ScriptableObject
{
    public AchiveGroup[] m_groups;
    public Dictionary<AchievementType, AchiveGroup> m_dict;
    public void init()
    {
        m_dict = new Dictionary<AchievementType, AchiveGroup>();
        for (int i = 0; i < m_groups.Length; i++)
        {
            // Add throws if two groups share the same type.
            m_dict.Add(m_groups[i].m_type, m_groups[i]);
        }
        RefreshEnable();
    }

    /// <summary>
    /// 刷新下当前的可用项
    /// </summary>
    public void RefreshEnable()
    {
        if (PayVerification.IsEnable() == true)
        {
            m_dict[AchievementType.weichat].m_isActive = true;
            m_dict[AchievementType.FaceBook].m_isActive = false;
        }
        else
        {
            m_dict[AchievementType.weichat].m_isActive = false;
            m_dict[AchievementType.FaceBook].m_isActive = true;
        }

        // Checked last so that an enabled ZalsaRixSDK overrides the branch above and deactivates
        // both groups.
        if (ZalsaRixSDK.IsEnable() == true)
        {
            m_dict[AchievementType.weichat].m_isActive = false;
            m_dict[AchievementType.FaceBook].m_isActive = false;
        }
    }
}
