/*
 * Show and hide effect of a panel: a short scale-up from m_startScale on show, the reverse on
 * hide, on real time so it also plays while Time.timeScale is 0. HideEffect calls back once the
 * panel is scaled down (at once when the effect's object is not active, since nothing plays
 * there).
 */
using UnityEngine;

public class ShowSimpleUIEffect : MonoBehaviour
{
    public float m_time = 0.2f;
    public float m_startScale = 0.8f;

    private Vector3 m_scale = Vector3.one;
    private bool m_playing = false;
    private bool m_isShow = false;
    private float m_played;
    private UIWindow.WindowEffectFinished m_onHidden;

    void Awake()
    {
        m_scale = transform.localScale;
    }

    /// <summary>
    /// Stops any effect and puts the panel back at its own scale.
    /// </summary>
    public void CreateEffect()
    {
        m_playing = false;
        m_onHidden = null;
        transform.localScale = m_scale;
    }

    public void ShowEffect()
    {
        enabled = true;
        m_isShow = true;
        m_onHidden = null;
        m_played = 0f;
        m_playing = true;
        transform.localScale = m_scale * m_startScale;
    }

    public void HideEffect(UIWindow.WindowEffectFinished onHidden)
    {
        enabled = true;
        m_isShow = false;
        m_onHidden = onHidden;
        m_played = 0f;
        m_playing = true;
        if (!gameObject.activeInHierarchy)
        {
            Finish();
        }
    }

    void Update()
    {
        if (!m_playing)
        {
            return;
        }
        m_played += Time.unscaledDeltaTime;
        float f = Mathf.Clamp01(m_played / m_time);
        transform.localScale = m_scale * (m_isShow ? Mathf.Lerp(m_startScale, 1f, f) : Mathf.Lerp(1f, m_startScale, f));
        if (f >= 1f)
        {
            Finish();
        }
    }

    private void Finish()
    {
        m_playing = false;
        transform.localScale = m_scale;
        UIWindow.WindowEffectFinished onHidden = m_onHidden;
        m_onHidden = null;
        if (!m_isShow && onHidden != null)
        {
            onHidden();
        }
    }
}
