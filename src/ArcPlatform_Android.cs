/*
 * Static bridge to Android that caches the current Unity activity and forwards local notification
 * scheduling and cancellation to a Java plugin class.
 */
using UnityEngine;

public class ArcPlatform_Android
{
    protected static AndroidJavaObject jo = null;

    public static void initJNI()
    {
        // The activity is fetched once; later calls keep the cached object.
        if (jo == null)
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jo = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }

    public static void setNotify(string delay_seconds,string request_code,string title,string content)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.bb.plugin.LocalMessage");
        // All four arguments, including the delay, are passed as strings.
        cls.CallStatic("setAlarm", delay_seconds, request_code, title, content);
    }

    public static void cancelNotify(string request_code, string title, string content)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.bb.plugin.LocalMessage");
        cls.CallStatic("cancelAlarm", request_code, title,content);
    }
}
