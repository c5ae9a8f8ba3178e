/*
 * Each time it is enabled, shows the finish text and target icon for the current stage's goal,
 * restarting their tweens and the background tween.
 */
using UnityEngine;

public class UIRainbow : MonoBehaviour {
	public GameObject[] m_finishText;
	public TweenMesh m_bgTween;
	public GameObject m_collect;
	public GameObject m_ice;
	public GameObject m_nut;
	public GameObject m_score;
	public GameObject m_clearChoco;
	void OnEnable() {
		for (int i = 0; i < m_finishText.Length; ++ i) {
			m_finishText[i].SetActive(false);
		}
		// Indexes the finish texts by the numeric value of the target, so the array needs an entry
		// for every target value.
		GameObject toShow = m_finishText[(int)GlobalVars.CurStageData.Target];
		toShow.SetActive(true);
		// Rewinds and replays every tween under the chosen text so that it animates from the start
		// on each enable.
		UITweener[] tweens = toShow.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweens.Length; ++ i) {
			tweens[i].ResetToBeginning();
			tweens[i].Play();
		}

		//bg
		m_bgTween.ResetToBeginning();
		m_bgTween.Play();

		// All target icons are hidden first so that only one stays visible.
		m_collect.SetActive(false);
		m_ice.SetActive(false);
		m_nut.SetActive(false);
		m_score.SetActive(false);
		m_clearChoco.SetActive(false);
		if (GlobalVars.CurStageData.Target == GameTarget.BringFruitDown) {
			m_nut.SetActive(true);
		} else if (GlobalVars.CurStageData.Target == GameTarget.ClearJelly) {
			m_ice.SetActive(true);
		} else if (GlobalVars.CurStageData.Target == GameTarget.Collect) {
			m_collect.SetActive(true);
		} else if (GlobalVars.CurStageData.Target == GameTarget.ClearChoco) {
			m_clearChoco.SetActive(true);
		} else {
			m_score.SetActive(true);
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
