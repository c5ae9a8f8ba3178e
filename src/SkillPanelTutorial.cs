/*
 * Runs the first-time tutorial on the skill screen, driven by the saved "skillFtue" step. At step
 * 0 the moon panel grants m_wardMoon coins and moves the step to 1. At step 1, upgrading the ward
 * sets the ward to level 1 and the step to 2. At step 2 the player upgrades and equips AddLinear;
 * while m_showMoreMoon is set, the counter shows m_skillMoon extra coins that are never added to
 * the saved value. Each finish calls startTutorial again, so the next pending step starts at once,
 * or the panel closes when no step is left.
 */
using UnityEngine;
using System.Collections;

public class SkillPanelTutorial : MonoBehaviour {
    public MoonTutorialPanel m_moonPanel;
    /// <summary>
    /// A display-only bonus shown on the counter during the skill step.
    /// </summary>
    public int m_skillMoon = 200;
    /// <summary>
    /// Actually added to the saved moonCoin value in onFinishMoon at step 0.
    /// </summary>
    public int m_wardMoon;
    public UILabel m_moonCount;
    public GameObject m_wardAnchor;
    public GameObject m_skillAnchor;
    public GameObject m_upgradeWardTip;
    public UILabel m_bottomTip;
    public GameObject m_beforeMoonAnchor;
    public GameObject m_afterMoonAnchor;
    public GameObject m_upgradeAnchor;
    public GameObject m_mask;
    public GameObject m_cellBtn;
    public GameObject m_equipBtn;
    public GameObject m_upgradeBtn;
    public GameObject m_endBtn;
    public GameObject m_quitPointer;
    public GameObject m_closeCellAnchor;
    public GameObject m_quitAnchor;
    public Transform m_hand;
    public UITweener m_moonTween;
    public float m_moveTime;
    public float m_equipTime;
    public float m_upgradeTime;
    public float m_upgradeWardTime;
    public float m_waitTime;
    public float m_tutorialShowTime = 0.5f;
    public Color m_maskColor;
    public UISprite[] m_maskSprites;
    private int m_clickCount;
    private bool m_showMoreMoon;

