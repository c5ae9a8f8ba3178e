/*
 * The three start methods differ only in which result callback they store, and each EndWait
 * overload fires only its own kind. Every exit copies its callback to a local before Close,
 * because Close nulls the fields and hides the window before the callback runs, so that callback
 * may start a new wait.
 */
using System;
using UnityEngine;

/// <summary>
/// Modal "please wait" window. A start registers the callbacks and a timeout in seconds (-1 for
/// none); the matching EndWait hides the window and calls the result callback, the timeout calls
/// the timeout callback, and the cancel button (shown after setCancel) calls the cancel callback.
/// Every way out, a direct HideWindow too, clears all callbacks, so a late EndWait does nothing.
/// </summary>
public class UIWait : UIWindow
{
    /// <summary>
    /// True from Begin until any exit; EndWait and the countdown do nothing while it is false.
    /// </summary>
    public bool m_isShow;

    private UILabel m_text;
    private GameObject m_cancelBtn;
    private float m_timeLeft;

    private Action m_onEnd;
    private Action m_onTimeout;
    private Action m_onCancel;
    private Action<KiiState> m_onState;
    private Action<RewardState, CloudReward> m_onReward;

    public override void OnCreate()
    {
        base.OnCreate();
        m_text = GetChildComponent<UILabel>("WaitText");
        m_cancelBtn = GetChildComponent<Transform>("CancelBtn").gameObject;
        AddChildComponentMouseClick("CancelBtn", OnCancelClicked);
    }

    /// <summary>
    /// Fields a start doesn't set keep their values: a cancel callback set before the start stays,
    /// so setCancel may come before or after it.
    /// </summary>
    public void StartWait(float time, string text, Action onEnd = null, Action onTimeout = null)
    {
        m_onEnd = onEnd;
        m_onTimeout = onTimeout;
        Begin(time, text);
    }

    public void StartWaitWithParam(float time, string text, Action<KiiState> callback, Action onTimeout = null)
    {
        m_onState = callback;
        m_onTimeout = onTimeout;
        Begin(time, text);
    }

    public void StartWaitRewardCode(float time, string text, Action<RewardState, CloudReward> callback, Action onTimeout = null)
    {
        m_onReward = callback;
        m_onTimeout = onTimeout;
        Begin(time, text);
    }

    public void setCancel(Action onCancel)
    {
        m_onCancel = onCancel;
        m_cancelBtn.SetActive(m_onCancel != null);
    }

    public void EndWait()
    {
        // Refuses while a parameter or reward callback is set, so it can't close a wait begun with
        // StartWaitWithParam or StartWaitRewardCode.
        if (!m_isShow || m_onState != null || m_onReward != null)
        {
            return;
        }
        Action onEnd = m_onEnd;
        Close();
        if (onEnd != null)
        {
            onEnd();
        }
    }

    public void EndWait(KiiState state)
    {
        if (!m_isShow)
        {
            return;
        }
        Action<KiiState> onState = m_onState;
        Close();
        if (onState != null)
        {
            onState(state);
        }
    }

    public void EndWait(RewardState state, CloudReward reward)
    {
        if (!m_isShow)
        {
            return;
        }
        Action<RewardState, CloudReward> onReward = m_onReward;
        Close();
        if (onReward != null)
        {
            onReward(state, reward);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // A negative time, such as -1, skips the countdown; a time of 5 closes after 5 seconds of
        // unscaled time, whatever Time.timeScale is.
        if (!m_isShow || m_timeLeft < 0)
        {
            return;
        }
        m_timeLeft -= Time.unscaledDeltaTime;
        if (m_timeLeft <= 0)
        {
            Action onTimeout = m_onTimeout;
            Close();
            if (onTimeout != null)
            {
                onTimeout();
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        // A HideWindow called from outside clears the callbacks too, so none of them runs later.
        ClearCallbacks();
    }

    private void Begin(float time, string text)
    {
        m_timeLeft = time;
        m_text.text = text;
        m_cancelBtn.SetActive(m_onCancel != null);
        m_isShow = true;
        ShowWindow();
    }

    private void OnCancelClicked()
    {
        Action onCancel = m_onCancel;
        Close();
        if (onCancel != null)
        {
            onCancel();
        }
    }

    private void Close()
    {
        ClearCallbacks();
        HideWindow();
    }

    private void ClearCallbacks()
    {
        // Resetting the flag here makes any later EndWait return at once.
        m_isShow = false;
        m_onEnd = null;
        m_onTimeout = null;
        m_onCancel = null;
        m_onState = null;
        m_onReward = null;
    }
}
