/*
 * Tweens position, scale and sprite alpha together, each through its own curve so they can ease
 * differently; a channel whose curve is null is left unchanged.
 */
using UnityEngine;

public class TweenUI : UITweener {
	public Vector3 m_posFrom;
	public Vector3 m_posTo;
	public Vector3 m_scaleFrom;
	public Vector3 m_scaleTo;
	public float m_alphaFrom;
	public float m_alphaTo;
	public AnimationCurve m_posCurve;
	public AnimationCurve m_scaleCurve;
	public AnimationCurve m_alphaCurve;
	private Transform m_tran;
	private UISprite m_sprite;
	
	void Awake () {
		m_tran = transform;
		m_sprite = GetComponent<UISprite>();
	}
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if(m_posCurve != null){
			// Vector3.Lerp clamps t to 0..1, so curve values outside that range cannot carry the
			// object past m_posFrom or m_posTo.
			Vector3 pos = Vector3.Lerp(m_posFrom,m_posTo,m_posCurve.Evaluate(factor));
			m_tran.localPosition = pos;
		}
		if(m_scaleCurve != null){
			Vector3 scale = Vector3.Lerp(m_scaleFrom,m_scaleTo,m_scaleCurve.Evaluate(factor));
			m_tran.localScale = scale;
		}
		if(m_alphaCurve != null){
			// The alpha channel needs a UISprite on the same object, found in Awake.
			float alpha = Mathf.Lerp(m_alphaFrom,m_alphaTo,m_alphaCurve.Evaluate(factor));
			m_sprite.alpha = alpha;
		}
	}
}
