/*
 * After m_delay, plays the tween and then loops forever, letting it run for m_playTime and
 * freezing it for m_pauseTime by toggling enabled, until stop halts all coroutines.
 */
using UnityEngine;
using System.Collections;

public class TweenPause : MonoBehaviour {
	public float m_delay;
	public float m_playTime;
	public float m_pauseTime;
	public UITweener m_tween;

	public void play(){
		StartCoroutine(startPlay());
	}
	public void stop(){
		StopAllCoroutines();
	}
	private IEnumerator startPlay(){
		yield return new WaitForSeconds(m_delay);
		
		m_tween.Play(true);
		while(true){
			yield return new WaitForSeconds(m_playTime);
			
			m_tween.enabled = false;
			yield return new WaitForSeconds(m_pauseTime);
			m_tween.enabled = true;
			
		}
	}
}
