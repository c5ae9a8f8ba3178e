/*
 * Wraps the Kii Cloud SDK for the game: one instance, registered in Instance by its constructor
 * and then set up by Init, handles device-based auto login, email binding and login, level and
 * overall progress sync, reward codes, notices, version data and config file downloads. Almost
 * every operation is asynchronous: it queries a bucket through the QueryApplicationBucket,
 * QueryLocalUserBucket or QueryRemoteUserBucket helpers, which pass a null result to the callback
 * on error, and continues in nested callbacks. Account identity flows through UserNumAccount,
 * which the HTTP server-code requests for email, device id and new id set before Login uses it as
 * the user name. State records the outcome of each step and later calls read it to decide whether
 * to log in again. Init must run before anything that uses the bucket fields or m_url. Downloaded
 * config moves between PlayerPrefs and ServerConfig through ParseConfigString and
 * ApplyDownloadedConfig.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Unity;
using System.Linq;
using System.Text;
using System;
using JsonOrg;
using System.IO;


public class CloudStore
{
    /// <summary>
    /// Set by the constructor; while it is non-null, any further construction throws.
    /// ApplyDownloadedProgressData reads Progress through this field rather than through this.
    /// </summary>
    public static CloudStore Instance;
    
    private KiiCorp.Cloud.Storage.KiiUser m_currentUser;

    /// <summary>
    /// Password given to device-only accounts registered in onLogin, used by onLogin to log them in
    /// and passed to ChangePassword when DoBindEmail replaces it with the user's own password.
    /// </summary>
    private const string m_defaultPwd = "12345678";
    /// <summary>
    /// Application bucket names for social records; they stay empty until
    /// LoadOrCreateSocialplatformData sets them, so GetLevelRankData depends on that call having
    /// run first.
    /// </summary>
    private string m_socialBucket = string.Empty;
    private string m_socialHeartBucket = string.Empty;

    /// <summary>
    /// Application-scope buckets resolved once in Init. They stay null if Init is never called or
    /// Kii.Bucket throws partway, and DownLoadLevelData, DownloadProgressData, GetLevelRankData and
    /// Login's push subscription use them directly.
    /// </summary>
    private KiiBucket m_GameProgressDataBucket = null;
    private KiiBucket m_GameLevelDataBucket = null;
    private KiiBucket m_GamePushBucket = null;
    private KiiBucket m_GameArchivement = null;
    private KiiBucket m_GameBugBucket = null;

    private CloudLevelData m_currentLevelData;
    /// <summary>
    /// Set from the server-code replies in WaitForEmailAddressRequest, WaitForMacAddressRequest and
    /// WaitForCreateUserIdRequest. "-1" means the server found no account, an empty string means
    /// the email request failed; otherwise it is the Kii user name for Login and the userAccount
    /// value in progress and level records.
    /// </summary>
    public string UserNumAccount { get; private set; }
    public string UserName { get; private set; }
    /// <summary>
    /// Restored from PlayerPrefs in Init, replaced with the account's email after each successful
    /// Login and cleared by LogOut. An empty value makes Login store a device record in the mac
    /// bucket.
    /// </summary>
    public string UserEmail { get; set; }

    public string AppId { get; private set; }
    public string AppKey { get; private set; }
    public KiiCorp.Cloud.Storage.Kii.Site Site { get; private set; }

    public CloudSocialPlatformData CurrentSocialplatformData { get; set; }
    public string MacAddress { get; private set; }
    public CloudProgressData Progress { get; set; }
    public KiiPushPlugin PushPlugin { get; set; }
    /// <summary>
    /// Outcome of the most recent step. Login returns early when it is LoginSuccess, and BindEmail
    /// runs AutoLogin first when it is LogOut.
    /// </summary>
    public KiiState State { get; set; }

    public CloudLevelData CurrentLevelData{ get; set; }
    public CloudConfig ServerConfig { get; set; }
    public GameVersion CloudVersion { get; set; }

    /// <summary>
    /// Access token from the last successful Login, persisted under "kiitoken" so Init can restore
    /// it on the next start.
    /// </summary>
    public string KiiToken{get;private set;}

    private bool m_isCreatingUser = false;
    /// <summary>
    /// Created in Init and exposed through ArchivementData, so it is null before Init runs.
    /// </summary>
    private Dictionary<string, CloudArchivementData> m_archivementMapOnKiiCloud = null;
    public Dictionary<string, CloudArchivementData> ArchivementData { get { return m_archivementMapOnKiiCloud; } }

    /// <summary>
    /// Base address for the three HTTP server-code requests; set in Init for the CN, JP and US
    /// sites and left empty for any other site.
    /// </summary>
    private string m_url = string.Empty;

    /// <summary>
    /// Example: the first new CloudStore() sets UserName to "User" and registers itself in
    /// Instance; a second call throws a plain Exception and leaves Instance unchanged.
    /// </summary>
    public CloudStore()
    {
        if (Instance == null)
        {
            UserName = "User";
            Instance = this;
        }
        else
        {
            throw new Exception();
        }
    }


    /// <summary>
    /// Stores the app credentials, resets State to LogOut and restores the cached token and email.
    /// Must run before any method that touches the bucket fields or m_url.
    /// </summary>
    public void Init(string appid, string appkey, KiiCorp.Cloud.Storage.Kii.Site site)
    {
        this.AppId = appid;
        this.AppKey = appkey;
        this.Site = site;
        // Starting from LogOut makes the first BindEmail call go through AutoLogin before changing
        // the email.
        this.State = KiiState.LogOut;
        m_archivementMapOnKiiCloud = new Dictionary<string, CloudArchivementData>();
        // Each of the three handled sites takes the same address; any other site leaves m_url
        // empty, so the HTTP requests would go to a relative path.
        switch (site)
        {
            case Kii.Site.CN:
                m_url = ServerAddress.Url;
                break;
            case Kii.Site.JP:
                m_url = ServerAddress.Url;
                break;
            case Kii.Site.US:
                m_url = ServerAddress.Url;
                break;
        }
        // Cached values from a previous session; both default to empty strings when the keys are
        // absent.
        KiiToken = PlayerPrefs.GetString ("kiitoken", string.Empty);
        UserEmail = PlayerPrefs.GetString ("kiiEmail", string.Empty);
        // The device id is the key for the mac bucket records and for the CheckMacAddress
        // server-code request.
        MacAddress = GlobalVars.GetDeviceID();
        // Kii.Bucket only builds references here; if any call throws, the buckets after it stay
        // null and Init still returns normally.
        try
        {
            m_GameProgressDataBucket = Kii.Bucket("JellyCraftGameProgressDataBucket");
            m_GameLevelDataBucket = Kii.Bucket("JellyCraftGameLevelDataBucket");
            m_GamePushBucket = Kii.Bucket("JellyCraftGamePushBucket");
            m_GameArchivement = Kii.Bucket("JellyCraftGameArchivementBucket");
            m_GameBugBucket = Kii.Bucket("JellyCraftGameBugBucket");
        }
        catch (Exception se)
        {
            // Any exception from bucket setup is only logged, so callers get no signal that the
            // buckets are missing.
            Debug.LogError("Failed to signup " + se.ToString());
        }
    }

    public void InitPush(KiiPushPlugin.KiiPushMessageReceivedCallback callback)
    {
    }

    public void Update()
    {
    }

    /// <summary>
    /// When logged out, runs AutoLogin first and binds once it calls back, ignoring the bool it
    /// reports; otherwise binds at once. The callback receives the State set by DoBindEmail.
    /// </summary>
    public void BindEmail(string email, string pwd, System.Action<KiiState> callback)
    {
        if (this.State == KiiState.LogOut)
        {
            AutoLogin(delegate(bool a)
            {
                DoBindEmail(email, pwd, callback);
            });
        }
        else
        {
            DoBindEmail(email, pwd, callback);
        }
    }

    /// <summary>
    /// Builds a record from the LoginManager user name, the text, the message type and the current
    /// UTC time, encodes it as JSON and asks LoginManager to add it to the bug bucket. The callback
    /// runs only when that succeeds; a failure is logged and the callback never fires.
    /// </summary>
    public void UploadBug(string content, int msgtype, System.Action callback)
    {
        Hashtable bugdata = new Hashtable();
        bugdata["userNumAccount"] = LoginManager.Instance.UserName;
        bugdata["Content"] = content;
        bugdata["MsgType"] = msgtype;
        bugdata["CreateTime"] = DateTime.UtcNow.ToString();
        LoginManager.Instance.addToBucket("JellyCraftGameBugBucket", JSON.JsonEncode(bugdata), delegate(bool success) {
            if (success)
            {
                if (callback != null)
                    callback();
            }
            else
                Debug.LogError("upload bug error");
        });
    }
	
    /// <summary>
    /// Chain of steps, each started from the previous callback: change the email, change the
    /// password away from the default, log in with the new password, remove this device's mac
    /// record, then record the email in the email bucket. The callback fires once: after a failed
    /// email change, or after the mac step.
    /// </summary>
    private void DoBindEmail(string email, string pwd, System.Action<KiiState> callback)
    {
        // Tracks whether the email change succeeded; it gates the password change below.
        bool result = false;
        KiiCorp.Cloud.Storage.KiiUser.ChangeEmail(email, delegate(Exception err)
        {
            if (err != null)
            {
                Debug.LogException(err);
                // Every ChangeEmail error is reported as EmailHasBeenUsed, whatever the cause.
                this.State = KiiState.EmailHasBeenUsed;
            }
            else
            {
                UserEmail = email;
                result = true;
            }
            if (result)
            {
                // The account was registered by onLogin with the default password, so that is the
                // old password and pwd becomes the new one.
                KiiCorp.Cloud.Storage.KiiUser.ChangePassword(pwd, m_defaultPwd, delegate(Exception err1)
                {
                    if (err1 != null)
                    {
                        Debug.LogException(err1);
                        this.State = KiiState.ChangePwdError;
                    }
                    else
                    {
                        result = true;
                        // Resetting State to LogOut stops Login below from taking its early return
                        // for an already logged-in user.
                        this.State = KiiState.LogOut;
                    }
                    // Login runs whether or not the password change succeeded; the State it sets
                    // is later replaced by the outcome of the mac step.
                    Login(UserNumAccount, pwd, delegate()
                    {
                        QueryApplicationBucket(
                            "JellyCraftGameMacBucket",
                            KiiClause.Equals("macaddress", MacAddress),
                            delegate(KiiQueryResult<KiiObject> existmac)
                            {
                                // Deletes the record, saved by Login for accounts without email,
                                // that links this device id to the account; only the first match
                                // is removed.
                                if (existmac != null && existmac.Count > 0)
                                {
                                    existmac[0].Delete(delegate(KiiObject mac, Exception err2)
                                                           {
                                                               if (err2 == null)
                                                               {
                                                                   this.State = KiiState.BindEmailSuccess; 
                                                               }
                                                               else
                                                               {
                                                                   this.State = KiiState.DeleteMacAddressError;
                                                                   Debug.LogException(err2);
                                                               }
                                                               callback(this.State);
                                                           });
                                }
                                else
                                {
                                    // No matching record counts as success, while a failed query
                                    // (null result) is reported as DeleteMacAddressError.
                                    this.State = existmac != null ? KiiState.BindEmailSuccess : KiiState.DeleteMacAddressError;
                                    callback(this.State);
                                }
                                // Runs right after the mac step is started, without waiting for
                                // the delete. The email record is added only when the query
                                // succeeded and found none, so each email gets at most one record
                                // from this path; the email is cached in PlayerPrefs only after
                                // that save succeeds.
                                QueryApplicationBucket("JellyCraftGameEmailBucket",
                                    KiiClause.Equals("email", email),
                                    delegate(KiiQueryResult<KiiObject> existemail, KiiBucket emailbucket)
                                    {
                                        if (existemail != null && existemail.Count == 0)
                                        {
		                                    KiiObject emailobj = emailbucket.NewKiiObject();
		                                    emailobj["email"] = email;
		                                    emailobj["userNumAccount"] = UserNumAccount;
		                                    emailobj.Save(delegate(KiiObject e, Exception emailerr)
		                                        {
		                                            if (emailerr == null)
		                                            {
		                                                Debug.Log("[kiicloud] save email: " + email + " success!");
                                                        PlayerPrefs.SetString("kiiEmail", email);
		                                            }
		                                            else
		                                            {
		                                                Debug.LogException(emailerr);
		                                            }
		                                        });
                                        }
                                    });
                            });
                });
                });
            }
            else
            {
                callback(this.State);
            }
        });
    }	
    
	/// <summary>
	/// Looks up version data for the current language and reads the first match. The callback runs
	/// only when a record is found; a query error or no match leaves the caller waiting forever.
	/// </summary>
	public void QueryVersion(System.Action<GameVersion> callback)
	{
		KiiClause clause = KiiClause.Equals("language", CapsAppLaugher.Instance.CurLanguage.ToString());
		QueryApplicationBucket("JellyCraftVersionBucket",
		                       clause, delegate(KiiQueryResult<KiiObject> result)
		{
			if(result != null && result.Count > 0)
			{
				GameVersion version = new GameVersion();
				version.LatestVersion = (result[0])["LatestVersion"].ToString();
				version.LowVersion = (result[0])["LowVersion"].ToString();
				version.LatestVersionToShow = (result[0])["LatestVersionAndroid"].ToString();
                // The upgrade link column depends on the build: with LJSDK enabled it is
                // "UpgradeUrl_" plus the channel label, with only PayVerification enabled it is
                // one fixed column, otherwise another fixed column.
                if (PayVerification.IsEnable())
                {
                    if (LJSDK.IsEnable())
                        version.UpgradeUrl = (result[0])["UpgradeUrl_" + LJSDK.Singleton.getChannelLabel()].ToString();
                    else
                        version.UpgradeUrl = (result[0])["UpgradeUrl_Alipay"].ToString();
                }
                else
    				version.UpgradeUrl = (result[0])["UpgradeUrl_PlayStore"].ToString();
				version.UpdateContent = (result[0])["UpdateConent"].ToString();
				CloudVersion = version;
                callback(version);
			}
		});
	}
	
	/// <summary>
	/// Maps every notice for the current language to a NoticeItem. Dates go through
	/// Convert.ToDateTime and IsDebug through Convert.ToInt32, both using the current culture; the
	/// callback runs only when at least one notice exists.
	/// </summary>
	public void QueryNotices(System.Action<List<NoticeItem>> callback)
	{
		KiiClause clause = KiiClause.Equals("language", CapsAppLaugher.Instance.CurLanguage.ToString());
		QueryApplicationBucket("JellyCraftNoticeBucket", clause, delegate(KiiQueryResult<KiiObject> result)
		{
			if(result != null && result.Count > 0)
			{
				List<NoticeItem> list = new List<NoticeItem>();
				foreach(KiiObject obj in result)
				{
					NoticeItem item = new NoticeItem();
					item.DialogContent = (obj)["DialogContent"].ToString();
					item.DialogType = (obj)["DialogType"].ToString();
					item.EndDate = System.Convert.ToDateTime((obj)["EndDate"].ToString());
					item.IsDebug = System.Convert.ToInt32((obj)["IsDebug"].ToString());
					item.LowVersion = (obj)["LowVersion"].ToString();
					item.Name = (obj)["Name"].ToString();
					item.OKContent = (obj)["OKContent"].ToString();
					item.OKType = (obj)["OKType"].ToString();
					item.StartDate = System.Convert.ToDateTime((obj)["StartDate"].ToString());
					list.Add(item);
				}
				callback(list);
			}
		});
	}
	
	/// <summary>
	/// Queries the bucket without a clause and maps every returned object to an ActivityItem with
	/// its name and date range. The callback is skipped when the query fails or returns nothing.
	/// </summary>
	public void QueryActivities(System.Action<List<ActivityItem>> callback)
	{
		QueryApplicationBucket("JellyCraftActiveBucket", null, delegate(KiiQueryResult<KiiObject> result)
		{
			if(result != null && result.Count > 0)
			{
				List<ActivityItem> list = new List<ActivityItem>();
				foreach(KiiObject obj in result)
				{
					ActivityItem item = new ActivityItem();
					item.EndDate = System.Convert.ToDateTime((obj)["EndDate"].ToString());
					item.Name = (obj)["Name"].ToString();
					item.StartDate = System.Convert.ToDateTime((obj)["StartDate"].ToString());
					list.Add(item);
				}
			callback(list);
			}
		});
	}

    /// <summary>
    /// Reads the first "PlayerModel" record and treats each of its keys as a stage chooser list
    /// name whose value is a space-separated string of min, max and two keys.
    /// </summary>
    public void QueryMachineIDSpaces(System.Action<List<MachineIDSpace>> callback)
    {
        QueryApplicationBucket("JellyCraftCommonBucket", KiiClause.Equals("name", "PlayerModel"), delegate(KiiQueryResult<KiiObject> result)
        {
            if (result != null && result.Count > 0)
            {
                List<MachineIDSpace> list = new List<MachineIDSpace>();
                foreach (string key in (result[0]).Keys())
                {
                    MachineIDSpace item = new MachineIDSpace();
                    item.StageChooserListName = key;
                    // Example: a value "1 100 g s" gives Min 1, Max 100, GAKey_game "g" and
                    // GAKey_secret "s". A value that does not split into four parts with two
                    // leading integers, such as the record's own "name" field, throws and is
                    // skipped by the empty catch.
                    string[] gameres = (result[0])[key].ToString().Split(' ');
                    try
                    {
                        item.Min = int.Parse(gameres[0]);
                        item.Max = int.Parse(gameres[1]);
                        item.GAKey_game = gameres[2];
                        item.GAKey_secret = gameres[3];
                        list.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
                callback(list);
            }
        });
    }
    
    /// <summary>
    /// Finds the player's social record by platform id, creating it if absent, stores name and id
    /// in CurrentSocialplatformData and marks the platform as the user's last login platform. Only
    /// one platform value sets the bucket names; any other keeps the names already set, empty on
    /// first use.
    /// </summary>
    public void LoadOrCreateSocialplatformData(SocialPlatformEnum platform,string platformUserId,string platformUserName,System.Action callback = null)
    {
        if (platform == SocialPlatformEnum.Facebook)
        {
            m_socialBucket = "JellyCraftFacebookBucket";
            m_socialHeartBucket = "JellyCraftFacebookHeartBucket";
        }
        KiiClause clause = KiiClause.Equals("platformId", platformUserId);
        QueryApplicationBucket(m_socialBucket, clause, delegate(KiiQueryResult<KiiObject> result, KiiBucket socialUserBucket)
                                                       {
                                                           // A null result means the query failed; that path
                                                           // only logs, and the callback never runs.
                                                           if (result != null)
                                                           {
                                                               if (CurrentSocialplatformData == null)
                                                               {
                                                                   CurrentSocialplatformData = new CloudSocialPlatformData();
                                                               }
                                                               if (result.Count > 0)
                                                               {
                                                                   CurrentSocialplatformData.Name = (result[0])["displayName"].ToString();
                                                                   CurrentSocialplatformData.PlatformId = (result[0])["platformId"].ToString();
                                                                   // The platform is stored as its integer enum value
                                                                   // on the logged-in user, so a user must be logged
                                                                   // in; the callback waits for the update and runs
                                                                   // even if it fails.
                                                                   KiiUser.CurrentUser["LastLoginplatform"] = (int)platform;
                                                                   KiiUser.CurrentUser.Update(delegate(KiiUser updateUser, Exception updateErr)
                                                                                                  {
                                                                       if (callback != null)
                                                                           callback();
                                                                                              });
                                                               }
                                                               else
                                                               {
                                                                   // No record yet: creates one linking this account,
                                                                   // platform id and display name. The callback runs
                                                                   // after the save whether or not it succeeded, but
                                                                   // CurrentSocialplatformData is filled only on
                                                                   // success.
                                                                   KiiObject obj = socialUserBucket.NewKiiObject();
                                                                   obj["userAccount"] = UserNumAccount;
                                                                   obj["platformId"] = platformUserId;
                                                                   obj["displayName"] = platformUserName;
                                                                   obj.Save(delegate(KiiObject data,Exception err)
                                                                            {
                                                                                if (err != null)
                                                                                {
                                                                                    Debug.LogException(err);
                                                                                }
                                                                                else
                                                                                {
                                                                                    CurrentSocialplatformData.Name = data["displayName"].ToString();
                                                                                    CurrentSocialplatformData.PlatformId = data["platformId"].ToString();
                                                                                    KiiUser.CurrentUser["LastLoginplatform"] = (int)platform;
                                                                                    KiiUser.CurrentUser.Update();
                                                                                }
                                                                                if (callback != null)
                                                                                    callback();
                                                                            });
                                                               }
                                                           }
                                                           else
                                                           {
                                                               Debug.LogError("QueryApplicationBucket");
                                                           }
                                                       });
    }
    
    /// <summary>
    /// Queries a bucket owned by the logged-in user, so it needs KiiUser.CurrentUser to be set. On
    /// error the result is null but the bucket is still passed, letting callers create an object in
    /// it anyway.
    /// </summary>
    private void QueryLocalUserBucket(string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>, KiiBucket> callback)
    {
        KiiBucket bucket = KiiUser.CurrentUser.Bucket(bucketname);
        KiiQuery query = new KiiQuery(condition);
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err1)
        {
            if (err1 == null)
            {
		        callback(result, bucket);
            }
            else
            {
                callback(null, bucket);
                Debug.LogException(err1);
            }
        });
    }
	
	/// <summary>
	/// Same query as the overload above, for callers that only need the result.
	/// </summary>
	private void QueryLocalUserBucket(string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>> callback)
    {
        KiiBucket bucket = KiiUser.CurrentUser.Bucket(bucketname);
        KiiQuery query = new KiiQuery(condition);
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err1)
        {
            if (err1 == null)
            {
		        callback(result);
            }
            else
            {
                callback(null);
                Debug.LogException(err1);
            }
        });
    }

    /// <summary>
    /// Resolves another user by user name before querying that user's bucket. A failed lookup gives
    /// (null, null); a failed query gives (null, bucket).
    /// </summary>
    private void QueryRemoteUserBucket(string userNumAccount, string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>, KiiBucket> callback)
    {
        KiiUser.FindUserByUserName(userNumAccount, delegate(KiiUser user, Exception err)
        {
            if (err == null)
            {
                KiiBucket bucket = user.Bucket(bucketname);
                KiiQuery query = new KiiQuery(condition);
                bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err1)
                {
                    if (err1 == null)
                    {
                        callback(result, bucket);
                    }
                    else
                    {
                        callback(null, bucket);
                        Debug.LogException(err1);
                    }
                });
            }
            else
            {
                callback(null, null);
                Debug.LogException(err);
            }
        });
    }	
	
	/// <summary>
	/// Same lookup and query as the overload above, reporting only the result; any failure becomes
	/// null.
	/// </summary>
	private void QueryRemoteUserBucket(string userNumAccount, string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>> callback)
    {
        KiiUser.FindUserByUserName(userNumAccount, delegate(KiiUser user, Exception err)
        {
            if (err == null)
            {
                KiiBucket bucket = user.Bucket(bucketname);
                KiiQuery query = new KiiQuery(condition);
                bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err1)
                {
                    if (err1 == null)
                    {
                        callback(result);
                    }
                    else
                    {
                        callback(null);
                        Debug.LogException(err1);
                    }
                });
            }
            else
            {
                callback(null);
                Debug.LogException(err);
            }
        });
    }

    /// <summary>
    /// Queries an application-scope bucket. The bucket is returned even when the query fails, so
    /// callers can test the result for null and still create objects.
    /// </summary>
    private void QueryApplicationBucket(string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>, KiiBucket> callback)
    {

        KiiBucket bucket = Kii.Bucket(bucketname);
        KiiQuery query = new KiiQuery(condition);
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err)
        {
            if (err == null)
            {
                callback(result, bucket);
            }
            else
            {
                callback(null, bucket);
                Debug.LogException(err);
            }
        });
    }
	
	/// <summary>
	/// Builds one email equality clause per entry and joins them with Or, so a record matching any
	/// listed email is returned; errors give a null result.
	/// </summary>
	public void QueryFriends(string bucketname, List<string> friendList, System.Action<KiiQueryResult<KiiObject>> callback)
	{
		 KiiBucket bucket = Kii.Bucket(bucketname);
		 KiiClause[] clauses = new KiiClause[friendList.Count];
		 for(int i=0; i < friendList.Count; i++)
		 {
		 	clauses[i] = KiiClause.Equals("email",friendList[i]);
		 }
		 KiiClause andClause = KiiClause.Or(clauses);
		 KiiQuery query = new KiiQuery(andClause);
		 bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err) {
            if (err == null)
            {
                callback(result);
            }
            else
            {
                callback(null);
                Debug.LogException(err);
            }
        });
	}
	
	private void QueryApplicationBucket(string bucketname, KiiClause condition, System.Action<KiiQueryResult<KiiObject>> callback)
    {
        KiiBucket bucket = Kii.Bucket(bucketname);
        KiiQuery query = new KiiQuery(condition);
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err)
        {
            if (err == null)
            {
                callback(result);
            }
            else
            {
                callback(null);
                Debug.LogException(err);
            }
        });
    }

    /// <summary>
    /// Saves a new group with the given name and no members and logs its URI once the save
    /// completes.
    /// </summary>
    public void createGroup(string name)
    {
        KiiGroup g =  Kii.Group(name, null);
        g.Save(delegate(KiiGroup group, Exception e)
        {
            Debug.Log(group.Uri);
        });
    }

    public void checkCheat(System.Action callback)
    {
    }


    /// <summary>
    /// Handles a server-code reply: reads the "returnedValue" JSON object and, if it has no "error"
    /// key, applies it to DataManager and then clears DataManager's check state. A player flagged
    /// as cheating is then recorded in the cheat bucket.
    /// </summary>
    private void onCheckCheat(KiiServerCodeEntry retEntry, KiiServerCodeEntryArgument args, KiiServerCodeExecResult result, System.Exception e)
    {
        if (e == null)
        {
            string temp = result.ReturnedValue.ToString();
            JsonObject jsonObj = result.ReturnedValue.GetJsonObject("returnedValue");
            Debug.Log("server return check " + result.ReturnedValue.ToString());
            if (!jsonObj.Has("error"))
            {
                DataManager.Instance.applyCheckCheat(jsonObj);
                DataManager.Instance.clearCheckCheat();
                if (DataManager.Instance.IsCheatUser)
                {
                    addToCheatBucket();
                }
                
            }
            else
            {
                Debug.LogError("check cheat failed " + jsonObj.GetString("error"));
            }
        }
        else {
            Debug.LogError("check cheat failed " + e.Message);
        }
    }

    /// <summary>
    /// Adds the LoginManager user name to the cheat bucket only when no record with that name
    /// exists yet, so repeated flags keep one entry. Query errors are dropped silently and save
    /// errors only logged.
    /// </summary>
    private void addToCheatBucket()
    {
        KiiBucket bucket = Kii.Bucket("cheatUsers");
        KiiClause clause = KiiClause.Equals("name", LoginManager.Instance.UserName);
        KiiQuery query = new KiiQuery(clause);
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception e)
        {
            if (e == null)
            {
                if (result.Count <= 0)
                {
                    KiiObject user = bucket.NewKiiObject();
                    user["name"] = LoginManager.Instance.UserName;
                    user.Save(delegate(KiiObject o, Exception ex) {
                        if (ex != null)
                        {
                            Debug.LogError("add to cheat error " + ex.Message);
                        }
                    });
                }
                
            }
        });
    }

    /// <summary>
    /// Runs the "server_time" server code with an empty argument object. The reply's returnedValue
    /// is a millisecond count since 1970-01-01, which is added to that date converted to local
    /// time; the callback runs only on success.
    /// </summary>
    public void GetServerTime(System.Action<DateTime> callback)
    {
        KiiServerCodeEntry retEntry = Kii.ServerCodeEntry("server_time");
        JsonOrg.JsonObject data = new JsonOrg.JsonObject();
        KiiServerCodeEntryArgument args = KiiServerCodeEntryArgument.NewArgument(data);
        retEntry.Execute(args, delegate(KiiServerCodeEntry retEntry1, KiiServerCodeEntryArgument args1, KiiServerCodeExecResult result, System.Exception e)
        {
            if (e != null)
            {
                Debug.Log("server time error " + e.Message);
            }
            else
            {
                string time = result.ReturnedValue.GetString("returnedValue");
                DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                // Example: a reply of "86400000" adds exactly one day to the converted 1970-01-01
                // start.
                DateTime retTime = startTime.AddMilliseconds(long.Parse(time));
                Debug.Log("server time is " + retTime);
                callback(retTime);
            }
        });
    }

    /// <summary>
    /// Coroutine form of the same conversion for an HTTP reply whose JSON body holds the
    /// millisecond count in returnedValue; on error it only logs and the callback is not called.
    /// </summary>
    IEnumerator WaitForServerTimeRequest(WWW www, System.Action<DateTime> callback)
    {
        yield return www;
        if (www.error == null)
        {
            DateTime time = DateTime.MinValue;
            DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long timeTick = System.Convert.ToInt64((JSON.JsonDecode(www.text) as System.Collections.Hashtable)["returnedValue"].ToString());
            time = startTime.AddMilliseconds(timeTick);
            Debug.Log("[kiicloud] the server time is:" + time);
            callback(time);
        }
        else
        {
            Debug.Log("Got error: " + www.error);
        }
    }

    /// <summary>
    /// Posts {"email": email} as JSON to the CheckEmailAddress server code under m_url, with app id
    /// and key headers taken from the form's header table. CloudStore is not a MonoBehaviour, so
    /// the wait runs as a coroutine on CapsApplication.Singleton.
    /// </summary>
    public void CheckEmailAddressIsExist(string email, System.Action callback)
    {
        WWWForm form = new WWWForm();
        Hashtable headers = form.headers;
        headers["Content-Type"] = "application/json";
        headers["x-kii-appid"] = AppId;
        headers["x-kii-appkey"] = AppKey;
        form.AddField("email", email);

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param["email"] = email;
        Debug.Log("email:" + email);
        string jsonString = JSON.JsonEncode(param);
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonString);
        WWW www = new WWW(m_url + "/api/apps/" + AppId + "/server-code/versions/current/CheckEmailAddress", postData, headers);
        CapsApplication.Singleton.StartCoroutine(WaitForEmailAddressRequest(www, callback));
    }

    /// <summary>
    /// The callback runs on both outcomes: success stores the server's returnedValue in
    /// UserNumAccount, failure sets it to an empty string. LoginWithEmail tells "-1", no account,
    /// apart from empty, a failed request.
    /// </summary>
    IEnumerator WaitForEmailAddressRequest(WWW www, System.Action callback)
    {
        yield return www;
        if (www.error == null)
        {
            UserNumAccount = (JSON.JsonDecode(www.text) as System.Collections.Hashtable)["returnedValue"].ToString();
            Debug.Log("[kiicloud] the email is exist in server! UserId:" + UserNumAccount);
            callback();
        }
        else
        {
            Debug.Log("Got error: " + www.error);
            UserNumAccount = string.Empty;
            callback();
        }
    }

    /// <summary>
    /// Same request pattern as CheckEmailAddressIsExist, sending this device id to the
    /// CheckMacAddress server code.
    /// </summary>
    public void CheckMacAddressIsExist(System.Action callback)
    {
        WWWForm form = new WWWForm();
        Hashtable headers = form.headers;
        headers["Content-Type"] = "application/json";
        headers["x-kii-appid"] = AppId;
        headers["x-kii-appkey"] = AppKey;
        form.AddField("macaddress", MacAddress);

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param["macaddress"] = MacAddress;
        string jsonString = JSON.JsonEncode(param);
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonString);
        WWW www = new WWW(m_url + "/api/apps/" + AppId + "/server-code/versions/current/CheckMacAddress", postData, headers);
        CapsApplication.Singleton.StartCoroutine(WaitForMacAddressRequest(www, callback));
    }

    /// <summary>
    /// On success UserNumAccount becomes the account for this device, or "-1" when there is none.
    /// On failure State becomes LoginFailure and the callback is never called, so the onLogin chain
    /// stops there.
    /// </summary>
    IEnumerator WaitForMacAddressRequest(WWW www, System.Action callback)
    {
        yield return www;
        if (www.error == null)
        {
            UserNumAccount = (JSON.JsonDecode(www.text) as System.Collections.Hashtable)["returnedValue"].ToString();
            if (UserNumAccount != "-1")
            {
                Debug.Log("[kiicloud] the mac:" + MacAddress + " is exist in server! UserId:" + UserNumAccount);
            }
            callback();
        }
        else
        {
            Debug.Log("Got error: " + www.error);
            this.State = KiiState.LoginFailure;
        }
    }

    /// <summary>
    /// Asks the CreateNewId server code for a fresh account id; the message body is a fixed string.
    /// </summary>
    public void CreateUserId(System.Action callback)
    {
        WWWForm form = new WWWForm();
        Hashtable headers = form.headers;
        headers["Content-Type"] = "application/json";
        headers["x-kii-appid"] = AppId;
        headers["x-kii-appkey"] = AppKey;
        form.AddField("message", "get kii id");
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param["message"] = "get kii id";
        string jsonString = JSON.JsonEncode(param);
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonString);
        WWW www = new WWW(m_url + "/api/apps/" + AppId + "/server-code/versions/current/CreateNewId", postData, headers);
        CapsApplication.Singleton.StartCoroutine(WaitForCreateUserIdRequest(www, callback));
    }

    /// <summary>
    /// Stores the new id in UserNumAccount and continues only on success; on failure it only logs,
    /// so onLogin never reaches registration.
    /// </summary>
    IEnumerator WaitForCreateUserIdRequest(WWW www, System.Action callback)
    {
        yield return www;
        if (www.error == null)
        {
            UserNumAccount = (JSON.JsonDecode(www.text) as System.Collections.Hashtable)["returnedValue"].ToString(); 
            callback();
        }
        else
        {
            Debug.Log("Got error: " + www.error);
        }
    }

    /// <summary>
    /// Fetches this account's record for one level. When none exists it builds an unsaved object
    /// with score and star 0, so the callback always gets a usable CloudLevelData; a query error is
    /// only logged and the callback is skipped.
    /// </summary>
    public void DownLoadLevelData(int level, System.Action<CloudLevelData> callback)
    {
        // Both conditions must match: the record belongs to UserNumAccount and its Level equals
        // the requested number.
        KiiQuery query = new KiiQuery(KiiClause.And(KiiClause.Equals("userAccount", UserNumAccount),KiiClause.Equals("Level", level)));
        m_GameLevelDataBucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err)
            {
                if (err == null)
                {
                    CloudLevelData leveldata = null;
                    if (result.Count > 0)
                        leveldata = new CloudLevelData(result[0]);
                    else
                    {
                        KiiObject obj = m_GameLevelDataBucket.NewKiiObject();
                        obj["Level"] = level;
                        obj["Score"] = 0;
                        obj["StarNum"] = 0;
                        obj["userAccount"] = UserNumAccount;
                        leveldata = new CloudLevelData(obj);
                    }

                    Debug.Log("[kii cloud] load currentlevel data! level:" + leveldata.Level + "  star:" + leveldata.Star + "  score:" + leveldata.Score);
                    if (callback != null)
                        callback(leveldata);
                }
                else
                {
                    Debug.LogError(err);
                }
            });
    }
	
    /// <summary>
    /// Loads the account's single progress record into Progress, or builds an unsaved one from the
    /// local GlobalVars state when none exists. Query errors are logged and the callback is
    /// skipped, leaving Progress unchanged.
    /// </summary>
    public void DownloadProgressData(System.Action callback = null)
    {
        KiiQuery query = new KiiQuery(KiiClause.Equals("userAccount", UserNumAccount));

        m_GameProgressDataBucket.Query(query, delegate(KiiQueryResult<KiiObject> result, Exception err)
            {
                if (err == null)
                {
                    string starStr = string.Empty;
                    string scoreStr = string.Empty;
                    if (result.Count > 0)
                    {
                        Progress = new CloudProgressData(result[0]);
                    }
                    else
                    {
                        KiiObject obj = m_GameProgressDataBucket.NewKiiObject();
                        // Star and score arrays are stored as comma-joined strings; for example
                        // stars {3, 2, 0} become "3,2,0".
                        foreach (int staritem in GlobalVars.StageStarArray)
                        {
                            if (starStr.Length > 0)
                                starStr += ",";
                            starStr += staritem;
                        }
                        
                        foreach (int scoreitem in GlobalVars.StageScoreArray)
                        {
                            if (scoreStr.Length > 0)
                                scoreStr += ",";
                            scoreStr += scoreitem;
                        }
                        obj["userAccount"] = UserNumAccount;
                        obj["HeadPos"] = GlobalVars.HeadStagePos;
                        obj["CurrentLevel"] = GlobalVars.CurStageNum;
                        obj["AvailabeLevel"] = GlobalVars.AvailabeStageCount;
                        obj["Star"] = starStr;
                        obj["Scroe"] = scoreStr;
                        obj["TotalStar"] = GlobalVars.StarInTotal;
                        Progress = new CloudProgressData(obj);
                    }

                    if( callback!= null)
                        callback();
                }
                else
                {
                    Debug.LogError(err);
                }
            });
    }
	
	/// <summary>
	/// Merges the downloaded Progress into local state by keeping the larger value of each field,
	/// then saves the stage counters and refreshes the map if it is loaded. Progress must already
	/// be set by DownloadProgressData.
	/// </summary>
	public void ApplyDownloadedProgressData()
	{
        GlobalVars.AvailabeStageCount = Math.Max(GlobalVars.AvailabeStageCount, Instance.Progress.AvailabeLevel);
        // Head position and the tutorial-finished mark both move to the merged count of available
        // stages.
        GlobalVars.HeadStagePos = GlobalVars.AvailabeStageCount;
        GlobalVars.StageFTUEFinished = GlobalVars.AvailabeStageCount;

        SaveDataInJson.Instance.SetInt("StageAvailableCount", GlobalVars.AvailabeStageCount);
        SaveDataInJson.Instance.SetInt("HeadStagePos", GlobalVars.HeadStagePos);
        SaveDataInJson.Instance.SetInt("StageFTUEFinished", GlobalVars.CurStageNum);

        GlobalVars.StarInTotal = Math.Max(GlobalVars.StarInTotal, Instance.Progress.TotalStar);
        int curlevels = Instance.Progress.Score.Length;
        List<int> temp = new List<int>();
        // Walks the cloud arrays, so local score and star arrays must be at least as long.
        // Example: local score 1200 and cloud 1500 for one stage keeps 1500; local 1500 and cloud
        // 1200 keeps 1500 as well.
        for (int index = 0; index < curlevels; index++)
        {
            GlobalVars.StageScoreArray[index] = Math.Max(GlobalVars.StageScoreArray[index], Instance.Progress.Score[index]);
            GlobalVars.StageStarArray[index] = Math.Max(GlobalVars.StageStarArray[index], Instance.Progress.Star[index]);
        }
        if (MapController.Instance != null)
            MapController.Instance.RefreshButtons();
	}

    /// <summary>
    /// Logs in with a user name and password. When State is already LoginSuccess it returns without
    /// calling the callback, which is why callers reset State or call LogOut first.
    /// </summary>
    private void Login(string useraccount, string pwd, System.Action callback)
    {
        if (this.State == KiiState.LoginSuccess)
            return;
        KiiUser.LogIn(useraccount, pwd, delegate(KiiUser loginuser, Exception loginerr) {
           
            if (loginerr != null)
            {
                Debug.LogError("Failed to signup " + loginerr.ToString());
                CloudException cex = loginerr as CloudException;
                // Status 400 is reported as AccountPwdError; any other failure, including a null
                // or non-CloudException error, becomes AccountExistError.
                if (cex != null && cex.Status == 400)
                {
                    this.State = KiiState.AccountPwdError;
                }
                else
                {
                    this.State = KiiState.AccountExistError;
                }
                callback();
            }
            else
            {
                Debug.Log("[kiicloud] login success:" + UserNumAccount);
                this.State = KiiState.LoginSuccess;
                // The token and email from the SDK are kept in memory and cached in PlayerPrefs so
                // Init can restore them.
                KiiToken = KiiCorp.Cloud.Storage.KiiUser.AccessToken;
                UserEmail = KiiCorp.Cloud.Storage.KiiUser.CurrentUser.Email;
                PlayerPrefs.SetString("kiitoken", KiiToken);
                PlayerPrefs.SetString("kiiEmail", UserEmail);
                KiiPushSubscription ps = loginuser.PushSubscription;
                // Subscribes to the push bucket when not already subscribed; if the check itself
                // fails, isSubscribed is false and a subscribe is still tried.
                ps.IsSubscribed(m_GamePushBucket, delegate(KiiSubscribable target, bool isSubscribed, Exception e)
                                {
                    if (e != null)
                    {
                        Debug.LogException(e);
                    }
                    if (!isSubscribed)
                    {
                        ps.Subscribe(m_GamePushBucket, delegate(KiiSubscribable target1, Exception err1)
                                     {
                            if (err1 != null)
                            {
                                Debug.LogException(err1);
                            }
                            else
                            {
                                Debug.Log("[kiicloud] listen push bucket success!");
                            }
                        });
                    }
                });
                
                // Accounts without email are tied to this device: a record of device id and
                // account is saved only when the query succeeded and found none, keeping one
                // record per device.
                if (string.IsNullOrEmpty(UserEmail))
                {
                    QueryApplicationBucket("JellyCraftGameMacBucket", KiiClause.Equals("macaddress", MacAddress),
                        delegate(KiiQueryResult<KiiObject> existmac, KiiBucket macbucket)
                        {
                            if (existmac != null && existmac.Count < 1 )
                            {
                                KiiObject macobj = macbucket.NewKiiObject();
                                macobj["macaddress"] = MacAddress;
                                macobj["userNumAccount"] = UserNumAccount;
                                macobj.Save(delegate(KiiObject mac, Exception macerr)
                                 {
                                     if (macerr == null)
                                     {
                                         Debug.Log("[kiicloud] save mac success!  " + MacAddress);
                                     }
                                     else
                                     {
                                         Debug.LogException(macerr);
                                     }
                                 });
                            }
                        });
                }
                // Called right after the push and device steps are started, not after they finish.
                callback();
            }
        });
    }
	
	/// <summary>
	/// Redeems a reward code. The code must exist in the application bucket, and the player's own
	/// reward bucket must not already hold it; an EverybodyCanGet code is recorded for the player
	/// and stays available, while any other code type is deleted from the application bucket so
	/// nobody else can redeem it.
	/// </summary>
	public void OpenRewardCode(string code,System.Action<RewardState,CloudReward> callback)
	{
		CloudReward reward = new CloudReward();
		QueryApplicationBucket("JellyCraftGameRewardBucket",
		                       KiiClause.Equals("RewardCode", code), delegate(KiiQueryResult<KiiObject> rewardlist)
        {
			if(rewardlist != null && rewardlist.Count > 0)
			{
				reward.RewardCode = (rewardlist[0])["RewardCode"].ToString();
				// The stored fields go through Convert.ToInt32 before the cast, so a numeric value
				// of any boxed type maps onto the enum.
				reward.RewardTypeValue = (RewardType)System.Convert.ToInt32((rewardlist[0])["RewardType"]);
				reward.CodeType = (RewardCodeType)System.Convert.ToInt32((rewardlist[0])["CodeType"]);
				reward.Name = (rewardlist[0])["Name"].ToString();
				reward.Value1 = (rewardlist[0])["Value1"].ToString();
				reward.Value2 = (rewardlist[0])["Value2"].ToString();
				reward.StartTime = System.Convert.ToDateTime((rewardlist[0])["StartTime"]);
				reward.EndTime = System.Convert.ToDateTime((rewardlist[0])["EndTime"]);
				QueryLocalUserBucket("JellyCraftUserRewardBucket",
				                     KiiClause.Equals("RewardCode", code),
				                     delegate(KiiQueryResult<KiiObject> result, KiiBucket bucket)
                {
					// A failed query of the player's bucket gives a null result and no callback at
					// all; failed saves or deletes are only logged, also without a callback.
					if(result != null)
					{
						if(result.Count > 0)
						{
							callback(RewardState.CodeHasBeenUsed,reward);
						}
						else
						{
							if(reward.CodeType == RewardCodeType.EverybodyCanGet)
							{
						        KiiObject usereward = bucket.NewKiiObject();
						        usereward["RewardCode"] = reward.RewardCode;
						        usereward.Save(delegate(KiiObject data, Exception err)
						        {
							        if (err == null)
							        {
                                        callback(RewardState.GetRewardSuccess, reward);
							        }
                                    else
							        {
                                        Debug.LogException(err);
				                    }
						        });
							}
							else
							{
								rewardlist[0].Delete(delegate(KiiObject data, Exception err)
						        {
							        if (err == null)
							        {
                                        callback(RewardState.GetRewardSuccess, reward);
							        }
                                    else
							        {
                                        Debug.LogException(err);
				                    }
						        });
							}
						}
					}
				});
			}
			else
			{
				// Reached both when the code is unknown and when the application bucket query
				// failed.
				callback(RewardState.CodeNotExist,null);
			}
		});
	}

    /// <summary>
    /// Looks up a named config in ServerConfig, which ParseConfigString must have created. Returns
    /// false with an empty string when the name is absent.
    /// </summary>
    public bool GetConfigString(string fileName, out string content)
    {
        if (ServerConfig.Map.ContainsKey(fileName))
        {
            content = ServerConfig.Map[fileName];
            return true;
        }
        content = string.Empty;
        return false;
    }
    /// <summary>
    /// Separator placed between config contents; ApplyDownloadedConfig writes it and
    /// ParseConfigString splits on it, so both must use the same value.
    /// </summary>
    private string m_configsplitLine = "[~!@#$%^&]";
    /// <summary>
    /// Rebuilds ServerConfig from PlayerPrefs: a comma-separated name list and a gzip-compressed
    /// block of contents split on the separator, paired by position. Example: names "a,b" and
    /// contents "X", separator, "Y" give a→X and b→Y; the entries keep the line breaks that
    /// ApplyDownloadedConfig's AppendLine calls added around them.
    /// </summary>
    public void ParseConfigString()
    {
        ServerConfig = new CloudConfig();
        string[] names = PlayerPrefs.GetString("DownloadedConfigNameList").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        string unziped = ZipHelper.GZipDecompressString(PlayerPrefs.GetString("DownloadedConfigContent"));
        string[] contents = unziped.Split(new string[] { m_configsplitLine }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < names.Length; i++)
        {
            // For a repeated name the first content is kept and later ones are skipped.
            if (!ServerConfig.Map.ContainsKey(names[i]))
            {
                ServerConfig.Map.Add(names[i], contents[i]);
            }
        }
    }

    /// <summary>
    /// Runs DownloadConfig and passes on its callback, which fires as soon as the downloads are
    /// started.
    /// </summary>
    public void TryToDownloadConfig(System.Action callback)
    {
        DownloadConfig(delegate() {
            callback();
        });
        
    }

    /// <summary>
    /// Loads a downloaded language file with the given name from persistent data and registers its
    /// dictionary with Localization under that name; a missing file leaves localization unchanged.
    /// </summary>
    static void applyLanguage(string name)
    {
        if (File.Exists(Application.persistentDataPath + "/" + name))
        {
            byte[] data = File.ReadAllBytes(Application.persistentDataPath + "/" + name);
            ByteReader reader = new ByteReader(data);
            Localization.Set(name, reader.ReadDictionary());
        }
    }
    /// <summary>
    /// Reads the "index" file written by saveIndex into a file name to config version map,
    /// returning an empty map when the file is absent. It also reapplies the downloaded English and
    /// Chinese files as a side effect.
    /// </summary>
    public static Dictionary<string, int> loadDownloadIndex()
    {
        Debug.Log(Application.persistentDataPath);
        Dictionary<string, int> index = new Dictionary<string, int>();
        string indexpath = Application.persistentDataPath + "/index";
        if (File.Exists(indexpath))
        {
            byte[] data = File.ReadAllBytes(indexpath);
            ByteReader reader = new ByteReader(data);
            Dictionary<string, string> temp = reader.ReadDictionary();
            foreach (string key in temp.Keys)
            {
                index.Add(key, Convert.ToInt32(temp[key]));
            }
        }
        applyLanguage("English");
        applyLanguage("Chinese");
        return index;
    }

    /// <summary>
    /// Resolves fileName inside the persistent data folder and accepts it only when the full path
    /// stays strictly inside that folder. Example: "English" resolves to the folder plus "English"
    /// and is accepted; "../x" resolves to the parent folder and is rejected, as are empty names
    /// and names resolving to the folder itself.
    /// </summary>
    private static bool TryGetDataFilePath(string fileName, out string fullPath)
    {
        fullPath = null;
        if (string.IsNullOrEmpty(fileName))
            return false;
        string basePath = Path.GetFullPath(Application.persistentDataPath + "/");
        string candidate = Path.GetFullPath(Application.persistentDataPath + "/" + fileName);
        if (!candidate.StartsWith(basePath, StringComparison.Ordinal) || candidate.Length == basePath.Length)
            return false;
        fullPath = candidate;
        return true;
    }

    /// <summary>
    /// Writes one "key=value" line per entry, replacing the whole index file each time.
    /// </summary>
    public static void saveIndex(Dictionary<string, int> index)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string key in index.Keys)
        {
            sb.Append(key + "=" + index[key] + "\n");
        }
        File.WriteAllText(Application.persistentDataPath + "/index", sb.ToString());
    }

    /// <summary>
    /// Downloads every config file that fits this app version and is newer than the local copy,
    /// writes its decompressed text into persistent data and updates the version index. The
    /// callback fires immediately on query failure, and otherwise after the downloads are started
    /// rather than when they finish.
    /// </summary>
    public void DownloadConfig(System.Action callback)
    {
        QueryApplicationBucket("JellyCraftGameConfigFileBucket", null, delegate(KiiQueryResult<KiiObject> result)
        {
            if (result == null)
            {
                callback();
                return;
            }
            // The dictionary obtained from ResourceManager.Index is updated by the download
            // callbacks below as each file arrives.
            Dictionary<string, int> index = ResourceManager.Index;
            int appVersion = int.Parse(GlobalVars.version);
            foreach (KiiObject data in result)
            {
                int localVersion = -1;
                string fileName = data["FileName"].ToString();
                int minversion = (int)data["GameVersion"];
                int maxversion = (int)data["MaxGameVersion"];
                // Example: app version 12 with a record allowing 10 to 15 and config version 3
                // downloads when the index holds 2 or nothing, and is skipped when the index holds
                // 3 or more.
                if (appVersion < minversion || appVersion > maxversion)
                    continue;
                if (index.TryGetValue(fileName, out localVersion) && localVersion >= (int)data["ConfigVersion"])
                    continue;
                string filePath;
                // Names that would leave the persistent data folder are logged and skipped before
                // anything is downloaded.
                if (!TryGetDataFilePath(fileName, out filePath))
                {
                    Debug.LogError("invalid config file name " + fileName);
                    continue;
                }
                MemoryStream ms = new MemoryStream();
                int i = 0;
                data.DownloadBody(ms, delegate(KiiObject innerdata, Stream stream, Exception err)
                {
                    // DownloadBody leaves the stream positioned after the written body, so it is
                    // rewound before reading the gzip text.
                    stream.Seek(0, SeekOrigin.Begin);
                    StreamReader mm = new StreamReader(stream);
                    string tempcontent = ZipHelper.GZipDecompressString(mm.ReadToEnd());
					mm.Close();
					stream.Close();
                    File.WriteAllText(filePath, tempcontent);
                    // The index is saved after every file, so versions of files already written
                    // survive even if later downloads never complete.
                    index[innerdata["FileName"].ToString()] = (int)innerdata["ConfigVersion"];
                    saveIndex(index);
                    // Language files take effect immediately; other configs are only written to
                    // disk.
                    if (fileName == "English" || fileName == "Chinese")
                    {
                        applyLanguage(fileName);
                    }
                });
             }
            callback();
        });
    }

    /// <summary>
    /// Inverse of ParseConfigString: joins the contents with separator lines and the names with
    /// commas, stores them compressed in PlayerPrefs with CloudVersion's config version, then
    /// empties the map. CloudVersion must be set, normally by QueryVersion, whenever the map is
    /// non-empty.
    /// </summary>
    public void ApplyDownloadedConfig()
    {
        if (ServerConfig.Map.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sn = new StringBuilder();
            foreach (string key in ServerConfig.Map.Keys)
            {
                if (sb.Length > 0)
                    sb.AppendLine(m_configsplitLine);
                if(sn.Length >0)
                    sn.Append(",");
                sb.AppendLine(ServerConfig.Map[key]);
                sn.Append(key);

            }
            PlayerPrefs.SetString("DownloadedConfigContent", ZipHelper.GZipCompressString(sb.ToString()));
             PlayerPrefs.SetString("DownloadedConfigNameList", sn.ToString());
            PlayerPrefs.SetInt("DownloadedConfigVersion", CloudVersion.ConfigVersion);
        }
        // Cleared even when nothing was written, so GetConfigString finds nothing until
        // ParseConfigString runs again.
        ServerConfig.Map.Clear();
    }

    /// <summary>
    /// Builds a level leaderboard for the player and their social friends. First it maps friend
    /// platform ids to accounts through the social bucket, then it queries the level bucket for
    /// that level and any of those accounts; without CurrentSocialplatformData it returns and never
    /// calls back.
    /// </summary>
    public void GetLevelRankData(int level,List<SocialUser> socialFriends,System.Action<List<CloudLevelData>> callback)
    {
        if (CurrentSocialplatformData == null)
        {
            return;
        }
        KiiClause[] conditions = new KiiClause[socialFriends.Count];
        for (int i = 0; i < conditions.Length; i++)
        {
            conditions[i] = KiiClause.Equals("platformId", socialFriends[i].Id);
        }
        QueryApplicationBucket(m_socialBucket, KiiClause.Or(conditions), delegate(KiiQueryResult<KiiObject> listkiifriends)
                                                                    {
                                                                        if (listkiifriends != null)
                                                                        {
                                                                            List<CloudSocialUserData> listfriends = new List<CloudSocialUserData>();
                                                                            // The local player goes first so their own level
                                                                            // record gets a display name even when no friend
                                                                            // matched.
                                                                            listfriends.Add(new CloudSocialUserData() { DisplayName = CurrentSocialplatformData.Name, PlatformId = CurrentSocialplatformData.PlatformId, UserNumAccount = UserNumAccount });
                                                                            foreach(KiiObject obj in listkiifriends)
                                                                            {
                                                                                listfriends.Add(new CloudSocialUserData(obj));
                                                                            }
                                                                            conditions = new KiiClause[listfriends.Count];
                                                                            for (int i = 0; i < conditions.Length; i++)
                                                                            {
                                                                                conditions[i] = KiiClause.Equals("userAccount", listfriends[i].UserNumAccount);
                                                                            }
                                                                            KiiQuery query = new KiiQuery(KiiClause.And(KiiClause.Equals("Level", level), KiiClause.Or(conditions)));
                                                                            m_GameLevelDataBucket.Query(query, delegate(KiiQueryResult<KiiObject> levelDataResult, Exception err)
                                                                                                               {
                                                                                if (err == null)
                                                                                {
                                                                                    List<CloudLevelData> temp = new List<CloudLevelData>();
                                                                                    foreach (KiiObject leveldataitem in levelDataResult)
                                                                                    {
                                                                                        CloudLevelData leveldata = new CloudLevelData(leveldataitem);
                                                                                        // The player's own record is flagged and also kept
                                                                                        // as CurrentLevelData.
                                                                                        if (leveldata.UserNumAccount == UserNumAccount)
                                                                                        {
                                                                                            leveldata.LocalUser = true;
                                                                                            CurrentLevelData = leveldata;
                                                                                        }
                                                                                        temp.Add(leveldata);
                                                                                        leveldata.DisplayName = listfriends.FirstOrDefault(p => { return p.UserNumAccount == leveldata.UserNumAccount; }).DisplayName;
                                                                                    }
                                                                                    // LINQ ordering is stable, so the second sort makes
                                                                                    // stars the primary key with score deciding ties.
                                                                                    // Example: (3 stars, 100), (3 stars, 200), (2 stars,
                                                                                    // 900) come out as 200, 100, 900.
                                                                                    temp = temp.OrderByDescending(p => { return p.Score; }).OrderByDescending(p => { return p.Star; }).ToList();
                                                                                    if (callback != null)
                                                                                        callback(temp);
                                                                                }
                                                                                else
                                                                                {
                                                                                    Debug.LogException(err);
                                                                                }
                                                                            });
                                                                        }
                                                                    });
    }
    
    public void UploadLevelData(int level, int score, int star)
    {
    }


    /// <summary>
    /// Pushes local progress to the cloud: every field keeps the larger of local and cloud values,
    /// and 1-based numbers of levels whose score or star improved are collected. Progress is saved,
    /// then each collected level record is fetched and saved with the new values; Progress must
    /// already be loaded and the local arrays must be at least as long as the cloud ones.
    /// </summary>
    public void UploadProgressData()
    {
        Progress.AvailabeLevel = Math.Max(GlobalVars.AvailabeStageCount, Progress.AvailabeLevel);
        Progress.TotalStar = Math.Max(GlobalVars.StarInTotal, Progress.TotalStar);
        int curlevels = Progress.Score.Length;
        List<int> temp = new List<int>();
        for (int index = 0; index < curlevels; index++)
        {
            int level = index + 1;
            // Example: cloud scores [100, 0] and local [100, 50] change only index 1, so level 2
            // is queued and the cloud array becomes [100, 50].
            if (Progress.Score[index] < GlobalVars.StageScoreArray[index])
            {
                Progress.Score[index] = GlobalVars.StageScoreArray[index];
                temp.Add(level);
            }
            if (Progress.Star[index] < GlobalVars.StageStarArray[index])
            {
                Progress.Star[index] = GlobalVars.StageStarArray[index];
                if(!temp.Contains(level))
                    temp.Add(level);
            }
        }
        Debug.Log("sync need update level count:" + temp.Count);
        // When the local game has more stages than the cloud record, the arrays grow to the local
        // length and the new entries copy local values; for example cloud length 2 and local
        // length 4 fill indexes 2 and 3 from local. Those added levels are not queued for level
        // record updates.
        if (GlobalVars.StageStarArray.Length > Progress.Score.Length)
        {
            int[] scores = new int[GlobalVars.StageStarArray.Length];
            int[] stars = new int[GlobalVars.StageStarArray.Length];
            for (int index = 0; index < GlobalVars.StageStarArray.Length; index++)
            {
                if (index < Progress.Score.Length)
                {
                    scores[index] = Progress.Score[index];
                    stars[index] = Progress.Star[index];
                }
                else
                {
                    scores[index] = GlobalVars.StageScoreArray[index];
                    stars[index] = GlobalVars.StageStarArray[index];
                }
            }
            Progress.Score = scores;
            Progress.Star = stars;
        }
        Progress.Save();
        foreach (int item in temp)
        {
            DownLoadLevelData(item, 
                delegate(CloudLevelData lvdata) {
                    // Level numbers are 1-based while the arrays are 0-based, hence the
                    // subtraction.
                    lvdata.Score = Progress.Score[lvdata.Level - 1];
                    lvdata.Star = Progress.Star[lvdata.Level - 1];
                    lvdata.Save();
                    
            });
        }
    }

    /// <summary>
    /// Resolves the email to an account through the server, then logs in with the given password
    /// and reports State. An empty account means the request failed (LoginFailure) and "-1" means
    /// no account uses that email (EmailNotFound).
    /// </summary>
    public void LoginWithEmail(string email, string pwd, System.Action<KiiState> callback)
    {
        CheckEmailAddressIsExist(email, delegate()
        {
            if (!string.IsNullOrEmpty(UserNumAccount) && UserNumAccount != "-1")
            {
                if (this.State == KiiState.LoginSuccess)
                {
                    // Logging out first keeps Login from returning early when a session is already
                    // active.
                    LogOut();
                }
                Login(UserNumAccount, pwd, delegate()
                {
                    callback(this.State);
                });
            }
            else
            {
                callback(string.IsNullOrEmpty(UserNumAccount) ? KiiState.LoginFailure : KiiState.EmailNotFound);
            }
        });
        
    }


    /// <summary>
    /// Deletes the saved stage data under both encodings, wipes all PlayerPrefs, including the
    /// cached token, email and downloaded config, and has the map reload its data.
    /// MapController.Instance must exist.
    /// </summary>
    public void ClearLocalProgress()
    {
        SaveDataInJson.Instance.DeleteKey("StageStars","ArkEncodingIntArrayData");
        SaveDataInJson.Instance.DeleteKey("StageScores", "ArkEncodingIntArrayData");
        SaveDataInJson.Instance.DeleteKey("StageFailed", "ArkEncodingIntArrayData");
        SaveDataInJson.Instance.DeleteKey("StageAvailableCount", "ArkEncodingData");
        SaveDataInJson.Instance.DeleteKey("HeadStagePos", "ArkEncodingData");
        SaveDataInJson.Instance.DeleteKey("StageFTUEFinished", "ArkEncodingData");
        PlayerPrefs.DeleteAll();
        MapController.Instance.LoadData();
    }
    /// <summary>
    /// Clears the cached and in-memory token and email, resets State and ends the SDK session;
    /// UserNumAccount keeps its value.
    /// </summary>
    public void LogOut()
    {
        
        PlayerPrefs.SetString("kiitoken", string.Empty);
        PlayerPrefs.SetString("kiiEmail", string.Empty);
        this.State = KiiState.LogOut;
        UserEmail = string.Empty;
        KiiToken = string.Empty;

        KiiCorp.Cloud.Storage.KiiUser.LogOut();
    }

    /// <summary>
    /// Set by AutoLogin and invoked by onLogin after Login completes; a later AutoLogin call
    /// replaces it.
    /// </summary>
    System.Action<bool> m_autoLoginCallback = null;
    /// <summary>
    /// Continues auto login for this device: when the server reports no account ("-1"), it gets a
    /// new id, registers a user with that name and the default password, then logs in; otherwise it
    /// logs in with the default password directly. isLogin is passed through unchanged to the
    /// stored callback.
    /// </summary>
    void onLogin(bool isLogin)
    {
        CheckMacAddressIsExist(delegate()
        {
            if (UserNumAccount == "-1")
            {
                CreateUserId(delegate()
                {
                    KiiUser.BuilderWithName(UserNumAccount).Build().Register(m_defaultPwd, delegate(KiiUser user, Exception e)
                    {
                        // Login runs even when registration reported an error, so a failure shows
                        // up only in the State that Login sets.
                        Login(UserNumAccount, m_defaultPwd, delegate() { m_autoLoginCallback(isLogin); });
                    });
                });
            }
            else
            {
                Login(UserNumAccount, m_defaultPwd, delegate() { m_autoLoginCallback(isLogin); });
            }
        });
    }


    static KiiGroupCallback kl = null;
    static System.Action<KiiQueryResult<KiiObject>> km = null;
    /// <summary>
    /// Stores the callback and hands the device id and onLogin to LoginManager, which decides when
    /// onLogin runs.
    /// </summary>
    public void AutoLogin(System.Action<bool> callback)
    {
        m_autoLoginCallback = callback;
        LoginManager.Instance.autoLogin(MacAddress, onLogin);
    }
}
