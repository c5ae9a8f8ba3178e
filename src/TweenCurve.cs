/*
 * Moves x linearly from m_from to m_to, while the curve divided by m_curveYMax sets how far y has
 * moved between them; z stays at m_from.z.
 */
using UnityEngine;

public class TweenCurve : UITweener{
	public Vector3 m_from;
	public Vector3 m_to;
	public float m_curveYMax;
	public AnimationCurve m_track;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		float x = Mathf.Lerp(m_from.x,m_to.x,factor);
		float y = m_track.Evaluate(factor);
		y /= m_curveYMax;
		y = Mathf.Lerp(m_from.y,m_to.y,y);
		transform.localPosition = new Vector3(x,y,m_from.z);
	}
}
