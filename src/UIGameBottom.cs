/*
 * Runs the bottom in-game HUD: four item buttons whose slots are set per stage, the quit and
 * stage-editor buttons, quest tips, a sliding coin panel and fly-icon animations. OnCreate binds
 * child widgets and click handlers and must run first, because OnShow and the rest index the
 * arrays it fills. OnShow decides which item sits in each slot and which buttons are visible. A
 * click goes through UserOrBuyItem, which opens a buy dialog when none are owned (its callback
 * onBuyItem refreshes counts and flies the icon) or a targeting window otherwise. startFly sends
 * an icon to a target, and onTweenOver applies the effect chosen by m_usedItem, then resumes play
 * and clears GlobalVars.UsingItem and the quit lock.
 */
using UnityEngine;

public class UIGameBottom : UIWindow
{
	/// <summary>
	/// m_itemBtn, m_itemNums, m_coolDownSprite and m_items are parallel arrays indexed by button
	/// slot 0–3; slot 2 holds the time stopper or the choco stopper depending on the stage.
	/// </summary>
	public UIButton[] m_itemBtn = new UIButton[4];
    private TweenPosition m_showCoinTweener;
    /// <summary>
    /// Read by startFly and onTweenOver to choose the fly target and the effect applied; nothing in
    /// this class assigns it.
    /// </summary>
    public PurchasedItem m_usedItem;
    private FlyIcon m_flyItem;
    private Transform m_flyBombTarget;
    private UISprite m_flyIcon;
    private UINumWithBg[] m_itemNums = new UINumWithBg[4];
    private UISprite[] m_coolDownSprite = new UISprite[4];
    /// <summary>
    /// Filled by OnShow; refreshNum, checkItemTip and the fly methods map slots to items through
    /// it.
    /// </summary>
    private PurchasedItem[] m_items = new PurchasedItem[4];
    private UISprite[] m_buyItemIcons;
    private UISprite[] m_questTips;
    private FlyIcon[] m_flyBuyItems;
    private Transform m_flyStepTarget;
    private Transform m_flyTimeTarget;
    private Transform m_headOffset;
    private UIItemTip m_itemTip;
    private GameBottomFTUE m_ftue;
    private UIButton m_debugBtn;
    private UISprite m_jellyAdditiveSprite;
    private UISprite m_jellyDoubleAdditiveSprite;
    private SyncPos[] m_titleAnchors;

