/*
 * Fills one skill's detail card from SkillManager state and handles equipping, unequipping and
 * upgrading that skill. setup reads the skill's status and configs to choose a locked or unlocked
 * layout, the description, the next-level rate and the discounted upgrade cost. onUnloadClicked
 * edits GlobalVars.m_Player.m_SkillSlot directly and reports the change to UISkill.
 * onStrengthenClicked checks the network and moon scrap, then hands the upgrade to LoginManager,
 * whose callback onUpgradeSkill levels the skill, plays the effect and refreshes through UISkill.
 * setup must run before any click handler, because the handlers use the m_skill and m_skillStatus
 * it stores.
 */
using UnityEngine;
using System.Collections;

public class UISkillCell : MonoBehaviour
{
    public GameObject m_SkillLevelUpPartical;
    public GameObject m_EquipedSign;
    public UISprite m_icon;
    public UISprite m_MoonScrap;
    public UILabel m_skillname;
    public UILabel m_des;
    public UILabel m_skillRate;
    public UIButton m_EquipBtn;
    public UILabel m_Equip;
    public UIButton m_StrengthenBtn;
    public UILabel m_Strengthen;
    public UILabel m_needMoonScrap;
    public UILabel m_skillLevel;
    public GameObject[] flyTarget;
    public UIForwardEvents m_drag;
    public UIForwardEvents m_dragEquip;
    public GameObject m_StrengthenbtnInactive;
    public GameObject m_strengthenBtnActive;
    public UILabel m_Requirement;
    public string m_wordColor = "ffffff";
    public string m_numColor = "ffffff";
    public GameObject m_LevelNum;
    /// <summary>
    /// Status object returned by SkillManager.GetSkill for m_skill. setup writes its m_curLevel for
    /// AddLinear, and the upgrade handlers call LevelUp on it.
    /// </summary>
    private SkillStatus m_skillStatus;
    public SkillType m_skill;
    private FlyIcon m_flyIcon;
    public float m_effectTime = 1.0f;
    /// <summary>
    /// Set only in onStrengthenClicked, right before it picks the server upgrade or the buy dialog.
    /// </summary>
    private bool m_isEnoughMoonScrap;
    private bool m_isSkillUnlocked;
    private bool m_isLevelEnoughToUnlocked;

    public void Awake()
    {

    }

    public void Start()
    {
    }

    /// <summary>
    /// Returns empty text while the skill is at level 0, and the max text when no config exists for
    /// the next level. Otherwise it formats that config's m_Data as a percentage rounded to two
    /// places, so m_Data 0.1234 shows as 12.34.
    /// </summary>
    string GetRateString(SkillType st)
    {
        // SkillManager.m_Skills is indexed by the enum value minus one, the same mapping used
        // throughout this class.
        if (SkillManager.m_Skills[(int)st - 1].m_curLevel == 0)
            return string.Empty;
        // The config is looked up through m_skillStatus and not st, so setup must already have
        // assigned the status for the same skill.
        DataSkill sk = SkillManager.GetSkillConfig(m_skillStatus.m_skName, m_skillStatus.m_curLevel + 1);
        if (sk == null)
            return Localization.Get("Max_SkillRate");
        return string.Format(Localization.Get("Next_LevelSkillRate"), System.Math.Round(sk.m_Data * 100, 2));
    }

