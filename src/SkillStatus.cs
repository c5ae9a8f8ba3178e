using UnityEngine;

/// <summary>
/// The player's state of one skill. Each missed activation roll raises the next roll's odds by
/// the level's random-fix value (in percent); a hit resets the count.
/// </summary>
public class SkillStatus
{
    public SkillType m_skill_id;
    public string m_skName;
    public int m_curLevel;
    public int m_curNextMoonScrap;
    public bool m_isLevelUp;

    private int m_step;

    public float GetData(bool next)
    {
        DataSkill data = SkillManager.GetSkillConfig(m_skName, next ? m_curLevel + 1 : m_curLevel);
        if (data == null)
        {
            return 0;
        }
        return data.m_Data;
    }

    /// <summary>
    /// Called after m_curLevel has been raised.
    /// </summary>
    public void LevelUp()
    {
        DataSkill next = SkillManager.GetSkillConfig(m_skName, m_curLevel + 1);
        m_curNextMoonScrap = next != null ? next.m_NeedMoonScrap : 0;
        RefreshStep(true);
    }

    public int GetStep()
    {
        return m_step;
    }

    public void SetStep(int step)
    {
        m_step = step;
    }

    public void RefreshStep(bool occur)
    {
        if (occur)
        {
            m_step = 0;
        }
        else
        {
            m_step++;
        }
    }

    public bool IsOccur()
    {
        DataSkill data = SkillManager.GetSkillConfig(m_skName, m_curLevel);
        if (data == null)
        {
            return false;
        }
        float rate = data.m_Data + m_step * data.m_RandomFixValue / 100f;
        bool occur = Random.Range(0f, 1f) < rate;
        RefreshStep(occur);
        SkillManager.Singleton.SaveSkillsStep();
        return occur;
    }
}
