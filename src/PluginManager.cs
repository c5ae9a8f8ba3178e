using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class IapProduct
{	
	public	string	m_id;
	public	string m_price;
}

[Serializable]
public class AdjustToken
{	
	public	string	m_id;
	public	string m_appToken;
	public	string m_androidToken;
}

public class PluginManager : MonoBehaviour 
{
	static PluginManager m_instance;
	public	IapProduct[]	m_iapProudcts;
	public string	m_hockeyAppidAndroid;
	public string	m_hockeyAppidIos;
	public	AdjustToken[]	m_adjustTokens;
	
	public	ZalsarixConfig[] m_zalsarixGoods;
	
	public	string	m_wxAppidForIOS;


	public	static	PluginManager	Instance
	{
		get
		{
			return m_instance;
		}
	}

	private	static	AndroidJavaClass	m_javaClass;
	public	static	AndroidJavaClass	JavaClass
	{
		get
		{
			if (m_javaClass == null)
			{
				m_javaClass	=	new AndroidJavaClass("com.ark.plugin.ArkPlugin");
			}
			
			return	m_javaClass;
		}
	}

	
	public	AdjustToken	getAdToken(string id)
	{
		for (int i = 0; i < m_adjustTokens.Length; ++i)
		{
			if (m_adjustTokens[i].m_id == id)
			{
				return	m_adjustTokens[i];
			}
		}	
		return	null;
	}

	
	public	static	void	crashResume(string appid)
	{
	}
	
	public	static	void	setOffsetTime()
	{
	}
	
	public	static	double	systemTime()
	{
		return	JavaClass.CallStatic<double>("getCpuTime");
	}
	
	public	static	string	SystemCountry
	{
		get
		{
			return	JavaClass.CallStatic<string>("getCountry");
		}
	}
	
	public	static	string	SystemLanguage
	{
		get
		{
			return	JavaClass.CallStatic<string>("getLanguage");
		}
	}

	
	public	void	getServerTime()
	{
		StartCoroutine(startGetServerTime());
	}
	
	IEnumerator	startGetServerTime()
	{
		string	url	=	ServerAddress.Url + "/Time/";
		WWW w = new WWW(url);
		yield return w;
		if (string.IsNullOrEmpty(w.error))
		{
			long t	=	long.Parse(w.text);
			LoginManager.Instance.setServerTime(t);
			LoginManager.Instance.NeedShowLocalTimeAlert = LoginManager.Instance.checkLocalTime() == false;
		}
		else
		{
			Debug.Log("get server time error " + w.error);
		}
	}
	
	bool	m_isPaid;
	public bool IsPaid
	{
		get
		{
			return m_isPaid;
		}
		set
		{
			if (m_isPaid != value)
			{
				m_isPaid = value;
			}
		}
	}
	
	bool	m_isChurned;
	public bool IsChurned
	{
		get
		{
			return m_isChurned;
		}
		set
		{
			if (m_isChurned != value)
			{
				m_isChurned = value;
			}
		}
	}


	bool	m_isGetInfo;
	bool	m_isQuestingInfo;

	public	int	m_maxFtueStage	= 56;
	public	bool IsTutorialFinish
	{
		get
		{
			return GlobalVars.CurStageNum >= m_maxFtueStage;
		}
	}
	
	void	Awake()
	{
		m_instance = this;
		crashResume(m_hockeyAppidAndroid);

		GooglePlayGames.PlayGamesPlatform.Activate();

#if UNITY_ANDROID
		if (LJSDK.IsEnable())
		{
			if (LJSDK.Singleton.getChannelLabel() == "360")
			{
				JavaClass.CallStatic("initWx", "YOUR_WX_APPID_360");
			}
			else if (LJSDK.Singleton.getChannelLabel() == "wandoujia")
			{
				JavaClass.CallStatic("initWx", "YOUR_WX_APPID_WANDOUJIA");
			}
			else if (LJSDK.Singleton.getChannelLabel() == "xiaomi")
			{
				JavaClass.CallStatic("initWx", "YOUR_WX_APPID_XIAOMI");
			}
			else 
			{
				Debug.LogError("Need to set WX appid for channel " + LJSDK.Singleton.getChannelLabel());
			}
		}
		else if (AlipaySDK.IsEnable())
		{
			JavaClass.CallStatic("initWx", "YOUR_WX_APPID_360");

		}
		else
		{
			JavaClass.CallStatic("initWx", m_wxAppidForIOS);
		}
#else
		JavaClass.CallStatic("initWx", m_wxAppidForIOS);
#endif
	}


