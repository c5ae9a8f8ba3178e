/*
 * Drives clickable clouds on the map. Every click raises a shared collect count, capped at 10,
 * that feeds an achievement. A gold cloud also flies a coin to itself, grants 5 gold and hides. A
 * static check moves the single gold cloud to one of the registered positions when the last
 * collection was on an earlier server day.
 */
using UnityEngine;
using System.Collections.Generic;
public class UICloudsDropItems : MonoBehaviour {

	private Transform m_flyCoinTarget;
	private FlyIcon m_Add5CoinFly;
	private GameObject m_cloudCoin;
	public bool isGoldCloud=false;
	

	
	
	/// <summary>
	/// Static handle on the gold cloud. Awake sets it only when isGoldCloud is true, so null means
	/// no gold cloud exists.
	/// </summary>
	private static Transform m_insTransform;
	void Awake()
	{ 
		if (isGoldCloud == true) {
			m_insTransform=transform;
		}
	}
	static bool newDay = false;
	// Use this for initialization
	void Start () 
	{
		if (isGoldCloud == false) {
			return;
		}
		m_flyCoinTarget = transform;
	}


	public static List<Vector3> goldCloudPositions=new List<Vector3>();
	void OnDestroy()
	{
		// Clears the shared static state whenever a cloud is destroyed.
		m_insTransform = null;
		goldCloudPositions.Clear();
	}
	public static void checkEveryDayGoldCloud()
	{//点击金币云朵时判断该设备玩家是否完全登录
		if (m_insTransform == null) {
			return;
		}
		if (LoginManager.Instance.IsKiiLogin == false) {
			newDay=false;
			return;
		}
		newDay=true;


		System.DateTime date;

		// With no saved date, newDay stays true. Otherwise it is true only when the server time is
		// later and falls on a different calendar day.
		if(SaveDataInJson.Instance.HasKeyInt("EveryDayGoldCloud")){
			date=System.DateTime.Parse(SaveDataInJson.Instance.GetString("EveryDayGoldCloud"));
			System.DateTime serverTime=LoginManager.Instance.ServerTime;

			if (serverTime > date) {
				if ( (date.Year != serverTime.Year) || (date.Month != serverTime.Month) || (date.Day != serverTime.Day)) {
					newDay=true;
				}else{
					newDay=false;
				}

			}else{
				newDay=false;
			}
				
		}else{//没有存储
		}

		if (newDay == true && goldCloudPositions.Count > 0) {
			Random.seed = System.DateTime.Now.Second;
			// Range with int bounds excludes the maximum, giving 1 to Count; subtracting one gives
			// an index from 0 to Count-1. For example, Count 3 gives 0, 1 or 2.
			int randomi=Random.Range(1,goldCloudPositions.Count+1);
			m_insTransform.localPosition=goldCloudPositions[randomi-1];
		}

	}

	public void OnCloudClicked()
	{
		AchiveState achieve = DataManager.Instance.getAchivementState(AchievementType.CloudChaser);
		
		// The count is capped at 10, so 10 stays 10, and it is saved before the achievement reads
		// it.
		GlobalVars.CloudCollectNum = Mathf.Min(GlobalVars.CloudCollectNum + 1, 10);

		SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",GlobalVars.CloudCollectNum);

		achieve.m_target = GlobalVars.CloudCollectNum;
		achieve.refreshState(true);


		if (isGoldCloud == false) {
			return;
		}
		
		m_cloudCoin = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().cloudCoin;		
		m_Add5CoinFly = m_cloudCoin.GetComponent<FlyIcon>();
		m_Add5CoinFly.m_target = m_flyCoinTarget;
		m_Add5CoinFly.startFly();
		// After 1.2 seconds, 5 is added both as gold and as local gold, and then the user is
		// updated.
		Timer.AddDelayFunc (1.2f,()=>{
				DataManager.Instance.addGold(5);
				DataManager.Instance.addLocalGold(5);
				LoginManager.Instance.updateUser(true);
		});

		// checkEveryDayGoldCloud compares against the server time saved here.
		SaveDataInJson.Instance.SetString("EveryDayGoldCloud", LoginManager.Instance.ServerTime.ToString());
		if (SaveDataInJson.Instance.HasKeyInt("CollectGoldCloudNum")) {
			int num=SaveDataInJson.Instance.GetInt("CollectGoldCloudNum");
			if (num >= 10) {
				num=10;
			}
			SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",num);
			
			GlobalVars.CloudCollectNum=num;
		}else{
			SaveDataInJson.Instance.SetInt("CollectGoldCloudNum",1);
			
			GlobalVars.CloudCollectNum=1;
		}

		gameObject.SetActive(false);

	}
}
