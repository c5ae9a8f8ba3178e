/*
 * Singleton panel that unlocks the current stage by one of three routes: bronze keys counted from
 * friend key requests, a gold key bought with gold, or items collected through the search panel.
 * show reloads saved progress and blurs the game area once. When fully logged in, it also fetches
 * friend requests asynchronously, and a spinner replaces the bronze count until they arrive.
 * updateUI shows, for each route, either its unlock button or the button for getting more. Every
 * unlock saves the stage number, deletes saved progress, hides the panel and plays the door effect
 * before opening the stage info windows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class UIUnlockStage : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null outside this panel's lifetime.
	/// </summary>
	private static UIUnlockStage m_instance;
	
	public GameObject m_anchor;
	public ShowSimpleUIEffect m_tween;
	

	public UILabel m_bronzeNumText;
	public UILabel m_goldNumText;
	public UILabel m_itemNumText;
	public GameObject m_loading;
	public UIUnlockSearch m_searchPanel;
	public string m_textureName;
	
	public UILabel m_btnPrice;
	public UILabel m_coinNum;
	
	public UILabel m_facebookIcon;
	
	public GameObject m_buyKeyBtn;
	public GameObject m_loadingBtn;
	
	//解锁动画
	public GameObject m_doorEffect;
	public float m_doorEffectTime = 2.0f;
	
	public ShowSimpleUIEffect m_confirmTween;
	
	public UITexture m_texture;
	
	/// <summary>
	/// Index 0 is bronze, 1 is gold and 2 is items, in both arrays; after updateUI, only one button
	/// of each pair is active.
	/// </summary>
	public UIButton[] m_unlockBtns;
	public UIButton[] m_itemBtns;
	
	public FlyIcon m_flyIcon;
	
	public UILabel m_goldKeyPrice;
	
	//数据
	public int m_unlockGoldKeyNum = 1;
	/// <summary>
	/// updateUI compares the counts against these thresholds; the bronze threshold also caps the
	/// counted friend requests.
	/// </summary>
	public int m_unlockBronzeKeyNum = 3;
	
	public int m_unlockItemNum = 3;
	//数据
	private int m_itemNum;    //道具
	private int m_goldKeyNum; //金钥匙
	private int m_bronzeKeyNum;  //钥匙  从好友
	
	public bool m_isShow;

	public bool isShowedSign;   //判断是否已经模糊了界面
	
	public static UIUnlockStage Instance{
		get {return m_instance;}
	}
	
	// Use this for initialization
	void Awake () 
	{
		m_tween.CreateEffect();
		m_anchor.SetActive(false);
		m_searchPanel.gameObject.SetActive(false);
		
		m_instance = this;
		
		m_confirmTween.CreateEffect();
		m_confirmTween.gameObject.SetActive(false);
		m_flyIcon.gameObject.SetActive(false);
	}
	
	public void show()
	{
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().HideStoreAndMailBtn(false);
		m_isShow = true;
		// Reset so the bronze count reads 0 until the friend requests come back.
		m_bronzeKeyNum = 0;
		m_doorEffect.SetActive(false);
		showWithoutRequest();
		LoginManager.Instance.stopSyncUser();
		if (LoginManager.Instance.IsFullLogin)
		{
			SocialManager.Instance.CurrentPlatform.getFriendsRequest(onGetFriendsRequest);
			m_loading.SetActive(true);
			m_bronzeNumText.gameObject.SetActive(false);
			m_facebookIcon.text = Localization.Get("UiText_askhelp");
		}
		else
		{
			m_loading.SetActive(false);
			m_bronzeNumText.gameObject.SetActive(true);
			m_facebookIcon.text = Localization.Get("UiText_connect");
		}

        // When either check is enabled, a Utils helper restyles the bronze route's obtain button,
        // m_itemBtns[0].
        if (PayVerification.IsEnable() || ZalsaRixSDK.IsEnable())
        {
            Utils.SetFacebookToComingsoon(m_itemBtns[0], "Background", "Image", "sprite");
        }

	}
	
	private void onGetFriendsRequest()
	{
		List<SocialRequest> requests = new List<SocialRequest>();
		string tempStageNumString = GlobalVars.CurStageNum.ToString();
        LoginManager.Instance.refreshRequest();
		m_bronzeKeyNum = LoginManager.Instance.GiveKeyRequest.Count;
		// For example, five pending requests with a threshold of 3 count as 3, which shows 3/3 and
		// the bronze unlock button.
		m_bronzeKeyNum = Mathf.Min(m_unlockBronzeKeyNum, m_bronzeKeyNum);
		updateUI();
		m_loading.SetActive(false);
		m_bronzeNumText.gameObject.SetActive(true);
	}
	
	void OnDestroy()
	{
		m_instance = null;
	}
	
	//读数据保存
	void checkData()
	{
		//道具数目
		m_itemNum = 0;
		if(SaveDataInJson.Instance.HasKeyInt("unlockItemNumber"))
		{
			m_itemNum = SaveDataInJson.Instance.GetInt("unlockItemNumber");
		}
		
		//金钥匙到底解锁掉没有
		m_goldKeyNum = 0;
		// Only the key's presence matters; any stored value counts as one gold key.
		if (SaveDataInJson.Instance.HasKeyInt("buyGoldKey"))
		{
			m_goldKeyNum = 1;
		}
		
	}
	void updateUI()
	{
		m_coinNum.text = DataManager.Instance.Gold.ToString();
		
		//刷新解锁文字
		m_itemNumText.text = m_itemNum+"/"+m_unlockItemNum;
		m_bronzeNumText.text = m_bronzeKeyNum+"/"+m_unlockBronzeKeyNum;
		m_goldNumText.text = m_goldKeyNum+"/"+m_unlockGoldKeyNum;
		
		//花费钻石小洋钥匙按钮
		DataItem tmpItem = DataManager.Instance.getGoldKey(GlobalVars.CurStageNum.ToString());
		// Shows the gold key's price for the current stage; doBuyGoldKey checks the same price
		// against DataManager.Instance.Gold.
		m_btnPrice.text = tmpItem.m_coinPriceSafe.RealValue.ToString();
		
		//如果道具没有达到3个
		if (m_itemNum < m_unlockItemNum)
		{
			// Below the threshold a route shows its obtain button; at or above it, its unlock
			// button.
			m_unlockBtns[2].gameObject.SetActive(false);
			m_itemBtns[2].gameObject.SetActive(true);
		}
		else
		{
			m_unlockBtns[2].gameObject.SetActive(true);
			m_itemBtns[2].gameObject.SetActive(false);
		}
		
		//铜钥匙数量不够
		if (m_bronzeKeyNum < m_unlockBronzeKeyNum)
		{
			m_unlockBtns[0].gameObject.SetActive(false);
			m_itemBtns[0].gameObject.SetActive(true);
		}
		else
		{
			m_unlockBtns[0].gameObject.SetActive(true);
			m_itemBtns[0].gameObject.SetActive(false);
		}
		
		//金钥匙
		if (m_goldKeyNum < m_unlockGoldKeyNum)
		{
			m_unlockBtns[1].gameObject.SetActive(false);
			m_itemBtns[1].gameObject.SetActive(true);
		}
		else
		{
			m_unlockBtns[1].gameObject.SetActive(true);
			m_itemBtns[1].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// doBuyGoldKey also stores this as GlobalVars.OnCancelFunc; it rebuilds the panel without
	/// refetching friend requests. onHide releases the texture loaded here.
	/// </summary>
	private void showWithoutRequest()
	{
		Texture2D tmpTex = Resources.Load(m_textureName) as Texture2D;
		m_texture.mainTexture = tmpTex;
		
		m_anchor.SetActive(true);
		m_tween.ShowEffect();
		
		checkData();
		updateUI();
		m_confirmTween.gameObject.SetActive(false);
		
		// The flag stops BlurGameArea(true) from repeating when this runs again while the panel is
		// open; hide clears it.
		if (!isShowedSign)
		{
			CapsApplication.Singleton.BlurGameArea(true);
			isShowedSign = true;
		}
	}
	
	public void onClose()
	{
		// During gameplay, closing returns to the main scene instead of hiding the panel.
		if (GlobalVars.CurAppFlow == TAppFlow.Game)
		{
			CapsAppLaugher.Instance.changeSceneToMain(true);
		}
		else
		{
			hide();
			UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
		}
	}
	
	public void hide()
	{
		// The blur and the flag are reset at once, but the anchor goes inactive only when the hide
		// tween calls onHide.
		m_isShow = false;
		
		CapsApplication.Singleton.BlurGameArea(false);
		isShowedSign = false;
		
		m_tween.HideEffect(onHide);
	}
    void onHide()
	{
		m_anchor.SetActive(false);
		
		//清空贴图
		m_texture.mainTexture = null;
	}
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_loadingBtn.SetActive(LoginManager.Instance.IsInSyncUser);
		m_buyKeyBtn.SetActive(!LoginManager.Instance.IsInSyncUser);
	}
	
	private void onLogin(bool success)
	{
		// The label follows the login state even when login fails; only a successful login
		// refetches friend requests.
		m_facebookIcon.text = Localization.Get(LoginManager.Instance.IsFullLogin?"UiText_askhelp":"UiText_connect");
		if (success)
		{
			SocialManager.Instance.CurrentPlatform.getFriendsRequest(onGetFriendsRequest);
			m_loading.SetActive(true);
			m_bronzeNumText.gameObject.SetActive(false);
		}
	}
	public void onAskFriend()
	{
		if (LoginManager.Instance.IsFullLogin)
		{
			UIAskFriends.Instance.show(AskFriendType.key);
		}
		else 
		{
			LoginManager.Instance.manuLogin(string.Empty, onLogin, true);
		}
		hide();
		
	}
	
	private void startBuyGoldKey()
	{
		UIWait tmp = UIWindowManager.Singleton.GetUIWindow<UIWait>();
		// The wait screen stays up until onBuyGoldKey ends it; 30 seconds is passed to StartWait.
		tmp.StartWait(30f, Localization.Get("purchaseing"), null, null);
		// If not yet logged in, loginKii runs first; onGoldLogin then calls buyGoldKey for the
		// current stage.
		if (LoginManager.Instance.IsKiiLogin)
		{
			onGoldLogin(true);
		}
		else
		{
			LoginManager.Instance.loginKii(onGoldLogin);
		}
	}
	
	//无网络状态登陆成功
	private void onGoldLogin(bool success)
	{
		LoginManager.Instance.buyGoldKey(GlobalVars.CurStageNum, onBuyGoldKey);
	}
	
	//发送购买金钥匙信息
	private void onBuyGoldKey(bool success)
	{
		UIWait tmp = UIWindowManager.Singleton.GetUIWindow<UIWait>();
		tmp.EndWait();
		if (success)
		{
			// On success, the fail count drops by one, the confirm dialog closes, and the flying
			// icon finishes in onUnlockGold, which unlocks the stage. On failure, a one-button
			// message appears.
			PlayerModel.mInstance.AdjustFailCount(-1);
			m_confirmTween.HideEffect(onHideConfirm);
			m_flyIcon.m_finishCallback = onUnlockGold;
			m_flyIcon.startFly();
		}
		else
		{
			UIMessageBox tmpMessageBox = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
			tmpMessageBox.setBtnNumber (1);
			tmpMessageBox.SetString(Localization.Get("connect_Failure"));
			tmpMessageBox.ShowWindow();
		}
	}
	
	private void onSmsBuyGoldKey(object[] datas)
	{
		// The callback's data is ignored; the whole purchase runs again from the start.
		startBuyGoldKey();
	}
	
	public void doBuyGoldKey()
	{
		DataItem tmpItem = DataManager.Instance.getGoldKey(GlobalVars.CurStageNum.ToString());
		// For example, with a price of 1000 and 400 gold, the 600 shortfall is at most 690, so it
		// goes to the SMS panel when ZalsaRixSDK is enabled. With 200 gold, the purchase goes to
		// the store instead. Either way, this panel hides.
		if (DataManager.Instance.Gold >= tmpItem.m_coinPriceSafe.RealValue)
		{
			startBuyGoldKey();
		}
		else 
		{
			GlobalVars.OnPurchaseFunc = null;
			GlobalVars.OnCancelFunc = showWithoutRequest;
			//判断是否可以使用话费购买
			if (ZalsaRixSDK.IsEnable() &&
				(tmpItem.m_coinPriceSafe.RealValue - DataManager.Instance.Gold <= 690))
			{
				var CB = new UISmsGold.Callback(onSmsBuyGoldKey);
				UISmsGold.Instance.show(tmpItem.m_coinPriceSafe.RealValue - DataManager.Instance.Gold, 
					"goldKey", 1, CB);
			}
			else
			{
				UIStorePanel.Instance.show();
			}
			hide();
			
			
		}
	}
	
	public void onCancelBuy()
	{
		m_confirmTween.HideEffect(onHideConfirm);
	}
	
	private void onHideConfirm()
	{
		m_confirmTween.gameObject.SetActive(false);
	}
	
	public void onGoldKey()
	{
		m_goldKeyPrice.text = DataManager.Instance.getGoldKey(GlobalVars.CurStageNum.ToString()).m_coinPriceSafe.RealValue.ToString();
		m_confirmTween.gameObject.SetActive(true);
		m_confirmTween.ShowEffect();
	}
	
	public void onItem()
	{
		m_searchPanel.show(m_itemNum);
		hide();
	}
	
	public void onUnlockGold()
	{
		// Gold key and item unlocks clear the shared unlock data, while the bronze route only
		// marks its use as bronze.
		GlobalVars.m_unlockData.clear();
		unlock();
	}
	public void onUnlockItem()
	{
		GlobalVars.m_unlockData.clear();
		unlock();
	}
	public void onUnlockBronze()
	{
		GlobalVars.m_unlockData.m_useage = UnlockUseage.bronze;
		unlock();
	}
    IEnumerator startDoor()
	{
		// The door effect plays for m_doorEffectTime seconds. The stage then loads through
		// LoadStageData, unlike the search path's LoadUnlockStageData, and both stage info windows
		// open.
		m_doorEffect.SetActive(true);
		yield return new WaitForSeconds(m_doorEffectTime);
		m_doorEffect.SetActive(false);
		GlobalVars.CurStageData = StageData.CreateStageData();
		GlobalVars.CurStageData.LoadStageData(GlobalVars.CurStageNum);
		UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
		UIFriendStageInfo friendStageInfo=UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>();
		friendStageInfo.mCurrentStage = GlobalVars.CurStageNum;
		friendStageInfo.ShowWindow();
	}
	
	private void unlock()
	{
		// Deleting these keys means checkData reads zero items and no gold key afterwards, and the
		// search panel finds no cooldown.
		SaveDataInJson.Instance.SetInt("unlockStageNum", GlobalVars.CurStageNum);
		SaveDataInJson.Instance.DeleteKey("lastSearchTime", "ArkEncodingData");
		SaveDataInJson.Instance.DeleteKey("unlockItemNumber", "ArkEncodingData");
		SaveDataInJson.Instance.DeleteKey("buyGoldKey", "ArkEncodingData");
		hide();
		
		//进行解锁动画
		StartCoroutine(startDoor());
	}
}
