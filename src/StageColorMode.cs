/*
 * Tracks a colour-spawn difficulty level (0–4) for one stage mode and turns it into cumulative
 * colour thresholds. SetRangeConfig stores bound strings per progress breakpoint.
 * UpdateRangeSegment and SetRanges copy the pair around a progress value into rangeBegin and
 * rangeEnd, and UpdateRanges interpolates those into ranges. RefreshDifficulty compares
 * mColorCalc's current value with the current level's range and steps one level up or down.
 * ChangeDifficulty rebuilds mColorRate from that level's row of mColorWeights and asks GameLogic
 * to apply it; the level itself lives in the shared DifficultyManager instance, so every mode
 * reads and writes the same value.
 */
using System;
using Webgame.Utility;

public class StageColorMode
{
    /// <summary>
    /// Marker for a missing value; bounds equal to it are skipped rather than parsed.
    /// </summary>
    const string NAN = "NaN";
    public string mName;
    public DifficultyType mDefaultDifficulty;

    /// <summary>
    /// Progress breakpoints from config; the segment search treats each consecutive pair as one
    /// interval, and null means no range config was loaded.
    /// </summary>
    float[] processPoints;
    /// <summary>
    /// Bound strings, one entry per breakpoint; level 0 only ever gets a max (h_max) and level 4
    /// only a min (vve_min), the levels between get both.
    /// </summary>
    string[] h_max;
    string[] n_min;
    string[] n_max;
    string[] e_min;
    string[] e_max;
    string[] ve_min;
    string[] ve_max;
    string[] vve_min;
    /// <summary>
    /// Rows indexed by difficulty level, each holding weights for the last colours of the stage.
    /// </summary>
    protected float[][] mColorWeights;

    public CrazeColorCalc mColorCalc;
    /// <summary>
    /// Cumulative colour thresholds on a 10000 scale, one per stage colour; null until a difficulty
    /// is applied or when no stage data is set.
    /// </summary>
    public int[] mColorRate;

    public StageColorMode(string name)
    {
        mName = name;
        mColorCalc = new CrazeColorCalc();

        mColorWeights = GetColorWeights();
        // The field initializers only size these arrays, so every slot is filled here, starting
        // unbounded.
        for (int i = 0; i < rangeBegin.Length; i++)
        {
            rangeBegin[i] = new ValueRange();
            rangeEnd[i] = new ValueRange();
            ranges[i] = new ValueRange();
        }
    }

    /// <summary>
    /// Uses the first breakpoint pair with processPoints[i] &lt;= process &lt;= processPoints[i+1],
    /// or segment 0 when none match; e.g. points 0,0.5,1 and process 0.7 give segment 1, so each
    /// bound becomes the pair of its values at indices 1 and 2, and segmentProcess is 0.4.
    /// </summary>
    private void UpdateRangeSegment(float process)
    {
        // Fewer than two breakpoints form no segment, so the ranges keep their previous values.
        if (processPoints == null || processPoints.Length < 2)
        {
            return;
        }
        int segment = 0;
        for (int i = 0; i < processPoints.Length - 1; i++)
        {
            if (processPoints[i] <= process && processPoints[i + 1] >= process)
            {
                segment = i;
                break;
            }
        }
        segmentProcess = (process - processPoints[segment]) / (processPoints[segment + 1] - processPoints[segment]);
        // Each argument is "begin,end" for one bound; an index past that bound's list turns that
        // half into NaN.
        SetRanges(Get_h_max(segment) + "," + Get_h_max(segment + 1), Get_n_min(segment) + "," + Get_n_min(segment + 1), Get_n_max(segment) + "," + Get_n_max(segment + 1), Get_e_min(segment) + "," + Get_e_min(segment + 1), Get_e_max(segment) + "," + Get_e_max(segment + 1), Get_ve_min(segment) + "," + Get_ve_min(segment + 1), Get_ve_max(segment) + "," + Get_ve_max(segment + 1), Get_vve_min(segment) + "," + Get_vve_min(segment + 1));
    }

    /// <summary>
    /// Like the getters below, returns NaN past the list end so short lists don't throw; the list
    /// is set whenever processPoints is, which is the only case that reaches here.
    /// </summary>
    private string Get_h_max(int index)
    {
        if (index < h_max.Length)
        {
            return h_max[index];
        }
        return NAN;
    }

