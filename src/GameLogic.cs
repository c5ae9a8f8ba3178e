/*
 * The stage being played. Init (called when the game scene comes in) makes the board from
 * GlobalVars.CurStageData and opens the game windows; Update, called once a frame by
 * CapsApplication, runs the clock and a timed state machine: a move swaps two neighbouring blocks
 * of the hexagonal grid, then one step every STEP_TIME clears the lines of 3+ (and the specials
 * they fire) or lets the blocks fall and new ones spawn, until the board is still. Then the move
 * is counted (countdown blocks, chocolate), and the goal met starts the end bonus and the win,
 * moves or time out the failure. Blocks move instantly; the board is data only, in
 * PlayingStageData (Grid, GridData, BlockColors, BlockSpecials, BlockCountDown).
 *
 * Grid: columns x, rows y from the top, odd columns half a cell lower. The six neighbours are the
 * directions 0 up, 1 up-right, 2 down-right, 3 down, 4 down-left, 5 up-left; direction d and d+3
 * make the line axis d (StripeDir0 the column, StripeDir1 up-right, StripeDir2 down-right).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GlobalVars.CurStageData stays unchanged during play and is the reference for goals and limits,
/// while PlayingStageData is a clone that every board method edits in place. Input, items, skills
/// and the end bonus all end in the same resolve loop: they change cells or queue blasts in
/// m_effects, then BeginResolve hands control to DoStep, which alternates Eliminate and Fall each
/// STEP_TIME until OnBoardStable picks the next state. m_gameState gates everything, since touches
/// and items need PlayingUpdate and the step timer only runs in PlayingMove. The same System.Random
/// serves every random board choice, so a fixed seed repeats a play only when the same calls come
/// in the same order.
/// </summary>
public class GameLogic
{
    /// <summary>
    /// Base seconds between two resolve steps; StepTime divides it by the game speed.
    /// </summary>
    const float STEP_TIME = 0.15f;
    /// <summary>
    /// Seconds the target popup stays up before play starts on its own.
    /// </summary>
    const float START_TIME = 3f;
    /// <summary>
    /// Seconds the time-stop item holds the clock; also the full length of the cooldown bar.
    /// </summary>
    const float TIME_STOP_TIME = 10f;
    /// <summary>
    /// Moves during which the chocolate stopper keeps chocolate from growing.
    /// </summary>
    const int CHOCO_STOP_MOVES = 5;
    /// <summary>
    /// World units between two column centres; rows are ROW_SPACING apart, and odd columns sit half
    /// a row lower.
    /// </summary>
    const float COLUMN_SPACING = 0.7f;
    const float ROW_SPACING = 0.8f;

    /// <summary>
    /// Points per cleared block, times the combo plus one capped at MAX_COMBO: 20 on the first
    /// clearing of a move, 40 after one fall, up to 100.
    /// </summary>
    const int BLOCK_SCORE = 20;
    /// <summary>
    /// Points for each blast that ProcessEffects takes from the queue.
    /// </summary>
    const int SPECIAL_SCORE = 60;
    /// <summary>
    /// Points for an opened cage, a lost stone or chocolate level, or a lost jelly layer.
    /// </summary>
    const int COVER_SCORE = 40;
    /// <summary>
    /// Points for each nut that reaches a FruitExit.
    /// </summary>
    const int NUT_SCORE = 1000;
    /// <summary>
    /// Cap of the combo multiplier: at combo 4 and above every block scores 5 × 20 = 100.
    /// </summary>
    const int MAX_COMBO = 5;

    /// <summary>
    /// A special block going off: a stripe clears its line, a bomb its neighbours, an EatAColor
    /// every block of color (EColor_None: the commonest colour).
    /// </summary>
    class Blast
    {
        /// <summary>
        /// Cell the blast goes off at: a stripe walks both ways from here, a bomb hits the six
        /// neighbours, an EatAColor ignores the cell.
        /// </summary>
        public int x;
        public int y;
        public TSpecialBlock special;
        public TBlockColor color;

        public Blast(int x, int y, TSpecialBlock special, TBlockColor color)
        {
            this.x = x;
            this.y = y;
            this.special = special;
            this.color = color;
        }
    }

    /// <summary>
    /// Set by the constructor and cleared by destroy, so it always points at the newest game.
    /// </summary>
    public static GameLogic Singleton
    {
        get;
        private set;
    }

    /// <summary>
    /// Clone made by ResetStage; its StepLimit and TimeLimit hold what is left, and its Nut1Count,
    /// Nut2Count and CollectCount count progress against the same fields of the stage data.
    /// </summary>
    public StageData PlayingStageData;

    /// <summary>
    /// The playing copy, not GlobalVars.CurStageData.
    /// </summary>
    public StageData stageConfig
    {
        get { return PlayingStageData; }
    }

    /// <summary>
    /// Header icons that collected fruits and items fly to, set by UIGameHead.SetStageTargetUI.
    /// </summary>
    public Transform[] collectNode = new Transform[3];
    /// <summary>
    /// Made on a new scene object in Init with a one-second duration.
    /// </summary>
    public TweenerData m_moonPositionTweenData;
    /// <summary>
    /// Blocks spawned per colour index since the colour rates last changed.
    /// </summary>
    public Dictionary<int, int> mColorSpawnCounts = new Dictionary<int, int>();
    /// <summary>
    /// Blocks of each stage colour on the board.
    /// </summary>
    public Dictionary<TBlockColor, int> mColorsCountForDebug = new Dictionary<TBlockColor, int>();
    /// <summary>
    /// Cells the big hammer would hit, set by SetHammerBigTargetsRings.
    /// </summary>
    public List<Position> m_hammerBigTargets = new List<Position>();

    /// <summary>
    /// The clock stops while the pre-game item icons fly (UIBuff).
    /// </summary>
    public bool PauseTime;
    /// <summary>
    /// No touch on the board while the pre-game item icons fly (UIBuff).
    /// </summary>
    public bool PauseTouch;
    /// <summary>
    /// Set on a win and on giving up; while set, CanTouch refuses every touch. ResetStage clears
    /// it.
    /// </summary>
    public bool m_gameFinishBlock;
    /// <summary>
    /// Set on a win and when the failure window opens; ResetStage clears it.
    /// </summary>
    public bool m_isLockQuit;
    /// <summary>
    /// Moves made this play, counted in TrySwap; ShowFTUEStep looks up FTUEMap with this count.
    /// </summary>
    public int m_currentStep;
    public bool mNeedCheckSkill;

    /// <summary>
    /// m_gameState decides what Update runs; m_stageStep is Start during normal play, SugarCrash
    /// during the end bonus and End once the game is over.
    /// </summary>
    private GameState m_gameState;
    private StageStep m_stageStep;
    private bool m_isPause;
    /// <summary>
    /// Made by ResetRandom; colours, shuffles, specials and chocolate growth all draw from it.
    /// </summary>
    private System.Random m_random;
    private Camera m_camera;
    private UIShaker m_shaker;
    private Transform m_flyEffectParent;

    private int m_score;
    private int m_moonScrap;
    private float m_timeRemain;
    private float m_playTime;
    private float m_prepareTime;
    /// <summary>
    /// Counts down to the next DoStep while the state is PlayingMove.
    /// </summary>
    private float m_stepTimer;
    /// <summary>
    /// Seconds of time stop left; while above zero UpdateClock spends the frame here instead of on
    /// the time limit.
    /// </summary>
    private float m_timeStopRemain;
    /// <summary>
    /// Moves left on the chocolate stopper, counted down in EndOfMove.
    /// </summary>
    private int m_chocoStopMoves;
    /// <summary>
    /// The pre-game extra-score item was picked when the stage was reset; AddScore then pays 6/5 of
    /// every score.
    /// </summary>
    private bool m_extraScore;

    /// <summary>
    /// Set by OnTouchBegin on a swappable cell, dropped after the first swap try or when the finger
    /// lifts.
    /// </summary>
    private bool m_selected;
    private int m_selX;
    private int m_selY;
    /// <summary>
    /// The two cells of the last player swap; ChooseCell tries them first when a line leaves a
    /// special.
    /// </summary>
    private int m_swapAX;
    private int m_swapAY;
    private int m_swapBX;
    private int m_swapBY;

    /// <summary>
    /// A swap started this resolve, so OnBoardStable runs EndOfMove once at its end.
    /// </summary>
    private bool m_moveByPlayer;
    /// <summary>
    /// True until the first clearing of a resolve; only then can the swapped cells hold the new
    /// special.
    /// </summary>
    private bool m_firstPass;
    /// <summary>
    /// The last step cleared blocks, so the next step lets them fall before looking for lines.
    /// </summary>
    private bool m_fallNext;
    /// <summary>
    /// Falls after a clearing in this resolve; raises the points per block up to MAX_COMBO.
    /// </summary>
    private int m_combo;
    /// <summary>
    /// Set by HitBlocker when chocolate is hit and reset by each swap; when set, chocolate does not
    /// grow after the move.
    /// </summary>
    private bool m_chocoCleared;
    /// <summary>
    /// A countdown block reached zero; IsStageFailed reports failure until RestoreCountDown clears
    /// it.
    /// </summary>
    private bool m_countDownOut;
    /// <summary>
    /// The first clearing of the play is done; AddLinear and AddBomb act only on that one.
    /// </summary>
    private bool m_firstMatchDone;
    /// <summary>
    /// The first failure was handled, so the Retreat and Charity rescues act once per play.
    /// </summary>
    private bool m_failedOnce;
    /// <summary>
    /// The FTUE buff flag was already given this play.
    /// </summary>
    private bool m_ftueBuffSet;
    /// <summary>
    /// Moves still to turn into stripes during the end bonus.
    /// </summary>
    private int m_sugarMoves;
    /// <summary>
    /// Specials waiting to go off, first in first out; ClearCell and TrySwap add to it,
    /// ProcessEffects empties it and adds blasts for specials its blasts hit.
    /// </summary>
    private List<Blast> m_effects = new List<Blast>();

    /// <summary>
    /// Each new instance replaces Singleton.
    /// </summary>
    public GameLogic()
    {
        Singleton = this;
    }

    public static void destroy()
    {
        // The player model ends its game only when a game exists; the instance is dropped either
        // way.
        if (Singleton != null)
        {
            PlayerModel.mInstance.OnGameEnd();
        }
        Singleton = null;
    }

    #region stage flow

    /// <summary>
    /// Start of the game scene: the board for GlobalVars.CurStageData, the game windows, then the
    /// story dialog or the target popup.
    /// </summary>
    public void Init()
    {
        GlobalVars.CurAppFlow = TAppFlow.Game;
        // Needs a scene object named Camera: picking, fly positions and the shaker all use it.
        m_camera = GameObject.Find("Camera").GetComponent<Camera>();
        m_shaker = new UIShaker();
        m_shaker.ShakeTransforms = new Transform[] { m_camera.transform };
        m_moonPositionTweenData = new GameObject("MoonPositionTween").AddComponent<TweenerData>();
        m_moonPositionTweenData.duration = 1f;

        // The fly manager is made once and only set up again for later scenes.
        if (FlyEffectManager.Singleton == null)
        {
            new FlyEffectManager();
        }
        else
        {
            FlyEffectManager.Singleton.OnCreate();
        }
        // Fly effects are parented to the parent of the FlyEffect object; without that object
        // FlyCollect does nothing.
        GameObject flyEffect = GameObject.Find("FlyEffect");
        if (flyEffect != null)
        {
            m_flyEffectParent = flyEffect.transform.parent;
        }
        if (GameBgController.Instance != null)
        {
            GameBgController.Instance.changeBg(GlobalVars.CurStageNum);
        }
        // Every game window is made before ResetStage and ShowStage, which use the head, bottom,
        // target and dialog windows.
        UIWindowManager wm = UIWindowManager.Singleton;
        wm.CreateWindow<UIGameHead>(UIWindowManager.Anchor.TopLeft, false, false);
        wm.CreateWindow<UIGameBottom>(UIWindowManager.Anchor.Bottom, false, false);
        wm.CreateWindow<UIStageTarget>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIGameEnd>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIRetry>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIPurchaseTarget>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIPurchaseNoTarget>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UISkillEffect>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIDialog>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIFTUE>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIWait>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIMessageBox>(UIWindowManager.Anchor.Center, false, true);
        wm.CreateWindow<UIMapHeart>(UIWindowManager.Anchor.TopLeft, false, false);

        // The board must exist before ShowStage, whose windows read it.
        ResetStage();
        ShowStage();
    }

    /// <summary>
    /// Plays the stage again from the start (UIRetry, after taking the heart).
    /// </summary>
    public void Retry()
    {
        // The pre-game items are emptied before ResetStage, so a retried stage has no extra score.
        PlayerModel.mInstance.OnRetry();
        UIStageInfo.m_usingItems.Clear();
        ResetStage();
        Head.Reset(true);
        ShowStage();
    }

    private void ResetStage()
    {
        // The copy starts with every nut and collection count at zero, whatever the stage data
        // holds for its goals.
        StageData cd = GlobalVars.CurStageData;
        PlayingStageData = cd.Clone();
        PlayingStageData.Nut1Count = 0;
        PlayingStageData.Nut2Count = 0;
        PlayingStageData.DisplayNut1 = 0;
        PlayingStageData.DisplayNut2 = 0;
        PlayingStageData.CollectCount = new int[3];
        PlayingStageData.DisplayCollectCount = new int[3];

        // Prepare lasts until the target popup times out or is tapped away.
        m_gameState = GameState.Prepare;
        m_stageStep = StageStep.Start;
        m_isPause = false;
        m_gameFinishBlock = false;
        m_isLockQuit = false;
        mNeedCheckSkill = true;
        m_score = 0;
        m_moonScrap = 0;
        m_currentStep = 0;
        // A stage without a time limit keeps its zero or less here, and UpdateClock never counts
        // it down.
        m_timeRemain = cd.TimeLimit;
        m_playTime = 0f;
        m_timeStopRemain = 0f;
        m_chocoStopMoves = 0;
        m_extraScore = UIStageInfo.m_usingItems.Contains(PurchasedItem.ItemPreGame_ExtraScore);
        m_selected = false;
        m_chocoCleared = false;
        m_countDownOut = false;
        m_firstMatchDone = false;
        m_failedOnce = false;
        m_ftueBuffSet = false;
        m_effects.Clear();
        m_hammerBigTargets.Clear();
        // Quests are kept per stage index, one less than the stage number.
        GameQuestHandler.Instance.init(GlobalVars.CurStageNum - 1);

        // OnGameStart runs before the random and the board because its answer decides whether
        // CreateBoard keeps the stage's layout.
        bool keepLayout = PlayerModel.mInstance.OnGameStart();
        ResetRandom();
        CreateBoard(keepLayout);
        // The colour counts must match the new board before CommonestColor reads them.
        RefreshColorCounts();
    }

    private void ShowStage()
    {
        Head.ShowWindow();
        Bottom.ShowWindow();
        DialogEvent dialog;
        // A stage-start dialog holds the target popup until it closes, with ShowTarget as its
        // callback.
        if (FindDialog(DialogTriggerPos.StageStart, out dialog))
        {
            UIWindowManager.Singleton.GetUIWindow<UIDialog>().ShowDialog(dialog, ShowTarget);
        }
        else
        {
            ShowTarget();
        }
    }

    private void ShowTarget()
    {
        UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().ShowWindow();
        // Starts the three-second countdown that Update runs in Prepare.
        m_prepareTime = START_TIME;
    }

    private bool FindDialog(DialogTriggerPos pos, out DialogEvent dialog)
    {
        // First dialog with that trigger; with none, an empty DialogEvent and false.
        foreach (DialogEvent e in PlayingStageData.Dialogs)
        {
            if (e.triggerPos == pos)
            {
                dialog = e;
                return true;
            }
        }
        dialog = new DialogEvent();
        return false;
    }

    /// <summary>
    /// The target popup was tapped away: play starts now.
    /// </summary>
    public void AccelerateStart()
    {
        StartPlay();
    }

    private void StartPlay()
    {
        // Both the popup timeout and AccelerateStart lead here; the guard keeps the start-of-play
        // skills from acting twice.
        if (m_gameState != GameState.Prepare)
        {
            return;
        }
        m_gameState = GameState.PlayingUpdate;

        // Only one skill group acts, checked in this order: three random stripes, else two bombs,
        // else one EatAColor, each on a random plain block.
        if (SkillManager.IsSkillEffecting(SkillType.SuperLinear))
        {
            MakeSpecials(3, TSpecialBlock.ESpecial_StripeDir0);
        }
        else if (SkillManager.IsSkillEffecting(SkillType.SuperBomb) || SkillManager.IsSkillEffecting(SkillType.ShockBomb))
        {
            MakeSpecials(2, TSpecialBlock.ESpecial_Bomb);
        }
        else if (SkillManager.IsSkillEffecting(SkillType.FirstShot) || SkillManager.IsSkillEffecting(SkillType.AddRainbow)
            || SkillManager.IsSkillEffecting(SkillType.MedicRainbow))
        {
            MakeSpecials(1, TSpecialBlock.ESpecial_EatAColor);
        }

        UIBuff buff = Head.m_uiBuff;
        // The tutorial buff flag is given unless an unlock-item window was shown for this stage.
        if (UIUnlockItem.Instance == null || !UIUnlockItem.Instance.tryToShowInGame(GlobalVars.CurStageNum))
        {
            buff.setCanShowBuff(ShowBuffFlag.toturial);
        }
        // With m_currentStep at 0 this shows the tutorial of move 0, or gives the FTUE buff flag
        // when the stage has no tutorial.
        ShowFTUEStep();
    }

    public void PauseGame()
    {
        // Update then stops after the shaker, fly effects and quests, so the clock, steps and goal
        // checks halt.
        m_isPause = true;
        Bottom.ShowCoin(true);
    }

    public void ResumeGame()
    {
        m_isPause = false;
        // The time scale is set back to 1 whatever it was.
        Time.timeScale = 1;
        Bottom.ShowCoin(false);
    }

    public GameState GetGameFlow()
    {
        return m_gameState;
    }

    public void SetGameFlow(GameState state)
    {
        // Sets the state alone, without the work StartPlay or BeginResolve do.
        m_gameState = state;
    }

    public StageStep GetStageStepState()
    {
        return m_stageStep;
    }

    public bool IsInSugaCrashTime()
    {
        // True for the whole end bonus; quests get it with each eaten block.
        return m_stageStep == StageStep.SugarCrash;
    }

    /// <summary>
    /// A tutorial stage not yet passed (or tutorials forced on).
    /// </summary>
    public bool IsInFTUE()
    {
        // Example: with StageFTUEFinished at 4, stage 5 with a tutorial map is a tutorial, while
        // stage 4 played again is not.
        return PlayingStageData.FTUEMap.Count > 0
            && (GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum || GlobalVars.AlwaysFTUEMode);
    }

    public bool CanUseItem()
    {
        // No items while the tutorial runs.
        return !IsInFTUE();
    }

    /// <summary>
    /// The goal of the stage is met; with needScore also the first star score.
    /// </summary>
    public bool IsLevelFinish(bool needScore)
    {
        // Goals come from the stage data, progress from the playing copy or the score.
        StageData cd = GlobalVars.CurStageData;
        StageData sd = PlayingStageData;
        bool done = false;
        switch (cd.Target)
        {
            case GameTarget.ClearJelly:
                done = sd.GetJellyCount() == 0;
                break;
            case GameTarget.BringFruitDown:
                done = sd.Nut1Count >= cd.Nut1Count && sd.Nut2Count >= cd.Nut2Count;
                break;
            case GameTarget.GetScore:
                done = m_score >= cd.StarScore[0];
                break;
            case GameTarget.Collect:
                done = true;
                // All three slots must be met; a slot asking for 0 is met from the start.
                for (int i = 0; i < 3; i++)
                {
                    if (sd.CollectCount[i] < cd.CollectCount[i])
                    {
                        done = false;
                    }
                }
                break;
            case GameTarget.ClearChoco:
                done = sd.ChocolateCount == 0;
                break;
        }
        // The debug win flag counts as the goal met, but with needScore the first star score is
        // still required.
        if (CheatManager.Instance != null && CheatManager.Instance.CheatWin)
        {
            done = true;
        }
        // Example: goal met with 800 points and a first star at 1000 gives false with needScore,
        // true without.
        return done && (!needScore || m_score >= cd.StarScore[0]);
    }

    private bool IsStageFailed()
    {
        StageData cd = GlobalVars.CurStageData;
        // A limit counts only where the stage has one: moves at zero on a move stage, time at zero
        // on a timed stage; a run-out countdown block fails any stage.
        return (cd.StepLimit > 0 && PlayingStageData.StepLimit <= 0)
            || (cd.TimeLimit > 0 && m_timeRemain <= 0)
            || m_countDownOut
            || (CheatManager.Instance != null && CheatManager.Instance.CheatFail);
    }

    public void Update()
    {
        // The shaker, fly effects and quests keep running while paused.
        float dt = Time.deltaTime;
        m_shaker.Update();
        FlyEffectManager.Singleton.Update();
        GameQuestHandler.Instance.gameUpdate();
        if (m_isPause)
        {
            return;
        }
        PlayerModel.mInstance.UpdateDifficulty();
        UpdateClock(dt);

        switch (m_gameState)
        {
            case GameState.Prepare:
                UIStageTarget target = UIWindowManager.Singleton.GetUIWindow<UIStageTarget>();
                // The countdown runs only while the popup is shown, so a stage-start dialog keeps
                // the game in Prepare.
                if (target.Visible && m_prepareTime > 0)
                {
                    m_prepareTime -= dt;
                    if (m_prepareTime <= 0)
                    {
                        target.HideWindow();
                        StartPlay();
                    }
                }
                break;
            case GameState.PlayingMove:
                // At most one step per frame, however long the frame was.
                m_stepTimer -= dt;
                if (m_stepTimer <= 0)
                {
                    m_stepTimer = StepTime();
                    DoStep();
                }
                break;
            case GameState.PlayingUpdate:
                // The jelly icon's ping-pong value, 0 to 1 over two seconds, follows the game
                // time.
                if (GlobalVars.CurStageData.Target == GameTarget.ClearJelly)
                {
                    Bottom.SetIcePingPong(Mathf.PingPong(Time.time, 1f));
                }
                // The goal is checked before failure, so meeting it with the last move wins.
                if (IsLevelFinish(true))
                {
                    StartSugarCrash();
                }
                else if (IsStageFailed())
                {
                    Fail();
                }
                break;
        }
    }

    private float StepTime()
    {
        // Game speed is taken as at least 0.1: speed 2 gives 0.075 s per step, speed 0 gives 1.5
        // s.
        return STEP_TIME / Mathf.Max(0.1f, CapsConfig.Instance.GameSpeed);
    }

    private void UpdateClock(float dt)
    {
        // Only normal play counts: not the popup, not the end bonus, not after the end.
        bool playing = m_stageStep == StageStep.Start
            && (m_gameState == GameState.PlayingUpdate || m_gameState == GameState.PlayingMove);
        if (!playing)
        {
            return;
        }
        m_playTime += dt;
        // Play time counts on every stage, even when PauseTime holds the limit or the stage has
        // none.
        if (GlobalVars.CurStageData.TimeLimit <= 0 || PauseTime)
        {
            return;
        }
        // Time stop takes the frame instead of the limit; the bar shows what is left of 10 s, so 4
        // s left shows 0.4.
        if (m_timeStopRemain > 0)
        {
            m_timeStopRemain -= dt;
            Bottom.UpdateCoolDown(Mathf.Max(0f, m_timeStopRemain) / TIME_STOP_TIME);
            if (m_timeStopRemain <= 0)
            {
                m_timeStopRemain = 0;
                Bottom.UpdateItemButtons();
            }
            return;
        }
        // The time left never goes below zero, which IsStageFailed checks for.
        SetGameTime(Mathf.Max(0f, m_timeRemain - dt));
    }

    public float GetStagePlayTime()
    {
        return m_playTime;
    }

    public float GetTimeRemain()
    {
        return m_timeRemain;
    }

    public void SetGameTime(float time)
    {
        m_timeRemain = time;
        // The copy's TimeLimit shows whole seconds rounded up: 12.3 s left shows 13.
        PlayingStageData.TimeLimit = Mathf.CeilToInt(m_timeRemain);
    }

    public void AddGameTime(float time)
    {
        // Used by the +6 blocks and by the Retreat rescue.
        SetGameTime(m_timeRemain + time);
    }

    /// <summary>
    /// After a continue: the countdown blocks start again from the stage's count.
    /// </summary>
    public void RestoreCountDown()
    {
        StageData sd = PlayingStageData;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                // Only countdown blocks still on the board; each starts again at the stage's
                // count, not where it stopped.
                if (sd.BlockColors[x, y] != TBlockColor.EColor_None && sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_NormalCountDown)
                {
                    sd.BlockCountDown[x, y] = GlobalVars.CurStageData.CountDown;
                }
            }
        }
        m_countDownOut = false;
    }

    public bool IsUsingStopTimeItem
    {
        // True while the time stop still has seconds left.
        get { return m_timeStopRemain > 0; }
    }

    public bool IsStopingChocoGrowItem
    {
        // True while the chocolate stopper still has moves left.
        get { return m_chocoStopMoves > 0; }
    }

    public int GetCurrentScore()
    {
        // The three score getters return the same total, extra score included.
        return m_score;
    }

    public int getCollectScore()
    {
        return m_score;
    }

    public int GetScore()
    {
        return m_score;
    }

    public int GetMoonScrapValue()
    {
        return m_moonScrap;
    }

    /// <summary>
    /// The moon-scrap tutorial, the first time a moon scrap arrives.
    /// </summary>
    public void TryMoonScrapFTUE()
    {
        // The PlayerPrefs flag makes this show once while the flag stays set; the window is made
        // on first need.
        if (Utils.GetPlayerPrefs("MoonScrapFTUE") == 0)
        {
            if (UIWindowManager.Singleton.GetUIWindow<UIMoonScrapFTUE>() == null)
                UIWindowManager.Singleton.CreateWindow<UIMoonScrapFTUE>(UIWindowManager.Anchor.Center, false, true);
            UIWindowManager.Singleton.GetUIWindow<UIMoonScrapFTUE>().ShowWindow();
            Utils.SetPlayerPerfs("MoonScrapFTUE", 1);
        }
    }

    /// <summary>
    /// Rows left for each nut on the board to reach the bottom.
    /// </summary>
    public int[] GetNutsHeight()
    {
        StageData sd = PlayingStageData;
        List<int> heights = new List<int>();
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                if (IsNut(sd.BlockColors[x, y]))
                {
                    // Example: on a 9-row board a nut at y = 2 has 6 rows to go.
                    heights.Add(sd.Height - 1 - y);
                }
            }
        }
        return heights.ToArray();
    }

    public int GetSpecialBlockCount(TSpecialBlock special)
    {
        // Counted by the playing copy, so it reflects the board as it is now.
        return PlayingStageData.GetSpecialBlockCount(special);
    }

    /// <summary>
    /// The goal met: each move left becomes a stripe that goes off, then every special left on
    /// the board, then the win.
    /// </summary>
    private void StartSugarCrash()
    {
        m_stageStep = StageStep.SugarCrash;
        // PlayingMove hands control to DoStep; each time the board is still, OnBoardStable calls
        // SugarCrashStep instead of ending a move.
        m_gameState = GameState.PlayingMove;
        // Timed stages have no moves to turn into stripes, so their bonus goes straight to the
        // specials.
        m_sugarMoves = GlobalVars.CurStageData.StepLimit > 0 ? PlayingStageData.StepLimit : 0;
        m_stepTimer = StepTime();
        GameQuestHandler.Instance.onEvent(GameEventType.sugerRush);
    }

    private void SugarCrashStep()
    {
        StageData sd = PlayingStageData;
        // Each bonus step scores from the base combo again.
        m_combo = 0;
        if (m_sugarMoves > 0)
        {
            m_sugarMoves--;
            sd.StepLimit--;
            Head.OnChangeStep(sd.StepLimit);
            Position p;
            // A random plain block becomes a random stripe and is cleared at once, which queues
            // its blast for the next Eliminate; with no plain block left the move is spent with no
            // stripe.
            if (RandomNormalCell(TBlockColor.EColor_None, out p))
            {
                sd.BlockSpecials[p.x, p.y] = TSpecialBlock.ESpecial_StripeDir0 + m_random.Next(3);
                ClearCell(p.x, p.y);
            }
            return;
        }
        bool any = false;
        // Every blast special left is cleared in one pass and goes off in the following steps; the
        // stage ends only when none is left.
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                if (sd.BlockColors[x, y] != TBlockColor.EColor_None && IsBlastSpecial(sd.BlockSpecials[x, y]))
                {
                    ClearCell(x, y);
                    any = true;
                }
            }
        }
        if (!any)
        {
            Win();
        }
    }

    private void Win()
    {
        StageData cd = GlobalVars.CurStageData;
        // Touch stops through m_gameFinishBlock, and the state leaves PlayingMove, so no more
        // steps run.
        m_gameState = GameState.GameWin;
        m_stageStep = StageStep.End;
        m_gameFinishBlock = true;
        m_isLockQuit = true;

        // The bonus goes through AddScore, so with extra score a first star at 1000 adds 120
        // instead of 100.
        if (SkillManager.IsSkillEffecting(SkillType.BonusScore))
        {
            AddScore(cd.StarScore[0] / 10);
        }
        // Example: with star scores 1000, 3000 and 6000, a score of 4000 gives 2 stars; below 3000
        // still gives 1, since winning needs the first.
        int stars = 1;
        for (int i = 1; i < 3; i++)
        {
            if (m_score >= cd.StarScore[i])
            {
                stars = i + 1;
            }
        }

        // In the unlock-item mode no stage result is saved; the count of unlocked items grows by
        // one and the current time is stored as text.
        if (GlobalVars.m_unlockData.m_useage == UnlockUseage.item)
        {
            SaveDataInJson.Instance.SetInt("unlockItemNumber", GlobalVars.m_unlockData.m_unlockItemNum + 1);
            SaveDataInJson.Instance.SetString("lastSearchTime", System.DateTime.Now.ToString());
        }
        else
        {
            SaveResults(stars);
        }
        // Checked before anything below could change the tutorial state, so a passed tutorial
        // stage is not a tutorial again.
        if (IsInFTUE())
        {
            GlobalVars.StageFTUEFinished = GlobalVars.CurStageNum;
            SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.StageFTUEFinished);
        }
        // The reward comes before the save files are written, so the new exp is saved with the
        // results.
        GiveReward(stars);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        PlayerModel.mInstance.OnGameWin();
        PlayerModel.mInstance.OnGameEnd();
        GameQuestHandler.Instance.onEvent(GameEventType.win);
        GameQuestHandler.Instance.save(GlobalVars.CurStageNum - 1);
        RefreshHeader();

        DialogEvent dialog;
        // The end dialog needs three stars only when need3Star is set; without a dialog the win
        // window opens at once.
        if (FindDialog(DialogTriggerPos.StageEnd, out dialog) && (!dialog.need3Star || stars == 3))
        {
            UIWindowManager.Singleton.GetUIWindow<UIDialog>().ShowDialog(dialog, ShowWinWindow);
        }
        else
        {
            ShowWinWindow();
        }
    }

    private void ShowWinWindow()
    {
        UIGameEnd gameEnd = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
        gameEnd.isWin = true;
        gameEnd.isGameEndToBuy = false;
        gameEnd.ShowWindow();
    }

    /// <summary>
    /// Stars and best score kept, the next stage opened; the achievements of stages cleared, stars
    /// and three-star stages count what is new.
    /// </summary>
    private void SaveResults(int stars)
    {
        int index = GlobalVars.CurStageNum - 1;
        // Example: one star before and three now gives 2 new stars and counts a new three-star
        // stage; any first clear counts a stage cleared.
        int gained = Mathf.Max(stars - GlobalVars.StageStarArray[index], 0);
        if (GlobalVars.StageStarArray[index] == 0)
        {
            DataManager.Instance.addAchivementTarget(AchievementType.Stage, 1);
        }
        if (stars == 3 && gained > 0)
        {
            DataManager.Instance.addAchivementTarget(AchievementType.ARC, 1);
        }
        DataManager.Instance.addAchivementTarget(AchievementType.Star, gained);
        GlobalVars.StageStarArray[index] = Mathf.Max(GlobalVars.StageStarArray[index], stars);
        GlobalVars.StageScoreArray[index] = Mathf.Max(GlobalVars.StageScoreArray[index], m_score);
        // The next stage opens only when the newest open stage is won.
        if (GlobalVars.CurStageNum == GlobalVars.AvailabeStageCount && GlobalVars.AvailabeStageCount <= GlobalVars.TotalStageCount)
        {
            GlobalVars.AvailabeStageCount++;
        }
        // The star total is summed again over every stage.
        GlobalVars.StarInTotal = 0;
        foreach (int s in GlobalVars.StageStarArray)
        {
            GlobalVars.StarInTotal += s;
        }
        SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
        SaveDataInJson.Instance.SetIntArray("StageScores", GlobalVars.StageScoreArray);
        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
    }

    /// <summary>
    /// Exp and moon scraps of the stage (LevelsExpSP), the moon scraps flying to the header.
    /// </summary>
    private void GiveReward(int stars)
    {
        LevelsExpSPConfig cfg = LevelsExpSPConfig.GetConfig(GlobalVars.CurStageNum);
        // With no config for the stage there is no exp and no moon scrap, and m_moonScrap stays 0.
        if (cfg == null)
        {
            return;
        }
        int exp = cfg.exp;
        // Stars pick the moon-scrap entry, capped at the last one: 3 stars with two entries take
        // the second.
        m_moonScrap = cfg.moonScrapFields[Mathf.Min(stars, cfg.moonScrapFields.Length) - 1];
        // Only one bonus applies, exp first: 25 exp becomes 37 with integer halves; moon scraps
        // double only without BonusExp.
        if (SkillManager.IsSkillEffecting(SkillType.BonusExp))
        {
            exp += exp / 2;
        }
        else if (SkillManager.IsSkillEffecting(SkillType.BonusMoonScrap))
        {
            m_moonScrap *= 2;
        }
        // On a level up, the exp needed is read for the level after the new one.
        int oldLevel = PlayerLvlDataManager.Singleton.CalcPlayerLevel(GlobalVars.m_Player.m_TotalExp);
        GlobalVars.m_Player.m_TotalExp += exp;
        if (PlayerLvlDataManager.Singleton.CalcPlayerLevel(GlobalVars.m_Player.m_TotalExp) > oldLevel)
        {
            GlobalVars.m_Player.m_curNeedExp = PlayerLvlDataManager.Singleton.GetLvlDataFromConfig(
                PlayerLvlDataManager.Singleton.CalcPlayerLevel(GlobalVars.m_Player.m_TotalExp) + 1);
        }
        SaveDataInJson.Instance.SetInt("PlayerTotalExp", GlobalVars.m_Player.m_TotalExp);
        DataManager.Instance.localGiveMoon(m_moonScrap);
        // The moon scraps fly from the board's centre cell when the copy effect exists; otherwise
        // the label is refreshed directly.
        if (MoonScrapCopy.Instance != null)
        {
            MoonScrapCopy.Instance.copyMoonScrap(GetCellWorldPos(PlayingStageData.Width / 2, PlayingStageData.Height / 2), m_moonScrap > 1);
        }
        else
        {
            Head.RefreshMoonLabel();
        }
    }

    /// <summary>
    /// Moves, time or a countdown ran out: a skill may save the first failure; otherwise
    /// UIGameEnd offers a continue.
    /// </summary>
    private void Fail()
    {
        if (!m_failedOnce)
        {
            m_failedOnce = true;
            // Retreat gives one more move, or 5 s on a stage without a move limit, restarts the
            // countdown blocks and returns to play.
            if (SkillManager.IsSkillEffecting(SkillType.Retreat))
            {
                if (GlobalVars.CurStageData.StepLimit > 0)
                {
                    PlayingStageData.StepLimit++;
                    Head.OnChangeStep(PlayingStageData.StepLimit);
                }
                else
                {
                    AddGameTime(5);
                }
                RestoreCountDown();
                m_gameState = GameState.PlayingUpdate;
                return;
            }
            // Charity makes three bombs and sets off every bomb on the board; the resolve is not a
            // move, so if the goal is still missed OnBoardStable fails again with no rescue left.
            if (SkillManager.IsSkillEffecting(SkillType.Charity))
            {
                MakeSpecials(3, TSpecialBlock.ESpecial_Bomb);
                FireAll(TSpecialBlock.ESpecial_Bomb);
                BeginResolve(false);
                return;
            }
        }
        // The failure window offers a continue; GiveUp or a continue handled elsewhere follow from
        // it.
        m_gameState = GameState.GameOver;
        m_isLockQuit = true;
        UIGameEnd gameEnd = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
        gameEnd.isWin = false;
        gameEnd.isGameEndToBuy = true;
        gameEnd.ShowWindow();
    }

    /// <summary>
    /// The player gives the stage up (UIGameEnd, after a failure or a quit): the failure is
    /// counted, the map plays no new stage's opening, and UIRetry offers the stage again.
    /// </summary>
    public void GiveUp()
    {
        m_gameState = GameState.GameOver;
        m_stageStep = StageStep.End;
        m_gameFinishBlock = true;
        // No new stage was won, so the map plays no opening for one.
        GlobalVars.m_isWinNewLevel = false;
        // Failures are kept per stage number and grow by one here.
        StageData.SetFailCount(GlobalVars.CurStageNum, StageData.GetFailCount(GlobalVars.CurStageNum) + 1);
        PlayerModel.mInstance.OnGameFail();
        PlayerModel.mInstance.OnGameEnd();
        UIWindowManager.Singleton.GetUIWindow<UIRetry>().ShowWindow();
    }

    /// <summary>
    /// Debug: the stage ends as a normal failure.
    /// </summary>
    public void cheatFinish()
    {
        // Marking the first failure as handled skips both skill rescues.
        m_failedOnce = true;
        Fail();
    }

    #endregion

    #region tutorial, buffs, skills

    private void ShowFTUEStep()
    {
        if (!IsInFTUE())
        {
            SetFTUEBuff();
            return;
        }
        string name;
        // A tutorial is shown for the move count when FTUEMap has that key, e.g. key 2 shows after
        // the second move.
        if (PlayingStageData.FTUEMap.TryGetValue(m_currentStep, out name))
        {
            UIWindowManager.Singleton.GetUIWindow<UIFTUE>().LoadAndShowFTUE(name, m_currentStep);
            return;
        }
        // Past the last tutorial key the FTUE buff flag is given; between keys nothing happens.
        int last = 0;
        foreach (int step in PlayingStageData.FTUEMap.Keys)
        {
            last = Mathf.Max(last, step);
        }
        if (m_currentStep > last)
        {
            SetFTUEBuff();
        }
    }

    private void SetFTUEBuff()
    {
        // The flag is given once per play.
        if (!m_ftueBuffSet)
        {
            m_ftueBuffSet = true;
            Head.m_uiBuff.setCanShowBuff(ShowBuffFlag.ftue);
        }
    }

    /// <summary>
    /// The pre-game items picked in UIStageInfo fly in (UIBuff); the colour eater lands on a
    /// random block, whose cell is given out.
    /// </summary>
    public Vector3 initItem(UIBuff buff, out int x, out int y)
    {
        x = 0;
        y = 0;
        Vector3 born = Vector3.zero;
        List<PurchasedItem> items = UIStageInfo.m_usingItems;
        for (int i = 0; i < items.Count; i++)
        {
            // Every picked item flies to its slot; only the colour eater also picks a cell.
            buff.flyToTarget(i, items[i]);
            Position p;
            // The special is not set here; SetEatAColor turns the block at the given cell. With no
            // plain block the cell stays (0, 0) and the result Vector3.zero.
            if (items[i] == PurchasedItem.ItemPreGame_AddEatColor && RandomNormalCell(TBlockColor.EColor_None, out p))
            {
                x = p.x;
                y = p.y;
                born = GetCellWorldPos(x, y);
                buff.setColorPos(m_camera.WorldToViewportPoint(born));
            }
        }
        return born;
    }

    /// <summary>
    /// The block at (x, y) becomes an EatAColor.
    /// </summary>
    public void SetEatAColor(int x, int y)
    {
        StageData sd = PlayingStageData;
        // Empty cells and nuts keep what they are.
        if (sd.BlockColors[x, y] != TBlockColor.EColor_None && !IsNut(sd.BlockColors[x, y]))
        {
            sd.BlockSpecials[x, y] = TSpecialBlock.ESpecial_EatAColor;
        }
    }

    /// <summary>
    /// The colour rates changed: the spawn counts start again; with colorBoard the empty cells
    /// get blocks in the current rates (the board at the start).
    /// </summary>
    public void ApplyColorRate(bool colorBoard)
    {
        // Rate changes restart the spawn counts whether or not the board is coloured.
        mColorSpawnCounts.Clear();
        if (!colorBoard)
        {
            return;
        }
        StageData sd = PlayingStageData;
        // Cells are filled row by row from the top, so each new colour is tested against the
        // blocks placed before it.
        for (int y = 0; y < sd.Height; y++)
        {
            for (int x = 0; x < sd.Width; x++)
            {
                // Only empty cells without a blocker get a colour; stage blocks stay.
                if (!IsEmptyOpen(x, y))
                {
                    continue;
                }
                // Up to 10 draws per cell until none makes a line; after 10 the last draw stays,
                // and CreateBoard's check then shuffles.
                for (int tries = 0; tries < 10; tries++)
                {
                    sd.BlockColors[x, y] = SpawnColor();
                    if (!HasLineAt(x, y))
                    {
                        break;
                    }
                }
            }
        }
    }

    public void ResetRandom()
    {
        int seed = GlobalVars.CurStageData.Seed;
        // A seed of 0 takes the system tick count, so only a non-zero seed repeats the board.
        m_random = new System.Random(seed != 0 ? seed : Environment.TickCount);
    }

    private void MakeSpecials(int count, TSpecialBlock special)
    {
        for (int i = 0; i < count; i++)
        {
            Position p;
            // Stops early when no plain block is left.
            if (!RandomNormalCell(TBlockColor.EColor_None, out p))
            {
                return;
            }
            // Asking for StripeDir0 means any of the three stripes, picked at random.
            TSpecialBlock s = special == TSpecialBlock.ESpecial_StripeDir0 ? special + m_random.Next(3) : special;
            PlayingStageData.BlockSpecials[p.x, p.y] = s;
            Produce(s, PlayingStageData.BlockColors[p.x, p.y], false);
        }
    }

    private void FireAll(TSpecialBlock special)
    {
        StageData sd = PlayingStageData;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                // The blasts are only queued; they go off in the next Eliminate.
                if (sd.BlockColors[x, y] != TBlockColor.EColor_None && sd.BlockSpecials[x, y] == special)
                {
                    ClearCell(x, y);
                }
            }
        }
    }

    #endregion

    #region items

    private bool IsWaitingHammer()
    {
        UIPurchaseTarget target = UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>();
        // A hammer waits for its target only while its target window is shown.
        return (GlobalVars.UsingItem == PurchasedItem.ItemInGame_Hammer || GlobalVars.UsingItem == PurchasedItem.ItemInGame_HammerBig)
            && target != null && target.Visible;
    }

    /// <summary>
    /// An item without a target, confirmed in UIPurchaseNoTarget: Resort, TimeStoper or
    /// ChocoStoper.
    /// </summary>
    public void UseItem(PurchasedItem item)
    {
        // Items work only while the board is still and waiting for a move.
        if (m_gameState != GameState.PlayingUpdate)
        {
            return;
        }
        if (item == PurchasedItem.ItemInGame_Resort)
        {
            Resort();
        }
        else if (item == PurchasedItem.ItemInGame_TimeStoper)
        {
            // The cooldown bar starts full for both stoppers.
            m_timeStopRemain = TIME_STOP_TIME;
            Bottom.UpdateCoolDown(1f);
        }
        else if (item == PurchasedItem.ItemInGame_ChocoStoper)
        {
            m_chocoStopMoves = CHOCO_STOP_MOVES;
            Bottom.UpdateCoolDown(1f);
        }
        // Any item reaching this point is counted off once.
        ConsumeItem(item);
    }

    private void ConsumeItem(PurchasedItem item)
    {
        // One of the item is taken away, saved and reported, and the selection is cleared.
        DataItem it = DataManager.Instance.getItemFromPurchase(item);
        DataManager.Instance.subItemNumber(it.m_id, 1);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        CapsApplication.Singleton.SubmitUseItemData(it.m_id);
        GlobalVars.UsingItem = PurchasedItem.None;
        Bottom.refreshNum();
        Bottom.UpdateItemButtons();
    }

    /// <summary>
    /// The cells the big hammer hits around p: p and its neighbours.
    /// </summary>
    public void SetHammerBigTargetsRings(Position p)
    {
        m_hammerBigTargets.Clear();
        m_hammerBigTargets.Add(p);
        // Up to seven cells: the cell and the neighbours inside the grid, fewer at the edges.
        for (int dir = 0; dir < 6; dir++)
        {
            int nx, ny;
            if (Step(p.x, p.y, dir, out nx, out ny))
            {
                m_hammerBigTargets.Add(new Position(nx, ny));
            }
        }
    }

    /// <summary>
    /// Shuffles the blocks that may move (not caged, not in CantResort cells, no nuts) until no
    /// line is ready and a move exists.
    /// </summary>
    private void Resort()
    {
        StageData sd = PlayingStageData;
        List<Position> cells = new List<Position>();
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                // Only free blocks that are not nuts and not in CantResort cells move; all other
                // cells keep what they hold and still count in the line tests.
                if (IsSwappable(x, y) && !IsNut(sd.BlockColors[x, y]) && (sd.Grid[x, y] & GridFlag.CantResort) == 0)
                {
                    cells.Add(new Position(x, y));
                }
            }
        }
        // The blocks are copied first; colour, special and countdown move together to the same new
        // cell.
        List<TBlockColor> colors = new List<TBlockColor>();
        List<TSpecialBlock> specials = new List<TSpecialBlock>();
        List<int> counts = new List<int>();
        foreach (Position p in cells)
        {
            colors.Add(sd.BlockColors[p.x, p.y]);
            specials.Add(sd.BlockSpecials[p.x, p.y]);
            counts.Add(sd.BlockCountDown[p.x, p.y]);
        }
        for (int tries = 0; tries < 20; tries++)
        {
            // Each cell in turn takes, from the shuffled blocks, the first that lines nothing up.
            List<int> pool = new List<int>();
            // Inserting each index at a random spot of the growing list gives a random order;
            // every shuffled cell is emptied so line tests only see blocks placed so far.
            for (int i = 0; i < cells.Count; i++)
            {
                pool.Insert(m_random.Next(pool.Count + 1), i);
                RemoveBlock(cells[i].x, cells[i].y);
            }
            foreach (Position p in cells)
            {
                int pick = 0;
                // The first remaining block that makes no line is taken; when every one makes a
                // line, the first remaining one is taken anyway.
                for (int i = 0; i < pool.Count; i++)
                {
                    sd.BlockColors[p.x, p.y] = colors[pool[i]];
                    sd.BlockSpecials[p.x, p.y] = specials[pool[i]];
                    if (!HasLineAt(p.x, p.y))
                    {
                        pick = i;
                        break;
                    }
                }
                sd.BlockColors[p.x, p.y] = colors[pool[pick]];
                sd.BlockSpecials[p.x, p.y] = specials[pool[pick]];
                sd.BlockCountDown[p.x, p.y] = counts[pool[pick]];
                pool.RemoveAt(pick);
            }
            // Up to 20 tries for a board with no line and a move; after that the last shuffle
            // stays.
            if (FindRuns(null).Count == 0 && HasPossibleMove())
            {
                break;
            }
        }
        RefreshColorCounts();
    }

    #endregion

    #region input

    private bool CanTouch()
    {
        // Touches need a still board, no pause, no flying item icons and a game not over.
        return m_gameState == GameState.PlayingUpdate && !m_isPause && !PauseTouch && !m_gameFinishBlock;
    }

    public void OnTouchBegin()
    {
        m_selected = false;
        int x, y;
        // Picking is ignored while a hammer waits for its target, and only a block that may move
        // is picked.
        if (CanTouch() && !IsWaitingHammer() && PickCell(Input.mousePosition, out x, out y) && IsSwappable(x, y))
        {
            m_selected = true;
            m_selX = x;
            m_selY = y;
        }
    }

    /// <summary>
    /// Once the finger is half a cell away, the picked block swaps with the neighbour lying in
    /// that direction.
    /// </summary>
    public void OnTouchMove()
    {
        if (!m_selected || !CanTouch())
        {
            return;
        }
        Vector3 p = m_camera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 c = GetCellWorldPos(m_selX, m_selY);
        float dx = p.x - c.x;
        float dy = p.y - c.y;
        float len = Mathf.Sqrt(dx * dx + dy * dy);
        // The finger must be 0.35 world units from the picked block's centre before anything
        // swaps.
        if (len < COLUMN_SPACING * 0.5f)
        {
            return;
        }
        int bestX = -1, bestY = -1;
        float best = float.MinValue;
        // The neighbour whose direction lies closest to the drag wins; on a tie the lower
        // direction stays, so a drag straight right from an even column takes up-right.
        for (int dir = 0; dir < 6; dir++)
        {
            int nx, ny;
            if (!Step(m_selX, m_selY, dir, out nx, out ny))
            {
                continue;
            }
            Vector3 n = GetCellWorldPos(nx, ny);
            float nl = Mathf.Sqrt((n.x - c.x) * (n.x - c.x) + (n.y - c.y) * (n.y - c.y));
            // The cosine of the angle between drag and neighbour: 1 for the same direction, -1 for
            // the opposite.
            float dot = ((n.x - c.x) * dx + (n.y - c.y) * dy) / (nl * len);
            if (dot > best)
            {
                best = dot;
                bestX = nx;
                bestY = ny;
            }
        }
        // A drag tries one swap; a second needs a new touch.
        m_selected = false;
        if (bestX >= 0)
        {
            TrySwap(m_selX, m_selY, bestX, bestY);
        }
    }

    public void OnTouchEnd()
    {
        m_selected = false;
    }

    /// <summary>
    /// While a hammer waits for its target (UIPurchaseTarget), the tapped cell is hit: one cell,
    /// or the cell and its neighbours for the big hammer.
    /// </summary>
    public void OnTap()
    {
        int x, y;
        // Taps only count while a hammer waits, play is still, a cell was hit and the target
        // window allows that cell.
        if (!IsWaitingHammer() || m_gameState != GameState.PlayingUpdate || !PickCell(Input.mousePosition, out x, out y)
            || !UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>().isAllow(x, y))
        {
            return;
        }
        PurchasedItem item = GlobalVars.UsingItem;
        if (item == PurchasedItem.ItemInGame_HammerBig)
        {
            SetHammerBigTargetsRings(new Position(x, y));
            foreach (Position p in m_hammerBigTargets)
            {
                ClearCell(p.x, p.y);
            }
        }
        else
        {
            ClearCell(x, y);
        }
        // The big-hammer cells are used for this hit only.
        m_hammerBigTargets.Clear();
        ConsumeItem(item);
        UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>().HideWindow();
        // Not a move: no move is spent and EndOfMove does not run, but the board falls and clears
        // as after a swap.
        BeginResolve(false);
    }

    private bool PickCell(Vector3 screen, out int x, out int y)
    {
        Vector3 p = m_camera.ScreenToWorldPoint(screen);
        StageData sd = PlayingStageData;
        x = -1;
        y = -1;
        // The nearest cell centre within 0.48 world units; outside every cell nothing is picked.
        float best = ROW_SPACING * 0.6f;
        for (int cx = 0; cx < sd.Width; cx++)
        {
            for (int cy = 0; cy < sd.Height; cy++)
            {
                Vector3 c = GetCellWorldPos(cx, cy);
                float d = Mathf.Sqrt((p.x - c.x) * (p.x - c.x) + (p.y - c.y) * (p.y - c.y));
                if (d < best)
                {
                    best = d;
                    x = cx;
                    y = cy;
                }
            }
        }
        return x >= 0;
    }

    /// <summary>
    /// Centre of a cell in the world; the board is centred on the origin.
    /// </summary>
    public Vector3 GetCellWorldPos(int x, int y)
    {
        StageData sd = PlayingStageData;
        // Example on a 9 by 9 board: cell (0, 0) is at (-2.8, 3.2) and cell (1, 0) at (-2.1, 2.8),
        // half a row lower.
        return new Vector3((x - (sd.Width - 1) / 2f) * COLUMN_SPACING,
            ((sd.Height - 1) / 2f - y - (x % 2) * 0.5f) * ROW_SPACING, 0f);
    }

    /// <summary>
    /// Centre of a cell on the screen, through the board camera.
    /// </summary>
    public Vector3 GetCellScreenPos(int x, int y)
    {
        // Screen position through the same camera that picking uses.
        return m_camera.WorldToScreenPoint(GetCellWorldPos(x, y));
    }

    #endregion

    #region board

    private bool Step(int x, int y, int dir, out int nx, out int ny)
    {
        // Because odd columns sit lower, the upper diagonals of an odd column keep the row and
        // those of an even column go one row up.
        bool odd = (x % 2) == 1;
        switch (dir)
        {
            case 0: nx = x; ny = y - 1; break;
            case 1: nx = x + 1; ny = odd ? y : y - 1; break;
            case 2: nx = x + 1; ny = odd ? y + 1 : y; break;
            case 3: nx = x; ny = y + 1; break;
            case 4: nx = x - 1; ny = odd ? y + 1 : y; break;
            default: nx = x - 1; ny = odd ? y : y - 1; break;
        }
        // The out values are set even when the neighbour lies outside the grid; callers must use
        // them only on true.
        return nx >= 0 && nx < PlayingStageData.Width && ny >= 0 && ny < PlayingStageData.Height;
    }

    private static bool IsNut(TBlockColor c)
    {
        return c == TBlockColor.EColor_Nut1 || c == TBlockColor.EColor_Nut2;
    }

    private static bool IsBlastSpecial(TSpecialBlock s)
    {
        return s == TSpecialBlock.ESpecial_StripeDir0 || s == TSpecialBlock.ESpecial_StripeDir1 || s == TSpecialBlock.ESpecial_StripeDir2
            || s == TSpecialBlock.ESpecial_Bomb || s == TSpecialBlock.ESpecial_EatAColor;
    }

    private bool IsBlocker(int x, int y)
    {
        // Stone, chocolate and iron cover the cell: its block neither falls, swaps nor lines up.
        return (PlayingStageData.Grid[x, y] & (GridFlag.Stone | GridFlag.Chocolate | GridFlag.Iron)) != 0;
    }

    private bool IsEmptyOpen(int x, int y)
    {
        // An empty cell that a block may fall into.
        return PlayingStageData.BlockColors[x, y] == TBlockColor.EColor_None && !IsBlocker(x, y);
    }

    private bool CanFall(int x, int y)
    {
        // Cages hold a block in place: it may line up and be cleared but it neither falls nor
        // swaps.
        return PlayingStageData.BlockColors[x, y] != TBlockColor.EColor_None && !IsBlocker(x, y)
            && (PlayingStageData.Grid[x, y] & GridFlag.Cage) == 0;
    }

    private bool IsSwappable(int x, int y)
    {
        // Same rule as falling: free, uncaged blocks only.
        return CanFall(x, y);
    }

    /// <summary>
    /// A colour block that lines up: colours 1 to 7, not an EatAColor, caged or not.
    /// </summary>
    private bool IsMatchable(int x, int y)
    {
        TBlockColor c = PlayingStageData.BlockColors[x, y];
        // The colour range relies on the order of TBlockColor, so nuts and empty cells fall
        // outside it.
        return c >= TBlockColor.EColor_Purple && c <= TBlockColor.EColor_Cyan && !IsBlocker(x, y)
            && PlayingStageData.BlockSpecials[x, y] != TSpecialBlock.ESpecial_EatAColor;
    }

    private void SwapBlocks(int ax, int ay, int bx, int by)
    {
        StageData sd = PlayingStageData;
        TBlockColor c = sd.BlockColors[ax, ay];
        TSpecialBlock s = sd.BlockSpecials[ax, ay];
        // The countdown travels with its block.
        int n = sd.BlockCountDown[ax, ay];
        sd.BlockColors[ax, ay] = sd.BlockColors[bx, by];
        sd.BlockSpecials[ax, ay] = sd.BlockSpecials[bx, by];
        sd.BlockCountDown[ax, ay] = sd.BlockCountDown[bx, by];
        sd.BlockColors[bx, by] = c;
        sd.BlockSpecials[bx, by] = s;
        sd.BlockCountDown[bx, by] = n;
    }

    private void MoveBlock(int fx, int fy, int tx, int ty)
    {
        // The source ends empty, so whatever was in the target is lost; Fall only moves blocks
        // into empty cells.
        SwapBlocks(fx, fy, tx, ty);
        RemoveBlock(fx, fy);
    }

    private void RemoveBlock(int x, int y)
    {
        // Only the block goes; the Grid flags of the cell stay.
        PlayingStageData.BlockColors[x, y] = TBlockColor.EColor_None;
        PlayingStageData.BlockSpecials[x, y] = TSpecialBlock.ESpecial_Normal;
        PlayingStageData.BlockCountDown[x, y] = 0;
    }

    private int RunLength(int x, int y, int dir, TBlockColor c)
    {
        // Counts matching blocks beyond the start cell, not the start itself.
        int n = 0;
        int nx, ny;
        while (Step(x, y, dir, out nx, out ny) && IsMatchable(nx, ny) && PlayingStageData.BlockColors[nx, ny] == c)
        {
            n++;
            x = nx;
            y = ny;
        }
        return n;
    }

    private bool HasLineAt(int x, int y)
    {
        if (!IsMatchable(x, y))
        {
            return false;
        }
        TBlockColor c = PlayingStageData.BlockColors[x, y];
        for (int axis = 0; axis < 3; axis++)
        {
            // Example: two blocks of the same colour above and none below make 1 + 2 + 0 = 3, a
            // line.
            if (1 + RunLength(x, y, axis, c) + RunLength(x, y, axis + 3, c) >= 3)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every line of 3+ of one colour; axes gets the axis of each.
    /// </summary>
    private List<List<Position>> FindRuns(List<int> axes)
    {
        StageData sd = PlayingStageData;
        List<List<Position>> runs = new List<List<Position>>();
        for (int axis = 0; axis < 3; axis++)
        {
            for (int x = 0; x < sd.Width; x++)
            {
                for (int y = 0; y < sd.Height; y++)
                {
                    if (!IsMatchable(x, y))
                    {
                        continue;
                    }
                    TBlockColor c = sd.BlockColors[x, y];
                    int bx, by;
                    // A run is built only from its end, the cell with no match behind it, so each
                    // line is found once per axis; a cell in lines of two axes is in two runs.
                    if (Step(x, y, axis + 3, out bx, out by) && IsMatchable(bx, by) && sd.BlockColors[bx, by] == c)
                    {
                        continue;
                    }
                    List<Position> run = new List<Position>();
                    run.Add(new Position(x, y));
                    int cx = x, cy = y, nx, ny;
                    while (Step(cx, cy, axis, out nx, out ny) && IsMatchable(nx, ny) && sd.BlockColors[nx, ny] == c)
                    {
                        run.Add(new Position(nx, ny));
                        cx = nx;
                        cy = ny;
                    }
                    if (run.Count >= 3)
                    {
                        runs.Add(run);
                        if (axes != null)
                        {
                            axes.Add(axis);
                        }
                    }
                }
            }
        }
        return runs;
    }

    private bool HasPossibleMove()
    {
        StageData sd = PlayingStageData;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                if (!IsSwappable(x, y))
                {
                    continue;
                }
                // Directions 1 to 3 reach every neighbour pair once; the other three belong to the
                // neighbour.
                for (int dir = 1; dir <= 3; dir++)
                {
                    int nx, ny;
                    if (!Step(x, y, dir, out nx, out ny) || !IsSwappable(nx, ny))
                    {
                        continue;
                    }
                    // An EatAColor next to any free block can always be swapped.
                    if (sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_EatAColor || sd.BlockSpecials[nx, ny] == TSpecialBlock.ESpecial_EatAColor)
                    {
                        return true;
                    }
                    // The trial swap is undone before the answer is used, so the board is left as
                    // it was.
                    SwapBlocks(x, y, nx, ny);
                    bool line = HasLineAt(x, y) || HasLineAt(nx, ny);
                    SwapBlocks(x, y, nx, ny);
                    if (line)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Fills the board at the start: with keepLayout the stage's own blocks stay and only the
    /// empty cells get colours, otherwise every plain colour is drawn again; no line is ready
    /// and a move exists.
    /// </summary>
    private void CreateBoard(bool keepLayout)
    {
        StageData sd = PlayingStageData;
        if (!keepLayout)
        {
            for (int x = 0; x < sd.Width; x++)
            {
                for (int y = 0; y < sd.Height; y++)
                {
                    // Without keepLayout only plain colour blocks are emptied; specials, nuts and
                    // blockers stay where the stage put them.
                    if (IsMatchable(x, y) && sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_Normal)
                    {
                        sd.BlockColors[x, y] = TBlockColor.EColor_None;
                    }
                }
            }
        }
        // Also restarts the spawn counts for the new play.
        ApplyColorRate(true);
        // A ready line or a board without a move is shuffled before play.
        if (FindRuns(null).Count > 0 || !HasPossibleMove())
        {
            Resort();
        }
    }

    private TBlockColor SpawnColor()
    {
        // The rate table turns a roll of 0 to 9999 into a colour index, and the stage maps the
        // index to its colour.
        int index = PlayerModel.mInstance.GetColorIndex(m_random.Next(10000));
        int n;
        mColorSpawnCounts.TryGetValue(index, out n);
        mColorSpawnCounts[index] = n + 1;
        return PlayingStageData.GetColor(index);
    }

    private int NutsOnBoard(TBlockColor nut)
    {
        StageData sd = PlayingStageData;
        int n = 0;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                if (sd.BlockColors[x, y] == nut)
                {
                    n++;
                }
            }
        }
        return n;
    }

    /// <summary>
    /// A new block at a GenerateCap cell: a nut at a Birth cell while the stage needs one more
    /// and none of that kind is on the board, else a colour from the spawn rates (on timed stages
    /// one in twenty gives 6 seconds when cleared).
    /// </summary>
    private void Spawn(int x, int y)
    {
        StageData sd = PlayingStageData;
        StageData cd = GlobalVars.CurStageData;
        // A new block always starts plain.
        sd.BlockSpecials[x, y] = TSpecialBlock.ESpecial_Normal;
        if ((sd.Grid[x, y] & GridFlag.Birth) != 0)
        {
            // A nut comes only while collected plus on-board nuts are under the goal and none of
            // that kind is on the board, e.g. goal 2, collected 1, none on board gives one.
            if (sd.Nut1Count + NutsOnBoard(TBlockColor.EColor_Nut1) < cd.Nut1Count && NutsOnBoard(TBlockColor.EColor_Nut1) == 0)
            {
                sd.BlockColors[x, y] = TBlockColor.EColor_Nut1;
                return;
            }
            if (sd.Nut2Count + NutsOnBoard(TBlockColor.EColor_Nut2) < cd.Nut2Count && NutsOnBoard(TBlockColor.EColor_Nut2) == 0)
            {
                sd.BlockColors[x, y] = TBlockColor.EColor_Nut2;
                return;
            }
        }
        sd.BlockColors[x, y] = SpawnColor();
        // On timed stages one new block in twenty, on average, is a +6 block.
        if (cd.TimeLimit > 0 && m_random.Next(20) == 0)
        {
            sd.BlockSpecials[x, y] = TSpecialBlock.ESpecial_NormalPlus6;
        }
    }

    /// <summary>
    /// Everything falls as far as it can: straight down, or from the upper neighbours past a
    /// cell that cannot fall; GenerateCap cells spawn; nuts on a FruitExit are collected.
    /// </summary>
    private bool Fall()
    {
        StageData sd = PlayingStageData;
        bool any = false;
        bool moved = true;
        while (moved)
        {
            moved = false;
            // Rows are scanned from the bottom so lower holes fill first; the outer loop repeats
            // until nothing moves.
            for (int y = sd.Height - 1; y >= 0; y--)
            {
                for (int x = 0; x < sd.Width; x++)
                {
                    if (!IsEmptyOpen(x, y))
                    {
                        continue;
                    }
                    // A block straight above drops one row per pass.
                    if (y > 0 && CanFall(x, y - 1))
                    {
                        MoveBlock(x, y - 1, x, y);
                        moved = true;
                        continue;
                    }
                    // An empty cell under another empty open cell waits, with no spawn and no
                    // diagonal block, until the cell above fills.
                    if (y > 0 && IsEmptyOpen(x, y - 1))
                    {
                        continue;
                    }
                    // A GenerateCap cell with nothing to drop into it makes a new block.
                    if ((sd.Grid[x, y] & GridFlag.GenerateCap) != 0)
                    {
                        Spawn(x, y);
                        moved = true;
                        continue;
                    }
                    // Tries up-left (5), then up-right (1); a diagonal block only slides when it
                    // cannot drop straight into an empty cell below itself.
                    for (int dir = 5; dir >= 0; dir -= 4)
                    {
                        int nx, ny, bx, by;
                        if (Step(x, y, dir, out nx, out ny) && CanFall(nx, ny)
                            && !(Step(nx, ny, 3, out bx, out by) && IsEmptyOpen(bx, by)))
                        {
                            MoveBlock(nx, ny, x, y);
                            moved = true;
                            break;
                        }
                    }
                }
            }
            // Nuts are collected only once the board is still; their holes then make the loop run
            // again.
            if (!moved)
            {
                moved = CollectNuts();
            }
            any |= moved;
        }
        // True when anything moved, spawned or was collected, which DoStep takes as a fall.
        return any;
    }

    private bool CollectNuts()
    {
        StageData sd = PlayingStageData;
        bool any = false;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                TBlockColor c = sd.BlockColors[x, y];
                if (!IsNut(c) || (sd.Grid[x, y] & GridFlag.FruitExit) == 0)
                {
                    continue;
                }
                RemoveBlock(x, y);
                if (c == TBlockColor.EColor_Nut1)
                {
                    sd.Nut1Count++;
                    sd.DisplayNut1++;
                    // Nut 1 flies to header slot 0, nut 2 to slot 1.
                    FlyCollect(0, x, y, "Fruit1");
                }
                else
                {
                    sd.Nut2Count++;
                    sd.DisplayNut2++;
                    FlyCollect(1, x, y, "Fruit2");
                }
                AddScore(NUT_SCORE);
                QuestEat(BlockType.nut, TBlockColor.EColor_None);
                any = true;
            }
        }
        return any;
    }

    /// <summary>
    /// Chocolate grows by one cell onto a plain block next to the white chocolate.
    /// </summary>
    private void SpreadChocolate()
    {
        StageData sd = PlayingStageData;
        List<Position> targets = new List<Position>();
        // A block next to several chocolate cells is listed once for each, so it is picked more
        // often.
        foreach (Position p in sd.FindGridWith(GridFlag.Chocolate, 0))
        {
            for (int dir = 0; dir < 6; dir++)
            {
                int nx, ny;
                // Only free, plain colour blocks can be covered; specials, nuts and caged blocks
                // cannot.
                if (Step(p.x, p.y, dir, out nx, out ny) && IsSwappable(nx, ny) && IsMatchable(nx, ny)
                    && sd.BlockSpecials[nx, ny] == TSpecialBlock.ESpecial_Normal)
                {
                    targets.Add(new Position(nx, ny));
                }
            }
        }
        // No free plain block next to chocolate: nothing grows.
        if (targets.Count == 0)
        {
            return;
        }
        Position t = targets[m_random.Next(targets.Count)];
        RemoveBlock(t.x, t.y);
        sd.Grid[t.x, t.y] |= GridFlag.Chocolate;
        // The block is lost and the cell becomes chocolate with GridData 0.
        sd.GridData[t.x, t.y] = 0;
    }

    private bool RandomNormalCell(TBlockColor color, out Position p)
    {
        StageData sd = PlayingStageData;
        List<Position> cells = new List<Position>();
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                // A free, plain colour block; EColor_None as colour means any colour.
                if (IsSwappable(x, y) && IsMatchable(x, y) && sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_Normal
                    && (color == TBlockColor.EColor_None || sd.BlockColors[x, y] == color))
                {
                    cells.Add(new Position(x, y));
                }
            }
        }
        if (cells.Count == 0)
        {
            p = new Position();
            return false;
        }
        p = cells[m_random.Next(cells.Count)];
        return true;
    }

    #endregion

    #region moves and clearing

    /// <summary>
    /// Swaps the picked block with a neighbour; a swap that lines nothing up (and has no
    /// EatAColor) goes back and costs nothing.
    /// </summary>
    private void TrySwap(int ax, int ay, int bx, int by)
    {
        StageData sd = PlayingStageData;
        // The picked block was checked on touch; only the neighbour is checked here.
        if (!IsSwappable(bx, by))
        {
            return;
        }
        SwapBlocks(ax, ay, bx, by);
        bool eatA = sd.BlockSpecials[ax, ay] == TSpecialBlock.ESpecial_EatAColor;
        bool eatB = sd.BlockSpecials[bx, by] == TSpecialBlock.ESpecial_EatAColor;
        // A swap that makes no line and has no EatAColor is undone at once: no move is spent and
        // the board stays in PlayingUpdate.
        if (!eatA && !eatB && !HasLineAt(ax, ay) && !HasLineAt(bx, by))
        {
            SwapBlocks(ax, ay, bx, by);
            return;
        }
        // The move counts before resolving, so the move limit shows one less while the board
        // clears.
        m_currentStep++;
        if (GlobalVars.CurStageData.StepLimit > 0)
        {
            sd.StepLimit--;
            Head.OnChangeStep(sd.StepLimit);
        }
        m_swapAX = ax;
        m_swapAY = ay;
        m_swapBX = bx;
        m_swapBY = by;
        // A new move has hit no chocolate yet.
        m_chocoCleared = false;
        // Two EatAColors vanish and queue one blast for every stage colour, which clears every
        // free colour block.
        if (eatA && eatB)
        {
            RemoveBlock(ax, ay);
            RemoveBlock(bx, by);
            foreach (TBlockColor c in sd.Colors)
            {
                m_effects.Add(new Blast(ax, ay, TSpecialBlock.ESpecial_EatAColor, c));
            }
        }
        else if (eatA || eatB)
        {
            // One EatAColor vanishes and queues a blast for the colour of the block it swapped
            // with; swapped with a nut, it vanishes with no blast.
            int ex = eatA ? ax : bx, ey = eatA ? ay : by;
            TBlockColor c = eatA ? sd.BlockColors[bx, by] : sd.BlockColors[ax, ay];
            RemoveBlock(ex, ey);
            if (!IsNut(c))
            {
                m_effects.Add(new Blast(ex, ey, TSpecialBlock.ESpecial_EatAColor, c));
            }
        }
        BeginResolve(true);
    }

    private void BeginResolve(bool byMove)
    {
        m_moveByPlayer = byMove;
        m_firstPass = true;
        m_fallNext = false;
        m_combo = 0;
        // PlayingMove shuts out touches and items until OnBoardStable.
        m_gameState = GameState.PlayingMove;
        m_stepTimer = StepTime();
        // A tutorial shown over the board is hidden once the board starts to change.
        HideFTUE();
    }

    /// <summary>
    /// One step of a move: the falls owed by the last clearing, else a clearing, else (when the
    /// board holds holes made outside a clearing) falls, else the board is still.
    /// </summary>
    private void DoStep()
    {
        // After a clearing the next step falls; when nothing fell, the same step goes on to look
        // for lines.
        if (m_fallNext)
        {
            m_fallNext = false;
            if (Fall())
            {
                m_combo++;
                RefreshHeader();
                return;
            }
        }
        // A clearing or processed blasts always take the whole step, and the next one falls first.
        if (Eliminate())
        {
            m_firstPass = false;
            m_fallNext = true;
            RefreshHeader();
            return;
        }
        // Falls here only come from holes made outside a clearing, such as a hammer or a rescue,
        // so they do not raise the combo.
        if (Fall())
        {
            return;
        }
        // Nothing cleared or fell: the board is still.
        OnBoardStable();
    }

    /// <summary>
    /// Clears the lines: a line of 5+ leaves an EatAColor, a cell where two lines cross a Bomb, a
    /// line of 4 a stripe along it (at the moved block, else the middle); stone and chocolate
    /// next to a cleared cell lose a level; then every special hit goes off.
    /// </summary>
    private bool Eliminate()
    {
        StageData sd = PlayingStageData;
        List<int> axes = new List<int>();
        List<List<Position>> runs = FindRuns(axes);
        bool changed = runs.Count > 0;
        if (changed)
        {
            // The skill special may land in a line being cleared, and then it goes off at once.
            if (!m_firstMatchDone)
            {
                m_firstMatchDone = true;
                TBlockColor c = sd.BlockColors[runs[0][0].x, runs[0][0].y];
                if (SkillManager.IsSkillEffecting(SkillType.AddLinear))
                {
                    MakeSpecial(c, TSpecialBlock.ESpecial_StripeDir0 + m_random.Next(3));
                }
                else if (SkillManager.IsSkillEffecting(SkillType.AddBomb))
                {
                    MakeSpecial(c, TSpecialBlock.ESpecial_Bomb);
                }
            }

            // Counts the runs through each cell: 2 marks a crossing of two lines.
            Dictionary<int, int> runsAtCell = new Dictionary<int, int>();
            foreach (List<Position> run in runs)
            {
                foreach (Position p in run)
                {
                    int n;
                    runsAtCell.TryGetValue(Key(p), out n);
                    runsAtCell[Key(p)] = n + 1;
                }
            }

            Dictionary<int, TSpecialBlock> make = new Dictionary<int, TSpecialBlock>();
            for (int i = 0; i < runs.Count; i++)
            {
                List<Position> run = runs[i];
                int at = -1;
                TSpecialBlock special = TSpecialBlock.ESpecial_Normal;
                // A line of 5 or more leaves an EatAColor at any free plain cell of its own.
                if (run.Count >= 5)
                {
                    special = TSpecialBlock.ESpecial_EatAColor;
                    at = ChooseCell(run, make, runsAtCell, false);
                }
                else
                {
                    // A shorter line first tries a crossing for a Bomb; the first line through a
                    // crossing takes it, and the second finds it taken and, at length 4, leaves a
                    // stripe instead.
                    at = ChooseCell(run, make, runsAtCell, true);
                    if (at >= 0)
                    {
                        special = TSpecialBlock.ESpecial_Bomb;
                    }
                    else if (run.Count == 4)
                    {
                        // Stripe axes follow the order of the special enum: a line along axis 1
                        // leaves StripeDir1.
                        special = TSpecialBlock.ESpecial_StripeDir0 + axes[i];
                        at = ChooseCell(run, make, runsAtCell, false);
                    }
                }
                if (at >= 0)
                {
                    make[at] = special;
                }
            }

            // done keeps a cell in two lines from being cleared twice; hits keeps a blocker next
            // to several cleared cells from losing more than one level here.
            HashSet<int> done = new HashSet<int>();
            HashSet<int> hits = new HashSet<int>();
            foreach (List<Position> run in runs)
            {
                foreach (Position p in run)
                {
                    for (int dir = 0; dir < 6; dir++)
                    {
                        int nx, ny;
                        // Stone and chocolate next to any cell of a line are gathered; they are
                        // hit after the clearing.
                        if (Step(p.x, p.y, dir, out nx, out ny) && (sd.Grid[nx, ny] & (GridFlag.Stone | GridFlag.Chocolate)) != 0)
                        {
                            hits.Add(Key(new Position(nx, ny)));
                        }
                    }
                    // Cells that receive a new special are skipped: their block stays, with its
                    // colour.
                    if (!done.Add(Key(p)) || make.ContainsKey(Key(p)))
                    {
                        continue;
                    }
                    ClearCell(p.x, p.y);
                }
            }
            // The block keeping the new special scores like a cleared block and still loses a
            // jelly layer.
            foreach (KeyValuePair<int, TSpecialBlock> m in make)
            {
                // Example for Key on a 9-row board: 23 gives x = 23 / 9 = 2 and y = 23 % 9 = 5.
                int x = m.Key / sd.Height, y = m.Key % sd.Height;
                sd.BlockSpecials[x, y] = m.Value;
                AddScore(BLOCK_SCORE * Mathf.Min(m_combo + 1, MAX_COMBO));
                LowerJelly(x, y);
                // A special counts as made by the player only on the first clearing of a swap.
                Produce(m.Value, sd.BlockColors[x, y], m_firstPass && m_moveByPlayer);
            }
            foreach (int h in hits)
            {
                HitBlocker(h / sd.Height, h % sd.Height);
            }
        }
        // Blasts queued by the clearing, by a swap or from outside a resolve go off in the same
        // step; a blast that reaches a new special clears it and sets it off too.
        if (m_effects.Count > 0)
        {
            ProcessEffects();
            changed = true;
        }
        return changed;
    }

    private int Key(Position p)
    {
        // One number per cell, x times the row count plus y.
        return p.x * PlayingStageData.Height + p.y;
    }

    /// <summary>
    /// Where a line leaves its special: a plain, free block of the line not already chosen; with
    /// crossing only a cell where two lines cross; the moved block first, else the middle.
    /// </summary>
    private int ChooseCell(List<Position> run, Dictionary<int, TSpecialBlock> make, Dictionary<int, int> runsAtCell, bool crossing)
    {
        StageData sd = PlayingStageData;
        List<Position> order = new List<Position>();
        // On the first clearing of a swap the two swapped cells come first, then the middle of the
        // line, then the line from its start.
        if (m_firstPass && m_moveByPlayer)
        {
            order.Add(new Position(m_swapAX, m_swapAY));
            order.Add(new Position(m_swapBX, m_swapBY));
        }
        order.Add(run[run.Count / 2]);
        order.AddRange(run);
        foreach (Position p in order)
        {
            int key = Key(p);
            // A cell must be in this line, not chosen yet, plain and uncaged; with crossing it
            // must also be in two lines.
            if (run.Contains(p) && !make.ContainsKey(key) && (!crossing || runsAtCell[key] > 1)
                && sd.BlockSpecials[p.x, p.y] == TSpecialBlock.ESpecial_Normal && (sd.Grid[p.x, p.y] & GridFlag.Cage) == 0)
            {
                return key;
            }
        }
        return -1;
    }

    private void MakeSpecial(TBlockColor color, TSpecialBlock special)
    {
        Position p;
        // Nothing is made when no plain block of that colour is left.
        if (RandomNormalCell(color, out p))
        {
            PlayingStageData.BlockSpecials[p.x, p.y] = special;
            Produce(special, color, false);
        }
    }

    /// <summary>
    /// Clears what is in a cell: stone or chocolate lose a level, a cage opens (the block stays),
    /// a block goes (its jelly loses a layer, it counts for the collect goal, a special in it
    /// goes off); nuts and iron stay.
    /// </summary>
    private void ClearCell(int x, int y)
    {
        StageData sd = PlayingStageData;
        GridFlag f = sd.Grid[x, y];
        // Stone and chocolate lose a level and shield what lies under them.
        if ((f & (GridFlag.Stone | GridFlag.Chocolate)) != 0)
        {
            HitBlocker(x, y);
            return;
        }
        TBlockColor c = sd.BlockColors[x, y];
        // Empty cells, nuts and iron are left as they are.
        if (c == TBlockColor.EColor_None || IsNut(c) || (f & GridFlag.Iron) != 0)
        {
            return;
        }
        // An opened cage keeps its block, and a special in it does not go off.
        if ((f & GridFlag.Cage) != 0)
        {
            sd.Grid[x, y] &= ~GridFlag.Cage;
            AddScore(COVER_SCORE);
            QuestEat(BlockType.cage, TBlockColor.EColor_None);
            return;
        }
        TSpecialBlock s = sd.BlockSpecials[x, y];
        RemoveBlock(x, y);
        AddScore(BLOCK_SCORE * Mathf.Min(m_combo + 1, MAX_COMBO));
        LowerJelly(x, y);
        Collect(c, s, x, y);
        QuestEat(GameQuestHandler.getBlockType(s), c);
        // A +6 block adds six seconds only on a timed stage.
        if (s == TSpecialBlock.ESpecial_NormalPlus6 && GlobalVars.CurStageData.TimeLimit > 0)
        {
            AddGameTime(6);
        }
        // The blast is queued, not fired; ProcessEffects sets it off in this step or the next.
        if (IsBlastSpecial(s))
        {
            m_effects.Add(new Blast(x, y, s, TBlockColor.EColor_None));
        }
    }

    private void HitBlocker(int x, int y)
    {
        StageData sd = PlayingStageData;
        if ((sd.Grid[x, y] & GridFlag.Stone) != 0)
        {
            // A stone with GridData above zero loses one from it; at zero the stone goes.
            if (sd.GridData[x, y] > 0)
            {
                sd.GridData[x, y]--;
            }
            else
            {
                sd.Grid[x, y] &= ~GridFlag.Stone;
            }
            QuestEat(BlockType.rock, TBlockColor.EColor_None);
        }
        else if ((sd.Grid[x, y] & GridFlag.Chocolate) != 0)
        {
            // A GridData of 11 drops to 10 and the chocolate stays; any other value removes the
            // chocolate.
            if (sd.GridData[x, y] == 11)
            {
                sd.GridData[x, y] = 10;
            }
            else
            {
                sd.Grid[x, y] &= ~GridFlag.Chocolate;
                sd.GridData[x, y] = 0;
            }
            // Any chocolate hit this move stops it from growing after the move.
            m_chocoCleared = true;
            QuestEat(BlockType.chocolate, TBlockColor.EColor_None);
        }
        // Every hit scores, even on a cell with neither flag.
        AddScore(COVER_SCORE);
    }

    private void LowerJelly(int x, int y)
    {
        StageData sd = PlayingStageData;
        if ((sd.Grid[x, y] & GridFlag.JellyDouble) != 0)
        {
            // A double jelly becomes single, a single one goes; a cell without jelly scores
            // nothing.
            sd.Grid[x, y] = (sd.Grid[x, y] & ~GridFlag.JellyDouble) | GridFlag.Jelly;
        }
        else if ((sd.Grid[x, y] & GridFlag.Jelly) != 0)
        {
            sd.Grid[x, y] &= ~GridFlag.Jelly;
        }
        else
        {
            return;
        }
        AddScore(COVER_SCORE);
        QuestEat(BlockType.ice, TBlockColor.EColor_None);
    }

    private void ProcessEffects()
    {
        StageData sd = PlayingStageData;
        // Blasts go off in queue order; those they cause join the end of the queue, so chains run
        // to the end within one step.
        while (m_effects.Count > 0)
        {
            Blast b = m_effects[0];
            m_effects.RemoveAt(0);
            AddScore(SPECIAL_SCORE);
            // A bomb hits the six neighbours and shakes the camera.
            if (b.special == TSpecialBlock.ESpecial_Bomb)
            {
                for (int dir = 0; dir < 6; dir++)
                {
                    int nx, ny;
                    if (Step(b.x, b.y, dir, out nx, out ny))
                    {
                        ClearCell(nx, ny);
                    }
                }
                m_shaker.AddAShake(0.3f, 0.3f, 20f);
            }
            else if (b.special == TSpecialBlock.ESpecial_EatAColor)
            {
                // An EatAColor from a clearing takes the commonest colour; one from a swap takes
                // the colour it was swapped with. Caged blocks of that colour only lose their
                // cage.
                TBlockColor target = b.color == TBlockColor.EColor_None ? CommonestColor() : b.color;
                for (int x = 0; x < sd.Width; x++)
                {
                    for (int y = 0; y < sd.Height; y++)
                    {
                        if (sd.BlockColors[x, y] == target && IsMatchable(x, y))
                        {
                            ClearCell(x, y);
                        }
                    }
                }
            }
            else
            {
                // A stripe walks both ways along its axis to the edge, hitting every cell,
                // blockers included, without stopping.
                int axis = b.special - TSpecialBlock.ESpecial_StripeDir0;
                for (int side = 0; side < 2; side++)
                {
                    int x = b.x, y = b.y, nx, ny;
                    while (Step(x, y, axis + side * 3, out nx, out ny))
                    {
                        ClearCell(nx, ny);
                        x = nx;
                        y = ny;
                    }
                }
            }
        }
    }

    private TBlockColor CommonestColor()
    {
        // Counts are taken fresh, since blasts change the board between calls.
        RefreshColorCounts();
        TBlockColor best = PlayingStageData.GetColor(0);
        foreach (KeyValuePair<TBlockColor, int> kv in mColorsCountForDebug)
        {
            // On a tie the colour already held stays, starting from the stage's first colour.
            if (kv.Value > mColorsCountForDebug[best])
            {
                best = kv.Key;
            }
        }
        return best;
    }

    /// <summary>
    /// A cleared block counts for the collect slots naming its colour (or any colour) and
    /// special.
    /// </summary>
    private void Collect(TBlockColor c, TSpecialBlock s, int x, int y)
    {
        StageData cd = GlobalVars.CurStageData;
        if (cd.Target != GameTarget.Collect)
        {
            return;
        }
        for (int i = 0; i < 3; i++)
        {
            // The first slot with a goal, the same special and a matching or any colour takes the
            // block; a block counts for one slot only.
            if (cd.CollectCount[i] > 0 && cd.CollectSpecial[i] == s
                && (cd.CollectColors[i] == TBlockColor.EColor_None || cd.CollectColors[i] == c))
            {
                PlayingStageData.CollectCount[i]++;
                PlayingStageData.DisplayCollectCount[i]++;
                FlyCollect(i, x, y, "Item" + (int)c);
                return;
            }
        }
    }

    private void FlyCollect(int slot, int x, int y, string sprite)
    {
        // Without the fly parent, the header icon or the UI converter nothing flies; the count is
        // kept all the same.
        if (m_flyEffectParent == null || collectNode[slot] == null || SpecialBlockGeneratingEffect.Instance == null)
        {
            return;
        }
        Vector3 from = SpecialBlockGeneratingEffect.Instance.CameraConverToCameraUI(GetCellWorldPos(x, y));
        // Both ends are turned into the fly parent's local space; the flight takes half a second.
        FlyEffectManager.Singleton.AddFlyEffect(FlyEffectCase.DIRECT, sprite, m_flyEffectParent.InverseTransformPoint(from),
            m_flyEffectParent.InverseTransformPoint(collectNode[slot].position), 0.5f);
    }

    private void AddScore(int score)
    {
        // Example with extra score: 20 becomes 24, 60 becomes 72, 1000 becomes 1200.
        m_score += m_extraScore ? score * 6 / 5 : score;
    }

    private void QuestEat(BlockType type, TBlockColor c)
    {
        // Quests get the block type, its colour and whether the end bonus is on.
        GameQuestHandler.Instance.onEvent(GameEventType.eat, (int)type, (int)GameQuestHandler.getBlockColor(c), IsInSugaCrashTime());
    }

    private void Produce(TSpecialBlock s, TBlockColor c, bool byMove)
    {
        // Quests get the special made, its colour and whether a player swap made it.
        GameQuestHandler.Instance.onEvent(GameEventType.produce, (int)GameQuestHandler.getBlockType(s), (int)GameQuestHandler.getBlockColor(c), byMove);
    }

    /// <summary>
    /// The board is still: a finished move is counted (countdown blocks tick, chocolate grows
    /// when none was cleared), then the goal, the failure, or the next move.
    /// </summary>
    private void OnBoardStable()
    {
        RefreshColorCounts();
        // During the end bonus a still board moves on to the next bonus step.
        if (m_stageStep == StageStep.SugarCrash)
        {
            SugarCrashStep();
            return;
        }
        // A move's end is counted once, only after a swap.
        if (m_moveByPlayer)
        {
            m_moveByPlayer = false;
            EndOfMove();
        }
        RefreshHeader();
        // Goal before failure, as in Update, so the last move may still win.
        if (IsLevelFinish(true))
        {
            StartSugarCrash();
            return;
        }
        if (IsStageFailed())
        {
            Fail();
            return;
        }
        // A board without a move is shuffled before play goes on.
        if (!HasPossibleMove())
        {
            Resort();
        }
        m_gameState = GameState.PlayingUpdate;
        ShowFTUEStep();
    }

    private void EndOfMove()
    {
        StageData sd = PlayingStageData;
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                // Each countdown block still on the board loses one per move; reaching zero fails
                // the stage in the checks that follow.
                if (sd.BlockColors[x, y] != TBlockColor.EColor_None && sd.BlockSpecials[x, y] == TSpecialBlock.ESpecial_NormalCountDown)
                {
                    sd.BlockCountDown[x, y]--;
                    if (sd.BlockCountDown[x, y] <= 0)
                    {
                        m_countDownOut = true;
                    }
                }
            }
        }
        // Chocolate grows by one cell when no chocolate was hit this move and the stopper is off.
        if (!m_chocoCleared && !IsStopingChocoGrowItem)
        {
            SpreadChocolate();
        }
        // The stopper is counted after the growth check, so it covers five whole moves; the bar
        // drops from 4/5 to zero.
        if (m_chocoStopMoves > 0)
        {
            m_chocoStopMoves--;
            Bottom.UpdateCoolDown((float)m_chocoStopMoves / CHOCO_STOP_MOVES);
            if (m_chocoStopMoves == 0)
            {
                Bottom.UpdateItemButtons();
            }
        }
        GameQuestHandler.Instance.onEvent(GameEventType.finishMove);
        Bottom.checkItemTip();
    }

    private void HideFTUE()
    {
        UIFTUE ftue = UIWindowManager.Singleton.GetUIWindow<UIFTUE>();
        // Only a visible tutorial is hidden.
        if (ftue.Visible)
        {
            ftue.HideWindow();
        }
    }

    private void RefreshColorCounts()
    {
        StageData sd = PlayingStageData;
        mColorsCountForDebug.Clear();
        // Only stage colours are counted; nuts and empty cells are left out.
        foreach (TBlockColor c in sd.Colors)
        {
            mColorsCountForDebug[c] = 0;
        }
        for (int x = 0; x < sd.Width; x++)
        {
            for (int y = 0; y < sd.Height; y++)
            {
                TBlockColor c = sd.BlockColors[x, y];
                if (mColorsCountForDebug.ContainsKey(c))
                {
                    mColorsCountForDebug[c]++;
                }
            }
        }
    }

    private void RefreshHeader()
    {
        // The progress bar and the goal display follow the score and counts.
        Head.OnChangeProgress(m_score);
        Head.RefreshTarget();
    }

    private UIGameHead Head
    {
        // Looked up each time from the window manager.
        get { return UIWindowManager.Singleton.GetUIWindow<UIGameHead>(); }
    }

    private UIGameBottom Bottom
    {
        get { return UIWindowManager.Singleton.GetUIWindow<UIGameBottom>(); }
    }

    #endregion
}
