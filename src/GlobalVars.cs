/*
 * Global game state shared by every scene: stage progress, hearts, the stage being played, the app
 * flow, purchase flags and callbacks, the player and settings flags. Init fills the saved part from
 * SaveDataInJson once the save exists; unsaved keys keep the first-play values (5 hearts, stage 1).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GlobalVars
{
    /// <summary>
    /// Save format version; SaveDataInJson migrates older saves up to it.
    /// </summary>
    public static int m_VersionNum = 8;
    /// <summary>
    /// App version sent with downloads; must parse as an int.
    /// </summary>
    public static string version = "8";

    public static int TotalStageCount = 12;

    public static TAppFlow CurAppFlow = TAppFlow.LoginScreen;
    public static Language CurLanguage = Language.English;

    public static int AvailabeStageCount = 1;
    public static int HeadStagePos = 1;
    public static int LastStage = 1;
    public static int StageFTUEFinished = 0;
    public static int StarInTotal = 0;
    public static int CurStageNum = 1;
    public static StageData CurStageData;
    public static bool m_isWinNewLevel = false;
    public static UnlockStageData m_unlockData = new UnlockStageData();

    // One entry a stage (index = stage - 1), with room for the "all cleared" count.
    public static int[] StageStarArray = new int[TotalStageCount + 1];
    public static int[] StageScoreArray = new int[TotalStageCount + 1];
    public static int[] StageFailedArray = new int[TotalStageCount + 1];
    /// <summary>
    /// Finished quests of a stage as bits: bit i set = quest i done.
    /// </summary>
    public static int[] StageQuestStarArray = new int[TotalStageCount + 1];

    public static int HeartCount = 5;
    public static int MaxHeartCount = 5;
    /// <summary>
    /// Server time the current heart refill started.
    /// </summary>
    public static DateTime GetHeartTime = new DateTime(1970, 1, 1);

    public static PlayerData m_Player = new PlayerData();
    public static int m_AvailableSlotNum = 0;
    public static int CloudCollectNum = 0;
    public static int WindMillRotaion = 0;
    public static int FaceBookLogin = 0;
    public static int[] PurchasedItemArray = new int[2];
    public static Dictionary<string, ActivityItem> m_activityItems = new Dictionary<string, ActivityItem>();

    /// <summary>
    /// Days since the last play, set by CapsApplication.UpdateDaysSinceLastPlay.
    /// </summary>
    public static float DaysSinceLastPlay = 0f;

    public static bool PurchaseSuc = false;
    public static bool PurchaseFailed = false;
    public static bool PurchaseCancel = false;
    public static string PurchasingItemName = string.Empty;
    public static int PurchasingItemPrice = 0;
    public static bool GiveMoonByGold = false;
    public static PurchasedItem UsingItem = PurchasedItem.None;
    /// <summary>
    /// One-shot callbacks run and cleared when a purchase succeeds / is given up.
    /// </summary>
    public static UIWindow.WindowEffectFinished OnPurchaseFunc;
    public static UIWindow.WindowEffectFinished OnCancelFunc;

    public static int SkillToturialUI_m_upgradeLevel = 20;
    public static bool isRedpoint = false;
    public static bool isRate = false;
    public static bool isClearAccount = false;
    public static bool IsGamePlaying = false;
    public static bool InMapFTUE = false;
    public static bool AlwaysFTUEMode = false;
    public static bool DeveloperMode = false;
    public static bool EditStageMode = false;
    public static bool Use3DMap = true;
    public static bool UseKiiCloud = true;
    public static bool UseSFX = true;

    public static void Init()
    {
        SaveDataInJson save = SaveDataInJson.Instance;
        // A save wiped for another device has lost the key that loading a save puts in.
        if (!save.HasKeyInt("maxHeart"))
        {
            save.SetInt("maxHeart", 5);
        }
        MaxHeartCount = save.GetInt("maxHeart");
        HeartCount = save.HasKeyInt("HeartCount") ? save.GetInt("HeartCount") : MaxHeartCount;
        if (save.GetString(Constants.GetHeartTimeData) != string.Empty)
        {
            GetHeartTime = DateTime.Parse(save.GetString(Constants.GetHeartTimeData));
        }

        AvailabeStageCount = Mathf.Max(1, save.GetInt("StageAvailableCount"));
        HeadStagePos = Mathf.Max(1, save.GetInt("HeadStagePos"));
        LastStage = AvailabeStageCount;
        StageFTUEFinished = save.GetInt("StageFTUEFinished");
        StageStarArray = save.GetIntArray("StageStars", "ArkEncodingIntArrayData", TotalStageCount + 1);
        StageScoreArray = save.GetIntArray("StageScores", "ArkEncodingIntArrayData", TotalStageCount + 1);
        StageFailedArray = save.GetIntArray("StageFailed", "ArkEncodingIntArrayData", TotalStageCount + 1);
        StageQuestStarArray = save.GetIntArray("qeustStars", "ArkEncodingIntArrayData", TotalStageCount + 1);
        StarInTotal = 0;
        foreach (int star in StageStarArray)
        {
            StarInTotal += star;
        }

        CloudCollectNum = save.GetInt("CollectGoldCloudNum");
        WindMillRotaion = save.GetInt("WindMillRotationSpeed");
        isRate = save.GetInt("IsRate") == 1;
        UseSFX = PlayerPrefs.GetInt("UseSFX", 1) == 1;

        int[] slots = save.GetIntArray("SkillSlot", "ArkEncodingIntArrayData", m_Player.m_SkillSlot.Length);
        for (int i = 0; i < m_Player.m_SkillSlot.Length; i++)
        {
            m_Player.m_SkillSlot[i] = (SkillType)slots[i];
        }
        m_Player.m_curLevel = save.GetInt("ward");
        m_Player.m_TotalExp = save.GetInt("PlayerTotalExp");
        save.readAntiCheat("PlayerMoonScrap", m_Player.m_MoonScrap);
        m_Player.m_curNeedExp = PlayerLvlDataManager.Singleton.GetLvlDataFromConfig(m_Player.m_curLevel);
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static void AddHeart(int n)
    {
        HeartCount += n;
        SaveDataInJson.Instance.SetInt("HeartCount", HeartCount);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }

    /// <summary>
    /// The highest story stage unlocked so far.
    /// </summary>
    public static int getUnlockStageCount()
    {
        return SaveDataInJson.Instance.GetInt("unlockStageNum");
    }

    public static bool isLevelQuestFinish(int level, int quest)
    {
        if (level < 0 || level >= StageQuestStarArray.Length)
        {
            return false;
        }
        return (StageQuestStarArray[level] & (1 << quest)) != 0;
    }
}