	void	OnQuery(string error)
	{
		m_isQuestingInfo = false;
		if (string.IsNullOrEmpty(error))
		{
			m_isGetInfo = true;
		}
	}


	public	void	showArcIcon()
	{
	}
	
	public	void	onWxResult(string result)
	{
		if (result == "success")
		{
			
			AchiveState	dataState	=	DataManager.Instance.getAchivementState(AchievementType.weichat);
			dataState.m_target	=	1;
			dataState.refreshState(true);
			
			SaveDataInJson.Instance.SetString("wxTime", LoginManager.Instance.ServerTime.ToString());
			
			if (UIAchivePanel.Instance.IsShow)
			{
				UIAchivePanel.Instance.refresh();
			}
			
			LogUploader.Instance ().NewWXLog ();
		}
		else
		{
			UIMessageBox	messagebox	=	UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
			messagebox.SetString(Localization.Get("WeChatShare_failed"));

			messagebox.setBtnNumber(1);
			messagebox.ShowWindow();
		}
	}
	
	public string getProductPrice (string id) 
	{
		for (int i = 0; i < m_iapProudcts.Length; ++i)
		{
			if (id == m_iapProudcts[i].m_id)
			{
			}
		}	
		return	string.Empty;
	}
	
	void	shareToWx360(bool isSuccess)
	{
		if (isSuccess)
		{
			JavaClass.CallStatic ("shareToWx", Localization.Get("360ShareTitle"), Localization.Get("360Share1"), Localization.Get("wx_image_url"));
		}
	}
	
	public void shareToWX () 
	{
		GA.API.Design.NewEvent("WXShareAttempt", 1f);
		
		if (LJSDK.IsEnable() && LJSDK.Singleton.getChannelLabel() == "360")
		{
			if (LJSDK.IsLogin)
			{
				shareToWx360(true);

			}
			else
			{
				LJSDK.Singleton.OnLoginCallback	= shareToWx360;
				LJSDK.Singleton.Login(string.Empty);
			}
		}
		else
		{
        	JavaClass.CallStatic ("shareToWx", string.Empty, Localization.Get("wx_image_url"));
		}   
	}
	
	public void onCunsumeSuccess(string id)
	{
		CapsAppLaugher.Instance.mApp.addMoney(id, false, true);
	}
	
	public void giveCunsumeItem()
	{
		for (int i = 0; i < m_iapProudcts.Length; ++i)
		{
			string	proId	=	m_iapProudcts[i].m_id;
			if (PlayerPrefs.HasKey(proId))
			{
				int	num	=	PlayerPrefs.GetInt(proId);
				for (int j = 0; j < num; ++j)
				{
					CapsAppLaugher.Instance.mApp.addMoney(proId, false, true);
				}
			}
			
			PlayerPrefs.DeleteKey(proId);
		}
	}
	
	public void onPurchaseFinish(string state)
	{
		if (state == "cancel")
		{
			GlobalVars.PurchaseCancel = true;
		}
		else if (state == "error")
		{
			GlobalVars.PurchaseFailed = true;
		}
		else
		{
			CapsAppLaugher.Instance.mApp.addMoney(state, true, true);
		}
	}

	public void loginGoogleGame(System.Action<bool> callback)
	{
		Social.localUser.Authenticate(callback);
	}
	
