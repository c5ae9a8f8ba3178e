/*
 * Shows the player's VIP level with its daily item awards and offers one action at a time: buying
 * VIP, upgrading, buying unlimited hearts, or claiming the day's items. Refresh rebuilds the whole
 * view from VIP.Singleton; it runs on show and after every upgrade or claim result. Claiming calls
 * through VIP, then adds the items and flies their icons to a target chosen in OnCreate: the Props
 * panel in a game, otherwise the map's store button. PopSale opens the window as a sale popup at
 * most once every three hours unless told to skip the check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIVIP : UIWindow
{
    /// <summary>
    /// One award slot per VIP award item id; slot i shows item i and reads its parts from the child
    /// DailyAwardBtn(i+1).
    /// </summary>
    Transform[] mAwardIcons = new Transform[VIP.VIP_AWARD_ITEMS_ID.Length];
    
    UILabel mDesc;
    UILabel mTitle;
    UIButton mUpgradeBtn;
    UIButton mGetDailyBtn;
    UIButton mBuyBtn;
    UILabel mBuyBtnText;
    UILabel mPriceText;
    Transform m_target;
    TweenPosition mProps;
    GameObject mBlackMask;
    UILabel mBuyTip;
    /// <summary>
    /// Sized like the award slots; OnGetDailyItemsResult fills only as many as there are granted
    /// items.
    /// </summary>
    FlyIcon[] m_giftFly = new FlyIcon[VIP.VIP_AWARD_ITEMS_ID.Length];
    List <int> m_giftList = new List<int> ();
    public override void OnCreate()
    {
        base.OnCreate();
        mTitle = GetChildComponent<UILabel>("LevelBoardText");
        mDesc = GetChildComponent<UILabel>("TextVIP");
        mPriceText = GetChildComponent<UILabel>("Price");
        
        for (int i=0; i<mAwardIcons.Length; i++)
        {
            mAwardIcons[i] = GetChildComponent<Transform>("DailyAwardBtn" + (i + 1));
        }
        mProps = GetChildComponent<TweenPosition>("Props");
        mUpgradeBtn = GetChildComponent<UIButton>("UpgradeBtn");
        mGetDailyBtn = GetChildComponent<UIButton>("ReceiveBtn");
        mBuyBtnText = GetChildComponent<UILabel>("VipBuyBtnText");
        mBuyBtn = GetChildComponent<UIButton>("BuyBtn");
        mBuyTip = GetChildComponent<UILabel>("BuyTip");

        mBlackMask = GetChildComponent<Transform>("Blackmask").gameObject;
        
        AddChildComponentMouseClick("CloseBtn", OnClose);
        AddChildComponentMouseClick("BuyBtn", OnClickBuyBtn);
        AddChildComponentMouseClick("UpgradeBtn", OnClickUpgrade);
        AddChildComponentMouseClick("ReceiveBtn", OnClickGetDailyItems);

        // Set the fly target of the daily items.
        if (GlobalVars.CurAppFlow == TAppFlow.Game) {
            m_target = mProps.transform;
        } else {
            TweenPosition target = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().tweenPosStoreBtn;
            m_target = target.transform;
        }

    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
        CapsApplication.Singleton.BlurGameArea(true);
        
        // In a game the Props panel slides in and the black mask is shown; PlayReverse in OnClose
        // slides the panel back.
        if (GlobalVars.CurAppFlow == TAppFlow.Game) {
            mProps.PlayForward();
            mBlackMask.SetActive(true);
        } else {
            mBlackMask.SetActive (false);
        }
    }

    public void OnClose()
    {
        HideWindow(delegate() {
            // The game resumes only after the hide finishes, and not while the retry window is up
            // or outside a game.
            if (GameLogic.Singleton != null && GlobalVars.CurAppFlow == TAppFlow.Game && !UIRetry.IsShow()) {
                GameLogic.Singleton.ResumeGame();
            }
        });
        if (!UIRetry.IsShow()) {
            UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
        }
        if (GlobalVars.CurAppFlow != TAppFlow.Game) {
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart> ().ShowStoreAndMailBtn ();
        }
        CapsApplication.Singleton.BlurGameArea(false);
        if (GlobalVars.CurAppFlow == TAppFlow.Game) {
            mProps.PlayReverse ();
        }
    }

    private void Refresh()
    {
        // All three buttons start hidden so that the state chosen below turns on at most one of
        // them; none shows at the top level once hearts are unlimited.
        mUpgradeBtn.gameObject.SetActive(false);
        mBuyBtn.gameObject.SetActive(false);
        mGetDailyBtn.gameObject.SetActive(false);
        
        int currentLevel = VIP.Singleton.GetCurrentLevel();

        // Price of the next level; cleared below while the day's items are still unclaimed.
        mPriceText.text = string.Format(Localization.Get("VipPrice"), VIP.Singleton.GetUpgradePrice(currentLevel + 1));
        mTitle.text = VIP.GetTitleOfLevel(currentLevel);
        mDesc.text = VIP.GetDescOfLevel(currentLevel);
        // Level 0 and the top level centre their description; other levels align it left.
        mDesc.alignment = (currentLevel == 0 || currentLevel == VIP.GetMaxLevel().level) ? 
               NGUIText.Alignment.Center : NGUIText.Alignment.Left;
        mBuyTip.text = string.Format(Localization.Get("VipBonus5"));
        
        // buy state.
        if (currentLevel == 0) {
            mBuyBtn.gameObject.SetActive(true);
            mBuyBtnText.text = string.Format(Localization.Get("VipBottonPrice"), 
                                             ZalsaRixSDK.Singleton.GetGoodesByGoodsId("106").m_price);
        }
        // upgrade
        else if (VIP.Singleton.IsGotDailyAwards()) {
            if (currentLevel >= VIP.GetMaxLevel().level) {
                mBuyBtnText.text = string.Format(Localization.Get("VipBottonPriceUnlimitheart"),
                                             ZalsaRixSDK.Singleton.GetGoodesByGoodsId("116").m_price);
                mBuyTip.text = string.Format(Localization.Get("VipBonus5max"));
                mBuyBtn.gameObject.SetActive(!VIP.Singleton.IsHeartUnlimited());
            } else {
                mUpgradeBtn.gameObject.SetActive(true);
            }
        }
        // get items.
        else {
            mGetDailyBtn.gameObject.SetActive(true);
            mPriceText.text = string.Empty;
        }
        
        // With no config for the level, every slot counts as zero; with one, items_award is
        // indexed by slot and needs at least one entry per slot.
        VIPConfigData configData = VIP.GetConfig(currentLevel);
        int[] dailyItems = null;
        if (configData != null) {
            dailyItems = configData.items_award;
        }
        for (int i=0; i < mAwardIcons.Length; i++)
        {
            int itemCount = dailyItems != null ? dailyItems[i] : 0;
            // background
            UISprite bg = mAwardIcons[i].FindComponent<UISprite>("Background1");
            UISprite icon = mAwardIcons[i].FindComponent<UISprite>("Item1Icon");
            UISprite iconFlyer = mAwardIcons[i].FindComponent<UISprite>("flyItem" + (i + 1));
            UILabel label = mAwardIcons[i].FindComponent<UILabel>("num");
            Transform numBg = mAwardIcons[i].FindComponent<Transform>("num1");
            icon.spriteName = DataManager.Instance.getItemById(VIP.VIP_AWARD_ITEMS_ID[i]).m_purchaseEnum.ToString();
            iconFlyer.spriteName = icon.spriteName;
            // A zero count greys the slot and hides its number; otherwise the background follows
            // VIP_AWARD_ITEMS_IS_PRE, and a slot worth 3 shows 3 before claiming and 0 after.
            if (itemCount == 0)
            {
                bg.spriteName = "Item_Large_Disable";
                numBg.gameObject.SetActive(false);
            }
            else
            {
                bg.spriteName = VIP.VIP_AWARD_ITEMS_IS_PRE[i] ? "Item_Large" : "Item_Large_Pink";
                numBg.gameObject.SetActive(true);
                // If got the daily award, make the label shows zero.
                if (VIP.Singleton.IsGotDailyAwards()) {
                    label.text = "0";
                } else {
                    label.text = itemCount.ToString();
                }
            }
        }
    }

    private void OnUpgradeResult(bool result)
    {
        // A failed upgrade leaves the view unchanged; on success VIP applies the upgrade before
        // the view is rebuilt.
        if (result)
        {
            VIP.Singleton.OnUpgradeSuccess();
            Refresh();
        }
    }

    private void OnClickBuyBtn()
    {
        // Buying and upgrading go through the same VIP call and result handler.
        VIP.Singleton.OperationUpgrade(OnUpgradeResult);
    }

    private void OnClickUpgrade()
    {
        VIP.Singleton.OperationUpgrade(OnUpgradeResult);
    }

    private void OnClickGetDailyItems()
    {
        // With no network the claim is refused with a message and no request is made; otherwise a
        // wait screen stays up until the result handler hides it.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
			UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow ();
			UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString (Localization.Get("Failure_Lnternet"));
			return;
		}
        UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(-1, Localization.Get("LoadiongkKii"), null, null);
        VIP.Singleton.OperationGetDailyItems(OnGetDailyItemsResult);
    }

    private void OnGetDailyItemsResult(bool result)
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().HideWindow();
        // Refresh runs on both outcomes, before the items are added.
        Refresh();
        
        /* Play the anim. */
        if (result) {
            // Only the count of the returned list is used: the first that many flyItem children
            // are reset and aimed at m_target, and after 0.5 s a sound plays and they all fly.
            m_giftList = VIP.Singleton.AddDailyItems ();
            // Prepare the fly icons of the got items.
            for (int i=0; i<m_giftList.Count; i++) {
                m_giftFly[i] = GetChildComponent<FlyIcon>("flyItem" + (i+1));
                m_giftFly[i].InIt();
                m_giftFly[i].m_target = m_target;
            }

            Timer.AddDelayFunc (0.5f, () => {
                AudioController.Play("GetDiamond");
                for (int i=0; i<m_giftList.Count; i++) {
                    m_giftFly[i].startFly();
                }
            });
            
        }
        else {
			UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow ();
			UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString (Localization.Get ("connect_Failure"));
        }
    }
    public void PopSale(bool is_check_time_span=true)
    {
        // The last popup time is stored as text in PlayerPrefs; if it is missing or unparsable,
        // TryParse leaves DateTime.MinValue, so the gap is huge and the popup shows.
        string key = "VipSalePopTime";
        string str = string.Empty;
        if (PlayerPrefs.HasKey(key))
        {
            str = PlayerPrefs.GetString(key);
        }
        DateTime v_last;
        DateTime.TryParse(str, out v_last);
        if (is_check_time_span)
        {
            double v_timeSpan= DateTime.Now.Subtract(v_last).TotalSeconds;
            // The limit works out to 10800 seconds, three hours: a popup at 10:00 blocks later
            // checks until just after 13:00, and each showing stores the new time.
            if ( v_timeSpan > 0 * 3600 + 3 * 3600)
			{
				PlayerPrefs.SetString(key, DateTime.Now.ToString());
				UIWindowManager.Singleton.GetUIWindow<UIVIP>().ShowWindow();
			}
		}else{
			PlayerPrefs.SetString(key, DateTime.Now.ToString());
            UIWindowManager.Singleton.GetUIWindow<UIVIP>().ShowWindow();

        }

    }
}
