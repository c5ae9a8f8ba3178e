using UnityEngine;

/// <summary>
/// The login screen. Play logs in as a guest with the device id when not logged in yet and then
/// opens the map, unless the account moved to another device (UIChangeDevice) or the clock check
/// popup is up. The Facebook button opens the Facebook panel, the e-mail button the e-mail account
/// window; the label shows the account in use. It also makes the wait window and the main menu,
/// which the login scene uses.
/// </summary>
public class UILogin : UIWindow
{
    private UILabel m_account;
    private GameObject m_facebookBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_account = GetChildComponent<UILabel>("AccountLabel");
        m_facebookBtn = GetChildComponent<Transform>("FacebookBtn").gameObject;
        AddChildComponentMouseClick("PlayBtn", OnPlayBtnClick);
        AddChildComponentMouseClick("FacebookBtn", OnFacebookBtnClick);
        AddChildComponentMouseClick("EmailBtn", OnEmailBtnClick);

        if (UIWindowManager.Singleton.GetUIWindow<UIWait>() == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIWait>(false, true);
        }
        if (UIWindowManager.Singleton.GetUIWindow<UIMainMenu>() == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIMainMenu>(UIWindowManager.Anchor.BottomLeft, false, false);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
        RefreshLoginUI();
        if (LoginManager.Instance.IsChangeDevice)
        {
            UIChangeDevice.Instance.show();
        }
    }

    public void OnPlayBtnClick()
    {
        if (LoginManager.Instance.IsKiiLogin)
        {
            CapsAppLaugher.Instance.changeSceneToMain();
            return;
        }
        LoginManager.Instance.autoLogin(GlobalVars.GetDeviceID(), onGuestLogin);
    }

    public void onLogin(bool success)
    {
        if (!success && LoginManager.Instance.IsChangeDevice)
        {
            UIChangeDevice.Instance.show();
        }
        RefreshLoginUI();
    }

    public void showFacebookBtn()
    {
        SaveDataInJson.Instance.DeleteKey("user_name", "ArkEncodingData");
        RefreshLoginUI();
        FacebookPanel.Instance.show();
    }

    public void RefreshLoginUI()
    {
        bool guest = LoginManager.Instance.IsAnonymous;
        if (!string.IsNullOrEmpty(CloudStore.Instance.UserEmail))
        {
            m_account.text = CloudStore.Instance.UserEmail;
        }
        else
        {
            m_account.text = guest ? Localization.Get("guest") : LoginManager.Instance.DisplayName;
        }
        m_facebookBtn.SetActive(guest);
    }

    private void onGuestLogin(bool success)
    {
        RefreshLoginUI();
        if (LoginManager.Instance.IsChangeDevice)
        {
            UIChangeDevice.Instance.show();
            return;
        }
        if (UICheckTime.Instance.m_anchor1.activeSelf)
        {
            return;
        }
        CapsAppLaugher.Instance.changeSceneToMain();
    }

    private void OnFacebookBtnClick()
    {
        FacebookPanel.Instance.show();
    }

    private void OnEmailBtnClick()
    {
        UILoginWithEmail email = UIWindowManager.Singleton.GetUIWindow<UILoginWithEmail>();
        if (email == null)
        {
            email = UIWindowManager.Singleton.CreateWindow<UILoginWithEmail>(UIWindowManager.Anchor.Center, false, true);
        }
        email.ShowWindow();
    }
}