	public void logoutGoogleGame()
	{
		((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
	}

	public	void	submitLeaderBoard()
	{
		long	totalScore	=	0;
		for (int i = 0; i < GlobalVars.StageScoreArray.Length; ++i)
		{
			totalScore	+=	GlobalVars.StageScoreArray[i];
		}

		GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(totalScore, "YOUR_LEADERBOARD_ID", null);
	}

	public	void	showGoogleLeaderBoard()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
	}

	public	bool	isGoogleGameLogin()
	{
		return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
	}
	
	void Start()
	{
		m_isPaid = false;
		m_isChurned = false;

		if (SaveDataInJson.Instance.HasKeyInt("PurchaseInTotal"))
		{
			int totalCost	=	SaveDataInJson.Instance.GetInt("PurchaseInTotal");
			m_isPaid = true;

		}
		if (SaveDataInJson.Instance.HasKeyInt("lastPlayTime"))
		{
			string strTime	=	SaveDataInJson.Instance.GetString("lastPlayTime");
			DateTime	lastTime	=	DateTime.Parse(strTime);
			DateTime	now	=	DateTime.Now;
			TimeSpan	ts	=	now - lastTime;
			if (ts.TotalSeconds > 10 * 60 * 60)
			{
				m_isChurned	= true;
			}
		}
		SaveDataInJson.Instance.SetString("lastPlayTime", System.DateTime.Now.ToString());
		
#if UNITY_IPHONE
		setGameThriveTag(IsPaid, IsChurned);
#elif UNITY_ANDROID
		setGameThriveTag(IsPaid, IsChurned);
#else
		
#endif
	}
	
	void	handleNotification(string message, Dictionary<string, object> data, bool isActive)
	{
	}
	
	private	void	setGameThriveTag(bool isPaid, bool isChurned)
	{
	}
	
	public	void	ToTrackStage(string key, string tokenIOS, string tokenAndroid, int trackStage)
	{
		Dictionary<string, string>	dic	=	new Dictionary<string, string>();
		if (trackStage != 10)
		{
			dic["name"]	=	LoginManager.Instance.UserName;
		}
		else
		{
		}

		if (trackStage == GlobalVars.CurStageNum && !SaveDataInJson.Instance.HasKeyInt(key))
		{
			SaveDataInJson.Instance.SetInt(key, 1);
		}
	}
	
	public	void	trackRegister(string userName)
	{
		Dictionary<string, string>	dic	=	new Dictionary<string, string>();
		dic["name"]	=	userName;
	}
	
	public	void	trackRevenue(string product, double cents)
	{
		Dictionary<string, string>	dic	=	new Dictionary<string, string>();
		dic["product"]	=	product;
	}
	
	public	void	trackTutorialEnd()
	{	
		if (!SaveDataInJson.Instance.HasKeyInt("adjust_track_tutorial"))
		{
			Dictionary<string, string>	dic	=	new Dictionary<string, string>();
			SaveDataInJson.Instance.SetInt("adjust_track_tutorial", 1);
		}
	}
	
	public	void	showAd(string id)
	{
	}
	
	void	OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveDataInJson.Instance.SetString("lastPlayTime", System.DateTime.Now.ToString());
		}
		else
		{
			if (SaveDataInJson.Instance.HasKeyInt("lastPlayTime"))
			{
				string strTime	=	SaveDataInJson.Instance.GetString("lastPlayTime");
				DateTime	lastTime	=	DateTime.Parse(strTime);
				DateTime	now	=	DateTime.Now;
				TimeSpan	ts	=	now - lastTime;
				m_isChurned	= ts.TotalSeconds > 10 * 60 * 60;
			}
			else
			{
				SaveDataInJson.Instance.SetString("lastPlayTime", System.DateTime.Now.ToString());
			}
			
			string	lastPlayTime	= SaveDataInJson.Instance.GetString("lastPlayTime");
			if (lastPlayTime != null)
			{
				DateTime	lastTime	=	DateTime.Parse(lastPlayTime);
				DateTime	now	=	DateTime.Now;
				TimeSpan	ts	=	now - lastTime;
				IsChurned = ts.TotalSeconds > 10 * 60 * 60;
			}
		}
	}

	void	OnDestroy()
	{
		m_instance = null;
	}
}
