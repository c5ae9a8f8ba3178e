/*
 * Shows and hides the panel under m_anchor with a ShowSimpleUIEffect transition, keeping m_isShow
 * in step, and starts a login through LoginManager when its button is pressed.
 */
using UnityEngine;

public class FacebookPanel : MonoBehaviour {

    public ShowSimpleUIEffect m_tween;

    public GameObject m_anchor;
    static FacebookPanel m_instance;
    public bool m_isShow;
    public static FacebookPanel Instance
    {
        get
        {
            return m_instance;
        }
    }

	// Use this for initialization
	void Awake () {
        m_instance = this;
        m_tween.CreateEffect();
        m_anchor.SetActive(false);
	}

    void OnDestroy()
    {
        m_instance = null;
    }
    public void show()
    {
        m_isShow = true;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
    }

    public void hide()
    {
        m_isShow = false;
        // m_isShow drops at once, but the anchor is deactivated only in doHide, after the hide
        // effect has finished.
        m_tween.HideEffect(doHide);
    }

    private void doHide()
    {
        m_anchor.SetActive(false);
    }

    public void onClick()
    {
        hide();
    }

    public void onClickFacebook()
    {
        
        // Uses the UILogin window's onLogin as the login callback, so that window must be
        // available from UIWindowManager.
        LoginManager.Instance.manuLogin("", UIWindowManager.Singleton.GetUIWindow<UILogin>().onLogin, true);
    }
}
