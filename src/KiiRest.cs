/*
 * Talks to a REST backend over HttpWebRequest. It builds requests for server-side id creation,
 * account registration, token login, and object add or query operations on application, group or
 * user buckets, sending LitJson bodies and parsing the JSON replies. Replies complete on network
 * threads in KiiRequestCallback or LoginCallback, which push the callback and its argument onto a
 * concurrent queue. Update, driven by the game loop, runs at most one queued item per call, so
 * results reach game code on the calling thread. Init must run first, because every URL and header
 * uses the stored app id, key and base URL.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;
using System.Collections.Concurrent;

public class KiiRest
{
    /// <summary>
    /// Points at the most recently constructed object, since the constructor assigns it; creating a
    /// second KiiRest replaces the one other code reaches through Instance.
    /// </summary>
    public static KiiRest Instance;

    /// <summary>
    /// Pairs any delegate shape (Action, Action&lt;JsonData&gt;, Action&lt;List&lt;...&gt;&gt;)
    /// with its argument array so they can share one queue and later be run through DynamicInvoke.
    /// Paras must match the delegate's parameters, and null is valid only for a parameterless
    /// Action.
    /// </summary>
    private class KiiCallbackItem
    {
        public Delegate Callback
        {
            get;
            set;
        }

        public object[] Paras { get; set; }
    }

    /// <summary>
    /// Passed as the AsyncState of BeginGetResponse so the completion handler can call
    /// EndGetResponse on the same request and knows which callback receives the parsed reply.
    /// </summary>
    private class KiiAsyncRequestState
    {
        public HttpWebRequest Request
        {
            get;
            set;
        }

        public Action<JsonData> Callback
        {
            get;
            set;
        }
    }

    public KiiRest()
    {
        KiiRest.Instance = this;
    }

    /// <summary>
    /// Templates filled by string.Format. In every template index 0 is the base URL from Init, and
    /// in all but the login template index 1 is the app id. The bucket templates end with the path
    /// from GetBucketOptString; for example, querying application bucket "B" formats to
    /// base/api/apps/appid/buckets/B/query.
    /// </summary>
    private string m_applicationBucketUrl = "{0}/api/apps/{1}/buckets/{2}/{3}";
    private string m_groupBucketUrl = "{0}/api/apps/{1}/groups/{2}/buckets/{3}/{4}";
    private string m_userBucketUrl = "{0}/api/apps/{1}/users/me/buckets/{2}/{3}";
    private string m_createUserUrl = "{0}/api/apps/{1}/users";
    private string m_loginUrl = "{0}/api/oauth2/token";
    private string m_getUserByTag = "{0}/api/apps/{1}/users/{2}";
    /// <summary>
    /// is_member is filled with UserId, which is only set by a successful login reply.
    /// </summary>
    private string m_getGroup = "{0}/api/apps/{1}/groups?is_member={2}";

    private string m_appid;
    private string m_appkey;
    private string m_url;
    /// <summary>
    /// Password of the device's generated account. Init loads it from PlayerPrefs,
    /// LoginOrCreateUser replaces it with a new random value when it creates an account, and
    /// Register and Login send it.
    /// </summary>
    private string m_pwd;
    /// <summary>
    /// Hand-off between network threads, which enqueue, and Update, which dequeues. A concurrent
    /// queue lets both sides touch it at once without locking.
    /// </summary>
    private ConcurrentQueue<KiiCallbackItem> m_callbackqueue = new ConcurrentQueue<KiiCallbackItem>();

    /// <summary>
    /// True after a successful login reply, or when LoginOrCreateUser finds a saved token;
    /// QueryBucket checks it to decide whether to log in first.
    /// </summary>
    public bool IsLogin { get; set; }
    public long ExpiresIn { get; set; }
    public string UserId { get; set; }
    public string KiiToken { get; set; }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="appid"></param>
    /// <param name="appkey"></param>
    /// <param name="site"></param>
    public void Init(string appid, string appkey,string site)
    {
        this.m_appid = appid;
        this.m_appkey = appkey;
        // Site codes are compared after ToLower, so "CN" and "cn" match; an unrecognised code
        // leaves m_url as it was, and a null site throws.
        switch (site.ToLower())
        {
            case "cn":
                this.m_url = ServerAddress.Url;
                break;
            case "us":
                this.m_url = ServerAddress.Url;
                break;
            case "jp":
                this.m_url = ServerAddress.Url;
                break;
            case "sg":
                this.m_url = ServerAddress.Url;
                break;
            default:
                break;
        }
        // A non-empty saved token makes LoginOrCreateUser skip account creation; an empty one
        // makes it create a new account.
        KiiToken = PlayerPrefs.GetString("kiitoken", string.Empty);
        m_pwd = PlayerPrefs.GetString("kiipwd", string.Empty);
    }

    public void Register()
    {
    }


    /// <summary>
    /// 获取操作字符串
    /// </summary>
    /// <param name="opt"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private string GetBucketOptString(BucketOpt opt, string id = "")
    {
        // Turns the operation into the last URL segment: Query gives "query", Add gives "objects",
        // Edit gives "objects/" plus id (id "abc" gives "objects/abc"). Any other value gives an
        // empty segment, and id is used only for Edit.
        if (opt == BucketOpt.Query)
        {
            return @"query";
        }
        else if (opt == BucketOpt.Add)
        {
            return @"objects";
        }
        else if (opt == BucketOpt.Edit)
        {
            return @"objects/" + id;
        }

        return string.Empty;
    }


    /// <summary>
    /// 创建用户桶的请求
    /// </summary>
    /// <param name="bucketname"></param>
    /// <param name="opt"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private HttpWebRequest CreateUserBucketRequest(string bucketname, BucketOpt opt,string id="")
    {
        // Targets the logged-in user's own bucket through users/me, so KiiToken must already be
        // valid. Queries use the query-request content type, while adds and edits use a type built
        // from the app id.
        string url = string.Format(m_userBucketUrl, m_url, m_appid, bucketname, GetBucketOptString(opt, id));
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        if (opt != BucketOpt.Query)
        {
            webrequest.ContentType = @"application/vnd." + m_appid + ".mydata+json";
        }
        else
        {
            webrequest.ContentType = @"application/vnd.kii.QueryRequest+json";
        }

        webrequest.Headers["Authorization"] = "Bearer " + KiiToken;

        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        if (opt == BucketOpt.Edit)
        {
            // Edits carry an If-Match condition with a fixed tag of 1; every bucket operation,
            // including queries, is sent as POST.
            webrequest.Headers["If-Match"] = "1";
        }
        webrequest.Method = "POST";

        return webrequest;
    }


    /// <summary>
    /// 创建获取组织请求
    /// </summary>
    /// <returns></returns>
    private HttpWebRequest CreateGetGroupRequest()
    {
        // Lists groups using UserId as the is_member filter, with the same bearer and app headers
        // as the bucket requests.
        string url = string.Format(m_getGroup, m_url, m_appid,UserId);
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        webrequest.ContentType = @"application/vnd.kii.GroupsRetrievalResponse+json";
        webrequest.Headers["Authorization"] = "Bearer " + KiiToken;
        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        webrequest.Method = "POST";
        return webrequest;
    }



    /// <summary>
    /// 创建组织桶的请求
    /// </summary>
    /// <param name="bucketname"></param>
    /// <param name="opt"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private HttpWebRequest CreateGroupBucketRequest(string groupId,string bucketname, BucketOpt opt, string id = "")
    {
        // Same content-type, header and method rules as the user bucket request, but the URL names
        // the group, so groupId must identify one; CreateBucket throws on an empty id for Group.
        string url = string.Format(m_groupBucketUrl, m_url, m_appid,groupId, bucketname, GetBucketOptString(opt, id));
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        if (opt != BucketOpt.Query)
        {
            webrequest.ContentType = @"application/vnd." + m_appid + ".mydata+json";
        }
        else
        {
            webrequest.ContentType = @"application/vnd.kii.QueryRequest+json";
        }

        webrequest.Headers["Authorization"] = "Bearer " + KiiToken;

        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        if (opt == BucketOpt.Edit)
        {
            webrequest.Headers["If-Match"] = "1";
        }
        webrequest.Method = "POST";

        return webrequest;
    }

    /// <summary>
    /// 创建应用桶的请求
    /// </summary>
    /// <param name="bucketname"></param>
    /// <param name="opt"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private HttpWebRequest CreateApplicationBucketRequest(string bucketname, BucketOpt opt, string id = "")
    {
        // Application-wide bucket, shared by every user of the app; QueryVersion, QueryActivities
        // and QueryNotices all read through this path.
        string url = string.Format(m_applicationBucketUrl, m_url, m_appid, bucketname, GetBucketOptString(opt,id));
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        if (opt != BucketOpt.Query)
        {
            webrequest.ContentType = @"application/vnd." + m_appid + ".mydata+json";
        }
        else
        {
            webrequest.ContentType = @"application/vnd.kii.QueryRequest+json";
        }

        webrequest.Headers["Authorization"] = "Bearer " + KiiToken;

        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        if (opt == BucketOpt.Edit)
        {
            webrequest.Headers["If-Match"] = "1";
        }
        webrequest.Method = "POST";

        return webrequest;
    }


    /// <summary>
    /// 创建注册请求
    /// </summary>
    /// <returns></returns>
    private HttpWebRequest CreateRegisterRequest()
    {
        // Only the app id and key headers are set, with no bearer token, because registration runs
        // before any login has produced one.
        string url = string.Format(m_createUserUrl, m_url,m_appid);
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        webrequest.ContentType = @"application/vnd.kii.RegistrationRequest+json";
        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        webrequest.Method = "POST";
        return webrequest;
    }


    /// <summary>
    /// 创建根据电子邮箱或电话获取用户的请求
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private HttpWebRequest GetUserRequest(QueryUserTag tag, string value)
    {
        string tagvalue = string.Empty;
        if (tag == QueryUserTag.LoginName)
        {
            tagvalue = @"LOGIN_NAME:" + value;
        }

        if (tag == QueryUserTag.Email)
        {
            tagvalue = @"EMAIL:" + value;
        }

        if (tag == QueryUserTag.PhoneNumber)
        {
            tagvalue = @"PHONE:" + value;
        }

        string url = string.Format(m_getUserByTag, m_url, m_appid,tagvalue);
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        webrequest.Headers["Authorization"] = "Bearer " + KiiToken;
        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        webrequest.Method = "Get";
        return webrequest;
    }

    /// <summary>
    /// 创建登陆请求
    /// </summary>
    /// <returns></returns>
    private HttpWebRequest CreateLoginRequest()
    {
        // The login URL has only the base address; Login writes the username and password body
        // after this request object is returned.
        string url = string.Format(m_loginUrl, m_url);
        HttpWebRequest webrequest = WebRequest.Create(url) as HttpWebRequest;
        webrequest.ContentType = "application/json";
        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] =m_appkey;
        webrequest.Method = "POST";
        return webrequest;
    }

    //创建Userid
    private void CreateUserId(Action<JsonData> callback)
    {
        // Calls a server-side function whose reply carries the new account id in returnedValue. No
        // body is written before BeginGetResponse, and the reply goes through KiiRequestCallback
        // like other requests.
        HttpWebRequest webrequest = WebRequest.Create(this.m_url + @"/api/apps/" + m_appid + @"/server-code/versions/current/CreateNewId") as HttpWebRequest;
        webrequest.ContentType = "application/json";
        webrequest.Headers["x-kii-appid"] = m_appid;
        webrequest.Headers["x-kii-appkey"] = m_appkey;
        webrequest.Method = "POST";         //POST
        KiiAsyncRequestState state = new KiiAsyncRequestState();
        state.Request = webrequest;
        state.Callback = callback;
        webrequest.BeginGetResponse(KiiRequestCallback, state);
    }

    /// <summary>
    /// 查询版本
    /// </summary>
    /// <param name="callback"></param>
    public void QueryVersion(Action<GameVersion> callback)
    {
        // Builds {"bucketQuery":{"clause":{"type":"all"}}}, a query that matches every object in
        // the bucket.
        JsonData data = new JsonData();
        JsonData qdata = new JsonData();
        JsonData qdata1 = new JsonData();
        qdata1["type"] = "all";
        qdata["clause"] = qdata1;
        data["bucketQuery"] = qdata;
        // This lambda runs inside Update when the raw reply is dequeued, then enqueues the typed
        // result, so the caller's callback runs on a later Update call. A null reply is passed on
        // as null.
        QueryBucket("JellyCraftVersionBucket", data, BucketType.Application, (JsonData res) =>
        {
            GameVersion item = new GameVersion();
            if (res == null)
            {
                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { null },
                });
            }
            else
            {
                // Every record overwrites the same item, so with two records the second one's
                // values reach the callback; with none the callback gets a GameVersion with
                // default fields.
                JsonData qres = res["results"];
                for (int i = 0; i < qres.Count; i++)
                {
                    item.LowVersion = qres[i]["LowVersion"].ToString();
                    item.LatestVersion = qres[i]["LatestVersionAndroid"].ToString();
                    item.UpdateContent = qres[i]["UpdateConent"].ToString();
                }

                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { item },
                });
            }
        });
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        // Runs at most one queued callback per call, so three pending replies need three calls.
        // Paras goes straight to DynamicInvoke, so its count and types must match the delegate,
        // and the item is already out of the queue if the callback throws.
        KiiCallbackItem call;
        if (m_callbackqueue.TryDequeue(out call))
        {
            call.Callback.DynamicInvoke(call.Paras);
        }
    }

    /// <summary>
    /// 查询活动
    /// </summary>
    /// <param name="callback"></param>
    public void QueryActivities(Action<List<ActivityItem>> callback)
    {
        JsonData data = new JsonData();
        JsonData qdata = new JsonData();
        JsonData qdata1 = new JsonData();
        qdata1["type"] = "all";
        qdata["clause"] = qdata1;
        data["bucketQuery"] = qdata;
        QueryBucket("JellyCraftActiveBucket", data, BucketType.Application, (JsonData res) =>
        {
            // Each record becomes one ActivityItem; dates go through Convert.ToDateTime, which
            // parses with the current culture and throws on text it cannot read, here inside
            // Update.
            List<ActivityItem> items = new List<ActivityItem>();
            if (res == null)
            {
                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { null },
                });
            }
            else
            { 
                JsonData qres= res["results"];
                for (int i = 0; i < qres.Count; i++)
                {
                    ActivityItem item = new ActivityItem();
                    item.StartDate = Convert.ToDateTime(qres[i]["StartDate"].ToString());
                    item.EndDate = Convert.ToDateTime(qres[i]["EndDate"].ToString());
                    item.Name = qres[i]["Name"].ToString();
                    items.Add(item);
                }

                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { items },
                });
            }
        });
    }

    /// <summary>
    /// 查询公告
    /// </summary>
    /// <param name="callback"></param>
    public void QueryNotices(Action<List<NoticeItem>> callback)
    {
        JsonData data = new JsonData();
        JsonData qdata = new JsonData();
        JsonData qdata1 = new JsonData();
        qdata1["type"] = "all";
        qdata["clause"] = qdata1;
        data["bucketQuery"] = qdata;
        QueryBucket("JellyCraftNoticeBucket", data, BucketType.Application, (JsonData res) =>
        {
            // Same query-all pattern as activities, with more fields per record; results keep the
            // server's order.
            List<NoticeItem> items = new List<NoticeItem>();
            if (res == null)
            {
                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { null },
                });
            }
            else
            {
                JsonData qres = res["results"];
                for (int i = 0; i < qres.Count; i++)
                {
                    NoticeItem item = new NoticeItem();
                    item.StartDate = Convert.ToDateTime( qres[i]["StartDate"].ToString());
                    item.EndDate = Convert.ToDateTime(qres[i]["EndDate"].ToString());
                    item.Name = qres[i]["Name"].ToString();
                    item.LowVersion = qres[i]["LowVersion"].ToString();
                    item.DialogType = qres[i]["DialogType"].ToString();
                    item.DialogContent = qres[i]["DialogContent"].ToString();
                    item.OKType = qres[i]["OKType"].ToString();
                    item.OKContent = qres[i]["OKContent"].ToString();
                    // IsDebug is read as text and converted, so a stored "1" becomes 1.
                    item.IsDebug =Convert.ToInt32(qres[i]["IsDebug"].ToString());
                    items.Add(item);
                }

                m_callbackqueue.Enqueue(new KiiCallbackItem()
                {
                    Callback = callback,
                    Paras = new object[] { items },
                });
            }
        });
    }

    /// <summary>
    /// 查询桶
    /// </summary>
    /// <param name="name"></param>
    /// <param name="query"></param>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    /// <param name="groupId"></param>
    private void QueryBucket(string name,JsonData query,BucketType type,Action<JsonData> callback,string groupId="")
    {
        // When not logged in, logs in with the stored account and then calls itself with the same
        // arguments. The retry happens after the login reply has set IsLogin, so it goes straight
        // to the request; a failed login hands null to callback instead.
        if (!IsLogin)
        {
            //先登录
            Login((res) =>
            {
                if (res == null)
                    callback(null);
                else
                    QueryBucket(name, query, type, callback, groupId);
            });
            return;
        }

        HttpWebRequest webrequest = null;
        switch (type)
        {
            case BucketType.Application:
                webrequest = CreateApplicationBucketRequest(name, BucketOpt.Query);
                break;
            case BucketType.Group:
                webrequest = CreateGroupBucketRequest(groupId, name, BucketOpt.Query);
                break;
            case BucketType.User:
                webrequest = CreateUserBucketRequest(name, BucketOpt.Query);
                break;
            default:
                break;
        }

        // The body must be complete before the response is requested. The stream is obtained
        // asynchronously, the query JSON is written, closing the writer also closes the stream,
        // and only then does BeginGetResponse start.
        webrequest.BeginGetRequestStream((result) =>
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                StreamWriter writer = new StreamWriter(postStream);
                string qdata = query.ToJson();
                writer.Write(qdata);        //写入参数
                writer.Close();
                KiiAsyncRequestState state = new KiiAsyncRequestState();
                state.Request = request;
                state.Callback = callback;
                webrequest.BeginGetResponse(new AsyncCallback(KiiRequestCallback), state);
            }, webrequest);
    }

    /// <summary>
    /// 请求回调
    /// </summary>
    /// <param name="result"></param>
    private void KiiRequestCallback(IAsyncResult result)
    {
        // EndGetResponse throws for failed requests, including non-success HTTP statuses reported
        // as WebException. That path logs and hands the callback null; otherwise the whole body is
        // read, parsed with JsonMapper and queued with the callback.
        KiiAsyncRequestState state = result.AsyncState as KiiAsyncRequestState;
        HttpWebResponse response = null; 
        try
        {
            response = (HttpWebResponse)state.Request.EndGetResponse(result);
        }
        catch (Exception exc)
        {
            Debug.LogException(exc);
            if (state.Callback != null)
            {
                state.Callback.Invoke(null);
            }
            return;
        }

        using(Stream stream=response.GetResponseStream())
        {
            StreamReader sreader = new StreamReader(stream);
            string json = sreader.ReadToEnd();
            JsonData resdata = JsonMapper.ToObject(json);

            // Without a callback the reply is still read and parsed, but nothing is queued.
            if (state.Callback != null)
            {
                m_callbackqueue.Enqueue(new KiiCallbackItem()
                    {
                        Callback = state.Callback,
                        Paras = new object[] { resdata },
                    }
                );
            }
        }
    }

    /// <summary>
    /// 登陆
    /// </summary>
    /// <param name="callback"></param>
    public void Login(Action<JsonData> callback)
    {
        // Uses the account id that LoginOrCreateUser saved and the password loaded by Init; if no
        // account was saved, the username is empty.
        Login(PlayerPrefs.GetString("kiiaccount", string.Empty), callback);
    }

    /// <summary>
    /// Adds a new object by POSTing data to the bucket's objects path. Unlike QueryBucket, it does
    /// not check IsLogin, so a valid token must already exist. Group with an empty groupId throws
    /// before any request is made.
    /// </summary>
    private void CreateBucket(BucketType type, string name,JsonData data, Action<JsonData> callback = null, string groupId = "")
    {
        HttpWebRequest webrequest=null;
        if(type == BucketType.Group && string.IsNullOrEmpty(groupId))
        {
            throw new Exception("groupId 不能为空!");
        }
        switch (type)
        {
            case BucketType.Application:
                webrequest = CreateApplicationBucketRequest(name, BucketOpt.Add);
                break;
            case BucketType.Group:
                webrequest = CreateGroupBucketRequest(groupId, name,BucketOpt.Add);
                break;
            case BucketType.User:
                webrequest = CreateUserBucketRequest(name, BucketOpt.Add);
                break;
            default:
                break;
        }
        // Same write-then-respond sequence as QueryBucket: the JSON body is written and the stream
        // closed before BeginGetResponse.
        webrequest.BeginGetRequestStream((result) =>
        {
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            Stream postStream = request.EndGetRequestStream(result);
            StreamWriter writer = new StreamWriter(postStream);
            string qdata = data.ToJson();
            writer.Write(qdata);        //写入参数
            writer.Close();
            KiiAsyncRequestState state = new KiiAsyncRequestState();
            state.Request = request;
            state.Callback = callback;
            webrequest.BeginGetResponse(new AsyncCallback(KiiRequestCallback), state);
        }, webrequest);
    }

    /// <summary>
    /// With no saved token, the steps are: create an id on the server, generate a password, save
    /// both to PlayerPrefs, register, log in, save the new token, then call back. Each step runs
    /// from Update through the queue. With a saved token it only sets IsLogin and calls back at
    /// once.
    /// </summary>
    public void LoginOrCreateUser(Action callback)
    {
        if (string.IsNullOrEmpty(KiiToken))
        {
                CreateUserId((iddata) =>
                {
                    if (iddata == null)
                    {
                        // Paras is null because callback takes no parameters; the only trace of
                        // the failure is that KiiToken stays empty.
                        m_callbackqueue.Enqueue(new KiiCallbackItem()
                        {
                            Callback = callback,
                            Paras = null,
                        });
                        return;
                    }
                    string uid = iddata["returnedValue"].ToString();
                    // The "N" format gives 32 hex digits with no hyphens as the new password,
                    // saved with the account id so later logins can reuse it.
                    m_pwd = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString("kiiaccount", uid);
                    PlayerPrefs.SetString("kiipwd", m_pwd);
                    // Login starts once the registration reply arrives, without inspecting it, and
                    // the token saved afterwards is whatever LoginCallback stored.
                    Register(uid, (p) =>
                        {
                            Login(uid, (res) =>
                            {
                                PlayerPrefs.SetString("kiitoken", KiiToken);
                                callback();
                            });
                        });

                });
        }
        else
        {
            IsLogin = true;
            callback();
        }
    }

    /// <summary>
    /// 初始化用户的数据
    /// </summary>
    /// <param name="callback"></param>
    private void InitUserData(Action callback)
    {
        HttpWebRequest webrequest = CreateApplicationBucketRequest(string.Empty,BucketOpt.Add);
    }


    /// <summary>
    /// 注册用户
    /// </summary>
    private void Register(string account,Action<JsonData> callback)
    {
        // The body holds the login name, a display name made by prefixing "User" (account "42"
        // gives "User42") and the current m_pwd.
        HttpWebRequest webrequest = CreateRegisterRequest();
        JsonData data=new JsonData();
        data["loginName"]=account;
        data["displayName"] = "User" + account;
        data["password"] = m_pwd;

        webrequest.BeginGetRequestStream((result) =>
        {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                StreamWriter writer = new StreamWriter(postStream);
                string qdata = data.ToJson();
                writer.Write(qdata);        //写入参数
                writer.Close();
                KiiAsyncRequestState state = new KiiAsyncRequestState();
                state.Request = request;
                state.Callback = callback;
                webrequest.BeginGetResponse(new AsyncCallback(KiiRequestCallback), state);
        }, webrequest);
    }

    /// <summary>
    /// 通过LoginName，Email，电话号码获取用户
    /// </summary>
    /// <param name="tagvalue"></param>
    /// <param name="tag"></param>
    private void GetUserByLoginTag(string tagvalue, QueryUserTag tag,Action<JsonData> callback)
    {
        // A GET with no body, so it goes straight to BeginGetResponse without requesting a stream.
        HttpWebRequest webrequest = GetUserRequest(tag, tagvalue);
        KiiAsyncRequestState state = new KiiAsyncRequestState();
        state.Request = webrequest;
        state.Callback = callback;
        webrequest.BeginGetResponse(new AsyncCallback(KiiRequestCallback), state);
    }

    /// <summary>
    /// 登陆
    /// </summary>
    /// <param name="account"></param>
    /// <param name="callback"></param>
    private void Login(string account,Action<JsonData> callback)
    {
        // Sends {"username":account,"password":m_pwd}. LoginCallback handles the reply instead of
        // KiiRequestCallback, because it must store the token and user id.
        HttpWebRequest webrequest = CreateLoginRequest();
        webrequest.BeginGetRequestStream((result) =>
        {
            Debug.Log("send login data");
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            Stream postStream = request.EndGetRequestStream(result);
            StreamWriter writer = new StreamWriter(postStream);
            JsonData data = new JsonData();
            data["username"] = account;
            data["password"] = m_pwd;
            writer.Write(data.ToJson());        //写入参数
            writer.Close();
            KiiAsyncRequestState state = new KiiAsyncRequestState();
            state.Request = request;
            state.Callback = callback;
            webrequest.BeginGetResponse(new AsyncCallback(LoginCallback), state);
        }, webrequest);
    }

    /// <summary>
    /// 登陆回调
    /// </summary>
    /// <param name="result"></param>
    private void LoginCallback(IAsyncResult result)
    {
        // Stores access_token, id and expires_in and sets IsLogin before queueing the callback, so
        // the callback already sees the new state. Any failure in the request, the parsing or a
        // missing field ends in the catch, which logs it and queues null for the callback.
        try
        {
            KiiAsyncRequestState state = result.AsyncState as KiiAsyncRequestState;
            HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(result);
            //接收返回的参数
            using (Stream stream = response.GetResponseStream())
            {
                StreamReader sreader = new StreamReader(stream);
                string json = sreader.ReadToEnd();
                JsonData resdata = JsonMapper.ToObject(json);
                KiiToken = resdata["access_token"].ToString();
                UserId = resdata["id"].ToString();
                IsLogin = true;
                ExpiresIn = Convert.ToInt64(resdata["expires_in"].ToString());
                Debug.Log("login kii cloud success!");
                if (state.Callback!= null)
                {
                    m_callbackqueue.Enqueue(new KiiCallbackItem()
                        {
                            Callback = state.Callback,
                            Paras = new object[] { resdata },
                        }
                   );
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            KiiAsyncRequestState state = result.AsyncState as KiiAsyncRequestState;
            if (state.Callback != null)
            {
                m_callbackqueue.Enqueue(new KiiCallbackItem()
                    {
                        Callback = state.Callback,
                        Paras = new object[] { null },
                    }
               );
            }
        }
    }
}
