/// <summary>
/// One row of the Skills table: a skill at one level.
/// </summary>
public class DataSkill
{
    public SkillType m_skill_id;
    public string m_Name;
    public string m_skDes;
    public string m_skEffect;
    public int m_skLvl;
    public float m_Data;
    public int m_NeedMoonScrap;
    public int m_RandomFixValue;
    public int m_LevelToUnlock;
    public int m_sortNum;
    public bool m_visible;
}