    public void setup(SkillType st)
    {
        m_EquipBtn.isEnabled = true;
        int prevStage = 0;
        m_skillStatus = SkillManager.GetSkill(st);
        // The level-1 config's m_LevelToUnlock is looked up only for a real skill. For SK_Invalid,
        // prevStage stays 0.
        if (st != SkillType.SK_Invalid)
        {
            prevStage = SkillManager.GetSkillConfig(st.ToString(), 1).m_LevelToUnlock;
        }


        // AddLinear is raised to at least level 1 once unlocked and set back to 0 while locked.
        // This writes into the shared status object, so the level checks later in this method see
        // the adjusted value.
        if (SkillManager.Singleton.isSkillUnlock(m_skillStatus))
        {
            m_isLevelEnoughToUnlocked = true;
            if (st == SkillType.AddLinear)
                m_skillStatus.m_curLevel = Mathf.Max(1, m_skillStatus.m_curLevel);
        }
        else 
        {
            m_isLevelEnoughToUnlocked = false;
            if (st == SkillType.AddLinear)
                m_skillStatus.m_curLevel = 0;
        }


        m_skill = st;
        m_icon.spriteName = "Skill_" + st.ToString();
        m_skillname.text = Localization.Get(m_skill.ToString());

        // At level 0 the description uses the level-1 config value. Otherwise it uses the skill's
        // current GetData(false). Both are scaled by 100 and rounded to two decimals to fill the
        // localized format.
        if (SkillManager.m_Skills[(int)st - 1].m_curLevel == 0)
        {
            m_des.text = string.Format(Localization.Get(SkillManager.GetSkillConfig(m_skill.ToString(), 1).m_skDes), System.Math.Round(SkillManager.GetSkillConfig(st.ToString(), 1).m_Data * 100.0f, 2));
        }
        else
            m_des.text = string.Format(Localization.Get(SkillManager.GetSkillConfig(m_skill.ToString(), 1).m_skDes), System.Math.Round(SkillManager.m_Skills[(int)st - 1].GetData(false) * 100.0f, 2));
        m_skillRate.text = GetRateString(m_skill);
        // The level label is a localization key built from the number, so level 3 looks up
        // SkillLevel_3.
        m_skillLevel.text = Localization.Get("SkillLevel_" + SkillManager.GetSkill(m_skill).m_curLevel);

        if (SkillManager.GetSkill(m_skill).m_curLevel == 0)
            m_LevelNum.SetActive(false);
        else
            m_LevelNum.SetActive(true); 

        

        // For an unlocked skill, the equipped state decides whether the equip button reads unload
        // or equip.
        if (m_isLevelEnoughToUnlocked)
        {
            m_strengthenBtnActive.SetActive(true);
            m_StrengthenbtnInactive.SetActive(false);
            if (SkillManager.Singleton.isEquipped(m_skill))
            {
                m_EquipedSign.SetActive(true);
                m_Equip.text = Localization.Get("UnLoad");
            }
            else
            {
                m_EquipedSign.SetActive(false);
                m_Equip.text = Localization.Get("Equip");
            }


            m_Strengthen.text = Localization.Get("Enhance");

            DataSkill sk = SkillManager.GetSkillConfig(m_skillStatus.m_skName, m_skillStatus.m_curLevel + 1);

            // With no next-level config the skill is at its last level, so the active strengthen
            // button is hidden and the cost label is left as it was.
            if ( sk == null)
            {
                m_strengthenBtnActive.SetActive(false);
            }
            else
            {
                m_strengthenBtnActive.SetActive(true);
                int moonscrap = SkillManager.GetSkillConfig(m_skill.ToString(), SkillManager.GetSkill(m_skill).m_curLevel+1).m_NeedMoonScrap;
                m_needMoonScrap.text = moonscrap.ToString();

                // For any VIP level above 0, a fractional discount is applied and the result
                // truncated. A cost of 155 with discount 0.3 gives 108.5, shown as 108.
                // onStrengthenClicked uses the same formula, so the shown cost matches the charged
                // one.
                if (VIP.Singleton.GetCurrentLevel() > 0)
                {
                    float discount = VIP.GetConfig(VIP.Singleton.GetCurrentLevel()).moonscrap_discount;
                    m_needMoonScrap.text = ((int)(moonscrap * (1f - discount))).ToString();
                }
                m_StrengthenBtn.enabled = true;

                if (GlobalVars.m_Player.m_MoonScrap.RealValue < SkillManager.m_Skills[(int)m_skill - 1].m_curNextMoonScrap)
                {
                    m_MoonScrap.spriteName = "MoonStone02";
                }
                else
                {
                    m_MoonScrap.spriteName = "MoonStone02";
                }
            }
            // The equip button appears only once the skill has at least one level.
            if (SkillManager.m_Skills[(int)m_skill - 1].m_curLevel == 0)
                m_EquipBtn.gameObject.SetActive(false);
            else
                m_EquipBtn.gameObject.SetActive(true); 
        }
        else
        {
            // A locked skill shows its unlock stage from prevStage and the lock sprite, and cannot
            // be strengthened or equipped.
            m_strengthenBtnActive.SetActive(false);
            m_StrengthenbtnInactive.SetActive(true);
            m_EquipedSign.SetActive(false);
            m_EquipBtn.gameObject.SetActive(false);
            m_Requirement.text = string.Format(Localization.Get("UI_SkillUnlockStage"), prevStage);
            m_needMoonScrap.text = Localization.Get("Unlock_Skill");
            m_MoonScrap.spriteName = "SkillLock";
            m_StrengthenBtn.enabled = false;
        }
    }

    /// <summary>
    /// Works only within the first GlobalVars.m_AvailableSlotNum slots. Unequipping clears the
    /// first slot holding the skill, saves the slots and gives UISkill that index. Equipping fills
    /// the first empty slot and starts the fly animation, with no save call in this method.
    /// </summary>
    public void onUnloadClicked()
    { 
        if (SkillManager.Singleton.isEquipped(m_skill))//if have equiped, remove the skill
        { 
            for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
            { 
                if (GlobalVars.m_Player.m_SkillSlot[i] == m_skill)
                {
                    GlobalVars.m_Player.m_SkillSlot[i] = SkillType.SK_Invalid;

                    m_EquipedSign.SetActive(false);
                    m_Equip.text = Localization.Get("Equip");
                    SkillManager.Singleton.SaveCurSkillSlot();
                    UISkill.Instance.onUnloadSkill(i);
                    return;
                }
            }
        }
        else if (SkillManager.Singleton.hasEmpty())//if havenot equiped, equip the skill 
        { 
            for (int i = 0; i < GlobalVars.m_AvailableSlotNum; i++)
            { 
                if (GlobalVars.m_Player.m_SkillSlot[i] == SkillType.SK_Invalid)
                {
                    GlobalVars.m_Player.m_SkillSlot[i] = m_skill;
                    // The button stays disabled while the icon flies, blocking a second equip.
                    // setup enables it again on the next refresh.
                    m_EquipBtn.isEnabled = false;
                    UISkill.Instance.flyEquipIcon(i, "Skill_"+m_skill.ToString());
                    return;
                }
            }
        }
        else //  slotNum is full
        { 
            UISkill.Instance.showTip();
        }
    }

