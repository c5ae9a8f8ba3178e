/*
 * Int arrays in PlayerPrefs, stored as comma-separated text (as Utils.SetPlayerPerfsIntArray
 * writes them).
 */
using UnityEngine;

public class PlayerPrefsExtend
{
    /// <summary>
    /// The stored array, or defaultSize entries of defaultValue when the key is absent.
    /// </summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return Utils.ParseIntArray(PlayerPrefs.GetString(key).Split(','));
        }
        int[] values = new int[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            values[i] = defaultValue;
        }
        return values;
    }
}
