/*
 * Drives an e-mail account window with two modes chosen by m_bRegister: registering, where the
 * password is typed twice, and signing in. OnCreate caches the labels and buttons and wires the
 * clicks, and RefreshUI shows the confirm field and mode-switch button that fit the current mode.
 * Pressing OK opens the wait window with a result callback first, then starts the cloud call with
 * that window's EndWait as its completion, so the result state reaches the callback. Results
 * refresh the login screen, show a localized error, or on sign-in start a progress download.
 */
using System;
using UnityEngine;

public class UILoginWithEmail : UIWindow
{
    #region UI components

    UILabel m_email;
    UILabel m_password;
    UILabel m_message;

    UILabel m_confirmLabel;
    UILabel m_confirmInput;

    UIButton m_registerBtn;
    UIButton m_loginBtn;

    /// <summary>
    /// True for register mode, false for sign-in; set by the mode buttons and read by the OK
    /// handler and RefreshUI.
    /// </summary>
    bool m_bRegister;

    #endregion

    public override void OnCreate()
    {
        base.OnCreate();
        m_email = GetChildComponent<UILabel>("EmailInput");
        m_password = GetChildComponent<UILabel>("PasswordInput");
        m_message = GetChildComponent<UILabel>("MessageLabel");

        m_confirmLabel = GetChildComponent<UILabel>("ConfirmLabel");
        m_confirmInput = GetChildComponent<UILabel>("ConfirmInput");

        m_registerBtn = GetChildComponent<UIButton>("RegisterBtn");
        m_loginBtn = GetChildComponent<UIButton>("LoginBtn");

        AddChildComponentMouseClick("OKBtn", () =>
        {
            // The message label is shown on every OK press so a mismatch or cloud error can
            // appear; RefreshUI hides it again.
            m_message.gameObject.SetActive(true);

            if (m_bRegister)
            {
                // Exact, case-sensitive comparison; on a mismatch nothing is sent to the cloud.
                if (!m_password.text.Equals(m_confirmInput.text))
                {
                    m_message.text = Localization.Get("PasswordConfirmError");
                    return;
                }

                // The callback is registered before BindEmail starts, because BindEmail reports
                // its result through EndWait.
                UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWaitWithParam(5, Localization.Get("WaitRegister"), (state) =>
                {
                    Debug.Log("Register with email, result = " + state.ToString());
                    UIWindowManager.Singleton.GetUIWindow<UIWait>().HideWindow();
                    if (state == KiiState.BindEmailSuccess)
                    {
                        HideWindow();
                        UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                        CloudStore.Instance.DownloadProgressData(CloudStore.Instance.UploadProgressData);
                    }
                    else
                        m_message.text = Localization.Get(state.ToString());
                    // Runs for every result, so the login screen is refreshed whether or not
                    // binding succeeded.
                    UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                });
                CloudStore.Instance.BindEmail(m_email.text, m_password.text, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
            }
            else
            {
                UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWaitWithParam(5, Localization.Get("WaitLogin"), (state) =>
                {
                    Debug.Log("Login with email, result = " + state.ToString());
                    if (state == KiiState.LoginSuccess)
                    {
                        HideWindow();
                        UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI();
                        // Fetches the progress saved at registration and applies it.
                        CloudStore.Instance.DownloadProgressData(CloudStore.Instance.ApplyDownloadedProgressData);
                    }
                    else
                    {
                        m_message.text = Localization.Get(state.ToString());
                        UIWindowManager.Singleton.GetUIWindow<UIWait>().HideWindow();
                    }
                });

                CloudStore.Instance.LoginWithEmail(m_email.text, m_password.text, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
            }
        });

        AddChildComponentMouseClick("CloseBtn", () =>
        {
            HideWindow();
        });

        AddChildComponentMouseClick("LoginBtn", () =>
        {
            m_bRegister = false;
            RefreshUI();
        });
        AddChildComponentMouseClick("RegisterBtn", () =>
        {
            m_bRegister = true;
            RefreshUI();
        });

        // New windows open in register mode.
        m_bRegister = true;
    }

    public override void OnShow()
    {
        base.OnShow();
        // Each show resets the controls to the current mode and hides any earlier message.
        RefreshUI();
    }

    void RefreshUI()
    {
        if (m_bRegister)
        {
            // In each mode only the button that switches to the other mode is visible.
            m_registerBtn.gameObject.SetActive(false);
            m_loginBtn.gameObject.SetActive(true);
            m_confirmInput.gameObject.SetActive(true);
            m_confirmLabel.gameObject.SetActive(true);
        }
        else
        {
            m_registerBtn.gameObject.SetActive(true);
            m_loginBtn.gameObject.SetActive(false);
            m_confirmInput.gameObject.SetActive(false);
            m_confirmLabel.gameObject.SetActive(false);
        }
        m_message.gameObject.SetActive(false);
    }
    public override void OnHide()
    {
        base.OnHide();
    }


}
