/*
 * Runs the out-of-hearts window. OnCreate binds every child widget and click handler once. OnShow
 * chooses the payment route and price labels. OnUpdate runs each frame to toggle the buy button
 * against user sync and to count down and award the next free heart from server time. Purchases go
 * through a coin confirm dialog (buyMaxHeart, buy5Heart1) or an SDK SMS payment (buyMaxHeart1).
 * Both success paths fill hearts and hide the window, and when NeedOpenStageInfoAfterClose is set,
 * ContinuePlay reopens the stage the player was about to start. The static m_isDiscount is set in
 * OnShow and passed on by buyMaxHeart.
 */
using System;
using UnityEngine;
using System.Collections;

public class UINoMoreHearts : UIWindow
{
    private UIWindow m_mainMenuExtend;
    private UILabel m_time;
    private UILabel m_heart_plus_1;
    private UISprite m_heartSprite;
    private UILabel m_facebookText;
    private UILabel m_coinNum;
    private UILabel m_coinNum1;
    private UILabel m_zalsarixPrice;
    private UILabel m_heartFullText;
    private UIButton m_friendBtn;
    private Transform m_upPos;
    private Transform m_centerPos;
    private Transform m_facebookAnchor;
    private GameObject m_buyAnchor;
    private GameObject m_buyBtn;
    private GameObject m_loadingBtn;
    private GameObject m_tipAnchor;
    private GameObject m_slashCoin;
    private GameObject m_slashCoin1;

    private UIButton m_wxBtn;
    /// <summary>
    /// Set in OnShow when the player has no hearts at all; while true, OnUpdate hides the window
    /// and continues to the stage as soon as any heart arrives, whether from the timer or a
    /// purchase.
    /// </summary>
    private bool m_needCloseWhenHasHeart;
    private Transform m_vipRoot;
    private GameObject m_vipBuyRoot;
    private UILabel m_vipTitle;
    private UILabel m_vipDesc;
    private UILabel m_vipPrice;
    private UIButton m_vipBuyBtn;
    private UIButton m_vipUpgradeBtn;

    private UILabel m_vipMaxLevelBuyBtnText;
    private UILabel m_vipMaxLevelBuyBtnDesc;
    private UIButton m_vipMaxlevelBuyBtn;

    private GameObject m_vipAnchor;
    private GameObject m_noVipAnchor;
    private GameObject m_prompt;

