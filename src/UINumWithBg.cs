/*
 * Shows a count on a short or long background, with optional special handling for zero.
 */
using UnityEngine;

public class UINumWithBg : MonoBehaviour {
	public UILabel m_num;
	public GameObject m_shortBg;
	public GameObject m_bg;
	public bool m_handleZero = true;
	public bool m_hideWhenZero;
	public void setNum(int v) {
		// Zero with m_hideWhenZero hides the whole object and skips all other updates.
		if (v == 0 && m_hideWhenZero) {
			gameObject.SetActive(false);
			return;
		} else if (!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		// Values up to 9, including negatives, use the short background. For example, 12 uses the
		// long one.
		m_shortBg.SetActive(v < 10);
		m_bg.SetActive(v > 9);
		UISprite bgSprite = m_shortBg.GetComponent<UISprite>();
		// Zero shows "+" on the green board when m_handleZero is set. The board sprite belongs to
		// the short background.
		if (v == 0 && m_handleZero) {
			m_num.text = "+";
			bgSprite.spriteName = "GreenNumBoard";
		} else {
			m_num.text = v.ToString();
			bgSprite.spriteName = "NumBoard";
		}
	}
	public void setDeep(int deep) {
		m_bg.GetComponent<UISprite>().depth = deep;
		m_shortBg.GetComponent<UISprite>().depth = deep;
		// Keeps the label one layer above both backgrounds.
		m_num.depth = deep + 1;
	}
}
