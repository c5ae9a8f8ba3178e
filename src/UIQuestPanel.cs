/*
 * Lists quests in slot arrays that share one index per quest. One overload shows the fixed quests
 * for a level with their saved completion state. The other shows live GameQuestCheck entries with
 * progress text, and pauses the game until hide() resumes it. Each quest count must not exceed the
 * lengths of the slot arrays.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIQuestPanel : MonoBehaviour {
	private static UIQuestPanel m_instance;
	public UILabel[] m_rewards;
	public GameObject[] m_finishAnchor;
	public GameObject[] m_rewardAnchor;

	public GameObject[] m_progressAnchor;
	public UILabel[] m_progressLabel;

	public UISprite[] m_detialIcons;
	public UILabel[] m_detialDes;

	public GameObject m_panelAnchor;
	public ShowSimpleUIEffect m_tween;
	private List<GameQuestCheck> m_list;

	public static UIQuestPanel Instance {
		get {
			return m_instance;
		}
	}
	private void Awake() {
		m_instance = this;
		m_panelAnchor.SetActive(false);
		m_tween.CreateEffect();
	}
	
	private void OnDestroy() {
		m_instance = null;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void show(int level) {
		m_panelAnchor.SetActive(true);
		m_tween.ShowEffect();
		// Looks up the level's quest group by index. Finished quests show the finish marker in
		// place of the reward.
		LevelQuestGroup g = DataManager.Instance.m_levelQuests.m_quests[level];
		for (int i = 0; i < g.m_quest.Length; ++ i) {
			LevelQuest quest = g.m_quest[i];
			m_detialIcons[i].spriteName = quest.m_icon;
			m_detialDes[i].text = quest.getDesText();
			if (GlobalVars.isLevelQuestFinish(level, i)) {
				m_finishAnchor[i].SetActive(true);
				m_rewardAnchor[i].SetActive(false);
			} else {
				m_finishAnchor[i].SetActive(false);
				m_rewardAnchor[i].SetActive(true);
			}
			m_rewards[i].text = quest.m_reward.ToString();
			// The level view has no live progress, so the progress slots are hidden.
			m_progressAnchor[i].SetActive(false);
		}
	}
	public void show(List<GameQuestCheck> l) {
		// Paused here and resumed in hide().
		GameLogic.Singleton.PauseGame();
		m_list = l;
		m_panelAnchor.SetActive(true);
		m_tween.ShowEffect();
		for (int i = 0; i < m_list.Count; ++ i) {
			GameQuestCheck c = m_list[i];
			m_detialIcons[i].spriteName = c.m_data.m_icon;
			m_detialDes[i].text = c.m_data.getDesText();
			m_rewards[i].text = c.m_data.m_reward.ToString();
			m_progressAnchor[i].SetActive(true);
		}
		refreshList();
	}

	private void refreshList() {
		for (int i = 0; i < m_list.Count; ++ i) {
			GameQuestCheck c = m_list[i];
			// State 1 means finished.
			if (c.m_state == 1) {
				m_finishAnchor[i].SetActive(true);
				m_rewardAnchor[i].SetActive(false);
			} else {
				m_finishAnchor[i].SetActive(false);
				m_rewardAnchor[i].SetActive(true);
			}
			m_progressLabel[i].text = c.getProgressText();
		}
	}

	public void hide() {
		m_list = null;
		// Resumes only if a GameLogic instance still exists.
		if (GameLogic.Singleton != null) {
			GameLogic.Singleton.ResumeGame();
		}
		// The anchor is deactivated only when the hide effect completes.
		m_tween.HideEffect(doHide);
	}

	private void doHide() {
		m_panelAnchor.SetActive(false);
	}
}
