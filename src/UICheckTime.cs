/*
 * Blocking popup with quit and play choices. onPlay increments the saved cheatN counter, clears
 * login data and calls reLogin, which shows a wait window and logs in automatically. onLoginFinish
 * ends the wait and either starts play through UILogin or shows a one-button failure message whose
 * function is reLogin, so each retry repeats the same cycle.
 */
using UnityEngine;

public class UICheckTime : MonoBehaviour {
    static UICheckTime m_instance;
    public ShowSimpleUIEffect m_tween1;
    public GameObject m_anchor1;
    public static UICheckTime Instance { get { return m_instance; } }
	void Awake () {
        m_instance = this;
        m_tween1.CreateEffect();
        m_anchor1.SetActive(false);
	}
    void OnDestroy()
    {
        m_instance = null;
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void show()
    {
        m_anchor1.SetActive(true);
        m_tween1.ShowEffect();
    }

    public void onClickQuit()
    {
        Application.Quit();
    }
    /// <summary>
    /// Hides the first page with its tween; onHide1 turns the anchor off once the tween ends.
    /// </summary>
    public void onClickPage2()
    {
        m_tween1.HideEffect(new UIWindow.WindowEffectFinished(onHide1));
    }

    /// <summary>
    /// Reactivates the first page's anchor directly, without playing the show tween.
    /// </summary>
    public void onClickPage1()
    {
        m_anchor1.SetActive(true);
    }

    public void onPlay()
    {
        SaveDataInJson.Instance.SetInt("cheatN",  SaveDataInJson.Instance.GetInt("cheatN") + 1);
        LoginManager.Instance.clearData();
        reLogin();
    }
    private void onLoginFinish(bool success)
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();
        if (success)
        {
            UILogin login = UIWindowManager.Singleton.GetUIWindow<UILogin>();
            login.OnPlayBtnClick();
        }
        else
        {
            UIMessageBox msg = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            msg.setBtnNumber(1);
            msg.SetFunc(reLogin);
            msg.SetString(Localization.Get("connect_Failure"));
            msg.ShowWindow();
        }

    }
    private void reLogin()
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.StartWait(30f, Localization.Get("Connect_loading"), null, null);
        LoginManager.Instance.autoLogin(string.Empty, onLoginFinish);
    }
    private void onHide1()
    {
        m_anchor1.SetActive(false);
    }

    private void onHide2()
    {

    }
}
