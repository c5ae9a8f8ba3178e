/*
 * Turns a distance into fog settings by blending the two neighbouring keys of an array sorted by
 * ascending distance. Most results are written into one shared static object, so each call
 * overwrites what an earlier call returned.
 */
using UnityEngine;

[System.Serializable]
public class FogSettingData
{
    public float distance;
    public bool enable;
    public Color color;
    public float fog_start;
    public float fog_end;
}

public class FogSettings : ScriptableObject
{
    public FogSettingData[] mDatas;

    static FogSettingData temp_return;

    public static FogSettingData GetInterpValue(float distance, FogSettingData[] ordered_list)
    {
        if (temp_return == null)
        {
            temp_return = new FogSettingData();
        }
        if (ordered_list == null || ordered_list.Length == 0)
        {
            temp_return.enable = false;
            return temp_return;
        }

        // idx ends at the last key whose distance is strictly below the input; with keys at 0, 100
        // and 200, a distance of 150 gives idx 1.
        int idx = -1;
        for (int i = 0; i < ordered_list.Length; i++)
        {
            if (ordered_list[i].distance < distance)
            {
                idx = i;
            }
            else
            {
                break;
            }
        }

        // At or below the first key only enable is cleared; color and range keep the previous
        // call's values.
        if (idx == -1)
        {
            temp_return.enable = false;
            return temp_return;
        }

        // Past the last key, that key is returned as stored, without the shift, scale or offsets
        // applied below.
        if (idx == ordered_list.Length - 1)
        {
            return ordered_list[ordered_list.Length - 1];
        }

        FogSettingData left = ordered_list[idx];
        FogSettingData right = ordered_list[idx + 1];

        float sp = Utils.CalInterpPercent(left.distance, right.distance, distance);

        temp_return.color.a = Utils.CalInterpValue(left.color.a, right.color.a, sp);
        temp_return.color.r = Utils.CalInterpValue(left.color.r, right.color.r, sp);
        temp_return.color.g = Utils.CalInterpValue(left.color.g, right.color.g, sp);
        temp_return.color.b = Utils.CalInterpValue(left.color.b, right.color.b, sp);
        temp_return.fog_start = Utils.CalInterpValue(left.fog_start - 10.0f, right.fog_start - 10.0f, sp);
        temp_return.fog_end = Utils.CalInterpValue(left.fog_end - 10.0f, right.fog_end - 10.0f, sp);

        float fog_start_scale = SceneSetting.Instance.m_fogStartScale;
        // Pulls fog_start toward fog_end by the scale: an end of 50, a start of 30 and a scale of
        // 0.5 give 40.
        temp_return.fog_start = -(temp_return.fog_end - temp_return.fog_start) * fog_start_scale + temp_return.fog_end;
        temp_return.fog_start += SceneSetting.Instance.m_fogOffset.transform.localPosition.x;
        temp_return.fog_end += SceneSetting.Instance.m_fogOffset.transform.localPosition.y;

        temp_return.enable = left.enable;

        return temp_return;

    }
}
