/*
 * Panel for unlocking a stage by searching. show(num) sets the progress bar and dot colours for
 * num items found, and works out the remaining cooldown from the saved lastSearchTime. Update
 * counts that cooldown down once per real second, refreshing the label and bar, and enables the
 * start button when it reaches zero. onClickStart records an item unlock and opens the stage info
 * windows for the unlock stage.
 */
using UnityEngine;

public class UIUnlockSearch : MonoBehaviour {
	
	//main 图标颜色
	public UISprite m_progress;
	public UISprite[] m_dots;
	public Color m_unlockColor;
	public Color m_lockColor;
	//timer
	public UILabel m_timer;
	public GameObject m_timerObj;
	/// <summary>
	/// Cooldown length in seconds; 86400 is 24 hours.
	/// </summary>
	public int m_searchCd = 86400; 
	public UIButton m_startBtn;
	
	public ShowSimpleUIEffect m_tween;
	
	//数据
	private int m_num = 0;
	/// <summary>
	/// The bar for num fills from m_fills[num] to m_fills[num+1], so num must be 0 to 2.
	/// </summary>
	private float[] m_fills = new float[]{0, 0, 0.5f, 1};
	private int m_countDownTime;
	private float m_textTimer;
	public bool m_isShow;
	// Use this for initialization
	void Awake () 
	{	
		m_tween.CreateEffect();
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_countDownTime>0)
		{
			// Unscaled time keeps the countdown running even when the time scale is 0.
			m_textTimer-=Time.unscaledDeltaTime;
			if (m_textTimer<=0)
			{
				m_textTimer+=1;
				m_countDownTime--;
				updateTime();
				if (m_countDownTime<=0)
					m_startBtn.isEnabled = true;
			}
		}
	}
	
	private void updateTime()
	{
		int tmpInt = m_countDownTime;
		
		// For example, 3725 seconds gives h 1, m 2 and a remainder of 5, shown without padding as
		// 1:2:5.
		int h = tmpInt/3600;
		tmpInt -= h*3600;
		int m = tmpInt / 60;
		tmpInt  = tmpInt- m*60;
		
		m_timer.text = h+":"+m+":"+tmpInt;
		
		float tmpF = (float)m_countDownTime/(float)m_searchCd;
		tmpF = 1-tmpF;
		// For example, with a cooldown of 86400, 43200 left and num 2: t is 0.5, so the fill is
		// Lerp(0.5, 1, 0.5) = 0.75.
		tmpF = Mathf.Lerp(m_fills[m_num], m_fills[m_num+1], tmpF);
		m_progress.fillAmount = tmpF;
	}
	
	public void show(int num)
	{
		m_isShow = true;
		gameObject.SetActive(true);
		m_tween.ShowEffect();
		
		CapsApplication.Singleton.BlurGameArea(true);
		
		m_num = num;
		
		m_progress.fillAmount = m_fills[m_num];
		for (int i=0; i<m_dots.Length;i++)
		{
			m_dots[i].color = i<m_num?m_unlockColor:m_lockColor;
		}
		
		System.DateTime curTime = System.DateTime.Now;
		if (SaveDataInJson.Instance.HasKeyInt("lastSearchTime"))
		{
			curTime = System.DateTime.Parse(SaveDataInJson.Instance.GetString("lastSearchTime"));
			
			// If more time than m_searchCd has passed, this turns negative, which counts as ready.
			m_countDownTime = (int)(System.DateTime.Now-curTime).TotalSeconds;
			m_countDownTime = m_searchCd - m_countDownTime;
		}
		else
		{
			m_countDownTime = 0;
		}
		m_timerObj.SetActive(m_countDownTime>0);
		m_startBtn.isEnabled = m_countDownTime<=0;
		
		//倒计时间
		updateTime();
		// Starts the one-second tick, so the first decrement comes one second after showing.
		m_textTimer = 1;
	}
	
	public void hide()
	{
		m_isShow = false;
		m_tween.HideEffect(onHide);
		
		CapsApplication.Singleton.BlurGameArea(false);
	}
    void onHide()
	{
		gameObject.SetActive(false);
	}
	
	public void onClickClose()
	{
		UIUnlockStage.Instance.show();
		hide();
	}
	public void onClickStart()
	{
		GlobalVars.m_unlockData.m_useage = UnlockUseage.item;
		GlobalVars.m_unlockData.m_unlockItemNum = m_num;
		
		GlobalVars.CurStageData = StageData.CreateStageData();
		GlobalVars.CurStageData.LoadUnlockStageData(GlobalVars.CurStageNum, m_num+1);
		
		UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
		UIFriendStageInfo friendStageInfo=UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>();
		friendStageInfo.mCurrentStage = GlobalVars.CurStageNum;
		friendStageInfo.ShowWindow();
		
		hide();
	}
}
