/*
 * Shows one skill as an icon in the skill list. The icon carries a level label or unlock
 * requirement, a red dot when an upgrade is affordable, a lock and an equipped flag. Clicks are
 * handed to the owning UISkill panel.
 */
using UnityEngine;

public class UISkillIconCell : MonoBehaviour {

    public UILabel m_level;
    public UISprite m_icon;
    public UISprite m_redpoint;
    public UIForwardEvents m_event;
    public GameObject m_lock;
    public UITweener m_newTween;
    public GameObject m_equipFlag;
    public GameObject m_highLight;
    
    [HideInInspector]
    public UISkill m_skillPanel;
    public SkillStatus SkillData { get; set; }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Also writes ss.m_isLevelUp, so any code holding the same status can read the affordability
    /// result. The red dot needs a next-level config whose cost is no greater than the anti-cheat
    /// moon coin value, so a cost of 50 with 50 held shows it.
    /// </summary>
    public void setup(SkillStatus ss, GameObject target)
    {
        SkillData = ss;
        m_icon.spriteName = "Skill_" + ss.m_skName;
        m_newTween.enabled = false;

        if (SkillManager.Singleton.isSkillUnlock(ss))
        {
            DataSkill nextConfig = SkillManager.GetSkillConfig(ss.m_skName, ss.m_curLevel + 1);
            if (nextConfig != null && nextConfig.m_NeedMoonScrap <= SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0))
            {
                m_redpoint.enabled = true;
                ss.m_isLevelUp = true;
            }
            else
            {
                m_redpoint.enabled = false;
                ss.m_isLevelUp = false;
            }
            m_level.text = Localization.Get("SkillLevel_" + ss.m_curLevel);
            m_lock.SetActive(false);
            // The new-skill tween plays only for an unlocked skill still at level 0. Locked skills
            // keep it off, as set at the start of setup.
            m_newTween.enabled = ss.m_curLevel == 0;
            if (ss.m_curLevel != 0)
                m_level.alpha = 1;
        }
        else 
        {
            m_redpoint.enabled = false;
            ss.m_isLevelUp = false;
            DataSkill ds = SkillManager.GetSkillConfig(ss.m_skName, 1);
            // Locked icons show the stage from the level-1 config in place of a level.
            m_level.text = string.Format(Localization.Get("UI_SkillUnlockStage"), ds.m_LevelToUnlock);
            m_lock.SetActive(true);
        }

        // The forwarded events of this icon go to target.
        m_event.target = target;
        m_equipFlag.SetActive(SkillManager.Singleton.isEquipped(ss.m_skill_id));
    }

    public void onClick()
    {
        m_skillPanel.onSelectCell(this);
    }
}
