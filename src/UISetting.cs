/*
 * Each toggle flips its global setting and then calls Refresh, which redraws the "off" marks and
 * the logout button from current state; OnShow refreshes the same way. The game area is blurred
 * while the window shows and unblurred by OnHide. The reward code and rate buttons hide this
 * window first, then open their own window, creating it on first use.
 */
using UnityEngine;

/// <summary>
/// The settings opened from the map: sound effects and reminders on or off, log out (only for a
/// social account), the reward code window and the rate-us window.
/// </summary>
public class UISetting : UIWindow
{
    private GameObject m_soundOff;
    private GameObject m_notifyOff;
    private GameObject m_logoutBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_soundOff = GetChildComponent<Transform>("SoundOff").gameObject;
        m_notifyOff = GetChildComponent<Transform>("NotifyOff").gameObject;
        m_logoutBtn = GetChildComponent<Transform>("LogoutBtn").gameObject;
        AddChildComponentMouseClick("SoundBtn", OnSoundClicked);
        AddChildComponentMouseClick("NotifyBtn", OnNotifyClicked);
        AddChildComponentMouseClick("LogoutBtn", OnLogoutClicked);
        AddChildComponentMouseClick("RewardCodeBtn", OnRewardCodeClicked);
        AddChildComponentMouseClick("RateBtn", OnRateClicked);
        AddChildComponentMouseClick("CloseBtn", OnCloseClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
        CapsApplication.Singleton.BlurGameArea(true);
    }

    public override void OnHide()
    {
        base.OnHide();
        CapsApplication.Singleton.BlurGameArea(false);
    }

    private void Refresh()
    {
        // An "off" mark is active when its setting is disabled.
        m_soundOff.SetActive(!GlobalVars.UseSFX);
        m_notifyOff.SetActive(!Notify.mInstance.mIsEnable);
        m_logoutBtn.SetActive(LoginManager.Instance.CanLogout);
    }

    private void OnSoundClicked()
    {
        GlobalVars.UseSFX = !GlobalVars.UseSFX;
        // Sound is persisted in PlayerPrefs as 1 or 0; the reminder toggle is not saved here.
        PlayerPrefs.SetInt("UseSFX", GlobalVars.UseSFX ? 1 : 0);
        Refresh();
    }

    private void OnNotifyClicked()
    {
        Notify.mInstance.mIsEnable = !Notify.mInstance.mIsEnable;
        Refresh();
    }

    private void OnLogoutClicked()
    {
        // Hiding first lets OnHide lift the blur before logout runs.
        HideWindow();
        LoginManager.Instance.logout();
    }

    private void OnRewardCodeClicked()
    {
        HideWindow();
        UIRewardCode rewardCode = UIWindowManager.Singleton.GetUIWindow<UIRewardCode>();
        if (rewardCode == null)
        {
            rewardCode = UIWindowManager.Singleton.CreateWindow<UIRewardCode>(UIWindowManager.Anchor.Center, false, true);
        }
        rewardCode.ShowWindow();
    }

    private void OnRateClicked()
    {
        HideWindow();
        UIEvaluation evaluation = UIWindowManager.Singleton.GetUIWindow<UIEvaluation>();
        if (evaluation == null)
        {
            evaluation = UIWindowManager.Singleton.CreateWindow<UIEvaluation>(UIWindowManager.Anchor.Center, false, true);
        }
        evaluation.ShowWindow();
        // The blur is set again after HideWindow cleared it, so the rating window shows over a
        // blurred game area.
        CapsApplication.Singleton.BlurGameArea(true);
    }

    private void OnCloseClicked()
    {
        HideWindow();
    }
}