    public override void OnCreate()
    {
        base.OnCreate();

        AddChildComponentMouseClick("CloseBtn", Close);
        m_time = GetChildComponent<UILabel>("TimeNumber");
        m_heart_plus_1 = GetChildComponent<UILabel>("+1");
        m_heartSprite = GetChildComponent<UISprite>("HeartToCull");
        m_heartFullText = GetChildComponent<UILabel>("+5");

        m_friendBtn = GetChildComponent<UIButton>("Buy1HeartBtn");
        m_buyAnchor = GetChildComponent<Transform>("BuyBoard").gameObject;
        m_facebookAnchor = GetChildComponent<Transform>("FacebookBoard");
        m_upPos = GetChildComponent<Transform>("upBtn");
        m_centerPos = GetChildComponent<Transform>("centerBtn");
        m_coinNum = GetChildComponent<UILabel>("coinNum");
        m_coinNum1 = GetChildComponent<UILabel>("coinNum1");
        m_wxBtn = GetChildComponent<UIButton>("wxbtn");
        m_zalsarixPrice = GetChildComponent<UILabel>("priceText");
        m_facebookText = GetChildComponent<UILabel>("FacebookTxt");
        m_tipAnchor = UIToolkits.FindChild(this.mUIObject.transform, "Congeal").gameObject;
        m_buyBtn = UIToolkits.FindChild(this.mUIObject.transform, "Buy5HeartBtn").gameObject;
        m_loadingBtn = UIToolkits.FindChild(this.mUIObject.transform, "loadingBtn").gameObject;
        m_slashCoin = UIToolkits.FindChild(this.mUIObject.transform, "SlashCoin").gameObject;
        m_slashCoin1 = UIToolkits.FindChild(this.mUIObject.transform, "SlashCoin1").gameObject;
        m_vipAnchor = UIToolkits.FindChild(mUIObject.transform, "VIP").gameObject;
        m_noVipAnchor = UIToolkits.FindChild(mUIObject.transform, "noVip").gameObject;
        m_vipBuyRoot = UIToolkits.FindChild(this.mUIObject.transform, "GiftBoard").gameObject;
        m_prompt = UIToolkits.FindChild(this.mUIObject.transform, "Prompt").gameObject;

        m_vipRoot = GetChildComponent<Transform>("VIPRoot");
        m_vipTitle = GetChildComponent<UILabel>("VIPTitle");
        m_vipDesc = GetChildComponent<UILabel>("VIPDesc");
        m_vipPrice = GetChildComponent<UILabel>("VIPPrice");
        m_vipBuyBtn = GetChildComponent<UIButton>("VIPBuyBtn");
        m_vipUpgradeBtn = GetChildComponent<UIButton>("VIPUpgradeBtn");
        m_vipMaxlevelBuyBtn = GetChildComponent<UIButton>("VIPMaxLevelBuyBtn");
        m_vipMaxLevelBuyBtnText = GetChildComponent<UILabel>("VIPMaxLevelBuyBtnText");
        m_vipMaxLevelBuyBtnDesc = GetChildComponent<UILabel>("VIPMaxLevelBuyDesc");
        // m_isDiscount is static, so it is reset here each time a window instance is created;
        // OnShow can only turn it on afterwards.
        m_isDiscount = false;

        AddChildComponentMouseClick("VIPBuyBtn", OnClickVIPButton);
        AddChildComponentMouseClick("VIPUpgradeBtn", OnClickVIPButton);
        AddChildComponentMouseClick("VIPMaxLevelBuyBtn", OnClickVIPButton);

        AddChildComponentMouseClick("wxbtn", onClickWX);
        // Asking friends needs a full login; otherwise a manual login starts, and onLogin opens
        // the ask-friends window only if that login succeeds.
        AddChildComponentMouseClick("Buy1HeartBtn", () =>
        {
            if (LoginManager.Instance.IsFullLogin)
            {
                UIAskFriends.Instance.show(AskFriendType.heart);
            }
            else
            {
                LoginManager.Instance.manuLogin("", onLogin, true);
            }


        });
        AddChildComponentMouseClick("Buy5HeartBtn", buyMaxHeart);
        AddChildComponentMouseClick("Buy5HeartBtn1", buy5Heart1);
        AddChildComponentMouseClick("BuyHeartBtn1", buyMaxHeart1);
    }
    /// <summary>
    /// Pays through the SMS channel of the SDK for goods id "119"; onBuyMaxLife receives the
    /// result.
    /// </summary>
    void buyMaxHeart1()
    {
        ZalsaRixSDK.Singleton.Pay("119", ZalsaRixSDK.PayType.SMS, onBuyMaxLife);
    }

    /// <summary>
    /// On a failed payment nothing changes and the window stays open.
    /// </summary>
    void onBuyMaxLife(bool result)
    {
        if (result)
        {
            bool hammerFly = false;
            // The "firstLife" key gates a one-time bonus item; once set to 1 it is never granted
            // again, and OnShow hides m_prompt from then on.
            if (SaveDataInJson.Instance.GetInt("firstLife") == 0)
            {
                SaveDataInJson.Instance.SetInt("firstLife", 1);
                DataManager.Instance.giveItemIns("HammerBig", 1);
                hammerFly = true;
            }
            // Fills hearts to the maximum and deletes the stored "GetHeartTime" entry, so no
            // countdown is pending; the save file is written only after the server call is made.
            GlobalVars.HeartCount = GlobalVars.MaxHeartCount;
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
            SaveDataInJson.Instance.DeleteKey("GetHeartTime", "ArkEncodingData");
            LoginManager.Instance.buyHeart(null, false, true, true);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            // The coroutine runs on CapsAppLaugher's runner rather than on this window.
            CapsAppLaugher.Instance.m_runner.StartCoroutine(startHideWhenBuyMax(hammerFly));
        }
    }

