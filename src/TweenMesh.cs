/*
 * Fades a mesh by lerping the alpha of its material's _TintColor from m_from to m_to while keeping
 * the color's RGB.
 */
using UnityEngine;

public class TweenMesh : UITweener{

	public float m_from;
	public float m_to;
	public MeshRenderer m_render;
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		float alpha = Mathf.Lerp(m_from,m_to,factor);
		Color color = m_render.material.GetColor("_TintColor");
		color.a = alpha;
		m_render.material.SetColor("_TintColor",color);
	}
}
