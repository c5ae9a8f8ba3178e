using UnityEngine;

/// <summary>
/// Offers the stage again after it was given up (or replayed after a win): the stage, the hearts
/// left and the stage's quests. Retry takes a heart, as the stage info's play does (not during the
/// VIP unlimited hour), and restarts the stage in place; without a heart only the way back to the
/// map remains.
/// </summary>
public class UIRetry : UIWindow
{
    private UILabel m_stageNum;
    private UILabel m_hearts;
    private GameObject m_retryBtn;
    private UIRetryQuest m_quest;
    private GameObject[] m_questSlots = new GameObject[3];

    /// <summary>
    /// True while the retry window of this scene is up.
    /// </summary>
    public static bool IsShow()
    {
        UIRetry retry = UIWindowManager.Singleton.GetUIWindow<UIRetry>();
        return retry != null && retry.Visible;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        m_stageNum = GetChildComponent<UILabel>("RetryStageNum");
        m_hearts = GetChildComponent<UILabel>("RetryHearts");
        m_retryBtn = GetChildComponent<Transform>("RetryBtn").gameObject;

        m_quest = GetChildComponent<UIRetryQuest>("RetryQuest");
        m_quest.m_icons = new UISprite[3];
        m_quest.m_des = new UILabel[3];
        m_quest.m_rewards = new UILabel[3];
        m_quest.m_rewardAnchor = new GameObject[3];
        m_quest.m_finishAnchor = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_questSlots[i] = GetChildComponent<Transform>("RetryQuest" + i).gameObject;
            m_quest.m_icons[i] = GetChildComponent<UISprite>("RetryQuestIcon" + i);
            m_quest.m_des[i] = GetChildComponent<UILabel>("RetryQuestDes" + i);
            m_quest.m_rewards[i] = GetChildComponent<UILabel>("RetryQuestReward" + i);
            m_quest.m_rewardAnchor[i] = GetChildComponent<Transform>("RetryQuestRewardAnchor" + i).gameObject;
            m_quest.m_finishAnchor[i] = GetChildComponent<Transform>("RetryQuestFinish" + i).gameObject;
        }

        AddChildComponentMouseClick("RetryBtn", OnRetryClicked);
        AddChildComponentMouseClick("RetryCloseBtn", OnCloseClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        m_stageNum.text = string.Format(Localization.Get("Retry_Stage"), GlobalVars.CurStageNum);
        m_hearts.text = string.Format(Localization.Get("Retry_Hearts"), GlobalVars.HeartCount);
        m_retryBtn.SetActive(GlobalVars.HeartCount > 0 || VIP.Singleton.IsHeartUnlimited());
        int quests = GameQuestHandler.Instance.CheckList.Count;
        for (int i = 0; i < 3; i++)
        {
            m_questSlots[i].SetActive(i < quests);
        }
        m_quest.setup();
    }

    public void OnRetryClicked()
    {
        if (!VIP.Singleton.IsHeartUnlimited())
        {
            if (GlobalVars.HeartCount <= 0)
            {
                return;
            }
            // The refill clock only runs below the maximum, so it starts with the first heart spent.
            if (GlobalVars.HeartCount >= GlobalVars.MaxHeartCount)
            {
                GlobalVars.GetHeartTime = LoginManager.Instance.ServerTime;
                SaveDataInJson.Instance.SetString(Constants.GetHeartTimeData, GlobalVars.GetHeartTime.ToString());
            }
            GlobalVars.HeartCount--;
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }
        GlobalVars.m_isWinNewLevel = GlobalVars.CurStageNum == GlobalVars.AvailabeStageCount && GlobalVars.AvailabeStageCount <= GlobalVars.TotalStageCount;
        HideWindow();
        GameLogic.Singleton.Retry();
    }

    public void OnCloseClicked()
    {
        HideWindow();
        CapsAppLaugher.Instance.changeSceneToMain();
    }
}