    private string Get_n_min(int index)
    {
        if (index < n_min.Length)
        {
            return n_min[index];
        }
        return NAN;
    }

    private string Get_n_max(int index)
    {
        if (index < n_max.Length)
        {
            return n_max[index];
        }
        return NAN;
    }

    private string Get_e_min(int index)
    {
        if (index < e_min.Length)
        {
            return e_min[index];
        }
        return NAN;
    }

    private string Get_e_max(int index)
    {
        if (index < e_max.Length)
        {
            return e_max[index];
        }
        return NAN;
    }

    private string Get_ve_min(int index)
    {
        if (index < ve_min.Length)
        {
            return ve_min[index];
        }
        return NAN;
    }

    private string Get_ve_max(int index)
    {
        if (index < ve_max.Length)
        {
            return ve_max[index];
        }
        return NAN;
    }

    private string Get_vve_min(int index)
    {
        if (index < vve_min.Length)
        {
            return vve_min[index];
        }
        return NAN;
    }

    /// <summary>
    /// Also writes the shared DifficultyManager level, so the last mode configured sets the current
    /// level.
    /// </summary>
    public void SetDefaultDifficulty(DifficultyType dt)
    {
        mDefaultDifficulty = dt;
        DifficultyManager.mInstance.mDifficulty = mDefaultDifficulty;
    }

    public void InitColorRate()
    {
        // Null when GlobalVars.CurStageData is not set.
        mColorRate = CalcColorRate(mDefaultDifficulty);
    }

    /// <summary>
    /// A process of "NaN" skips everything and leaves this mode without ranges. A bound given as
    /// "NaN" becomes a list of NaN, one per breakpoint; otherwise it is split on commas as-is, so
    /// its length can differ from the breakpoint count.
    /// </summary>
    public void SetRangeConfig(string _h_max, string _n_min, string _n_max, string _e_min, string _e_max, string _ve_min, string _ve_max, string _vve_min, string process)
    {
        if (process == NAN)
        {
            return;
        }
        processPoints = Utils.ParseFloatArray(process.Split(','));

        h_max = new string[processPoints.Length];
        if (_h_max != NAN)
        {
            h_max = _h_max.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                h_max[i] = NAN;
            }
        }

