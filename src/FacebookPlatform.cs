/*
 * Implements the social platform on top of the Facebook SDK. Every request is asynchronous, so
 * each public method stores its caller's callback and context in a field, and a private handler
 * reads them back when the SDK answers. Login, profile, friend and app-request results are parsed
 * from JSON into SocialUser, SocialRequest or SocialMe data. User ids get an "fb" prefix on the
 * way in, and the prefix is stripped again before an id goes back to the SDK. Sharing runs as a
 * coroutine that captures the screen, logs in if needed, uploads the PNG and reports through a
 * message box and the stored bool callback. Each operation keeps only one callback field, so a
 * second call of the same kind before the first answers replaces the earlier callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook;

public class FacebookPlatform:SocialPlatform {

    /// <summary>
    /// Permission list passed to FB.Login by both the plain login and the login that share
    /// triggers, so changing it changes what the session may read and publish.
    /// </summary>
    const string PERMISSIONS = "user_friends,read_stream,publish_actions";
    const string ICON_URL = "";
    #region field
    /// <summary>
    /// 登陆结束后调用，是否登陆看IsLogin
    /// </summary>
    private Action m_LoginCallback;

    /// <summary>
    /// ui界面反馈用的方法
    /// </summary>
    private Action m_uiFeedDisplayCallback;

    /// <summary>
    /// 得到好友回调事件
    /// </summary>
    private Action<List<SocialUser>> m_GetFriendsDataCallback;

    /// <summary>
    /// 邀请好友后的回调
    /// </summary>
    private Action<List<string>> m_InviteFriendsCallback;

    /// <summary>
    /// 得到用户自己信息以后的回调
    /// </summary>
    private Action<SocialMe> m_GetMyInfoUiCallback;

    /// <summary>
    /// 是否初始化了
    /// </summary>
    private static  bool m_isinit = false;

    /// <summary>
    /// Set only by onGetUser; UserName returns it only while a session exists, so it stays null
    /// until getUser has completed.
    /// </summary>
    private string m_userName;

    private Action m_getUserCallback;

    /// <summary>
    /// Title and description of the pending share, kept so the retry in onShareLogin can pass them
    /// back into share.
    /// </summary>
    private string m_shareTitle;
    private string m_shareDes;

    private string m_uploadUrl;
    /// <summary>
    /// Caller's share result callback; callShareCallback invokes it at most once and then clears
    /// it.
    /// </summary>
    private Action<bool> m_shareCallback;

    /// <summary>
    /// Callback and user list of the pending askFriend call, handed back together in onAskFriend.
    /// </summary>
    private SocialPlatform.AskFriendCallback m_askFriendCallback;
    private List<SocialUser> m_askUsers;

    /// <summary>
    /// Cleared after it fires in onGetFriendsRequest, so each getFriendsRequest call gets one
    /// notification.
    /// </summary>
    private Action m_getRequestCallback;
    #endregion

    public override string UserName {
        get {
            if (FB.IsLoggedIn) {
                return m_userName;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Prefixes the SDK id with "fb" so it matches the SocialUser ids built in OnGetFriends, e.g.
    /// SDK id 123 gives "fb123"; getIcon and askFriend remove those two characters again with
    /// Substring(2).
    /// </summary>
    public override string UserId {
        get {
            if (FB.IsLoggedIn) {
                return "fb"+FB.UserId;
            }
            return string.Empty;
        }
    }

    public override bool IsLogin {
        get {
            return FB.IsLoggedIn;
        }
    }

    public override void Init() {
        base.Init();
        // The flag is static, so FB.Init runs once per process even if several FacebookPlatform
        // instances are created, and Me is assigned only on that first initialization.
        if (m_isinit == false) {
            FB.Init(OnInitComplete, OnHideUnity,null);
            m_isinit = true;
            Me = new SocialMe();

        }
    }

    private void OnInitComplete() {

    }

    private void OnHideUnity(bool isUnityShown) {
       
    }
    public override void Update() {
        base.Update();
    }

    /// <summary>
    /// 邀请好友
    /// </summary>
    public override void inviteFriends() {
        // The "app_non_users" filter limits the request dialog to friends who do not use the app
        // yet; no explicit recipients are passed.
        List<object> l = new List<object>();
        l.Add("app_non_users");
     
        FB.AppRequest(Localization.Get("Invite_content"), null, l, null, 0, string.Empty, Localization.Get("Invite_Title"), onInvite);
    }
    private void onInvite(FBResult result) {
        Debug.Log("finish invite "+result.Text);
    }


    /// <summary>
    /// Posts the screenshot as a multipart form to the user's photos edge with the description as
    /// caption; the answer goes to onUploadPicture.
    /// </summary>
    private void uploadPicture(byte[] b,string message) {
        WWWForm f = new WWWForm();
        f.AddBinaryData("image", b, "screen.png");
        f.AddField("caption", message);
        FB.API("me/photos", Facebook.HttpMethod.POST, onUploadPicture, f);
    }

    /// <summary>
    /// Common end point of the share paths: shows a localized success or failure message box, then
    /// calls and clears the caller's callback so it cannot fire twice.
    /// </summary>
    private void callShareCallback(bool success) {
        string msg = Localization.Get(success ? "share_success" : "share_fail");
        UIMessageBox panel = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        panel.SetString(msg);
        panel.ShowWindow();
        if (m_shareCallback != null) {
            m_shareCallback(success);
            m_shareCallback = null;
        }
    }

    private void onShareFinish(FBResult result) {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();
        Debug.Log(result.Text);
        if (string.IsNullOrEmpty(result.Error)&&result.Text.Contains("cancelled")==false) {
            callShareCallback(true);
        }else {
            callShareCallback(false);
        }
    }

    private void onGetPhoto(FBResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            Hashtable has = (Hashtable)JSON.JsonDecode(result.Text);
            string url = has["source"].ToString();
            string title = m_shareTitle;
            string description = m_shareDes;
            string picture = url;
            FB.Feed(string.Empty, string.Empty, string.Empty, title, description, picture, string.Empty, string.Empty, string.Empty, string.Empty, null, onShareFinish);
        } else {
            callShareCallback(false);
        }
    }

    /// <summary>
    /// Ends the wait window opened in beginTakeScreen before reporting, so the UI is released on
    /// both success and error.
    /// </summary>
    private void onUploadPicture(FBResult result) {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.EndWait();
        Debug.Log("share result "+result.Text);
        if (string.IsNullOrEmpty(result.Error)) {
            callShareCallback(true);
        }else {
            callShareCallback(false);
        }
    }


    /// <summary>
    /// 截图的过程中不要调用任何ui方法
    /// 上传属性是iphone很强大的！！！  http://developers.facebook.com/docs/graph-api/reference/photo/
    /// </summary>
    /// <param name="callback"></param>
    public override void share(string title,string des,Action<bool> callback) {
        // Stores the arguments first because the coroutine and the login retry read them from
        // these fields rather than from parameters.
        m_shareCallback = callback;
        m_shareTitle = title;
        m_shareDes = des;
        // Runs as a coroutine because ReadPixels needs the finished frame, which is only ready
        // after WaitForEndOfFrame.
        CapsAppLaugher.Instance.StartCoroutine(beginTakeScreen());
    }

    System.Collections.IEnumerator beginTakeScreen() {
        // The texture matches the full screen size, so ReadPixels copies the whole frame starting
        // at the bottom-left corner.
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        byte[] b = tex.EncodeToPNG();
        UnityEngine.Object.Destroy(tex);
        // The wait window opens only after the pixels are read, so it does not appear in the
        // screenshot.
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.StartWait(-1, Localization.Get("login_wating"), null, null);
        if (FB.IsLoggedIn) {
            uploadPicture(b, m_shareDes);
        }else {
            // Without a session the captured bytes are dropped; onShareLogin restarts share after
            // login, which takes a new screenshot.
            FB.Login(PERMISSIONS, onShareLogin);
        }
    }


    private void onShareLogin(FBResult result) {
        if (FB.IsLoggedIn) {
            share(m_shareTitle, m_shareDes, m_shareCallback);
        } else {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
            callShareCallback(false);
        }
    }

    /// <summary>
    /// With an existing session the callback fires at once; otherwise it is stored for
    /// OnFacebookLogin, which calls it when the login ends, so the caller reads IsLogin.
    /// </summary>
    public override void Login(Action callback) {
        base.Login(callback);
        if (FB.IsLoggedIn) {
            if (callback!=null) {
                callback();
            }
        } else {
            FB.Login(PERMISSIONS, OnFacebookLogin);
            m_LoginCallback = callback;
        }
    }

    private void OnFacebookLogin(FBResult result) {
        if (string.IsNullOrEmpty(result.Error) == false) {
            Debug.LogError(result.Error);
        }
        if (m_LoginCallback != null) {
            m_LoginCallback();
        }
    }

    /// <summary>
    /// Requests the user's own graph node; onGetUser reads only its name into m_userName before
    /// notifying the caller.
    /// </summary>
    public override void getUser(Action callback) {
        m_getUserCallback = callback;
        FB.API("/me", HttpMethod.GET, onGetUser);
    }

    private void onGetUser(FBResult result) {

        Debug.Log(result.Text);
        if (string.IsNullOrEmpty(result.Error)) {
            Hashtable table = (Hashtable)JSON.JsonDecode(result.Text);
            m_userName = table["name"].ToString();
        }
        m_getUserCallback();
    }

    /// <summary>
    /// Wraps the caller's Action so the list delivered by GetFriendsData is stored in m_friends,
    /// which Friends exposes, before the caller is notified; on an error the stored list becomes
    /// null.
    /// </summary>
    public override void getFriends(Action callback) {
        Action<List<SocialUser>> a = delegate(List<SocialUser> friends) {
            m_friends = friends;
            callback();
        };
        GetFriendsData(a);
    }

    /// <summary>
    /// FB.Logout takes no result handler, so the callback is called right away.
    /// </summary>
    public override void Logout(Action callback) {
        base.Logout(callback);
        FB.Logout();
        if (callback != null) {
            callback();
        }
    }

    public override void getIcon(SocialUser su, Action<Texture2D> callback) {
        // Strips the "fb" prefix to get the SDK id, e.g. "fb123" becomes "123".
        string id = su.Id.Substring(2);
        GetHeadPhoto(id, callback);
    }

    /// <summary>
    /// 分享出去你打了胜仗!您是吧所有电脑都控制了！
    /// </summary>
    /// <param name="title">在facebook上显示的标题</param>
    /// <param name="feedtoId">以谁的名义发布</param>
    /// <param name="feedUrl">feed title链接的地址</param>
    /// <param name="feedUrlName">feed title上的文字</param>
    /// <param name="feedDescription">feed的描述</param>
    /// <param name="feedPictureUrl">feed描述后的图片</param>
    /// <param name="uiDisplayCallback">ui界面显示回调处理相关反馈用的方法</param>
    public void Feed(string title, string feedtoId = "", string feedUrl = "", 
            string feedUrlName = "", string feedDescription = "", 
            string feedPictureUrl = "", Action uiDisplayCallback = null) {
        // Forwards the arguments to the SDK feed dialog; FeedCallback calls the stored UI callback
        // only on success and logs the error otherwise.
        m_uiFeedDisplayCallback = uiDisplayCallback;
        FacebookDelegate a = new FacebookDelegate(FeedCallback);

        FB.Feed(feedtoId, feedUrl, feedUrlName, title, feedDescription, feedPictureUrl, string.Empty
            , string.Empty, string.Empty, string.Empty, null, a);
    }

    private void FeedCallback(FBResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            if (m_uiFeedDisplayCallback != null) {
                m_uiFeedDisplayCallback();
            }
        } else {
            Debug.LogError(result.Error);
        }
    }

    public override void askFriend(string msg,string id,string gameName,List<SocialUser> users,AskFriendCallback callback=null) {
        // Builds the SDK recipient array by stripping the "fb" prefix from each id, while the
        // caller's users keep their prefixed ids and are handed back unchanged in onAskFriend.
        string[] users1 = new string[users.Count];
        for (int i = 0; i < users.Count; i++) {
            users1[i] = users[i].Id.Substring(2);
        }
        m_askFriendCallback = callback;
        m_askUsers = users;
        // The id argument is sent as the request data, which onGetFriendsRequest later reads back
        // as the request's type.
        FB.AppRequest(msg, users1, null, null, 50, id, gameName, onAskFriend);
    }

    private void onAskFriend(FBResult result) {
        // Success here means a non-empty response that is not a cancel; the stored user list is
        // dropped after the callback.
        bool success = string.IsNullOrEmpty(result.Text) == false && result.Text.Contains("cancelled") == false;
        if (m_askFriendCallback != null) {
            m_askFriendCallback(success, m_askUsers);
        }
        m_askUsers = null;
        Debug.Log(result.Text);
    }

    public override void getFriendsRequest(Action callback) {
        m_getRequestCallback = callback;
        FB.API("/me/apprequests",HttpMethod.GET,onGetFriendsRequest);
    }

    private void onGetFriendsRequest(FBResult result) {
        Debug.Log(result.Text);
        // Clears the stored list first, so it holds only the latest response; an empty or error
        // response without a data list leaves it empty and still calls back.
        m_receivesRequest.Clear();
        Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
        List<object> requests = dict != null && dict.ContainsKey("data") ? dict["data"] as List<object> : new List<object>();
        for (int i = 0; i < requests.Count; i++) {
            Dictionary<string, object> one = requests[i] as Dictionary<string, object>;
            // Keeps only requests that carry a data value; the sender id gets the "fb" prefix to
            // match SocialUser ids, and the data value becomes the SocialRequest type.
            if (one.ContainsKey("data")) {
                Dictionary<string, object> from = one["from"] as Dictionary<string, object>;
                string fromid = "fb" + from["id"].ToString();
                string type = one["data"].ToString();
                SocialRequest sr = new SocialRequest(fromid,one["id"].ToString(),type);
                m_receivesRequest.Add(sr);
            }
        }
        if (m_getRequestCallback != null) {
            m_getRequestCallback();
            m_getRequestCallback = null;
        }
    }

    /// <summary>
    /// Deletes the request by its graph id with no result handler, so nothing is reported back.
    /// </summary>
    private void deleteRequest(string id) {
        FB.API(id, HttpMethod.DELETE, null);
    }

    /// <summary>
    /// Removes the local copy immediately, without waiting for the server delete.
    /// </summary>
    public override void deleteRequest(SocialRequest sr) {
        deleteRequest(sr.m_requestId);
        m_receivesRequest.Remove(sr);
    }

    /// <summary>
    /// 获取用户头像  
    /// 注释请查看http://developers.facebook.com/docs/graph-api/reference/user/picture/
    /// </summary>
    public void GetHeadPhoto(string userId, Action<Texture2D> uiDisplayCallback) {
        // Takes the raw SDK id without the "fb" prefix and loads the large picture through
        // GetImageDataFromPlatform; when logged out nothing is requested and the callback is never
        // called.
        if (IsLogin) {
            CapsApplication.Singleton.StartCoroutine(GetImageDataFromPlatform(
                "http://graph.facebook.com/" + userId + "/picture?type=large"
            , uiDisplayCallback));
        } else {
            Debug.LogError("you are not login facebook!");
        }
    }

    /// <summary>
    /// 获取用户自己的信息
    /// </summary>
    /// <param name="callback"></param>
    public void GetMyInfo(Action<SocialMe> callback) {
        // Fetches the user node over a plain web request with the current access token instead of
        // FB.API; GetMyInfoCallback fills Me and passes it to the stored callback.
        m_GetMyInfoUiCallback = callback;
        CapsApplication.Singleton.StartCoroutine(GetStringDataFromPlatform("https://graph.facebook.com/me?access_token=" + FB.AccessToken, GetMyInfoCallback));
    }
    private void GetMyInfoCallback(string jsondata) {
        if (string.IsNullOrEmpty(jsondata)) {
            return;
        }
        // Copies id, name, email, gender and locale into the shared Me object; Me.Id keeps the raw
        // graph id without the "fb" prefix, unlike UserId. An empty response returns without
        // calling back.
        Dictionary<string, object> users = Facebook.MiniJSON.Json.Deserialize(jsondata) as Dictionary<string, object>;
        if (users != null) {
            Me.Id = users["id"].ToString();
            Me.Name = users["name"].ToString();
            Me.Email = users.ContainsKey("email") ? users["email"].ToString() : null;
            Me.Gender = users["gender"].ToString();
            Me.Locale = users["locale"].ToString();

            if (m_GetMyInfoUiCallback != null) {
                m_GetMyInfoUiCallback(Me);
            }
        }
    }

    public void ShowFriends(string title, string msgToFriend = "",
       Action<List<string>> callback = null, int? displayCount = null, string excludeids = "") {
        if (IsLogin) {
      
            m_InviteFriendsCallback = callback;
            string[] excludeIds = string.IsNullOrEmpty(excludeids) ? null : excludeids.Split(new char[] { ',' });

        } else {
        }
    }
    private void InviteCallback(FBResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            Dictionary<string, object> dicParms = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
            if (dicParms.ContainsKey("to") && m_InviteFriendsCallback != null) {
                List<object> toids = dicParms["to"] as List<object>;
                m_InviteFriendsCallback(toids.Select(p=>p.ToString()).ToList());
            }
        }
    }

    /// <summary>
    /// 获取facebook好友的信息数据
    /// </summary>
    public void GetFriendsData(Action<List<SocialUser>> getFriendsCallback) {
        // When logged out it only logs an error and never calls the callback, so getFriends
        // callers get no notification.
        if (IsLogin) {
            m_GetFriendsDataCallback = getFriendsCallback;
            FB.API("/me/friends", HttpMethod.GET, OnGetFriends, new Dictionary<string, string>());
        } else {
            Debug.LogError("you are not login facebook!");
        }
    }
    /// <summary>
    /// Delivers null on an error or when the response has no data list. Otherwise each friend
    /// object becomes a SocialUser with id "fb" plus the graph id, e.g. 42 gives "fb42"; entries
    /// that are not objects are skipped.
    /// </summary>
    private void OnGetFriends(FBResult re) {
        if (string.IsNullOrEmpty(re.Error)==false) {
            m_GetFriendsDataCallback(null);
            return;
        }
        string s = re.Text;
        Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(s) as Dictionary<string, object>;
        if (dict!=null&& dict.ContainsKey("data")) {
            List<object> data = dict["data"] as List<object>;
            if (data != null) {
                List<SocialUser> result = new List<SocialUser>();
                foreach (object obj in data) {
                    Dictionary<string, object> d = obj as Dictionary<string, object>;
                    if (d != null) {
                        result.Add(new SocialUser() { Id ="fb"+ d["id"].ToString(), Name = d["name"].ToString() });
                    }
                }
                m_GetFriendsDataCallback(result);
                return;
            }
        }
        m_GetFriendsDataCallback(null);
    }

    public override void GetMyHeadPhoto(Action<Texture2D> uiDisplayCallback) {
        // FB.UserId is already the raw SDK id, so no prefix has to be stripped here.
        GetHeadPhoto(FB.UserId, uiDisplayCallback);
    }
}
