/*
 * Owns the one active social platform. The constructor allows a single instance and throws on a
 * second one. ChangePlatform creates and initializes the platform and saves the choice in
 * PlayerPrefs, and LoadLatestConnectPlatform restores that choice at startup. Update forwards to
 * the platform, so a platform must be chosen before it is called.
 */
using System;
using UnityEngine;

public class SocialManager {

    public static SocialManager Instance;
    private SocialPlatformEnum m_currentPlatform;
    private SocialPlatform m_platform;
    public SocialManager() {
        if (Instance == null) {
            Instance = this;
        } else {
            throw new Exception();
        }
    }

    public SocialPlatformEnum Platform {
        get { return m_currentPlatform; }
    }

    public void ChangePlatform(SocialPlatformEnum platform) {
        switch (platform) {
            case SocialPlatformEnum.Facebook:
                m_platform = new FacebookPlatform();break;
            case SocialPlatformEnum.Twitter:
            case SocialPlatformEnum.Wechat:
                // Only Facebook is built: the others keep it, or start it when none runs yet
                if (m_platform == null) {
                    m_platform = new FacebookPlatform();
                }
                platform = SocialPlatformEnum.Facebook;break;
        }
        m_currentPlatform = platform;
        // LoadLatestConnectPlatform reads the value back under the same key.
        PlayerPrefs.SetInt("socialplateform", (int)platform);
        m_platform.Init();
    }

    public void Update() {
        m_platform.Update();
    }
    public SocialPlatform CurrentPlatform {
        get { return m_platform;}
    }

    public void LoadLatestConnectPlatform() {
        ChangePlatform((SocialPlatformEnum)PlayerPrefs.GetInt("socialplateform", 1));
    }

    public bool IsPlatform(SocialPlatformEnum platform) {
        if (platform== m_currentPlatform) {
            return true;
        }
        return false;
    }
}
