/*
 * Buffers analytics URLs and sends each as a plain GET through a coroutine started on
 * CapsApplication.Singleton, one per frame, newest first. NewPayLog and NewWXLog add URLs to the
 * buffer. In a non-release build Update disables the component, so nothing in the buffer is sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogUploader:MonoBehaviour
{
    private static LogUploader _instance = null;
    public static LogUploader Instance()
    {
        return _instance;
    }

    /// <summary>
    /// Placeholders in order: price, currency, platform, deviceID, comment, other, gamestage,
    /// version and localtime; NewPayLog fills them by position.
    /// </summary>
    private static readonly string urlformation = ServerAddress.Url + "/stats/logpay?price={0}&currency={1}&platform={2}&deviceID={3}&comment={4}&other={5}&gamestage={6}&version={7}&localtime={8}";

    private List<string> mRequestBuff = new List<string>();

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        if(!ReleaseSetting.Instance().IsRelease)
        {
            this.enabled = false;
            return;
        }

        if (mRequestBuff.Count > 0)
        {
            string url = mRequestBuff[mRequestBuff.Count-1];
            mRequestBuff.RemoveAt(mRequestBuff.Count - 1);
            CapsApplication.Singleton.StartCoroutine(Submit(url));
        }
    }

    IEnumerator Submit(string url)
    {
        WWW www = new WWW(url);
        yield return www;
    }

    public void NewPayLog(string price,string currency,string comment,string other)
    {
        if(!ReleaseSetting.Instance().IsRelease)
        {
            return;
        }

        string platform = Application.platform.ToString();
        string deviceID = GlobalVars.GetDeviceID();
        string url = string.Format(urlformation, price, currency,
            platform, deviceID, System.Uri.EscapeDataString(comment), System.Uri.EscapeDataString(other), GlobalVars.HeadStagePos, GlobalVars.version,System.DateTime.Now.ToString("yyyyMMdd_HH:mm:ss"));

        this.mRequestBuff.Add(url);
    }

    public void NewWXLog()
    {
        GA.API.Design.NewEvent("WXShare",1);
        string url = ServerAddress.Url + "/stats/wxshare";
        this.mRequestBuff.Add(url);
    }

}
