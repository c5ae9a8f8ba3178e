/*
 * Builds a per-stage friend leaderboard window plus a VIP panel. OnCreate caches child widgets
 * once. Each OnShow clears old rows, shows the login or me button by login state, requests
 * friends' level data and refreshes the VIP panel. The data callback merges friend scores stored
 * under mCurrentStage - 1 with the player's own score, sorts them and builds grid modules, keeping
 * the player's module and the count of rows after it for OnClickMeBtn.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFriendStageInfo : UIWindow
{
	public GameObject	m_listDrag;
	private Vector3		mInitScrollPos;
	private List<UIFriendScoreModule>	mFriends = new List<UIFriendScoreModule>();
	
	//ui
	private UIGrid		mGrid;
	private int			mModuleWidth = 200;
	
	private GameObject	mHeadPrefab;
	
	public int			mCurrentStage;
	
	private UIButton	mLoginBtn;
	private UIButton	mMeBtn;
	private UIScrollView mScroll;

	/// <summary>
	/// This flag guards OnGetFriendsLevelData so the rows are built only once per OnShow.
	/// </summary>
	private bool		mHasSetFriendInfo;
	
	/// <summary>
	/// Number of rows placed after the player's own row, counted while the list is built.
	/// </summary>
	private int			mFriendCountAfterMe;

	private Transform	mLoadingLabel;
	private Transform	mMeModule;
    
    // VIP
    private Transform   m_vipRoot;
    private UILabel       m_vipTitle;
    private UILabel       m_vipDesc;
    private UILabel    m_vipPrice;
    private UIButton    m_vipBuyBtn;
    private UIButton    m_vipUpgradeBtn;

    // Normal
    private Transform   m_normalRoot;
    private Transform   m_Root;

	public override void OnCreate()
	{
		base.OnCreate();

		mGrid = GetChildComponent<UIGrid>("grid");
		
		mLoginBtn = GetChildComponent<UIButton>("LoginBtn");
		EventDelegate.Set(mLoginBtn.onClick, OnClickLoginBtn);
		
		mMeBtn = GetChildComponent<UIButton>("MeBtn");
		EventDelegate.Set(mMeBtn.onClick, OnClickMeBtn);
		
		mScroll = GetChildComponent<UIScrollView>("list");
		mInitScrollPos = mScroll.transform.localPosition;
		
		
		mLoadingLabel = GetChildComponent<Transform>("loading");
		
		m_listDrag = UIToolkits.FindChild(mUIObject.transform, "list_drag").gameObject;

        m_vipRoot = GetChildComponent<Transform>("VIPRoot");
        m_vipTitle = GetChildComponent<UILabel>("VIPTitle");
        m_vipDesc = GetChildComponent<UILabel>("VIPDesc");
        m_vipPrice = GetChildComponent<UILabel>("VIPPrice");
        m_vipBuyBtn = GetChildComponent<UIButton>("VIPBuyBtn");
        m_vipUpgradeBtn = GetChildComponent<UIButton>("VIPUpgradeBtn");

        m_normalRoot = GetChildComponent<Transform>("NormalRoot");
        m_Root = GetChildComponent<Transform>("effect");

        AddChildComponentMouseClick("VIPBuyBtn", OnClickVIPButton);
        AddChildComponentMouseClick("VIPUpgradeBtn", OnClickVIPButton);
	}

	//每次打开界面都会被调用
	public override void OnShow()
	{
		base.OnShow();

        {
            m_normalRoot.gameObject.SetActive(true);
        }

		LoginManager.Instance.checkDay();
		
		// Resets the build state and destroys previous rows so the next data callback starts from
		// an empty grid.
		mFriendCountAfterMe = 0;
		mSetMe = false;
		mFriends.Clear();
		for (int i = 0; i < mGrid.transform.childCount; ++i)
		{
			Destroy(mGrid.transform.GetChild(i).gameObject);
		}
		mHasSetFriendInfo = false;
		
		bool is_login = LoginManager.Instance.IsFullLogin;
        mLoginBtn.gameObject.SetActive(!is_login);
        mMeBtn.gameObject.SetActive(is_login);
        mLoadingLabel.gameObject.SetActive(is_login);
		if(is_login)
        {
			LoginManager.Instance.getFriendsLevelData(mCurrentStage, OnGetFriendsLevelData);
		}
		if (PayVerification.IsEnable())
        {
            Utils.SetFacebookToComingsoon(mLoginBtn, "Background", "Facebook", "Namefacebook");
		}

        refreshVIP();
	}
	
	private void OnClickLoginBtn()
	{
		Debug.Log("OnClickLoginBtn");

		LoginManager.Instance.manuLogin("",OnLoginFinish,true);
	}
	private void OnLoginFinish(bool is_successful)
	{
		if (!is_successful)
		{
			Debug.Log("login fail");
		}

		else {

					// On success the game flow returns to the main scene; otherwise the stage info
					// window and this one are closed.
					if (GlobalVars.CurAppFlow == TAppFlow.Game )
						CapsAppLaugher.Instance.changeSceneToMain (true);
					else {
						UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().OnCloseClicked();
						HideWindow();
					}
		}
	}
	
	private void OnClickMeBtn()
	{
		if (mMeModule!=null)
		{
			if (mFriends.Count <= 3)
			{
				return;
			}
			// Moving by the negative of the current position returns the list to its origin before
			// offsetting to the player's row, using the same -140 vertical offset that
			// OnGetFriendsLevelData applies.
			mScroll.MoveRelative(-mScroll.transform.localPosition);
			// With fewer than two rows after the player, the target shifts by (2 - n) *
			// mModuleWidth; for example, one row after gives an extra 200 and none gives 400.
			if (mFriendCountAfterMe <2)
			{
				mScroll.MoveRelative(-mMeModule.localPosition + new Vector3((2 - mFriendCountAfterMe) * mModuleWidth, -140f)); 
			}
			else
			{
				mScroll.MoveRelative(-mMeModule.localPosition + new Vector3(0f, -140f));
			}
		}
	}

	private bool mSetMe = false; 

	public override void OnHide()
	{
		base.OnHide();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if (uiWindowState != UIWindowStateEnum.Show) 
		{
			return;
		}
	}

	
	public void OnGetFriendsLevelData()
	{
		// The scroll reset runs before the guard, so repeat callbacks still snap the list back.
		mScroll.MoveRelative(-mScroll.transform.localPosition+new Vector3(0f, -140f));
		if (mHasSetFriendInfo)
		{
			return;
		}
		mLoadingLabel.gameObject.SetActive(false);
		mHasSetFriendInfo = true;
		
		List<KeyValuePair<string, int>> allFriends = new List<KeyValuePair<string, int>>();
		foreach (string id in LoginManager.Instance.SocialFriends.Keys)
		{
			if (LoginManager.Instance.SocialFriends[id].m_levelDict.ContainsKey(mCurrentStage - 1))
			{
				allFriends.Add(new KeyValuePair<string, int>(id, LoginManager.Instance.SocialFriends[id].m_levelDict[mCurrentStage - 1].m_score));
			}
		}
		// The player's entry is added only with a positive saved score, under a sentinel key that
		// the build loop below checks to tell it apart from friend ids.
		if (GlobalVars.StageScoreArray[mCurrentStage-1]>0)//有成绩
		{
			allFriends.Add(new KeyValuePair<string, int>("\n[myself]\n", GlobalVars.StageScoreArray[mCurrentStage-1]));
		}
		// Sorts by descending score: with a=300 and b=500 the comparison returns 200, so b comes
		// first. List.Sort gives equal scores no guaranteed order.
		allFriends.Sort((KeyValuePair<string, int> a, KeyValuePair<string, int> b) => {
			return b.Value - a.Value;
		});

		for (int i = 0; i < allFriends.Count; ++i)
		{
			// The count happens before this row is built, so the player's own row isn't counted
			// and every later row is.
			if (mSetMe)
			{
				++ mFriendCountAfterMe;
			}
			
			UIFriendScoreModule module = UIFriendScoreModule.Create();
			if (i==allFriends.Count-1)
			{
				module.RemoveLine();
			}
			if (allFriends[i].Key != "\n[myself]\n")
			{
				module.SetData(LoginManager.Instance.SocialFriends[allFriends[i].Key], i + 1, allFriends[i].Value);
			}
			else
			{
				mMeModule = module.transform;
				// The player's row gets rank i + 1 and GlobalVars.CurStageNum as its second value
				// instead of a score.
				module.SetData(i + 1, GlobalVars.CurStageNum);
				mSetMe = true;
			}
			module.transform.parent = mGrid.transform;
			module.transform.localPosition = Vector3.zero;
			module.transform.localScale = new Vector3(1f, 1f, 1f);
			mFriends.Add(module);
		}
		
		mGrid.repositionNow = true;
	}
	
	public void refreshVIP()
	{
		if (ZalsaRixSDK.IsEnable())
		{
			m_normalRoot.gameObject.SetActive(false);
			int current_level = VIP.Singleton.GetCurrentLevel();

			// vip info
			m_vipRoot.gameObject.SetActive(true);
			m_vipTitle.text = VIP.GetTitleOfLevel(current_level);
			m_vipDesc.text = VIP.GetDescAboutGameStartAward(current_level);
            m_vipPrice.text = string.Format(Localization.Get("VipPrice"), VIP.Singleton.GetUpgradePrice(current_level + 1));

            // Level 0 shows Buy, levels between 0 and the max show Upgrade, and any level at or
            // above the max hides the effect root and closes the window.
            if (current_level == 0)
			{
				m_vipUpgradeBtn.gameObject.SetActive(false);
				m_vipBuyBtn.gameObject.SetActive(true);
			}
			else if (current_level > 0 && current_level < VIP.GetMaxLevel().level)
			{
				m_vipUpgradeBtn.gameObject.SetActive(true);
				m_vipBuyBtn.gameObject.SetActive(false);
			}
			else 
			{
                m_Root.gameObject.SetActive(false);
                HideWindow(); //关闭
			}
		}
		else
		{
			m_normalRoot.gameObject.SetActive(true);
			m_vipRoot.gameObject.SetActive(false);
		}
	}

	public void OnClickVIPButton() 
	{
		VIP.Singleton.OperationUpgrade(OnUpgradeResult);
		return;
	}

	private void OnUpgradeResult(bool result)
	{
        if (result)
        {
            VIP.Singleton.OnUpgradeSuccess();
            // After a successful upgrade the panel is redrawn for the new level, which closes the
            // window once the max is reached.
            refreshVIP();
        }
        return;
	}
}
