/*
 * Maps stage names to tactic specs read as JSON from a PlayerModelConfig resource, falling back to
 * the default file when the named one fails to load. ChooseTactic splits a stage's spec at spaces.
 * The first word builds a TacticChooser, up to two more modify it, and that chooser picks the
 * colour mode from days away and fail count. Unknown stages give null, and mChooserBuff keeps the
 * last chooser built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageChooserList
{
    private const string CONFIG_FILE_NAME = "StageChooserList_default";

    private Dictionary<string, string> mStageMap = new Dictionary<string, string>();
    private string mConfigFileName = string.Empty;
    private TextAsset mText;
    private TacticChooser mChooserBuff;

    public string mNameForReport = string.Empty;

    public StageChooserList(string filename = CONFIG_FILE_NAME)
    {
        // An empty filename skips this load, so the default file is used.
        if (filename != string.Empty)
        {
            mText = Resources.Load("PlayerModelConfig/" + filename) as TextAsset;
        }
        if (mText == null)
        {
            Debug.Log("PlayerModel: Load StageChooserList file error: " + filename);
            mConfigFileName = CONFIG_FILE_NAME;
            mText = Resources.Load("PlayerModelConfig/" + CONFIG_FILE_NAME) as TextAsset;
        }
        else
        {
            mConfigFileName = filename;
        }
        // The report name is the text after the last underscore, for example
        // "StageChooserList_default" gives "default". A name without an underscore is kept whole.
        string[] _tt = mConfigFileName.Split('_');
        mNameForReport = _tt[_tt.Length - 1];
        if (mText != null)
        {
            Debug.Log("PlayerModel: Load StageChooserList file success: " + mConfigFileName);
        }

        // A missing default file or bad JSON throws here and is only logged, leaving mStageMap
        // empty or partly filled.
        try
        {
            Hashtable data = JSON.JsonDecode(mText.text) as Hashtable;
            foreach(string stage in data.Keys)
            {
                mStageMap.Add(stage, data[stage].ToString());
            }
        }
        catch (Exception)
        {
            Debug.Log("PlayerModel: Parse xml error " + mConfigFileName);
        }
    }

    public string ConfigFileName
    {
        get { return mConfigFileName; }
    }

    public StageColorMode ChooseTactic(string stage, float comeback_days, int fail_times)
    {
        Debug.Log("********************[PlayerModel]Call function ChooseTactic(stage "+ stage + ", "+ comeback_days +" days, failtimes "+ fail_times +")");
        if (mStageMap.ContainsKey(stage))
        {
            string strChoosers = mStageMap[stage];
            string[] chooser = strChoosers.Split(' ');
            mChooserBuff = new TacticChooser(chooser[0]);
            
            // Words after the third are ignored.
            if(chooser.Length >= 3)
            {
                mChooserBuff.Modify(chooser[1], chooser[2]);
            }
            else if(chooser.Length == 2)
            {
                mChooserBuff.Modify(chooser[1]);
            }
        }
        else
        {
            return null;
        }
        return mChooserBuff.ChooseTactic(comeback_days, fail_times);
    }
}
