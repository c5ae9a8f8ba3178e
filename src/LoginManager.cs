/*
 * Keeps the player's account, progress and social data in step with Kii server code. Each
 * purchase, upgrade, reward or sync sends a JsonObject to a named server entry, and its handler
 * decodes the reply into a Hashtable and then either stores the server's values or reports failure
 * through a stored callback. Login, logout, update and bucket upload run as SynState step queues:
 * a public entry clears the queue, adds steps such as syncUser, loginSocial and getFriends, and
 * starts them under an id that onSynFinish branches on. syncUser uploads the save built by
 * addSyncData, and syncLocalData writes the server's reply back.
 */
using UnityEngine;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using System.Collections;
using JsonOrg;
using System;

/// <summary>
/// The constructor overwrites the static m_instance, so Instance returns the most recently
/// constructed LoginManager and every static caller works on that one object.
/// </summary>
public class LoginManager : SynState
{
    //all requests
    public const string ASK_HEART = "askheart";
    public const string GIVE_HEART = "giveheart";
    /// <summary>
    /// ASK_KEY and GIVE_KEY are prefixes. askForKey appends GlobalVars.CurStageNum, giveKey appends
    /// the caller's key, and refreshRequest matches them with Contains and reads the stage after
    /// the first underscore.
    /// </summary>
    public const string ASK_KEY = "askKey_";
    public const string GIVE_KEY = "giveKey_";
    /// <summary>
    /// Passed as the game argument of every askFriend call this class makes.
    /// </summary>
    public const string GAME_NAME = "ff";

    private const string PASS = "YOUR_PASS";

    private bool m_isLogin;
    private bool m_isLoginingSocial;
    public System.Action<bool> m_loginCallback;
    private bool m_isKiiLogin;
    private static LoginManager m_instance;
    /// <summary>
    /// m_syncTime and m_syncStartTime form a pair. The first is the server time at the last sync;
    /// the second is the PluginManager.systemTime reading taken at that moment. ServerTime
    /// extrapolates from the two, so both must be written together.
    /// </summary>
    private DateTime m_syncTime;//last sync server time
    private double m_syncStartTime;
    /// <summary>
    /// Set by setServerTime; no reader of this flag appears in this class.
    /// </summary>
    bool m_hasSyncTime;

    private bool m_anonymous;//not logged in with a social platform
    /// <summary>
    /// The four request maps are emptied and refilled by refreshRequest. Asked-for and received
    /// hearts are keyed by sender id, received key requests by sender id plus request type, and
    /// given keys by sender id.
    /// </summary>
    private Dictionary<string, SocialRequest> m_requestHeart = new Dictionary<string, SocialRequest>();
    private Dictionary<string, SocialRequest> m_receiveHeart = new Dictionary<string, SocialRequest>();
    private Dictionary<string, SocialRequest> m_receiveKeys = new Dictionary<string, SocialRequest>();
    private Dictionary<string, SocialRequest> m_givekeys = new Dictionary<string, SocialRequest>();
    private string m_userName;
    private string m_displayName;
    /// <summary>
    /// m_savedFriendLevel collects the levels whose friend scores have already been fetched.
    /// m_currentFriendLevel is the level of the pending get_friend_level call; it is reset to -1
    /// when that call fails.
    /// </summary>
    private HashSet<int> m_savedFriendLevel = new HashSet<int>();
    private int m_currentFriendLevel = -1;
    private bool m_deleteAccount;//delete the anonymous account because of change user
    /// <summary>
    /// Ten slots. onUpdateArchive casts a slot index to AchievementType, and syncLocalData
    /// overwrites slots 3 and 8 from the server's loginTime and wxTime.
    /// </summary>
    private int[] m_archiveLevel = new int[10];//archive level, -1:not started, x:finished to level
    private Dictionary<string, SocialUser> m_friends = new Dictionary<string, SocialUser>();//current friends
    private List<FriendLevelData> m_friendsLevel = new List<FriendLevelData>();//friend's level passment
    public const int CheckFriendsNum = 10;
    /// <summary>
    /// Holds the count computed by setCheckRank. autoLogin and manuLogin set it back to -1 when
    /// they start.
    /// </summary>
    public int LastCheckRank
    {
        get
        {
            return m_lastCheckRank;
        }
        set
        {
            m_lastCheckRank = value;
        }
    }
    /// <summary>
    /// Filled by onGetFriends from the server's get_friends list and sorted by m_totalLevel,
    /// highest first. Its ids are the users sent in getFriendsLevelData.
    /// </summary>
    public List<FriendData> m_kiiFriends = new List<FriendData>();//friendss from cloud
    private int m_lastCheckRank = -1;
    /// <summary>
    /// Incremented on every syncUser and on stopSyncUser, and sent as the request id. onSyncUser
    /// applies only the reply whose echoed id equals the current count, so replies to superseded or
    /// stopped syncs are dropped.
    /// </summary>
    private int m_syncCount = 0;
    /// <summary>
    /// Null until a GetMySelfHeadPhoto download completes; doLogout clears it again.
    /// </summary>
    public Texture2D SelfIcon
    {
        get
        {
            return m_userHeadPhoto;
        }
    }
    private Texture2D m_userHeadPhoto;
    /// <summary>
    /// The callback of the pending getFriendsLevelData call. clearWhenUnloadScene nulls it, so a
    /// reply that arrives after the scene unloads invokes nothing.
    /// </summary>
    private System.Action m_friendsDataCallback;
    HashSet<string> m_askedFriends = new HashSet<string>();//already asked for hearts
    /// <summary>
    /// Like m_askedFriends, m_giveHeartFriends and m_askKeyFriends hold the social ids already used
    /// today. All three are restored from save in the constructor, emptied by checkDay and
    /// persisted by the matching save method as comma-joined strings.
    /// </summary>
    HashSet<string> m_giveHeartFriends = new HashSet<string>();
    HashSet<string> m_askKeyFriends = new HashSet<string>();
    /// <summary>
    /// Defaults to true. The constructor and the SyncHeart setter keep it in step with the saved
    /// syncHeart int (1 or 0).
    /// </summary>
    bool m_syncHeart = true;
    System.Action<bool> m_vipCallBack;

    /// <summary>
    /// Initialises the current social platform before any login call can use it. The user name
    /// comes from the saved user_name if present, otherwise from the device id. The anonymous flag
    /// is read from PlayerPrefs, unlike the other values, which come from SaveDataInJson.
    /// </summary>
    public LoginManager(MonoBehaviour runner) : base(runner)
    {
        m_instance = this;
        IsInSyncUser = false;
        m_isLogin = false;
        m_displayName = Localization.Get("guest");
        SocialManager.Instance.CurrentPlatform.Init();
        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        else
        {
            // Without a saved social user name, the account is identified by the device id.
            // onSyncUser falls back to the same id after a logout reply.
            m_userName = GlobalVars.GetDeviceID();
        }
        m_syncHeart = true;
        if (SaveDataInJson.Instance.HasKeyInt("syncHeart"))
        {
            m_syncHeart = SaveDataInJson.Instance.GetInt("syncHeart") == 1;
        }
        m_anonymous = true;
        if (PlayerPrefs.HasKey("anonymous"))
        {
            m_anonymous = PlayerPrefs.GetInt("anonymous") == 1;
        }
        Debug.Log("anoymous  " + m_anonymous);
        //restore today's requests
        if (SaveDataInJson.Instance.HasKeyInt("ask_heart_friends"))
        {
            // Save methods write each id followed by a comma, so Split also yields a final empty
            // string, and that string is added to the set too.
            foreach (string id in SaveDataInJson.Instance.GetString("ask_heart_friends").Split(','))
            {
                m_askedFriends.Add(id);
            }
        }
        if (SaveDataInJson.Instance.HasKeyInt("ask_key_friends"))
        {
            foreach (string id in SaveDataInJson.Instance.GetString("ask_key_friends").Split(','))
            {
                m_askKeyFriends.Add(id);
            }
        }
        if (SaveDataInJson.Instance.HasKeyInt("give_heart_friends"))
        {
            foreach (string id in SaveDataInJson.Instance.GetString("give_heart_friends").Split(','))
            {
                m_giveHeartFriends.Add(id);
            }
        }
    }
    /// <summary>
    /// Detaches one icon callback from every current friend. Call it before the receiver of the
    /// callback goes away, so a late icon download does not reach it.
    /// </summary>
    public void removeCallback(System.Action<Texture2D> callback)
    {
        foreach (var item in SocialFriends.Values)
        {
            item.removeCallback(callback);
        }
    }
    public Dictionary<string, SocialUser> SocialFriends
    {
        get
        {
            return m_friends;
        }
    }

    /// <summary>
    /// Returns the last constructed instance; it is null before construction and after OnDestroy.
    /// </summary>
    public static LoginManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// True from the moment syncUser calls Execute until onSyncUser runs or stopSyncUser is called.
    /// </summary>
    public bool IsInSyncUser { get; set; }

    //auto login or not:
    public bool IsInAutoLogin { get; set; }
    //login with social websites:
    public bool IsAutoLoginSocial { get; set; }
    /// <summary>
    /// Set by onSyncUser when the clock check fails while the flow is outside the login screen, so
    /// that another screen can show the alert later. Every successful login sync clears it first.
    /// </summary>
    public bool NeedShowLocalTimeAlert { get; set; }
    //is logining with service
    public bool IsFullLogin { get; set; }
    /// <summary>
    /// Set by onSyncUser when the reply carries dev_error. While it is true, a failed logout
    /// sequence shows no connection-failure box.
    /// </summary>
    public bool IsChangeDevice { get; set; }
    /// <summary>
    /// Logout is offered only for an account bound to a social login; anonymous device accounts
    /// cannot log out.
    /// </summary>
    public bool CanLogout
    {
        get
        {
            return !m_anonymous;
        }
    }
    public bool IsKiiLogin
    {
        get
        {
            return m_isKiiLogin;
        }
    }
    /// <summary>
    /// Each field holds the caller's callback for one kind of server call. The matching handler
    /// invokes whatever was stored last, so only one call of each kind should be in flight at a
    /// time.
    /// </summary>
    System.Action<bool> m_upgradeSkillCallback, m_upgradePlayerCallback, m_buyHeart, m_buyGoldKey, m_unlockCallback;
    /// <summary>
    /// Set only when updateUser itself showed the loading tip. onSyncUser then hides the tip once
    /// and clears the flag, on the error path and on the normal path alike.
    /// </summary>
    bool m_hideLoadAfterSync = false;
    /// <summary>
    /// After a successful Kii sync, server time is extrapolated as the synced time plus the
    /// systemTime elapsed since then, counted as seconds. For example, a sync at 12:00:00 followed
    /// by 90 elapsed units gives 12:01:30. Before any sync the device UTC clock is returned.
    /// </summary>
    public DateTime ServerTime
    {
        get
        {
            if (m_isKiiLogin)
            {
                return m_syncTime.AddSeconds(PluginManager.systemTime() - m_syncStartTime);
            }
            return System.DateTime.UtcNow;
        }
    }
    /// <summary>
    /// Stores the same time pair that onSyncUser writes, but leaves m_isKiiLogin unchanged.
    /// ServerTime therefore keeps returning device UTC until a sync marks the login.
    /// </summary>
    public void setServerTime(long ms)
    {
        m_hasSyncTime = true;
        m_syncStartTime = PluginManager.systemTime();
        m_syncTime = timeStampToDate(ms);
        Debug.Log(m_syncTime);
    }
    /// <summary>
    /// Converts to milliseconds since 1970-01-01 and drops the fraction; the DateTime's Kind is
    /// ignored. For example, 1970-01-01 00:00:01.5 gives 1500. Server payloads use this form, as a
    /// number or as a string.
    /// </summary>
    public static long dateToTimeStamp(DateTime t)
    {
        return (long)t.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
    }
    /// <summary>
    /// Inverse of dateToTimeStamp, returning a DateTime with unspecified Kind. For example, 90000
    /// gives 1970-01-01 00:01:30. Every server timestamp in this class is read through it, except
    /// the inline conversion in onUpdateArchive.
    /// </summary>
    public static DateTime timeStampToDate(long t)
    {
        System.DateTime d = new System.DateTime(1970, 1, 1);
        d = d.AddMilliseconds(t);
        return d;
    }
    /// <summary>
    /// Without a Kii login, there is no server time to compare with, so the check passes.
    /// </summary>
    public bool checkLocalTime()
    {
        if (!IsKiiLogin)
        {
            return true;
        }
        // The difference is taken as server time minus device UTC. A device clock 40 minutes fast
        // gives s = -2400, which is outside ±1800 seconds and fails the check.
        TimeSpan ts = ServerTime - System.DateTime.UtcNow;
        double s = ts.TotalSeconds;
        //半小时的误差
        if (s < -1800 || s > 1800)
        {
            int isCheat = 0;
            if (PlayerPrefs.HasKey("isCheat"))
            {
                isCheat = PlayerPrefs.GetInt("isCheat");
            }
            // cheatN counts transitions, not calls. It rises only when the previous check passed
            // (isCheat 0), and repeated failures add nothing until a passing check resets isCheat
            // to 0.
            if (isCheat == 0)
            {
                SaveDataInJson.Instance.SetInt("cheatN", SaveDataInJson.Instance.GetInt("cheatN") + 1);
            }
            PlayerPrefs.SetInt("isCheat", 1);
            return false;
        }
        PlayerPrefs.SetInt("isCheat", 0);
        return true;
    }
    public bool IsAnonymous
    {
        get
        {
            return m_anonymous;
        }
    }
    /// <summary>
    /// Uses whole seconds from a 1970 epoch shifted to the device's local zone, unlike the
    /// millisecond, zone-free helpers above; the two kinds of value must not be mixed.
    /// ConvertDateTimeInt below is the inverse, so a round trip returns the same value.
    /// </summary>
    public static System.DateTime ConvertIntDateTime(double d)
    {
        System.DateTime time = System.DateTime.MinValue;
        time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(d);
        return time;
    }

