/*
 * Renders one achievement row and handles claiming its reward. A state above zero means claimable,
 * zero means not yet earned, and below zero means collected. setup picks the group's last tier
 * once the achievement is collected, or otherwise the tier for the current archive level, and
 * styles the row to match. A click on a claimable row sends the claim through LoginManager behind
 * a wait screen. onReceiveAchive then redraws the row, chooses where the reward icon flies, and
 * reports the result to the panel.
 */
using UnityEngine;

public class UIAchiveCell : MonoBehaviour {
	public UILabel m_title;
	public UILabel m_progress;
	public UILabel m_des;
	public UISprite m_rewardIcon;
	public UILabel m_rewardNum;
	public GameObject m_facebookBtn;
	public GameObject m_readyIcon;
	public GameObject m_collectedIcon;
	public UISprite m_bg;
	public GameObject m_wxBtn;
	public GameObject m_hand;


	public Color m_normalColor;
	public Color m_readyColor;
	public UIButton m_btn;

	private AchiveState m_state;
	public UIForwardEvents m_forwardEvent;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onClick(){
		// Only claimable rows respond to a click.
		if(m_state.m_state > 0){

			if(m_state.m_type == AchievementType.weichat){
				// A WeChat reward is refused with a message while hearts are already at the
				// maximum.
				if(GlobalVars.HeartCount >= GlobalVars.MaxHeartCount){
					UIMessageBox mb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
					mb.SetString(Localization.Get("WeChatShare"));
					mb.setBtnNumber(1);
					mb.ShowWindow();
					return;
				}
			}
			// Heart count refreshes are blocked while the claim is pending; a failed claim clears
			// the block again below.
			UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = true;
			LoginManager.Instance.updateArchive((int)m_state.m_type,LoginManager.Instance.getArchiveLevel((int)m_state.m_type),onReceiveAchive);

			UIWait w = UIWindowManager.Singleton.GetUIWindow<UIWait>();
			w.StartWait(-1,Localization.Get("login_wating"),null,null);
			m_hand.gameObject.SetActive(false);
		}
	}

	public void onReceiveAchive(bool success){
		if(success){
			setup(m_state.m_type);
			//award collected
			Transform dist = UIAchivePanel.Instance.m_moonPos;
		
			if(m_state.m_type == AchievementType.weichat){
				dist = UIAchivePanel.Instance.m_heartPos;
			}
			else if(m_rewardIcon.spriteName != "moon"){
				dist = UIAchivePanel.Instance.m_coinPos;
			}
			else if(m_rewardIcon.spriteName == "moon" && Utils.GetPlayerPrefs("MoonScrapFTUE") == 0){
				if(UIWindowManager.Singleton.GetUIWindow<UIMoonScrapFTUE>() == null)
	                UIWindowManager.Singleton.CreateWindow<UIMoonScrapFTUE>(UIWindowManager.Anchor.Center, false, true);
				UIWindowManager.Singleton.GetUIWindow<UIMoonScrapFTUE>().ShowWindow();
				Utils.SetPlayerPerfs("MoonScrapFTUE",1);
			}
			UIAchivePanel.Instance.fly(m_rewardIcon.transform,dist,m_rewardIcon.spriteName);
		}
		else{
			UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = false;
		}
		UIAchivePanel.Instance.onReceiveAchive(success);
	}

	public void onClickWX(){
		PluginManager.Instance.shareToWX();
		m_hand.gameObject.SetActive(false);
	}
	public void onClickFacebook(){
		LoginManager.Instance.manuLogin(string.Empty, new System.Action<bool>(onLogin),false);
		m_hand.gameObject.SetActive(false);
	}
	void onLogin(bool success){
		UIAchivePanel.Instance.resortDisplay();
		UIAchivePanel.Instance.onReceiveAchive(success);
	}

	/// <summary>
	/// Keeps the atlas sprite's aspect at the current height: height 60 with a 120x80 sprite gives
	/// rate 0.667, so the width becomes 90.
	/// </summary>
	private void changeSpriteSize(){
		float targetHeight = m_rewardIcon.height;
		UISpriteData s = m_rewardIcon.GetAtlasSprite();
		float rate = (float)s.height / (float)s.width;
		m_rewardIcon.width = (int)(targetHeight / rate);
	}

	public void setup(AchievementType type){
		m_readyIcon.SetActive(false);
		m_collectedIcon.SetActive(false);
		m_progress.gameObject.SetActive(false);
		m_state = DataManager.Instance.getAchivementState(type);
		AchiveGroup g = DataManager.Instance.m_achives.m_dict[type];
		m_wxBtn.SetActive(m_state.m_type == AchievementType.weichat);
		m_facebookBtn.SetActive(m_state.m_type== AchievementType.FaceBook);
		// Anonymous players see the Facebook row as not yet earned, whatever the stored state.
		if(type == AchievementType.FaceBook && LoginManager.Instance.IsAnonymous){
			m_state.m_state = 0;
		}
		AchiveData achive = null;
		if(m_state.m_state < 0){
			m_collectedIcon.SetActive(true);
			m_rewardNum.text = Localization.Get("UiText_Archivement2");
			achive = g.m_datas[g.m_datas.Length-1];
			m_btn.normalSprite = "Achievement_BG_Completed";
			m_facebookBtn.SetActive(false);
			m_wxBtn.SetActive(false);
		}
		else{
			// The tier index is clamped to the last entry, so level 7 in a five-tier group uses
			// index 4.
			achive = g.m_datas[Mathf.Min(LoginManager.Instance.getArchiveLevel((int)type),g.m_datas.Length-1)];
			m_rewardNum.text = achive.m_rewardNum.ToString();
			if(g.m_showProcess){
				m_progress.gameObject.SetActive(true);
				// Progress is capped at the target, so 12 against a target of 10 shows 10/10.
				int progress = Mathf.Min(achive.m_targetNum,m_state.m_target);
				m_progress.text = progress + "/" + achive.m_targetNum;
			}
			if(m_state.m_state == 0){
				m_btn.normalSprite = "Achievement_BG_Unclaimed_Highlight";
			}
			else{
				
				m_readyIcon.SetActive(true);
				m_btn.normalSprite = "Achievement_BG_Unclaimed";
				m_facebookBtn.SetActive(false);
				m_wxBtn.SetActive(false);
			}
		}
		
		m_title.text = Localization.Get(achive.m_title);
		m_des.text = Localization.Get(achive.m_des);
		DataItem item = DataManager.Instance.getItemById(achive.m_rewardId);
		m_rewardIcon.spriteName = item.m_texture;
		// The button is clickable only in the claimable state.
		m_btn.enabled = m_state.m_state > 0;

		// Rows not yet earned and claimable rows use m_readyColor, and collected rows use
		// m_normalColor.
		m_title.color = m_state.m_state >= 0? m_readyColor : m_normalColor;
		m_progress.color = m_title.color;
		m_des.color = m_title.color;
		m_rewardIcon.MakePixelPerfect();
		// The reward amount is hidden for the WeChat row.
		m_rewardNum.gameObject.SetActive(!(m_state.m_type == AchievementType.weichat));
	}
}
