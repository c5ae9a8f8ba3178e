/*
 * Manages the player's paid membership tier: per-tier perks come from a static config list, the
 * current tier lives in the JSON save store, and the class builds localized perk text, starts SMS
 * upgrades, and tracks daily rewards and an hour of unlimited hearts. The first VIP constructed
 * becomes Singleton and loads the config plus the two saved timestamps, while later instances skip
 * that. Description methods compare a tier with level + 1, and the last config entry is treated as
 * the top tier. OnUpgradeSuccess raises the tier, refills hearts, clears the daily-claim date and
 * starts the unlimited-heart hour, and IsHeartUnlimited later expires that hour.
 */
using UnityEngine;
using System.Collections.Generic;

public class VIP
{
	/// <summary>
	/// Set only by the first constructor call; any later instance keeps MinValue timestamps because
	/// it never reads them.
	/// </summary>
	public static VIP Singleton = null;
	/// <summary>
	/// These are parallel arrays: index i of every config's items_award counts the item named at
	/// VIP_AWARD_ITEMS_ID[i], so these arrays and the config's trailing columns must stay in the
	/// same order.
	/// </summary>
	public static readonly string[] VIP_AWARD_ITEMS_ID = {"Hammer","ExtraScore","Resort","PlusStep_7","AddEatColor"};
	public static readonly bool[] VIP_AWARD_ITEMS_IS_PRE = {false,true,false,true,true};

	private System.DateTime mReceiveDailyItemsDate = System.DateTime.MinValue;//记录领取每日道具时间
	/// <summary>
	/// Local start time of the unlimited-heart hour; MinValue means no hour is active.
	/// </summary>
	private System.DateTime mUpgradeTime = System.DateTime.MinValue;

	public VIP()
	{
		// Only the first instance loads, because LoadConfig appends to the static list and a
		// second load would duplicate every entry.
		if(Singleton == null)
		{
			Singleton = this;
			LoadConfig("VIPConfig");
			ReadGettingDailyItemTime();
			ReadUpgradeTime();
		}
	}

	/// <summary>
	/// Filled in file order by LoadConfig. GetConfig returns the first entry whose level matches,
	/// and GetMaxLevel returns the last entry.
	/// </summary>
	public static List<VIPConfigData> mConfigs = new List<VIPConfigData>();

