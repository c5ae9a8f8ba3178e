/*
 * Represents a friend or player with a profile picture that loads on demand, plus data for each
 * level. attachIcon hands out the cached texture at once, or queues the callback and starts a
 * single platform download. onGetIcon caches the texture and calls every queued callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialUser  {

    /// <summary>
    /// 当前已经载入了的头像
    /// </summary>
    private Texture2D m_icon;
    public string Name { get; set; }
    public string Id { get; set; }
    public int m_sortValue;
    private Action<Texture2D> m_callback;
    
    /// <summary>
    /// Stops a second download from starting while one is running; later callers only join
    /// m_callback.
    /// </summary>
    private bool m_isLoading;
    /// <summary>
    /// 每个等级区间拥有的星星数目
    /// </summary>
    public Dictionary<int, FriendLevelData> m_levelDict = new Dictionary<int, FriendLevelData>();
    public Texture2D Icon {
        get {
            return m_icon;
        }
    }

    public void removeCallback(Action<Texture2D> callback) {
        m_callback -= callback;
    }

    public void attachIcon(Action<Texture2D> callback) {
        if (m_icon != null) {
            callback(m_icon);
        } else {
            m_callback += callback;
            if (m_isLoading == false) {
                m_isLoading = true;
                SocialManager.Instance.CurrentPlatform.getIcon(this, onGetIcon);
            }
        }
    }

    public void clearCallback() {
        m_callback = null;
    }

    /// <summary>
    /// Dropping the cached texture makes the next attachIcon download it again.
    /// </summary>
    public void clearIcon() {
        m_callback = null;
        m_icon = null;
    }

    /// <summary>
    /// A null texture from a failed download is cached as is, so the next attachIcon starts a new
    /// download.
    /// </summary>
    private void onGetIcon(Texture2D tex) {
        m_icon = tex;
        if (m_callback != null) {
            m_callback(tex);
            m_callback = null;
        }
        m_isLoading = false;
    }

    /// <summary>
    /// Overwrites any earlier data for the same level; getLevelData returns null for a level never
    /// added.
    /// </summary>
    public void addLevelData(int level,FriendLevelData data) {
        m_levelDict[level] = data;
    }
    public FriendLevelData getLevelData(int level) {
        FriendLevelData fld = null;
        m_levelDict.TryGetValue(level, out fld);
        return fld;
    }
}
