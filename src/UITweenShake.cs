/*
 * Moves the transform locally, tweening x and y separately. Each axis scales the tween factor,
 * reads its curve at that point, and lerps between its from and to values, with z held at 0.
 */
using UnityEngine;

public class UITweenShake : UITweener
{
	public float m_xFrom = 0f;
	public float m_xTo = 0f;
	public float m_yFrom = 0f;
	public float m_yTo = 0f;
	
	public AnimationCurve m_xCurve;
	public AnimationCurve m_yCurve;
	
	public float m_factorScaleX;
	public float m_factorScaleY;
		
	private Transform m_trans;
	
	// Use this for initialization
	void Awake()
	{
		m_trans = transform;
	}
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		float tmpFactor = m_xCurve.Evaluate(factor * m_factorScaleX);
		// Mathf.Lerp clamps the curve value into the 0 to 1 range.
		float x = Mathf.Lerp(m_xFrom, m_xTo, tmpFactor);
		
		tmpFactor = m_yCurve.Evaluate(factor * m_factorScaleY);
		float y = Mathf.Lerp(m_yFrom, m_yTo, tmpFactor);
		
		m_trans.localPosition = new Vector3(x, y, 0.0f);
	}
	
}