        n_min = new string[processPoints.Length];
        if (_n_min != NAN)
        {
            n_min = _n_min.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                n_min[i] = NAN;
            }
        }

        n_max = new string[processPoints.Length];
        if (_n_max != NAN)
        {
            n_max = _n_max.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                n_max[i] = NAN;
            }
        }

        e_min = new string[processPoints.Length];
        if (_e_min != NAN)
        {
            e_min = _e_min.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                e_min[i] = NAN;
            }
        }

        e_max = new string[processPoints.Length];
        if (_e_max != NAN)
        {
            e_max = _e_max.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                e_max[i] = NAN;
            }
        }

        ve_min = new string[processPoints.Length];
        if (_ve_min != NAN)
        {
            ve_min = _ve_min.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                ve_min[i] = NAN;
            }
        }

        ve_max = new string[processPoints.Length];
        if (_ve_max != NAN)
        {
            ve_max = _ve_max.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                ve_max[i] = NAN;
            }
        }

        vve_min = new string[processPoints.Length];
        if (_vve_min != NAN)
        {
            vve_min = _vve_min.Split(',');
        }
        else
        {
            for (int i = 0; i < processPoints.Length; i++)
            {
                vve_min[i] = NAN;
            }
        }

        // Seeds rangeBegin and rangeEnd from the segment containing progress 0.
        UpdateRangeSegment(0.0f);
    }
    /// <summary>
    /// Only pairs equal to "NaN,NaN" are skipped, leaving that bound at its previous, initially
    /// unbounded, value. Level 0's min and level 4's max are never written, so they stay at
    /// float.MinValue and float.MaxValue.
    /// </summary>
    public void SetRanges(string h_max, string n_min, string n_max, string e_min, string e_max, string ve_min, string ve_max, string vve_min)
    {
        float[] array = null;
        if (h_max != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(h_max.Split(','));
            rangeBegin[0].max = array[0];
            rangeEnd[0].max = array[1];
        }
        if (n_min != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(n_min.Split(','));
            rangeBegin[1].min = array[0];
            rangeEnd[1].min = array[1];
        }
        if (n_max != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(n_max.Split(','));
            rangeBegin[1].max = array[0];
            rangeEnd[1].max = array[1];
        }
        if (e_min != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(e_min.Split(','));
            rangeBegin[2].min = array[0];
            rangeEnd[2].min = array[1];
        }
        if (e_max != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(e_max.Split(','));
            rangeBegin[2].max = array[0];
            rangeEnd[2].max = array[1];
        }
        if (ve_min != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(ve_min.Split(','));
            rangeBegin[3].min = array[0];
            rangeEnd[3].min = array[1];
        }
        if (ve_max != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(ve_max.Split(','));
            rangeBegin[3].max = array[0];
            rangeEnd[3].max = array[1];
        }
        if (vve_min != NAN + "," + NAN)
        {
            array = Utils.ParseFloatArray(vve_min.Split(','));
            rangeBegin[4].min = array[0];
            rangeEnd[4].min = array[1];
        }
    }

    /// <summary>
    /// Bound pair for one level; the defaults span the whole float range, so a bound left unset
    /// never triggers a level change.
    /// </summary>
    class ValueRange
    {
        public float min;
        public float max;
        public ValueRange()
        {
            min = float.MinValue;
            max = float.MaxValue;
        }
    }

    /// <summary>
    /// Indexed by level 0–4: rangeBegin and rangeEnd hold the bounds at the two ends of the current
    /// segment, ranges the interpolated result; segmentProcess is the progress within that segment.
    /// </summary>
    ValueRange[] rangeBegin = new ValueRange[5];
    ValueRange[] rangeEnd = new ValueRange[5];
    ValueRange[] ranges = new ValueRange[5];
    float segmentProcess;

    /// <summary>
    /// Re-picks the segment, then lerps each bound by segmentProcess, which Mathf.Lerp clamps to
    /// 0..1; e.g. begin max 10, end max 20 and progress 0.3 of a segment 0..1 give max 13.
    /// </summary>
    private void UpdateRanges(float process)
    {
        UpdateRangeSegment(process);
        for (int i = 0; i < ranges.Length; i++)
        {
            ranges[i].min = UnityEngine.Mathf.Lerp(rangeBegin[i].min, rangeEnd[i].min, segmentProcess);
            ranges[i].max = UnityEngine.Mathf.Lerp(rangeBegin[i].max, rangeEnd[i].max, segmentProcess);
        }
    }

    /// <summary>
    /// Moves at most one level per call. While GameLogic reports IsInSugaCrashTime the level is
    /// pinned to Normal. Because level 0 has no lower bound and level 4 no upper bound, a step
    /// never leaves 0–4.
    /// </summary>
    public void RefreshDifficulty()
    {
        if (GameLogic.Singleton != null && GameLogic.Singleton.IsInSugaCrashTime())
        {
            ChangeDifficulty(DifficultyType.Normal);
            return;
        }
        DifficultyType difficulty = DifficultyManager.mInstance.mDifficulty;
        int index = (int)difficulty;

        UpdateRanges(mColorCalc.GetResourceProcess());

        // E.g. at level 2 with range [3,8], a value of 9 moves to level 3, 2 moves to level 1, and
        // anything between keeps level 2.
        float val = mColorCalc.GetValue();
        if (val > ranges[index].max)
        {
            difficulty = (DifficultyType)(index + 1);
        }
        else if (val < ranges[index].min)
        {
            difficulty = (DifficultyType)(index - 1);
        }
        if (difficulty != DifficultyManager.mInstance.mDifficulty)
        {
            ChangeDifficulty(difficulty);
        }
    }

    public void ChangeDifficulty(DifficultyType new_type)
    {
        // Recomputes only on a real level change or when mColorRate is null, so repeated calls
        // with the same level don't reapply colours.
        if (new_type != DifficultyManager.mInstance.mDifficulty || mColorRate == null)
        {
            DifficultyManager.mInstance.mDifficulty = new_type;
            mColorRate = CalcColorRate(new_type);
            if (GameLogic.Singleton != null)
            {
                GameLogic.Singleton.ApplyColorRate(false);
            }
        }
    }

    public void ResetDifficulty()
    {
        // Clearing mColorRate makes ChangeDifficulty recompute and reapply even when the level
        // already equals the default.
        mColorRate = null;
        ChangeDifficulty(mDefaultDifficulty);
    }

    /// <summary>
    /// Builds running sums of per-colour weights and scales them so the last threshold is about
    /// 10000. When the stage has more colours than the row has weights, the leading extra colours
    /// weigh 1 each and the row covers the last ones; otherwise only the first ColorCount weights
    /// are used.
    /// </summary>
    protected int[] CalcColorRate(DifficultyType d)
    {
        if (GlobalVars.CurStageData == null)
            return null;

        int[] rate = null;

        if (mColorWeights != null)
        {
            float A = 0.0f;
            float[] pp = new float[GlobalVars.CurStageData.ColorCount];
            float[] l = mColorWeights[(int)d];

            // E.g. 6 colours at level 2 ({1.2,1,1,0.5}): p is 2, the sums are 1,2,3.2,4.2,5.2,5.7,
            // and scaling by 10000/5.7 gives 1754,3508,5614,7368,9122 and about 10000 (truncation
            // can leave 9999).
            int p = pp.Length - l.Length;
            if (p > 0)
            {
                for (int i = 0; i < pp.Length; i++)
                {
                    if (i >= p)
                    {
                        A += l[i - p];
                    }
                    else
                    {
                        A += 1.0f;
                    }
                    pp[i] = A;
                }
            }
            else
            {
                for (int i = 0; i < pp.Length; i++)
                {
                    A += l[i];
                    pp[i] = A;
                }
            }

            float B = 10000.0f / A;
            rate = new int[pp.Length];

            for (int i = 0; i < pp.Length; i++)
            {
                rate[i] = (int)(pp[i] * B);
            }
        }

        return rate;
    }

    /// <summary>
    /// Each colour's share relative to colour 0, from differences of consecutive thresholds; with
    /// the rates above colour 1 gives 1754/1754 = 1 and colour 2 gives 2106/1754 ≈ 1.2. Any
    /// exception, such as a null mColorRate or CurStageData, returns null.
    /// </summary>
    public float[] GetRelativeColorRates()
    {
        try
        {
            var rates = new float[GlobalVars.CurStageData.ColorCount];
            rates[0] = 1.0f;
            for (var i = 1; i < rates.Length; i++)
            {
                rates[i] = (float)(mColorRate[i] - mColorRate[i - 1]) / mColorRate[0];
            }
            return rates;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Each colour's fraction of the last threshold, so the results add up to 1 apart from
    /// rounding; unlike GetRelativeColorRates this throws when mColorRate is null.
    /// </summary>
    public float[] GetColorRates()
    {
        var rates = new float[GlobalVars.CurStageData.ColorCount];
        rates[0] = (float)mColorRate[0] / mColorRate[mColorRate.Length - 1];
        for (var i = 1; i < rates.Length; i++)
        {
            rates[i] = (float)(mColorRate[i] - mColorRate[i - 1]) / mColorRate[mColorRate.Length - 1];
        }
        return rates;
    }

    /// <summary>
    /// Rows 0–4 by level; rows 0 and 1 are equal, and from there each higher row raises the first
    /// weight and lowers the last.
    /// </summary>
    protected float[][] GetColorWeights()
    {
        float[][] template =
        {
            new float[] {1f, 1f, 1f, 1f},
            new float[] {1f, 1f, 1f, 1f},
            new float[] {1.2f, 1f, 1f, 0.5f},
            new float[] {1.4f, 1f, 0.6f, 0.4f},
            new float[] {1.6f, 1f, 0.2f, 0.2f}
        };
        return template;
    }

    /// <summary>
    /// Current level's interpolated range as text, e.g. "[3,8]".
    /// </summary>
    public string GetDebugRange()
    {
        return "[" + ranges[(int)DifficultyManager.mInstance.mDifficulty].min.ToString() + "," + ranges[(int)DifficultyManager.mInstance.mDifficulty].max.ToString() + "]";
    }
}
