/*
 * Base of every window: a component on the root (mUIObject) of a view made by UIWindowManager.
 * ShowWindow activates the root, calls OnShow and plays the show effect, then OnShowEffectPlayOver
 * and the callback; HideWindow plays the hide effect, then deactivates the root and calls OnHide
 * and the callback. The effect is a short scale-up (scale-down on hide) on real time, and is
 * skipped for windows made without one. While the root is active the manager calls OnUpdate once
 * a frame.
 */
using UnityEngine;

public class UIWindow : MonoBehaviour
{
    public delegate void WindowEffectFinished();

    public GameObject mUIObject;
    public float m_effectTime = 0.2f;
    public float m_effectScale = 0.8f;

    private bool m_useEffect = true;
    private float m_effectPlayed;
    private WindowEffectFinished m_onEffectFinished;

    public UIWindowStateEnum uiWindowState
    {
        get;
        private set;
    }

    public bool Visible
    {
        get { return uiWindowState == UIWindowStateEnum.Show || uiWindowState == UIWindowStateEnum.PlayingShowEffect; }
    }

    public virtual void OnCreate()
    {
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnShowEffectPlayOver()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnUpdate()
    {
    }

    internal void Setup(GameObject root, bool useEffect)
    {
        mUIObject = root;
        m_useEffect = useEffect;
        uiWindowState = UIWindowStateEnum.Hide;
    }

    public virtual void ShowWindow(WindowEffectFinished onFinished = null)
    {
        mUIObject.SetActive(true);
        m_onEffectFinished = onFinished;
        m_effectPlayed = 0f;
        uiWindowState = UIWindowStateEnum.PlayingShowEffect;
        if (m_useEffect)
        {
            mUIObject.transform.localScale = Vector3.one * m_effectScale;
        }
        OnShow();
        if (!m_useEffect && uiWindowState == UIWindowStateEnum.PlayingShowEffect)
        {
            FinishShow();
        }
    }

    /// <summary>
    /// On a hidden window only the callback runs.
    /// </summary>
    public virtual void HideWindow(WindowEffectFinished onFinished = null)
    {
        if (uiWindowState == UIWindowStateEnum.Hide)
        {
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        m_onEffectFinished = onFinished;
        m_effectPlayed = 0f;
        uiWindowState = UIWindowStateEnum.PlayingHideEffect;
        if (!m_useEffect)
        {
            FinishHide();
        }
    }

    /// <summary>
    /// Descendant of the window root named childName (the first found, depth first, inactive
    /// ones too) and its component T; null when either is missing.
    /// </summary>
    public T GetChildComponent<T>(string childName) where T : Component
    {
        return UIToolkits.FindComponent<T>(mUIObject.transform, childName);
    }

    public void AddChildComponentMouseClick(string childName, EventDelegate.Callback callback)
    {
        UIToolkits.AddChildComponentMouseClick(UIToolkits.FindChild(mUIObject.transform, childName).gameObject, callback);
    }

    /// <summary>
    /// One frame, from UIWindowManager: moves the effect on, then OnUpdate while the root is
    /// active.
    /// </summary>
    internal void UpdateWindow()
    {
        if (uiWindowState == UIWindowStateEnum.PlayingShowEffect || uiWindowState == UIWindowStateEnum.PlayingHideEffect)
        {
            m_effectPlayed += Time.unscaledDeltaTime;
            float f = Mathf.Clamp01(m_effectPlayed / m_effectTime);
            if (uiWindowState == UIWindowStateEnum.PlayingShowEffect)
            {
                mUIObject.transform.localScale = Vector3.one * Mathf.Lerp(m_effectScale, 1f, f);
                if (f >= 1f)
                {
                    FinishShow();
                }
            }
            else
            {
                mUIObject.transform.localScale = Vector3.one * Mathf.Lerp(1f, m_effectScale, f);
                if (f >= 1f)
                {
                    FinishHide();
                }
            }
        }

        if (uiWindowState != UIWindowStateEnum.Hide)
        {
            OnUpdate();
        }
    }

    private void FinishShow()
    {
        uiWindowState = UIWindowStateEnum.Show;
        mUIObject.transform.localScale = Vector3.one;
        OnShowEffectPlayOver();
        RunEffectFinished();
    }

    private void FinishHide()
    {
        uiWindowState = UIWindowStateEnum.Hide;
        mUIObject.transform.localScale = Vector3.one;
        mUIObject.SetActive(false);
        OnHide();
        RunEffectFinished();
    }

    private void RunEffectFinished()
    {
        WindowEffectFinished onFinished = m_onEffectFinished;
        m_onEffectFinished = null;
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
