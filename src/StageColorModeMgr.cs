/*
 * Loads every stage colour mode from a config file into a static list and looks modes up by name.
 * Each key not starting with "//" holds a space-separated line: a DifficultyType name followed by
 * nine strings passed straight to SetRangeConfig, the last being the progress breakpoints.
 */
using System;
using System.Collections.Generic;
using Webgame.Utility;

public class StageColorModeMgr
{
    /// <summary>
    /// Only ever appended to, so a second Load adds duplicates and lookups return the first match.
    /// </summary>
    private static List<StageColorMode> colorModes = new List<StageColorMode>();
    public static void Load(string file)
    {
        ConfigOperator co = new ConfigOperator(file);
        co.Read();
        string[] key = co.GetKeys();

        foreach (string name in key)
        {
            if (name.StartsWith("//")) continue;
            var config = co.GetStringValue(name).Split(' ');

            StageColorMode ColorMode = new StageColorMode(name);

            // Enum.Parse throws on an unknown level name; each mode also sets the shared current
            // level, so the last loaded mode's default holds afterwards.
            ColorMode.SetDefaultDifficulty((DifficultyType)System.Enum.Parse(typeof(DifficultyType), config[0]));

            ColorMode.SetRangeConfig(config[1], config[2], config[3], config[4], config[5], config[6], config[7], config[8], config[9]);

            colorModes.Add(ColorMode);
        }
    }

    /// <summary>
    /// Unknown names fall back to the first loaded mode; with nothing loaded the list indexer
    /// throws.
    /// </summary>
    public static StageColorMode GetConfigByName(string name)
    {
        for (int i = 0; i < colorModes.Count; i++)
        {
            if (colorModes[i].mName == name)
            {
                return colorModes[i];
            }
        }
        return colorModes[0];
    }

    public static string[] GetConfigNames()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < colorModes.Count; i++)
        {
            names.Add(colorModes[i].mName);
        }
        return names.ToArray();
    }
}
