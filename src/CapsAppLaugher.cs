/*
 * Boots the game and then runs every screen change for the life of the app. Awake chooses backend
 * credentials by build type, loads login, picks the language from the device and applies it to the
 * atlases. Start builds the CapsApplication that Update, FixedUpdate, pause and quit forward to.
 * Each move sets the loading texts and scene name at once. A coroutine then swaps in the loading
 * scene, cleans up, adds the target scene and notifies the application, with m_isChangingScene
 * true throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using KiiCorp.Cloud.Unity;
using KiiCorp.Cloud.Storage;

public class CapsAppLaugher : MonoBehaviour
{
    public CapsApplication mApp;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null outside that span.
    /// </summary>
    private static CapsAppLaugher m_instance;
    public MonoBehaviour m_runner;
    public bool m_usArkProductId = false;
    public Language CurLanguage = Language.English;
    public Language[] TypeStyleOnceOneWord;

    /// <summary>
    /// True when CurLanguage appears in TypeStyleOnceOneWord. A null or empty array gives false.
    /// </summary>
    [HideInInspector]
    public bool mIsLanguageSplitBySpace
    {
        get
        {
            if (TypeStyleOnceOneWord == null)
                return false;


            foreach (Language _lan in TypeStyleOnceOneWord)
            {
                if (this.CurLanguage == _lan)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// This changes as soon as a move starts, so the guards in the changeSceneTo methods ignore a
    /// repeated request for the same target while it loads.
    /// </summary>
    private string m_currentScene = string.Empty;
    public string m_preScene = string.Empty;
    private bool m_isChangingScene = false;
    public float m_loadingTime = 0.5f;

    public AtlasSwitch[] m_atlas;

    public KiiInitializeBehaviour m_kiiInit;

    public static CapsAppLaugher Instance
    {
        get { return m_instance; }
    }

    public bool IsChangingScene
    {
        get { return m_isChangingScene; }
    }

    private string m_text = string.Empty;

    /// <summary>
    /// Returns a raw localization key, unlike getLoadingString, which returns translated text. An
    /// unlisted pair such as main to main gives an empty string.
    /// </summary>
    private string getLoadingIconString(string from, string to)
    {
        if (from.Equals("login") && to.Equals("main"))
        {
            return "UiText_loading_login_map";
        }
        else if (from.Equals("main") && to.Equals("game"))
        {
            return "UiText_loading_map_stage";
        }
        else if (from.Equals("game") && to.Equals("main"))
        {
            return "UiText_loading_stage_map";
        }
        else if (from.Equals("main") && to.Equals("login"))
        {
            return "UiText_loading_maplogin_stagelogin";
        }
        else if (from.Equals("game") && to.Equals("login"))
        {
            return "UiText_loading_maplogin_stagelogin";
        }
        else if (from.Equals("login") && to.Equals("game"))
        {
            return "UiText_loading_login_start";
        }

        return string.Empty;
    }

    private string getLoadingString(string from, string to)
    {
        if (from.Equals("login") && to.Equals("main"))
        {
            return Localization.Get("UiText_loading_login_map");
        }
        else if (from.Equals("main") && to.Equals("game"))
        {
            return Localization.Get("UiText_loading_map_stage");
        }
        else if (from.Equals("game") && to.Equals("main"))
        {
            return Localization.Get("UiText_loading_stage_map");
        }
        else if (from.Equals("main") && to.Equals("login"))
        {
            return Localization.Get("UiText_loading_maplogin_stagelogin");
        }
        else if (from.Equals("game") && to.Equals("login"))
        {
            return Localization.Get("UiText_loading_maplogin_stagelogin");
        }
        else if (from.Equals("login") && to.Equals("game"))
        {
            return Localization.Get("UiText_loading_login_start");
        }

        return string.Empty;
    }

    public void changeSceneToMain( bool showIcon = true)
    {
        if (m_currentScene != "main")
        {
            // startToChangeToMain passes !isAfterGame as the first argument of UILoading.show, so
            // returning from a level shows the loading screen differently from coming from login.
            bool isAfterGame = false;
            if (m_currentScene == "game")
            {
                isAfterGame = true;
            }

            UILoading.m_loadingString = getLoadingString(m_currentScene, "main");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "main");
            m_preScene = m_currentScene;
            m_currentScene = "main";
            StartCoroutine(startToChangeToMain( showIcon, isAfterGame));
        }
    }

    public void changeSceneToGame(  bool showIcon = true)
    {
        if (m_currentScene != "game")
        {
            UILoading.m_loadingString = getLoadingString(m_currentScene, "game");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "game");
            m_preScene = m_currentScene;
            m_currentScene = "game";
            StartCoroutine(startToChangeToGame( showIcon));
        }
    }

    IEnumerator startToChangeToGame(  bool showIcon)
    {
        // StartCoroutine runs this body up to the first yield at once, so the flag is already set
        // when changeSceneToGame returns.
        m_isChangingScene = true;
        UILoading.Instance.show( true, true, true); 
        yield return new WaitForSeconds(m_loadingTime);
        // The non-additive load destroys the old scene's objects, except those kept by
        // DontDestroyOnLoad, before onSceneUnload cleans up and the target is added on top.
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        yield return Application.LoadLevelAdditiveAsync("game");
        UIDrawer.Singleton.init();
        onSceneChanged();
        // Waits one frame so the new scene's objects start before the loading screen is hidden.
        yield return null;

        LoadingState.hide();
        m_isChangingScene = false;
    }

    public void changeSceneToLogin()
    {
        if (m_currentScene != "login")
        {
            UILoading.m_loadingString = getLoadingString(m_currentScene, "login");
            UILoading.m_loadingIconString = getLoadingIconString(m_currentScene, "login");
            m_preScene = m_currentScene;
            m_currentScene = "login";
            StartCoroutine(startToChangeToLogin());
        }
    }

    IEnumerator startToChangeToLogin()
    {
        m_isChangingScene = true;
        UILoading.Instance.show(true, true, true);

        yield return new WaitForSeconds(m_loadingTime);
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        yield return Application.LoadLevelAdditiveAsync("login");
        // Update reads LoginScreen to stop forcing further moves to login.
        GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
        onSceneChanged();
        yield return null;

        LoadingState.hide();
        m_isChangingScene = false;
    }

    void onSceneUnload()
    {
        // This runs after the old scene is gone, so UnloadUnusedAssets can release its assets.
        // Both save files are written on every scene change.
        Timer.clear();
        LoginManager.Instance.clearWhenUnloadScene();
        Resources.UnloadUnusedAssets();
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
        GameLogic.destroy();
    }

    public void onSceneChanged()
    {
        mApp.onChangeScene();
    }

    /// <summary>
    /// Returns true at most once per seven days and stamps the current UTC time whenever it does.
    /// For example, a stamp 3 days old gives false, and one 8 days old gives true and resets the
    /// stamp. Without a stamp, the first prompt needs more than 5 available stages.
    /// </summary>
    public bool checkInvite()
    {
        if (GlobalVars.CurAppFlow != TAppFlow.Map)
        {
            return false;
        }

        if (!SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            return false;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        if (!LoginManager.Instance.IsFullLogin)
        {
            return false;
        }

        if (PlayerPrefs.HasKey("fbInvite"))
        {
            // The stamp is written with DateTime.ToString and read back with DateTime.Parse, both
            // in the current culture.
            DateTime time = DateTime.Parse(PlayerPrefs.GetString("fbInvite"));
            if (System.DateTime.UtcNow.Subtract(time).TotalDays < 7)
            {
                return false;
            }
            else
            {
                PlayerPrefs.SetString("fbInvite", System.DateTime.UtcNow.ToString());
                return true;
            }
        }
        else if (GlobalVars.AvailabeStageCount > 5)
        {
            PlayerPrefs.SetString("fbInvite", System.DateTime.UtcNow.ToString());
            return true;
        }

        return false;
    }

    void onDoInvite()
    {
        SocialManager.Instance.CurrentPlatform.inviteFriends();
    }

    IEnumerator startToChangeToMain(bool showIcon, bool isAfterGame)
    {
        m_isChangingScene = true;
        UILoading.Instance.show(!isAfterGame, true, true); 
        yield return new WaitForSeconds(m_loadingTime);
        yield return Application.LoadLevelAsync("loading");
        onSceneUnload();
        yield return Application.LoadLevelAdditiveAsync("main");
        UIDrawer.Singleton.clear();
        onSceneChanged();
        yield return null;
        LoadingState.hide();
        // The main scene must contain an object named camera3DAnchor with a CameraAttach
        // component, or this line throws.
        CameraAttach camera_attach = GameObject.Find("camera3DAnchor").GetComponent<CameraAttach>();
        camera_attach.PlayStartMove();

        // checkInvite runs before the popup check and writes its stamp whenever it returns true.
        if (Instance.checkInvite() && UIInvitePopup.Instance != null)
        {
            UIInvitePopup.Instance.show();
        }

        m_isChangingScene = false;
    }

    /// <summary>
    /// Forwards only Error and Exception entries to GameAnalytics, joining message, stack and type
    /// in one string.
    /// </summary>
    void onLog(string con, string stack, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            GA.API.Error.NewEvent(GA_Error.SeverityType.error,
                "con:  " + con + "   |stack:" + stack + "  |type:" + type);

        }
    }

    void Awake()
    {
        // Debug builds always use the first credential pair. Release builds keep the inspector
        // values unless a payment or ZalsaRixSDK check is enabled. If both are enabled, the
        // ZalsaRixSDK block runs last, so its values and the CN3 site win.
        if (Debug.isDebugBuild == true)
        {
            m_kiiInit.AppID = "YOUR_KII_APP_ID";
            m_kiiInit.AppKey = "YOUR_KII_APP_KEY";
        }
        else
        {
            if (PayVerification.IsEnable())
            {
                m_kiiInit.AppID = "YOUR_KII_APP_ID";
                m_kiiInit.AppKey = "YOUR_KII_APP_KEY";
                m_kiiInit.Site = Kii.Site.CN;
            }

            if (ZalsaRixSDK.IsEnable())
            {
                m_kiiInit.AppID = "YOUR_KII_APP_ID";
                m_kiiInit.AppKey = "YOUR_KII_APP_KEY";
                m_kiiInit.Site = Kii.Site.CN3;
            }
        }

        m_instance = this;
        useGUILayout = false;

        // Load login scene.
        Application.LoadLevel("login");
        // Sets the scene name directly, so the first changeSceneTo call starts from login.
        m_preScene = m_currentScene;
        m_currentScene = "login";

        // 'zh' with country 'TW' gives Chinese_th, any other 'zh' gives Chinese, and every other
        // system language gives English.
        if (PluginManager.SystemLanguage == "zh")
        {
            if (PluginManager.SystemCountry == "TW")
            {
                CurLanguage = Language.Chinese_th;
            }
            else
                CurLanguage = Language.Chinese;
        }
        else
            CurLanguage = Language.English;


        // Each English atlas reference is dropped after switching, so the UnloadUnusedAssets call
        // below can release those atlases if nothing else holds them.
        foreach (AtlasSwitch _switcher in m_atlas)
        {
            _switcher.switchTex(CurLanguage);
            _switcher.m_enAtlas = null;
        }

        Resources.UnloadUnusedAssets();

        Unibiller.restoreTransactions();
    }

    void Start()
    {
        // mApp exists only from Start on, which is why the quit and pause handlers check it for
        // null.
        mApp = new CapsApplication();
        mApp.mCoroutineStarter = this;
        DontDestroyOnLoad(GameObject.Find("GlobalObject"));
        mApp.Init();

        //for unibill.
        GlobalVars.CurLanguage = CurLanguage;

        if (Debug.isDebugBuild == true)
        {
            m_versionString = Resources.Load<TextAsset>("version").text;
        }
        Notify.mInstance.Init();
        PlayerModel.SaveFirstPlayTime();
    }
    void Update()
    {
        mApp.Update();

        // A device change sends the player back to login once. The flow and m_isChangingScene
        // checks stop this from restarting while the move runs or after login is shown.
        if (LoginManager.Instance != null &&
            LoginManager.Instance.IsChangeDevice &&
            GlobalVars.CurAppFlow != TAppFlow.LoginScreen &&
            m_isChangingScene == false)
        {
            changeSceneToLogin();
        }

        // Retries once: the fail count is raised from 1 to 2 before updateUser(false), so the next
        // frame no longer matches.
        if (GlobalVars.CurAppFlow == TAppFlow.Map && LoginManager.Instance.UpdateFailCount == 1)
        {
            LoginManager.Instance.UpdateFailCount++;
            LoginManager.Instance.updateUser(false);
        }
    }

    void FixedUpdate()
    {
        mApp.FixedUpdate();
    }

    void OnLevelWasLoaded(int level)
    {
    }

    private void OnApplicationQuit()
    {
        if (mApp != null)
        {
            mApp.OnApplicationQuit();
        }
    }


    public void OnApplicationPause(bool pause)
    {
        if (mApp != null)
        {
            mApp.OnApplicationPause(pause);
        }
        if (!pause)
        {
            PluginManager.setOffsetTime();
        }
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    string m_versionString;
    /// <summary>
    /// In debug builds, draws the version in black in a 300 by 20 box at the bottom-left corner.
    /// </summary>
    void OnGUI()
    {
        if (Debug.isDebugBuild == true)
        {
            GUI.contentColor = Color.black;
            GUI.Label(new Rect(0, Screen.height - 20, 300, 20), m_versionString);
        }
    }

    DateTime m_date;
    double m_time;
}
