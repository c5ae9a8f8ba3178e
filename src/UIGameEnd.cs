/*
 * Shows the stage's end screen in the layout picked by two public flags, which callers set before
 * showing it; OnShow switches boards and fills the win or failure one. ShowFail also picks the
 * after-game item that continue offers and keeps it in m_continueItem, which the continue handlers
 * read later, so they rely on ShowFail having run. A bought item comes back to the same use path
 * as an owned one.
 */
using UnityEngine;

/// <summary>
/// The end of a stage, in one of three layouts chosen when it shows: the win (isWin: stars, score,
/// best score, next or replay), the failure (isGameEndToBuy: what the goal was, a tip, how much
/// was left, and a continue with the after-game item), or the quit question from the bottom bar
/// (neither: resume or give up). Giving up hands the stage to GameLogic.GiveUp, which counts the
/// failure and shows UIRetry; after a tutorial stage UIFailedFTUE comes up over it.
/// </summary>
public class UIGameEnd : UIWindow
{
    /// <summary>
    /// Read by OnShow, where true selects the win board. OnHide sets it back to false, so each win
    /// must set it again before showing.
    /// </summary>
    public bool isWin;
    /// <summary>
    /// Selects the failure board when isWin is false; unlike isWin it is not reset on hide and
    /// keeps its last value.
    /// </summary>
    public bool isGameEndToBuy;

    private GameObject m_winBoard;
    private GameObject m_failBoard;
    private GameObject m_quitBoard;
    private GameObject m_giveUpBtn;
    private UISprite[] m_winStars = new UISprite[3];
    private UILabel m_winScore;
    private UILabel m_winBest;
    private UILabel m_failText;
    private UILabel m_failTip;
    private UILabel m_failTarget;
    private UISprite m_continueIcon;
    private UILabel m_continueText;
    private UILabel m_continueNum;
    private SharePanelUI m_share;

    /// <summary>
    /// Set only by ShowFail and used by the continue handlers; it decides both the item offered and
    /// whether UseContinue raises the move limit.
    /// </summary>
    private PurchasedItem m_continueItem;

    public override void OnCreate()
    {
        base.OnCreate();
        m_winBoard = GetChildComponent<Transform>("WinBoard").gameObject;
        m_failBoard = GetChildComponent<Transform>("FailBoard").gameObject;
        m_quitBoard = GetChildComponent<Transform>("QuitBoard").gameObject;
        m_giveUpBtn = GetChildComponent<Transform>("GiveUpBtn").gameObject;
        // WinStar1 to WinStar3 fill indexes 0 to 2; ShowWin lights them from index 0 up.
        for (int i = 0; i < 3; i++)
        {
            m_winStars[i] = GetChildComponent<UISprite>("WinStar" + (i + 1));
        }
        m_winScore = GetChildComponent<UILabel>("WinScore");
        m_winBest = GetChildComponent<UILabel>("WinBest");
        m_failText = GetChildComponent<UILabel>("FailText");
        m_failTip = GetChildComponent<UILabel>("FailTip");
        m_failTarget = GetChildComponent<UILabel>("FailTarget");
        m_continueIcon = GetChildComponent<UISprite>("ContinueIcon");
        m_continueText = GetChildComponent<UILabel>("ContinueText");
        m_continueNum = GetChildComponent<UILabel>("ContinueNum");

        // The share panel's parts are found by name here and handed to it; hideAll keeps it out of
        // view until ShowWin calls tryToShow.
        m_share = GetChildComponent<SharePanelUI>("SharePanel");
        m_share.m_bottomTween = GetChildComponent<ShowSimpleUIEffect>("ShareBottom");
        m_share.m_tween = GetChildComponent<ShowSimpleUIEffect>("ShareStory");
        m_share.m_friendsIcons = new UITexture[4];
        for (int i = 0; i < m_share.m_friendsIcons.Length; i++)
        {
            m_share.m_friendsIcons[i] = GetChildComponent<UITexture>("ShareFriendIcon" + i);
        }
        m_share.m_mask = GetChildComponent<Transform>("ShareMask").gameObject;
        m_share.m_bottomText = GetChildComponent<UILabel>("ShareBottomText");
        m_share.m_selfIcon = GetChildComponent<UITexture>("ShareSelfIcon");
        m_share.m_friendIcon = GetChildComponent<UITexture>("ShareFriendHead");
        m_share.m_friendBoard = GetChildComponent<Transform>("ShareFriendBoard").gameObject;
        m_share.m_storyBoard = GetChildComponent<Transform>("ShareStoryBoard").gameObject;
        m_share.m_text = GetChildComponent<UILabel>("ShareText");
        m_share.hideAll();

        AddChildComponentMouseClick("NextBtn", OnNextClicked);
        AddChildComponentMouseClick("WinRetryBtn", OnWinRetryClicked);
        AddChildComponentMouseClick("ContinueBtn", OnContinueClicked);
        AddChildComponentMouseClick("ResumeBtn", OnResumeClicked);
        AddChildComponentMouseClick("GiveUpBtn", OnGiveUpClicked);
        AddChildComponentMouseClick("ShareBtn", m_share.onClickShare);
        AddChildComponentMouseClick("ShareBottomBtn", m_share.onClickShareBottom);
        AddChildComponentMouseClick("ShareCloseBtn", m_share.closeStory);
    }

