/*
 * A lazily created single instance picks a StageColorModeMgr tactic for each game and keeps
 * per-player counters and tactic statistics in PlayerPrefs. Init loads the tactic config and the
 * LMN state, skipping the load when ResetAfterLongBreak resets it instead. It then loads the fail
 * log and the saved tactic stats and applies the comeback event. Around a game the order is
 * OnGameStart, which sets isFarthestStage and usually activates a tactic, then GetColorIndex and
 * UpdateDifficulty during play, OnGameFail or OnGameWin for the result, and OnGameEnd, which drops
 * the tactic unless one was forced. The fail path feeds lastTactic and restTarget into the next
 * SetTacticActive choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public class PlayerModel
{
	/// <summary>
	/// Record kept per tactic index in tacticStats. OnGameFail raises game_count and rate_count
	/// together, and rest_rate is the running mean of the target progress over the rate_count
	/// games.
	/// </summary>
	public class  TacticStat 
	{
		public int game_count;
		public int rate_count;
		public float rest_rate;
		public  TacticStat() 
		{
			game_count = 0;
			rate_count = 0;
			rest_rate = 0f;
		}
		public  TacticStat (int _game_count, int _rate_count, float _rest_rate) 
		{
			game_count = _game_count;
			rest_rate = _rest_rate;
			rate_count = _rate_count;
		}
		/// <summary>
		/// Writes game,rate,rest with the float in the invariant culture, so the decimal point is
		/// always a dot and LoadTacticStats can split on commas and parse it back. It hides
		/// object.ToString rather than overriding it, so it runs only where the static type is
		/// TacticStat, as in SaveTacticStats.
		/// </summary>
		public string  ToString () 
		{
			return game_count.ToString () + ',' + rate_count + ',' + rest_rate.ToString (CultureInfo.InvariantCulture);
		}
	}
	private static  PlayerModel _mInstance;
	/// <summary>
	/// Set in OnGameStart when the current stage is StageData.GetFarthestStage(). The fail and win
	/// bookkeeping and IsUseMoodLayout act only when it is true.
	/// </summary>
	private bool  isFarthestStage;
	public string mMachineID = SystemInfo.deviceUniqueIdentifier;
	public Difficulty mDifficulty = Difficulty.Normal;
	public float restTarget = 1.0f;
	public string lastTactic = string.Empty;
	/// <summary>
	/// Resource share left at the end of the last farthest-stage fail with a tactic (1 minus
	/// GetResourceProcess). The next line holds that game's target progress; OnRetry puts the two
	/// back to 1 and 0.
	/// </summary>
	public float mLastGameRestResource = 1.0f;
	public float mLastGameRestTarget;
	public StageColorMode mCurrentTactic;
	private bool isGameStarted;
	/// <summary>
	/// Set by ForceTactic. It keeps mCurrentTactic through OnGameEnd and makes OnGameStart reset
	/// that tactic instead of choosing a new one.
	/// </summary>
	private bool isTestTacticForced;
	private static string firstPlayTimeKey = "FirstPlayTime";
	private string wantToPurchaseCountKey = "WantToPurchaseCount";
	private string lastPassStageTimeKey = "LastPassStageTime";
	private string payHistoryKey = "PayHistory";
	private string paidInThisLevelKey = "PaidInThisLevel";
	/// <summary>
	/// Keyed by the number at the end of a tactic name and persisted by SaveTacticStats under
	/// tacticStatsKey.
	/// </summary>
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
		// The config must be loaded before any GetConfigByName lookup. When ResetAfterLongBreak
		// resets the LMN state, its saved state is not loaded.
		StageColorModeMgr.Load ("TacticConfig");
		if (! ResetAfterLongBreak ()) 
		{
			LMN.Singleton ().Load ();
		}
		isFarthestStage = false;
		LMN.Singleton ().LoadFailLog ();
		LoadTacticStats ();
		ApplyComeback ();
	}
	public void  SendModelListRequest () 
	{
	}
	/// <summary>
	/// Returns true without touching the tactic for an FTUE game with a fixed seed or for a special
	/// layout. Otherwise it returns false after resetting the forced tactic or activating a chosen
	/// one. A forced tactic is checked before the layout.
	/// </summary>
	public bool  OnGameStart () 
	{
		isGameStarted = true;
		isFarthestStage = StageData.GetFarthestStage () == GlobalVars.CurStageData.mConfigFile;
		if (GameLogic.Singleton.IsInFTUE () && GlobalVars.CurStageData.Seed != 0) 
		{
			return true;
		}
		if (isTestTacticForced) 
		{
			mCurrentTactic.ResetDifficulty ();
			mCurrentTactic.InitColorRate ();
			return false;
		}
		if (!GlobalVars.CurStageData.IsSpecialLayout) 
		{
			SetTacticActive (true);
			return false;
		}
		return true;
	}
	/// <summary>
	/// True only when all of these hold: normal layout, the last failed game left at most half its
	/// resource with some target still open, farthest stage, no forced tactic, and neither FTUE nor
	/// a fixed seed. A fail with 0.3 resource and 0.2 target left qualifies; after OnRetry the
	/// target is 0, so it no longer does.
	/// </summary>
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
	public void  OnGameEnd () 
	{
		if (!isTestTacticForced) 
		{
			mCurrentTactic = null;
		}
		isGameStarted = false;
	}
	public void  OnGameWin () 
	{
		// Cleared on every win, so a later SetTacticActive cannot repeat a tactic from an earlier
		// fail.
		lastTactic = string.Empty;
		if (isFarthestStage) 
		{
			LMN.Singleton ().OnStagePass ();
			if (null == mCurrentTactic) 
			{
				return;
			}
			// Names are expected as TestTactic followed by a number; the prefix is ten characters,
			// so TestTactic12 gives 12. Any other form makes int.Parse throw.
			int tacticIndex = int.Parse (mCurrentTactic.mName.Substring (10));
			ReportFirstSucceed (tacticIndex);
			// After a first clear is reported, every tactic's counts go back to zero and are
			// saved, so the next farthest stage starts fresh.
			ResetTacticStats ();
		}
	}
	/// <summary>
	/// Sends one set of events per listed tactic: a 0 or 1 flag for whether it won, that flag plus
	/// its recorded game count, and its mean target progress. If tacticIndex is 3 and T3 has 4
	/// games, T3 reports WinCount 1 and TotalCount 5, while the others report 0 and their own
	/// counts.
	/// </summary>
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
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "TotalCount " + (is_succeed + mInstance.GetTacticGameCount(winTactics[i])));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "GameTargetLeft " + mInstance.GetTacticRestRate(winTactics[i]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "WinCount", (float)is_succeed);
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "TotalCount", (float)(is_succeed + mInstance.GetTacticGameCount(winTactics[i])));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + winTactics[i] + "GameTargetLeft", mInstance.GetTacticRestRate(winTactics[i]));
		}
		int[] failTactics = {
			9,
			10,
			11,
			12
		};
		// This list reports the recorded game count as FailCount instead of the win flag;
		// TotalCount still adds the flag.
		for (int k = 0; k < failTactics.Length; ++k) 
		{
			int is_succeed = tacticIndex == failTactics[k] ? 1 : 0;
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "FailCount " + mInstance.GetTacticGameCount(failTactics[k]));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "TotalCount " + (is_succeed + mInstance.GetTacticGameCount(failTactics[k])));
			Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "GameTargetLeft " + mInstance.GetTacticRestRate(failTactics[k]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "FailCount", (float)mInstance.GetTacticGameCount(failTactics[k]));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "TotalCount", (float)(is_succeed + mInstance.GetTacticGameCount(failTactics[k])));
			GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:T" + failTactics[k] + "GameTargetLeft", mInstance.GetTacticRestRate(failTactics[k]));
		}
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay" + GlobalVars.DaysSinceLastPlay);
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:LastPlay", GlobalVars.DaysSinceLastPlay);
		// With no saved pass time the getter returns now, so the first report is close to zero
		// hours. The saved time is then replaced by now for the next clear.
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
		// History is reported before this level's count is added to it; the level count is then
		// folded into the history and cleared.
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history", (float)GetPayHistory());
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level", (float)GetPaidInThisLevel());
		AddPayHistory (GetPaidInThisLevel());
		ClearPaidInThisLevel ();
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid history" + GetPayHistory());
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Paid in this level" + GetPaidInThisLevel());
		GA.API.Design.NewEvent ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase", (float)GetWantToPurchaseCount());
		Debug.Log ("Stage" + GlobalVars.CurStageNum + ":FirstSucceed:Want to purchase" + GetWantToPurchaseCount());
		// These counters are zeroed after being reported, so each first clear reports only what
		// built up since the previous one.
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
	/// <summary>
	/// Times are written and parsed with the invariant culture, so the saved text reads back the
	/// same on any device locale. A missing key gives the current time.
	/// </summary>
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
	/// <summary>
	/// Only the first call writes; later calls keep the stored time.
	/// </summary>
	public static void  SaveFirstPlayTime () 
	{
		if (!PlayerPrefs.HasKey (firstPlayTimeKey)) 
		{
			PlayerPrefs.SetString (firstPlayTimeKey, DateTime.Now.ToString (CultureInfo.InvariantCulture));
		}
	}
	public int  GetPayHistory () 
	{
		if (!PlayerPrefs.HasKey (payHistoryKey)) 
		{
			return 0;
		}
		return PlayerPrefs.GetInt (payHistoryKey);
	}
	public void  AddPayHistory (int paid_in_this_level) 
	{
		PlayerPrefs.SetInt (payHistoryKey, GetPayHistory () + paid_in_this_level);
	}
	private int  GetPaidInThisLevel () 
	{
		if (!PlayerPrefs.HasKey (paidInThisLevelKey)) 
		{
			return 0;
		}
		return PlayerPrefs.GetInt (paidInThisLevelKey);
	}
	public void  AddPaidInThisLevel () 
	{
		PlayerPrefs.SetInt (paidInThisLevelKey, GetPaidInThisLevel () + 1);
	}
	private void  ClearPaidInThisLevel () 
	{
		PlayerPrefs.SetInt (paidInThisLevelKey, 0);
	}
	/// <summary>
	/// Reads entries of the form index,game,rate,rest joined by a vertical bar, as SaveTacticStats
	/// writes them. Dictionary.Add throws on a repeated index, so tacticStats must be empty here,
	/// as on a fresh instance. A malformed entry makes the parsing throw.
	/// </summary>
	public void  LoadTacticStats () 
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
	/// <summary>
	/// Rebuilds the whole string on every save. Stats {3: 2,2,0.5} and {8: 1,1,0.25} give
	/// 3,2,2,0.5|8,1,1,0.25 once the trailing bar is trimmed. An empty dictionary stores an empty
	/// string, which LoadTacticStats skips.
	/// </summary>
	public void  SaveTacticStats () 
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
	/// <summary>
	/// An index with no record reads as 0, as in GetTacticRestRate below.
	/// </summary>
	public int  GetTacticGameCount (int t) 
	{
		if (tacticStats.ContainsKey (t)) 
		{
			return tacticStats[t].game_count;
		}
		return 0;
	}
	public float  GetTacticRestRate (int t) 
	{
		if (tacticStats.ContainsKey (t)) 
		{
			return tacticStats[t].rest_rate;
		}
		return 0;
	}
	/// <summary>
	/// Only fields of the stored objects change, not the dictionary itself, so writing while
	/// iterating Keys is allowed. The keys stay, so each tactic saves as 0,0,0.
	/// </summary>
	public void  ResetTacticStats () 
	{
		foreach ( int key in tacticStats.Keys) 
		{
			tacticStats[key].game_count = 0;
			tacticStats[key].rate_count = 0;
			tacticStats[key].rest_rate = 0;
		}
		SaveTacticStats ();
	}
	public void  OnGameFail () 
	{
		// Set to 1 first, so a fail away from the farthest stage or without a tactic counts as the
		// whole target left. That also keeps SetTacticActive from repeating lastTactic.
		restTarget = 1.0f;
		if (isFarthestStage) 
		{
			LMN.Singleton ().AddFail ();
			LMN.Singleton ().AddFailLog ();
			LMN.Singleton ().Save ();
			if (null == mCurrentTactic) 
			{
				return;
			}
			restTarget = mCurrentTactic.mColorCalc.GetTargetProgress ();
			lastTactic = mCurrentTactic.mName;
			mLastGameRestTarget = restTarget;
			mLastGameRestResource = 1.0f - mCurrentTactic.mColorCalc.GetResourceProcess ();
			int tacticIndex = int.Parse (mCurrentTactic.mName.Substring (10));
			if (!tacticStats.ContainsKey (tacticIndex)) 
			{
				tacticStats.Add (tacticIndex, new TacticStat ());
			}
			// Only games that used more than 20% of the resource update the stats. The mean grows
			// step by step: rate_count 2, rest_rate 0.4 and progress 0.7 give (2*0.4+0.7)/3 = 0.5,
			// and rate_count becomes 3.
			if (mCurrentTactic.mColorCalc.GetResourceProcess () > 0.2f) 
			{
				tacticStats[tacticIndex].game_count++;
				tacticStats[tacticIndex].rest_rate = (tacticStats[tacticIndex].rate_count * tacticStats[tacticIndex].rest_rate + mCurrentTactic.mColorCalc.GetTargetProgress ()) / (tacticStats[tacticIndex].rate_count + 1);
				tacticStats[tacticIndex].rate_count++;
			}
			SaveTacticStats ();
			// A fail with at most 5% of the target left is also passed to LMN as an almost pass.
			if (restTarget <= 0.05f) 
			{
				LMN.Singleton ().OnAlmostPassStage ();
			}
		}
	}
	public void  SetTacticActive (bool is_active) 
	{
		// Returns early when the wanted state already holds, so a call with true keeps an existing
		// tactic.
		if (HasTactic () == is_active) 
		{
			return;
		}
		if (!is_active) 
		{
			mCurrentTactic = null;
			return;
		}
		// On an already passed stage the tactic comes from a fixed list. Random.Range(0, 1000)
		// gives 0 to 999, and % 5 picks the entry, so 637 gives index 2, tactic 4.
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
			mCurrentTactic = StageColorModeMgr.GetConfigByName ("TestTactic" + tacticIndex);
			mCurrentTactic.ResetDifficulty ();
			mCurrentTactic.InitColorRate ();
			return;
		}
		// The choice is tried in this order: LMN's fail tactic when LMN reports being below its
		// fail target, then the last failed tactic when that game left under 10% of the target,
		// else LMN's pass tactic. A name with no config falls back to TestTactic1.
		string tactic = string.Empty;
		if (LMN.Singleton ().IsBelowFailTarget ()) 
		{
			tactic = LMN.Singleton ().GetFailTactic ();
		}
		else if (lastTactic != string.Empty && restTarget < 0.1f) 
		{
			tactic = lastTactic;
		}
		else 
		{
			tactic = LMN.Singleton ().GetPassTactic ();
		}
		mCurrentTactic = StageColorModeMgr.GetConfigByName (tactic);
		if (null == mCurrentTactic) 
		{
			mCurrentTactic = StageColorModeMgr.GetConfigByName ("TestTactic1");
		}
		mCurrentTactic.InitColorRate ();
	}
	/// <summary>
	/// When OnGameEnd has cleared the tactic and the game is outside the FTUE, a new tactic is
	/// chosen and GameLogic's random is reset. Zeroing mLastGameRestTarget makes IsUseMoodLayout
	/// false for the retried game.
	/// </summary>
	public void  OnRetry () 
	{
		if (!HasTactic () && !GameLogic.Singleton.IsInFTUE ()) 
		{
			SetTacticActive (true);
			GameLogic.Singleton.ResetRandom ();
		}
		mLastGameRestResource = 1.0f;
		mLastGameRestTarget = 0.0f;
	}
	public void  EnsureTactic () 
	{
		if (!HasTactic ()) 
		{
			SetTacticActive (true);
		}
	}
	public bool  HasTactic () 
	{
		return null != mCurrentTactic;
	}
	/// <summary>
	/// Skips while no game runs, while the stage has FTUE steps the player has not finished, or
	/// when there is no tactic. RefreshD does the same refresh with only the null check.
	/// </summary>
	public void  UpdateDifficulty () 
	{
		if (!isGameStarted) 
		{
			return;
		}
		if (GlobalVars.StageFTUEFinished < GlobalVars.CurStageNum && GlobalVars.CurStageData.FTUEMap.Count > 0) 
		{
			return;
		}
		if (mCurrentTactic == null) 
		{
			return;
		}
		mCurrentTactic.RefreshDifficulty ();
	}
	public void  RefreshD () 
	{
		if (mCurrentTactic == null) 
		{
			return;
		}
		mCurrentTactic.RefreshDifficulty ();
	}
	/// <summary>
	/// Maps the device to a number from 0 to 9999 by reading the last five characters of its ID as
	/// hex: an ID ending in 1F3A9 gives 127913, so 7913. The first section whose Min to Max range
	/// holds it passes its keys to GA.SettingsGA.SetKeys, in release only. IDs under five
	/// characters use 0, and non-hex characters make int.Parse throw.
	/// </summary>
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
	/// <summary>
	/// With a running game and a tactic, mColorRate is read as rising thresholds, and the first
	/// index whose value is at least random is returned: {30, 60, 100} maps 45 to 1. No match or no
	/// rate gives 0. Otherwise the colour is random modulo the stage's colour count, so 17 with 5
	/// colours gives 2.
	/// </summary>
	public int  GetColorIndex (int random) 
	{
		if (mCurrentTactic != null && isGameStarted) 
		{
			int[] ratio = mCurrentTactic.mColorRate;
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
	/// <summary>
	/// Reads a Resources text asset under PlayerModelConfig as a JSON array of section objects. An
	/// empty name or a missing asset gives an empty list. A parse error or missing field is
	/// swallowed, keeping only the sections read before it.
	/// </summary>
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
	/// <summary>
	/// The flag stays set even if the lookup finds no config; ClearForcedTactic undoes both.
	/// </summary>
	public void  ForceTactic (string t) 
	{
		isTestTacticForced = true;
		mCurrentTactic = StageColorModeMgr.GetConfigByName (t);
	}
	public void  ClearForcedTactic () 
	{
		isTestTacticForced = false;
		mCurrentTactic = null;
	}
	/// <summary>
	/// A positive side adds 5 to the stage's fail count. Zero or negative removes 3 and clamps at
	/// 0, so 2 becomes 0.
	/// </summary>
	public void  AdjustFailCount (int side) 
	{
		if (side > 0) 
		{
			int failCount = StageData.GetFailCount (GlobalVars.CurStageNum) + 5;
			StageData.SetFailCount (GlobalVars.CurStageNum, failCount);
		}
		else 
		{
			int failCount = StageData.GetFailCount (GlobalVars.CurStageNum) - 3;
			if (failCount < 0) 
			{
				failCount = 0;
			}
			StageData.SetFailCount (GlobalVars.CurStageNum, failCount);
		}
	}
	/// <summary>
	/// Seven or more days away resets LMN to the farthest stage with the days passed and marks its
	/// fail target reached. The true result tells Init to skip loading the saved LMN state.
	/// </summary>
	public bool  ResetAfterLongBreak () 
	{
		if (GlobalVars.DaysSinceLastPlay >= 7) 
		{
			LMN.Singleton ().Reset (StageData.GetFarthestStage (), GlobalVars.DaysSinceLastPlay);
			LMN.Singleton ().ReachFailTarget ();
			return true;
		}
		return false;
	}
	public void  ApplyComeback () 
	{
		// Days in [2, 4) take this branch, so the next one runs only for [4, 7). Seven or more
		// days trigger neither.
		if (GlobalVars.DaysSinceLastPlay >= 2 && GlobalVars.DaysSinceLastPlay < 4) 
		{
			LMN.Singleton ().OnEvent (LMN.ModelEvent.ShortComeback);
		}
		else if (GlobalVars.DaysSinceLastPlay >= 3 && GlobalVars.DaysSinceLastPlay < 7) 
		{
			LMN.Singleton ().OnEvent (LMN.ModelEvent.LongComeback);
		}
	}
	public void  ResetToStage (int stage) 
	{
		LMN.Singleton ().Reset ("Level" + stage, 0f);
	}
	/// <summary>
	/// Sends BuyHeart in one of three cases, tried in order. If paid coins are above 0, it also
	/// takes 60 off them. If FBCount is 2 or less, FBCount goes up by 1, so this case allows at
	/// most three events. If gold is under 60 and NFS is unset, NFS is set, so this last case fires
	/// once.
	/// </summary>
	public void  OnBuyHeart () 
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
			LMN.Singleton ().OnEvent (LMN.ModelEvent.BuyHeart);
			DataManager.Instance.PaidCoins -= 60;
		}
		else if (FailedCount <= 2) 
		{
			PlayerPrefs.SetInt ("FBCount", FailedCount + 1);
			LMN.Singleton ().OnEvent (LMN.ModelEvent.BuyHeart);
		}
		else if (DataManager.Instance.Gold < 60 && real_fail) 
		{
			PlayerPrefs.SetInt ("NFS", 1);
			LMN.Singleton ().OnEvent (LMN.ModelEvent.BuyHeart);
		}
	}
	public void  qqfsthgryhfgf () 
	{
	}
	public int  GetFailCountInLastSeconds (long seconds) 
	{
		return LMN.Singleton ().GetFailCountInLastSeconds (seconds);
	}
	/// <summary>
	/// Runs only once per instance. It recomputes the days since last play, then applies the
	/// long-break reset and the comeback event again with the new value.
	/// </summary>
	public void  OnServerSynced () 
	{
		if (!isServerSynced) 
		{
			isServerSynced = true;
			CapsApplication.UpdateDaysSinceLastPlay ();
			ResetAfterLongBreak ();
			ApplyComeback ();
		}
	}
}
