/*
 * Two-choice popup on the login screen, shown and hidden by tweening m_tween's object. Both
 * buttons restore UILogin's button and close the popup: onClose continues with an automatic login
 * whose result is not reported back, and onOK forces a login whose result goes to UILogin.onLogin.
 */
using UnityEngine;

public class UIChangeDevice : MonoBehaviour {
    static UIChangeDevice m_instance;
    public ShowSimpleUIEffect m_tween;
    public static UIChangeDevice Instance { get { return m_instance; } }
	// Use this for initialization
	void Awake () {
        m_instance = this;
        m_tween.CreateEffect();
        m_tween.gameObject.SetActive(false);
	}
    void OnDestroy()
    {
        m_instance = null;
    }
    public void show()
    {
        m_tween.gameObject.SetActive(true);
        m_tween.ShowEffect();
    }
    public void hide()
    {
        m_tween.HideEffect(new UIWindow.WindowEffectFinished(doHide));
    }

    private void doHide()
    {
        m_tween.gameObject.SetActive(false);
    }


	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void onClose()
    {
        UIWindowManager.Singleton.GetUIWindow<UILogin>().showFacebookBtn();
        LoginManager.Instance.autoLogin(string.Empty, null);
        hide();
    }

    public void onOK()
    {
        UIWindowManager.Singleton.GetUIWindow<UILogin>().showFacebookBtn();
        UILogin login = UIWindowManager.Singleton.GetUIWindow<UILogin>();
        LoginManager.Instance.forceLogin(login.onLogin);
        hide();
    }
}