    /// <summary>
    /// Returns seconds, with fraction, between the given time and the local-zone 1970 epoch. It is
    /// the inverse of ConvertIntDateTime.
    /// </summary>
    public static double ConvertDateTimeInt(System.DateTime time)
    {
        double intResult = 0;
        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        intResult = (time - startTime).TotalSeconds;
        return intResult;
    }
    /// <summary>
    /// display name by social platform
    /// </summary>
    /// <value>The display name.</value>
    public string DisplayName
    {
        get
        {
            return m_displayName;
        }
    }
    /// <summary>
    /// all heart requests
    /// </summary>
    /// <value>The ask heart request.</value>
    public Dictionary<string, SocialRequest> AskHeartRequest
    {
        get
        {
            return m_requestHeart;
        }
    }
    /// <summary>
    /// ask for key requests
    /// </summary>
    /// <value>The ask key request.</value>
    public Dictionary<string, SocialRequest> AskKeyRequest
    {
        get
        {
            return m_receiveKeys;
        }
    }
    /// <summary>
    /// unlock give key requests
    /// </summary>
    /// <value>The give key request.</value>
    public Dictionary<string, SocialRequest> GiveKeyRequest
    {
        get
        {
            return m_givekeys;
        }
    }
    /// <summary>
    /// receive hearts
    /// </summary>
    /// <value>The receive heart.</value>
    public Dictionary<string, SocialRequest> ReceiveHeart
    {
        get
        {
            return m_receiveHeart;
        }
    }
    /// <summary>
    /// download your wechat/facebook photo
    /// </summary>
    /// <param name="callback">Callback.</param>
	public void GetMySelfHeadPhoto(System.Action<Texture2D> callback)
    {
        // A cached photo is returned synchronously. Otherwise the platform downloads it and the
        // combined delegate both notifies the caller and caches the result.
        if (m_userHeadPhoto != null)
        {
            callback.Invoke(m_userHeadPhoto);
        }
        else
        {
            // Delegates combined with += run in the order they were added. The caller's callback
            // therefore runs before OnGetMySelfHeadPhoto stores the texture, and a second request
            // made inside that callback still finds no cache.
            callback += OnGetMySelfHeadPhoto;
            SocialManager.Instance.CurrentPlatform.GetMyHeadPhoto(callback);
        }
    }

