/*
 * Picks a StageColorMode by weighted chance from a JSON resource under PlayerModelConfig, falling
 * back to Chooser_default when the named file does not load. The file supplies comeback entries,
 * gated by days away and a shared use count, and fail entries, gated by a fail-count range.
 * ChooseTactic tries comeback first and increments the static use counter on every comeback pick;
 * otherwise it uses the first matching fail entry, or returns null. Once a comeback entry matches
 * it is cached, and later calls either reuse it or skip comeback entirely. Modify overwrites the
 * ranges of entries by their position in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticChooser
{
    private const string CONFIG_FILE_NAME = "Chooser_default";

    //根据连续死亡的次数选取战斗的方式
    private class FailData
    {
        /// <summary>
        /// The range is inclusive at both ends, and MaxCount is optional in the JSON.
        /// </summary>
        private int mFailCountMin;
        private int mFailCountMax = int.MaxValue;
        private List<StageColorMode> mTactics = new List<StageColorMode>();
        private List<float> mChance = new List<float>();

        public FailData()
        {
        }

        /// <summary>
        /// MinCount and Tactic are required. Each Tactic element gives a Name and a Chance, and the
        /// Chance is parsed with the current culture. mTactics and mChance stay parallel by index.
        /// </summary>
        public void Parse(Hashtable json)
        {
            mFailCountMin = int.Parse(json["MinCount"].ToString());
            if (json["MaxCount"] != null)
            {
                mFailCountMax = int.Parse(json["MaxCount"].ToString());
            }
            ArrayList array = json["Tactic"] as ArrayList;
            foreach (var tactic in array)
            {
                string t_name = (tactic as Hashtable)["Name"].ToString();
                mTactics.Add(StageColorModeMgr.GetConfigByName(t_name));
                float t_chance = float.Parse((tactic as Hashtable)["Chance"].ToString());
                mChance.Add(t_chance);
            }
        }

        public bool IsCanUse(int fail_count)
        {
            if (fail_count >= mFailCountMin && fail_count <= mFailCountMax)
                return true;
            return false;
        }

        /// <summary>
        /// Reseeding from the clock changes the shared UnityEngine.Random state that other callers
        /// draw from. Chances add up cumulatively: with chances [0.2, 0.5, 0.3] and a roll of 0.6,
        /// the sums are 0.2 and then 0.7, so index 1 is chosen. A roll above the total picks the
        /// last tactic.
        /// </summary>
        public StageColorMode Choose()
        {
            UnityEngine.Random.seed = (int)(DateTime.Now.Ticks % 1000000);
            float ran = UnityEngine.Random.Range(0f, 1f);
            float chance_sum = 0;
            for (int i = 0; i < mChance.Count; ++i)
            {
                chance_sum += mChance[i];
                if (ran <= chance_sum)
                {
                    return mTactics[i];
                }
            }
            return mTactics[mTactics.Count - 1];
        }

        /// <summary>
        /// Leaving out the maximum resets it to int.MaxValue, which opens the range at the top.
        /// </summary>
        public void Modify(int fail_count_min, int fail_count_max = int.MaxValue)
        {
            mFailCountMin = fail_count_min;
            mFailCountMax = fail_count_max;
        }
    };

    private class ComebackData
    {
        private float mMinDays;
        private float mMaxModeCount;
        private float mMaxDays = float.MaxValue;
        private List<StageColorMode> mTactics = new List<StageColorMode>();
        private List<float> mChance = new List<float>();

        public ComebackData()
        {
        }

        /// <summary>
        /// MinDay, MaxDay and MaxUsingCount are parsed as ints, so the JSON needs whole numbers;
        /// Modify can still set fractional values.
        /// </summary>
        public void Parse(Hashtable json)
        {
            mMinDays = int.Parse(json["MinDay"].ToString());
            if (json["MaxDay"] != null)
            {
                mMaxDays = int.Parse(json["MaxDay"].ToString());
            }
            mMaxModeCount = int.Parse(json["MaxUsingCount"].ToString());
            ArrayList array = json["Tactic"] as ArrayList;
            foreach (var tactic in array)
            {
                string t_name = (tactic as Hashtable)["Name"].ToString();
                mTactics.Add(StageColorModeMgr.GetConfigByName(t_name));
                float t_chance = float.Parse((tactic as Hashtable)["Chance"].ToString());
                mChance.Add(t_chance);
            }
        }

        public void Modify(float max_using_count, float minday, float maxday = float.MaxValue)
        {
            mMaxModeCount = max_using_count;
            mMinDays = minday;
            mMaxDays = maxday;
        }

        //是否可用这一模式
        public bool IsCanUse(float interval_day, int usedTimes)
        {
            // The use cap is checked first, so once the shared count reaches it the entry is
            // refused for any number of days.
            if (usedTimes >= mMaxModeCount)
                return false;
            if (interval_day >= mMinDays && interval_day <= mMaxDays)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same cumulative pick as FailData.Choose but does not reseed.
        /// </summary>
        public StageColorMode Choose()
        {
            float ran = UnityEngine.Random.Range(0f, 1f);
            float chance_sum = 0;
            for (int i = 0; i < mChance.Count; ++i)
            {
                chance_sum += mChance[i];
                if (ran <= chance_sum)
                {
                    return mTactics[i];
                }
            }
            return mTactics[mTactics.Count - 1];
        }
    }

    /// <summary>
    /// Set by the first matching scan, and nothing in this class clears it.
    /// </summary>
    private TacticChooser.ComebackData mLastComebackData;
    private bool mIsInComebackMode;
    //Json配置文本
    private TextAsset mText;

    private string mConfigFileName = string.Empty;

    private List<ComebackData> mComebackList = new List<ComebackData>();
    /// <summary>
    /// Static, so every TacticChooser instance adds to and reads the same count.
    /// </summary>
    public static int mComebackModeUsingCount = 0;

    private List<FailData> mFailDataList = new List<FailData>();
    
    /// <summary>
    /// An empty filename skips the first load and goes straight to the fallback. The JSON must
    /// contain ComebackList and FailDataList arrays.
    /// </summary>
    public TacticChooser(string filename)
    {
        if (filename != string.Empty)
        {
            mText = Resources.Load("PlayerModelConfig/" + filename) as TextAsset;
        }
        if (mText == null)
        {
            Debug.LogError("PlayerModel: Load tactic chooser file error: " + filename);
            mConfigFileName = CONFIG_FILE_NAME;
            mText = Resources.Load("PlayerModelConfig/" + CONFIG_FILE_NAME) as TextAsset;
        }
        else
        {
            mConfigFileName = filename;
        }
        if (mText != null)
        {
            Debug.Log("PlayerModel: Load tactic chooser file success: " + mConfigFileName);
        }

        Hashtable data = JSON.JsonDecode(mText.text) as Hashtable;
        var framework = data["ComebackList"] as ArrayList;
        foreach( var comeback in framework)
        {
            Hashtable ss = comeback as Hashtable;
            ComebackData d = new ComebackData();
            d.Parse(ss);
            mComebackList.Add(d);
        }

        framework = data["FailDataList"] as ArrayList;
        foreach (var failcount in framework)
        {
            Hashtable ss = failcount as Hashtable;
            FailData d = new FailData();
            d.Parse(ss);
            mFailDataList.Add(d);
        }
    }

    /// <summary>
    /// Comeback entries take priority over fail-count entries. A null result means neither kind
    /// matched.
    /// </summary>
    public StageColorMode ChooseTactic(float comeback_days, int fail_count)
    {
        StageColorMode ret = null;

        ComebackData comback_data = GetValidComebackData(comeback_days);
        if (comback_data != null)
        {
            ret = comback_data.Choose();
            ++mComebackModeUsingCount;
            return ret;
        }

        FailData fail_data = GetValidFailData(fail_count);
        if (fail_data != null)
        {
            ret = fail_data.Choose();
            return ret;
        }
        return null;
    }

    /// <summary>
    /// With a cached entry, only that entry is rechecked and other entries are never scanned.
    /// Without one, the first match in list order is cached and returned.
    /// </summary>
    private ComebackData GetValidComebackData(float comeback_interval_days)
    {
        if (mLastComebackData != null)
        {
            if (mLastComebackData.IsCanUse(comeback_interval_days, mComebackModeUsingCount))
            {
                return mLastComebackData;
            }

            return null;
        }
        for (int i = 0; i < mComebackList.Count; ++i)
        {
            if (mComebackList[i].IsCanUse(comeback_interval_days, mComebackModeUsingCount))
            {
                mLastComebackData = mComebackList[i];
                break;
            }
        }

        return mLastComebackData;
    }

    /// <summary>
    /// When ranges overlap, the earliest entry in the list wins.
    /// </summary>
    private FailData GetValidFailData(int fail_count)
    {
        for (int i = 0; i < mFailDataList.Count; ++i)
        {
            if (mFailDataList[i].IsCanUse(fail_count))
            {
                return mFailDataList[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Colon-separated parts apply to entries by index, and extra parts are ignored. "3,1,7:2,7"
    /// sets comeback entry 0 to 3 uses over days 1–7, and entry 1 to 2 uses from day 7 with no
    /// upper limit. Parts with any other field count, and the literal "null", change nothing.
    /// </summary>
    public void Modify(string comeback_modify, string fail_modify = "")
    {
        if (comeback_modify != "null" && !string.IsNullOrEmpty(comeback_modify))
        {
            string[] modifys = comeback_modify.Split(':');

            for (int i = 0; i < mComebackList.Count && i < modifys.Length; ++i)
            {
                string[] ss = modifys[i].Split(',');
                if (ss.Length == 3)
                {
                    mComebackList[i].Modify(float.Parse(ss[0]), float.Parse(ss[1]), float.Parse(ss[2]));
                }
                else if (ss.Length == 2)
                {
                    mComebackList[i].Modify(float.Parse(ss[0]), float.Parse(ss[1]));
                }
            }
        }
        
        if (fail_modify != "null" && !string.IsNullOrEmpty(fail_modify))
        {
            // Each part is "min" or "min,max". For example, "0,2:3" makes fail entry 0 cover 0–2
            // and entry 1 cover 3 and above.
            string[] modifys = fail_modify.Split(':');

            for (int i = 0; i < mFailDataList.Count && i < modifys.Length; ++i)
            {
                string[] ss = modifys[i].Split(',');
                if (ss.Length == 1)
                {
                    mFailDataList[i].Modify(int.Parse(ss[0]));
                }
                else if (ss.Length == 2)
                {
                    mFailDataList[i].Modify(int.Parse(ss[0]), int.Parse(ss[1]));
                }
            }
        }
    }
}
