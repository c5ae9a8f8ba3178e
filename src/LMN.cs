/*
 * Tracks a progress value mFx against a list of integer targets and decides which tactic names to
 * hand out when the player fails or passes a stage. Rows from "LMNList" become Data entries, and
 * rows from "DVList" map float ranges to an integer dv. Reset picks a dv, scales the stage's row
 * with random factors, and GenerateTargets builds the target list from the result. AddFail raises
 * mFx, OnStagePass consumes the first target and carries part of the leftover forward, and OnEvent
 * reshapes the targets after purchases or returns. Targets, mFx, tactic lists and the first-play
 * flag are written to PlayerPrefs by Save and restored by Load, while a time-bucketed fail log
 * under "FLog" feeds AddFail and ShouldUseFailTactic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LMN 
{
    /// <summary>
    /// One row of LMNList, or a scaled copy built by Reset. GenerateTargets creates L slots whose
    /// values come from N, then appends M as the final target.
    /// </summary>
    public class Data
    {
        public string mLevel;
        public int L;
        public int M;
        public float N;
        public bool mIsJump;
        public TacticList mFailTactics;
        public TacticList mPassTactics;
        public Data(string level, int l, int m, float n, bool is_jump,TacticList fail_tactics,TacticList pass_tactics)
        {
            mLevel = level;
            L = l;
            M = m;
            N = n;
            mIsJump = is_jump;
            mFailTactics = fail_tactics;
            mPassTactics = pass_tactics;
        }
    }
    /// <summary>
    /// A half-open range [min, max) that maps to dv. ReadDVList stores "NaN" bounds as
    /// float.MinValue or float.MaxValue, so a row can be open on either side.
    /// </summary>
    public struct DVData
    {
        public float min;
        public float max;
        public int dv;

        public DVData(float _min, float _max, int _dv)
        {
            min = _min;
            max = _max;
            dv = _dv;
        }
    }

    private float mFx;
    private TacticList mFailTactics;
    private TacticList mPassTactics;
    /// <summary>
    /// Whole seconds, on the DateTime tick scale, when the comeback rule in ShouldUseFailTactic
    /// last fired. It starts at 0, so the first time check always passes.
    /// </summary>
    private long mComback3Hours;
    /// <summary>
    /// Time in seconds of the last OnBuyHeart call. ShouldUseFailTactic counts a purchase within
    /// the past hour as a reason to use fail tactics.
    /// </summary>
    private long mEventHeartTime;
    private List<Data> mDataList = new List<Data>();
    private List<DVData> mDVList = new List<DVData>();
    /// <summary>
    /// Index 0 is the threshold that mFx is compared against. Later entries wait their turn and
    /// move to the front as OnStagePass removes the first one.
    /// </summary>
    private List<int> mTargets = new List<int>();

    /// <summary>
    /// While true, ShouldUseFailTactic returns true at once. AddFail clears it and OnStagePass sets
    /// it again.
    /// </summary>
    private bool mIsFirstPlay = true;

	// log
    private List<LogEntry> mLogs = new List<LogEntry>();
    /// <summary>
    /// Length of a log bucket in seconds. AddFailLog opens a new bucket only when the newest bucket
    /// started more than 1800 seconds ago; otherwise the fail is counted in that bucket.
    /// </summary>
    private int mLogInterval =1800;

    /// <summary>
    /// One fail-log bucket: its start time in seconds and the number of fails counted in it. It is
    /// serialized as "time,times", and LoadFailLog reads these pairs back two fields at a time.
    /// </summary>
    private class LogEntry
    {
        public long time;
        public int times;

        public LogEntry(long t, int count)
        {
            time = t;
            times = count;
        }

        /// <summary>
        /// Declared without override, so SaveFailLog gets this format only because it calls the
        /// method through a LogEntry-typed reference.
        /// </summary>
        public string ToString()
        {
            return time.ToString() + "," + times.ToString();
        }

        public void AddLog()
        {
            ++times;
        }
    }

    public enum ModelEvent
    {
        BuyHeart,
        LongComeback,
        ShortComeback,
    }
    
    /// <summary>
    /// DVList is read before LMNList. A malformed row in either file makes a Parse call throw, and
    /// the constructor fails with it.
    /// </summary>
    public LMN()
    {
        ReadDVList("DVList");
        ReadLMNList("LMNList");
    }
    
    private static LMN _singelton = null;
    /// <summary>
    /// The first call builds the instance, which reads both config files at that moment.
    /// </summary>
    public static LMN Singleton()
    {
        if (_singelton == null)
        {
            _singelton = new LMN();
        }
        return _singelton;
    }

    /// <summary>
    /// Each value holds space-separated fields: L, M, N (parsed with the invariant culture), a jump
    /// flag that counts only when it is "1", and then comma-separated fail and pass ids. For
    /// example, "10 5 2.5 0 1,3 2" gives L=10, M=5, N=2.5, not a jump stage, fail tactics
    /// TestTactic1 and TestTactic3, and pass tactic TestTactic2. Rows are appended in GetKeys
    /// order, and GetNextData treats that order as the stage sequence.
    /// </summary>
    private void ReadLMNList(string file)
    {
        Webgame.Utility.ConfigOperator configFile = new Webgame.Utility.ConfigOperator(file);
		configFile.Read();
        foreach (string key in configFile.GetKeys())
        {
            string s = configFile.GetStringValue(key);
            string[] vals = s.Split(' ');
            int n = int.Parse(vals[0]);
            int m = int.Parse(vals[1]);
            float lam = float.Parse(vals[2], CultureInfo.InvariantCulture);
            bool is_jump = vals[3] == "1";
            TacticList fail_tactics = ParseTacticList(vals[4]);
            TacticList pass_tactics = ParseTacticList(vals[5]);
            mDataList.Add(new Data(key, n, m, lam, is_jump,fail_tactics.Clone(),pass_tactics.Clone()));
        }
    }

    /// <summary>
    /// Each comma-separated id gets the "TestTactic" prefix. An empty input still produces one
    /// entry, because Split returns a single empty element.
    /// </summary>
    private TacticList ParseTacticList(string s)
    {
        TacticList d = new TacticList();
        string[] ttt = s.Split(',');
        for (int i = 0; i < ttt.Length; ++i)
        {
            d.Add("TestTactic" + ttt[i]);
        }
        return d;
    }

    /// <summary>
    /// Each line holds "min max dv". ReadDVList keeps the line order, and Reset uses the first
    /// range that matches.
    /// </summary>
    private void ReadDVList(string file)
    {
        string[] csvLines = Utils.ReadTextFileToArray(file);
        foreach (string l in csvLines)
        {
            DVData d = new DVData();
            string[] vals = l.Split(' ');
            if (vals[0] == "NaN")
            {
                d.min = float.MinValue;
            }
            else
            {
                d.min = float.Parse(vals[0], CultureInfo.InvariantCulture);
            }
            if (vals[1] == "NaN")
            {
                d.max = float.MaxValue;
            }
            else
            {
                d.max = float.Parse(vals[1], CultureInfo.InvariantCulture);
            }
            d.dv = int.Parse(vals[2]);
            mDVList.Add(d);
        }
    }

    /// <summary>
    /// A slot is 0 unless i+1 is even. In that case the slot is floor(1.33N) when (i+1)/2 is even
    /// and floor(0.66N) when it is odd. With L=4 and N=3 the list is [0, 1, 0, 3], and then M is
    /// appended. With L=0 the list holds only M and is left unchanged. ApplyTactics and Save then
    /// run on the newly built list.
    /// </summary>
    private void GenerateTargets(Data lmn)
    {
        mTargets.Clear();
        float dt = 0;
        for (int i = 0; i < lmn.L; ++i)
        {
            int val = 0;
            if ((i + 1) % 2 == 0)
            {
                dt += lmn.N;
                if ((i + 1) / 2 % 2 == 0)
                {
                    val = Mathf.FloorToInt(1.33f * lmn.N);
                }
                else
                {
                    val = Mathf.FloorToInt(0.66f * lmn.N);
                }
            }
            mTargets.Add(val);
            dt -= val;
        }
        mTargets.Add(lmn.M);
        if (mTargets.Count >= 2)
        {
            mTargets[0] = 0;
        }
        ApplyTactics(lmn);
        Save();
    }

    /// <summary>
    /// mFx returns to zero. dv comes from the first DVList range that contains _dena, and stays 0
    /// when no range matches. An unknown stage falls back to Level0 through GetData.
    /// </summary>
    public void Reset(string cur_stage, float _dena)
    {
        mFx = 0f;
        int dv = 0;
        foreach (DVData d in mDVList)
        {
            if (_dena >= d.min && _dena < d.max)
            {
                dv = d.dv;
                break;
            }
        }
        Data level=GetData(cur_stage);
        if(level!=null)
        {
            // Each of the three values draws its own random factor. With dv=5, L=10 and a factor
            // of 1.0, n=(int)(0.5+1.0*10)=10, and m and lam both scale their base values by
            // (0.5+0.5)=1.0. The tactic lists are cloned, so later changes leave the config row
            // alone.
            int n = (int)(0.5 + (1.2f - dv / 25f) * level.L * UnityEngine.Random.Range(0.8f, 1.2f));
            int m = (int)(0.5 + (0.5f + dv / 10f) * level.M * UnityEngine.Random.Range(0.8f, 1.2f));
            float lam = (0.5f + dv / 10f) * UnityEngine.Random.Range(0.8f, 1.2f) * level.N;
			GenerateTargets(new Data(cur_stage, n, m, lam, level.mIsJump,level.mFailTactics.Clone(),level.mPassTactics.Clone()));
        }
    }
    
    private int IndexOfStage(string stage)
    {
        for (int i = 0; i < mDataList.Count; ++i)
        {
            if (mDataList[i].mLevel == stage)
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// An unknown stage returns the Level0 row, which relies on a row with that name being present
    /// in LMNList.
    /// </summary>
    private Data GetData(string stage)
    {
        int index = IndexOfStage(stage);
        if (index == -1)
        {
            return mDataList[IndexOfStage("Level0")];
        }
        else
        {
            return mDataList[index];
        }
    }

    /// <summary>
    /// Returns the row after the stage in config order. It returns null for an unknown stage or for
    /// the last row.
    /// </summary>
    private Data GetNextData(string stage)
    {
        int index = IndexOfStage(stage);
        if (index == -1)
        {
            return null;
        }
        else if (index + 1 < mDataList.Count)
        {
            return mDataList[index + 1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false when there are no targets.
    /// </summary>
    public bool IsBelowFailTarget()
    {
        if (mTargets.Count < 1)
        {
            return false;
        }
        return mFx < mTargets[0];
    }

    /// <summary>
    /// Expects at least one target to exist.
    /// </summary>
    public void ReachFailTarget()
    {
        mFx = mTargets[0];
        Save();
    }

    /// <summary>
    /// logCount adds up the fails in every retained bucket; RemoveOldFailLogs keeps roughly the
    /// last three days. The step is 1.3 up to 5 fails, then falls linearly to 0.5 at 90 fails. For
    /// example, 47 fails gives 1.3 - 42/85*0.8 ≈ 0.905. This method does not write to the log;
    /// AddFailLog does that.
    /// </summary>
    public void AddFail()
    {
        int logCount = 0;
        for (int i = 0; i < mLogs.Count; ++i)
        {
            logCount += mLogs[i].times;
        }
        if (logCount <= 5)
        {
            mFx += 1.3f;
        }
        else if (logCount <= 90)
        {
            mFx += 1.3f - (logCount - 5) / 85f * 0.8f;
        }
        else
        {
            mFx += 0.5f;
        }
        mIsFirstPlay = false; 
        Save();
    }

    public void OnStagePass()
    {
        string cur_stage = GlobalVars.CurStageData.mConfigFile;
        Data next_data = GetNextData(cur_stage);
        // On the last stage, or one missing from config, the targets are cleared and mFx is reset.
        if (GetData(cur_stage) == null || next_data == null)
        {
            mTargets.Clear();
            mFx = 0f;
            return;
        }
        if (mTargets.Count == 0)
        {
            return;
        }

        // Keeps 70% of the remaining gap, truncated toward zero. A target of 10 with mFx of 4
        // gives (int)4.2 = 4. The value is negative when mFx has already passed the target.
        int remain = (int)((mTargets[0] - mFx) * 0.7f);
        
        mIsFirstPlay = true;

        // Moving from a jump stage to a normal stage drops the jump's leading target, discards the
        // leftover and loads the next stage's tactics.
        if (GetData(cur_stage).mIsJump && !next_data.mIsJump)
        {
            remain = 0;
            mTargets.RemoveAt(0);
            mFx = 0f;
            
            ApplyTactics(next_data);
            mIsFirstPlay=true;
        }
        else if (GetData(cur_stage).mIsJump && next_data.mIsJump)
        {
            mFx = 0f;
            mPassTactics = next_data.mPassTactics.Clone();
        } 
        else 
        {
            bool common2jump = !GetData(cur_stage).mIsJump && next_data.mIsJump;
            
            mTargets.RemoveAt(0);
            mFx = 0f;
            
            // When nothing positive is left over and the list is empty, Reset builds a fresh list
            // for the next stage. Otherwise the leftover, which may be negative, is added to the
            // new first target or becomes the only target.
            if (remain <= 0 && mTargets.Count == 0)
            {
                if (next_data != null)
                {
                    Reset(next_data.mLevel, 0);
                }
            }
            else
            {
                if (mTargets.Count > 0)
                {
                    mTargets[0] += remain;
                }
                else
                {
                    mTargets.Add(remain);
                }
                ApplyTactics(next_data);
            }

            // Moving from a normal stage to a jump stage puts a 0 target at the front, so the jump
            // stage starts from its own threshold.
            if (common2jump)
            {
                EnterJumpLevel(next_data);
            }
        }
        Save();
    }

    /// <summary>
    /// Copies the lists only when the row and its fail list are non-null. It clones them, so
    /// GenMoreTactic and NextTactic leave the config rows unchanged.
    /// </summary>
    private void ApplyTactics(Data data)
    {
        if (data != null && data.mFailTactics != null)
        {
            mPassTactics = data.mPassTactics.Clone();
            mFailTactics = data.mFailTactics.Clone();
        }
    }

    /// <summary>
    /// Targets are joined with commas under LMNEFx, and mFx goes under LMNFx. Load reads LMNFT and
    /// LMNPT back through ParseTacticList.
    /// </summary>
    public void Save()
    {
        string gt = string.Empty;
        for (int i = 0; i < mTargets.Count; ++i)
        {
            gt = gt + mTargets[i] + ",";
        }

        gt = gt.TrimEnd(',');
        PlayerPrefs.SetFloat("LMNFx", mFx);
        PlayerPrefs.SetString("LMNEFx", gt);
        PlayerPrefs.SetString("LMNFT", mFailTactics.ToString());
        PlayerPrefs.SetString("LMNPT", mPassTactics.ToString());
        PlayerPrefs.SetInt("IsFirstPlay", mIsFirstPlay?1:0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// State is restored only when a non-empty target string was saved. AddRange appends, so any
    /// targets already present are kept alongside the loaded ones. When nothing is saved, Reset
    /// starts from the farthest stage with _dena 0.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey("LMNEFx") && PlayerPrefs.GetString("LMNEFx").Length > 0)
        {
            mTargets.AddRange(Utils.ParseIntArray(PlayerPrefs.GetString("LMNEFx").Split(',')));
            mFx = PlayerPrefs.GetFloat("LMNFx");
            mFailTactics = ParseTacticList(PlayerPrefs.GetString("LMNFT"));
            mPassTactics = ParseTacticList(PlayerPrefs.GetString("LMNPT"));
            mIsFirstPlay = PlayerPrefs.GetInt("IsFirstPlay") == 1;
        }
        else
        {
            string farestest_stage = StageData.GetFarthestStage();
            Reset(farestest_stage, 0);
        }
    }
    
    /// <summary>
    /// The 0 inserted at index 0 becomes the jump stage's first threshold, and the earlier targets
    /// move back by one.
    /// </summary>
    public void EnterJumpLevel(Data lmn)
    {
        mTargets.Insert(0, 0);
        mFx = 0;
        mPassTactics = lmn.mPassTactics;
        mFailTactics = lmn.mFailTactics;
    }
    
    /// <summary>
    /// When fail tactics are favoured, the next fail tactic is returned with 80% chance and
    /// "TestTactic2" otherwise. When they are not favoured, that chance drops to 20%.
    /// </summary>
    public string GetFailTactic()
    {
        bool use_fail = ShouldUseFailTactic();

        if (use_fail)
        {
            return UnityEngine.Random.Range(0f, 1f) < 0.8f ? mFailTactics.NextTactic() : "TestTactic2"; 
        }
        else
        {
            return UnityEngine.Random.Range(0f, 1f) < 0.2f ? mFailTactics.NextTactic() : "TestTactic2";
        }
    }

    /// <summary>
    /// Whole buckets are counted by their start time, so a bucket that started before the window is
    /// left out even if its fails were recent.
    /// </summary>
    public int GetFailCountInLastSeconds(long span)
    {
        int count = 0;
        long since = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - span;
        for (int i = 0; i < mLogs.Count; ++i)
        {
            if (mLogs[i].time >= since)
                count += mLogs[i].times;
        }
        return count;
    }

    /// <summary>
    /// Reasons are checked in order: first play, then a return after more than 0.125 days (3
    /// hours), then being out of hearts. The comeback reason stamps the current time, so it can
    /// fire at most once every three hours.
    /// </summary>
    private bool ShouldUseFailTactic()
    {
        if (mIsFirstPlay)
        {
            return true;
        }
        
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        if (mComback3Hours < now - 3 * 60 * 60 && GlobalVars.DaysSinceLastPlay > 0.125f)
        {
            mComback3Hours = now;
            return true;
        }
        
        // With no hearts and none received, fail tactics are favoured while the past hour's fails
        // stay below MaxHeartCount or a heart was bought within that hour.
        if (GlobalVars.HeartCount == 0 && LoginManager.Instance.ReceiveHeart.Count == 0)
        {
			int count = GetFailCountInLastSeconds(3600);
			long since = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - 3600;

			if (count < GlobalVars.MaxHeartCount || mEventHeartTime > since)
            {
                return true;
            } 
        } 

        return false;
    }

    /// <summary>
    /// Stamps the purchase time and increments a persistent purchase counter. OnEvent's
    /// single-target branch reads that counter.
    /// </summary>
    public void OnBuyHeart()
    {
        mEventHeartTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        if (!PlayerPrefs.HasKey("qqfdsfsfswwlkCount"))
        {
            PlayerPrefs.SetInt("qqfdsfsfswwlkCount", 0);
        }
        PlayerPrefs.SetInt("qqfdsfsfswwlkCount", PlayerPrefs.GetInt("qqfdsfsfswwlkCount") + 1);
    }

    public string GetPassTactic()
    {
        return mPassTactics.NextTactic();
    }

	/// <summary>
	/// Reads "time,times" pairs, and a trailing odd field is ignored because the loop runs to
	/// Length/2. An empty history splits into one empty field, so no entries are added. Old buckets
	/// are then pruned and the trimmed log is written back.
	/// </summary>
	public void LoadFailLog()
	{
		mLogs.Clear();
		string history = PlayerPrefs.GetString("FLog").Trim(',');
		string[] cc = history.Split(',');
		for (int i = 0; i < cc.Length / 2; ++i)
		{
			mLogs.Add(new LogEntry(long.Parse(cc[i * 2]), int.Parse(cc[i * 2 + 1])));
		}
		RemoveOldFailLogs();
		SaveFailLog();
	}

    /// <summary>
    /// Sets FLog without calling PlayerPrefs.Save, so the value reaches disk on the next Save or
    /// when Unity writes PlayerPrefs on exit.
    /// </summary>
    public void SaveFailLog()
    {
        string words = string.Empty;
        for (int i = 0; i < mLogs.Count; ++i)
        {
            words = words + mLogs[i].ToString() + ",";
        }
        words = words.TrimEnd(',');
        PlayerPrefs.SetString("FLog", words);
    }

    /// <summary>
    /// If the newest bucket started at t=1000, a fail at now=2900 opens a new bucket, since 2800
    /// &lt; 2900. A fail at now=2700 is counted in the existing bucket.
    /// </summary>
    public void AddFailLog()
    {
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        if (mLogs.Count == 0)
        {
            mLogs.Add(new LogEntry(now, 0));
        }
        if (mLogs[mLogs.Count-1].time + mLogInterval < now)
        {
            mLogs.Add(new LogEntry(now, 0));
        }
        LogEntry current = mLogs[mLogs.Count - 1];
        current.AddLog();
        RemoveOldFailLogs();
        SaveFailLog();
    }

    /// <summary>
    /// Removes only the leading buckets older than three days. It stops at the first recent one,
    /// relying on AddFailLog appending buckets in time order.
    /// </summary>
    public void RemoveOldFailLogs()
    {
        long threeDaysAgo = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - 3 * 24 * 60 * 60;
        int delIndex = 0;
        for (int i = 0; i < mLogs.Count; ++i)
        {
            if (mLogs[i].time < threeDaysAgo)
            {
                ++delIndex;
            }
            else
            {
                break;
            }
        }
        if (delIndex > 0)
        {
            mLogs.RemoveRange(0, delIndex);
        }
    }

    /// <summary>
    /// With two or more targets, every event sets the first target to mFx-3N, which is below mFx,
    /// and raises the second by about 2.1N. For example, mFx=10 and N=2 give a first target of 4.
    /// With a single target, a new second target is built from 70% of the remaining gap, and the
    /// first is set to mFx or mFx plus 1 or 2.
    /// </summary>
    public void OnEvent(ModelEvent t)
    {
		if (t == ModelEvent.BuyHeart)
        {
            OnBuyHeart();
        }

        // OnBuyHeart runs first, so the purchase counter checked below already includes this
        // purchase.
        if (t == ModelEvent.BuyHeart)
        {
            Data data = GetData(StageData.GetFarthestStage());
            if (data == null)
            {
                return;
            }
            if (mTargets.Count > 1)
            {
                mTargets[0] = (int)(mFx - (data.N * 3));
                mTargets[1] = (int)(mTargets[1] + data.N * 2.1f);
            }
            else if (mTargets.Count == 1)
            {
                // For the first two purchases the new target gets no +5, and the first target is
                // always exactly mFx.
                if (PlayerPrefs.GetInt("qqfdsfsfswwlkCount") <= 2)
                {
                    mTargets.Add((int)((int)(mTargets[0] - mFx) * 0.7f));
                    mTargets[0] = (int)mFx;
                }
                else
                {
                    mTargets.Add((int)((mTargets[0] - mFx) * 0.7f + 5));
                    if (UnityEngine.Random.Range(0f, 1f) < 0.7f)
                    {
                        mTargets[0] = (int)mFx;
                    }
                    else
                    {
                        mTargets[0] = (int)mFx + UnityEngine.Random.Range(1, 3);
                    }
                }
            }
		}
        else if (t == ModelEvent.LongComeback)
        {
            Data data = GetData(StageData.GetFarthestStage());
            if (data == null)
            {
                return;
            }
            if (mTargets.Count > 1)
            {
                mTargets[0] = (int)(mFx - (data.N * 3));
                mTargets[1] = (int)(mTargets[1] + data.N * 2.1f);
            }
            else if (mTargets.Count == 1)
            {
                mTargets.Add((int)((mTargets[0] - mFx) * 0.7f + 5));
                // A long comeback keeps the first target at mFx only 30% of the time;
                // Random.Range(1, 3) adds 1 or 2 otherwise.
                if (UnityEngine.Random.Range(0f, 1f) < 0.3f)
                {
                    mTargets[0] = (int)mFx;
                }
                else
                {
                    mTargets[0] = (int)mFx + UnityEngine.Random.Range(1, 3);
                }
            }
        }
        else if (t == ModelEvent.ShortComeback)
        {
            Data data = GetData(StageData.GetFarthestStage());
            if (data == null)
            {
                return;
            }
            if (mTargets.Count > 1)
            {
                mTargets[0] = (int)(mFx - (data.N * 3));
                mTargets[1] = (int)(mTargets[1] + data.N * 2.1);
            }
            else if (mTargets.Count == 1)
            {
                mTargets.Add((int)((mTargets[0] - mFx) * 0.7f + 5));
                // A short comeback always lifts the first target 1 or 2 above mFx.
                mTargets[0] = (int)mFx + UnityEngine.Random.Range(1, 3);
            }
        }

        Save();
    }

    /// <summary>
    /// Uses the farthest stage, not the current one. On a normal stage with exactly one pass tactic
    /// left, it extends the list with 2 to 4 more from that row, because the upper bound of the
    /// integer Random.Range is exclusive.
    /// </summary>
    public void OnAlmostPassStage()
    {
        Data lmn = GetData(StageData.GetFarthestStage());
        if (!lmn.mIsJump && mPassTactics.GetTacticCount() == 1)
        {
            mPassTactics.GenMoreTactic(lmn.mPassTactics, UnityEngine.Random.Range(2, 5));
            Save();
        }
    }
}
