/*
 * Animates a star. While the star is enabled, m_rot keeps it spinning. A click stops the spin and
 * starts the up tween from the current angle, and onUpOver then plays the down tween. onTweenOver
 * shows the effect, starts the shake, calls m_callback and hides m_totalAnchor after m_delay
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System;
public class StarTween : MonoBehaviour {

	public TweenRotation m_rot;
	public TweenRotation m_upTween;
	public TweenRotation m_downTween;
	public float m_delay;
	public GameObject m_totalAnchor;
	public GameObject m_effect;
	public UITweenShake m_shake;
	public Action m_callback;
	// Use this for initialization
	void Awake () {
	
	}
	// Use this for initialization
	void Start () {
	}


	public void onShakeOver(){
		m_shake.transform.localPosition = Vector3.zero;
	}

	public void onTweenOver(){
		m_effect.SetActive(true);
		m_shake.ResetToBeginning();
		m_shake.Play(true);
		StartCoroutine(startDisapper());
	}

	private IEnumerator startDisapper(){
		// The callback fires at once, before the delay.
		if(m_callback != null){
			m_callback();
		}
		yield return new WaitForSeconds(m_delay);
		m_totalAnchor.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void OnEnable(){
		m_rot.enabled = true;
		m_effect.SetActive(false);
	}

	public void onClick(){
		m_rot.enabled = false;
		Vector3 rot = this.transform.localRotation.eulerAngles;
		// eulerAngles reports z in 0..360, so 350 becomes -10, and the up tween then starts from
		// -10 degrees.
		if( rot.z > 180){
			rot.z -= 360;
		}
		else if(rot.z < -180){
			rot.z += 360;
		}
		m_upTween.from = rot;
		m_upTween.ResetToBeginning();
		m_upTween.Play();
	}

	public void onUpOver(){
		m_downTween.ResetToBeginning();
		m_downTween.Play();
	}

	private void OnDisable(){
	}
}
