/*
 * Drives the stage-selection map. It clamps saved progress in GlobalVars and builds either a 2D UI
 * map or a 3D map behind MapImplement. It then keeps stage buttons, stars, the player's head
 * marker and friend icons in step with that progress. After the map is shown, a MapState machine
 * in Update runs the flow: cameraMoveFinish leaves cameraMove, headMove slides the head to a newly
 * opened stage, and openBtn settles into free, the only state where stage clicks are accepted.
 * When a key stage is won, ShowMap records a stage range that startExpanseMap later reveals with a
 * coroutine driving a z-position tween. Init must run first, because it fills the stage arrays and
 * the head transform that the other methods index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapController : MonoBehaviour {

    /// <summary>
    /// Seconds the head marker takes to slide to a new stage. Update also divides by it to turn the
    /// remaining countdown into a tween fraction.
    /// </summary>
    public float HeadMoveTime = 1f;
    public float m_openPanelTime = 1f;
    
    /// <summary>
    /// Duration of the forward expansion tween in expanseStage. The two fields below set the return
    /// tween duration and the pause before each phase.
    /// </summary>
    public float m_expanseTime = 3;
    public float m_expanseBackTime = 1;
    public float m_expanseStopTime = 0.3f;
    
    /// <summary>
    /// Vertical offset of the head marker above a stage button. Init overwrites it with 90 for the
    /// 2D map and 3 for the 3D map.
    /// </summary>
    private static float HeadYOffset = 90;
    /// <summary>
    /// The three ranged values below are handed to SceneSetting.Instance.playAnim in ShowMap. This
    /// one is used when a key-stage expansion starts, m_newLevelAnimTime when a new level opens,
    /// and m_playAnimTime after m_isPressPlay.
    /// </summary>
    [Range(0,1)]
    public float m_expanseAnimTime;
    /// <summary>
    /// Init replaces any inspector value with the scene object "LevelHelpEffect". The object is
    /// reparented under the current stage button whenever it is shown.
    /// </summary>
    public GameObject m_helpParticle;
    [Range(0,1)]
    public float m_newLevelAnimTime;
    [Range(0,1)]
    public float m_playAnimTime;

    /// <summary>
    /// Delay after the expansion ends before UIMapHeart and UIMainMenu are shown again.
    /// </summary>
    public float m_reopenMapUITime = 0.5f;

    /// <summary>
    /// Never played. Update samples it manually each frame to interpolate the head position.
    /// </summary>
    public TweenPosition m_moveTween;

    public Vector3 m_stageScale = Vector3.one;
    public Vector3 m_stagePos = Vector3.zero;
    public Vector3 m_storyStagePos = Vector3.zero;
    public bool m_isNextLevel = true;
    public bool IsTutorialShowing;
    /// <summary>
    /// When set, ShowMap plays the m_playAnimTime scene animation once and clears the flag.
    /// </summary>
    public static bool m_isPressPlay;
    private UIStageInfo m_stageUI;

    /// <summary>
    /// Reallocated by Init to TotalStageCount entries. Index i holds the button of stage i + 1.
    /// </summary>
    public Transform [] m_stageBtns;
    /// <summary>
    /// First child of each stage button. expanseStage activates these to reveal stages one by one.
    /// </summary>
    private Transform[] m_stageScales;

    private MapImplement m_map;
    private GameObject m_gameCamera;
    private CameraAttach m_attach;

    private Transform m_headTrans;
    
    public UIFriendIcon3D m_SelfHead;//显示自己
    /// <summary>
    /// Keyed by 1-based stage number. Rebuilt from scratch by RefreshHeadIcons.
    /// </summary>
    private Dictionary<int, UIFriendIconList3DModule> mFriendIconDic = new Dictionary<int, UIFriendIconList3DModule>();//同一关好友列表

    /// <summary>
    /// Only the z components of from and to are set. Its finish callback clears m_isWaitTween so
    /// the coroutine can continue.
    /// </summary>
    public TweenPosition m_expanseTween;
    public static MapController Instance;

    private MapState m_state;
    private GameObject m_lightPartical;
    /// <summary>
    /// Pending head move target as a 1-based stage, or -1 for none. Update acts only on values
    /// above 1, because it also reads the button of the previous stage.
    /// </summary>
    public static int m_newStageNumber = -1;
	/// <summary>
	/// Countdown from HeadMoveTime to 0 while the head slides.
	/// </summary>
	private float m_newStageMoveTime;

    /// <summary>
    /// True when the head must animate to a new stage. cameraMoveFinish uses it to choose headMove
    /// over openBtn.
    /// </summary>
    public static bool m_headNeedMove = false;

    /// <summary>
    /// Buttons with a 0-based index below this value count as available in RefreshButton. During a
    /// key-stage animation it is the expansion start; otherwise it is the end.
    /// </summary>
    private int m_limitStage;
    /// <summary>
    /// 1-based stage range filled by checkKeyStage and consumed by startExpanseMap and
    /// closeAnimWindow.
    /// </summary>
    private int m_expanseStart;
    private int m_expanseEnd;

    public bool BlockUI
    {
        get;
        set;
    }

    /// <summary>
    /// Casts the map to Map3D, the type Init creates when GlobalVars.Use3DMap is set.
    /// </summary>
    public Map3D Map
    {
        get {
            return (Map3D)m_map;
        }
    }

	/// <summary>
	/// The expansion tween stays disabled until expanseStage calls Play. Its finish callback is
	/// registered here once.
	/// </summary>
	void Awake()
	{
		Instance = this;
		m_expanseTween.enabled = false;
		m_expanseTween.SetOnFinished(onFinishExpanseTween);
	}

    void OnDestroy()
    {
        Instance = null;
    }

	void Start()
	{
        Init();
	}
    
    public MapState CurState { get {
            return m_state;
        } set {
            m_state = value;
        }
    }

    /// <summary>
    /// Ends the cameraMove phase. If the map animation window is showing it goes to animation,
    /// otherwise to headMove when a head move is pending, else to openBtn. Update continues from
    /// whichever state is chosen.
    /// </summary>
    public void cameraMoveFinish()
    {
        if(UIMapAnim.Instance.IsShow){
            CurState = MapState.animation;
        }
        else{
            CurState = m_headNeedMove?MapState.headMove:MapState.openBtn;
        }
    }
	/// <summary>
	/// Clamps saved progress into valid ranges. With TotalStageCount 100: AvailabeStageCount 0
	/// becomes 1 and 150 becomes 101; HeadStagePos 0 becomes 1 and 120 becomes 100. It then totals
	/// all stage stars and makes the last stage the available count.
	/// </summary>
	public void LoadData()
	{
		if(GlobalVars.AvailabeStageCount == 0){
			GlobalVars.AvailabeStageCount = 1;
		}
		
		if(GlobalVars.AvailabeStageCount > GlobalVars.TotalStageCount + 1){
			GlobalVars.AvailabeStageCount = GlobalVars.TotalStageCount + 1;
		}
		
		if(GlobalVars.HeadStagePos > GlobalVars.TotalStageCount){
			GlobalVars.HeadStagePos = GlobalVars.TotalStageCount;
		}
		
		if(GlobalVars.HeadStagePos == 0){
			GlobalVars.HeadStagePos = 1;
		}
		
		GlobalVars.StarInTotal = 0;
		
		foreach(int i in GlobalVars.StageStarArray) {
			GlobalVars.StarInTotal += i;
		}
		
		GlobalVars.LastStage = GlobalVars.AvailabeStageCount;
		GlobalVars.PurchasedItemArray = PlayerPrefsExtend.GetIntArray("PurchasedItemArray", 0, 2);
	}
    
    /// <summary>
    /// Applies the same clamps as LoadData without reloading purchases. It then re-seats the self
    /// icon on the head's "Point" child and refreshes friend icons. Buttons are refreshed only
    /// outside the animation state; the camera and head are repositioned when free or when no head
    /// move is pending.
    /// </summary>
    public void refresh()
    {
        if (GlobalVars.AvailabeStageCount == 0)
        {
            GlobalVars.AvailabeStageCount = 1;
        }

        if (GlobalVars.AvailabeStageCount > GlobalVars.TotalStageCount + 1)
        {
            GlobalVars.AvailabeStageCount = GlobalVars.TotalStageCount + 1;
        }

        if (GlobalVars.HeadStagePos > GlobalVars.TotalStageCount)
        {
            GlobalVars.HeadStagePos = GlobalVars.TotalStageCount;
        }

        if (GlobalVars.HeadStagePos == 0)
        {
            GlobalVars.HeadStagePos = 1;
        }

        GlobalVars.LastStage = GlobalVars.AvailabeStageCount;
        GlobalVars.StarInTotal = 0;

        foreach (int i in GlobalVars.StageStarArray)
        {
            GlobalVars.StarInTotal += i;
        }
        
        m_map.FindHead(out m_headTrans);
		m_SelfHead.transform.parent = m_headTrans.transform.Find("Point");
		m_SelfHead.transform.localPosition = Vector3.zero;
		m_SelfHead.transform.localRotation = Quaternion.Euler(Vector3.zero);
    
    RefreshHeadIcons();
        if(CurState != MapState.animation){
            RefreshButtons();
        }
        if(CurState == MapState.free || !m_headNeedMove){
            refreshAfterMove();
        }
        
    }

    /// <summary>
    /// Hides the tutorial window unless AvailabeStageCount is 2, the case where Update opens the
    /// stage-2 map tutorial. With AvailabeStageCount 101 and TotalStageCount 100, availableStage is
    /// 100, so the camera, help effect and head all use button index 99.
    /// </summary>
    private void refreshAfterMove(){
        UIFTUE ftue = UIWindowManager.Singleton.GetUIWindow<UIFTUE> ();
        if(ftue!=null) {
            if(ftue.Visible && GlobalVars.AvailabeStageCount!=2) {
            ftue.HideWindow();
                GlobalVars.InMapFTUE=false;
        }
        }
        int availableStage = Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount);
        MoveTo(m_stageBtns[availableStage - 1].localPosition);
        showNewButton(availableStage);
        m_helpParticle.transform.parent = m_stageBtns[availableStage - 1];
        m_headTrans.localPosition = new Vector3(m_stageBtns[availableStage - 1].localPosition.x, m_stageBtns[availableStage - 1].localPosition.y + HeadYOffset, m_stageBtns[availableStage - 1].localPosition.z);
    }


    /// <summary>
    /// Order matters. LoadData clamps counts before the arrays are sized, buttons and head must be
    /// found before the self icon is parented, and ShowMap indexes all of them.
    /// </summary>
    public void Init()
    {
        m_gameCamera = GameObject.Find("Camera");

        LoadData();

        if (!CapsAppLaugher.Instance.m_usArkProductId) {}

        m_stageUI = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
        m_stageBtns = new Transform[GlobalVars.TotalStageCount];
        m_stageScales = new Transform[GlobalVars.TotalStageCount];
        m_attach = GameObject.Find("camera3DAnchor").GetComponent<CameraAttach>();
        GameObject mapNode = GameObject.Find("StageObjs");
        
        // Both branches yield a MapImplement; only the head offset differs between them.
        if(!GlobalVars.Use3DMap){
            m_map = UIWindowManager.Singleton.CreateWindow<UIMap>(true, false);
            HeadYOffset = 90;
        }
        else{
            m_map = new Map3D();
            HeadYOffset = 3;
        }
        m_map.SetStageClickFunc(OnStageClicked);
        m_map.SetFriendListClickFunc(OnFriendIconClicked);
        for (int i = 0; i < GlobalVars.TotalStageCount; i++)
        {
            m_map.FindBtn(i, out m_stageBtns[i]);
            // Each stage button needs at least one child, which is the object expanseStage
            // reveals.
            m_stageScales[i] = m_stageBtns[i].GetChild(0);
        }

        m_map.FindHead(out m_headTrans);

		//SELF PHOTO
		GameObject uiFriendIcon3DMeTemp = Resources.Load("UIFriendIconMe3D") as GameObject;
		// Builds the player's own icon from a Resources prefab and attaches it to the head's
		// "Point" child at a fixed 0.4 scale.
		GameObject tempObj = GameObject.Instantiate(uiFriendIcon3DMeTemp) as GameObject;
        m_SelfHead = tempObj.AddComponent<UIFriendIcon3D>();
	    m_SelfHead.onFinishLoadIcon(Resources.Load("MapPoint_UserIcon") as Texture2D);
		m_SelfHead.transform.parent = m_headTrans.transform.Find("Point");
		m_SelfHead.transform.localRotation = Quaternion.Euler(Vector3.zero);
		m_SelfHead.transform.localPosition = Vector3.zero;
        m_SelfHead.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        m_SelfHead.m_isResetScale = true;
		
        // The help effect starts hidden; SetStageHelp(true) shows it later.
        m_helpParticle = GameObject.Find("LevelHelpEffect");
        m_helpParticle.SetActive(false);
        m_lightPartical = UIToolkits.FindChild(m_helpParticle.transform, "LevelHelpEffect02").gameObject;
        m_lightPartical.SetActive(true);

        ShowMap();
        RefreshButtons();

        // Starts the watch-time achievement counter that Update advances.
        m_watchTime = 0;
        m_watchAchive = DataManager.Instance.getAchivementState(AchievementType.watch);
        // Stays in cameraMove until cameraMoveFinish is called.
        CurState = MapState.cameraMove;
        m_isInitialized = true;
    }

    public bool m_isInitialized;
    
    /// <summary>
    /// Fills a 1-based range for the expansion animation. Example: won key index 2 with m_level
    /// values 5, 12, 20, 30 gives from 20, to 30 and returns true. If the key is the last entry, to
    /// becomes TotalStageCount. Without a win or key, from is left unchanged, to becomes the limit
    /// level, and the result is false. Equal bounds also return false.
    /// </summary>
    private bool checkKeyStage(ref int from, ref int to, out MapData data)
    {
        if(CheatManager.Instance.m_cheatMapAnim){
            GlobalVars.m_isWinNewLevel = true;
        }
        int index = DataManager.Instance.m_mapDatas.getKeyStageIndex();
        data = null;
        if (GlobalVars.m_isWinNewLevel && index >= 0)
        {
            data = DataManager.Instance.m_mapDatas.m_datas[index];
            from = DataManager.Instance.m_mapDatas.m_datas[index].m_level;
            if (index >= DataManager.Instance.m_mapDatas.m_datas.Length - 1)
            {
                to = GlobalVars.TotalStageCount;
            }
            else
            {
                to = DataManager.Instance.m_mapDatas.m_datas[index +1].m_level;
            }
            return from != to;
        }
        else
        {
            to = DataManager.Instance.m_mapDatas.getLimitLevel();
        }
        return false;
    }

    /// <summary>
    /// Prepares the map each time it opens. In 3D mode it disables the game camera, and it resets
    /// head-move and UI-block flags. It chooses between a plain view, a head slide to a new stage,
    /// and a key-stage expansion.
    /// </summary>
    public void ShowMap()
    {
        if (GameLogic.Singleton != null)
        {
            GameLogic.Singleton.m_isLockQuit = false;
        }
        if (GlobalVars.Use3DMap)
        {
            m_gameCamera.GetComponent<UICamera>().enabled = false;
            m_gameCamera.GetComponent<Camera>().enabled = false;
            
        }
        m_headNeedMove = false;
        BlockUI = false;
        UIMapHeart mapHeart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        mapHeart.m_stUI.startTouturial();
        if (m_isPressPlay)
        {
            SceneSetting.Instance.playAnim(m_playAnimTime);
            m_isPressPlay = false;
        }
        mapHeart.refreshSkillNumber();
        // The head is behind the newest stage, which is not the last one. Example: HeadStagePos 4,
        // AvailabeStageCount 5: the head starts at button index 3 (stage 4) and OpenNewButton(5)
        // queues the slide that Update performs. Index AvailabeStageCount - 2 is valid here
        // because HeadStagePos is at least 1.
        if (GlobalVars.HeadStagePos < GlobalVars.AvailabeStageCount
           && GlobalVars.AvailabeStageCount < GlobalVars.TotalStageCount)
        {
            SceneSetting.Instance.playAnim(m_newLevelAnimTime);
            m_headNeedMove = true;
            BlockUI = true;
            OpenNewButton(GlobalVars.AvailabeStageCount);
            int stage = GlobalVars.AvailabeStageCount - 2;
            m_headTrans.localPosition = new Vector3(m_stageBtns[stage].localPosition.x, m_stageBtns[stage].localPosition.y + HeadYOffset, m_stageBtns[stage].localPosition.z);
            MoveTo(m_stageBtns[stage].localPosition);
        }
        else
        {
            // No slide needed, so the camera and head go to the newest stage, capped at the last
            // stage.
            MoveTo(m_stageBtns[Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount) - 1].localPosition);
            showNewButton(Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount));
        }
        MapData data = null;
        // A key-stage expansion overrides the positions set above by placing camera and head at
        // the expansion start. Limiting m_limitStage to the start keeps later stages unavailable
        // until closeAnimWindow widens it to the end.
        if (checkKeyStage(ref m_expanseStart, ref m_expanseEnd, out data))
        {
            UIMapAnim.Instance.show(data);
            CurState = MapState.animation;
            m_limitStage = m_expanseStart;

            m_headNeedMove = true;
            OpenNewButton(GlobalVars.AvailabeStageCount);

            SetStageHelp(false);
            MoveTo(m_stageBtns[m_expanseStart - 1].localPosition);
            SceneSetting.Instance.playAnim(m_expanseAnimTime);
            m_headTrans.localPosition = new Vector3(m_stageBtns[m_expanseStart - 1].localPosition.x, m_stageBtns[m_expanseStart - 1].localPosition.y + HeadYOffset, m_stageBtns[m_expanseStart - 1].localPosition.z);
        }
        else
        {
            // Without an expansion, stages up to the limit level are available at once and the
            // main map windows open.
            m_limitStage = m_expanseEnd;
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
        }


        // Resets the head marker's flip scale after it has been repositioned.
        FlipMap headflip = m_headTrans.gameObject.GetComponent<FlipMap>();
        headflip.Awake();
        headflip.setInitScale(Vector3.one);
        if(GlobalVars.DeveloperMode)
        RefreshButtons();

        m_map.ShowMap();
        m_map.SetBlockInput(false);
		RefreshHeadIcons ();
    }
    
	/// <summary>
	/// Undoes ShowMap's 3D-mode camera changes by re-enabling the game camera with a colour clear,
	/// then hides the map and its heart window.
	/// </summary>
	public void HideMap()
	{
		if (GlobalVars.Use3DMap) {
			
			m_gameCamera.GetComponent<UICamera>().enabled = true;
			m_gameCamera.GetComponent<Camera>().enabled = true;
			m_gameCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
		}
        
        m_map.HideMap();
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().HideWindow();
        OnHide();
    }

    public bool IsMapShown()
    {
        return m_map.IsShown();
    }
    /// <summary>
    /// Releases whichever wait loop in expanseStage is currently running.
    /// </summary>
    public void onFinishExpanseTween()
    {
        m_isWaitTween = false;
    }
    /// <summary>
    /// Requires the range from checkKeyStage. The head is placed at the start stage before the
    /// reveal coroutine runs.
    /// </summary>
    public void startExpanseMap()
    {
        CurState = MapState.animation;
        
        m_headTrans.localPosition = new Vector3(m_stageBtns[m_expanseStart - 1].localPosition.x, m_stageBtns[m_expanseStart - 1].localPosition.y + HeadYOffset, m_stageBtns[m_expanseStart - 1].localPosition.z);
        
        StartCoroutine(expanseStage(m_expanseStart, m_expanseEnd));
    }

    public bool m_isWaitTween = false;
    
    /// <summary>
    /// Runs in two tween phases separated by pauses. Forward: the map z moves from the start stage
    /// to the end stage, and stages are revealed as z passes their buttons. Back: the z returns to
    /// the start. Afterwards the map windows reopen.
    /// </summary>
    private IEnumerator expanseStage(int from, int to)
    {
        

        yield return new WaitForSeconds(m_expanseStopTime);

        Transform t = m_stageBtns[from - 1];
        Transform tt = m_stageBtns[to - 1];
        float zFrom = t.localPosition.z;
        float zTo = tt.localPosition.z;

        int checkIndex = from;
        // The tween endpoints are clamped, but the reveal test below interpolates the raw button z
        // values.
        m_expanseTween.from.z = Map3D.clampZ(zFrom);
        m_expanseTween.to.z = Map3D.clampZ(zTo);

        m_expanseTween.duration = m_expanseTime;
        m_expanseTween.ResetToBeginning();
        m_expanseTween.Play();
        m_isWaitTween = true;
        while (m_isWaitTween)
        {
            // Example with from 20, to 30: checkIndex starts at 20 (stage 21), and each frame
            // where the interpolated z reaches that button's z reveals it. At most one stage is
            // revealed per frame.
            float z = Mathf.Lerp(zFrom, zTo, m_expanseTween.tweenFactor);
            if (z >= m_stageBtns[checkIndex].localPosition.z)
            {
                m_stageScales[checkIndex].gameObject.SetActive(true);
                StageAnim ts = m_stageScales[checkIndex].gameObject.GetComponent<StageAnim>();
                ts.play(checkIndex);
                checkIndex++;
            }
            yield return null;
        }

        UIMapAnim.Instance.playMid();
        // After the forward tween, at most one more stage, the next unrevealed index, is revealed
        // here.
        if (checkIndex < to)
        {
            m_stageScales[checkIndex].gameObject.SetActive(true);
            StageAnim ts = m_stageScales[checkIndex].gameObject.GetComponent<StageAnim>();
            ts.play(checkIndex);
        }

        yield return new WaitForSeconds(m_expanseStopTime);

        // The return tween starts where the forward tween ended.
        m_expanseTween.from = m_expanseTween.to;
        m_expanseTween.to.z = Map3D.clampZ(m_stageBtns[from - 1].localPosition.z);

        m_expanseTween.duration = m_expanseBackTime;
        m_expanseTween.ResetToBeginning();
        m_expanseTween.Play();
		m_isWaitTween = true;
		while(m_isWaitTween)
		{
			yield return null;
		}
		
        UIMapAnim.Instance.finishExpanse();
        m_expanseTween.enabled = false;
        yield return new WaitForSeconds(m_reopenMapUITime);

        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowWindow();
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();

    }
    /// <summary>
    /// Moves to headMove so Update runs the slide queued by ShowMap's OpenNewButton. Widening
    /// m_limitStage to the expansion end makes the revealed stages available.
    /// </summary>
    public void closeAnimWindow()
    {
        CurState = MapState.headMove;
        m_limitStage = m_expanseEnd;
    }

	/// <summary>
	/// Watch time restarts from zero after a pause or resume.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
        m_watchTime = 0;
	}

    private float m_watchTime;
    private AchiveState m_watchAchive;
    /// <summary>
    /// Besides running the state machine, accumulates unscaled watch time for the watch
    /// achievement. When the time passes the stored target, the target becomes the whole seconds
    /// watched: 75.4 s stores 75.
    /// </summary>
    public void Update()
    {
		m_watchTime += Time.unscaledDeltaTime;
		if(m_watchTime > m_watchAchive.m_target) {
			m_watchAchive.m_target = (int)m_watchTime;
			m_watchAchive.refreshState(true);
		}

        if (CurState == MapState.headMove)
        {

            if (m_newStageNumber > 1)
            {
                BlockUI = true;
				UIMask.Block = true;
				// The head slide uses scaled time, unlike the watch counter above.
				m_newStageMoveTime -= Time.deltaTime;
                if (m_newStageMoveTime < 0)
                {

                    // Arrival: stars, opening effect and final head position are applied, and the
                    // head position is saved to storage.
                    CurState = MapState.openBtn;
					UIMask.Block = false;
                    RefreshButtonStar(m_newStageNumber);
                    AddStagePartile(m_newStageNumber);
                    m_headTrans.localPosition = new Vector3(m_stageBtns[m_newStageNumber - 1].localPosition.x, m_stageBtns[m_newStageNumber - 1].localPosition.y + HeadYOffset, m_stageBtns[m_newStageNumber - 1].localPosition.z);
                    GlobalVars.HeadStagePos = GlobalVars.AvailabeStageCount;
					SaveDataInJson.Instance.SetInt("HeadStagePos",GlobalVars.HeadStagePos);
                    RefreshButton(m_newStageNumber - 1);
                    if (m_newStageNumber >= 2)
                    {
                        RefreshButton(m_newStageNumber - 2);
                    }
                    // Stage 2 opens the map tutorial instead of the stage panel. In 3D mode the
                    // game camera is re-enabled with a depth-only clear, so it renders over the
                    // map.
                    if (m_newStageNumber == 2)
                    {
                        // do FTUE in map, 2nd stage
                        BlockUI = false;
                        GlobalVars.InMapFTUE=true;

                        UIFTUE ui = UIWindowManager.Singleton.GetUIWindow<UIFTUE>();
                        if(ui==null) {
                            ui=UIWindowManager.Singleton.CreateWindow<UIFTUE>(false, true);
                        }
                        ui.LoadAndShowFTUE("FTUEMapEnd",0);
                        
                        if (GlobalVars.Use3DMap)
                        {
                            m_gameCamera.GetComponent<UICamera>().enabled = true;
                            m_gameCamera.GetComponent<Camera>().enabled = true;
                            m_gameCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
                        }
                    }
                    else{
                        // The number is copied because m_newStageNumber is reset to -1 before the
                        // delayed call runs.
                        int tempNum = m_newStageNumber;
                        Timer.AddDelayFunc(m_openPanelTime, () =>
                        {
                            BlockUI = false;
                            // The stage panel opens automatically only if neither the stage info
                            // nor the heart window's tutorial is showing.
                            if(!UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().Visible &&
                               !UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_stUI.IsShow){
                                m_map.SetClickedStage(tempNum);
                                OnStageClicked();
                            }
                        });
                    }
                    m_newStageNumber = -1;
                    m_map.SetBlockInput(false);
                }
                else
                {
                    m_map.SetBlockInput(true);
                    // Interpolates between the previous and the new stage, both lifted by
                    // HeadYOffset. With HeadMoveTime 1 and 0.25 s left, the sample is 0.75 of the
                    // way, and the camera follows the head.
                    Vector3 to = new Vector3(m_stageBtns[m_newStageNumber - 1].localPosition.x, m_stageBtns[m_newStageNumber - 1].localPosition.y + HeadYOffset, m_stageBtns[m_newStageNumber - 1].localPosition.z);
                    Vector3 from = m_stageBtns[m_newStageNumber - 2].localPosition;
                    from.y += HeadYOffset;
                    m_moveTween.from = from;
                    m_moveTween.to = to;
                    m_moveTween.Sample(1 - m_newStageMoveTime / HeadMoveTime, false);
                    m_headTrans.localPosition = m_moveTween.value;
                    MoveTo(m_headTrans.localPosition);
                }
            }
            else
            {
                // No valid pending move: the count is kept at least 1 and the flow moves on to
                // openBtn.
                if (GlobalVars.AvailabeStageCount < 1)
                {
                    GlobalVars.AvailabeStageCount = 1;
                }
                CurState = MapState.openBtn;
            }
        }
        else if (CurState == MapState.openBtn)
        {
            CurState = MapState.free;
            showNewButton(Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount));
            SetStageHelp(true);
            FlipMap headflip = m_headTrans.gameObject.GetComponent<FlipMap>();
            headflip.Awake();
            headflip.setInitScale(Vector3.one);
            refreshAfterMove();
        }
        else if (CurState == MapState.free)
        {
            m_headNeedMove = false;
            if (!m_stageUI.Visible)
            {
                SetStageHelp(true);
            }
        }
        
        // While the map tutorial runs, m_map.Update is skipped and the UI mask is released every
        // frame.
        if(GlobalVars.InMapFTUE){
            UIMask.Block = false;
            return;
        }
        m_map.Update();
    }

    /// <summary>
    /// stageNum is 1-based. Star1 to Star3 are switched on up to the saved star count, so 2 stars
    /// shows Star1 and Star2 and hides Star3. Missing star children are ignored.
    /// </summary>
    public void RefreshButtonStar(int stageNum)
    {

        int star = GlobalVars.StageStarArray[stageNum - 1];

        for (int i = 1; i <= 3; i++)
        {
            if (star >= i)
            {
                Transform c = UIToolkits.FindChild(m_stageBtns[stageNum - 1], "Star" + i);
                if (c)
                {
                    c.gameObject.SetActive(true);
                }
            }
            else
            {
                Transform c = UIToolkits.FindChild(m_stageBtns[stageNum - 1], "Star" + i);
                if (c)
                {
                    c.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Hides the help effect and drops any pending head move.
    /// </summary>
    public void OnHide()
    {
        SetStageHelp(false);
        m_newStageNumber = -1;
    }

    /// <summary>
    /// Only queues the move. Update performs it once the state is headMove.
    /// </summary>
    public void OpenNewButton(int stageNum)
    {
        m_newStageNumber = stageNum;
        m_newStageMoveTime = HeadMoveTime;
    }

    /// <summary>
    /// i is 0-based. Outside developer mode isAvailable is true only for stages before the newest:
    /// with AvailabeStageCount 5, indices 0 to 3 pass and index 4 needs forceAvailable. available
    /// is a separate check, i &lt; m_limitStage. Star children are updated only when available is
    /// true.
    /// </summary>
    public void RefreshButton(int i, bool forceAvailable = false)
    {
        bool isAvailable = false;
        if (!GlobalVars.DeveloperMode)
        {
            if (i >= GlobalVars.AvailabeStageCount - 1)
            {
                isAvailable = false;
            }
            else
            {
                isAvailable = true;
            }
        }
        else
        {
            isAvailable = true;
        }
        if (forceAvailable)
        {
            isAvailable = true;
        }
        bool available = i < m_limitStage;
        if (GlobalVars.DeveloperMode)
        {
            isAvailable = true;
            available = true;
        }
        m_map.RefreshButton(m_stageBtns[i], i, isAvailable, available);
        if (available)
        {
            int star = GlobalVars.StageStarArray[i];
            for (int j = 1; j <= 3; j++)
            {
                Transform c = UIToolkits.FindChild(m_stageBtns[i], "Star" + j);
                if (c != null)
                {
                    if (star >= j)
                    {
                        c.gameObject.SetActive(true);
                    }
                    else
                    {
                        c.gameObject.SetActive(false);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// num is 1-based. That button is forced available and the head is placed above it.
    /// </summary>
    public void showNewButton(int num)
    {
        num--;
        RefreshButton(num, true);
        
        m_headTrans.localPosition = new Vector3(m_stageBtns[num].localPosition.x, m_stageBtns[num].localPosition.y + HeadYOffset, m_stageBtns[num].localPosition.z);

    }

    /// <summary>
    /// RefreshButtonStar takes the 1-based number, hence i + 1. In the free state the newest stage
    /// is re-forced afterwards, because the plain refresh leaves it not available.
    /// </summary>
    public void RefreshButtons()
    {

        for (int i = 0; i < GlobalVars.TotalStageCount; i++)
        {
            RefreshButton(i);
            RefreshButtonStar(i + 1);
        }
        if (CurState == MapState.free)
        {
            showNewButton(Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount));
        }
    }

	public void RefreshHeadIcons(){
        //显示自己头像
        if (LoginManager.Instance.IsFullLogin)
        {
            m_SelfHead.SetToLoading();
            LoginManager.Instance.GetMySelfHeadPhoto(m_SelfHead.onFinishLoadIcon);
        }
        else
        {
            m_SelfHead.SetTexture(Resources.Load("MapPoint_UserIcon") as Texture2D);
        }

        //显示好友列表头像
        foreach(UIFriendIconList3DModule u in mFriendIconDic.Values){
            Object.Destroy(u.gameObject);
        }
        mFriendIconDic.Clear();

        List<FriendData> list = LoginManager.Instance.m_kiiFriends;
        Dictionary<int, List<FriendData>> TotalLevelDic = new Dictionary<int, List<FriendData>>();

        // Groups friends by m_totalLevel and skips values of 0 or less. Only groups whose level is
        // between 1 and TotalStageCount get an icon list attached to a button: two friends at
        // level 7 give one list on button index 6, keyed 7.
        foreach (FriendData f in list)
        {
            int TotalLevel = f.m_totalLevel;
            if (TotalLevel > 0)
            {
                if (!TotalLevelDic.ContainsKey(TotalLevel))
                {
                    TotalLevelDic[TotalLevel] = new List<FriendData>();
                }
                TotalLevelDic[TotalLevel].Add(f);
            }
        }

        for (int i = 0; i < GlobalVars.TotalStageCount; i++)
        {
            if (TotalLevelDic.ContainsKey(i + 1))
            {
                UIFriendIconList3DModule clone = UIFriendIconList3DModule.Create(null);
                clone.SetData(TotalLevelDic[i + 1], i + 1);
                
                clone.transform.parent = m_stageBtns[i];
                clone.transform.localPosition = new Vector3(3f, 1.1f, 0);
                clone.transform.localRotation = Quaternion.Euler(Vector3.zero);

                mFriendIconDic.Add(i + 1, clone);
            }
        }
    }

    public void SetStageHighLight(string stage_name, bool enable)
    {
        // Everything after the first five characters of the name must parse as an integer, or
        // int.Parse throws.
        int stageNum = int.Parse(stage_name.Substring(5));

        m_map.SetStageHighLight(enable, stageNum);
    }
    
    /// <summary>
    /// Returns early if the effect is already in the requested state. Stage data comes from
    /// HeadStagePos, but the effect is parented under the newest available button. Story stages get
    /// a fixed offset. The "REF_064" child is shown only when the effect is inside the map camera's
    /// view.
    /// </summary>
    public void SetStageHelp(bool vis)
    {
        if (m_helpParticle.activeSelf == vis)
        {
            return;
        }
        
        if(vis){
            StageData currStageData = new StageData();
            currStageData.LoadStageData(GlobalVars.HeadStagePos);
            m_helpParticle.SetActive(vis);
            m_helpParticle.transform.parent = m_stageBtns[Mathf.Min(GlobalVars.AvailabeStageCount, GlobalVars.TotalStageCount) - 1];
            
			if (currStageData.IsStoryStage != 1) {
				m_helpParticle.transform.localPosition = Vector3.zero;
			} else {
				m_helpParticle.transform.localPosition = new Vector3(-0.26f, 0f, -0.6f);
			}
			
            m_helpParticle.transform.localScale = new Vector3(580 * CapsApplication.Singleton.Factor3D, 580 * CapsApplication.Singleton.Factor3D, 200);

			m_helpParticle.GetComponent<ParticleSystem>().Play(true);
            bool next = Utils.IsShowInCamera(m_map.GetCamera(), m_helpParticle);
            
            Animator[]  a = m_helpParticle.GetComponentsInChildren<Animator>(true);
            foreach(Animator i in a){
                if(i.gameObject.name=="REF_064"){
                    i.gameObject.SetActive(next);
                }
            }
            
            m_isNextLevel = false;
        }
        else{
            
			m_helpParticle.GetComponent<ParticleSystem>().Stop();
            m_helpParticle.SetActive(vis);
        }
    }

    /// <summary>
    /// Each call instantiates a new effect under the stage button. Nothing here removes it.
    /// </summary>
    public void AddStagePartile(int stageNumber)
    {
        GameObject prefab = Resources.Load("LevelOpenedEffect") as GameObject;
        GameObject p = GameObject.Instantiate(prefab) as GameObject;
        p.transform.parent = m_stageBtns[stageNumber - 1];
        p.transform.localPosition = Vector3.zero;
        p.transform.localScale = new Vector3(580 * CapsApplication.Singleton.Factor3D, 580 * CapsApplication.Singleton.Factor3D, 200);
        p.GetComponent<ParticleSystem>().Play(true);
    }
    public void OnFriendIconClicked(){
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("Button");
        }
        // The clicked list is identified by the same 1-based stage key used in mFriendIconDic.
        int clickFriendList = m_map.GetClickedFriendList();
        Debug.Log("m_curClickFriendList " + clickFriendList);
        if(mFriendIconDic.ContainsKey(clickFriendList)){
            mFriendIconDic[clickFriendList].OnClickFirstHead();
        }
    }
    /// <summary>
    /// Clicks arriving through the map are ignored unless the state machine is in free.
    /// </summary>
    public void OnStageClicked(int stage)
    {
        if(CurState != MapState.free){
            return;
        }
        m_map.SetClickedStage(stage);
        OnStageClicked();
    }
    /// <summary>
    /// Shared by map clicks and the delayed auto-open in Update. During the map tutorial it does
    /// nothing unless the tutorial allows touches, and that permission is consumed here.
    /// </summary>
    public void OnStageClicked()
    {
		UIMask.Block= false;
        UIFTUE uiftue = UIWindowManager.Singleton.GetUIWindow<UIFTUE>();
        if(GlobalVars.InMapFTUE && uiftue!=null && !uiftue.m_canTouchMap) {
			return;
        }

        if (uiftue != null)
        {
            uiftue.m_canTouchMap = false;
        }

        SetStageHelp(false);
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("Button");
        }
		
		GlobalVars.CurStageNum = m_map.GetClickedStage();
		GlobalVars.CurStageData = StageData.CreateStageData();
		GlobalVars.LastStage = GlobalVars.CurStageNum;

        // A win counts as a new level only when the clicked stage is the newest available one and
        // within the total. checkKeyStage reads this flag on the next ShowMap.
        GlobalVars.m_isWinNewLevel = GlobalVars.CurStageNum == GlobalVars.AvailabeStageCount && GlobalVars.AvailabeStageCount <= GlobalVars.TotalStageCount;

        // With no hearts and no unlimited-heart VIP, the no-hearts window opens and asks to reopen
        // stage info when closed. Stage data is then not loaded.
        if (GlobalVars.HeartCount <= 0 && !VIP.Singleton.IsHeartUnlimited())
        {
            UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().NeedOpenStageInfoAfterClose = true;
            UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().ShowWindow();
			return;
        }
		
		GlobalVars.CurStageData.LoadStageData(GlobalVars.CurStageNum);
        int unlockStage = GlobalVars.getUnlockStageCount();
		GlobalVars.m_unlockData.clear();
        // A story stage that has a lock flag of 0 and lies beyond the unlocked count shows the
        // unlock window instead of stage info.
        if(GlobalVars.CurStageData.IsStoryStage == 1 && GlobalVars.CurStageData.NotUnlockStoryFlag==0 && GlobalVars.CurStageNum > unlockStage){
            
            UIUnlockStage.Instance.show();
        }
        else{
            UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
            Transform t = m_stageBtns[GlobalVars.CurStageNum-1];
            // Pans the 3D camera by half the button's x position while the panels open.
            Map.CameraMove(true, t.localPosition.x/2);

            UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
            UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();
        }
    }
    
    
    public void MoveTo(Vector3 pos)
    {
        m_map.MoveTo(pos);
    }

    public float GetCameraPositionZ()
    {
        // Returns the z of the map's camera target, not of the camera itself.
        Transform cameraTarget = m_map.GetCameraTarget();
        return cameraTarget.localPosition.z;
    }

	public RaycastHit[] GetCameraAllHit(Vector3 screenpoint)
	{
	
		// Casts a ray from a screen point through the map camera and returns every physics hit
		// along it.
		Camera curCamera = m_map.GetCamera();
		Ray ray = curCamera.ScreenPointToRay(screenpoint);
		return Physics.RaycastAll (ray);
	}
}
