/*
 * Fills quest slots from the handler's current check list, marking each as finished or still
 * offering its reward.
 */
using UnityEngine;

public class UIRetryQuest : MonoBehaviour {
	public UISprite[] m_icons;
	public UILabel[] m_des;
	public UILabel[] m_rewards;
	public GameObject[] m_rewardAnchor;
	public GameObject[] m_finishAnchor;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setup() {
		// Slots are filled by list index, so the list must not be longer than any slot array.
		for (int i = 0; i < GameQuestHandler.Instance.CheckList.Count; ++ i) {
			GameQuestCheck c = GameQuestHandler.Instance.CheckList[i];
			m_icons[i].spriteName = c.m_data.m_icon;
			m_des[i].text = c.m_data.getDesText();
			// State 1 shows the finish marker and hides the reward, and any other state shows the
			// reward.
			m_rewardAnchor[i].SetActive(c.m_state != 1);
			m_finishAnchor[i].SetActive(c.m_state == 1);
			m_rewards[i].text = c.m_data.m_reward.ToString();
		}
	}
}
