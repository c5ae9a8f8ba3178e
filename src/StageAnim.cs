/*
 * Runs a two-step scale animation for one stage button: play records the level and starts the hide
 * tween, onHide starts the show tween and refreshes that level's map button, and onShow switches
 * both tweens off.
 */
using UnityEngine;

public class StageAnim : MonoBehaviour {

	public TweenScale m_hide;
	public TweenScale m_show;

	private int m_level;

	// Use this for initialization
	void Awake () {
		m_hide.enabled = false;
		m_show.enabled = false;
	}

	public void play(int level){
		m_level = level;
		m_hide.ResetToBeginning();
		m_hide.Play();
	}

	public void onHide(){
		m_show.ResetToBeginning();
		m_show.Play();
		MapController.Instance.Map.RefreshButton (
			MapController.Instance.m_stageBtns[m_level],m_level,false, true);
	}

	public void onShow(){
		m_hide.enabled = false;
		m_show.enabled = false;
	}
}
