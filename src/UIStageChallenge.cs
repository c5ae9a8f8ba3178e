/*
 * Shows the quest stars and rewards for one level. Each finished quest lights its star and hides
 * its reward. Each unfinished quest shows a dark star and its reward amount.
 */
using UnityEngine;

public class UIStageChallenge : MonoBehaviour {

    public GameObject[] m_stars;
    public GameObject[] m_darkStars;
    public UILabel[] m_rewards;
    public GameObject[] m_finishAnchor;
    public GameObject[] m_rewardAnchor;
	
    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// The star, dark star, reward and reward anchor arrays are indexed by quest number, so each
    /// needs at least as many entries as the level has quests.
    /// </summary>
    public void setup(int level)
    {
        LevelQuestGroup lqg = DataManager.Instance.m_levelQuests.m_quests[level];
        for (int i = 0; i < lqg.m_quest.Length; i++)
        {
            LevelQuest lq = lqg.m_quest[i];

            if (GlobalVars.isLevelQuestFinish(level, i))
            {
                m_stars[i].SetActive(true);
                m_darkStars[i].SetActive(false);
                m_rewardAnchor[i].SetActive(false);
            }
            else
            {
                m_stars[i].SetActive(false);
                m_darkStars[i].SetActive(true);
                m_rewardAnchor[i].SetActive(true);
            }

            m_rewards[i].text = lq.m_reward.ToString();
        }
    }

    public void onClickOpenDetial()
    {
        // The quest panel gets the current stage as a zero-based index.
        UIQuestPanel.Instance.show(GlobalVars.CurStageNum-1);
    }
}
