/*
 * Decides at startup whether this is a release build, disables the cheat tools outside debug
 * builds and picks the GameAnalytics key pair. Awake sets IsRelease before Start reads it; release
 * builds choose keys by which payment channel is enabled, while debug builds always use the
 * develop pair.
 */
using UnityEngine;
using GA;

public class ReleaseSetting : MonoBehaviour
{
    /// <summary>
    /// Release版与开发版标志。
    /// </summary>
    [HideInInspector]
    public bool IsRelease = false;

    static ReleaseSetting releaseSetting = null;

    /// <summary>
    /// 获取释放设置实例
    /// </summary>
    public static ReleaseSetting Instance()
    {
        if (releaseSetting == null)
        {
            releaseSetting = GameObject.Find("ReleaseSetting").GetComponent<ReleaseSetting>();
        }

        return releaseSetting;
    }

    void Awake()
    {
        IsRelease = UnityEngine.Debug.isDebugBuild == false;

        // Needs a scene object named "cheat" carrying a CheatManager.
        GameObject.Find("cheat").GetComponent<CheatManager>().enabled = !IsRelease;
    }

    void Start()
    {
        SettingsGA.IsSendToTwoTargets = this.IsRelease; // 在Release版将开发版统计数据也发送到正式服。

        string releaseKey = string.Empty;
        string releaseSecret = string.Empty;
        // Channel precedence: PayVerification first (the AlipaySDK pair or the generic pay pair),
        // then ZalsaRixSDK, then the default pair.
        if (PayVerification.IsEnable())
        {
            if (AlipaySDK.IsEnable())
            {
                releaseKey = "<GA_GAME_KEY_ALIPAY>";
                releaseSecret = "<GA_SECRET_KEY_ALIPAY>";
            }
            else
            {
                releaseKey = "<GA_GAME_KEY_PAY>";
                releaseSecret = "<GA_SECRET_KEY_PAY>";
            }
        }
        else if (ZalsaRixSDK.IsEnable())
        {
            releaseKey = "<GA_GAME_KEY_ZALSARIX>";
            releaseSecret = "<GA_SECRET_KEY_ZALSARIX>";
        }
        else
        {
            releaseKey = "<GA_GAME_KEY_DEFAULT>";
            releaseSecret = "<GA_SECRET_KEY_DEFAULT>";
        }

        // The release pair chosen above is ignored in debug builds.
        SettingsGA.SetKeys(IsRelease ? releaseKey : "<GA_GAME_KEY_DEVELOP>",
                                        IsRelease ? releaseSecret : "<GA_SECRET_KEY_DEVELOP>");
    }

}