	/// <summary>
	/// 检查VIP和无限红心功能是否开启
	/// </summary>
	/// <returns><c>true</c> if this instance is vip_infinit_heart_enable; otherwise, <c>false</c>.</returns>
	public static bool IsVipEnable()
	{
		// True when either payment component reports that it is enabled.
		if(PayVerification.IsEnable() || ZalsaRixSDK.IsEnable())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Not backed by a field: every read and write goes straight to the save store's vip key.
	/// </summary>
	private int mCurrentLevel
	{
		set
		{
			SaveDataInJson.Instance.SetInt("vip", value);
		}
		get
		{
			return SaveDataInJson.Instance.GetInt("vip");
		}
	}

	public static void LoadConfig(string file)
	{
		Webgame.Utility.ConfigOperator config = new Webgame.Utility.ConfigOperator (file);
		config.Read ();
		string[] keys = config.GetKeys ();
		foreach (string key in keys)
		{
			// Keys starting with // are skipped as comment rows. Every other key must parse as an
			// int level, and its value is a space-separated row passed to VIPConfigData.Parse.
			if(key.StartsWith("//"))
				continue;
			string[] items = config.GetStringValue (key).Split (' ');
			VIPConfigData data = new VIPConfigData();
			data.Parse(int.Parse(key),items);
			mConfigs.Add (data);
		}
	}

	public static VIPConfigData GetConfig(int level)
	{
		// Linear search that returns null for any level without a row.
		foreach(VIPConfigData data in mConfigs)
		{
			if(data.level == level)
				return data;
		}
		return null;
	}

	/// <summary>
	/// 返回最大等级
	/// </summary>
	/// <returns>The max level.</returns>
	public static VIPConfigData GetMaxLevel()
	{
		// Takes the last row as the top tier, so rows must be listed in ascending level order;
		// returns null when nothing was loaded.
		if(mConfigs.Count > 0)
			return mConfigs[mConfigs.Count - 1];
		return null;
	}

	public int GetCurrentLevel()
	{
		return mCurrentLevel;
	}

	/// <summary>
	/// 每周额外共多少红心描述
	/// </summary>
	/// <returns>The desc about heart.</returns>
	public static string GetDescAboutHeartsOfLevel(int level)
	{
		string val = string.Empty;

		if (level == 0)//如果传的0级，那么只需要显示下一级的信息
		{
			VIPConfigData next = VIP.GetConfig (1);
			val += string.Format(Localization.Get("VipBonus1max"), next.hearts_max_add);
			return val;
		}

		VIPConfigData c = VIP.GetConfig (level);
		VIPConfigData n = VIP.GetConfig (level + 1);
		// At the top tier n is null, so the max wording shows the current value; an unchanged
		// value between tiers also uses it. Example: hearts_max_add 2 at both level 3 and level 4
		// shows VipBonus1max with 2.
		if (n != null)
		{
			if (c.hearts_max_add == n.hearts_max_add)
				val += string.Format(Localization.Get("VipBonus1max"), c.hearts_max_add) + "\n";
			else
				val += string.Format(Localization.Get("VipBonus1"), c.hearts_max_add, n.hearts_max_add.ToString()) + "\n";
		}
		else
			val += string.Format(Localization.Get("VipBonus1max"), c.hearts_max_add) + "\n";

		return val;
	}

	/// <summary>
	///  每日去庙可少赏月碎片描述
	/// </summary>
	public static string GetDescAboutSkillOfLevel(int level)
	{
		string val = string.Empty;

		if (level == 0)//如果传的0级，那么只需要显示下一级的信息
		{
			VIPConfigData next = VIP.GetConfig (1);
			val += string.Format(Localization.Get("VipBonus2max"), next.moonscrap_discount * 100f);
			return val;
		}

		VIPConfigData c = VIP.GetConfig (level);
		VIPConfigData n = VIP.GetConfig (level + 1);
		// The discount is stored as a fraction and scaled for display, so 0.1 shows as 10.
		if (n != null)
			val += string.Format(Localization.Get("VipBonus2"), c.moonscrap_discount * 100f, n.moonscrap_discount * 100f) + "\n";
		else
			val += string.Format(Localization.Get("VipBonus2max"), c.moonscrap_discount * 100f) + "\n";
		return val;
	}

	/// <summary>
	/// 开局奖励
	/// </summary>
	public static string GetDescAboutGameStartAward(int level)
	{
		string val = string.Empty;

		if (level == 0)//如果传的0级，那么只需要显示下一级的信息
		{
			VIPConfigData next = VIP.GetConfig (1);
			val += string.Format(Localization.Get("VipBonus3max"), next.award_game_start_steps, next.award_game_start_seconds) + "\n";
			//vip特供新道具
			DataItem newAwardItem = GetNewAwardItem(1);
			string nameId = Localization.Get(newAwardItem.m_name);
			val += string.Format(Localization.Get("VipBonus4max"), Localization.Get(nameId));
			return val;
		}

		VIPConfigData c = VIP.GetConfig (level);
		VIPConfigData n = VIP.GetConfig (level + 1);
		//“开局获赠2步，2级”描述修改
		if (n != null)
		{
			if (c.award_game_start_steps == n.award_game_start_steps)
				val += string.Format(Localization.Get ("VipBonus3max"), c.award_game_start_steps, c.award_game_start_seconds) + "\n";
			else
				val += string.Format(Localization.Get ("VipBonus3"), c.award_game_start_steps, c.award_game_start_seconds,
			                     n.award_game_start_steps, n.award_game_start_seconds) + "\n";
			//vip升级解锁
			DataItem newAwardItem = GetNewAwardItem(level + 1);
			// Null when level + 1 adds no new item type over this level, and then no unlock line
			// is shown.
			if (newAwardItem != null)
			{
				string nameId = Localization.Get (newAwardItem.m_name);
				val += string.Format(Localization.Get ("VipBonus4"), Localization.Get(nameId));
			}
		}
		// At the top tier nothing is appended, so the result is an empty string.
		return val;
	}

	/// <summary>
	/// 获取VIP标题
	/// </summary>
	/// <returns>The title of level.</returns>
	/// <param name="level">Level.</param>
	public static string GetTitleOfLevel(int level)
	{
		string levelStr = string.Empty;
		// Level 0 or below leaves the number out of the title.
		if(level > 0)
			levelStr = level.ToString ();
		return string.Format(Localization.Get("VipTitle"), levelStr);
	}

	/// <summary>
	/// VIP等级的全部特权描述
	/// </summary>
	/// <returns>The level desc.</returns>
	public static string GetDescOfLevel(int level)
	{
		string val = string.Empty;
		if (level == 0)//如果传的0级，那么只需要显示下一级的信息
		{
			VIPConfigData next = VIP.GetConfig(1);
			val += string.Format(Localization.Get("VipBonus1max"), next.hearts_max_add) + "\n";
			val += string.Format(Localization.Get("VipBonus2max"), next.moonscrap_discount * 100f) + "\n";
			val += string.Format(Localization.Get("VipBonus3max"), next.award_game_start_steps, next.award_game_start_seconds) + "\n";
			//vip特供新道具
			DataItem newAwardItem = GetNewAwardItem(1);
			string nameId = Localization.Get(newAwardItem.m_name);
			val += string.Format(Localization.Get("VipBonus4max"), Localization.Get(nameId));
			return val;
		}

		VIPConfigData c = VIP.GetConfig(level);
		VIPConfigData n = VIP.GetConfig(level + 1);

		// Combines the three single-perk descriptions with the same same-value rule, followed by
		// the unlock line for the next tier.
		if (n != null)
		{
			if (c.hearts_max_add == n.hearts_max_add)
				val += string.Format(Localization.Get("VipBonus1max"), c.hearts_max_add) + "\n";
			else
				val += string.Format(Localization.Get("VipBonus1"), c.hearts_max_add, n.hearts_max_add.ToString()) + "\n";

			val += string.Format(Localization.Get("VipBonus2"), c.moonscrap_discount * 100f, n.moonscrap_discount * 100f) + "\n";
			//“开局获赠2步，2级”描述修改
			if (c.award_game_start_steps == n.award_game_start_steps)
				val += string.Format (Localization.Get ("VipBonus3max"), c.award_game_start_steps, c.award_game_start_seconds) + "\n";
			else
				val += string.Format (Localization.Get ("VipBonus3"), c.award_game_start_steps, c.award_game_start_seconds,
			                      n.award_game_start_steps, n.award_game_start_seconds) + "\n";
			//vip升级解锁
			DataItem newAwardItem = GetNewAwardItem(level + 1);
			if (newAwardItem != null)
			{
				string nameId = Localization.Get (newAwardItem.m_name);
				val += string.Format(Localization.Get ("VipBonus4"), Localization.Get(nameId));
			}
		}
		else
		{
			// At the top tier all three perks use the max wording with current values, and no
			// unlock line is added.
			val += string.Format(Localization.Get("VipBonus1max"), c.hearts_max_add) + "\n";
			val += string.Format(Localization.Get("VipBonus2max"), c.moonscrap_discount * 100f) + "\n";
			val += string.Format(Localization.Get("VipBonus3max"), c.award_game_start_steps, c.award_game_start_seconds);
		}
		return val;
	}

	/// <summary>
	/// 关于无限心的文字描述
	/// </summary>
	/// <returns>The desc about heart.</returns>
	public string GetDescAboutHeart()
	{
		return Localization.Get("VipBonus5");
	}

	/// <summary>
	/// 根据等级获取VIP升级或折扣解锁的道具（单个）
	/// </summary>
	/// <returns>The new award item.</returns>
	/// <param name="level">Level.</param>
	private static DataItem GetNewAwardItem(int level)
	{
		// Non-positive levels have no tier to compare against.
		if (level <= 0)
			return null;

		VIPConfigData c = VIP.GetConfig(level - 1);
		VIPConfigData n = VIP.GetConfig(level);
		// Finds the first item whose count rises from level - 1 to level. Example: level 1
		// {1,0,0,0,0} and level 2 {1,1,0,0,0} give a diff of 1 at index 1, so ExtraScore is
		// returned. The caller must pass a level whose config exists; these callers pass 1 or a
		// level already found.
		for(int i = 0; i < n.items_award.Length; ++i)
		{
			int diff = n.items_award[i];
			if(c != null)
				diff -= c.items_award[i];
			if(diff > 0)
				return DataManager.Instance.getItemById(VIP.VIP_AWARD_ITEMS_ID[i]);
		}
		return null;
	}

	public void OperationUpgrade(ZalsaRixSDK.PayCallback fun = null)
	{
		int goodsId;

		// Pays for the next tier's goods id; at the top tier a fixed goods id is used instead. The
		// callback is passed to the SDK unchanged.
		VIPConfigData nextVip = GetConfig(GetCurrentLevel() + 1);
		if(nextVip == null)
			goodsId = 116;
		else
			goodsId = nextVip.goods_id;

		ZalsaRixSDK.Singleton.Pay(goodsId.ToString(), ZalsaRixSDK.PayType.SMS, fun);
	}

	public void OnUpgradeSuccess()
	{
		// At the top tier the level stays the same, but hearts are still refilled and the
		// unlimited hour restarts.
		if(mCurrentLevel < GetMaxLevel().level)//QB-2293：如果已经是最大等级，点击升级，支付成功后 不会提升VIP等级
		{
			//因为升级成功的时候，发一次领取时间为空，这样玩家可以领取东西
			SaveGettingVIPDailyItems(System.DateTime.MinValue);
			//VIP升级成功后，保存当前VIP等级
			mCurrentLevel += 1;
			// Writes the file so that the new tier persists.
			SaveCurrentLevel();
			//设置本地字段中玩家的最大体力数
			GlobalVars.MaxHeartCount = 5 + GetConfig(mCurrentLevel).hearts_max_add;
			SaveDataInJson.Instance.SetInt("maxHeart", GlobalVars.MaxHeartCount);
		}

		//重置红心数量
		GlobalVars.HeartCount = GlobalVars.MaxHeartCount;
		// Heart regeneration restarts from server time, which is stored as text.
		GlobalVars.GetHeartTime = LoginManager.Instance.ServerTime;
		SaveDataInJson.Instance.SetString("GetHeartTime", System.Convert.ToString (GlobalVars.GetHeartTime));
		SaveDataInJson.Instance.SetInt ("HeartCount", GlobalVars.HeartCount);
		SaveDataInJson.Instance.SaveFile ("ArkEncodingData");
		LoginManager.Instance.buyHeart(null, false, false, true);

		// Starts the hour from local time, which IsHeartUnlimited compares with DateTime.Now.
		// SaveUpgradeTime only sets the key and does not call SaveFile.
		mUpgradeTime = System.DateTime.Now;
		SaveUpgradeTime();
	}

	/// <summary>
	/// 领取每日免费道具（如果可以领取）
	/// 本函数会执行回调
	/// </summary>
	/// <returns>The getting daily items.</returns>
	/// <param name="fun">Fun.</param>
	public void OperationGetDailyItems(System.Action<bool> fun)
	{
		// The current tier and fun are handed to LoginManager.claimVip.
		LoginManager.Instance.claimVip(GetCurrentLevel(), fun);
	}

	/// <summary>
	/// 今日是否已经领取过VIP日常道具
	/// </summary>
	/// <returns><c>true</c> if this instance is getted daily items; otherwise, <c>false</c>.</returns>
	public bool IsGotDailyAwards()
	{
		// Shifts server time by 8 hours before taking its date, then compares that date with the
		// stored claim date. The MinValue set on upgrade makes this false.
		return LoginManager.Instance.ServerTime.AddHours(8).Date <= mReceiveDailyItemsDate;
	}

	/// <summary>
	/// 增加每日道具
	/// </summary>
	public List<int> AddDailyItems()
	{
		// Grants every positive count for the current tier and returns the granted indices into
		// VIP_AWARD_ITEMS_ID. It neither checks nor records the claim date, and an unknown tier
		// returns an empty list.
		VIPConfigData config = GetConfig (GetCurrentLevel ());
		List<int> ret = new List<int> ();
		if (config != null) {
			for (int i = 0; i < config.items_award.Length; ++i)
				if (config.items_award [i] > 0) {
					DataManager.Instance.giveItemIns (VIP_AWARD_ITEMS_ID [i], config.items_award [i]);
					ret.Add (i);
				}
		}
		return ret;
	}

	/// <summary>
	/// 获取升级的当前价格
	/// </summary>
	/// <returns>The upgrade price.</returns>
	/// <param name="level">Level.</param>
	public string GetUpgradePrice(int level)
	{
		// Below the top tier, the price comes from the given level's config goods id; otherwise a
		// fixed goods id is used.
		if(level < GetMaxLevel().level)
			return ZalsaRixSDK.Singleton.GetGoodesByGoodsId(GetConfig(level).goods_id.ToString()).m_price;
		else//如果已经是最后一级了，那么给106号商品的价格
			return ZalsaRixSDK.Singleton.GetGoodesByGoodsId("106").m_price;
	}

	/// <summary>
	/// 保存当前VIP等级
	/// </summary>
	private void SaveCurrentLevel()
	{
		int cl = GetCurrentLevel();
		SaveDataInJson.Instance.SetInt("vip", cl);
		SaveDataInJson.Instance.SaveFile("ArkEncodingData");
	}

	/// <summary>
	/// 保存领取VIP每日道具的日期
	/// </summary>
	/// <param name="dt">Dt.</param>
	public void SaveGettingVIPDailyItems(System.DateTime dt)
	{
		// The full time is stored as a timestamp, but only its date is kept in memory for
		// IsGotDailyAwards.
		SaveDataInJson.Instance.SetString("vipTime", LoginManager.dateToTimeStamp(dt).ToString());
		mReceiveDailyItemsDate = dt.Date;
		SaveDataInJson.Instance.SaveFile("ArkEncodingData");
	}

	/// <summary>
	/// 读取领取VIP每日道具的日期
	/// </summary>
	private void ReadGettingDailyItemTime()
	{
		string str = SaveDataInJson.Instance.GetString("vipTime");
		// An empty value leaves MinValue, so today counts as unclaimed; a non-numeric value makes
		// long.Parse throw.
		if (string.Empty != str)
		{
			mReceiveDailyItemsDate = LoginManager.timeStampToDate(long.Parse(str)).Date;
		}
	}

	/// <summary>
	/// 保存无限红心获取时间
	/// </summary>
	private void SaveUpgradeTime()
	{
		// Stores DateTime's culture-dependent text, which ReadUpgradeTime parses back; the file is
		// not saved here.
		SaveDataInJson.Instance.SetString("vip_upgrade_time", mUpgradeTime.ToString());
	}

	/// <summary>
	/// 读取无限红心获取时间
	/// </summary>
	private void ReadUpgradeTime()
	{
		System.DateTime dt = System.DateTime.MinValue;
		// Unparsable text leaves MinValue, which means no hour is active.
		if(System.DateTime.TryParse(SaveDataInJson.Instance.GetString("vip_upgrade_time"), out dt))
			mUpgradeTime = dt;
	}
	/// <summary>
	/// 是否处于无限红心状态
	/// 这个函数可能会修改mUpgradeTime的值
	/// </summary>
	/// <returns><c>true</c> if this instance is heart unlimited; otherwise, <c>false</c>.</returns>
	public bool IsHeartUnlimited()
	{
		if (mUpgradeTime == System.DateTime.MinValue)
			return false;

		// Active only from 0 to 3600 seconds after the start, and a negative span such as a clock
		// moved back also ends it. Example: 1800 seconds returns true, while 3660 clears the start
		// time and returns false.
		if (System.DateTime.Now.Subtract(mUpgradeTime).TotalSeconds > 3600 || System.DateTime.Now.Subtract(mUpgradeTime).TotalSeconds < 0)
		{
			mUpgradeTime = System.DateTime.MinValue;
			SaveUpgradeTime();
			return false;
		}

		return true;
	}

	public System.DateTime GetHeartUnlimitedTime()
	{
		// Without an active hour, this returns MinValue plus one hour.
		return mUpgradeTime.AddHours(1.0);
	}

	public bool IsPopupSale()
	{
		// Only tier-0 players see the sale, and only once AvailabeStageCount reaches
		// SkillToturialUI_m_upgradeLevel.
		if (GetCurrentLevel() > 0)
			return false;

		//tutorials只教威力技能，如果没取到解禁技能，就不弹出对应的Sale界面
		if (GlobalVars.AvailabeStageCount < GlobalVars.SkillToturialUI_m_upgradeLevel)
			return false;
		return true;
	}

	public void CheatClearHeart()
	{
		// Ends any active unlimited hour.
		mUpgradeTime = System.DateTime.MinValue;
		SaveUpgradeTime();
	}
}

/// <summary>
/// One tier's row, parsed from the config.
/// </summary>
public class VIPConfigData
{
	public int goods_id;
	public int level;
	public float moonscrap_discount;// in 1%;
	public int hearts_max_add;
	public int award_game_start_steps;
	public int award_game_start_seconds;
	public int[] items_award;

	public VIPConfigData(){}

	/// <summary>
	/// Expects tokens in this order: goods id, discount, extra max hearts, start steps, start
	/// seconds, then one count per VIP_AWARD_ITEMS_ID entry. Too few tokens throw
	/// IndexOutOfRangeException, non-numeric ones throw FormatException, and extra tokens are
	/// ignored.
	/// </summary>
	public void Parse(int _level, string[] items)
	{
		level = _level;
		int index = 0;
		goods_id = int.Parse (items [index++]);
		moonscrap_discount = float.Parse (items [index++]);
		hearts_max_add = int.Parse (items [index++]);
		award_game_start_steps = int.Parse (items [index++]);
		award_game_start_seconds = int.Parse (items [index++]);
		items_award = new int[VIP.VIP_AWARD_ITEMS_ID.Length];
		for(int i = 0;i<items_award.Length;++i)
			items_award[i] =  int.Parse (items [index++]);
	}
}