    public bool IsShow
    {
        get;
        set;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Recomputed every frame from the saved coin value, plus the display bonus while the skill
        // step shows it.
        m_moonCount.text = (SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0) + (m_showMoreMoon ? m_skillMoon : 0)).ToString();
	}

    /// <summary>
    /// Returns false and leaves the panel hidden when the step is beyond 2 or the step's goal is
    /// already met. A ward above level 0 moves the step to 2, and AddLinear above level 0 moves it
    /// to 3. Step 2 also waits until the available stages reach the map's m_skillLevel.
    /// </summary>
    public bool startTutorial()
    {
        m_quitPointer.SetActive(false);
        // Hiding first means every early return leaves the panel inactive.
        gameObject.SetActive(false);

        int step = SaveDataInJson.Instance.GetInt("skillFtue");
        if (step != 0 && step != 1 && step != 2)
        {
            return false;
        }

        m_showMoreMoon = false;

        if (step == 0 || step == 1)
        {
            if (GlobalVars.m_Player.m_curLevel != 0)
            {
                SaveDataInJson.Instance.SetInt("skillFtue", 2);//ftue2
                return false;
            }
        }

        if (step == 2)
        {
            UIMapHeart md = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
            if (GlobalVars.AvailabeStageCount < md.m_stUI.m_skillLevel)
            {
                return false;
            }
            SkillStatus ss = SkillManager.GetSkill(SkillType.AddLinear);
            if (ss.m_curLevel != 0)
            {
                SaveDataInJson.Instance.SetInt("skillFtue", 3);
                return false;
            }

        }

        IsShow = true;

        gameObject.SetActive(true);
        m_wardAnchor.SetActive(false);
        m_skillAnchor.SetActive(false);
        m_mask.SetActive(true);
        m_upgradeWardTip.SetActive(false);
        m_closeCellAnchor.SetActive(false);
        m_quitAnchor.SetActive(false);
        m_moonTween.ResetToBeginning();
        m_moonTween.PlayForward();
        StartCoroutine(startToturial());
        return true;
    }

    IEnumerator startToturial()
    {
        yield return new WaitForSeconds(m_waitTime);
        // Reads the step again after the delay. Step 0 shows the ward intro before the coins are
        // given; step 2 hides the hand and buttons and opens the skill moon panel; any other step,
        // here step 1, shows the ward view with the upgrade button.
        int step = SaveDataInJson.Instance.GetInt("skillFtue");
        if (step == 0)
        {
            m_wardAnchor.SetActive(true);
            m_beforeMoonAnchor.SetActive(true);
            m_afterMoonAnchor.SetActive(false);
            m_mask.SetActive(false);
            m_upgradeAnchor.SetActive(false);
        }
        else if (step == 2)
        {
            m_hand.gameObject.SetActive(false);
            m_cellBtn.SetActive(false);
            m_equipBtn.SetActive(false);
            m_upgradeBtn.SetActive(false);
            StartCoroutine(startMoon(m_skillMoon, "FTUE_Skill_2"));
        }
        else
        {
            m_wardAnchor.SetActive(true); 
            m_beforeMoonAnchor.SetActive(false);
            m_afterMoonAnchor.SetActive(true);
            m_upgradeAnchor.SetActive(true);
            m_mask.SetActive(false);
        }
    }

    IEnumerator startMoon(int number, string des)
    {
        yield return new WaitForSeconds(m_tutorialShowTime);
        m_moonPanel.gameObject.SetActive(true);
        m_moonPanel.show(number, des);
    }

    /// <summary>
    /// Tries to start the next step first. Only if none is left does it show the quit pointer, when
    /// a tutorial had been on screen, and hide itself. The skill view is refreshed either way.
    /// </summary>
    public void finishToturial()
    {
        if (!startTutorial())
        {
            if (IsShow)
            {
                m_quitPointer.SetActive(true);
            }
            gameObject.SetActive(false);
            IsShow = false;
        }
        UISkill.Instance.showSkill();
    }

    public void onFinishMoon()
    {
        int step = SaveDataInJson.Instance.GetInt("skillFtue");
        m_moonPanel.gameObject.SetActive(false);
        if (step == 0)//we give the player moons
        {
            // The step is advanced and saved before the coins are added.
            SaveDataInJson.Instance.SetInt("skillFtue", 1);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            m_wardAnchor.SetActive(true);
            m_upgradeAnchor.SetActive(true);

            // Reads the current moonCoin value into m, adds the ward bonus, saves it back, then
            // refreshes the counter.
            AntiCheat m = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("moonCoin", m, 0);
            m.RealValue += m_wardMoon;
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", m);
            UISkill.Instance.refreshMoon();
        }
        else
        {
            m_showMoreMoon = true;
            // Shows the bonus on the skill window's counter without changing the saved value.
            UISkill.Instance.m_moonCount.text = (SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0)+m_skillMoon).ToString();
            m_skillAnchor.SetActive(true);
            m_cellBtn.SetActive(true);
            setHand(m_cellBtn);
        }
    }

    public void onClickUpgradeWard()
    {
        StartCoroutine(startUpgradeWard());
    }

    IEnumerator startUpgradeWard()
    {
        m_afterMoonAnchor.SetActive(false);
        UISkill.Instance.m_upgradeEffect.SetActive(true);
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("WandUpgrade");
        }
        yield return new WaitForSeconds(m_upgradeWardTime);
        UISkill.Instance.m_upgradeEffect.SetActive(false);
        GlobalVars.m_Player.m_curLevel = 1;
        SaveDataInJson.Instance.SetInt("ward", 1);
        SaveDataInJson.Instance.SetInt("skillFtue", 2);//ftue2 
        // Indexed by ward level, now 1, so the ward table needs at least two rows.
        CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        m_upgradeWardTip.SetActive(true);
        UISkill.Instance.refreshWard();
    }

    public void onClickUpgradeWardTip()
    {
        m_upgradeWardTip.SetActive(false);
        finishToturial();
    }

    public void onClickGetIt()
    {
        m_beforeMoonAnchor.SetActive(false);
        m_wardAnchor.SetActive(false);
        m_afterMoonAnchor.SetActive(true);
        
        // The coins themselves are granted later in onFinishMoon, while the step is still 0.
        StartCoroutine(startMoon(m_wardMoon, "FTUE_Ward_3"));
    }

    public void onEnd()
    {
        finishToturial();
    }

    void setHand(GameObject go)
    {
        m_hand.gameObject.SetActive(true);
        // Copies localPosition, so the hand lines up only when it shares a parent coordinate space
        // with the target.
        m_hand.localPosition = go.transform.localPosition;
    }

    public void onClickCell()
    {
        StartCoroutine(startClickCell());
    }

    IEnumerator startClickCell()
    {
        m_cellBtn.SetActive(false);
        m_hand.gameObject.SetActive(false);

        // Opens the AddLinear cell, then waits m_moveTime before offering the upgrade button.
        UISkill.Instance.clickSlot(SkillType.AddLinear);
        yield return new WaitForSeconds(m_moveTime);

        m_upgradeBtn.SetActive(true);
        setHand(m_upgradeBtn);
    }

    public void onClickUpgrade()
    {
        StartCoroutine(startUpgrade());
    }

    IEnumerator startUpgrade()
    {
        m_hand.gameObject.SetActive(false);
        m_upgradeBtn.SetActive(false); 

        UISkill.Instance.m_skillCell.m_SkillLevelUpPartical.SetActive(true);
        yield return new WaitForSeconds(m_upgradeTime);
        UISkill.Instance.m_skillCell.m_SkillLevelUpPartical.SetActive(false);
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("SKillUpgrade");
        }
        SkillStatus ss = SkillManager.GetSkill(SkillType.AddLinear);
        // Sets level 1 directly without spending coins; SaveCurSkillsData then saves both levels
        // and steps.
        ss.m_curLevel = 1;
        ss.RefreshStep(true);
        SkillManager.Singleton.SaveCurSkillsData();

        m_showMoreMoon = false;

        // The display bonus is dropped before the refresh so the counter returns to the saved
        // value.
        UISkill.Instance.refresh();
        m_equipBtn.SetActive(true);
        setHand(m_equipBtn);
        // The step stays at 2; the next startTutorial sees AddLinear at level 1 and moves it to 3.
        SaveDataInJson.Instance.SetInt("skillFtue", 2);//ftue2 
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }

    public void onClickEquip()
    {
        UISkill.Instance.m_skillCell.onUnloadClicked();
        m_closeCellAnchor.SetActive(true);
        m_equipBtn.SetActive(false);
    }

    public void onClickCloseCell()
    {
        UISkill.Instance.hideCell();
        m_closeCellAnchor.SetActive(false);
        m_quitAnchor.SetActive(true);
    }

    public void onClickQuit()
    {
        // finishToturial runs before the skill window is hidden, so it still refreshes that window
        // first.
        finishToturial();
        UISkill.Instance.hide();
    }

    IEnumerator startEquip()
    {
        m_hand.gameObject.SetActive(false);
        m_equipBtn.SetActive(false);
        yield return new WaitForSeconds(m_equipTime);
    }
}
