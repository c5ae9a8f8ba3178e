/*
 * Fills one row of a stage leaderboard from a prefab: name, rank, score, head picture and a
 * give-heart status. Create loads the prefab and runs Init, which must come before SetData because
 * Init caches the button, the status sprite and the giving indicator. Giving a heart shows the
 * indicator until the login manager calls back, and then the status is recomputed.
 */
using UnityEngine;

public class UIFriendScoreModule : ModuleBase
{
    private bool mIsExpand;
	private UIButton mGiveHeartBtn;
	private UISprite mAlreadyGave;
	private SocialUser mSocialUser;
	private Transform mGiving;
	private UIForwardEvents m_uiEvent;
    public static UIFriendScoreModule Create(MonoBehaviour owner = null)
    {
        var go = Utils.CreateGO("UIFriendScoreModule");
        var module = go.AddComponent<UIFriendScoreModule>();
        module.Init();
        return module;
    }

    public override void Init()
    {
        mGiveHeartBtn = GetChildComponent<UIButton>("status_btn");
        EventDelegate.Set(mGiveHeartBtn.onClick, OnClickGiveHeartBtn);
        mAlreadyGave = GetChildComponent<UISprite>("already_give");
        mGiving = GetChildComponent<Transform>("giving");
		mGiving.gameObject.SetActive(false);

		// Forwards the status button's events to the stage info window's m_listDrag, so that
		// window must already exist.
		m_uiEvent = GetChildComponent<UIForwardEvents>("status_btn");
		m_uiEvent.target = UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().m_listDrag;
    }

    public void SetData(SocialUser friend, int index, int score)
    {
		mSocialUser = friend;

        SetName(friend.Name);
        SetIndex(index);
        SetScore(score);
        SetStatus(friend);
        friend.attachIcon(SetIconCallback);
    }

    /// <summary>
    /// Row for the local player. Stage is 1-based, so stage 1 reads StageScoreArray[0], and the
    /// null status hides both heart controls.
    /// </summary>
    public void SetData(int index, int stage)
    {
        SetName(LoginManager.Instance.DisplayName);
        SetIndex(index);
        SetScore(GlobalVars.StageScoreArray[stage - 1]);
        SetStatus(null);
        LoginManager.Instance.GetMySelfHeadPhoto(SetIconCallback);
    }

    private void SetName(string name)
    {
        UI_Extensions.Text(GetChildComponent<UILabel>("name"), name);
    }

    private void SetIndex(int index)
    {
        UI_Extensions.Text(GetChildComponent<UILabel>("index_number"), index.ToString());
    }

    private void SetScore(int score)
    {
        UI_Extensions.Text(GetChildComponent<UILabel>("score_number"), score.ToString());
    }

    /// <summary>
    /// Any failure while setting the texture, such as a missing head child, is swallowed.
    /// </summary>
    private void SetIconCallback(Texture2D head_icon)
    {
        try
        {
            GetChildComponent<UITexture>("head").mainTexture = head_icon;
        }
        catch (System.Exception)
        {
        }

    }

    private void SetStatus(SocialUser user)
    {
		mGiving.gameObject.SetActive(false);
        if (user == null)
        {
            mGiveHeartBtn.gameObject.SetActive(false);
            mAlreadyGave.gameObject.SetActive(false);
        }
        else
        {
            // Exactly one of the give button and the already-gave sprite is shown, depending on
            // whether a heart can be given now.
            var is_enable = LoginManager.Instance.canGiveToFriend(user);
            mGiveHeartBtn.gameObject.SetActive(is_enable);
            mAlreadyGave.gameObject.SetActive(!is_enable);
        }
    }

	public void RemoveLine()
	{
		Destroy(GetChildComponent<UISprite>("board").gameObject) ;
	}
    public void OnClickStatusBtn()
    {
    }

    public void OnClickGiveHeartBtn()
    {
        // The button stays hidden and the indicator shown until OnGiveHeartFinish, which refreshes
        // the status whether or not the gift succeeded.
        LoginManager.Instance.giveHeart(mSocialUser, OnGiveHeartFinish);
		mGiving.gameObject.SetActive(true);
		mGiveHeartBtn.gameObject.SetActive(false);
    }
    public void OnGiveHeartFinish(bool success, System.Collections.Generic.List<SocialUser> users)
    {
        SetStatus(mSocialUser);
    }
}