    /// <summary>
    /// Polls once per frame until the message box is no longer visible, then hides this window;
    /// only when fly is true does it start the hammer animation on the map heart panel.
    /// </summary>
    public IEnumerator startHideWhenBuyMax(bool fly)
    {
        UIMessageBox mb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        while (mb.Visible)
        {
            yield return null;
        }
        HideWindow();
        if (fly)
        {
            UIMapHeart mh = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
            if (mh != null)
            {
                mh.flyHammer();
            }
        }
    }
    /// <summary>
    /// Called back by UISmsGold after gold is bought, so the coin confirm dialog for the heart
    /// purchase opens again.
    /// </summary>
    void onBuy5Heart1(object[] data)
    {
        UIBuyConnect.Instance.show("", "heart", 1, onBuyHeart, 1, false);
    }

    /// <summary>
    /// With 60 gold or more the confirm dialog opens with type 1. Otherwise the window hides and
    /// the player is sent to SMS gold if the SDK is enabled, else to the store.
    /// </summary>
    void buy5Heart1()
    {
        if ((int)DataManager.Instance.Gold >= 60)
        {
            UIBuyConnect.Instance.show("", "heart", 1, onBuyHeart, 1, false);
        }
        else
        {
            HideWindow();
            if (ZalsaRixSDK.IsEnable())
            {
                UISmsGold.Callback callback = new UISmsGold.Callback(onBuy5Heart1);
                UISmsGold.Instance.show(50, "Heart", 5, callback);
            }
            else
            {
                UIStorePanel.Instance.show();
            }
            // These global callbacks reopen this window after the purchase or its cancellation;
            // each assignment replaces whatever callbacks were registered before.
            GlobalVars.OnPurchaseFunc = delegate()
            {
                ShowWindow();
            };
            GlobalVars.OnCancelFunc = delegate()
            {
                ShowWindow();
            };
        }
    }
    /// <summary>
    /// Like buy5Heart1, but the gold needed is the price shown (45 with the discount), it uses type
    /// 0, passes the discount flag, and falls back only to the store panel.
    /// </summary>
    void buyMaxHeart()
    {
        if ((int)DataManager.Instance.Gold >= (m_isDiscount ? 45 : 60))
        {
            UIBuyConnect.Instance.show("", "heart", 0, onBuyHeart, 0, m_isDiscount);
        }
        else
        {
            HideWindow();
            UIStorePanel.Instance.show();
            GlobalVars.OnPurchaseFunc = delegate()
            {
                ShowWindow();
            };
            GlobalVars.OnCancelFunc = delegate()
            {
                ShowWindow();
            };
        }
    }
    void startBuyHeart()
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.StartWait(30.0f, Localization.Get("login_wating"));
        if (LoginManager.Instance.IsKiiLogin)
        {
            onBuyLogin(true);
        }
        else
        {
            LoginManager.Instance.buyHeart(onBuyLogin, m_isDiscount, true, true);
        }
    }

    /// <summary>
    /// On login failure only the wait indicator is closed; on success the heart purchase itself is
    /// sent, with onBuyHeart as its callback.
    /// </summary>
    void onBuyLogin(bool success)
    {
        if (success)
        {
            LoginManager.Instance.buyHeart(onBuyHeart, m_isDiscount, true, true);
        }
        else
        {
            UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
            wait.EndWait();
        }
    }

    /// <summary>
    /// The wait indicator is ended on both outcomes; a failed purchase leaves the window open with
    /// nothing changed.
    /// </summary>
    void onBuyHeart(bool success)
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();
        if (success)
        {
            SecureCounter.mInstance.Add(-1);
            // The fill-heart animation starts from the parent of the "+5" label, and the 0.5 s
            // delay lets it play before the window hides and play continues.
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().flyFillHeart(m_heartFullText.transform.parent);
            Timer.AddDelayFunc(0.5f, delegate()
            {
                HideWindow();
                LoginManager.Instance.SyncHeart = false;
                if (GlobalVars.UseSFX)
                {
                    AudioController.Play("Purchase");
                }
                ContinuePlay(); CapsApplication.Singleton.SubmitUseItemData("BuyHearts");
            });
        }
    }

    void reshowPanel()
    {
        ShowWindow();
    }

    /// <summary>
    /// Runs after any login attempt and refreshes the button text to match the new login state,
    /// even when the login failed.
    /// </summary>
    void onLogin(bool success)
    {
        m_facebookText.text = Localization.Get(LoginManager.Instance.IsFullLogin ? "UiText_askhelp" : "UiText_connect");
        if (success)
        {
            UIAskFriends.Instance.show(AskFriendType.heart);
        }
    }
    /// <summary>
    /// Does nothing unless a caller set NeedOpenStageInfoAfterClose. Example: with 12 unlocked
    /// stages and stage 13 a story stage whose NotUnlockStoryFlag is 0, the unlock window opens;
    /// otherwise the stage info and friend stage info windows open for CurStageNum.
    /// </summary>
    void ContinuePlay()
    {

        if (NeedOpenStageInfoAfterClose)
        {

            GlobalVars.CurStageData.LoadStageData(GlobalVars.CurStageNum);

            int idxOfCurStageOrLastStage = GlobalVars.getUnlockStageCount();
            if (GlobalVars.CurStageData.IsStoryStage == 1 && GlobalVars.CurStageData.NotUnlockStoryFlag == 0
                && GlobalVars.CurStageNum > idxOfCurStageOrLastStage
                )
            {
                UIUnlockStage.Instance.show();
            }
            else
            {
                UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
				UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
				UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();
            }
        }
    }


    /// <summary>
    /// Public flag set by the code that opens this window; only ContinuePlay reads it.
    /// </summary>
    public bool NeedOpenStageInfoAfterClose = false;
    /// <summary>
    /// Unlike the purchase paths, closing never calls ContinuePlay; if the player was in a game,
    /// the flow switches to the map and the main scene is loaded.
    /// </summary>
    public void Close()
    {
        HideWindow();
        CapsApplication.Singleton.BlurGameArea(false);
        if (GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            GlobalVars.CurAppFlow = TAppFlow.Map;
            CapsAppLaugher.Instance.changeSceneToMain(true);
        }

    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The loading button replaces the buy button while the user is syncing, so no purchase can
        // start mid-sync.
        m_loadingBtn.SetActive(LoginManager.Instance.IsInSyncUser);
        m_buyBtn.SetActive(!LoginManager.Instance.IsInSyncUser);
        // The countdown and VIP display only update when hearts are below the maximum; at full
        // hearts the labels keep their last values.
        if (GlobalVars.HeartCount < GlobalVars.MaxHeartCount)
        {
            TimeSpan ts = LoginManager.Instance.ServerTime.Subtract(GlobalVars.GetHeartTime);
            double pastTime = ts.TotalSeconds;
            // An elapsed time beyond MaxHeartCount * 1800 s (9000 s for a maximum of 5), or a
            // negative one when server time is earlier than the saved time, shows the tip board
            // and the buy board instead of the countdown.
            if (pastTime > GlobalVars.MaxHeartCount * 1800
                || pastTime < 0)
            {
                m_tipAnchor.SetActive(true);
                m_facebookAnchor.gameObject.SetActive(false);
                m_buyAnchor.SetActive(true);

                m_vipAnchor.SetActive(false);
                m_noVipAnchor.SetActive(true);
            }
            else
            {
                m_tipAnchor.SetActive(false);

                m_buyAnchor.SetActive(GlobalVars.HeartCount <= 0);
                m_facebookAnchor.gameObject.SetActive(!ZalsaRixSDK.IsEnable());
                // Remaining seconds until the next heart. Example with an interval of 1800 s and
                // 600 s elapsed: secondTime is 1200, the label shows "20:00" and fillAmount is 1 -
                // 1200/1800, about 0.33.
                int secondTime = CapsConfig.Instance.GetHeartInterval - (int)ts.TotalSeconds;

                // Below level 1 the remaining time is scaled by 149/150, so 1200 s becomes 1192 s
                // after the int cast.
                if (GlobalVars.m_Player.m_curLevel < 1)
                {
                    secondTime = (int)(secondTime * (1 - 1.0f / 150));
                }
                int min = secondTime / 60;
                int second = secondTime % 60;
                m_time.text = string.Format("{0:D2}:{1:D2}", min, second);
                m_heartSprite.fillAmount = 1.0f - (float)secondTime / CapsConfig.Instance.GetHeartInterval;

                // Adds one heart and moves GetHeartTime forward by exactly one interval rather
                // than to now, so if several intervals have passed, later frames award the
                // remaining hearts one per frame.
                if (secondTime <= 0)
                {
                    GlobalVars.AddHeart(1);
                    GlobalVars.GetHeartTime = GlobalVars.GetHeartTime.AddSeconds(CapsConfig.Instance.GetHeartInterval);
                    SaveDataInJson.Instance.SetString(Constants.GetHeartTimeData, GlobalVars.GetHeartTime.ToString());
                    m_heartSprite.fillAmount = 1;
                }
                m_vipAnchor.SetActive(ZalsaRixSDK.IsEnable());
                m_noVipAnchor.SetActive(!ZalsaRixSDK.IsEnable());
            }

            // VIP unlimited hearts override the countdown display with a full heart, "∞" and the
            // VIP text.
            m_heart_plus_1.text = "+" + 1;
            if (VIP.Singleton.IsHeartUnlimited())
            {
                m_heartSprite.fillAmount = 1;
                m_heart_plus_1.text = "∞";
                m_time.text = Localization.Get("VipUnlimitedHeart");
            }
        }

        // This check runs every frame, even when hearts are full, so any heart gained after
        // opening with none closes the window.
        if (GlobalVars.HeartCount > 0 && m_needCloseWhenHasHeart)
        {
            m_needCloseWhenHasHeart = false;
            HideWindow();
            ContinuePlay();
        }
    }

    /// <summary>
    /// Opens the achievements panel on the map heart panel with the weichat cell selected, then
    /// hides this window.
    /// </summary>
    public void onClickWX()
    {
        UIMapHeart mh = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        UIAchivePanel.Instance.PointCell = AchievementType.weichat;
        mh.onClickAchive();
        HideWindow();
    }
    /// <summary>
    /// Every show recomputes the layout, price labels and VIP buttons, because heart count, gold
    /// and login state may have changed since the last show.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        m_vipAnchor.SetActive(ZalsaRixSDK.IsEnable());
        m_noVipAnchor.SetActive(!ZalsaRixSDK.IsEnable());
        m_vipRoot.gameObject.SetActive(false);
        m_needCloseWhenHasHeart = GlobalVars.HeartCount <= 0;
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowWindow();
        CapsApplication.Singleton.BlurGameArea(true);
        // The Facebook board sits in the upper slot when there are no hearts and the buy board is
        // shown, and in the center slot otherwise.
        m_facebookAnchor.localPosition = GlobalVars.HeartCount <= 0 ? m_upPos.localPosition : m_centerPos.localPosition;
        // The discount is turned on only while "firstHeart" is 0 and gold is below 45; once on, it
        // stays on for later shows. The labels then read 45 instead of 60.
        if (!m_isDiscount)
        {
            m_isDiscount = SaveDataInJson.Instance.GetInt("firstHeart") == 0 && DataManager.Instance.Gold < 45;
        }
        m_coinNum.text = m_isDiscount ? "45" : "60";
        m_coinNum1.text = m_coinNum.text;
        m_slashCoin.SetActive(m_isDiscount);
        m_slashCoin1.SetActive(m_isDiscount);
        // The three payment setups are exclusive, checked in order. Under pay verification the
        // WeChat button replaces the friend button and is clickable only while the weichat
        // achievement state is 0.
        if (PayVerification.IsEnable())
        {
            m_friendBtn.gameObject.SetActive(false);
            m_wxBtn.gameObject.SetActive(true);
            AchiveState state = DataManager.Instance.getAchivementState(AchievementType.weichat);
            m_wxBtn.isEnabled = state.m_state == 0 ? true : false;
        }
        else if (ZalsaRixSDK.IsEnable())
        {
            // The SMS price label comes from the SDK config entry "119". With zero hearts the gift
            // board is shown, otherwise the VIP root.
            ZalsarixConfig data = ZalsaRixSDK.Singleton.m_zalsaRixToArk["119"];

            m_zalsarixPrice.text = data.m_price;
            m_vipRoot.gameObject.SetActive(!(GlobalVars.HeartCount == 0));
            m_vipBuyRoot.SetActive(GlobalVars.HeartCount == 0);

            int curLevel = VIP.Singleton.GetCurrentLevel();
            m_vipTitle.text = VIP.GetTitleOfLevel(curLevel);
            m_vipDesc.text = VIP.GetDescAboutHeartsOfLevel(curLevel);
            m_vipPrice.text = string.Format(Localization.Get("VipPrice"), VIP.Singleton.GetUpgradePrice(curLevel+1));
            m_vipMaxlevelBuyBtn.gameObject.SetActive(false);
            // Level 0 or below shows the buy button, the maximum level shows the max-level button
            // priced from goods "116", and any level in between shows the upgrade button. All
            // three call OnClickVIPButton.
            if (curLevel <= 0)
            {
                m_vipUpgradeBtn.gameObject.SetActive(false);
                m_vipBuyBtn.gameObject.SetActive(true);
            }
            else if (curLevel >= VIP.GetMaxLevel().level)
            {
                m_vipBuyBtn.gameObject.SetActive(false);
                m_vipUpgradeBtn.gameObject.SetActive(false);
                m_vipMaxlevelBuyBtn.gameObject.SetActive(true);
                m_vipMaxLevelBuyBtnDesc.text = Localization.Get("VipBonus5max");
                m_vipMaxLevelBuyBtnText.text = string.Format(Localization.Get("VipBottonPriceUnlimitheart"), ZalsaRixSDK.Singleton.GetGoodesByGoodsId("116").m_price);
            }
            else
            {
                m_vipUpgradeBtn.gameObject.SetActive(true);
                m_vipBuyBtn.gameObject.SetActive(false);
            }
            m_prompt.SetActive(SaveDataInJson.Instance.GetInt("firstLife") == 0);
        }
        else
        {
            m_friendBtn.gameObject.SetActive(true);
            m_wxBtn.gameObject.SetActive(false);
        }
        if (LoginManager.Instance.IsFullLogin)
        {
            m_facebookText.text = Localization.Get("UiText_askhelp");
        }
        else
        {
            m_facebookText.text = Localization.Get("UiText_connect");
        }
        // Any user sync in progress is stopped while the window is open. In the map flow the main
        // menu is hidden, and OnHide shows it again.
        LoginManager.Instance.stopSyncUser();
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
        {
            UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().HideWindow();
        }
        PlayerPrefs.SetInt("PopNoticeNextTime", 1);
    }

    /// <summary>
    /// Undoes the blur set in OnShow and restores the map heart panel's store and mail buttons.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();
        CapsApplication.Singleton.BlurGameArea(false);
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
        {
            UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
        }
    }

    /// <summary>
    /// Shared by the VIP buy, upgrade and max-level buttons; the VIP singleton decides which
    /// operation applies.
    /// </summary>
    public void OnClickVIPButton()
    {
        VIP.Singleton.OperationUpgrade(OnUpgradeResult);
    }

    /// <summary>
    /// Only a successful result applies the upgrade and hides the window; a failed one leaves
    /// everything unchanged.
    /// </summary>
    private void OnUpgradeResult(bool result)
    {
        if (result)
        {
            VIP.Singleton.OnUpgradeSuccess();
            HideWindow();
        }
    }

    /// <summary>
    /// Static, so its value is shared across window instances. OnCreate resets it, OnShow can set
    /// it, and buyMaxHeart passes it to the confirm dialog.
    /// </summary>
    public static bool m_isDiscount = false;
}
