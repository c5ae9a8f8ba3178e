/*
 * Defines the interface every social backend implements, with do-nothing defaults for operations a
 * platform may not support. It also keeps the friend and received-request lists that subclasses
 * fill. It supplies two download coroutines as well; subclasses start them on a MonoBehaviour,
 * since this class is not one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SocialPlatform {
    
    public const string GAME_NAME = "forever flower";
    private Action m_loginCallback;

    /// <summary>
    /// Filled by a platform's request query and trimmed by deleteRequest; AllRequest exposes this
    /// same list instance, not a copy.
    /// </summary>
    protected List<SocialRequest> m_receivesRequest = new List<SocialRequest>();
    protected List<SocialUser> m_friends = new List<SocialUser>();

    /// <summary>
    /// Shared by all icon downloads of this platform: clearIconCallback sets it, and the next
    /// download to finish drops its result and resets it.
    /// </summary>
    protected bool m_stopIcon;

    public List<SocialUser> Friends {
        get { return m_friends; }
    }
    /// <summary>
    /// 所有接收到的邀请
    /// </summary>
    public List<SocialRequest> AllRequest {
        get {
            return m_receivesRequest;
        }
    }

    public SocialMe Me { get; set; }
    public abstract bool IsLogin { get; }
    public abstract string UserId { get; }
    public abstract string UserName { get; }
    public virtual void Init() {

    }

    public virtual void inviteFriends() {

    }


    public virtual void Login(Action callback) {

    }
    public virtual void getFriends(Action callback) {

    }

    public virtual void getIcon(SocialUser su, Action<Texture2D> callback) {

    }

    public virtual void getUser(Action callback) {

    }

    public delegate void AskFriendCallback(bool success,List<SocialUser> users);
    public virtual void askFriend(string message,string id,string gameName, List<SocialUser> su, AskFriendCallback callback = null) { 

    }

    public virtual void getFriendsRequest(Action callback) {
 
    }

    public virtual void deleteRequest(SocialRequest sr) {

    }

    public virtual void Update() {
       
    }
    public virtual void Logout(Action callback) {
    
    }

    public virtual void share(string title,string des,Action<bool> callback) {
    }

    /// <summary>
    /// Waits for the download, then passes its text to the callback.
    /// </summary>
    public System.Collections.IEnumerator GetStringDataFromPlatform(string url, Action<string> callback) {
        WWW www = new WWW(url);
        yield return www;
        callback(www.text);
    }

    public void clearIconCallback() {
        m_stopIcon = true;
    }

    public System.Collections.IEnumerator GetImageDataFromPlatform(string url, Action<Texture2D> callback) {
        // Reset at start, so clearIconCallback affects only downloads already running; a download
        // started after the clear resets the flag and cancels that clear.
        m_stopIcon = false;
        WWW www = new WWW(url);
        yield return www;
        if (m_stopIcon) {
            m_stopIcon = false;
            yield break;
        }
        // On a download error the callback gets null, so callers must accept a null texture.
        if (string.IsNullOrEmpty(www.error) == false) {
            callback(null);
        } else {
            callback(www.texture);
        }
    }

    public virtual void GetMyHeadPhoto(Action<Texture2D> uiDisplayCallback) {
    }

}