    private void OnGetMySelfHeadPhoto(Texture2D tex)
    {
        m_userHeadPhoto = tex;
    }
    /// <summary>
    /// current KiiCloud user name
    /// </summary>
    /// <value>The name of the user.</value>
    public string UserName
    {
        get
        {
            return m_userName;
        }
    }
    //has already asked for heart
    public bool canAskForHeart(SocialUser su)
    {
        // True unless this friend's id is in today's asked set. askForHeart adds the id before the
        // platform replies, and onAskForHeart removes it again on failure.
        return !m_askedFriends.Contains(su.Id);
    }
    //has already gave to friend
    public bool canGiveToFriend(SocialUser su)
    {
        return !m_giveHeartFriends.Contains(su.Id);

    }
    //has already requested for key
    public bool canAskForKey(SocialUser su)
    {
        return !m_askKeyFriends.Contains(su.Id);

    }
    /// <summary>
    /// get archive progress
    /// </summary>
    /// <returns>The archive level.</returns>
    /// <param name="archive">Archive.</param>
    public int getArchiveLevel(int archive)
    {
        // The archive index must lie in 0..9, the length of m_archiveLevel. The value is whatever
        // syncLocalData or onUpdateArchive last stored.
        return m_archiveLevel[archive];
    }
    /// <summary>
    /// get friend by user id
    /// </summary>
    /// <returns>The friend by I.</returns>
    /// <param name="id">Identifier.</param>
	public SocialUser getFriendByID(string id)
    {
        // TryGetValue leaves su null for an unknown id, so callers get null rather than an
        // exception.
        SocialUser su = null;
        m_friends.TryGetValue(id, out su);
        return su;
    }
    /// <summary>
    /// how many friends
    /// </summary>
    /// <returns>The friend count.</returns>
    public int getFriendCount()
    {
        return m_friends.Count;
    }
    /// <summary>
    /// calc my rank using cloud data
    /// </summary>
    public void setCheckRank()
    {
        // Counts the server-side friends who have reached at least this player's available stage
        // count. For example, friends at 30, 12 and 25 with AvailabeStageCount 25 give 2. The
        // count is recomputed after each friend-level fetch.
        m_lastCheckRank = 0;
        for (int i = 0; i < m_kiiFriends.Count; i++)
        {
            if (m_kiiFriends[i].m_totalLevel >= GlobalVars.AvailabeStageCount)
            {
                m_lastCheckRank++;
            }
        }
    }
    /// <summary>
    /// get friends in a level
    /// </summary>
    /// <returns>The friends in level.</returns>
    /// <param name="level">Level.</param>
    public List<SocialUser> getFriendsInLevel(int level)
    {
        // Returns friends whose m_levelDict has an entry for the level. Entries are added by
        // onGetFriendsLevelData through addLevelData, so the list is empty until that level has
        // been fetched.
        List<SocialUser> list = new List<SocialUser>();
        foreach (var user in m_friends.Values)
        {
            if (user.m_levelDict.ContainsKey(level))
            {
                list.Add(user);
            }
        }
        return list;
    }
    /// <summary>
    /// sync heart to cloud server
    /// </summary>
    /// <value><c>true</c> if sync heart; otherwise, <c>false</c>.</value>
    public bool SyncHeart
    {
        // Write-only; the value is persisted at once as 1 or 0 under syncHeart, which the
        // constructor reads on the next start.
        set
        {
            m_syncHeart = value;
            SaveDataInJson.Instance.SetInt("syncHeart", m_syncHeart ? 1 : 0);
        }
    }
    /// <summary>
    /// collect new vip items
    /// </summary>
    /// <param name="vip">vip level</param>
    /// <param name="callback">callback</param>
    public void claimVip(int vip, System.Action<bool> callback)
    {
        // Only one VIP claim is tracked at a time: m_vipCallBack is replaced by each call. The
        // server validates the claim for this user name and VIP level.
        m_vipCallBack = callback;
        KiiServerCodeEntry c = Kii.ServerCodeEntry("claim_vip");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        json.Put("vip", vip);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(json);
        c.Execute(arg, onClaimVip);
    }
    void onClaimVip(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            // Every server entry in this class replies the same way. The returnedValue string
            // holds JSON that JSON.JsonDecode turns into a Hashtable, and an err key means the
            // server refused.
            string output = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("claim vip " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("claim vip: " + ch["err"].ToString());
                m_vipCallBack.Invoke(false);
            }
            else
            {
                SaveDataInJson.Instance.SetInt("vip", (int)ch["vip"]);
                int n = (int)ch["claim"];
                long t = Convert.ToInt64(ch["vipTime"].ToString());
                // vipTime arrives as milliseconds since 1970 in string form. The date is moved
                // forward eight hours before VIP stores it, the same shift syncLocalData applies
                // to vipTime.
                DateTime nt = timeStampToDate(t).AddHours(8);
                VIP.Singleton.SaveGettingVIPDailyItems(nt);
                // Success is reported only when the server's claim count is positive. A reply with
                // claim 0 still updates the stored VIP level and time, but returns false.
                m_vipCallBack.Invoke(n > 0);
            }
        }
        else
        {
            Debug.Log("claim vip " + e.Message);
            m_vipCallBack.Invoke(false);
        }
    }
    /// <summary>
    /// upgrade a skill
    /// </summary>
    /// <param name="skill">skill index</param>
    /// <param name="level">level to upgrade</param>
    /// <param name="cost">cost</param>
    /// <param name="callback">callback</param>
    public void upgradeSkill(int skill, int level, int cost, System.Action<bool> callback)
    {
        // The server receives this user's moonCoin balance as the client sees it, plus the cost
        // and target level. The server decides the outcome, and its reply overwrites local values.
        KiiServerCodeEntry createUpEntry = Kii.ServerCodeEntry("upgrade_skill");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        json.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin"));
        json.Put("cost", cost);
        json.Put("skill", skill);
        json.Put("level", level);
        m_upgradeSkillCallback = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createUpEntry.Execute(createArgs, onUpgradeSkill);
    }
    void onUpgradeSkill(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("upgrade skill " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("upgrade skill: " + ch["err"].ToString());
                // A refusal that carries a level is the server's authoritative skill level. The
                // local skill is set to it and saved, yet the caller still receives false.
                if (ch.ContainsKey("level"))
                {
                    //cheater:
                    int k = (int)ch["skill"] + 1;
                    // Server skill indices are one lower than SkillType values: skill 0 maps to
                    // (SkillType)1. The success branch applies the same offset.
                    SkillStatus ss = SkillManager.GetSkill((SkillType)k);
                    ss.m_curLevel = (int)ch["level"];
                    SkillManager.Singleton.SaveCurSkillsData();
                }
                m_upgradeSkillCallback.Invoke(false);
            }
            else
            {
                // On success the server's moon balance replaces the local one before the skill
                // level is stored and saved.
                AntiCheat mc = new AntiCheat();
                mc.RealValue = (int)ch["moon"];
                SaveDataInJson.Instance.saveAntiCheat("moonCoin", mc);
                int k = (int)ch["skill"] + 1;
                SkillStatus ss = SkillManager.GetSkill((SkillType)k);
                ss.m_curLevel = (int)ch["level"];
                SkillManager.Singleton.SaveCurSkillsData();
                m_upgradeSkillCallback.Invoke(true);
            }
        }
        else
        {
            Debug.Log("upgrade skill fail " + e.Message);
            m_upgradeSkillCallback.Invoke(false);
        }
    }
    /// <summary>
    /// upgrade player ward ward
    /// </summary>
    /// <param name="heartTime">time startd to get hearts</param>
    /// <param name="cost">cost</param>
    /// <param name="time">wait time for first heart</param>
    /// <param name="callback">callabck</param>
    public void upgradePlayer(DateTime heartTime, int cost, int time, System.Action<bool> callback)
    {
        // heartTime is sent as a millisecond string and level carries the current ward level. The
        // server replies with the new ward, moon, heart count and heart time.
        KiiServerCodeEntry createUpEntry = Kii.ServerCodeEntry("upgrade_player");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        json.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin"));
        json.Put("heartTime", dateToTimeStamp(heartTime).ToString());
        json.Put("heart", GlobalVars.HeartCount);
        json.Put("cost", cost);
        json.Put("time", time);
        json.Put("level", GlobalVars.m_Player.m_curLevel);
        m_upgradePlayerCallback = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createUpEntry.Execute(createArgs, onUpgradePlayer);
    }
    void onUpgradePlayer(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("upgrade player " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("upgrade player: " + ch["err"].ToString());
                //cheater:
                if (ch.ContainsKey("ward"))
                {
                    // A refused upgrade that carries ward sets the local ward, heart interval,
                    // heart time and heart count back to the server's values. The callback still
                    // reports false.
                    GlobalVars.m_Player.m_curLevel = (int)ch["ward"];
                    SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
                    // The heart refill interval is looked up in m_wardConfigs by ward level, so
                    // the server's ward must be a valid index into that table.
                    CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

                    long l = long.Parse(ch["heartTime"].ToString());
                    GlobalVars.GetHeartTime = timeStampToDate(l);
                    SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
                    GlobalVars.HeartCount = (int)ch["heart"];
                    SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
                }

                m_upgradePlayerCallback.Invoke(false);
                return;
            }
            //if upgrade_player.js successful, upgrade
            GlobalVars.m_Player.m_curLevel = (int)ch["ward"];
            SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
            CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

            // Success path: ward and interval are set first, then moon, heart time and heart count
            // are replaced by the server's values and saved, and only then is the callback told
            // true.
            AntiCheat mc = new AntiCheat();
            mc.RealValue = (int)ch["moon"];
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", mc);
            long t = long.Parse(ch["heartTime"].ToString());
            GlobalVars.GetHeartTime = timeStampToDate(t);
            SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
            GlobalVars.HeartCount = (int)ch["heart"];
            SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
            m_upgradePlayerCallback.Invoke(true);
        }
        else
        {
            Debug.Log("upgrade fail " + e.Message);
            m_upgradePlayerCallback.Invoke(false);
        }

    }
    /// <summary>
    /// buy life
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="isDiscount">weather has the discount</param>
    /// <param name="isSubGood">weather sub gold</param>
    /// <param name="isMax">weather max life</param>
    public void buyHeart(System.Action<bool> callback, bool isDiscount, bool isSubGood = true, bool isMax = true)
    {
        // localGold is sent so the server can account for gold the client has not yet synced. The
        // time field uses ServerTime, so it carries the synced clock when a Kii login exists.
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("buy_heart");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        AntiCheat gold = new AntiCheat();
        SaveDataInJson.Instance.readAntiCheat("localGold", gold);
        int maxHeart = SaveDataInJson.Instance.GetInt("maxHeart");
        if (!isMax)
        {
            // A purchase that is not a full refill tops up by at most five hearts. For example,
            // saved maxHeart 10 and 3 current hearts give a target of 8; with 7 current hearts the
            // target is 10.
            maxHeart = Mathf.Min(maxHeart, GlobalVars.HeartCount + 5);
        }
        json.Put("localGold", gold.RealValue);
        json.Put("time", dateToTimeStamp(ServerTime).ToString());
        // maxHeart always carries the saved maximum, while "to" carries the refill target, which
        // may be capped.
        json.Put("maxHeart", SaveDataInJson.Instance.GetInt("maxHeart"));
        json.Put("isDiscount", isDiscount);
        json.Put("subGold", isSubGood ? 1 : 0);
        json.Put("to", maxHeart);
        // This flag stays set until a purchase reply or a successful sync clears it. syncUser
        // sends its presence as subHeart, so a purchase whose reply never arrived is reported on
        // the next sync.
        SaveDataInJson.Instance.SetInt("buyHeart", 1);
        this.m_buyHeart = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createEntry.Execute(createArgs, onBuyHeart);
    }
    void onBuyHeart(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("buy heart " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("buy heart: " + ch["err"].ToString());
                this.m_buyHeart(false);
            }
            else
            {
                // The server's maxHeart becomes both the saved and the live maximum. firstHeart is
                // recorded as done.
                int m = (int)ch["maxHeart"];

                SaveDataInJson.Instance.SetInt("maxHeart", m);
                SaveDataInJson.Instance.SetInt("firstHeart", 1);
                GlobalVars.MaxHeartCount = m;
                SaveDataInJson.Instance.DeleteKey("buyHeart", "ArkEncodingData");
                {
                    GlobalVars.GetHeartTime = timeStampToDate(long.Parse(ch["time"].ToString()));
                    // A heart refill time later than ServerTime is clamped to ServerTime, so the
                    // refill countdown never starts in the future.
                    if (GlobalVars.GetHeartTime > ServerTime)
                    {
                        GlobalVars.GetHeartTime = ServerTime;
                    }
                    SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
                }
                // The pending localGold is reset to a fresh AntiCheat, and the server's gold total
                // is saved as the balance.
                AntiCheat gold = new AntiCheat();
                SaveDataInJson.Instance.saveAntiCheat("localGold", gold);
                gold.RealValue = (int)ch["gold"];
                SaveDataInJson.Instance.saveAntiCheat("gold", gold);
                GlobalVars.HeartCount = (int)ch["heart"];
                SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);

                // The encrypted save file is written before the callback runs, so a caller that
                // reads the save sees the purchase.
                SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                if (m_buyHeart != null)
                {
                    m_buyHeart(true);
                }
                // The discount applies to one purchase only and is cleared after each successful
                // buy. PlayerModel is then told that hearts changed.
                UINoMoreHearts.m_isDiscount = false;
                PlayerModel.mInstance.OnBuyHeart();
            }
        }
        else
        {
            Debug.Log("buy heart fail " + e.Message);
            if (m_buyHeart != null)
            {
                m_buyHeart(false);
            }
        }
    }
    /// <summary>
    /// buy gold key
    /// </summary>
    /// <param name="level">level to unlock</param>
    /// <param name="callback">callback</param>
    public void buyGoldKey(int level, System.Action<bool> callback)
    {
        // Sends the stage to unlock and the unsynced localGold. The server's reply sets gold and
        // unlockStageNum.
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("buy_gold_key");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        AntiCheat gold = new AntiCheat();
        SaveDataInJson.Instance.readAntiCheat("localGold", gold);
        json.Put("level", level);
        json.Put("localGold", gold.RealValue);
        m_buyGoldKey = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createEntry.Execute(createArgs, onBuyGoldKeyFinish);
    }
    /// <summary>
    /// check the item numbers with the cloud
    /// </summary>
    /// <param name="callback">callback</param>
    public void checkUnlockItem(System.Action<bool> callback)
    {
        // Item counts are sent in the order of DataManager.m_useItems. The reply uses the same
        // order, so the two arrays must not be reordered independently.
        KiiServerCodeEntry entry = Kii.ServerCodeEntry("check_give_item");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        JsonArray array = new JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            array.Put(DataManager.Instance.getItemNumber(DataManager.Instance.m_useItems[i]));
        }
        json.Put("items", array);
        m_unlockCallback = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        entry.Execute(createArgs, onCheckUnlockItem);
    }
    void onCheckUnlockItem(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("unlock " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("unlock: " + ch["err"].ToString());
                m_unlockCallback.Invoke(false);
            }
            else
            {
                if (ch.ContainsKey("items"))
                {
                    string re = ch["items"].ToString();
                    // The reply is a pipe-separated string such as "3|0|5", one count per
                    // m_useItems entry in order. It must have at least as many entries as
                    // m_useItems.
                    string[] nums = re.Split('|');
                    AntiCheat num = new AntiCheat();
                    for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
                    {
                        // One AntiCheat object is reused: its value is set and saved once per
                        // item.
                        num.RealValue = System.Convert.ToInt32(nums[i]);
                        SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], num);
                    }
                    m_unlockCallback.Invoke(true);
                }
                else
                {
                    m_unlockCallback.Invoke(false);
                }
            }
        }
        else
        {
            Debug.Log("unlock fail " + e.Message);
            m_unlockCallback.Invoke(false);
        }
    }
    void onBuyGoldKeyFinish(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("buy ket " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("buy key: " + ch["err"].ToString());
                m_buyGoldKey.Invoke(false);
            }
            else
            {
                AntiCheat gold = new AntiCheat();
                SaveDataInJson.Instance.saveAntiCheat("localGold", gold);
                gold.RealValue = (int)ch["gold"];
                SaveDataInJson.Instance.saveAntiCheat("gold", gold);
                // Unlike syncLocalData, which keeps the larger value, this assigns the server's
                // level directly to unlockStageNum.
                int level = (int)ch["level"];
                SaveDataInJson.Instance.SetInt("unlockStageNum", level);
                m_buyGoldKey.Invoke(true);
            }
        }
        else
        {
            Debug.Log("buy key fail " + e.Message);
            m_buyGoldKey.Invoke(false);
        }
    }
    /// <summary>
    /// update user data
    /// </summary>
    public void updateUser(bool silent = false)
    {
        // Queues a single sync step under the id "update". onSynFinish handles a failed update by
        // counting it in UpdateFailCount, without showing a message or calling a login callback.
        this.m_currentLoginAction = LoginAction.login;
        if (!silent)
        {
            if (UITip.Instance != null)
            {
                UITip.Instance.showLoad();
                m_hideLoadAfterSync = true;
            }
        }
        // syncUser resets this back to false when it builds the payload.
        m_isSubHeart = true;
        clearOp();
        addOp(syncUser);
        beginSyn("update");
    }
    System.Action<bool> m_buyCallback;
    LoginAction m_currentLoginAction;
    /// <summary>
    /// buy a item
    /// </summary>
    /// <param name="item">item name</param>
    /// <param name="num">how many gold/moons</param>
    /// <param name="callback">callback</param>
    /// <param name="extra">sometimes give extra help</param>
    public void startBuy(string item, int num, System.Action<bool> callback, int extra = 0, bool needDiscount = false)
    {
        // The server receives the item id, the quantity or price, the local change count and the
        // old owned count, plus unsynced localGold and moon. It returns new gold, moon and, for
        // stock items, the new count.
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("buy_item_new");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        AntiCheat gold = new AntiCheat();
        SaveDataInJson.Instance.readAntiCheat("localGold", gold);
        json.Put("num", num);
        json.Put("id", item);
        json.Put("version", GlobalVars.m_VersionNum);
        json.Put("change", DataManager.Instance.getItemChange(item));
        json.Put("own", DataManager.Instance.getItemOldNumber(item));
        json.Put("localGold", gold.RealValue);
        json.Put("extra", extra);
        json.Put("needDiscount", needDiscount);
        json.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin"));
        this.m_buyCallback = callback;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createEntry.Execute(createArgs, onBuyFinish);
    }
    void onBuyFinish(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("buy " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("buy: " + ch["err"].ToString());
                this.m_buyCallback.Invoke(false);
            }
            else
            {
                AntiCheat nameNum = new AntiCheat();
                SaveDataInJson.Instance.saveAntiCheat("localGold", nameNum);
                //首次奖励
                SaveDataInJson.Instance.SetInt("firstPlus5", (int)ch["firstPlus5"]);
                nameNum.RealValue = (int)ch["gold"];
                SaveDataInJson.Instance.saveAntiCheat("gold", nameNum);
                nameNum.RealValue = (int)ch["moon"];
                SaveDataInJson.Instance.saveAntiCheat("moonCoin", nameNum);
                // An item index of -1 or lower means the purchase changed no stock item, and only
                // gold and moon are updated. Otherwise the index points into m_useItems, and that
                // item's pending change is cleared because the server now holds it.
                int index = (int)ch["item"];
                if (index >= 0)
                {
                    nameNum.RealValue = (int)ch["num"];
                    SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[index], nameNum);
                    DataManager.Instance.clearItemChange(DataManager.Instance.m_useItems[index]);
                }
                this.m_buyCallback.Invoke(true);
            }
        }
        else
        {
            Debug.Log("buy fail " + e.Message);
            this.m_buyCallback.Invoke(false);
        }
    }
    /// <summary>
    /// sync data to cloud (update)
    /// </summary>
    public void autoSyncUser()
    {
        // Only sets the action that the next syncUser will send; it starts no sync by itself.
        m_currentLoginAction = LoginAction.login;
    }
    bool m_isSubHeart;
    /// <summary>
    /// upload data to cloud
    /// </summary>
    public void syncUser()
    {
        // Every call takes a new id, which makes any reply still in flight stale. The payload
        // holds the action, the pending heart-purchase flag and the whole local save from
        // addSyncData.
        m_isStopSync = false;
        m_syncCount++;
        Debug.Log("old: " + m_oldName + "  new:" + m_userName + " action:" + m_currentLoginAction);
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("sync_user_new");
        JsonObject json = new JsonObject();
        json.Put("action", m_currentLoginAction.ToString());
        // true while a heart purchase has not been confirmed, i.e. the buyHeart key is still
        // present.
        json.Put("subHeart", SaveDataInJson.Instance.HasKeyInt("buyHeart"));
        json.Put("id", m_syncCount);
        addSyncData(json);
        m_isSubHeart = false;
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        IsInSyncUser = true;
        createEntry.Execute(createArgs, onSyncUser);

    }
    bool m_isStopSync = false;
    /// <summary>
    /// Stops the step queue and hides the loading tip if it is still up. The extra increment of
    /// m_syncCount stops the reply of the abandoned request from being applied.
    /// </summary>
    public void stopSyncUser()
    {
        stop();
        if (!UITip.Instance.IsFinishLoad)
        {
            UITip.Instance.hideLoad(false);
        }
        m_isStopSync = true;
        IsInSyncUser = false;
        m_syncCount++;
    }
    void onSyncUser(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        try
        {
            // The whole handler runs inside try. Any parsing or cast failure is recorded in
            // m_error and still calls moveNext, so the queue does not hang on a bad reply.
            IsInSyncUser = false;
            if (e == null)
            {
                string output = result.ReturnedValue.GetString("returnedValue");
                Debug.Log("login " + output);
                Hashtable ch = (Hashtable)JSON.JsonDecode(output);
                if (ch.ContainsKey("err"))
                {
                    // On a server refusal during a user change, the previous user name is
                    // restored, so the device keeps the account it had.
                    m_error = ch["err"].ToString();
                    if (m_currentLoginAction == LoginAction.change)
                    {
                        m_userName = m_oldName;
                    }
                    moveNext();
                    if (m_hideLoadAfterSync)
                    {
                        m_hideLoadAfterSync = false;
                        if (UITip.Instance != null)
                        {
                            UITip.Instance.hideLoad(false);
                        }
                    }
                    return;
                }
                else
                {
                    // A reply after stopSyncUser is not applied. Only the pending localGold is
                    // reset, and moveNext is skipped because the queue was already stopped.
                    if (m_isStopSync)
                    {
                        Debug.Log("sync is stoped");
                        m_isStopSync = false;
                        AntiCheat gold = new AntiCheat();
                        SaveDataInJson.Instance.saveAntiCheat("localGold", gold);
                        return;
                    }
                    else
                    {
                        // Example: with two syncs sent (ids 4 and 5), the reply for 4 is ignored
                        // and only 5 is applied.
                        if (m_syncCount != (int)ch["id"])//only the last sync update
                        {
                            return;
                        }
                    }
                    // From here the reply is current. The pending heart purchase is considered
                    // settled, so the buyHeart flag is removed.
                    m_deleteAccount = false;
                    SaveDataInJson.Instance.DeleteKey("buyHeart", "ArkEncodingData");
                    IsChangeDevice = false;
                    // dev_error fails the sequence with the message "change device". onSynFinish's
                    // force branch and the logout branch both react to this state.
                    if (ch.ContainsKey("dev_error"))
                    {
                        IsChangeDevice = true;
                        m_error = "change device";
                    }
                    else if (ch["action"].ToString() != LoginAction.logout.ToString())
                    {
                        // Any reply other than logout marks the Kii login as established and
                        // restarts the ServerTime pair from the server's time.
                        m_isKiiLogin = true;
                        m_syncStartTime = PluginManager.systemTime();
                        long t = long.Parse(ch["time"].ToString());
                        m_syncTime = timeStampToDate(t);

                        Debug.Log("syncc " + m_syncTime);
                        // Stage progress is reset to the server's level after a user change, after
                        // binding to a different account, or when the server is ahead. For
                        // example, local 12 and server 20 reset to 20; local 20 and server 12 keep
                        // local progress.
                        if (ch["action"].ToString() == LoginAction.change.ToString())
                        {
                            PlayerModel.mInstance.ResetToStage((int)ch["level"]);
                        }
                        else if (ch["action"].ToString() == LoginAction.bind.ToString() && UserName != m_oldName)
                        {
                            PlayerModel.mInstance.ResetToStage((int)ch["level"]);
                        }
                        else
                        {
                            if (GlobalVars.AvailabeStageCount < (int)ch["level"])
                            {
                                PlayerModel.mInstance.ResetToStage((int)ch["level"]);
                            }
                        }
                        //更新本地数据
                        syncLocalData(ch);
                        // After the server's values are written, the pending local deltas (item
                        // changes, localGold, localMoon) are zeroed, because the server has taken
                        // them into account.
                        DataManager.Instance.clearAllItemChange();
                        AntiCheat local = new AntiCheat();
                        SaveDataInJson.Instance.saveAntiCheat("localGold", local);
                        SaveDataInJson.Instance.saveAntiCheat("localMoon", local);
                        UICloudsDropItems.checkEveryDayGoldCloud();
                        SkillManager.Singleton.InitSkillStatusArray();
                        NeedShowLocalTimeAlert = false;
                        // If the account was last synced from another device, the bind window is
                        // shown. The local clock check runs only when the device id matches.
                        if (ch["device"].ToString() != GlobalVars.GetDeviceID())
                        {
                            if (UIFacebookBind.Instance != null)
                            {
                                UIFacebookBind.Instance.show();
                            }
                        }
                        else
                        {
                            if (!checkLocalTime())
                            {
                                if (GlobalVars.CurAppFlow == TAppFlow.LoginScreen)
                                {
                                    UICheckTime.Instance.show();
                                }
                                else
                                {
                                    NeedShowLocalTimeAlert = true;
                                }

                            }
                        }
                        // For a bind whose server account did not exist before, m_deleteAccount is
                        // set, so the deleteUser step later removes the device-id account.
                        if (ch["action"].ToString() == LoginAction.bind.ToString())
                        {
                            if (!ch.Contains("exists") || !(bool)ch["exists"])
                            {
                                m_deleteAccount = true;
                            }
                        }

                        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
                    }
                    else
                    {
                        // A logout reply drops the Kii login and reverts the user name to the
                        // device id.
                        m_isKiiLogin = false;
                        IsFullLogin = false;
                        m_userName = GlobalVars.GetDeviceID();
                    }
                }


            }
            else
            {
                Debug.Log(e.Message);
                m_error = e.Message;
            }
            if (m_hideLoadAfterSync)
            {
                m_hideLoadAfterSync = false;
                if (UITip.Instance != null)
                {
                    // The loading tip receives e == null as its success flag. A server err reply
                    // has already returned above, so here only a transport error counts as
                    // failure.
                    UITip.Instance.hideLoad(e == null);
                }
            }
            moveNext();
        }
        catch (System.Exception ex)
        {
            // Exceptions, such as a missing key cast from null, end up here with the message as
            // the sequence error.
            Debug.Log("synerr " + ex.Message);
            m_error = ex.Message;
            moveNext();
        }
    }
    /// <summary>
    /// Builds the full upload: counters and flags, currencies, the pending local deltas, per-stage
    /// arrays, skills, slots, archive slots and a handful of PlayerPrefs values. syncLocalData
    /// reads back the matching reply fields.
    /// </summary>
    void addSyncData(JsonObject obj)
    {
        obj.Put("version", GlobalVars.m_VersionNum);
        obj.Put("firstCharge", SaveDataInJson.Instance.GetInt("firstCharge"));
        obj.Put("firstPlus5", SaveDataInJson.Instance.GetInt("firstPlus5"));
        obj.Put("firstHeart", SaveDataInJson.Instance.GetInt("firstHeart"));
        obj.Put("buyPack", SaveDataInJson.Instance.GetInt("buyPack"));
        obj.Put("device", GlobalVars.GetDeviceID());
        obj.Put("user", m_userName);
        obj.Put("oldUser", m_oldName);
        obj.Put("cLevel", GlobalVars.HeadStagePos);
        obj.Put("level", GlobalVars.AvailabeStageCount);
        obj.Put("heart", GlobalVars.HeartCount);
        obj.Put("ftue", GlobalVars.StageFTUEFinished);
        obj.Put("maxHeart", SaveDataInJson.Instance.GetInt("maxHeart"));
        obj.Put("firstLife", SaveDataInJson.Instance.GetInt("firstLife"));
        obj.Put("firstRevive", SaveDataInJson.Instance.GetInt("firstRevive"));
        long l = dateToTimeStamp(GlobalVars.GetHeartTime);
        obj.Put("heartTime", l.ToString());
        obj.Put("skillFtue", SaveDataInJson.Instance.GetInt("skill_toturial"));
        obj.Put("skillFtue1", SaveDataInJson.Instance.GetInt("skillFtue"));
        int val = 0;
        val = SaveDataInJson.Instance.GetInt("unlockStageNum");
        obj.Put("unlockStage", val);
        obj.Put("exp", GlobalVars.m_Player.m_TotalExp);
        AntiCheat nameNum = new AntiCheat();
        SaveDataInJson.Instance.readAntiCheat("moonCoin", nameNum);
        obj.Put("moon", nameNum.RealValue);
        // moon and localGold are read through the same reused AntiCheat; gold comes from
        // DataManager.Gold, not from the saved anti-cheat value.
        obj.Put("gold", DataManager.Instance.Gold);
        SaveDataInJson.Instance.readAntiCheat("localGold", nameNum);
        obj.Put("localGold", nameNum.RealValue);
        obj.Put("cheatN", SaveDataInJson.Instance.GetInt("cheatN"));
        obj.Put("vip", SaveDataInJson.Instance.GetInt("vip"));
        nameNum.RealValue = 0;
        JsonArray jsonArray = new JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            int n = DataManager.Instance.getItemOldNumber(DataManager.Instance.m_useItems[i]);
            jsonArray.Put(n);
        }
        obj.Put("items", jsonArray);
        jsonArray = new JsonArray();
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            int n = DataManager.Instance.getItemChange(DataManager.Instance.m_useItems[i]);
            jsonArray.Put(n);
        }
        obj.Put("itemNums", jsonArray);
        string slot = string.Empty;
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            // Slots are joined as "a|b|c|" with a trailing pipe. The reply's slot string is split
            // on '|' in syncLocalData.
            slot = slot + (int)GlobalVars.m_Player.m_SkillSlot[i] + "|";
        }
        obj.Put("slot", slot);

        JsonArray jsonSkills = new JsonArray();
        List<int> star = new List<int>(GlobalVars.StageStarArray);
        List<int> score = new List<int>(GlobalVars.StageScoreArray);
        List<int> fail = new List<int>(GlobalVars.StageFailedArray);
        List<int> questStars = new List<int>(GlobalVars.StageQuestStarArray);
        int availableCount = GlobalVars.AvailabeStageCount;
        // Only unlocked stages are sent. For example, AvailabeStageCount 4 and 100-entry arrays
        // send entries 0..3. Each stage array must be at least AvailabeStageCount long, or
        // RemoveRange throws.
        star.RemoveRange(availableCount, star.Count - availableCount);
        score.RemoveRange(availableCount, score.Count - availableCount);
        fail.RemoveRange(availableCount, fail.Count - availableCount);
        questStars.RemoveRange(availableCount, questStars.Count - availableCount);
        // Skills are sent for indices 0 to SK_Max - 2, the same range that syncLocalData and
        // clearData use.
        for (int i = 0; i < (int)SkillType.SK_Max - 1; i++)
        {
            jsonSkills.Put(SkillManager.m_Skills[i].m_curLevel);
        }
        JsonArray jsonStars = new JsonArray();
        for (int i = 0; i < score.Count; i++)
        {
            jsonStars.Put(score[i]);
        }
        obj.Put("scores", jsonStars);
        jsonStars = new JsonArray();
        for (int i = 0; i < star.Count; i++)
        {
            jsonStars.Put(star[i]);
        }
        obj.Put("stars", jsonStars);
        jsonStars = new JsonArray();
        for (int i = 0; i < fail.Count; i++)
        {
            jsonStars.Put(fail[i]);
        }
        obj.Put("fails", jsonStars);
        jsonStars = new JsonArray();
        for (int i = 0; i < questStars.Count; i++)
        {
            jsonStars.Put(questStars[i]);
        }
        obj.Put("questStars", jsonStars);
        obj.Put("skill", jsonSkills);

        obj.Put("cloudNum", GlobalVars.CloudCollectNum);
        jsonStars = new JsonArray();
        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            jsonStars.Put(m_archiveLevel[i]);
        }
        obj.Put("archive", jsonStars);
        // loginTime and wxTime are sent only once known from a previous reply. They let the server
        // see which daily claims were already made.
        if (!string.IsNullOrEmpty(m_loginTime))
        {
            obj.Put("loginTime", m_loginTime);
        }
        if (!string.IsNullOrEmpty(m_wxTime))
        {
            obj.Put("wxTime", m_wxTime);
        }
        if (SaveDataInJson.Instance.HasKeyInt("EveryDayGoldCloud"))
        {
            obj.Put("cloudTime", SaveDataInJson.Instance.GetString("EveryDayGoldCloud"));
        }
        obj.Put("LMNFx", PlayerPrefs.GetFloat("LMNFx").ToString());
        obj.Put("LMNEFx", PlayerPrefs.GetString("LMNEFx"));
        obj.Put("LMNFT", PlayerPrefs.GetString("LMNFT"));
        obj.Put("LMNPT", PlayerPrefs.GetString("LMNPT"));
        obj.Put("IsFirstPlay", PlayerPrefs.GetInt("IsFirstPlay"));
        obj.Put("FLog", PlayerPrefs.GetString("FLog"));
        obj.Put("FBCount", PlayerPrefs.GetInt("FBCount"));

        obj.Put("unlockLevelInGame", SaveDataInJson.Instance.GetInt("unlockLevelInGame"));
        obj.Put("unlockLevel", SaveDataInJson.Instance.GetInt("unlockLevel"));
        // now carries ServerTime in milliseconds, i.e. the synced clock when logged in, otherwise
        // device UTC.
        obj.Put("now", dateToTimeStamp(ServerTime));
        obj.Put("ward", GlobalVars.m_Player.m_curLevel);
    }
    /// <summary>
    /// Appends each item followed by the separator, then removes the last separator. For example,
    /// [1,2,3] with "|" gives "1|2|3", and an empty list gives "".
    /// </summary>
    string join(string ch, List<int> list)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < list.Count; i++)
        {
            sb.Append(list[i] + ch);
        }
        if (sb.Length > 0)
        {
            sb.Remove(sb.Length - ch.Length, ch.Length);
        }
        return sb.ToString();
    }
    /// <summary>
    /// Sets every element to 0 in place; an empty array is left unchanged.
    /// </summary>
    void clearArray(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = 0;
        }
    }
    /// <summary>
    /// Counts whole refill intervals elapsed since dt and adds them to old, with no cap at the
    /// maximum. For example, an interval of 1800 and 4000 seconds elapsed add 2. A dt in the future
    /// returns old unchanged.
    /// </summary>
    int getExpectedHeartCount(System.DateTime dt, int old)
    {
        float seconds = (float)(System.DateTime.UtcNow - dt).TotalSeconds;
        if (seconds <= 0)
        {
            return old;
        }
        int n = (int)(seconds / CapsConfig.Instance.GetHeartInterval);
        return old + n;
    }
    /// <summary>
    /// Writes a sync reply into globals and saves. Most fields are required, and a missing one
    /// throws on its cast, which onSyncUser's catch turns into an error. Array-like fields arrive
    /// as pipe-separated strings, while addSyncData sends JSON arrays.
    /// </summary>
    public void syncLocalData(Hashtable ht)
    {
        //recover archive status
        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            // Reads keys archive0 to archive9, one per slot.
            int al = (int)ht["archive" + i];
            {
                m_archiveLevel[i] = al;
            }
        }
        // Without a server vipTime, the local vipTime key is deleted, so no daily VIP time
        // survives from another account.
        if (ht.Contains("vipTime"))
        {
            long t = Convert.ToInt64(ht["vipTime"].ToString());
            DateTime nt = timeStampToDate(t).AddHours(8);
            VIP.Singleton.SaveGettingVIPDailyItems(nt);
        }
        else
        {
            SaveDataInJson.Instance.DeleteKey("vipTime", "ArkEncodingData");
        }
        if (ht.Contains("loginTime"))
        {
            m_loginTime = ht["loginTime"].ToString();
            long l = long.Parse(m_loginTime);
            DateTime time = timeStampToDate(l);
            // The login archive counts as claimed only when loginTime falls on the same calendar
            // day as ServerTime. For example, a claim at 23:50 followed by a sync at 00:10 the
            // next day gives 0 again.
            if (time.Year != ServerTime.Year || time.DayOfYear != ServerTime.DayOfYear)
            {
                m_archiveLevel[3] = 0;
            }
            else
            {
                m_archiveLevel[3] = 1;
            }
        }
        else
        {
            m_archiveLevel[3] = 0;
        }
        if (ht.Contains("wxTime"))
        {
            m_wxTime = ht["wxTime"].ToString();
            long l = long.Parse(m_wxTime);
            DateTime time = timeStampToDate(l);

            AchiveState achive = DataManager.Instance.getAchivementState(AchievementType.weichat);
            if (time.Year != ServerTime.Year || time.DayOfYear != ServerTime.DayOfYear)
            {
                m_archiveLevel[8] = 0;
            }
            else
            {
                m_archiveLevel[8] = 1;
            }
        }
        else
        {
            m_archiveLevel[8] = 0;
        }
        AchiveState achive1 = DataManager.Instance.getAchivementState(AchievementType.weichat);
        // This achievement's target comes from the locally saved wxTime string, not from the
        // server's wxTime, and is set to 1 only on the same day as ServerTime.
        if (SaveDataInJson.Instance.HasKeyInt("wxTime"))
        {
            DateTime time = System.Convert.ToDateTime(SaveDataInJson.Instance.GetString("wxTime"));
            if (time.Year != ServerTime.Year || time.DayOfYear != ServerTime.DayOfYear)
            {
                achive1.m_target = 0;
            }
            else
            {
                achive1.m_target = 1;
            }
        }
        else
        {
            achive1.m_target = 0;
        }
        AchiveState loginAchive = DataManager.Instance.getAchivementState(AchievementType.Login);
        // Every successful sync counts as a login, so the login achievement's target is set to 1
        // before the map's counters refresh.
        loginAchive.m_target = 1;
        UIMapHeart mapUI = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        if (mapUI != null)
        {
            mapUI.refreshAchiveNum();
        }
        int m = (int)ht["maxHeart"];
        SaveDataInJson.Instance.SetInt("vip", (int)ht["vip"]);
        SaveDataInJson.Instance.SetInt("firstLife", (int)ht["firstLife"]);
        SaveDataInJson.Instance.SetInt("firstRevive", (int)ht["firstRevive"]);
        SaveDataInJson.Instance.SetInt("buyPack", (int)ht["buyPack"]);
        SaveDataInJson.Instance.SetInt("maxHeart", m);
        GlobalVars.MaxHeartCount = m;
        GlobalVars.AvailabeStageCount = (int)ht["level"];
        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
        SaveDataInJson.Instance.SetInt("firstCharge", (int)ht["firstCharge"]);

        GlobalVars.HeadStagePos = (int)ht["cLevel"];
        GlobalVars.StageFTUEFinished = (int)ht["ftue"];
        SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.StageFTUEFinished);

        AntiCheat aGold = new AntiCheat();
        aGold.RealValue = (int)ht["gold"];
        GlobalVars.CloudCollectNum = (int)ht["cloudNum"];
        AchiveState cloudAchive = DataManager.Instance.getAchivementState(AchievementType.CloudChaser);
        cloudAchive.m_target = GlobalVars.CloudCollectNum;
        DataManager.Instance.refreshAllAchive(false);
        SaveDataInJson.Instance.SetInt("CollectGoldCloudNum", GlobalVars.CloudCollectNum);
        SaveDataInJson.Instance.saveAntiCheat("gold", aGold);
        aGold.RealValue = (int)ht["moon"];
        SaveDataInJson.Instance.saveAntiCheat("moonCoin", aGold);
        if (ht.ContainsKey("cheatN"))
        {
            SaveDataInJson.Instance.SetInt("cheatN", (int)ht["cheatN"]);
        }
        string items = ht["items"].ToString();
        // Missing trailing counts become 0. For example, with four use items, "2|7" gives 2, 7, 0,
        // 0.
        string[] nums = ht["items"].ToString().Split('|');
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            if (i >= nums.Length)
            {
                aGold.RealValue = 0;
            }
            else
            {
                aGold.RealValue = int.Parse(nums[i]);
            }
            SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], aGold);
        }
        GlobalVars.HeartCount = (int)ht["heart"];
        SaveDataInJson.Instance.SetInt("unlockLevel", (int)ht["unlockLevel"]);
        SaveDataInJson.Instance.SetInt("unlockLevelInGame", (int)ht["unlockLevelInGame"]);
        long lastHeart = long.Parse(ht["heartTime"].ToString());
        GlobalVars.GetHeartTime = timeStampToDate(lastHeart);
        SaveDataInJson.Instance.SetString("GetHeartTime", GlobalVars.GetHeartTime.ToString());
        // The unlocked-stage count never moves backwards during a sync: the larger of the local
        // and server values is kept.
        SaveDataInJson.Instance.SetInt("unlockStageNum", Mathf.Max(SaveDataInJson.Instance.GetInt("unlockStageNum"), (int)ht["unlockStage"]));
        SaveDataInJson.Instance.SetInt("skill_toturial", (int)ht["skillFtue"]);
        SaveDataInJson.Instance.SetInt("skillFtue", (int)ht["skillFtue1"]);
        GlobalVars.m_Player.m_curLevel = (int)ht["ward"];
        // The ward from the server sets the heart interval through m_wardConfigs, so that value
        // must be a valid table index.
        CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;
        // Stars and fails are indexed by the score count, so each must have at least as many
        // entries as scores. Stages after the last server score are zeroed. An empty score string
        // leaves the local arrays as they are, and they are saved unchanged.
        if (!string.IsNullOrEmpty(ht["scores"].ToString()))
        {
            string[] scores = ht["scores"].ToString().Split('|');
            string[] stars = ht["stars"].ToString().Split('|');
            string[] fail = ht["fails"].ToString().Split('|');
            int n = 0;
            for (; n < scores.Length; n++)
            {

                GlobalVars.StageStarArray[n] = int.Parse(stars[n]);
                GlobalVars.StageScoreArray[n] = int.Parse(scores[n]);
                GlobalVars.StageFailedArray[n] = int.Parse(fail[n]);

            }
            for (; n < GlobalVars.StageStarArray.Length; n++)
            {
                GlobalVars.StageStarArray[n] = 0;
                GlobalVars.StageScoreArray[n] = 0;
                GlobalVars.StageFailedArray[n] = 0;
            }
        }
        SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
        SaveDataInJson.Instance.SetIntArray("StageScores", GlobalVars.StageScoreArray);
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);

        // Skill levels only rise during a sync: each becomes the larger of local and server. For
        // example, local 3 and server 2 keep 3.
        int[] sks = new int[(int)SkillType.SK_Max - 1];
        string[] nn = ht["skill"].ToString().Split('|');
        for (int i = 0; i < (int)SkillType.SK_Max - 1; i++)
        {
            int s = int.Parse(nn[i]);
            {
                SkillManager.m_Skills[i].m_curLevel = Mathf.Max(SkillManager.m_Skills[i].m_curLevel, s);
            }
            sks[i] = SkillManager.m_Skills[i].m_curLevel;
        }

        SkillManager.Singleton.SaveToSkillData(sks);
        // The saved slot array is fixed at three entries. The loop follows m_SkillSlot.Length, so
        // that length must not exceed 3, and the server string must hold at least that many
        // values.
        int[] slots = new int[3];
        nn = ht["slot"].ToString().Split('|');
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            GlobalVars.m_Player.m_SkillSlot[i] = (SkillType)int.Parse(nn[i]);
            slots[i] = int.Parse(nn[i]);
        }
        SaveDataInJson.Instance.SetIntArray("SkillSlot", slots);
    }
    /// <summary>
    /// Pads with zeros when the index lies beyond the end, otherwise keeps the larger value. For
    /// example, [1,2] with index 4 and value 9 becomes [1,2,0,0,9]; [5] with index 0 and value 3
    /// stays [5].
    /// </summary>
    void insertToList(List<int> l, int index, int v)
    {
        if (index >= l.Count)
        {
            int[] n = new int[index - l.Count + 1];
            l.AddRange(n);
            l[index] = v;
        }
        else
        {
            l[index] = Mathf.Max(v, l[index]);
        }
    }

    /// <summary>
    /// Removes the device-id account only when the bind reply flagged it. The request's result is
    /// merely logged by onDeleteUser, and moveNext runs at once without waiting for it.
    /// </summary>
    void deleteUser()
    {
        if (m_deleteAccount)
        {
            KiiServerCodeEntry c = Kii.ServerCodeEntry("delete_user");
            JsonObject json = new JsonObject();
            json.Put("user", GlobalVars.GetDeviceID());
            KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(json);
            c.Execute(arg, onDeleteUser);
        }
        moveNext();
    }

    void onDeleteUser(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e != null)
        {
            Debug.Log("delete wrong");
        }
        else
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("delete user: " + output);
        }
    }
    void loginSocial()
    {
        // Social login runs as a queue step; onLoginSocial calls moveNext whether it succeeded or
        // not.
        m_isLoginingSocial = true;
        SocialManager.Instance.CurrentPlatform.Login(onLoginSocial);
    }
    void onLoginSocial()
    {
        if (!SocialManager.Instance.CurrentPlatform.IsLogin)
        {
            // A failed social login is recorded as an error. The following steps still get the
            // next moveNext, and onSynFinish then sees IsError.
            m_error = "not login";
        }
        else
        {
            m_updateItemChange = false;
            IsAutoLoginSocial = true;
            Debug.Log("login socail success");
            // Remembering success makes the next autoLogin retry the social login without asking.
            SaveDataInJson.Instance.SetInt("socialSuccess", 1);
        }
        moveNext();
    }
    void getSocialFriends()
    {
        SocialManager.Instance.CurrentPlatform.getFriends(onGetSocialFriends);
    }
    void onGetSocialFriends()
    {
        // The friend map is rebuilt from scratch, keyed by social id. A duplicate id keeps its
        // last entry, and a null platform list leaves the map empty and fails the step.
        m_friends.Clear();
        if (SocialManager.Instance.CurrentPlatform.Friends == null)
        {
            m_error = "friends wrong";
        }
        else
        {
            for (int i = 0; i < SocialManager.Instance.CurrentPlatform.Friends.Count; i++)
            {
                var user = SocialManager.Instance.CurrentPlatform.Friends[i];
                m_friends[user.Id] = user;
            }
        }
        moveNext();
    }
    int sortFriend(FriendData d1, FriendData d2)
    {
        // Orders friends by total level, highest first. For example, 30, 12 and 25 sort to 30, 25,
        // 12.
        return (d2.m_totalLevel - d1.m_totalLevel);
    }


    System.Action<RewardState, CloudReward> m_rewardCallback;
    public void getRewardCode(string code, System.Action<RewardState, CloudReward> callback)
    {
        // The server validates the code for this user. The stored callback receives CodeNotExist,
        // CodeHasBeenUsed or GetRewardSuccess with the reward.
        m_rewardCallback = callback;
        KiiServerCodeEntry c = Kii.ServerCodeEntry("reward_code");
        JsonObject json = new JsonObject();
        json.Put("reward", code);
        json.Put("user", m_userName);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(json);
        c.Execute(arg, onGetReward);
    }
    void onGetReward(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("get reward " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                // Both an err reply and a transport failure are reported as CodeNotExist.
                m_rewardCallback(RewardState.CodeNotExist, null);
            }
            else if (ch.ContainsKey("used"))
            {
                m_rewardCallback(RewardState.CodeHasBeenUsed, null);
            }
            else
            {
                CloudReward re = new CloudReward();
                re.RewardCode = ch["RewardCode"].ToString();
                re.RewardTypeValue = (RewardType)System.Convert.ToInt32(ch["RewardType"]);
                re.Name = ch["Name"].ToString();
                re.Value1 = ch["Value1"].ToString();
                re.Value2 = ch["Value2"].ToString();
                re.StartTime = Convert.ToDateTime(ch["StartTime"]);
                re.EndTime = Convert.ToDateTime(ch["EndTime"]);

                // The caller is told of success before finish_reward is sent. finish_reward is
                // called with a null callback, so its result is never checked.
                m_rewardCallback(RewardState.GetRewardSuccess, re);

                entry = Kii.ServerCodeEntry("finish_reward");
                JsonObject json = new JsonObject();
                json.Put("reward", re.RewardCode);
                json.Put("user", m_userName);
                arg = KiiServerCodeEntryArgument.NewArgument(json);
                entry.Execute(arg, null);
            }
        }
        else
        {
            Debug.Log("get reward wrong");
            m_rewardCallback(RewardState.CodeNotExist, null);
        }
    }
    void getFriends()
    {
        Debug.Log("call get friend");

        // Sends the social ids of all current friends; the server returns cloud progress for those
        // it knows.
        KiiServerCodeEntry s = Kii.ServerCodeEntry("get_friends");
        JsonObject json = new JsonObject();
        JsonArray arr = new JsonArray();
        foreach (string item in m_friends.Keys)
        {
            arr.Put(item);
        }
        json.Put("ids", arr);
        KiiServerCodeEntryArgument args = KiiServerCodeEntryArgument.NewArgument(json);
        s.Execute(args, onGetFriends);
    }
    void onGetFriends(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("get friend " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                m_error = "get frientd: " + ch["err"].ToString();
                moveNext();
                return;
            }
            else
            {
                // Each entry supplies id, total level and current level. The list is replaced, not
                // merged, and then sorted highest level first.
                ArrayList property = (ArrayList)ch["list"];
                m_kiiFriends.Clear();
                for (int i = 0; i < property.Count; i++)
                {
                    var c = (Hashtable)property[i];
                    FriendData fd = new FriendData();
                    fd.m_userId = c["id"].ToString();
                    fd.m_totalLevel = ((int)c["level"]);
                    fd.m_currentLevel = (int)c["cLevel"];
                    m_kiiFriends.Add(fd);
                }
                m_kiiFriends.Sort(sortFriend);
                // A completed friend fetch marks the login as full, including the social part.
                IsFullLogin = true;
                GlobalVars.FaceBookLogin = 1;
            }
        }
        else
        {
            m_error = "get friend fail";
        }
        moveNext();
    }
    /// <summary>
    /// clear unnecessary when quit this scene
    /// </summary>
    public void clearWhenUnloadScene()
    {
        // Drops every pending icon and level-data callback, so that replies arriving after the
        // scene is gone invoke nothing from it.
        m_friendsDataCallback = null;
        SocialManager.Instance.CurrentPlatform.clearIconCallback();
        foreach (var item in m_friends.Values)
        {
            item.clearCallback();
        }
    }
    /// <summary>
    /// get level's friends data
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="callback">Callback.</param>
    public void getFriendsLevelData(int level, System.Action callback)
    {
        // With no cloud friends, the callback runs at once and no request is sent.
        if (m_kiiFriends.Count <= 0)
        {
            callback();
            return;
        }
        m_friendsDataCallback = callback;
        m_currentFriendLevel = level;
        KiiServerCodeEntry s = Kii.ServerCodeEntry("get_friend_level");
        JsonObject json = new JsonObject();
        JsonArray arr = new JsonArray();
        for (int i = 0; i < m_kiiFriends.Count; i++)
        {
            arr.Put(m_kiiFriends[i].m_userId);
        }
        json.Put("users", arr);
        // The server's stage index is zero-based: level 5 is requested as stage 4.
        json.Put("stage", level - 1);
        KiiServerCodeEntryArgument args = KiiServerCodeEntryArgument.NewArgument(json);
        s.Execute(args, onGetFriendsLevelData);
    }
    void onGetFriendsLevelData(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");

            Debug.Log("get friend level  " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                m_error = "get frientd: " + ch["err"].ToString();
                if (m_friendsDataCallback != null)
                {
                    m_friendsDataCallback();
                }
                return;
            }
            else
            {
                ArrayList property = (ArrayList)ch["list"];


                for (int i = 0; i < property.Count; i++)
                {
                    var c = (Hashtable)property[i];
                    FriendLevelData fd = new FriendLevelData();
                    SocialUser su = null;
                    m_friends.TryGetValue(c["user"].ToString(), out su);
                    fd.m_score = (int)c["score"];
                    fd.m_star = (int)c["star"];
                    fd.m_id = c["user"].ToString();
                    int s = (int)c["level"];
                    // Only entries for the requested level go into m_friendsLevel. Every entry is
                    // still attached to its SocialUser, if that id is a current friend.
                    if (s == m_currentFriendLevel)
                    {
                        m_friendsLevel.Add(fd);
                    }

                    if (su != null)
                    {
                        su.addLevelData(s, fd);
                    }

                }
                // The level is marked as fetched, and the friends' rank is recomputed from
                // m_kiiFriends.
                m_savedFriendLevel.Add(m_currentFriendLevel);
                setCheckRank();
            }
        }
        else
        {
            Debug.Log("get friend level wrong " + e.Message);
            m_currentFriendLevel = -1;
        }
        // The success and transport-failure paths both reach this call; the err path has already
        // called back and returned.
        if (m_friendsDataCallback != null)
        {
            m_friendsDataCallback();
        }
    }
    public void clearAccount()
    {
        KiiServerCodeEntry c = Kii.ServerCodeEntry("delete_user");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        KiiServerCodeEntryArgument arg = KiiServerCodeEntryArgument.NewArgument(json);
        // A blocking Execute: the caller waits for the server. Local save data and all PlayerPrefs
        // are wiped whatever the reply says, and the app quits only when the reply contains
        // success.
        KiiServerCodeExecResult r = c.Execute(arg);
        Debug.Log(r.ReturnedValue);
        SaveDataInJson.Instance.clearData();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");

        if (((Hashtable)JSON.JsonDecode(r.ReturnedValue.GetString("returnedValue"))).ContainsKey("success"))
        {
            Application.Quit();
        }
    }
    public void getUser()
    {
        SocialManager.Instance.CurrentPlatform.getUser(onGetUser);
    }
    void onGetUser()
    {
        // The display name is taken from the social platform once the request completes.
        m_displayName = SocialManager.Instance.CurrentPlatform.UserName;
        moveNext();
    }
    /// <summary>
    /// ask friends for heart using social platform
    /// </summary>
    /// <param name="users">Users.</param>
    /// <param name="callback">Callback.</param>
    public void askForHeart(List<SocialUser> users, System.Action callback = null)
    {
        // An empty list returns before anything is recorded, and the callback is not invoked.
        if (users.Count <= 0)
        {
            return;
        }
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_AskHeart"), ASK_HEART, GAME_NAME, users, onAskForHeart);
        // Ids are recorded as asked before the platform replies, so the same friends cannot be
        // asked twice meanwhile. onAskForHeart removes them again if the send failed.
        for (int i = 0; i < users.Count; i++)
        {
            m_askedFriends.Add(users[i].Id);
        }
        m_askHeartCallback = callback;
    }
    /// <summary>
    /// ash friends to give a key
    /// </summary>
    /// <param name="users">Users.</param>
    /// <param name="callback">Callback.</param>
    public void askForKey(List<SocialUser> users, System.Action callback = null)
    {
        if (users.Count <= 0)
        {
            return;
        }
        // Example: CurStageNum 7 gives the request type askKey_7.
        string key = ASK_KEY + GlobalVars.CurStageNum;
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_AskKey"), key, GAME_NAME, users, onAskForKey);
        for (int i = 0; i < users.Count; i++)
        {
            m_askKeyFriends.Add(users[i].Id);
        }
        // Key requests share m_askHeartCallback with heart requests, so a later ask of either kind
        // replaces the pending callback.
        m_askHeartCallback = callback;
    }
    /// <summary>
    /// On failure the optimistically recorded ids are removed, so those friends can be asked again.
    /// Only a successful send is persisted.
    /// </summary>
    void onAskForKey(bool success, List<SocialUser> user)
    {
        if (!success)
        {
            for (int i = 0; i < user.Count; i++)
            {
                m_askKeyFriends.Remove(user[i].Id);
            }
        }
        else
        {
            saveAskKeyFriends();
        }
        if (m_askHeartCallback != null)
        {
            m_askHeartCallback();
        }
    }
    void onAskForHeart(bool success, List<SocialUser> user)
    {
        if (!success)
        {
            for (int i = 0; i < user.Count; i++)
            {
                m_askedFriends.Remove(user[i].Id);
            }
        }
        else
        {
            saveAskHeartFriends();
        }
        if (m_askHeartCallback != null)
        {
            m_askHeartCallback();
        }
    }
    System.Action m_askHeartCallback;
    /// <summary>
    /// receive friend requests
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void receiveRequest(System.Action callback)
    {
        // Fetches the pending requests into the platform's AllRequest; call refreshRequest
        // afterwards to sort them.
        SocialManager.Instance.CurrentPlatform.getFriendsRequest(callback);
    }
    /// <summary>
    /// sort the received requests and delete the useless ones
    /// </summary>
    public void refreshRequest()
    {
        // The four maps are rebuilt from the platform's list. Duplicates and requests that are no
        // longer useful are collected and deleted after the loop, because deleting from the
        // platform while iterating its list is avoided.
        m_requestHeart.Clear();
        m_receiveHeart.Clear();
        m_receiveKeys.Clear();
        m_givekeys.Clear();
        List<SocialRequest> toDelete = new List<SocialRequest>();
        var allRequest = SocialManager.Instance.CurrentPlatform.AllRequest;
        for (int i = 0; i < allRequest.Count; i++)
        {
            SocialRequest request = allRequest[i];
            if (request.m_idType == ASK_HEART)
            {
                if (m_requestHeart.ContainsKey(request.m_fromId))
                {
                    toDelete.Add(request);
                }
                else
                {
                    m_requestHeart[request.m_fromId] = request;
                }
            }
            else if (request.m_idType == GIVE_HEART)
            {
                if (m_receiveHeart.ContainsKey(request.m_fromId))
                {
                    toDelete.Add(request);
                }
                else
                {
                    m_receiveHeart[request.m_fromId] = request;
                }
            }
            else if (request.m_idType.Contains(ASK_KEY))
            {
                string key = request.m_fromId + request.m_idType;
                if (m_receiveKeys.ContainsKey(key))
                {
                    toDelete.Add(request);
                }
                else
                {
                    m_receiveKeys[key] = request;
                }
            }
            else if (request.m_idType.Contains(GIVE_KEY))
            {
                // The stage is the text after the first underscore. For example, giveKey_12 yields
                // "12".
                string stage = request.m_idType.Substring(request.m_idType.IndexOf("_") + 1);
                int unlocked = SaveDataInJson.Instance.GetInt("unlockStageNum");
                //only keep keys for the current locked stage
                bool useless = unlocked >= GlobalVars.CurStageNum || stage != GlobalVars.CurStageNum.ToString();
                // A given key is kept only while its stage is the current stage and that stage is
                // still locked. For example, CurStageNum 12 with unlockStageNum 11 keeps
                // giveKey_12. The cheat flag keeps all of them.
                if (!CheatManager.Instance.m_cheatUnlockKey && useless)
                {
                    toDelete.Add(request);
                }
                else
                {
                    m_givekeys[request.m_fromId] = request;
                }
            }
            else
            {
                toDelete.Add(request);
            }
        }
        // Deletions happen here, after the loop has finished reading AllRequest.
        foreach (var request in toDelete)
        {
            SocialManager.Instance.CurrentPlatform.deleteRequest(request);
        }
    }
    /// <summary>
    /// give heart to a friend
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="callback">Callback.</param>
    public void giveHeart(SocialUser user, SocialPlatform.AskFriendCallback callback = null)
    {
        // A null user returns without sending anything or calling back.
        if (user == null)
        {
            return;
        }
        List<SocialUser> real = new List<SocialUser>();
        real.Add(user);
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_SendHeart"), GIVE_HEART, GAME_NAME, real, callback);
        // The gift is recorded and saved before the platform reports the outcome, so even a failed
        // send counts as today's gift to that friend.
        m_giveHeartFriends.Add(user.Id);
        saveGiveHeartFriends();
    }
    /// <summary>
    /// give key to friend
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="key">Key.</param>
    /// <param name="callback">Callback.</param>
    public void giveKey(SocialUser user, string key, SocialPlatform.AskFriendCallback callback = null)
    {
        if (user == null)
        {
            return;
        }
        List<SocialUser> real = new List<SocialUser>();
        real.Add(user);
        // Key gifts are not recorded in any daily set, so the same friend can be sent keys
        // repeatedly.
        SocialManager.Instance.CurrentPlatform.askFriend(Localization.Get("facebook_SendKey"), GIVE_KEY + key, GAME_NAME, real, callback);
    }
    /// <summary>
    /// check day to clear cache
    /// </summary>
    public void checkDay()
    {
        // Daily lists are cleared when no day has been stored yet, or when the UTC calendar day
        // has moved forward. A clock set backwards (now not after last) clears nothing.
        System.DateTime now = DateTime.UtcNow;
        bool clear = true;
        if (SaveDataInJson.Instance.HasKeyInt("lastDayTime"))
        {
            string time = SaveDataInJson.Instance.GetString("lastDayTime");
            System.DateTime last = System.DateTime.Parse(time);
            // For example, last 2 Mar 23:59 and now 3 Mar 00:01 clear the lists; last 3 Mar 10:00
            // and now 3 Mar 08:00 do not.
            clear = now > last && (last.Year != now.Year || last.Month != now.Month || last.Day != now.Day);
        }

        if (clear)
        {
            m_askedFriends.Clear();
            m_giveHeartFriends.Clear();
            m_askKeyFriends.Clear();
            this.saveAskHeartFriends();
            this.saveGiveHeartFriends();
            saveAskKeyFriends();
            SaveDataInJson.Instance.SetString("lastDayTime", now.ToString());
        }
    }
    void saveGiveHeartFriends()
    {
        // Each id is written followed by a comma, the format the constructor splits back into the
        // set. The ask-heart and ask-key writers below use the same format.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (var item in m_giveHeartFriends)
        {
            sb.Append(item + ",");
        }
        SaveDataInJson.Instance.SetString("give_heart_friends", sb.ToString());
    }

    void saveAskHeartFriends()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (var item in m_askedFriends)
        {
            sb.Append(item + ",");
        }
        SaveDataInJson.Instance.SetString("ask_heart_friends", sb.ToString());
    }
    void saveAskKeyFriends()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (var item in m_askKeyFriends)
        {
            sb.Append(item + ",");
        }
        SaveDataInJson.Instance.SetString("ask_key_friends", sb.ToString());
    }
    /// <summary>
    /// receive heart from a user
    /// </summary>
    /// <param name="request">Request.</param>
    public void receiveHeart(SocialRequest request)
    {
        // Only deletes the platform request; this method changes no heart count itself.
        SocialManager.Instance.CurrentPlatform.deleteRequest(request);
    }

    /// <summary>
    /// Counts failed "update" runs; onSynFinish increments it.
    /// </summary>
    public int UpdateFailCount { get; set; }
    /// <summary>
    /// login cloud
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void loginKii(System.Action<bool> callback)
    {
        // Re-reads the user name from save, so a login started after logout uses the device id.
        // The queue is cleared before the sync step is added.
        m_updateItemChange = true;
        clearOp();
        m_loginCallback = callback;
        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        else
        {
            m_userName = GlobalVars.GetDeviceID();
        }
        m_currentLoginAction = LoginAction.login;
        addOp(syncUser);
        beginSyn("kii");
    }
    /// <summary>
    /// upload json data to a cloud bucket
    /// </summary>
    /// <param name="bucket">bucket name</param>
    /// <param name="json">data</param>
    /// <param name="callback">callback</param>
    public void addToBucket(string bucket, string json, System.Action<bool> callback)
    {
        // The bucket name and JSON are held in fields until the doAddToBucket step runs. A sync
        // step is queued first when there is no Kii login yet.
        m_addBucketCallback = callback;
        m_bucketName = bucket;
        m_jsonData = json;
        clearOp();
        if (!m_isKiiLogin)
        {
            m_currentLoginAction = LoginAction.login;
            addOp(syncUser);
        }
        addOp(doAddToBucket);
        beginSyn("bucket");
    }
    void doAddToBucket()
    {
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("add_bucket");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        json.Put("bucket", m_bucketName);
        json.Put("json", m_jsonData);
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createEntry.Execute(createArgs, onAddToBucket);
        // The argument object is already built, so clearing the field does not affect the request
        // in flight.
        m_jsonData = string.Empty;
    }
    void onAddToBucket(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e != null)
        {
            m_error = e.Message;
        }
        else
        {
            string output = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("add bucket " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                m_error = "get frientd: " + ch["err"].ToString();
            }
        }
        moveNext();
    }
    /// <summary>
    /// login with the saved account
    /// </summary>
    /// <param name="udid">device id</param>
    /// <param name="callback">Callback.</param>
    public void autoLogin(string udid, System.Action<bool> callback)
    {
        // A manual login in progress takes precedence, and the auto login is skipped entirely.
        if (m_isInManuLogin)
        {
            return;
        }
        Debug.Log("auto login");
        IsInAutoLogin = true;
        m_isLoginingSocial = false;
        m_isKiiLogin = false;
        IsFullLogin = false;
        IsAutoLoginSocial = false;
        m_lastCheckRank = -1;
        if (UITip.Instance != null)
        {
            UITip.Instance.showLoad();
        }
        // A remembered successful social login sets IsAutoLoginSocial, which decides whether the
        // social steps are queued.
        if (SaveDataInJson.Instance.HasKeyInt("socialSuccess") && SaveDataInJson.Instance.GetInt("socialSuccess") == 1)
        {
            IsAutoLoginSocial = true;
        }
        clearOp();
        m_loginCallback = callback;
        if (IsAutoLoginSocial)
        {
            addOp(showWaiting);
        }
        m_userName = GlobalVars.GetDeviceID();
        if (SaveDataInJson.Instance.HasKeyInt("user_name"))
        {
            m_userName = SaveDataInJson.Instance.GetString("user_name");
        }
        m_currentLoginAction = LoginAction.login;
        addOp(syncUser);
        // Social steps run after the first sync, and only for a non-anonymous account with a
        // remembered social login. They cover hiding the wait, signing in, checking for a changed
        // user, fetching name, friends and cloud friends, and the optional device-account
        // deletion.
        if (!m_anonymous && IsAutoLoginSocial)
        {
            addOp(hideWaiting);
            addOp(loginSocial);
            addOp(checkChangeUser);
            addOp(showWaiting);
            addOp(getUser);
            addOp(getSocialFriends);
            addOp(getFriends);
            addOp(deleteUser);
            addOp(hideWaiting);
        }
        beginSyn("auto");
    }
    /// <summary>
    /// Runs once a queue ends, with the id passed to beginSyn. UI cleanup happens first for every
    /// id; the bucket and logout ids then return early, and all other ids fall through to the login
    /// handling and the one-time login callback.
    /// </summary>
    protected override void onSynFinish(string id)
    {
        Debug.Log("sync " + id + (!this.IsError ? " success" : " fail"));
        m_isInManuLogin = false;
        IsInAutoLogin = false;
        if (UITip.Instance != null)
        {
            UITip.Instance.clearCount();
            UITip.Instance.hideLoad(!this.IsError);
        }
        if (MapController.Instance != null)
        {
            MapController.Instance.refresh();
            MapController.Instance.RefreshHeadIcons();
            // When the head stage is one before the last stage, the new-stage button opens. For
            // example, a total of 50 with head 49 opens stage 50.
            if (GlobalVars.TotalStageCount - GlobalVars.HeadStagePos == 1)
            {
                MapController.Instance.OpenNewButton(GlobalVars.TotalStageCount);
            }
        }
        if (UIWindowManager.Singleton != null && UIWindowManager.Singleton.GetUIWindow<UIWait>() != null)
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        }

        // Bucket uploads show a success or failure message and report to their own callback.
        // m_loginCallback is not touched.
        if (id == "bucket")
        {
            UIMessageBox uimb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            uimb.SetString(Localization.Get(!this.IsError ? "SendReportSuccess" : "SendReportFail"));
            uimb.ShowWindow();
            this.m_addBucketCallback(!this.IsError);
            return;
        }
        else if (id == "logout")
        {
            // A failed logout shows a connection error unless the failure came from a device
            // change. A successful one returns to auto login from the map or the login screen.
            if (this.IsError)
            {
                if (!IsChangeDevice)
                {
                    UIMessageBox uimb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
                    uimb.setBtnNumber(1);
                    uimb.SetString(Localization.Get("connect_Failure"));
                    uimb.ShowWindow();
                }
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().OnQuitClicked();
                autoLogin(m_userName, null);
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.LoginScreen)
            {
                UILogin uiLogin = UIWindowManager.Singleton.GetUIWindow<UILogin>();
                uiLogin.showFacebookBtn();
                autoLogin(m_userName, null);
            }
            return;
        }
        // restoreIap runs for every id except bucket and logout, which returned above, including
        // failed updates.
        SaveDataInJson.Instance.restoreIap();
        // A failed background update stays silent: it is counted, and no login callback is called.
        if (id == "update" && IsError)
        {
            // no alert when failed
            UpdateFailCount++;
            return;
        }
        if (!this.IsError)
        {
            if (m_currentLoginAction == LoginAction.change && UIPopup.Instance != null)
            {
                UIPopup.Instance.show(Localization.Get("change_user_success"), false, null, null);
            }
        }
        else
        {
            // Any other failure forgets the remembered social login, so the next autoLogin does
            // not retry it automatically.
            SaveDataInJson.Instance.SetInt("socialSuccess", 0);
            Debug.Log(this.Error);
			// A bind refused with this server error shows the bind error and restores the previous
			// user name.
			if (this.Error == "_bind_error")
			{
				UIMessageBox uimb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
				uimb.SetString(Localization.Get("bind_error"));
				uimb.setBtnNumber(1);
				uimb.ShowWindow();
				m_userName = m_oldName;
			}
            else if (m_currentLoginAction == LoginAction.force)
            {
                // A failed forced login opens the change-device window and returns before
                // m_loginCallback, so the callback stays pending.
                UIChangeDevice.Instance.show();
                return;
            }
            else if (m_currentLoginAction == LoginAction.bind && m_oldName != m_userName)
            {
                // A failed bind to a different account reverts to the anonymous device account and
                // persists that in save and PlayerPrefs, so a restart does not use the new name.
                m_anonymous = true;
                m_userName = m_oldName;
                PlayerPrefs.SetInt("anonymous", 1);
                SaveDataInJson.Instance.SetString("user_name", m_userName);
                SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                PlayerPrefs.Save();
            }
        }
        // Only a successful manual login turns the account non-anonymous and grants the social
        // achievement.
        if (id == "manu")
        {
            if (!this.IsError)
            {
                m_anonymous = false;
                DataManager.Instance.addBanTip(1);
                AchiveState a1 = DataManager.Instance.getAchivementState(AchievementType.FaceBook);
                a1.m_target = 1;
                a1.refreshState(true);
                PlayerPrefs.SetInt("anonymous", 0);
            }
        }
        // The login callback is invoked once and then cleared, so a later sequence cannot call it
        // again.
        if (this.m_loginCallback != null)
        {
            m_loginCallback(!this.IsError);
            m_loginCallback = null;
        }
    }
    /// <summary>
    /// Marks the running sequence as cancelled and calls moveNext, which leads to onSynFinish
    /// reporting failure.
    /// </summary>
    public void cancelLoading()
    {
        m_error = "user cancel";
        moveNext();
    }
    /// <summary>
    /// login manual
    /// </summary>
    /// <param name="callback">Callback.</param>
	public void forceLogin(System.Action<bool> callback)
    {
        // The force action is set before manuLogin is called with changeAction false, so manuLogin
        // keeps it instead of choosing bind or login.
        IsInAutoLogin = false;
        m_currentLoginAction = LoginAction.force;
        manuLogin(string.Empty, callback, false);
    }
    /// <summary>
    /// m_isInManuLogin blocks autoLogin until onSynFinish or stop clears it. The email argument is
    /// not read anywhere in this method.
    /// </summary>
    public void manuLogin(string email, System.Action<bool> callback, bool changeAction)
    {
        m_isInManuLogin = true;
        m_isLoginingSocial = false;
        m_lastCheckRank = -1;
        m_loginCallback = callback;
        if (FacebookPanel.Instance != null)
        {
            FacebookPanel.Instance.hide();
        }
        UITip.Instance.showLoad();
        // During a running auto login, an anonymous account stops the auto sequence and falls
        // through to a fresh manual one. A social account instead appends social steps to the
        // running queue under a 30-second wait and returns without starting a new run.
        if (IsInAutoLogin)
        {
            //is logined using Facebook or not
            if (m_anonymous)
            {
                hideWaiting();
                stop();
            }
            else
            {
                IsAutoLoginSocial = true;
                Debug.Log("manuLogin():IsAutoLoginSocial = " + IsAutoLoginSocial + "---------------");
                UIWindowManager.Singleton.GetUIWindow<UIWait>().setCancel(onWaitCancel);
                UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
                System.Action timeOut = loginTimeout;
                // This wait times out after 30 seconds through loginTimeout, unlike showWaiting,
                // which passes -1.
                wait.StartWait(30f, Localization.Get("login_wating"), null, timeOut);
                addOp(hideWaiting);
                addOp(loginSocial);
                addOp(checkChangeUser);
                addOp(showWaiting);
                addOp(getUser);
                addOp(getSocialFriends);
                addOp(getFriends);
                addOp(hideWaiting);
                addOp(showTip);
                return;
            }
        }
        if (!SaveDataInJson.Instance.HasKeyInt("FaceBookFirstLogin"))
        {
            Dictionary<string, string> di = new Dictionary<string, string>();
            di["name"] = this.UserName;
            SaveDataInJson.Instance.SetInt("FaceBookFirstLogin", 1);
        }

        m_isKiiLogin = false;
        IsFullLogin = false;
        // changeAction picks bind for an anonymous account and login otherwise, and remembers the
        // current name as the old one.
        if (changeAction)
        {
            m_currentLoginAction = m_anonymous ? LoginAction.bind : LoginAction.login;
            m_oldName = m_userName;
        }
        // A bind always names the device-id account as the old user, which the server receives as
        // oldUser.
        if (m_currentLoginAction == LoginAction.bind)
        {
            m_oldName = GlobalVars.GetDeviceID();
        }
        // checkChangeUser and getUser run before syncUser, so the sync already carries the social
        // user id, with oldUser set for a bind or change.
        clearOp();
        addOp(showWaiting);
        addOp(loginSocial);
        addOp(checkChangeUser);
        addOp(getUser);
        addOp(syncUser);
        addOp(getSocialFriends);
        addOp(getFriends);
        addOp(deleteUser);
        addOp(showTip);
        beginSyn("manu");
    }



    void loginTimeout()
    {
        // Only records the error. The wait window's timeout handling, not this method, ends the
        // wait.
        m_error = "time out";
    }
    void checkChangeUser()
    {
        // A saved social account that differs from the platform's current user asks for
        // confirmation and stops the queue. An anonymous account, or the same user, adopts the
        // platform id at once, persists it and continues.
        if (m_userName != SocialManager.Instance.CurrentPlatform.UserId && !m_anonymous)
        {
            m_oldName = m_userName;
            UIPopup.Instance.show(Localization.Get("change_user_alert"), true, onChangeUserOk, onChangeUserCancel);
            stop();
        }
        else
        {
            m_userName = SocialManager.Instance.CurrentPlatform.UserId;
            SaveDataInJson.Instance.SetString("user_name", m_userName);
            m_anonymous = false;
            PlayerPrefs.SetInt("anonymous", 0);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            PlayerPrefs.Save();
            moveNext();
        }
    }
    /// <summary>
    /// The queue was stopped by checkChangeUser, so a fresh manual login starts with action change
    /// and the same login callback.
    /// </summary>
    void onChangeUserOk()
    {
        IsInAutoLogin = false;
        m_userName = SocialManager.Instance.CurrentPlatform.UserId;

        m_currentLoginAction = LoginAction.change;
        manuLogin(SocialManager.Instance.CurrentPlatform.UserId, this.m_loginCallback, false);
    }
    /// <summary>
    /// The queue is already stopped, so there is no moveNext. The social session is logged out and
    /// the waiting UI is hidden.
    /// </summary>
    void onChangeUserCancel()
    {
        m_error = "user cancel change user";
        SocialManager.Instance.CurrentPlatform.Logout(null);
        hideWaiting();

        if (UITip.Instance != null)
        {
            UITip.Instance.hideLoad(true);
        }
    }
    void onWaitCancel()
    {
        // The wait window's cancel becomes a sequence error, and moveNext moves on to the next
        // step.
        m_error = "cancel";
        moveNext();
    }
    public override void stop()
    {
        // Stopping a sequence also ends manual-login mode, so autoLogin is allowed again.
        m_isInManuLogin = false;
        base.stop();
    }
    /// <summary>
    /// Resets progress and currencies to a new-game state (5 hearts, stage 1, no skills, empty
    /// slots and items), saves both data files and moves the player to stage 1.
    /// </summary>
    public void clearData()
    {
        GlobalVars.MaxHeartCount = 5;
        SaveDataInJson.Instance.SetInt("maxHeart", 5);
        GlobalVars.HeartCount = GlobalVars.MaxHeartCount;
        GlobalVars.StageFTUEFinished = 0;
        GlobalVars.AvailabeStageCount = 1;
        GlobalVars.HeadStagePos = 1;
        GlobalVars.m_Player.m_MoonScrap.RealValue = 0;
        GlobalVars.m_Player.m_curLevel = 1;
        GlobalVars.m_Player.m_curNeedExp = 100;
        GlobalVars.m_Player.m_TotalExp = 0;
        GlobalVars.CloudCollectNum = 0;
        GlobalVars.GetHeartTime = timeStampToDate(0);
        SaveDataInJson.Instance.SetInt("cheatN", 0);
        m_kiiFriends.Clear();
        m_friends.Clear();
        m_friendsLevel.Clear();
        for (int i = 0; i < (int)SkillType.SK_Max - 1; i++)
        {
            SkillManager.m_Skills[i].m_curLevel = 0;
        }
        int[] slots = new int[3];
        for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++)
        {
            GlobalVars.m_Player.m_SkillSlot[i] = SkillType.SK_Invalid;

        }
        for (int i = 0; i < GlobalVars.StageScoreArray.Length; i++)
        {

            GlobalVars.StageScoreArray[i] = 0;
            GlobalVars.StageStarArray[i] = 0;
            GlobalVars.StageFailedArray[i] = 0;
        }
        for (int i = 0; i < m_archiveLevel.Length; i++)
        {
            m_archiveLevel[i] = 0;
        }
        m_loginTime = string.Empty;
        SaveDataInJson.Instance.SetInt("unlockStageNum", 0);
        SaveDataInJson.Instance.SetInt("unlockLevel", 0);
        SaveDataInJson.Instance.SetInt("unlockLevelInGame", 0);
        SaveDataInJson.Instance.SetInt("CollectGoldCloudNum", 0);
        SaveDataInJson.Instance.SetInt("WindMillRotationSpeed", 0);
        SaveDataInJson.Instance.SetString("GetHeartTime", Convert.ToString(GlobalVars.GetHeartTime));
        SaveDataInJson.Instance.saveAntiCheat("PlayerMoonScrap", GlobalVars.m_Player.m_MoonScrap);
        SaveDataInJson.Instance.SetInt("ward", 0);

        SaveDataInJson.Instance.SetInt("HeartCount", GlobalVars.HeartCount);
        SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.StageFTUEFinished);
        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
        SaveDataInJson.Instance.SetInt("HeadStagePos", GlobalVars.HeadStagePos);
        SaveDataInJson.Instance.DeleteKey("moonCoin", true);
        int[] sks = new int[(int)SkillType.SK_Max - 1];
        for (int i = 0; i < (int)SkillType.SK_Max - 1; i++)
        {
            sks[i] = 0;
        }
        SkillManager.Singleton.SaveToSkillData(sks);
        SaveDataInJson.Instance.SetIntArray("SkillSlot", slots);
        SaveDataInJson.Instance.SetIntArray("StageScores", GlobalVars.StageScoreArray);
        SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
        SaveDataInJson.Instance.SetIntArray("StageFailed", GlobalVars.StageFailedArray);
        AntiCheat aGold = new AntiCheat();
        SaveDataInJson.Instance.saveAntiCheat("localGold", aGold);
        SaveDataInJson.Instance.saveAntiCheat("localMoon", aGold);
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            SaveDataInJson.Instance.saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], aGold);
        }
        DataManager.Instance.clearAllItemChange();
        AchiveState a1 = DataManager.Instance.getAchivementState(AchievementType.FaceBook);
        a1.m_target = 0;
        a1.refreshState(false);
        // A cleared account starts with 150 gold.
        aGold.RealValue = 150;
        SaveDataInJson.Instance.saveAntiCheat("gold", aGold);
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
        PlayerModel.mInstance.ResetToStage(1);
    }
    public void logout()
    {
		// The wait gets -1 and no timeout action. The queue sends the logout sync first, so the
		// server records it before local data is cleared.
		UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(-1, Localization.Get("login_wating"), null, null);
        m_error = string.Empty;
        GlobalVars.FaceBookLogin = 0;
        clearOp();
        m_currentLoginAction = LoginAction.logout;
        addOp(syncUser);
        addOp(this.doLogout);
        beginSyn("logout");
    }
    /// <summary>
    /// Runs after the logout sync. It clears scene callbacks and local progress, signs out of the
    /// social platform, forgets the user name and remembered social login, and returns to
    /// anonymous.
    /// </summary>
    public void doLogout()
    {
        this.clearWhenUnloadScene();
        clearData();
        SocialManager.Instance.CurrentPlatform.Logout(null);
        PlayerPrefs.DeleteKey("anonymous");
        SaveDataInJson.Instance.DeleteKey("user_name", "ArkEncodingData");
        SaveDataInJson.Instance.DeleteKey("socialSuccess", "ArkEncodingData");
        m_userHeadPhoto = null;
        m_kiiFriends.Clear();
        m_anonymous = true;
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        PlayerPrefs.Save();
        moveNext();
    }
    bool m_updateItemChange;
    /// <summary>
    /// Sends the archive claim with the current currencies, hearts and ServerTime. The server
    /// replies with the new level for that archive and new balances.
    /// </summary>
    public void updateArchive(int archive, int level, System.Action<bool> callback)
    {
        m_updateArchiveCallback = callback;
        KiiServerCodeEntry createEntry = Kii.ServerCodeEntry("update_archive_new");
        JsonObject json = new JsonObject();
        json.Put("user", m_userName);
        json.Put("archive", archive);
        json.Put("level", level);
        json.Put("moon", SaveDataInJson.Instance.getAntiCheatValue("moonCoin"));
        AntiCheat local = new AntiCheat();
        SaveDataInJson.Instance.readAntiCheat("localGold", local);
        json.Put("localGold", local.RealValue);
        json.Put("heart", GlobalVars.HeartCount);
        json.Put("now", dateToTimeStamp(ServerTime));
        json.Put("maxHeart", GlobalVars.MaxHeartCount);
        KiiServerCodeEntryArgument createArgs = KiiServerCodeEntryArgument.NewArgument(json);
        createEntry.Execute(createArgs, onUpdateArchive);
    }
    System.Action<bool> m_updateArchiveCallback;
    void onUpdateArchive(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string output = result.ReturnedValue.GetString("returnedValue");
            Debug.Log("update archive  " + output);
            Hashtable ch = (Hashtable)JSON.JsonDecode(output);
            if (ch.ContainsKey("err"))
            {
                Debug.Log("update archive error " + ch["err"].ToString());
                m_updateArchiveCallback(false);
            }
            else
            {
                // The archive index doubles as an AchievementType value; both the slot and the
                // achievement state are updated from it.
                int archive = (int)ch["archive"];
                m_archiveLevel[archive] = (int)ch["level"];
                AntiCheat antiC = new AntiCheat();
                SaveDataInJson.Instance.saveAntiCheat("localGold", antiC);
                antiC.RealValue = (int)ch["gold"];
                SaveDataInJson.Instance.saveAntiCheat("gold", antiC);
                antiC.RealValue = (int)ch["moon"];
                SaveDataInJson.Instance.saveAntiCheat("moonCoin", antiC);
                UINoMoreHearts.m_isDiscount = false;
                // Archive 3 stores the server's loginTime, milliseconds since 1970, for
                // syncLocalData's same-day check, and saves it as a date string. Without loginTime
                // the saved date is deleted.
                if (archive == 3)
                {
                    //erlang time
                    if (ch.ContainsKey("loginTime"))
                    {
                        m_loginTime = ch["loginTime"].ToString();
                        long l = Convert.ToInt64(m_loginTime);
                        DateTime time = new DateTime(1970, 1, 1);
                        time = time.AddMilliseconds(l);
                        SaveDataInJson.Instance.SetString("LastCollectLoginArchivementTime", time.ToString());
                    }
                    else
                    {
                        m_loginTime = string.Empty;
                        SaveDataInJson.Instance.DeleteKey("LastCollectLoginArchivementTime", "ArkEncodingData");
                    }
                }
                // Claiming archive 8 records the server's wxTime and grants one heart.
                if (archive == 8)
                {
                    if (ch.ContainsKey("wxTime"))
                    {
                        m_wxTime = ch["wxTime"].ToString();
                    }
                    else
                    {
                        m_wxTime = string.Empty;
                    }
                    GlobalVars.AddHeart(1);
                }
                AchiveState achive = DataManager.Instance.getAchivementState((AchievementType)archive);
                achive.refreshState(false);


                m_updateArchiveCallback(true);
            }
        }
        else
        {
            Debug.Log("update archive  " + e.Message);
            m_updateArchiveCallback(false);
        }
    }
    /// <summary>
    /// Shows the wait window with cancel and timeout hooks, then moves on at once; the window stays
    /// up until a hideWaiting step or onSynFinish.
    /// </summary>
    void showWaiting()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().setCancel(onWaitCancel);
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        System.Action timeOut = loginTimeout;
        wait.StartWait(-1f, Localization.Get("login_wating"), null, timeOut);
        moveNext();
    }

    /// <summary>
    /// Ends the wait window and moves on; manuLogin also calls it directly before stopping an
    /// anonymous auto login.
    /// </summary>
    void hideWaiting()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        moveNext();
    }

    /// <summary>
    /// Shows the login tip as the last step of a manual login, then moves on.
    /// </summary>
    void showTip()
    {
        UITip.Instance.show(Localization.Get("login_facebook"));
        moveNext();
    }
    private void OnDestroy()
    {
        // Clears the static instance and drops the pending login callback.
        m_instance = null;
        m_loginCallback = null;
    }
    bool m_isInManuLogin = false;
    string m_loginTime = string.Empty;//erlang has fully login Time
    /// <summary>
    /// Server timestamp string of the last archive-8 claim; it is sent back as wxTime in
    /// addSyncData.
    /// </summary>
    string m_wxTime = string.Empty;
    /// <summary>
    /// The previous user name during bind and change. It is sent as oldUser and restored when the
    /// server refuses.
    /// </summary>
    string m_oldName = string.Empty;
    /// <summary>
    /// Bucket upload state: addToBucket fills these fields, and doAddToBucket and onSynFinish
    /// consume them.
    /// </summary>
    System.Action<bool> m_addBucketCallback;
    string m_bucketName;
    string m_jsonData;
}
