// Stand-in for NGUI (Tasharen UI kit): TweenAlpha.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	bool m_cached = false;
	UIRect m_rect;
	float m_alpha = 1f;

	// Alpha of the widget or panel on this object (else below it)
	public float value
	{
		get
		{
			if (!m_cached) Cache();
			return (m_rect != null) ? m_rect.alpha : m_alpha;
		}
		set
		{
			if (!m_cached) Cache();
			if (m_rect != null) m_rect.alpha = value;
			else m_alpha = value;
		}
	}

	void Cache ()
	{
		m_cached = true;
		m_rect = GetComponent<UIRect>();
		if (m_rect == null) m_rect = GetComponentInChildren<UIRect>();
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}