    public override void OnCreate()
	{
		base.OnCreate ();
        // Both anchors are pointed at the head window's title anchor in OnShow.
        m_titleAnchors = new SyncPos[2];
        m_questTips = new UISprite[3];
        m_titleAnchors[0] = GetChildComponent<SyncPos>("anchor");
        m_titleAnchors[1] = GetChildComponent<SyncPos>("coinAnchor");
        AddChildComponentMouseClick("EditorBtn", OnEditStageClicked);
        m_ftue = GetChildComponent<GameBottomFTUE>("TopAnchor");
        // Only translatePos reads this, subtracting its local y.
        m_headOffset = UIToolkits.FindChild(mUIObject.transform, "headoffset"); //偏移参考
        m_flyStepTarget = UIToolkits.FindChild(mUIObject.transform, "flyStepTarget");
        m_flyTimeTarget = UIToolkits.FindChild(mUIObject.transform, "flyTimeTarget");
        m_itemTip = GetChildComponent<UIItemTip>("itemTip");
        m_flyIcon = this.GetChildComponent<UISprite>("flyIcon");
        m_flyItem = this.GetChildComponent<FlyIcon>("flyIcon");
        // Hidden until a fly starts; onTweenOver hides it again when the tween finishes.
        m_flyIcon.gameObject.SetActive(false);
        m_flyBombTarget = UIToolkits.FindChild(mUIObject.transform, "center");
        m_buyItemIcons = new UISprite[4];
        m_flyBuyItems = new FlyIcon[4];
        // Child names are numbered from 1 ("flyBuyItem1".."flyBuyItem4") while the arrays start at
        // 0, hence i-1.
        for(int i = 1; i <= m_buyItemIcons.Length; i++)
        {
            m_buyItemIcons[i-1] = this.GetChildComponent<UISprite>("flyBuyItem" + i);
            m_flyBuyItems[i-1] = this.GetChildComponent<FlyIcon>("flyBuyItem" + i);
        }
        for(int i = 1; i <= m_questTips.Length; i++)
        {
            m_questTips[i-1] = this.GetChildComponent<UISprite>("questTip" + i);
        }
        // Cooldown overlays start hidden; UpdateItemButtons shows slot 2's while a stopper effect
        // is active.
        for (int i = 0; i < m_coolDownSprite.Length; ++i)
		{	
			m_coolDownSprite[i] = GetChildComponent<UISprite> ("CoolDown" + (i+1).ToString ());
			m_coolDownSprite [i].gameObject.SetActive (false);
			m_itemBtn[i] = GetChildComponent<UIButton> ("UseItem" + (i+1).ToString () + "Btn");
            m_itemNums[i] = GetChildComponent<UINumWithBg>("num" + (i+1));
		}
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[0].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_Resort);
        });
        AddChildComponentMouseClick("QuitBtn", onClickQuit);
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[1].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_Hammer);
        });
		// Slot 2 picks its item from stage data at click time, in the same order as OnShow: a time
		// limit wins over chocolate, and if the matching stopper is already running the click does
		// nothing.
		UIToolkits.AddChildComponentMouseClick (m_itemBtn [2].gameObject, () => {
			if(GlobalVars.CurStageData.TimeLimit > 0 && !GameLogic.Singleton.IsUsingStopTimeItem){
                UserOrBuyItem(PurchasedItem.ItemInGame_TimeStoper);
            }
            else if(GlobalVars.CurStageData.ChocolateCount > 0 && !GameLogic.Singleton.IsStopingChocoGrowItem){
                UserOrBuyItem(PurchasedItem.ItemInGame_ChocoStoper);
            }
		});
        UIToolkits.AddChildComponentMouseClick(m_itemBtn[3].gameObject, () =>
        {
            UserOrBuyItem(PurchasedItem.ItemInGame_HammerBig);
        });
        // The coin panel tween stays disabled until ShowCoin plays it.
        m_showCoinTweener = this.GetChildComponent<TweenPosition>("coinAnchor");
        m_showCoinTweener.enabled = false;
        m_debugBtn = GetChildComponent<UIButton>("EditorBtn");
        m_jellyAdditiveSprite = GetChildComponent<UISprite>("JellyIconAdditive");
        m_jellyDoubleAdditiveSprite = GetChildComponent<UISprite>("DoubleIconAddtive");
    }
	public void onClickQuit(){
        // The lock is cleared at the end of onTweenOver, so quitting is refused while an item
        // effect is flying.
        if (GameLogic.Singleton != null && GameLogic.Singleton.m_isLockQuit == true)
        {
            return;
        }
        UIStageTarget uiStageTarget = UIWindowManager.Singleton.GetUIWindow<UIStageTarget>();
        // Quitting is ignored while the stage target window is showing; otherwise the game is
        // paused before the tutorial and editor windows are closed and the end window is opened in
        // its non-purchase mode.
        if (uiStageTarget.Visible == true) { return; }
        GameLogic.Singleton.PauseGame();
        if (UIWindowManager.Singleton.GetUIWindow<UIFTUE>() != null && UIWindowManager.Singleton.GetUIWindow<UIFTUE>().Visible == true) { UIWindowManager.Singleton.GetUIWindow<UIFTUE>().EndFTUE(); }
        if (UIWindowManager.Singleton.GetUIWindow<UIStageEditor>() != null && UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().Visible == true) { UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().HideWindow(); }
        UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().isGameEndToBuy = false;
        UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().ShowWindow();
	}

    public void startGetItemFly()
    {
        // Flies the newly unlocked item's icon from every slot holding that item toward the unlock
        // window's icon.
        DataItem tmpItem = UIUnlockItem.Instance.Data;
        for (int i = 0; i < m_items.Length; i++)
        {
            if (m_items[i] == tmpItem.m_purchaseEnum)
            {
                m_buyItemIcons[i].spriteName = tmpItem.m_texture;
                m_flyBuyItems[i].m_target = UIUnlockItem.Instance.m_icon.transform;
                m_flyBuyItems[i].startFly();
            }
        }
    }

    public void startBuyItemFly(int btn)
    {
        // btn is a slot index into m_items, as passed by onBuyItem after a purchase; the icon
        // flies toward the buy window's icon.
        DataItem tmpItem = DataManager.Instance.getItemFromPurchase(m_items[btn]);
        m_buyItemIcons[btn].spriteName = tmpItem.m_texture;
        m_flyBuyItems[btn].m_target = UIBuyItem.Instance.m_icon.transform;
        m_flyBuyItems[btn].startFly();
    }

    public void startFly(Transform tran, string itemTex)
    {
		m_flyIcon.spriteName = itemTex;
		m_flyItem.m_finishCallback = onTweenOver;

		// The icon is placed at the source's world position, then its resulting local position (z
		// zeroed) becomes the start of each position tween, so the flight begins where the source
		// is.
		m_flyIcon.transform.position = tran.position; //坐标转换
        foreach (UITweener tw in m_flyItem.m_tweens)
        {
            if (tw is TweenPosition)
            {
                TweenPosition twPos = tw as TweenPosition;
                twPos.from = m_flyIcon.transform.localPosition;
                twPos.from.z = 0;
            }
        }
        // The step target is the default; only the add-countdown item flies to the centre instead.
        m_flyItem.m_target = m_flyStepTarget;
        if (m_usedItem == PurchasedItem.ItemAfterGame_AddCountDownNumber)
        {
            m_flyItem.m_target = m_flyBombTarget;
        }
        m_flyItem.startFly();
    }

    public void showUseItmeFtue(string id)
    {
        UnlockInGameFtue ftue = DataManager.Instance.m_toturialDB.getUnlockInGameFtue(id);
        // Items without an in-game tutorial entry show nothing.
        if (ftue == null)
            return;
        DataItem d = DataManager.Instance.getItemById(id);
        Transform t = null;
        // If the item is in no slot, t stays null and the tutorial is shown with a null button
        // transform.
        for(int i = 0; i < m_items.Length; i++)
        {
            if(d.m_purchaseEnum == m_items[i])
            {
                t = m_itemBtn[i].transform;
                break;
            }
        }
        m_ftue.show(ftue, t);
    }

    /// <summary>
    /// Called when the fly icon's tweens finish; which branch runs depends on m_usedItem at that
    /// moment.
    /// </summary>
    void onTweenOver()
    {
        m_flyIcon.gameObject.SetActive(false);
        if(m_usedItem == PurchasedItem.ItemAfterGame_PlusStep)
        {
            // Plus-step only refreshes the head display with the current step limit; the limit
            // itself is not changed here.
            UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
            GameLogic.Singleton.RestoreCountDown();
        }
        else if(m_usedItem == PurchasedItem.ItemAfterGame_PlusTime)
        {
            // Plus-time sets the remaining game time to 15 rather than adding to it.
            GameLogic.Singleton.SetGameTime(15);
            GameLogic.Singleton.RestoreCountDown();
        }
        else if (m_usedItem == PurchasedItem.ItemAfterGame_AddCountDownNumber)
        {
            GameLogic.Singleton.RestoreCountDown();

            // A stage whose step limit is 0 is treated as timed and gets 15 more seconds;
            // otherwise 5 steps are added, e.g. 2 steps left becomes 7.
            if (GlobalVars.CurStageData.StepLimit == 0)
            {
                GameLogic.Singleton.AddGameTime(15);
            }
            else
            {
                GameLogic.Singleton.PlayingStageData.StepLimit += 5; //5 steps
                UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
            }
        }
        // Whatever the item, play returns to PlayingUpdate and resumes, and the in-use item and
        // quit lock are cleared.
        GameLogic.Singleton.SetGameFlow(GameState.PlayingUpdate);
        GameLogic.Singleton.ResumeGame();
        GlobalVars.UsingItem = PurchasedItem.None;

        GameLogic.Singleton.m_isLockQuit = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Quest tips are refreshed every frame.
        GameQuestHandler.Instance.setQuestTips(m_questTips);
    }

    public override void OnShow()
	{
		base.OnShow ();
        GlobalVars.IsGamePlaying = true;
        UIGameHead uiHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
        m_itemTip.clear();
        for (int i = 0; i < m_titleAnchors.Length; i++)
        {
            m_titleAnchors[i].m_target = uiHead.getTitleAnchor();
        }
        // Slot 2 is left unchanged when the stage has neither a time limit nor chocolate; the loop
        // below then hides its button, provided that item counts as unlocked.
        m_items[0] = PurchasedItem.ItemInGame_Resort;
        m_items[1] = PurchasedItem.ItemInGame_Hammer;
        if(GlobalVars.CurStageData.TimeLimit > 0)
        {
            m_items[2] = PurchasedItem.ItemInGame_TimeStoper;
        }
        else if(GlobalVars.CurStageData.ChocolateCount > 0)
        {
            m_items[2] = PurchasedItem.ItemInGame_ChocoStoper;
        }
        m_items[3] = PurchasedItem.ItemInGame_HammerBig;
        refreshNum();

        UISprite btnIcon = GetChildComponent<UISprite>("Item3Icon");
        // A button is shown only if its item is unlocked for the current available stage count, or
        // in developer mode; slot 2 also needs a time limit or chocolate and takes its icon from
        // that item.
        for (int i = 0; i < 4; i++)
        {
            DataItem tmpItem = DataManager.Instance.getItemFromPurchase(m_items[i]);
            if (DataManager.Instance.m_toturialDB.isUnlock(tmpItem.m_id, GlobalVars.AvailabeStageCount) || GlobalVars.DeveloperMode)
            {
                if (i == 2)
                {
                    if (GlobalVars.CurStageData.TimeLimit > 0)
                    {
                        DataItem timeStopTp = DataManager.Instance.getItemFromPurchase(PurchasedItem.ItemInGame_TimeStoper);
                        btnIcon.spriteName = timeStopTp.m_texture;
                        m_itemBtn[2].gameObject.SetActive(true);
                    }
                    else if (GlobalVars.CurStageData.ChocolateCount > 0)
                    {
                        DataItem chocoStopIt = DataManager.Instance.getItemFromPurchase(PurchasedItem.ItemInGame_ChocoStoper);
                        btnIcon.spriteName = chocoStopIt.m_texture;
                        m_itemBtn[2].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_itemBtn[2].gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_itemBtn[i].gameObject.SetActive(true);
                }
            }
            else
            {
                m_itemBtn[i].gameObject.SetActive(false);
            }
        }
        // Visibility is set first because UpdateItemButtons skips inactive buttons.
        UpdateItemButtons();
        GameSdk.mInstance.OnGameStart();
        if (GlobalVars.DeveloperMode)
        {
            m_debugBtn.gameObject.SetActive(true);
        }
        else
        {
            m_debugBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shifts t's local position down by the head offset's y and by offset, converts it to world
    /// space through t's parent, then maps it through uic's viewport into camera c's world space
    /// with z zeroed; e.g. local y 100, head offset y 20, offset (0,10) gives y 90 before
    /// conversion.
    /// </summary>
    Vector3 translatePos(Camera c, Camera uic, Transform t, Vector2 offset)
    {
        Vector3 ret = t.localPosition;
        ret.y -= m_headOffset.localPosition.y;
        ret.x += offset.x;
        ret.y += offset.y;
        ret = t.parent.TransformPoint(ret);
        ret = uic.WorldToViewportPoint(ret);
        ret = c.ViewportToWorldPoint(ret);
        ret.z = 0.0f;
        return ret;
    }

    public void UpdateCoolDown(float val)
    {
        // Only slot 2 has a cooldown fill; val is written straight to the sprite's fill amount.
        m_coolDownSprite[2].fillAmount = val;
    }

    public void SetIcePingPong(float alpha)
    {
        m_jellyAdditiveSprite.alpha = alpha;
        m_jellyDoubleAdditiveSprite.alpha = alpha;
    }

    public void checkItemTip()
    {
        // Every slot whose item qualifies gets a tip, so more than one can show at once.
        for(int i = 0; i < m_items.Length; i ++)
        {
            string itemTipId = checkItemTip(DataManager.Instance.getItemFromPurchase(m_items[i]));
            if(!string.IsNullOrEmpty(itemTipId))
            {
                m_itemTip.show(itemTipId, m_items[i], i);
            }
        }
    }

    string checkItemTip(DataItem item)
    {
        // Hammer tips need a step-limited stage with at most 5 steps left; jelly targets also need
        // jelly in the stage and at most 5 remaining.
        if(item.m_purchaseEnum == PurchasedItem.ItemInGame_Hammer || item.m_purchaseEnum == PurchasedItem.ItemInGame_HammerBig)
        {
            if(GlobalVars.CurStageData.StepLimit <= 0)
            {
                return null;
            }
            if(GameLogic.Singleton.PlayingStageData.StepLimit > 5)
            {
                return null;
            }
            if(GameLogic.Singleton.PlayingStageData.Target == GameTarget.ClearJelly)
            {
                if(GameLogic.Singleton.PlayingStageData.GetJellyCount() > 5)
                {
                    return null;
                }
                if(GlobalVars.CurStageData.GetJellyCount() <= 0)
                {
                    return null;
                }
            }
            if(GameLogic.Singleton.PlayingStageData.Target == GameTarget.ClearChoco)
            {
                int chocolate = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 0).Count;
                int wormHole = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 10).Count;
                int milkGenerator = GameLogic.Singleton.PlayingStageData.FindGridWith(GridFlag.Chocolate, 11).Count;
                // milkGenerator counts double: 2 chocolate, 1 wormHole and 1 milkGenerator sum to
                // 5, which still shows the tip; 6 or more does not.
                if((chocolate + wormHole + milkGenerator * 2) > 5)
                {
                    return null;
                }
            }

            //item number
            if (DataManager.Instance.getItemNumber(item.m_id) < 0)
            {
                return null;
            }
            return "HummerFTUE1";
        }
        else if(item.m_purchaseEnum == PurchasedItem.ItemInGame_TimeStoper)
        {
            if(GlobalVars.CurStageData.TimeLimit <= 0)
            {
                return null;
            }
            // In a timed stage the tip appears once 15 or fewer remain.
            if(GameLogic.Singleton.PlayingStageData.TimeLimit <= 15)
            {
                return "TimeStopFTUE1";
            }
            return null;
        }
        return null;
    }

    //更新4个道具的按钮，是否可交互状态
    //是否显示冷却状态
	public void UpdateItemButtons()
	{
        // Hard-coded to 4, matching the sizes of the slot arrays.
        for (int i = 0; i < 4; ++i)
        {
            if(!m_itemBtn[i].gameObject.activeSelf)
            {
                continue;
            }
			if (i == 2)
            {
                // While either stopper effect is active, slot 2 is disabled and shows a full
                // cooldown overlay; every other visible slot is enabled with its overlay hidden.
                if (GameLogic.Singleton.IsUsingStopTimeItem || GameLogic.Singleton.IsStopingChocoGrowItem)
                {
                    m_itemBtn[i].enabled = false;
                    m_coolDownSprite[i].gameObject.SetActive(true);
                    m_coolDownSprite[i].fillAmount = 1;
                    continue;
                }
			}
            m_coolDownSprite[i].gameObject.SetActive (false);
            m_itemBtn[i].enabled = true;
		}
	}

    //显示或隐藏硬币累计
    public void ShowCoin(bool bShow)
    {
        // Showing starts at once; hiding waits 1 before the tween plays in reverse.
        if (bShow)
        {
            m_showCoinTweener.delay = 0f;
        }
        else
        {
            m_showCoinTweener.delay = 1;
        }
        m_showCoinTweener.Play(bShow);

        // The coin count is set on every call, shown or hidden.
        NumberDrawer nd = GetChildComponent<NumberDrawer>("CoinCount");
        nd.SetNumber(DataManager.Instance.Gold, 0.1f);
    }

    public void UserOrBuyItem(PurchasedItem item)
    {
        // Items can only be used during PlayingUpdate, when GameLogic allows it, and while the
        // no-target purchase window is closed.
        if (GameLogic.Singleton.GetGameFlow() != GameState.PlayingUpdate) { return; }
        //引导时候禁止使用道具
        if (GameLogic.Singleton.CanUseItem() == false) { return; }
        //禁止在是否购买的界面，额外购买道具，
        if (UIWindowManager.Singleton.GetUIWindow<UIPurchaseNoTarget>().IsShow == true) { return; }
        // Set before the null check, so it stays set even when no item data exists.
        GlobalVars.UsingItem = item;
        DataItem useItem = DataManager.Instance.getItemFromPurchase(item);
        if (useItem == null)
        {
            return;
        }
        // With none owned the buy dialog opens with onBuyItem as its callback; otherwise hammers
        // open the target-picking window and other items open the no-target window, the same
        // window whose visibility blocks further use above.
        if (DataManager.Instance.getItemNumber(useItem.m_id) <= 0)
        {
            UIBuyItem.Instance.show(useItem, onBuyItem, true);
        }
        else
        {
            if (item == PurchasedItem.ItemInGame_Hammer || item == PurchasedItem.ItemInGame_HammerBig )
            {
                UIWindow uiWindow = UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>();
                uiWindow.ShowWindow();
            }
            else
            {
                UIWindow uiWindow = UIWindowManager.Singleton.GetUIWindow<UIPurchaseNoTarget>();
                uiWindow.ShowWindow();
            }
        }
    }

    //刷新数量
    public void refreshNum()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            DataItem tp = DataManager.Instance.getItemFromPurchase(m_items[i]);
            // Slots without item data are skipped, leaving their number display as it was.
            if(tp == null)
            {
                continue;
            }
            int num = DataManager.Instance.getItemNumber(tp.m_id);
            m_itemNums[i].setNum(num);
        }
    }

    //购买后的回调
    void onBuyItem(DataItem it)
    {
        // A null item means nothing was bought, so only the in-use item is cleared; in both cases
        // the game resumes.
        if(it != null)
        {
            if(it.m_purchaseEnum == PurchasedItem.ItemInGame_HammerBig)
            {
                DataManager.Instance.addBanTip(8);
            }
            refreshNum();
            // Only the first slot holding the bought item gets the fly animation.
            for (int i = 0; i < m_items.Length; i++)
            {
                if (it.m_purchaseEnum == m_items[i])
                {
                    startBuyItemFly(i);
                    break;
                }
            }
        }
        else
        {
            GlobalVars.UsingItem = PurchasedItem.None;
        }
        GameLogic.Singleton.ResumeGame();
    }

    void OnEditStageClicked()
    {
        // The editor window is created on first click and reused after that.
        if (UIWindowManager.Singleton.GetUIWindow<UIStageEditor>() == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIStageEditor>(UIWindowManager.Anchor.Right, false, true);
        }
        UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().ShowWindow();
        GlobalVars.EditStageMode = true;
    }
}