    public override void OnShow()
    {
        base.OnShow();
        // The two flags give exactly one active board: win, failure when isGameEndToBuy is set, or
        // the quit question when neither is.
        m_winBoard.SetActive(isWin);
        m_failBoard.SetActive(!isWin && isGameEndToBuy);
        m_quitBoard.SetActive(!isWin && !isGameEndToBuy);
        m_giveUpBtn.SetActive(!isWin);
        if (isWin)
        {
            ShowWin();
        }
        else if (isGameEndToBuy)
        {
            ShowFail();
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        isWin = false;
        m_share.hideAll();
    }

    private void ShowWin()
    {
        StageData cd = GlobalVars.CurStageData;
        int score = GameLogic.Singleton.GetScore();
        // Stars start at 1 and rise to i + 1 for each of StarScore[1] and StarScore[2] the score
        // reaches; StarScore[0] is not checked. With thresholds 1000, 3000 and 6000, a score of
        // 4000 gives 2 stars and 7000 gives 3.
        int stars = 1;
        for (int i = 1; i < 3; i++)
        {
            if (score >= cd.StarScore[i])
            {
                stars = i + 1;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            // Earned stars get the "LightStar" sprite, the others "Start".
            m_winStars[i].spriteName = i < stars ? "LightStar" : "Start";
        }
        m_winScore.text = string.Format(Localization.Get("GameEnd_Score"), score);
        m_winBest.text = string.Format(Localization.Get("GameEnd_Best"), GlobalVars.StageScoreArray[GlobalVars.CurStageNum - 1]);
        m_share.tryToShow();
    }

    private void ShowFail()
    {
        StageData cd = GlobalVars.CurStageData;
        // The level type picks the failure text and tip from the tutorial data.
        LevelTypeData type = DataManager.Instance.m_toturialDB.getLevelTypeData(GetLevelType(cd));
        m_failText.text = Localization.Get(type.m_failText);
        m_failTip.text = Localization.Get(type.getFailTip(DataManager.Instance.m_toturialDB.m_flowerTips));
        // cd holds the goal as loaded and PlayingStageData the live board; GetLeftText compares
        // the two.
        m_failTarget.text = GetLeftText(cd, GameLogic.Singleton.PlayingStageData);

        // An expired countdown block is checked before the time limit, so a timed stage with one
        // still offers more countdown; otherwise timed stages offer more time and the rest more
        // moves.
        if (IsCountDownOut(GameLogic.Singleton.PlayingStageData))
        {
            m_continueItem = PurchasedItem.ItemAfterGame_AddCountDownNumber;
        }
        else if (cd.TimeLimit > 0)
        {
            m_continueItem = PurchasedItem.ItemAfterGame_PlusTime;
        }
        else
        {
            m_continueItem = PurchasedItem.ItemAfterGame_PlusStep;
        }
        DataItem item = DataManager.Instance.getItemFromPurchase(m_continueItem);
        m_continueIcon.spriteName = item.m_texture;
        m_continueText.text = Localization.Get(item.m_des);
        int num = DataManager.Instance.getItemNumber(item.m_id);
        // An owned item shows its count, such as "x2"; with none the price shows and continuing
        // first opens the buy window.
        if (num > 0)
        {
            m_continueNum.text = "x" + num;
        }
        else
        {
            m_continueNum.text = string.Format(Localization.Get("GameEnd_Price"), DataManager.Instance.getItemPrice(item));
        }
    }

    private static LevelType GetLevelType(StageData cd)
    {
        // A time limit decides the type before the goal does; goals not listed, such as GetScore,
        // count as score levels.
        if (cd.TimeLimit > 0)
        {
            return LevelType.time;
        }
        switch (cd.Target)
        {
            case GameTarget.ClearJelly:
                return LevelType.ice;
            case GameTarget.BringFruitDown:
                return LevelType.diamond;
            case GameTarget.Collect:
                return LevelType.collect;
            case GameTarget.ClearChoco:
                return LevelType.ClearChoco;
        }
        return LevelType.score;
    }

    /// <summary>
    /// What was left of the goal, when it is within the SetGameEndData limit of that goal.
    /// </summary>
    private static string GetLeftText(StageData cd, StageData sd)
    {
        // Text is given only when 0 < left <= limit. Fruit goals 3 and 2 with 1 and 2 brought down
        // give 2 + 0 = 2, shown if m_NutsNumFailToShow is at least 2; Mathf.Max stops a surplus of
        // one kind offsetting a shortfall of another.
        SetGameEndData limits = SetGameEndData.Instance;
        int left = 0;
        int limit = 0;
        string key = string.Empty;
        switch (cd.Target)
        {
            case GameTarget.ClearJelly:
                // Jelly and chocolate left are read straight off the live board.
                left = sd.GetJellyCount();
                limit = limits.m_IceNumFailToShow;
                key = "GameEnd_Left_Jelly";
                break;
            case GameTarget.BringFruitDown:
                left = Mathf.Max(0, cd.Nut1Count - sd.Nut1Count) + Mathf.Max(0, cd.Nut2Count - sd.Nut2Count);
                limit = limits.m_NutsNumFailToShow;
                key = "GameEnd_Left_Fruit";
                break;
            case GameTarget.Collect:
                // Sums the three collect kinds, each clamped at zero.
                for (int i = 0; i < 3; i++)
                {
                    left += Mathf.Max(0, cd.CollectCount[i] - sd.CollectCount[i]);
                }
                limit = limits.m_CollectNumFailToShow;
                key = "GameEnd_Left_Collect";
                break;
            case GameTarget.ClearChoco:
                left = sd.ChocolateCount;
                limit = limits.m_chocoFailToShow;
                key = "GameEnd_Left_Choco";
                break;
            case GameTarget.GetScore:
                // Score uses the first star's threshold and sets limit to left, so any shortfall
                // is shown.
                left = Mathf.Max(0, cd.StarScore[0] - GameLogic.Singleton.GetScore());
                limit = left;
                key = "GameEnd_Left_Score";
                break;
        }
        // Targets outside the switch keep left at 0 and give no text.
        if (left <= 0 || left > limit)
        {
            return string.Empty;
        }
        return string.Format(Localization.Get(key), left);
    }

    /// <summary>
    /// A countdown block on the board reached 0.
    /// </summary>
    private static bool IsCountDownOut(StageData sd)
    {
        // Scans every cell; one counts only if it holds a colour, is a normal countdown block, and
        // its count is 0 or below.
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                if (sd.BlockColors[x, y] != TBlockColor.EColor_None && sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_NormalCountDown
                    && sd.BlockCountDown[x, y] <= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void OnNextClicked()
    {
        HideWindow();
        CapsAppLaugher.Instance.changeSceneToMain();
    }

    public void OnWinRetryClicked()
    {
        HideWindow();
        UIWindowManager.Singleton.GetUIWindow<UIRetry>().ShowWindow();
    }

    /// <summary>
    /// An owned after-game item is used at once; without one it is bought first.
    /// </summary>
    public void OnContinueClicked()
    {
        DataItem item = DataManager.Instance.getItemFromPurchase(m_continueItem);
        if (DataManager.Instance.getItemNumber(item.m_id) <= 0)
        {
            UIBuyItem.Instance.show(item, OnBuyContinue, true);
            return;
        }
        UseContinue(item);
    }

    private void OnBuyContinue(DataItem item)
    {
        // UIBuyItem calls back with the item when bought, then with null as it hides.
        if (item != null)
        {
            UseContinue(item);
        }
    }

    /// <summary>
    /// The item flies to the bottom bar, which gives its moves or seconds and resumes play.
    /// </summary>
    private void UseContinue(DataItem item)
    {
        // One item is taken and the save file written straight away, so the stored count drops
        // before play resumes.
        DataManager.Instance.subItemNumber(item.m_id, 1);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        CapsApplication.Singleton.SubmitUseItemData(item.m_id);
        // Only extra moves are applied here, raising StepLimit by the item's m_number; the other
        // items get no change in this method.
        if (m_continueItem == PurchasedItem.ItemAfterGame_PlusStep)
        {
            GameLogic.Singleton.PlayingStageData.StepLimit += item.m_number;
        }
        // Both GlobalVars.UsingItem and the bottom bar's m_usedItem are set before startFly, which
        // starts the icon from the continue button's position.
        GlobalVars.UsingItem = m_continueItem;
        UIGameBottom bottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
        bottom.m_usedItem = m_continueItem;
        bottom.startFly(m_continueIcon.transform, item.m_texture);
        HideWindow();
    }

    public void OnResumeClicked()
    {
        HideWindow();
        GameLogic.Singleton.ResumeGame();
    }

    public void OnGiveUpClicked()
    {
        HideWindow();
        // IsInFTUE is asked after GiveUp, so it must still report the tutorial stage once the
        // failure has been counted.
        GameLogic.Singleton.GiveUp();
        if (GameLogic.Singleton.IsInFTUE())
        {
            ShowFailedFTUE();
        }
    }

    /// <summary>
    /// After a failed tutorial stage: help opens the rules, try again plays the stage again
    /// through UIRetry.
    /// </summary>
    private void ShowFailedFTUE()
    {
        UIWindowManager wm = UIWindowManager.Singleton;
        UIFailedFTUE ftue = wm.GetUIWindow<UIFailedFTUE>();
        // The window is made on first need and reused on later failures.
        if (ftue == null)
        {
            ftue = wm.CreateWindow<UIFailedFTUE>(UIWindowManager.Anchor.Center, false, true);
        }
        // Both callbacks are set again on every showing and capture this window manager and
        // window; each hides the tutorial window first.
        ftue.NeedHelpFunc = () =>
        {
            ftue.HideWindow();
            if (wm.GetUIWindow<UIHowToPlay>() == null)
            {
                wm.CreateWindow<UIHowToPlay>(UIWindowManager.Anchor.Center, false, true);
            }
            wm.GetUIWindow<UIHowToPlay>().ShowWindow();
        };
        ftue.RestartFunc = () =>
        {
            ftue.HideWindow();
            // Restarting uses UIRetry's own retry handler, so the replay follows the same path as
            // the retry window's button.
            wm.GetUIWindow<UIRetry>().OnRetryClicked();
        };
        ftue.ShowWindow();
    }
}
