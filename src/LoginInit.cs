/*
 * Starts the login scene and handles the back key. Start creates the shared windows hidden, shows
 * the login window, removes the LoadingPanel object two seconds later and starts the map music.
 * Update handles Escape in priority order, closing the topmost open layer.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class LoginInit : MonoBehaviour
{
    private static System.Action loginCallback;

    public LoginInit()
    {
    }

    private void Start()
    {
        UIWindowManager.Singleton.CreateWindow<UIHowToPlay>(UIWindowManager.Anchor.Center, false, true);
        UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIMessageBox>(false, true);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIServerNotice", UIWindowManager.Anchor.Center, false, true);
        
        UILogin uiLogin = UIWindowManager.Singleton.CreateWindow<UILogin>(false, false);
        uiLogin.ShowWindow();
        Timer.AddDelayFunc(2.0f, () => {
            GameObject go = GameObject.Find("LoadingPanel");
            Object.Destroy(go);
        });
        AudioController.PlayMusic("MapMusic");
    }

    private void Update()
    {
        bool enable = Input.GetKeyUp(KeyCode.Escape);

        if (enable)
        {
            // Escape is ignored while the wait window shows. Otherwise it closes the extended main
            // menu, then an open quit prompt, then the FacebookPanel, and only when none of these
            // is open does it show the quit prompt.
            if (UIWindowManager.Singleton.GetUIWindow<UIWait>().m_isShow)
            {
                return;
            }
            if (UIWindowManager.Singleton.GetUIWindow("UIMainMenuExtend").Visible)
            {
                UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().HideExtend(false);
                return;
            }
            UIWindow w = UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>();
            if (w.Visible)
            {
                w.HideWindow();
                return;
            }
            else if (FacebookPanel.Instance.m_isShow)
            {
                FacebookPanel.Instance.hide();
                return;
            }
            w = UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>();
            w.ShowWindow();
        }
    }

}
