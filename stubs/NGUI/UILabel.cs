// Stand-in for NGUI (Tasharen UI kit): UILabel.
using UnityEngine;

public class UILabel : UIWidget
{
	string m_text = "";
	int m_fontSize = 16;
	Color m_effectColor = new Color(0f, 0f, 0f, 1f);
	NGUIText.Alignment m_alignment = NGUIText.Alignment.Automatic;

	// Held as set, NGUI [colour] markup included
	public string text { get { return m_text; } set { m_text = (value == null) ? "" : value; } }

	public int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

	public Color effectColor { get { return m_effectColor; } set { m_effectColor = value; } }

	public NGUIText.Alignment alignment { get { return m_alignment; } set { m_alignment = value; } }
}
