/*
 * Loads per-level experience settings from the LevelsExpSP config into a static dictionary keyed
 * by level. The dictionary is filled lazily on the first GetConfig call. Calling Load directly
 * rebuilds the table from scratch.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;


public class LevelsExpSPConfig
{
    public int level;
    public int exp;
    public int[] moonScrapFields;

    private static Dictionary<int, LevelsExpSPConfig> mLevels = null;
    public static LevelsExpSPConfig GetConfig(int level)
    {
        // The table loads lazily on first use. After that, an unknown level returns null rather
        // than throwing.
        if (mLevels == null) Load();
        if (mLevels.ContainsKey(level))
            return mLevels[level];
        return null;
    }

    public static void Load()
    {
        mLevels = new Dictionary<int, LevelsExpSPConfig>();
        ConfigOperator cfg = new ConfigOperator("LevelsExpSP");
        cfg.Read();
        string[] keys = cfg.GetKeys();
        foreach (string key in keys)
        {
            string data = cfg.GetStringValue(key);
            // Splitting on single spaces leaves empty tokens wherever spaces repeat. The loop
            // below drops those tokens and packs the rest into realContent, which expects exactly
            // two values: exp, then a comma-separated int list.
            string[] splited = data.Split(' ');
            string[] realContent = new string[2];
            int start_index = 0;
            for (int j = 0; j < splited.Length; j++)
            {
                if (string.IsNullOrEmpty(splited[j]) || splited[j] == " ")
                    continue;
                realContent[start_index] = splited[j];
                start_index++;
            }
            // If a key or value fails to parse, or a level was already added, this block throws
            // and the empty catch skips only that entry.
            try
            {
                LevelsExpSPConfig config = new LevelsExpSPConfig();
                config.level = int.Parse(key);
                config.exp = int.Parse(realContent[0]);
                config.moonScrapFields = Utils.ParseIntArray(realContent[1].Split(','));
                mLevels.Add(config.level, config);
            }
            catch
            {
            }            
        }
    }
}
