/*
 * Shows a pointer on the map that leads the player into the skill screen for the pending tutorial
 * step. startTouturial shows it only in the map flow and when checkFtue passes. That means step 0
 * or 1 with at least m_upgradeLevel stages and the ward at level 0, or step 2 with at least
 * m_skillLevel stages and AddLinear at level 0. Clicking opens the skill UI from the button's
 * transform and hides the pointer.
 */
using UnityEngine;

public class SkillToturialUI : MonoBehaviour {
    public Transform m_startHand;
    public GameObject m_skillBtn;
    public UILabel m_textLabel;
    public int m_upgradeLevel = 20;
    public int m_skillLevel = 35;

    public bool IsShow
    {
        get;
        set;
    }

    void Awake()
    {
        m_startHand.transform.position = m_skillBtn.transform.position;
        // The inspector value is replaced by the global setting when the object wakes.
        m_upgradeLevel = GlobalVars.SkillToturialUI_m_upgradeLevel;
    }

    public void setup(Vector3 v)
    {
        m_startHand.localPosition = v;
    }

    bool checkFtue0()
    {
        if(GlobalVars.AvailabeStageCount < m_upgradeLevel)
        {
            return false;
        }
        if (GlobalVars.m_Player.m_curLevel > 0)
        {
            return false;
        }

        return true;
    }

    bool checkFtue1()
    {
        if (GlobalVars.AvailabeStageCount < m_skillLevel)
        {
            return false;
        }

        SkillStatus ss = SkillManager.GetSkill(SkillType.AddLinear);
        if (ss.m_curLevel > 0)
        {
            return false;
        }

        return true;
    }

    public bool checkFtue()
    {
        int step = SaveDataInJson.Instance.GetInt("skillFtue");
        if (step == 0 || step == 1)
        {
            if (!checkFtue0())
            {
                return false;
            }
            m_textLabel.text = Localization.Get("FTUE_Ward_1");
        }
        else if (step == 2)
        {
            if (!checkFtue1())
            {
                return false;
            }
            m_textLabel.text = Localization.Get("FTUE_Skill_1");
        }
        else
        {
            return false;
        }

        return true;
    }

    public void startTouturial()
    {
        // Cleared first, so any early return leaves it false.
        IsShow = false;
        if (GlobalVars.CurAppFlow != TAppFlow.Map)
        {
            return;
        }
        if (checkFtue())
        {
            IsShow = true;
            // Also marks the map as showing a tutorial and hides its help particle.
            MapController.Instance.IsTutorialShowing = true;
            MapController.Instance.m_helpParticle.SetActive(false);
            gameObject.SetActive(true);
        }
    }

    public void finishToturial() 
    {
        IsShow = false;
        gameObject.SetActive(false);
        m_startHand.gameObject.SetActive(false);
    }

    public void onClick()
    {
        UISkill.Instance.show(m_skillBtn.transform);
        // Clears both global callbacks before handing over to the skill UI.
        GlobalVars.OnCancelFunc = null;
        GlobalVars.OnPurchaseFunc = null;
        finishToturial();
    }
}
