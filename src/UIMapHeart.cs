/*
 * Builds the whole top bar in OnCreate: it caches the labels and buttons, sets the store button's
 * drop-in tween, wires each fly icon to its own TweenPosition and attaches a SkillToturialUI to
 * the hint. OnShow and OnUpdate keep the heart, coin and moon numbers and the heart countdown
 * current. Other code drives the bar through the public refresh, fly and show/hide methods. Most
 * panels opened from the bar hide the store and mail buttons, and ShowStoreAndMailBtn brings them
 * back. Heart refill state lives in GlobalVars.HeartCount and GlobalVars.GetHeartTime and is
 * persisted through SaveDataInJson.
 */
using UnityEngine;

/// <summary>
/// The map's top bar: hearts with the time to the next one, coins, moon scraps and the buttons of
/// the map panels (store, mail, skills, items, achievements, gift pack, settings). While hearts
/// are below the maximum it gives one back every CapsConfig.GetHeartInterval seconds of server
/// time, as UINoMoreHearts does.
/// </summary>
public class UIMapHeart : UIWindow
{
    public SkillToturialUI m_stUI;
    public TweenPosition tweenPosStoreBtn;
    public GameObject cloudCoin;
    /// <summary>
    /// When set, OnUpdate stops rewriting the heart, coin and moon labels every frame; OnShow still
    /// refreshes them.
    /// </summary>
    public bool m_blockRefreshNum;

    private UILabel m_heartNum;
    private UILabel m_heartTime;
    private UILabel m_coinNum;
    private UILabel m_moonNum;
    private UILabel m_mailNum;
    private UILabel m_achiveNum;
    private GameObject m_storeBtn;
    private GameObject m_mailBtn;
    private GameObject m_giftBtn;
    private GameObject m_skillPoint;
    private GameObject m_newItem;
    private Transform m_heartBtn;
    private Transform m_inventoryBtn;
    private FlyIcon m_heartFly;
    private TweenPosition m_heartFlyTween;
    private FlyIcon m_hammerFly;

