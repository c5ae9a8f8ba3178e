/*
 * Converts a player's moon scraps, skills and level into a gold total and shows it on a two-board
 * panel. Confirming grants the gold, resets the saved experience, skills and moon-scrap data,
 * saves both data files and shows a message box with the amount.
 */
using UnityEngine;

public class UIProclamation : MonoBehaviour {
    
	private static UIProclamation m_instance;

	public GameObject m_Board1;
	public GameObject m_Board2;

	public UIButton m_NextBtn;
	public UIButton m_OK;
	
	public UILabel m_moonNum;
	public UILabel m_skillNum;
	public UILabel m_totalNum;
	public UILabel m_expNum;


	public static UIProclamation Instance {
		get {
			return m_instance;
		}
	}
	
	private int m_total; 

	void Awake () {
		m_instance = this;	
	}

	// Use this for initialization
	void Start () {
		// The panel starts hidden. Only show() with a positive total activates it.
		this.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void show() {
		m_Board1.SetActive(true);
		m_Board2.SetActive(false);
		m_total = 0;
		// Each moon scrap is worth 6.
		int tmp = GlobalVars.m_Player.m_MoonScrap.RealValue * 6;
		m_total += tmp;
		m_moonNum.text = tmp.ToString();

		// The skill count from changeSkillsToMoon is also worth 6 per unit.
		tmp = SkillManager.Singleton.changeSkillsToMoon() * 6;
		m_total += tmp;
		m_skillNum.text = tmp.ToString();

		// Each level above 1 is worth 10. For example, 5 scraps, 2 skill units and level 4 give 30
		// + 12 + 30 = 72.
		tmp = (GlobalVars.m_Player.m_curLevel - 1) * 10;
		m_expNum.text = tmp.ToString();
		m_total += tmp;

		m_totalNum.text = m_total.ToString();
		
		// A total of zero or less leaves the panel inactive.
		if (m_total <= 0)
		{
			return;
		}
		this.gameObject.SetActive(true);
	}

	private void hide() {
		this.gameObject.SetActive(false);
	}

	public void onNextClick() {
		m_Board1.SetActive(false);
		m_Board2.SetActive(true);
	}

	public void onOKClick() {
		hide();
		// Grants the gold before the saved values are reset, then writes both save files so that
		// the reset persists.
		DataManager.Instance.addGold(m_total);
		SaveDataInJson.Instance.SetInt("PlayerTotalExp", 0);
		SaveDataInJson.Instance.DeleteKey("SkillsData", "ArkEncodingIntArrayData");
		SaveDataInJson.Instance.saveAntiCheat("PlayerMoonScrap", new AntiCheat(0));
		//save data
		SaveDataInJson.Instance.SaveFile("ArkEncodingData");
		SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
		UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().setBtnNumber(1);
		// The message box formats the total into the localized text.
		UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(string.Format(Localization.Get("UIproclamation_Text7"), m_total));
		UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
	}
}
