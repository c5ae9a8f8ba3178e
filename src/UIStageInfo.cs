/*
 * Builds the panel's widget references once in OnCreate, refills them from the current stage's
 * saved data on each OnShow, and turns the slot picks into the item list the game reads. The
 * arrays of three share one index, so slot i's item, pick flag, button, icon, count label and pick
 * mark always belong together. refreshNum is the one step that shows counts and pick marks, and it
 * also drops any pick whose item count has fallen to zero. The item tutorial is started and ended
 * from outside through startTouturial and finishToturial, and finishing it picks the tutorial's
 * item.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The panel before a stage (GlobalVars.CurStageNum): number, target, stars, best score, quest
/// stars and three pre-game item slots. A slot with items toggles its pick, an empty one opens the
/// buy dialog. Play spends a heart (not during the VIP unlimited hour), takes the picked items
/// (kept in m_usingItems for the game) and loads the game.
/// </summary>
public class UIStageInfo : UIWindow
{
    /// <summary>
    /// The pre-game items taken for the stage being started, read by the game when it begins.
    /// </summary>
    public static List<PurchasedItem> m_usingItems = new List<PurchasedItem>();

    /// <summary>
    /// Filled in OnShow; slot 0 depends on the stage, slots 1 and 2 are fixed.
    /// </summary>
    private PurchasedItem[] m_items = new PurchasedItem[3];
    private bool[] m_picked = new bool[3];
    private Transform[] m_itemBtns = new Transform[3];
    private UISprite[] m_itemIcons = new UISprite[3];
    private UILabel[] m_itemNums = new UILabel[3];
    private GameObject[] m_itemPicks = new GameObject[3];
    private GameObject[] m_stars = new GameObject[3];

    private UILabel m_stageNum;
    private UILabel m_target;
    private UILabel m_bestScore;
    private UIStageChallenge m_challenge;
    private StageToturialUI m_toturial;
    private PurchasedItem m_toturialItem;

    public override void OnCreate()
    {
        base.OnCreate();
        m_stageNum = GetChildComponent<UILabel>("StageNum");
        m_target = GetChildComponent<UILabel>("TargetLabel");
        m_bestScore = GetChildComponent<UILabel>("BestScore");
        for (int i = 0; i < 3; i++)
        {
            // A per-iteration copy for the click lambda: a for variable is shared by all
            // iterations, so capturing i would hand 3 to every handler.
            int index = i;
            // Stars are named from 1 (Star1 to Star3) while item slots are named from 0 (Item0 to
            // Item2).
            m_stars[i] = GetChildComponent<Transform>("Star" + (i + 1)).gameObject;
            m_itemBtns[i] = GetChildComponent<Transform>("Item" + i);
            m_itemIcons[i] = GetChildComponent<UISprite>("Item" + i + "Icon");
            m_itemNums[i] = GetChildComponent<UILabel>("Item" + i + "Num");
            m_itemPicks[i] = GetChildComponent<Transform>("Item" + i + "Pick").gameObject;
            AddChildComponentMouseClick("Item" + i, () => { OnItemClicked(index); });
        }

        // The view holds no references, so the quest stars and the item tutorial are wired here.
        m_challenge = GetChildComponent<UIStageChallenge>("Challenge");
        m_challenge.m_stars = new GameObject[3];
        m_challenge.m_darkStars = new GameObject[3];
        m_challenge.m_rewards = new UILabel[3];
        m_challenge.m_rewardAnchor = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_challenge.m_stars[i] = GetChildComponent<Transform>("QuestStar" + i).gameObject;
            m_challenge.m_darkStars[i] = GetChildComponent<Transform>("QuestDarkStar" + i).gameObject;
            m_challenge.m_rewards[i] = GetChildComponent<UILabel>("QuestReward" + i);
            m_challenge.m_rewardAnchor[i] = GetChildComponent<Transform>("QuestRewardAnchor" + i).gameObject;
        }

        m_toturial = GetChildComponent<StageToturialUI>("Toturial");
        m_toturial.m_info = this;
        m_toturial.m_handTran = GetChildComponent<Transform>("ToturialHand");
        m_toturial.m_icon = GetChildComponent<UISprite>("ToturialIcon");
        m_toturial.m_num = GetChildComponent<UINumWithBg>("ToturialNum");
        m_toturial.m_num.m_num = GetChildComponent<UILabel>("ToturialNumText");
        m_toturial.m_num.m_shortBg = GetChildComponent<Transform>("ToturialNumShortBg").gameObject;
        m_toturial.m_num.m_bg = GetChildComponent<Transform>("ToturialNumBg").gameObject;
        // Kept hidden until startTouturial places and shows it.
        m_toturial.gameObject.SetActive(false);

        AddChildComponentMouseClick("ToturialHand", m_toturial.onClick);
        AddChildComponentMouseClick("QuestDetailBtn", m_challenge.onClickOpenDetial);
        AddChildComponentMouseClick("PlayBtn", OnPlayClicked);
        AddChildComponentMouseClick("CloseBtn", OnCloseClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        int stage = GlobalVars.CurStageNum;
        StageData data = GlobalVars.CurStageData;
        // CurStageNum is 1-based and the arrays are 0-based: stage 5 reads StageScoreArray[4] and
        // StageStarArray[4], and sets up the challenge with 4.
        m_stageNum.text = string.Format(Localization.Get("StageInfo_Stage"), CapsConfig.GetStageNumber(stage - 1));
        m_target.text = Localization.Get("StageInfo_Target_" + data.Target);
        m_bestScore.text = string.Format(Localization.Get("StageInfo_BestScore"), GlobalVars.StageScoreArray[stage - 1]);
        for (int i = 0; i < 3; i++)
        {
            // Star i shows when i is below the stars earned: with 2 earned, Star1 and Star2 show
            // and Star3 hides.
            m_stars[i].SetActive(i < GlobalVars.StageStarArray[stage - 1]);
        }
        m_challenge.setup(stage - 1);

        // A stage with TimeLimit above 0 offers extra time; any other value offers extra steps.
        m_items[0] = data.TimeLimit > 0 ? PurchasedItem.ItemPreGame_PlusTime : PurchasedItem.ItemPreGame_PlusStep;
        m_items[1] = PurchasedItem.ItemPreGame_AddEatColor;
        m_items[2] = PurchasedItem.ItemPreGame_ExtraScore;
        for (int i = 0; i < 3; i++)
        {
            DataItem item = DataManager.Instance.getItemFromPurchase(m_items[i]);
            // Picks are reset on every show, so a pick never carries over from an earlier opening
            // of the panel.
            m_picked[i] = false;
            m_itemIcons[i].spriteName = item.m_texture;
            // A slot whose item isn't unlocked at the available stage count is hidden, unless
            // developer mode is on.
            m_itemBtns[i].gameObject.SetActive(DataManager.Instance.m_toturialDB.isUnlock(item.m_id, GlobalVars.AvailabeStageCount) || GlobalVars.DeveloperMode);
        }
        refreshNum();
        m_toturial.gameObject.SetActive(false);

        // The main menu stays hidden while this panel is up; OnCloseClicked shows it again.
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().HideWindow();
        UIUnlockItem.Instance.tryToshow(stage);
    }

    public override void OnHide()
    {
        base.OnHide();
        UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().HideWindow();
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }

    public void OnCloseClicked()
    {
        MapController.Instance.Map.CameraMove(false, 0);
        HideWindow();
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
    }

    public void OnPlayClicked()
    {
        // During unlimited hearts the whole heart check is skipped and no heart is spent.
        if (!VIP.Singleton.IsHeartUnlimited())
        {
            // With no hearts nothing is spent and no item is taken; the no-hearts window is told
            // to reopen this panel when it closes.
            if (GlobalVars.HeartCount <= 0)
            {
                HideWindow();
                UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().NeedOpenStageInfoAfterClose = true;
                UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().ShowWindow();
                return;
            }
            // The refill clock only runs below the maximum, so it starts with the first heart spent.
            if (GlobalVars.HeartCount >= GlobalVars.MaxHeartCount)
            {
                GlobalVars.GetHeartTime = LoginManager.Instance.ServerTime;
                SaveDataInJson.Instance.SetString(Constants.GetHeartTimeData, GlobalVars.GetHeartTime.ToString());
            }
            GlobalVars.HeartCount--;
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
        }

        // Cleared first so items from an earlier start are not handed to this game.
        m_usingItems.Clear();
        for (int i = 0; i < 3; i++)
        {
            DataItem item = DataManager.Instance.getItemFromPurchase(m_items[i]);
            // The count is checked again here, so a slot is spent only when one of its items is
            // actually left, and at most one per slot.
            if (m_picked[i] && DataManager.Instance.getItemNumber(item.m_id) > 0)
            {
                DataManager.Instance.subItemNumber(item.m_id, 1);
                m_usingItems.Add(m_items[i]);
            }
        }
        // Runs after both the heart and the item changes, even when neither changed.
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");

        UIFTUE ftue = UIWindowManager.Singleton.GetUIWindow<UIFTUE>();
        if (ftue != null && ftue.Visible)
        {
            ftue.EndFTUE();
        }
        MapController.m_isPressPlay = true;
        HideWindow();
        // The app flow is switched to the game before the scene change begins.
        GlobalVars.CurAppFlow = TAppFlow.Game;
        CapsAppLaugher.Instance.changeSceneToGame();
    }

    /// <summary>
    /// Null when the panel doesn't offer item, such as extra time on a stage without a time limit.
    /// </summary>
    public Transform getItemTrans(PurchasedItem item)
    {
        for (int i = 0; i < 3; i++)
        {
            if (m_items[i] == item)
            {
                return m_itemBtns[i];
            }
        }
        return null;
    }

    public void refreshNum()
    {
        for (int i = 0; i < 3; i++)
        {
            DataItem item = DataManager.Instance.getItemFromPurchase(m_items[i]);
            int num = DataManager.Instance.getItemNumber(item.m_id);
            m_itemNums[i].text = num.ToString();
            // A pick survives only while the count is above 0, so spending or losing the last item
            // clears its mark.
            m_picked[i] = m_picked[i] && num > 0;
            m_itemPicks[i].SetActive(m_picked[i]);
        }
    }

    /// <summary>
    /// Does nothing when item isn't in a slot; the tutorial is placed at the slot's local position.
    /// </summary>
    public void startTouturial(PurchasedItem item)
    {
        Transform slot = getItemTrans(item);
        if (slot == null)
        {
            return;
        }
        m_toturialItem = item;
        m_toturial.setup(slot.localPosition, DataManager.Instance.getItemFromPurchase(item));
        m_toturial.gameObject.SetActive(true);
    }

    /// <summary>
    /// Picks every slot holding the tutorial's item, then refreshNum drops that pick again if its
    /// count is 0.
    /// </summary>
    public void finishToturial()
    {
        m_toturial.gameObject.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            if (m_items[i] == m_toturialItem)
            {
                m_picked[i] = true;
            }
        }
        refreshNum();
    }

    private void OnItemClicked(int index)
    {
        DataItem item = DataManager.Instance.getItemFromPurchase(m_items[index]);
        // An empty slot opens the buy dialog instead of toggling; a bought item is not picked by
        // itself, and onBuyItem only refreshes the counts.
        if (DataManager.Instance.getItemNumber(item.m_id) <= 0)
        {
            UIBuyItem.Instance.show(item, onBuyItem);
            return;
        }
        m_picked[index] = !m_picked[index];
        refreshNum();
    }

    private void onBuyItem(DataItem item)
    {
        // A null result from the buy dialog leaves the panel as it is.
        if (item != null)
        {
            refreshNum();
        }
    }
}