    public override void OnCreate()
    {
        base.OnCreate();
        m_heartNum = GetChildComponent<UILabel>("HeartNum");
        m_heartTime = GetChildComponent<UILabel>("HeartTime");
        m_coinNum = GetChildComponent<UILabel>("CoinNum");
        m_moonNum = GetChildComponent<UILabel>("MoonNum");
        m_mailNum = GetChildComponent<UILabel>("MailNum");
        m_achiveNum = GetChildComponent<UILabel>("AchiveNum");
        m_storeBtn = GetChildComponent<Transform>("StoreBtn").gameObject;
        m_mailBtn = GetChildComponent<Transform>("MailBtn").gameObject;
        m_giftBtn = GetChildComponent<Transform>("GiftBtn").gameObject;
        m_skillPoint = GetChildComponent<Transform>("SkillPoint").gameObject;
        m_newItem = GetChildComponent<Transform>("NewItem").gameObject;
        m_heartBtn = GetChildComponent<Transform>("HeartBtn");
        m_inventoryBtn = GetChildComponent<Transform>("InventoryBtn");

        tweenPosStoreBtn = GetChildComponent<TweenPosition>("StoreBtn");
        tweenPosStoreBtn.to = m_storeBtn.transform.localPosition;
        // The drop-in starts 100 units above the button's resting position and ends at that
        // position.
        tweenPosStoreBtn.from = tweenPosStoreBtn.to + new Vector3(0, 100, 0);
        // Kept disabled so it plays only when ShowStoreAndMailBtn restarts it.
        tweenPosStoreBtn.enabled = false;

        // Overwrites any assigned cloudCoin with the object found under "CloudCoin".
        cloudCoin = initFly("CloudCoin").gameObject;
        m_heartFly = initFly("HeartFly");
        // Kept separately so flyFillHeart can move the start of the heart's tween.
        m_heartFlyTween = GetChildComponent<TweenPosition>("HeartFly");
        m_hammerFly = initFly("HammerFly");

        // The hint waits inactive, so its Awake runs with the fields set when it first shows.
        GameObject hint = GetChildComponent<Transform>("SkillHint").gameObject;
        hint.SetActive(false);
        m_stUI = hint.AddComponent<SkillToturialUI>();
        m_stUI.m_startHand = GetChildComponent<Transform>("SkillHintHand");
        m_stUI.m_skillBtn = GetChildComponent<Transform>("SkillBtn").gameObject;
        m_stUI.m_textLabel = GetChildComponent<UILabel>("SkillHintText");

        AddChildComponentMouseClick("HeartBtn", onClickHeart);
        AddChildComponentMouseClick("StoreBtn", onClickStore);
        AddChildComponentMouseClick("MailBtn", onClickMail);
        // The skill button and the hint itself (next line) both go to the tutorial's click
        // handler.
        AddChildComponentMouseClick("SkillBtn", m_stUI.onClick);
        AddChildComponentMouseClick("SkillHint", m_stUI.onClick);
        AddChildComponentMouseClick("InventoryBtn", onClickInventory);
        AddChildComponentMouseClick("AchiveBtn", onClickAchive);
        AddChildComponentMouseClick("GiftBtn", onClickGift);
        AddChildComponentMouseClick("SettingBtn", onClickSetting);

        // The mail badge starts hidden until setMailNumber gets a positive count.
        setMailNumber(0);
        m_newItem.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();
        // The gift button shows only while the saved "buyPack" value is 0.
        m_giftBtn.SetActive(SaveDataInJson.Instance.GetInt("buyPack") == 0);
        refreshNum();
        refreshSkillNumber();
        refreshAchiveNum();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (GlobalVars.HeartCount < GlobalVars.MaxHeartCount)
        {
            int interval = CapsConfig.Instance.GetHeartInterval;
            // Seconds left = interval minus the seconds elapsed since GetHeartTime on the server
            // clock. Example: interval 1800 with 1700 elapsed leaves 100, shown as "01:40".
            int secondTime = interval - (int)LoginManager.Instance.ServerTime.Subtract(GlobalVars.GetHeartTime).TotalSeconds;
            if (secondTime <= 0)
            {
                GlobalVars.AddHeart(1);
                // The clock advances by exactly one interval rather than jumping to now, so
                // leftover time carries over. With interval 1800 and 4000 s elapsed, one frame
                // adds a heart (2200 elapsed), the next adds another (400 elapsed), and then
                // "23:20" shows.
                GlobalVars.GetHeartTime = GlobalVars.GetHeartTime.AddSeconds(interval);
                SaveDataInJson.Instance.SetString(Constants.GetHeartTimeData, GlobalVars.GetHeartTime.ToString());
                // Shows the full interval on the frame a heart is added.
                secondTime = interval;
            }
            // D2 pads each part: 65 s shows "01:05".
            m_heartTime.text = string.Format("{0:D2}:{1:D2}", secondTime / 60, secondTime % 60);
        }
        else
        {
            m_heartTime.text = Localization.Get("HeartFull");
        }
        // The VIP text overrides whichever text was set above; the refill timing still runs.
        if (VIP.Singleton.IsHeartUnlimited())
        {
            m_heartTime.text = Localization.Get("VipUnlimitedHeart");
        }
        if (!m_blockRefreshNum)
        {
            refreshNum();
        }
    }

    /// <summary>
    /// Static so other code can update the badge without a reference. It does nothing when no
    /// window exists, and it shows the toast only when a target is given and UITip exists.
    /// </summary>
    public static void newAchive(AchiveData lastTarget)
    {
        UIMapHeart mapHeart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        if (mapHeart == null)
        {
            return;
        }
        mapHeart.refreshAchiveNum();
        if (lastTarget != null && UITip.Instance != null)
        {
            UITip.Instance.show(string.Format(Localization.Get("Achive_New"), Localization.Get(lastTarget.m_title)));
        }
    }

    public void refreshAchiveNum()
    {
        int num = DataManager.Instance.getReadyAchiveCount();
        m_achiveNum.text = num.ToString();
        m_achiveNum.gameObject.SetActive(num > 0);
    }

    public void refreshSkillNumber()
    {
        // The red dot shows when either the global flag is set or any skill alert is pending.
        m_skillPoint.SetActive(GlobalVars.isRedpoint || SkillManager.Singleton.getSkillAlertNum() > 0);
    }

    public void setMailNumber(int number)
    {
        m_mailNum.text = number.ToString();
        m_mailNum.gameObject.SetActive(number > 0);
    }

