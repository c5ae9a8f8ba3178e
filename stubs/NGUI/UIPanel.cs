// Stand-in for NGUI (Tasharen UI kit): UIPanel.
using UnityEngine;

public class UIPanel : UIRect
{
	float m_alpha = 1f;
	Vector4 m_clipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 m_clipOffset = Vector2.zero;

	public override float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }

	// x, y: centre; z, w: size
	public Vector4 baseClipRegion { get { return m_clipRange; } set { m_clipRange = value; } }

	public Vector2 clipOffset { get { return m_clipOffset; } set { m_clipOffset = value; } }
}
