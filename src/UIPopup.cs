/*
 * Shows a localized message popup with either one OK button or a yes/cancel pair, and runs the
 * matching callback on a click. Closing plays a hide effect whose end deactivates the anchor,
 * unless show() has run again in the meantime.
 */
using UnityEngine;

public class UIPopup : MonoBehaviour
{
	public UILabel m_text;
	private bool m_isShow;
	public ShowSimpleUIEffect m_tween;

	public GameObject m_anchor;
	public GameObject m_okBtn;
	public GameObject m_yesBtn;
	public GameObject m_cancelBtn;

	private static UIPopup m_instance;

	public static UIPopup Instance
	{
		get
		{
			return m_instance; 
		}
	}

	private System.Action m_okCallback;
	private System.Action m_cancelCallback;
	
	void Awake()
	{
		m_isShow = false;
		m_instance = this;
		m_anchor.SetActive(false);
		m_tween.CreateEffect();
	}
	
	void OnDestroy()
	{
		m_instance = null;
	}
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	public void show(string message, bool isTwoBtn, System.Action okCallback = null, System.Action cancelCallback = null)
	{
		m_anchor.SetActive(true);
			m_text.text = Localization.Get(message);
			m_isShow = true;
			m_okCallback = okCallback;
			m_cancelCallback = cancelCallback;
			m_tween.ShowEffect();
			// Only one button layout is visible at a time: OK alone, or yes with cancel.
			m_okBtn.SetActive(!isTwoBtn);
			m_yesBtn.SetActive(isTwoBtn);
			m_cancelBtn.SetActive(isTwoBtn);
	}

	public void onTweenOver() {
		// If the popup was reopened during the hide effect, the anchor stays active.
		if (!m_isShow) {
			m_anchor.SetActive(false);
		}
	}

    public void onOk()
    {
        // Cleared before the callback runs, so a callback that calls show() sets it true again and
        // stops close() from tearing down the new popup.
        m_isShow = false;
        if (m_okCallback != null)
        {
            m_okCallback();
        }
		close();
	}

	public void onCancel()
	{
		m_isShow = false;
		if (m_cancelCallback != null)
		{
			m_cancelCallback();
		}
		close();
	}

	private void close() {
		if (m_isShow) {
			return;
		}
		// Clears both callbacks so that a later click cannot run a stale one.
		m_okCallback = null;
		m_cancelCallback = null;
		m_tween.HideEffect(onTweenOver);
	}
}