    public void HideStoreAndMailBtn(bool hideGift)
    {
        m_storeBtn.SetActive(false);
        m_mailBtn.SetActive(false);
        if (hideGift)
        {
            m_giftBtn.SetActive(false);
        }
    }

    public void ShowStoreAndMailBtn()
    {
        // The tween plays only when the button was hidden, so repeated calls don't replay the
        // drop.
        if (!m_storeBtn.activeSelf)
        {
            m_storeBtn.SetActive(true);
            tweenPosStoreBtn.ResetToBeginning();
            tweenPosStoreBtn.PlayForward();
        }
        m_mailBtn.SetActive(true);
        // Same gift rule as OnShow.
        m_giftBtn.SetActive(SaveDataInJson.Instance.GetInt("buyPack") == 0);
    }

    public void hideGift()
    {
        m_giftBtn.SetActive(false);
    }

    public void unlockNewItem()
    {
        m_newItem.SetActive(true);
    }

    public void flyFillHeart(Transform from)
    {
        m_heartFly.transform.position = from.position;
        // The icon is placed at the source's world position first, so its local position becomes
        // the tween start and the flight begins at the source.
        m_heartFlyTween.from = m_heartFly.transform.localPosition;
        m_heartFly.m_target = m_heartBtn;
        m_heartFly.startFly();
    }

    public void flyHammer()
    {
        m_hammerFly.m_target = m_inventoryBtn;
        m_hammerFly.startFly();
    }

    public void onClickAchive()
    {
        UIAchivePanel.Instance.show();
        HideStoreAndMailBtn(false);
        UIAchivePanel.Instance.setLoadingVisible(true);
        // The panel opens with its loading state; the result arrives in onShowArchivement once the
        // login call finishes.
        LoginManager.Instance.loginKii(onShowArchivement);
    }

    public void onShowArchivement(bool success)
    {
        if (success)
        {
            UIAchivePanel.Instance.setLoadingVisible(false);
            UIAchivePanel.Instance.resortDisplay();
            UIAchivePanel.Instance.refresh();
            // A successful sync can change the ready count, so the badge is recounted.
            refreshAchiveNum();
        }
        else
        {
            UIAchivePanel.Instance.syncFail();
        }
    }

    private void refreshNum()
    {
        m_heartNum.text = GlobalVars.HeartCount.ToString();
        m_coinNum.text = DataManager.Instance.Gold.ToString();
        // Moon scraps come from the anti-cheat store, defaulting to 0.
        m_moonNum.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
    }

    private FlyIcon initFly(string name)
    {
        FlyIcon fly = GetChildComponent<FlyIcon>(name);
        // Each fly icon is animated by the TweenPosition on the same child.
        fly.m_tweens = new UITweener[] { GetChildComponent<TweenPosition>(name) };
        return fly;
    }

    private void onClickHeart()
    {
        // At full hearts the max-heart popup opens instead of the refill window.
        if (GlobalVars.HeartCount >= GlobalVars.MaxHeartCount)
        {
            UIMaxHeartPop.Instance.show();
            return;
        }
        UINoMoreHearts noMoreHearts = UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>();
        // Opened from the map, so closing it should not open the stage info.
        noMoreHearts.NeedOpenStageInfoAfterClose = false;
        noMoreHearts.ShowWindow();
    }

    private void onClickStore()
    {
        HideStoreAndMailBtn(false);
        // Clears purchase callbacks, so a store opened from here runs none left over from another
        // flow.
        GlobalVars.OnCancelFunc = null;
        GlobalVars.OnPurchaseFunc = null;
        UIStorePanel.Instance.show();
    }

    private void onClickMail()
    {
        HideStoreAndMailBtn(false);
        UIMailPanel.Instance.gameObject.SetActive(true);
        UIMailPanel.Instance.show();
    }

    private void onClickInventory()
    {
        // Clears the marker set by unlockNewItem.
        m_newItem.SetActive(false);
        HideStoreAndMailBtn(false);
        UIInventory.Instance.show();
    }

    private void onClickGift()
    {
        UIGift.Instance.show();
    }

    private void onClickSetting()
    {
        UISetting setting = UIWindowManager.Singleton.GetUIWindow<UISetting>();
        if (setting == null)
        {
            // Created on first use, anchored at the centre.
            setting = UIWindowManager.Singleton.CreateWindow<UISetting>(UIWindowManager.Anchor.Center, false, true);
        }
        setting.ShowWindow();
    }
}
