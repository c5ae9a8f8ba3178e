using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public class PlayerModel
{
	public class  TacticStat 
	{
		public int game_count;
		public int qqffwewssz;
		public float rest_rate;
		public  TacticStat() 
		{
			game_count = 0;
			qqffwewssz = 0;
			rest_rate = 0f;
		}
		public  TacticStat (int _game_count, int _qqffwewssz, float _rest_rate) 
		{
			game_count = _game_count;
			rest_rate = _rest_rate;
			qqffwewssz = _qqffwewssz;
		}
		public string  ToString () 
		{
			return game_count.ToString () + ',' + qqffwewssz + ',' + rest_rate.ToString (CultureInfo.InvariantCulture);
		}
	}
	private static  PlayerModel _mInstance;
	private bool  isFarthestStage;
	public string mMachineID = SystemInfo.deviceUniqueIdentifier;
	public Difficulty mDifficulty = Difficulty.Normal;
	public float restTarget = 1.0f;
	public string lastTactic = string.Empty;
	public float mLastGameRestResource = 1.0f;
	public float mLastGameRestTarget;
	public StageColorMode wqqqq1212;
	private bool isGameStarted;
	private bool isTestTacticForced;
	private static string firstPlayTimeKey = "FirstPlayTime";
	private string wantToPurchaseCountKey = "WantToPurchaseCount";
	private string lastPassStageTimeKey = "LastPassStageTime";
	private string payHistoryKey = "PayHistory";
	private string paidInThisLevelKey = "PaidInThisLevel";
	private  Dictionary<int, PlayerModel.TacticStat> tacticStats = new Dictionary<int, TacticStat> ();
	private string tacticStatsKey = "qqfdswewefa";
	private bool isServerSynced;
	public static  PlayerModel mInstance 
	{
		get 
		{
			if (null == _mInstance) 
			{
				_mInstance = new PlayerModel ();
			}
			return _mInstance;
		}
	}
	public void  Init () 
	{
		StageColorModeMgr.Load ("TacticConfig");
		if (! ppewowoo ()) 
		{
			LMN.Singleton ().Load ();
		}
		isFarthestStage = false;
		LMN.Singleton ().qqjfghftyfd ();
		qqfeqewwase ();
		qqfdsewewsa ();
	}
	public void  SendModelListRequest () 
	{
	}
	public bool  swqw12qq () 
	{
		isGameStarted = true;
		isFarthestStage = StageData.GetFarthestStage () == GlobalVars.CurStageData.mConfigFile;
		if (GameLogic.Singleton.IsInFTUE () && GlobalVars.CurStageData.Seed != 0) 
		{
			return true;
		}
		if (isTestTacticForced) 
		{
			wqqqq1212.ResetDifficulty ();
			wqqqq1212.InitColorRate ();
			return false;
		}
		if (!GlobalVars.CurStageData.IsSpecialLayout) 
		{
			dsaaasa (true);
			return false;
		}
		return true;
	}
	public bool  IsUseMoodLayout () 
	{
		if (GlobalVars.CurStageData.IsSpecialLayout) 
		{
			return false;
		}
		if (mLastGameRestResource > 0.5f || mLastGameRestTarget <= 0) 
		{
			return false;
		}
		if (!isFarthestStage) 
		{
			return false;
		}
		if (isTestTacticForced) 
		{
			return false;
		}
		if (GameLogic.Singleton.IsInFTUE () || GlobalVars.CurStageData.Seed != 0) 
		{
			return false;
		}
		return true;
	}
	public void  qqvfdtrt () 
	{
		if (!isTestTacticForced) 
		{
			wqqqq1212 = null;
		}
		isGameStarted = false;
	}
	public void  ppadqsd () 
	{
		lastTactic = string.Empty;
		if (isFarthestStage) 
		{
			LMN.Singleton ().qqt4334223 ();
			if (null == wqqqq1212) 
			{
				return;
			}
			int tacticIndex = int.Parse (wqqqq1212.mName.Substring (10));
			ReportFirstSucceed (tacticIndex);
			qqgsderttyur ();
		}
	}
	private void  ReportFirstSucceed (int tacticIndex) 
	{
		int[] winTactics = {
			2,
			3,
			4,
			5,
			6,
			7
		};
		for (int i = 0; i < winTactics.Length; ++i) 
		{
			int is_succeed = tacticIndex == winTactics[i] ? 1 : 0;
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "WinCount " + is_succeed);
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "TotalCount " + (is_succeed + mInstance.qqaswercvb(winTactics[i])));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "GameTargetLeft " + mInstance.qqadwerfddxzznb(winTactics[i]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "WinCount", (float)is_succeed);
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "TotalCount", (float)(is_succeed + mInstance.qqaswercvb(winTactics[i])));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "GameTargetLeft", (float)mInstance.qqadwerfddxzznb(winTactics[i]));
		}
		int[] failTactics = {
			9,
			10,
			11,
			12
		};
		for (int k = 0; k < failTactics.Length; ++k) 
		{
			int is_succeed = tacticIndex == failTactics[k] ? 1 : 0;
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "FailCount " + mInstance.qqaswercvb(failTactics[k]));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "TotalCount " + (is_succeed + mInstance.qqaswercvb(failTactics[k])));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "GameTargetLeft " + mInstance.qqadwerfddxzznb(failTactics[k]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "FailCount", (float)mInstance.qqaswercvb(failTactics[k]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "TotalCount", (float)(is_succeed + mInstance.qqaswercvb(failTactics[k])));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "GameTargetLeft", (float)mInstance.qqadwerfddxzznb(failTactics[k]));
		}
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay" + GlobalVars.dswwe2);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay", (float)GlobalVars.dswwe2);
		DateTime lastPassTime = GetLastPassStageTime ();
		TimeSpan end_time = DateTime.Now.Subtract (lastPassTime);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastClear(hour)", (float)end_time.TotalHours);
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastClear(hour)" + (float)end_time.TotalHours);
		SetLastPassStageTime (DateTime.Now);
		DateTime firstPlayTime = GetFirstPlayTime ();
		end_time = DateTime.Now.Subtract (firstPlayTime);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(hour)", (float)end_time.TotalHours);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(days)", (float)end_time.TotalDays);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Coins holden", (float)DataManager.Instance.Gold);
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(hour)" + (float)end_time.TotalHours);
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Hours played(days)" + (float)end_time.TotalDays);
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Coins holden" + DataManager.Instance.Gold);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history", (float)qqasdwqfz());
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level", (float)GetPaidInThisLevel());
		qqaswrrghd (GetPaidInThisLevel());
		ClearPaidInThisLevel ();
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history" + qqasdwqfz());
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level" + GetPaidInThisLevel());
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase", (float)GetWantToPurchaseCount());
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase" + GetWantToPurchaseCount());
		SetWantToPurchaseCount (0);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:FailedBecauseOfScore", (float)Utils.GetPlayerPrefs ("FailedBecauseOfScore"));
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:FailedBecauseOfScore" + Utils.GetPlayerPrefs ("FailedBecauseOfScore"));
		Utils.SetPlayerPerfs ("FailedBecauseOfScore", 0);
	}
	private int  GetWantToPurchaseCount () 
	{
		if (!PlayerPrefs.HasKey (wantToPurchaseCountKey)) 
		{
			return 0;
		}
		return PlayerPrefs.GetInt (wantToPurchaseCountKey);
	}
	private void  SetWantToPurchaseCount (int count) 
	{
		PlayerPrefs.SetInt (wantToPurchaseCountKey, count);
	}
	public void  AddWantToPurchaseCount () 
	{
		PlayerPrefs.SetInt (wantToPurchaseCountKey, GetWantToPurchaseCount () + 1);
	}
	private DateTime  GetLastPassStageTime () 
	{
		if (!PlayerPrefs.HasKey (lastPassStageTimeKey)) 
		{
			return DateTime.Now;
		}
		string timeText = PlayerPrefs.GetString (lastPassStageTimeKey);
		return DateTime.Parse (timeText, CultureInfo.InvariantCulture);
	}
	private void  SetLastPassStageTime (DateTime t) 
	{
		PlayerPrefs.SetString (lastPassStageTimeKey, t.ToString (CultureInfo.InvariantCulture));
	}
	private DateTime  GetFirstPlayTime () 
	{
		if (!PlayerPrefs.HasKey (firstPlayTimeKey)) 
		{
			return DateTime.Now;
		}
		string timeText = PlayerPrefs.GetString (firstPlayTimeKey);
		return DateTime.Parse (timeText, CultureInfo.InvariantCulture);
	}
	public static void  qqsdfwerfdss () 
	{
		if (!PlayerPrefs.HasKey (firstPlayTimeKey)) 
		{
			PlayerPrefs.SetString (firstPlayTimeKey, DateTime.Now.ToString (CultureInfo.InvariantCulture));
		}
	}
	public int  qqasdwqfz () 
	{
		if (!PlayerPrefs.HasKey (payHistoryKey)) 
		{
			return 0;
		}
		return PlayerPrefs.GetInt (payHistoryKey);
	}
	public void  qqaswrrghd (int paid_in_this_level) 
	{
		PlayerPrefs.SetInt (payHistoryKey, qqasdwqfz () + paid_in_this_level);
	}
	private int  GetPaidInThisLevel () 
	{
		if (!PlayerPrefs.HasKey (paidInThisLevelKey)) 
		{
			return 0;
		}
		return PlayerPrefs.GetInt (paidInThisLevelKey);
	}
	public void  qqsfdwefdss () 
	{
		PlayerPrefs.SetInt (paidInThisLevelKey, GetPaidInThisLevel () + 1);
	}
	private void  ClearPaidInThisLevel () 
	{
		PlayerPrefs.SetInt (paidInThisLevelKey, 0);
	}
	public void  qqfeqewwase () 
	{
		if (PlayerPrefs.HasKey (tacticStatsKey)) 
		{
			string savedText = PlayerPrefs.GetString (tacticStatsKey);
			if (string.IsNullOrEmpty (savedText)) 
			{
				return;
			}
			string[] entries = savedText.Split ('|');
			for (int i = 0; i < entries.Length; ++i) 
			{
				string[] cmpts = entries[i].Split (',');
				tacticStats.Add (int.Parse (cmpts[0]), new PlayerModel.TacticStat (int.Parse (cmpts[1]), int.Parse (cmpts[2]), float.Parse (cmpts[3], CultureInfo.InvariantCulture)));
			}
		}
	}
	public void  qqgdrtrpij () 
	{
		string result = string.Empty;
		foreach ( int key in tacticStats.Keys) 
		{
			TacticStat stage = tacticStats[key];
			result += key.ToString () + ',' + stage.ToString () + '|';
		}
		result = result.TrimEnd ('|');
		PlayerPrefs.SetString (tacticStatsKey, result);
	}
	public int  qqaswercvb (int t) 
	{
		if (tacticStats.ContainsKey (t)) 
		{
			return tacticStats[t].game_count;
		}
		return 0;
	}
	public float  qqadwerfddxzznb (int t) 
	{
		if (tacticStats.ContainsKey (t)) 
		{
			return tacticStats[t].rest_rate;
		}
		return 0;
	}
	public void  qqgsderttyur () 
	{
		foreach ( int key in tacticStats.Keys) 
		{
			tacticStats[key].game_count = 0;
			tacticStats[key].qqffwewssz = 0;
			tacticStats[key].rest_rate = 0;
		}
		qqgdrtrpij ();
	}
	public void  ppqwqea () 
	{
		restTarget = 1.0f;
		if (isFarthestStage) 
		{
			LMN.Singleton ().ppadqwsz ();
			LMN.Singleton ().qqgfsdsdgpeo ();
			LMN.Singleton ().Save ();
			if (null == wqqqq1212) 
			{
				return;
			}
			restTarget = wqqqq1212.mColorCalc.GetTargetProgress ();
			lastTactic = wqqqq1212.mName;
			mLastGameRestTarget = restTarget;
			mLastGameRestResource = 1.0f - wqqqq1212.mColorCalc.GetResourceProcess ();
			int tacticIndex = int.Parse (wqqqq1212.mName.Substring (10));
			if (!tacticStats.ContainsKey (tacticIndex)) 
			{
				tacticStats.Add (tacticIndex, new TacticStat ());
			}
			if (wqqqq1212.mColorCalc.GetResourceProcess () > 0.2f) 
			{
				tacticStats[tacticIndex].game_count++;
				tacticStats[tacticIndex].rest_rate = (tacticStats[tacticIndex].qqffwewssz * tacticStats[tacticIndex].rest_rate + wqqqq1212.mColorCalc.GetTargetProgress ()) / (tacticStats[tacticIndex].qqffwewssz + 1);
				tacticStats[tacticIndex].qqffwewssz++;
			}
			qqgdrtrpij ();
			if (restTarget <= 0.05f) 
			{
				LMN.Singleton ().OnAlmostPassStage ();
			}
		}
	}
	public void  dsaaasa (bool is_active) 
	{
		if (fdawwe2 () == is_active) 
		{
			return;
		}
		if (!is_active) 
		{
			wqqqq1212 = null;
			return;
		}
		if (GlobalVars.CurStageData.IsPassed ()) 
		{
			int[] testTactics = {
				2,
				3,
				4,
				8,
				10
			};
			int tacticIndex = testTactics[UnityEngine.Random.Range (0, 1000) % testTactics.Length];
			wqqqq1212 = StageColorModeMgr.GetConfigByName ("TestTactic" + tacticIndex);
			wqqqq1212.ResetDifficulty ();
			wqqqq1212.InitColorRate ();
			return;
		}
		string tactic = string.Empty;
		if (LMN.Singleton ().ppasdfxxs ()) 
		{
			tactic = LMN.Singleton ().pplfkds ();
		}
		else if (lastTactic != string.Empty && restTarget < 0.1f) 
		{
			tactic = lastTactic;
		}
		else 
		{
			tactic = LMN.Singleton ().ppksjdjwj ();
		}
		wqqqq1212 = StageColorModeMgr.GetConfigByName (tactic);
		if (null == wqqqq1212) 
		{
			wqqqq1212 = StageColorModeMgr.GetConfigByName ("TestTactic1");
		}
		wqqqq1212.InitColorRate ();
	}
	public void  qqasfgfghfvbiu () 
	{
		if (!fdawwe2 () && !GameLogic.Singleton.IsInFTUE ()) 
		{
			dsaaasa (true);
			GameLogic.Singleton.ResetRandom ();
		}
		mLastGameRestResource = 1.0f;
		mLastGameRestTarget = 0.0f;
	}
	public void  qqafewtfd () 
	{
		if (!fdawwe2 ()) 
		{
			dsaaasa (true);
		}
	}
	public bool  fdawwe2 () 
	{
		return null != wqqqq1212;
	}
	public void  qweqwqqi () 
	{
		if (!isGameStarted) 
		{
			return;
		}
		if (GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum && GlobalVars.CurStageData.FTUEMap.Count > 0) 
		{
			return;
		}
		if (wqqqq1212 == null) 
		{
			return;
		}
		wqqqq1212.RefreshDifficulty ();
	}
	public void  RefreshD () 
	{
		if (wqqqq1212 == null) 
		{
			return;
		}
		wqqqq1212.RefreshDifficulty ();
	}
	private void  ApplyAnalyticsKeys (List<MachineIDSpace> kii_test_sections) 
	{
		int machineValue = 0;
		if (mMachineID.Length >= 5) 
		{
			machineValue = int.Parse (mMachineID.Substring (mMachineID.Length - 5, 5), System.Globalization.NumberStyles.HexNumber) % 10000;
		}
		foreach ( MachineIDSpace val in kii_test_sections) 
		{
			if (val.Min <= machineValue && machineValue <= val.Max) 
			{
				if (ReleaseSetting.Instance ().IsRelease) 
				{
					GA.SettingsGA.SetKeys (val.GAKey_game, val.GAKey_secret);
				}
				break;
			}
		}
	}
	public int  GetColorIndex (int random) 
	{
		if (wqqqq1212 != null && isGameStarted) 
		{
			int[] ratio = wqqqq1212.mColorRate;
			if (null != ratio) 
			{
				for (int i = 0; i < ratio.Length; i++) 
				{
					if (random <= ratio[i]) 
					{
						return i;
					}
				}
			}
			return 0;
		}
		return random % GlobalVars.CurStageData.ColorCount;
	}
	private List<MachineIDSpace> LoadMachineIDSpaces (string filename) 
	{
		List<MachineIDSpace> list = new List<MachineIDSpace> ();
		TextAsset txtAss = null;
		if (filename != string.Empty) 
		{
			UnityEngine.Object ds = Resources.Load ("PlayerModelConfig/" + filename);
			txtAss = ds as TextAsset;
		}
		if (null == txtAss) 
		{
			return list;
		}
		string str = txtAss.text;
		try 
		{
			ArrayList ary = JSON.JsonDecode (str) as ArrayList;
			foreach ( Hashtable obj2 in ary) 
			{
				MachineIDSpace space = new MachineIDSpace ();
				space.GAKey_game = obj2["GAKey_game"].ToString ();
				space.GAKey_secret = obj2["GAKey_secret"].ToString ();
				space.Max = int.Parse (obj2["Max"].ToString ());
				space.Min = int.Parse (obj2["Min"].ToString ());
				space.StageChooserListName = obj2["StageChooserListName"].ToString ();
				list.Add (space);
			}
		}
		catch (Exception) 
		{
		}
		return list;
	}
	public void  sdsdssdsd2 (string t) 
	{
		isTestTacticForced = true;
		wqqqq1212 = StageColorModeMgr.GetConfigByName (t);
	}
	public void  wqasq1221 () 
	{
		isTestTacticForced = false;
		wqqqq1212 = null;
	}
	public void  qqfsadwqqerrf (int side) 
	{
		if (side > 0) 
		{
			int stage = StageData.dswwwewex (GlobalVars.CurStageNum) + 5;
			StageData.SetFailCount (GlobalVars.CurStageNum, stage);
		}
		else 
		{
			int failCount = StageData.dswwwewex (GlobalVars.CurStageNum) - 3;
			if (failCount < 0) 
			{
				failCount = 0;
			}
			StageData.SetFailCount (GlobalVars.CurStageNum, failCount);
		}
	}
	public bool  ppewowoo () 
	{
		if (GlobalVars.dswwe2 >= 7) 
		{
			LMN.Singleton ().Reset (StageData.GetFarthestStage (), GlobalVars.dswwe2);
			LMN.Singleton ().ppowlekdskk ();
			return true;
		}
		return false;
	}
	public void  qqfdsewewsa () 
	{
		if (GlobalVars.dswwe2 >= 2 && GlobalVars.dswwe2 < 4) 
		{
			LMN.Singleton ().pplkinbtvc (LMN.ModelEvent.ShortComeback);
		}
		else if (GlobalVars.dswwe2 >= 3 && GlobalVars.dswwe2 < 7) 
		{
			LMN.Singleton ().pplkinbtvc (LMN.ModelEvent.LongComeback);
		}
	}
	public void  qqfasfwersfsfe (int stage) 
	{
		LMN.Singleton ().Reset ("Level" + stage, 0f);
	}
	public void  qqfsdeewesa () 
	{
		int FailedCount = 0;
		if (PlayerPrefs.HasKey ("FBCount")) 
		{
			FailedCount = PlayerPrefs.GetInt ("FBCount");
		}
		bool real_fail = true;
		if (PlayerPrefs.HasKey ("NFS")) 
		{
			real_fail = false;
		}
		if (DataManager.Instance.PaidCoins > 0) 
		{
			LMN.Singleton ().pplkinbtvc (LMN.ModelEvent.BuyHeart);
			DataManager.Instance.PaidCoins -= 60;
		}
		else if (FailedCount <= 2) 
		{
			PlayerPrefs.SetInt ("FBCount", FailedCount + 1);
			LMN.Singleton ().pplkinbtvc (LMN.ModelEvent.BuyHeart);
		}
		else if (DataManager.Instance.Gold < 60 && real_fail) 
		{
			PlayerPrefs.SetInt ("NFS", 1);
			LMN.Singleton ().pplkinbtvc (LMN.ModelEvent.BuyHeart);
		}
	}
	public void  qqfsthgryhfgf () 
	{
	}
	public int  dswwwewexInLastSeconds (long seconds) 
	{
		return LMN.Singleton ().dswwwewexInLastSeconds (seconds);
	}
	public void  qqewewwewrasf () 
	{
		if (!isServerSynced) 
		{
			isServerSynced = true;
			CapsApplication.UpdateDaysSinceLastPlay ();
			ppewowoo ();
			qqfdsewewsa ();
		}
	}
}
