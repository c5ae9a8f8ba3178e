// Stand-in for NGUI (Tasharen UI kit): UIBasicSprite.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	protected float m_fillAmount = 1f;

	public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
}
