// Stand-in for NGUI (Tasharen UI kit): UIButtonColor.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	protected Color m_defaultColor = new Color(1f, 1f, 1f, 1f);
	protected UIWidget m_widget;
	protected bool m_initDone = false;

	// Tint of the widget on this object while enabled
	public Color defaultColor
	{
		get
		{
			if (!m_initDone) OnInit();
			return m_defaultColor;
		}
		set
		{
			if (!m_initDone) OnInit();
			m_defaultColor = value;
			UpdateColor(isEnabled);
		}
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected void Awake () { if (!m_initDone) OnInit(); }

	protected virtual void OnInit ()
	{
		m_initDone = true;
		m_widget = GetComponent<UIWidget>();
		if (m_widget != null) m_defaultColor = m_widget.color;
	}

	protected void UpdateColor (bool enabled)
	{
		// Sets the tint at once, where NGUI's UIButtonColor fades it with a TweenColor.
		if (m_widget != null) m_widget.color = enabled ? m_defaultColor : disabledColor;
	}
}