    /// <summary>
    /// Runs as a coroutine. It shows the object for m_effectTime seconds, hides it, then invokes
    /// call, while the caller continues at once.
    /// </summary>
    IEnumerator playEffect(GameObject particale, System.Action call)
    {
        particale.SetActive(true);
        yield return new WaitForSeconds(m_effectTime);
        particale.SetActive(false);
        call();
    }
    /// <summary>
    /// Callback from LoginManager.upgradeSkill. It ends the wait panel and re-enables the button
    /// that onStrengthenClicked disabled. On failure the connection dialog opens. The save file is
    /// written for both results.
    /// </summary>
    void onUpgradeSkill(bool success)
    {
        UIWait waitPanel = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        waitPanel.EndWait();

        m_StrengthenBtn.isEnabled = true;

        if (success)
        {
            if (GlobalVars.UseSFX)
                AudioController.Play("SKillUpgrade");
            // LevelUp runs right after the coroutine starts, before its wait ends, so refreshPanel
            // later redraws with the new level.
            StartCoroutine(playEffect(m_SkillLevelUpPartical, refreshPanel));
            m_skillStatus.LevelUp();

        }
        else
            UISkillConnect.Instance.show();

        SaveDataInJson.Instance.SaveFile(string.Empty);
    }

    void refreshPanel()
    {
        m_StrengthenBtn.isEnabled = true;
        UISkill.Instance.refresh();
    }
    void refresh()
    {
        setup(m_skill);
    }
    /// <summary>
    /// Upgrades without the server. It increments m_curLevel itself before calling LevelUp, then
    /// refreshes, saves the skill data and writes the save file.
    /// </summary>
    void onLocalUpgrade()
    { 
        m_skillStatus.m_curLevel++;
        m_skillStatus.LevelUp();
        refreshPanel();
        SkillManager.Singleton.SaveCurSkillsData();
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }
    public void onStrengthenClicked()
    { 
        // With no network, only the connection dialog opens.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        { 
            UISkillConnect.Instance.show();
            return;
        }

        DataSkill sk = SkillManager.GetSkillConfig(this.m_skill.ToString(), SkillManager.GetSkill(this.m_skill).m_curLevel+1);
        // At the last level there is no next config, and the click does nothing.
        if (sk == null)
            return;

        // Affordability is checked against the anti-cheat "moonCoin" value. Equal amounts count as
        // enough.
        int playerMoonScrap = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);
        int needMoonScrap = SkillManager.GetSkillConfig(this.m_skill.ToString(), SkillManager.GetSkill(this.m_skill).m_curLevel+1).m_NeedMoonScrap;
        if (VIP.Singleton.GetCurrentLevel() > 0)
        {
            float discount = VIP.GetConfig(VIP.Singleton.GetCurrentLevel()).moonscrap_discount;
            needMoonScrap = (int)(needMoonScrap * (1f - discount));
        }
        if (needMoonScrap <= playerMoonScrap)
        {
            m_isEnoughMoonScrap = true;
        }
        else 
        {
            m_isEnoughMoonScrap = false;
        }

        // The shortfall for the buy dialog comes from m_Player.m_MoonScrap.RealValue. A need of
        // 120 with 80 held opens the dialog for 40.
        int missingMoonScrap = needMoonScrap - GlobalVars.m_Player.m_MoonScrap.RealValue;

        if (m_isEnoughMoonScrap)
        {
            // The wait panel stays up, and the button stays disabled, until onUpgradeSkill runs.
            // The server call receives the zero-based skill index, the current level and the
            // discounted cost.
            UIWait waitPanel = UIWindowManager.Singleton.GetUIWindow<UIWait>();
            waitPanel.StartWait(-1f, Localization.Get("login_wating"), null, null);
            m_StrengthenBtn.isEnabled = false;
            LoginManager.Instance.upgradeSkill((int)this.m_skill - 1, m_skillStatus.m_curLevel, needMoonScrap, onUpgradeSkill);
        }
        else 
        {
            UIBuyItem.MoonInstance.openBuyMoon(missingMoonScrap);
            UIBuyItem.MoonInstance.m_isShowBuyCoin = false;
        }
    }
}
