/*
 * Runs the in-level header window. OnCreate looks up every child widget once, and OnShow sets the
 * header up for the current stage. OnUpdate and the OnChange callbacks then keep it in step with
 * state read from GlobalVars.CurStageData and GameLogic.Singleton. Score changes go through
 * OnChangeProgress, which lights stars and fills the bar, and move changes go through
 * OnChangeStep; timed stages are refreshed every frame in OnUpdate. The goal area is built by the
 * static SetStageTargetUI, which activates one board per target type, and is kept current by
 * RefreshTarget and RefreshTargetText; OnCreate must run before any of these, since they all use
 * the references it fills.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIGameHead : UIWindow
{
    private UISprite m_progressSprite;
    private UISprite stageBoard;
    private UISlider m_speedSlider;
    private UILabel m_speedLabel;
    /// <summary>
    /// Index i is the star for the i-th threshold in StarScore; its sprite name switches between
    /// "Start" when unlit and "LightStar" when lit.
    /// </summary>
    private UISprite[] m_starsSprites = new UISprite[3];
    private UISprite m_stepTextSprite;
    private UISprite m_timeBar;
    private UILabel m_stepDrawer = null;
    /// <summary>
    /// Static, so it holds the score label of the most recently created header and can be read
    /// without an instance.
    /// </summary>
    public static UILabel m_scoreDrawer = null;
    private GameObject m_timeNumber;
    private UILabel m_secNumber;
    private Animation m_stepChangeAnim;
    private Animation m_scoreChangeAnim;
    private GameObject m_hurryStepParticle;
    private GameObject m_hurryTimeParticle;
    private GameObject m_clockIcon;
    private Transform m_titleAnchor;
    private Transform m_starStart;
    private UILabel m_levelNum;
    /// <summary>
    /// Indexed 0 to 2 like the stage's CollectCount slots; m_collectLabel shows the current count
    /// and m_collectLabelTotal the required count.
    /// </summary>
    public UILabel[] m_collectLabel = new UILabel[3];
    public UILabel[] m_collectLabelTotal = new UILabel[3];
    private UnityEngine.Transform[] m_collectRoot = new UnityEngine.Transform[3];
    private UISprite[] m_collectSprite = new UISprite[3];
    public UIBuff m_uiBuff;

    /// <summary>
    /// Number of stars already lit, 0 to 3; OnChangeProgress checks it so each star lights and
    /// plays its effects only once, and Reset(true) returns it to 0.
    /// </summary>
    int m_startCount = 0;
    TweenPosition m_hideScoreTween;

    private UILabel mMoonLabel;
    /// <summary>
    /// Static and assigned in OnCreate, so it refers to the moon board of the latest header
    /// created.
    /// </summary>
    public static UnityEngine.Transform mMoonBoard;

    /// <summary>
    /// Goal boards; SetStageTargetUI keeps one of them active for the current target and leaves all
    /// of them as they are for targets it does not handle.
    /// </summary>
    private GameObject m_fruitBoard;
    private GameObject m_jellyBoard;
    private GameObject m_scoreBoard;
    private GameObject m_collectBoard;
    private GameObject m_clearChocoBoard;
    /// <summary>
    /// Returns the titleAnchor transform cached in OnCreate; it is null until OnCreate has run.
    /// </summary>
    public Transform getTitleAnchor()
    {
        return m_titleAnchor;
    }

    /// <summary>
    /// Caches child widgets by name; every other method depends on these references. Both hurry
    /// effects start hidden and the progress fill starts at zero.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();

        // Children are named Star1 to Star3, so index i maps to "Star" + (i + 1).
        for (int i = 0; i < 3; i++) {
            this.m_starsSprites[i] = GetChildComponent<UISprite>("Star" + (i + 1));
        }

        m_progressSprite = GetChildComponent<UISprite>("Progress");

        m_clockIcon = UIToolkits.FindChild(mUIObject.transform, "TimeBartop").gameObject;
        m_titleAnchor = UIToolkits.FindChild(mUIObject.transform, "titleAnchor");
        m_progressSprite.fillAmount = 0f;

        m_speedSlider = GetChildComponent<UISlider>("SpeedSlider");
        m_speedLabel = GetChildComponent<UILabel>("SpeedLabel");

        m_uiBuff = GetChildComponent<UIBuff>("StageBoard");

        m_starStart = UIToolkits.FindChild(mUIObject.transform, "starS");

        mMoonLabel = GetChildComponent<UILabel>("MoonNum");
        mMoonBoard = GetChildComponent<Transform>("MoonBoard");

        m_timeBar = GetChildComponent<UISprite>("TimeBar");
        m_scoreDrawer = GetChildComponent<UILabel>("ScoreDrawer");
        m_stepDrawer = GetChildComponent<UILabel>("StepDrawer");
        m_timeNumber = UIToolkits.FindChild(mUIObject.transform, "TimeNumber").gameObject;
        m_secNumber = GetChildComponent<UILabel>("SecNumber");

        m_stepChangeAnim = m_stepDrawer.GetComponent<Animation>();
        m_scoreChangeAnim = m_scoreDrawer.GetComponent<Animation>();

        m_hurryStepParticle = UIToolkits.FindChild(mUIObject.transform, "Effect_HurryStep").gameObject;
        m_hurryStepParticle.SetActive(false);
        m_hurryTimeParticle = UIToolkits.FindChild(mUIObject.transform, "Effect_HurryTime").gameObject;
        m_hurryTimeParticle.SetActive(false);

        m_uiBuff.init();

        m_levelNum = GetChildComponent<UILabel>("LevelNum");

        m_fruitBoard = UIToolkits.FindChild(mUIObject.transform, "FruitBoard").gameObject;
        m_jellyBoard = UIToolkits.FindChild(mUIObject.transform, "JellyBoard").gameObject;
        m_scoreBoard = UIToolkits.FindChild(mUIObject.transform, "ScoreBoard").gameObject;
        m_collectBoard = UIToolkits.FindChild(mUIObject.transform, "CollectBoard").gameObject;
        m_clearChocoBoard = UIToolkits.FindChild(mUIObject.transform, "ClearChocoBoard").gameObject;


        // Collect slot i uses the children GameObject{i}, Collect{i}, CollectLabel{i} and
        // CollectLabelTotal{i}; slot 0, for instance, reads "GameObject0" and "Collect0".
        for (int i = 0; i < 3; i++) {
            m_collectRoot[i] = GetChildComponent<UnityEngine.Transform>("GameObject" + i);
            m_collectSprite[i] = GetChildComponent<UISprite>("Collect" + i);
            m_collectLabel[i] = GetChildComponent<UILabel>("CollectLabel" + i);
            m_collectLabelTotal[i] = GetChildComponent<UILabel>("CollectLabelTotal" + i);
        }
    }

    /// <summary>
    /// Prepares the header for the stage about to be played. SetStageTargetUI must run before
    /// RefreshTarget, because it activates the boards and writes the totals that RefreshTarget's
    /// current counts sit beside.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        // When the unlock data is used as an item, the label gets a suffix one above
        // m_unlockItemNum: stage 3 with m_unlockItemNum 1 shows "Lv 3-2", otherwise just "Lv 3".
        if(GlobalVars.m_unlockData.m_useage == UnlockUseage.item)
        {
            m_levelNum.text = "Lv " + GlobalVars.CurStageNum + "-" + (GlobalVars.m_unlockData.m_unlockItemNum + 1);
        }
        else
        {
            m_levelNum.text = "Lv " + GlobalVars.CurStageNum;
        }

        m_progressSprite.fillAmount = 0f;
        // A positive time limit switches to the clock layout (time bar, seconds, clock icon) and
        // hides the move counter. Otherwise the move counter is shown and seeded with the full
        // step limit through OnChangeStep, which also plays its animation and the clock sound.
        if (GameLogic.Singleton.stageConfig.TimeLimit > 0) {
            m_timeBar.gameObject.SetActive(true);
            m_stepDrawer.gameObject.SetActive(false);
            m_timeNumber.SetActive(true);

            m_hurryStepParticle.SetActive(false);
            m_clockIcon.SetActive(true);
        } else {
            m_clockIcon.SetActive(false);
            m_timeBar.gameObject.SetActive(false);
            m_stepDrawer.gameObject.SetActive(true);
            m_timeNumber.SetActive(false);

            m_hurryTimeParticle.SetActive(false);
            OnChangeStep(GameLogic.Singleton.stageConfig.StepLimit);
        }

        // The speed slider appears only in developer mode. EventDelegate.Set replaces any earlier
        // handler, so showing the window again does not register OnValueChange twice.
        if (GlobalVars.DeveloperMode) {
            m_speedSlider.gameObject.SetActive(true);
            EventDelegate.Set(m_speedSlider.onChange, new EventDelegate.Callback(OnValueChange));
            m_speedSlider.value = CapsConfig.Instance.GameSpeed;

            m_speedLabel.gameObject.SetActive(true);
        } else {
            m_speedSlider.gameObject.SetActive(false);
            m_speedLabel.gameObject.SetActive(false);
        }

        // Draws the score label, stars and bar from the score GameLogic currently holds.
        OnChangeProgress(GameLogic.Singleton.getCollectScore());

        SetStageTargetUI(mUIObject, m_fruitBoard, m_jellyBoard, m_scoreBoard, m_collectBoard, m_clearChocoBoard,
                       m_collectRoot, m_collectSprite);

        RefreshTarget();

        // The label is set to 0 first so it keeps a value if GameLogic.Singleton is null and
        // RefreshMoonLabel skips its update.
        mMoonLabel.text = "0";
        RefreshMoonLabel();
    }

    /// <summary>
    /// Refreshes the goal counters. For collect goals it first compares each visible slot's label
    /// text with the new count and plays the pop only for slots whose number changed, so it must
    /// run before RefreshTargetText overwrites the text.
    /// </summary>
    public void RefreshTarget()
    {
        if (GlobalVars.CurStageData.Target == GameTarget.Collect)
        {
            for (int i = 0; i < 3; i++)
            {
                if (GlobalVars.CurStageData.CollectCount[i] > 0)
                {
                    // 比较前后结果是否一致
                    bool flag = (m_collectLabel[i].text != GameLogic.Singleton.stageConfig.DisplayCollectCount[i].ToString());
                    if (flag)
                    {
                        PlayCollectSpriteAnim(i);
                    }
                }
            }
        }

        RefreshTargetText(m_fruitBoard, m_jellyBoard, m_clearChocoBoard, m_collectLabel, m_collectLabelTotal);
    }


    /// <summary>
    /// Writes current goal counts into the boards passed in, reading goal types and totals from
    /// CurStageData and live counts from GameLogic.Singleton.stageConfig. A counter is written only
    /// when its goal is present in the stage, which matches the parts SetStageTargetUI activated.
    /// </summary>
    public static void RefreshTargetText(GameObject fruitBoard,
                                   GameObject jellyBoard,
                                   GameObject clearchocoBoard,
                                   UILabel[] m_collectLabel, UILabel[] m_collectLabelTotal)
    {
        if (GlobalVars.CurStageData.Target == GameTarget.BringFruitDown)
        {
            if (GlobalVars.CurStageData.Nut1Count > 0)
            {
                UIToolkits.FindComponent<UILabel>(fruitBoard.transform, "FruitNumCur1").text = GameLogic.Singleton.stageConfig.DisplayNut1.ToString();
            }

            if (GlobalVars.CurStageData.Nut2Count > 0)
            {
                UIToolkits.FindComponent<UILabel>(fruitBoard.transform, "FruitNumCur2").text = GameLogic.Singleton.stageConfig.DisplayNut2.ToString();
            }
        }
        else if (GlobalVars.CurStageData.Target == GameTarget.ClearJelly)
        {
            if (GlobalVars.CurStageData.GetJellyCount() > 0)
            {
                UIToolkits.FindComponent<UILabel>(jellyBoard.transform, "JellyNum").text = GameLogic.Singleton.stageConfig.GetSingleJellyCount().ToString();
            }
            if (GlobalVars.CurStageData.GetDoubleJellyCount() > 0)
            {
                UIToolkits.FindComponent<UILabel>(jellyBoard.transform, "DoubleJellyNum").text = GameLogic.Singleton.stageConfig.GetDoubleJellyCount().ToString();
            }
        }
        else if (GlobalVars.CurStageData.Target == GameTarget.Collect)
        {
            for (int i = 0; i < 3; i++)
            {
                if (GlobalVars.CurStageData.CollectCount[i] > 0)
                {
                    m_collectLabel[i].text = GameLogic.Singleton.stageConfig.DisplayCollectCount[i].ToString();
                    m_collectLabelTotal[i].text = GlobalVars.CurStageData.CollectCount[i].ToString();
                    // The current count turns green once it reaches the required total (12 of 12
                    // or more, for instance) and is white otherwise.
                    if (GameLogic.Singleton.stageConfig.DisplayCollectCount[i] >= GlobalVars.CurStageData.CollectCount[i])
                    {
                        m_collectLabel[i].color = new UnityEngine.Color(0, 1f, 0);
                    }
                    else
                    {
                        m_collectLabel[i].color = new UnityEngine.Color(1f, 1f, 1f);
                    }
                }
            }
        }
        else if (GlobalVars.CurStageData.Target == GameTarget.ClearChoco)
        {
            // Grids found with value 11 count twice toward BlackChocoNum, so 3 grids with 10 and 2
            // with 11 show 3 + 2 * 2 = 7. WhiteChocoNum shows the plain count of grids with value
            // 0.
            int num1 = GameLogic.Singleton.stageConfig.FindGridWith(GridFlag.Chocolate, 10).Count;
            int num2 = GameLogic.Singleton.stageConfig.FindGridWith(GridFlag.Chocolate, 11).Count;

            UIToolkits.FindComponent<UILabel>(clearchocoBoard.transform, "BlackChocoNum").text = (num1 + num2 * 2).ToString();

            int num3 = GameLogic.Singleton.stageConfig.FindGridWith(GridFlag.Chocolate, 0).Count;

            UIToolkits.FindComponent<UILabel>(clearchocoBoard.transform, "WhiteChocoNum").text = (num3).ToString();
        }
    }


    /// <summary>
    /// Rewinds the slot's TweenScale before enabling and playing it, so a count that changes again
    /// mid-tween restarts the pop from the beginning; inactive slots are skipped.
    /// </summary>
    private void PlayCollectSpriteAnim(int index)
    {
        UISprite sprtiecurr = m_collectSprite[index];
        if (sprtiecurr.gameObject.activeSelf)
        {
            TweenScale tweenScale = sprtiecurr.gameObject.GetComponent<TweenScale>();
            tweenScale.ResetToBeginning();
            tweenScale.enabled = true;
            tweenScale.Play();
        }
    }


    public void hideScore(bool isHide)
    {

    }

    /// <summary>
    /// Places the three stars along the progress bar in proportion to their score thresholds. With
    /// resetState true it also dims every star and clears m_startCount so the stars can light
    /// again.
    /// </summary>
    public void Reset(bool resetState)
    {
        if (resetState)
        {
            m_startCount = 0;
            for (int i = 0; i < 3; i++)
            {
                m_starsSprites[i].spriteName = "Start";
            }
        }

        float width_start_x = this.m_starStart.localPosition.x;
        //重设星星的位置
        float delt_width = this.m_progressSprite.width - width_start_x - 60;
        // Skipped when the top threshold is not positive, which keeps the division by StarScore[2]
        // away from zero.
        if (GlobalVars.CurStageData.StarScore[2] > 0)
        {
            for (int i = 0; i < 3; i++) {
                m_starsSprites[i].LocalPositionX(width_start_x + delt_width * GlobalVars.CurStageData.StarScore[i] / GlobalVars.CurStageData.StarScore[2]);
            }
        }
        
    }

   
    
    /// <summary>
    /// Runs every frame. It re-places the stars without dimming them, so their layout follows the
    /// current bar width, and for timed stages it refreshes the seconds label, the hurry effect and
    /// the time bar.
    /// </summary>
    public override void OnUpdate()
    {		
        base.OnUpdate();

        Reset(false);

        if (GlobalVars.CurStageData.TimeLimit > 0)
        {
            // Remaining time is rounded up, so 14.2 seconds shows 15 and the label reaches 0 only
            // when the time is fully used.
            int i = Mathf.CeilToInt(GameLogic.Singleton.GetTimeRemain());
            m_secNumber.text = ((int)i).ToString();
            // The clock sound plays once per change of the shown whole second rather than every
            // frame. oldSecondNumber starts at 0, so the first frame with time left also plays it.
            if(oldSecondNumber != i)
            {
                oldSecondNumber = i;
                SoundManager.getInstance().playClockEffect();
            }

            // The hurry effect shows while more than 0.01 and at most 15 seconds remain and the
            // stage step is Start; SetActive is called only when the state must change.
            if (GameLogic.Singleton.GetTimeRemain() > 0.01
              && GameLogic.Singleton.GetTimeRemain() <= 15 && GameLogic.Singleton.GetStageStepState() == StageStep.Start) {
                if (!m_hurryTimeParticle.activeSelf) {
                    m_hurryTimeParticle.SetActive(true);
                }
            } else {
                if (m_hurryTimeParticle.activeSelf) {
                    m_hurryTimeParticle.SetActive(false);
                }
            }
            // Fill is the remaining fraction of the stage limit, so 30 of 60 seconds fills half
            // the bar.
            m_timeBar.fillAmount = GameLogic.Singleton.GetTimeRemain() / GlobalVars.CurStageData.TimeLimit;
        }
    }
    /// <summary>
    /// Last whole-second value shown; each frame compares against it to decide when to play the
    /// clock sound.
    /// </summary>
    private int oldSecondNumber;
    /// <summary>
    /// Slider callback. NGUI sets UIProgressBar.current to the slider raising onChange; its value
    /// is stored as GameSpeed and echoed to the speed label.
    /// </summary>
    public void OnValueChange()
    {
        CapsConfig.Instance.GameSpeed = UIProgressBar.current.value;
        m_speedLabel.text = CapsConfig.Instance.GameSpeed.ToString();
    }
    
    /// <summary>
    /// Shows the moves left with its change animation and plays the clock sound on every call. The
    /// hurry effect is on only for 1 to 5 moves while the stage step is Start, so it switches off
    /// at 0 moves or once the stage leaves Start.
    /// </summary>
    public void OnChangeStep(int curStep)
    {
        m_stepDrawer.text = curStep.ToString();
        m_stepChangeAnim.Play();
        if (curStep <= 5 && curStep > 0 && GameLogic.Singleton.GetStageStepState() == StageStep.Start) {
            if (!m_hurryStepParticle.activeSelf) {
                m_hurryStepParticle.SetActive(true);
            }
        } else {
            if (m_hurryStepParticle.activeSelf) {
                m_hurryStepParticle.SetActive(false);
            }
        }
        
        SoundManager.getInstance().playClockEffect();
    }

    /// <summary>
    /// Lights every star whose threshold the score has reached, then updates the score label and
    /// the bar. Stars only ever turn on here, and m_startCount stops a lit star from replaying its
    /// particle effect and sound.
    /// </summary>
    public void OnChangeProgress(int progress)
    {
        float width_start_x = this.m_starStart.localPosition.x;
        
        for (int i = 0; i < 3; i++)
        {
            // Several stars can light in one call: a jump from 500 to 2500 with thresholds 1000
            // and 2000 lights stars 1 and 2 and leaves m_startCount at 2.
            if(progress >= GlobalVars.CurStageData.StarScore[i] && m_startCount < i + 1)
            {
                m_starsSprites[i].spriteName = "LightStar";
                ParticleSystem ps = m_starsSprites[i].gameObject.GetComponentInChildren<ParticleSystem>();
                if(ps != null)
                {
                    ps.Play();
                    // The sound for star i plays only when that star has a child particle system
                    // and sound effects are on.
                    if(GlobalVars.UseSFX)
                    {
                        if(i == 0)
                        {
                            AudioController.Play("ScoreGetStar1");
                        }
                        if(i == 1)
                        {
                            AudioController.Play("ScoreGetStar2");
                        }
                        if(i == 2)
                        {
                            AudioController.Play("ScoreGetStar3");
                        }
                    }
                }
                m_startCount = i + 1;
            }
        }

        // A zero score sets the text without the change animation; any other value plays it.
        if(progress == 0)
        {
            m_scoreDrawer.text = progress.ToString();
        }
        else
        {
            m_scoreChangeAnim.Play();

            m_scoreDrawer.text = progress.ToString();
        }
        float progressPercent = 0;
        // The bar fraction is GameLogic's current score divided by the top star threshold. It
        // stays 0 when that threshold is not positive.
        if (GlobalVars.CurStageData.StarScore[2] > 0) {
            progressPercent = (float)GameLogic.Singleton.getCollectScore() / GlobalVars.CurStageData.StarScore[2];
        }
        // A zero fraction leaves the fill as it was. Otherwise the fraction is mapped into the
        // span from the starS x to 30 units before the right edge, then clamped to 1. For example,
        // starS at x 20, width 400 and half the top threshold give (0.5 * 350 + 20) / 400 =
        // 0.4875.
        if (progressPercent != 0)
        {
            float start_width = width_start_x;//进度条留边
            float end_width = this.m_progressSprite.width - width_start_x - 30;
            progressPercent = (progressPercent * end_width + start_width) / this.m_progressSprite.width;
            progressPercent = Mathf.Min(1, progressPercent);
            m_progressSprite.gameObject.SetActive(true);
            m_progressSprite.fillAmount = progressPercent;
        }
    }

    /// <summary>
    /// Returns the GameObject of the named child, looked up through GetChildComponent on each call.
    /// </summary>
    public GameObject GetIcons(string name) {
        GameObject icon = GetChildComponent<Transform>(name).gameObject;
        return icon;
    }

    //设置目标显示
    public static List<string> SetStageTargetUI(GameObject uiroot, GameObject fruitBoard,
                                    GameObject jellyBoard,
                                    GameObject scoreBoard,
                                    GameObject collectBoard,
                                    GameObject clearChocoBoard,
                                    Transform[] collectRoot,
                                    UISprite[] collectSprite,
                                    bool is_in_gamehead = true)
    {
        // Activates the board for the stage's target type, fills in totals, lays out the icons and
        // returns the names of the shown target item nodes in display order. With is_in_gamehead
        // true it uses the header's wider spacing and registers item transforms in
        // GameLogic.Singleton.collectNode; otherwise it uses narrower spacing and registers
        // nothing. Targets it does not handle leave every board untouched and return an empty
        // list.
        List<string> uiItemList = new List<string>();
        if (GlobalVars.CurStageData.Target == GameTarget.BringFruitDown)
        {
            fruitBoard.SetActive(true);
            jellyBoard.SetActive(false);
            scoreBoard.SetActive(false);
            collectBoard.SetActive(false);
            clearChocoBoard.SetActive(false);

            Transform fruit1board = UIToolkits.FindChild(fruitBoard.transform, "Fruit1Board");
            Transform fruit2board = UIToolkits.FindChild(fruitBoard.transform, "Fruit2Board");

            // A fruit slot appears only when the stage needs that fruit. Its required total is
            // written once here; current counts come later from RefreshTargetText.
            if (GlobalVars.CurStageData.Nut1Count > 0)
            {
                uiItemList.Add("Fruit1");
                fruit1board.gameObject.SetActive(true);
                UIToolkits.FindComponent<UILabel>(fruitBoard.transform, "FruitNumTotal1").text = GlobalVars.CurStageData.Nut1Count.ToString();
            }
            else
            {
                fruit1board.gameObject.SetActive(false);
            }

            if (GlobalVars.CurStageData.Nut2Count > 0)
            {
                uiItemList.Add("Fruit2");
                fruit2board.gameObject.SetActive(true);
                UIToolkits.FindComponent<UILabel>(fruitBoard.transform, "FruitNumTotal2").text = GlobalVars.CurStageData.Nut2Count.ToString();
            }
            else
            {
                fruit2board.gameObject.SetActive(false);
            }

            // Two fruit slots sit at plus and minus 95.5 in the header or 40 elsewhere; a single
            // slot is centred.
            if (GlobalVars.CurStageData.Nut1Count > 0 && GlobalVars.CurStageData.Nut2Count > 0)
            {
                fruit1board.LocalPositionX(is_in_gamehead ? -95.5f : -40);
                fruit2board.LocalPositionX(is_in_gamehead ? 95.5f : 40);
            }
            else if (GlobalVars.CurStageData.Nut1Count > 0)
            {
                fruit1board.LocalPositionX(0);
            }
            else if (GlobalVars.CurStageData.Nut2Count > 0)
            {
                fruit2board.LocalPositionX(0);
            }

            // Slots 0 and 1 of collectNode receive the header's Fruit1 and Fruit2 transforms for
            // the fruits the stage needs; other slots are not written here.
            if (is_in_gamehead)
            {
                if (GlobalVars.CurStageData.Nut1Count > 0)
                {
                    GameLogic.Singleton.collectNode[0] = UIToolkits.FindChild(uiroot.transform, "Fruit1");
                }
                if (GlobalVars.CurStageData.Nut2Count > 0)
                {

                    GameLogic.Singleton.collectNode[1] = UIToolkits.FindChild(uiroot.transform, "Fruit2");
                }
            }

        }
        else if (GlobalVars.CurStageData.Target == GameTarget.ClearChoco)
        {
            fruitBoard.SetActive(false);
            jellyBoard.SetActive(false);
            scoreBoard.SetActive(false);
            collectBoard.SetActive(false);
            clearChocoBoard.SetActive(true);


            // The black total counts grids with value 11 twice. The white total written below is
            // twice the number of grids with value 0.
            int blackNum1 = GlobalVars.CurStageData.FindGridWith(GridFlag.Chocolate, 10).Count;
            int blackNum2 = (GlobalVars.CurStageData.FindGridWith(GridFlag.Chocolate, 11).Count);
            int whiteNum1 = GlobalVars.CurStageData.FindGridWith(GridFlag.Chocolate, 0).Count;

            GameObject blackIcon = UIToolkits.FindChild(clearChocoBoard.transform, "BlackChoco").gameObject;
            GameObject whiteIcon = UIToolkits.FindChild(clearChocoBoard.transform, "WhiteChoco").gameObject;
           
            blackIcon.SetActive(false);
            whiteIcon.SetActive(false);
            // Both icons start hidden, and each icon that is shown is centred; when iconCount
            // reaches 2 they are split to x -70 for white and 70 for black.
            int iconCount = 0;
            if ((blackNum1 + blackNum2) > 0)
            {
                UILabel label = UIToolkits.FindChild(clearChocoBoard.transform, "BlackChocoNum").GetComponent<UILabel>();
                label.text = (blackNum1 + blackNum2 * 2).ToString();
                uiItemList.Add("BlackChocoIcon");
                blackIcon.SetActive(true);
                blackIcon.transform.LocalPositionX(0);
                iconCount++;
            }

            if (whiteNum1 > 0)
            {
                UILabel label = UIToolkits.FindChild(clearChocoBoard.transform, "WhiteChocoNum").GetComponent<UILabel>();
                label.text = whiteNum1.ToString();
                uiItemList.Add("WhiteChocoIcon");
                whiteIcon.SetActive(true);
                whiteIcon.transform.LocalPositionX(0);
                iconCount++;
            }

            if (iconCount == 2)
            {
                whiteIcon.transform.LocalPositionX(-70f);
                blackIcon.transform.LocalPositionX(70f);
            }

        }
        else if (GlobalVars.CurStageData.Target == GameTarget.ClearJelly)
        {
            fruitBoard.SetActive(false);
            jellyBoard.SetActive(true);
            scoreBoard.SetActive(false);
            collectBoard.SetActive(false);
            clearChocoBoard.SetActive(false);

            //有单果冻
            uiItemList.Add("JellyIcon");
            // JellyIcon is always listed just above this check; the double jelly board and its
            // DoubleIcon entry appear only when the stage has double jelly.
            if (GlobalVars.CurStageData.GetDoubleJellyCount() > 0)
            {
            
                UIToolkits.FindChild(jellyBoard.transform, "DoubleJellyBoard").gameObject.SetActive(true);
                uiItemList.Add("DoubleIcon");
            }
            else
            {

                UIToolkits.FindChild(jellyBoard.transform, "DoubleJellyBoard").gameObject.SetActive(false);
            }

            // Two jelly boards sit at plus and minus 80 in the header or 40 elsewhere; a single
            // board is centred.
            if (GlobalVars.CurStageData.GetDoubleJellyCount() > 0)
            {
                UIToolkits.FindChild(jellyBoard.transform, "JellyBoard").LocalPositionX(is_in_gamehead ? -80 : -40);
                UIToolkits.FindChild(jellyBoard.transform, "DoubleJellyBoard").LocalPositionX(is_in_gamehead ? 80 : 40);
            }
            else
            {
                UIToolkits.FindChild(jellyBoard.transform, "JellyBoard").LocalPositionX(0);
            }
        }
        else if (GlobalVars.CurStageData.Target == GameTarget.Collect)
        {
            fruitBoard.SetActive(false);
            jellyBoard.SetActive(false);
            scoreBoard.SetActive(false);
            collectBoard.SetActive(true);
            clearChocoBoard.SetActive(false);
            int needcount = 0;
            // A slot is shown and listed as "Collect" + i only when its required count is
            // positive; needcount tallies the shown slots for the layout below.
            for (int i = 0; i < 3; i++)
            {
                if(GlobalVars.CurStageData.CollectCount[i] > 0)
                {
                    collectRoot[i].gameObject.SetActive(true);
                    uiItemList.Add("Collect" + i);
                    needcount++;
                    // The sprite name is built from the special type and the collect colour's
                    // integer value. Colour 2 gives "Item2" for a normal piece, "Bomb2" for a bomb
                    // and "Line2_3" for GridHeight, EatAColor uses "Rainbow" with no colour, and
                    // unlisted types keep the previous sprite.
                    switch (GlobalVars.CurStageData.CollectSpecial[i])
                    {
                        case TSpecialBlock.ESpecial_Normal:
                            collectSprite[i].spriteName = "Item" + ((int)GlobalVars.CurStageData.CollectColors[i]);
                            break;
                        case TSpecialBlock.ESpecial_NormalPlus6:
                            collectSprite[i].spriteName = "TimeAdded" + ((int)GlobalVars.CurStageData.CollectColors[i]);
                            break;
                        case TSpecialBlock.ESpecial_StripeDir2:
                            collectSprite[i].spriteName = "Line" + ((int)GlobalVars.CurStageData.CollectColors[i]) + "_3";
                            break;
                        case TSpecialBlock.ESpecial_StripeDir0:
                            collectSprite[i].spriteName = "Line" + ((int)GlobalVars.CurStageData.CollectColors[i]) + "_1";
                            break;
                        case TSpecialBlock.ESpecial_StripeDir1:
                            collectSprite[i].spriteName = "Line" + ((int)GlobalVars.CurStageData.CollectColors[i]) + "_2";
                            break;
                        case TSpecialBlock.ESpecial_Bomb:
                            collectSprite[i].spriteName = "Bomb" + ((int)GlobalVars.CurStageData.CollectColors[i]);
                            break;
                        case TSpecialBlock.ESpecial_EatAColor:
                            collectSprite[i].spriteName = "Rainbow";
                            break;
                    }
                    
                    
                }
                else
                {
                    collectRoot[i].gameObject.SetActive(false);
                }
            }

            // Three slots sit at -gap, 0 and gap. Two slots place the shown roots, in index order,
            // at minus and plus gap / 2 with integer division (75 in the header, 40 elsewhere). A
            // single slot is centred at the first index with a positive count.
            if(needcount == 3)
            {
                int gap = is_in_gamehead ? 120 : 80;
                collectRoot[0].transform.LocalPositionX(-gap);
                collectRoot[1].transform.LocalPositionX(0);
                collectRoot[2].transform.LocalPositionX(gap);
            }
            else if(needcount == 2)
            {
                int gap = is_in_gamehead ? 150 : 80;
                collectRoot[GlobalVars.CurStageData.CollectCount[0] > 0 ? 0 : 1].transform.LocalPositionX(-gap / 2);
                collectRoot[GlobalVars.CurStageData.CollectCount[2] > 0 ? 2 : 1].transform.LocalPositionX(gap / 2);
            }
            else if(needcount == 1)
            {
                for(int i = 0; i< 3; i++)
                {
                    if (GlobalVars.CurStageData.CollectCount[i] > 0)
                    {
                        collectRoot[i].transform.LocalPositionX(0);
                        break;
                    }
                }
            }

            // All three collectNode slots receive the sprite transforms, hidden slots included.
            if(is_in_gamehead)
            {
                for (int i = 0; i < 3; i++)
                {
                    GameLogic.Singleton.collectNode[i] = collectSprite[i].transform;
                }
            }
        }
		
		// GetScore is tested outside the else-if chain; it shows only the score board, with the
		// first star threshold written as the score to reach.
		if(GlobalVars.CurStageData.Target == GameTarget.GetScore)
		{
			uiItemList.Add ("ScoreNum");
			fruitBoard.SetActive(false);
			jellyBoard.SetActive(false);
			scoreBoard.SetActive(true);
			collectBoard.SetActive(false);
			clearChocoBoard.SetActive(false);
			UIToolkits.FindComponent<UILabel> (scoreBoard.transform, "ScoreNum").text = GlobalVars.CurStageData.StarScore [0].ToString();
		}
        return uiItemList;
    }

    /// <summary>
    /// Skips the update when GameLogic.Singleton is null, leaving the label as it was.
    /// </summary>
    public void RefreshMoonLabel() {
        if(GameLogic.Singleton != null) {
            mMoonLabel.text = GameLogic.Singleton.GetMoonScrapValue().ToString();
        }
    }
}
