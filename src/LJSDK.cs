/*
 * Bridges Unity to the current Android activity: each outgoing call fetches
 * UnityPlayer.currentActivity and invokes a Java method of the same purpose by name, and private
 * string-argument handlers such as onLoginSuccess and onPaySuccess take the results back. The
 * static isLogin flag joins the two directions, because it is set by onLoginSuccess, cleared by
 * onLogout, and gates pay, charge and Logout. A purchase runs through simplePay, which records a
 * new order on PayVerification and passes it to pay; onPaySuccess then starts PayVerification's
 * order-status check. Update turns each Escape press into a single exit request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LJSDK : MonoBehaviour
{

    /// <summary>
    /// The trailing slash lets endpoint names be appended directly, so URL_LOGIN becomes
    /// ServerAddress.Url + "/LJ/login".
    /// </summary>
    private static readonly string URL_LJ_ROOT = ServerAddress.Url + "/LJ/";

	private static readonly string URL_LOGIN = URL_LJ_ROOT + "login";

    /// <summary>
    /// Set on Escape key-down and cleared on key-up, so holding Escape asks for exit only once per
    /// press.
    /// </summary>
    private static bool isExit;
    public static LJSDK Singleton = null;

	/// <summary>
	/// Becomes true only in onLoginSuccess and false only in onLogout; onLoginFailed and Logout
	/// leave it unchanged.
	/// </summary>
	private static bool isLogin=false;

	public static bool IsLogin
	{
		get
		{
			return isLogin;
		}
	}

    /// <summary>
    /// Gets true from onLoginSuccess and false from onLoginFailed; stays null-safe because both
    /// check before calling.
    /// </summary>
    public Action<bool> OnLoginCallback;

    /// <summary>
    /// The first LJSDK to wake becomes Singleton, and later instances leave it unchanged.
    /// </summary>
    void Awake()
    {
        if (Singleton == null)
        {
            Singleton = this;
        }
    }

	/// <summary>
	/// Not gated by isLogin, so it can be called again while already logged in.
	/// </summary>
	public void Login(string customparams)
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            ajo.Call("Login",customparams);
        }
    }

	/// <summary>
	/// When not logged in, a localized message box asks the player to log in instead of calling
	/// Java.
	/// </summary>
	private void charge(string itemName, int unitPrice, int defaultCount, string callBackInfo, string callBackUrl)
	{
        if (isLogin)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                ajo.Call("charge", itemName, unitPrice, defaultCount, callBackInfo, callBackUrl);
            }
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("please_login_first"));
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
        }
	}

    /// <summary>
    /// Clears the restore flag and stores a fresh order id before paying, so the later status check
    /// follows this order.
    /// </summary>
    public void simplePay(int total, int count)
    {
        PayVerification.Singleton.mIsRestorOrder = false;
        PayVerification.Singleton.mPayingOrder = GenOrderID();
        // Callback info packs order id, current gold and item name, and the server callback goes
        // to URL_LJ_ROOT + "paycallback".
        Singleton.pay(total, "金币", count, GenCallbackInfo(PayVerification.Singleton.mPayingOrder, DataManager.Instance.Gold.ToString(), GlobalVars.PurchasingItemName), URL_LJ_ROOT + "paycallback");
    }

	/// <summary>
	/// Does nothing when not logged in, with no message and no failure callback.
	/// </summary>
	public void pay(int total, string unitName, int count, string callbackInfo, string callbackUrl)
    {
        if (isLogin)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                ajo.Call("pay", total, unitName, count, callbackInfo, callbackUrl);
            }
        }
    }

    /// <summary>
    /// isLogin is not cleared here; it waits for the onLogout handler.
    /// </summary>
    public void Logout(string customparams)
    {
        if (isLogin)
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                ajo.Call("Logout", customparams);
            }
        }
    }

	public void setExtData(string id,string roleId,string roleName,int roleLevel,int zoneId,string zoneName,int balance,int vip,string partyName)
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
			ajo.Call("setExtData", id, roleId, roleName, roleLevel, zoneId, zoneName, balance, vip, partyName);
        }
    }


    /// <summary>
    /// isLogin is set before the JSON is parsed, so it is already true if any field read below
    /// throws.
    /// </summary>
    void onLoginSuccess(string msg)
    {
        Debug.Log("onLoginSuccess" + msg);
        isLogin = true;

        JsonData jd = JsonMapper.ToObject(msg);

        var username = (string)jd["username"];//string类型
        var uid = (string)jd["uid"];
        var channelid = (string)jd["channelid"];
        var productcode = (string)jd["productcode"];
        var token = (string)jd["token"];
        var channeluid = (string)jd["channeluid"];
        var customparams = (string)jd["customparams"];
        var channellabel = (string)jd["channellabel"];

        Debug.Log(" username:" + username +
            " uid:" + uid +
            " channelid:" + channelid +
            " productcode:" + productcode +
            " channeluid:" + channeluid +
            " customparams:" + customparams +
            " channellabel:" + channellabel);

        // 更新渠道登录状态
        Utils.SetPlayerPerfs("ChannelLogined", 1);
        // 返回登录成功
        if (OnLoginCallback != null)
        {
            // Runs after ChannelLogined is stored as 1, so listeners see the saved state.
            OnLoginCallback(true);
        }
    }

    /// <summary>
    /// Sends uid and token as query parameters and waits for the response before it reads the
    /// result.
    /// </summary>
    IEnumerator CheckLogin(string uid, string token)
    {
        WWW www = new WWW(URL_LOGIN + "?uid=" + uid + "&token=" + token);
        yield return www;

        if (www.error == null)
        {
            // Only a body of exactly "success" counts as passed; any other text shows the failure
            // message.
            bool is_login = www.text == "success";
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get(is_login ? "Loginchecksuccess" : "logincheckfail"));
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
        }
        else
        {
            // A transport error is handled as a logout, unlike a failed check, which only shows a
            // message.
            Singleton.Logout("logout");
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("NetworkError"));
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
        }
    }

    /// <summary>
    /// Shows a message, stores ChannelLogined as 0 and reports false, without touching isLogin.
    /// </summary>
    void onLoginFailed(string msg)
    {
        Debug.Log("onLoginFailed" + msg);

        JsonData jd = JsonMapper.ToObject(msg);

        var failtips = (string)jd["failtips"];
        var customparams = (string)jd["customparams"];

        Debug.Log(msg +
            " failtips:" + failtips +
            " customparmas:" + customparams);
        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("Login360Failure"));
        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
        // 更新渠道登录状态
        Utils.SetPlayerPerfs("ChannelLogined", 0);
        // 返回登录失败
        if (OnLoginCallback != null)
        {
            OnLoginCallback(false);
        }
    }

    void onLogout(string msg)
    {
        Debug.Log("onLogout" + msg);
        isLogin = false;
    }

    /// <summary>
    /// Resets the retry counter before starting the coroutine, so each successful payment gets a
    /// full round of status checks.
    /// </summary>
    void onPaySuccess(string msg)
    {
        PayVerification.Singleton.mCheckCount = 0;
        StartCoroutine(PayVerification.Singleton.StartCheckOrderStatus());
    }

    /// <summary>
    /// Sets a fixed order id and runs the success path without going through Java.
    /// </summary>
    public void TestPaySuccess()
    {
        PayVerification.Singleton.mPayingOrder = "28ac98e7598cfcb096c846cd12dcdbc0_635757366102982530";
        onPaySuccess(string.Empty);
    }

    /// <summary>
    /// Marks the purchase as both cancelled and failed.
    /// </summary>
    void onPayFail(string msg)
    {
        Debug.Log("onPayFail=" + msg);
        GlobalVars.PurchaseCancel = true;
        GlobalVars.PurchaseFailed = true;
    }

    /// <summary>
    /// Sends three setExtData events with fixed role values, and each one draws its own zone id
    /// from 1 to 999, since Random.Range excludes its int maximum.
    /// </summary>
    void afterSuccess(string msg)
    {
        Debug.Log("afterSuccess=" + msg);
		Singleton.setExtData("enterServer", "10000001", "testrole", 24, UnityEngine.Random.Range(1,1000), "testzone", 88, 2, "testparty");
		Singleton.setExtData("createRole", "10000001", "testrole", 24, UnityEngine.Random.Range(1,1000), "testzone", 88, 2, "testparty");
		Singleton.setExtData("levelUp", "10000001", "testrole", 24, UnityEngine.Random.Range(1,1000), "testzone", 88, 2, "testparty");
    }

    void afterFailed(string msg)
    {
        Debug.Log("afterFailed=" + msg);
    }

    /// <summary>
    /// Returns the string from the Java call, or the empty default if the call gives nothing back.
    /// </summary>
    public string getChannelLabel()
    {
        Debug.Log("getChannelLabel()");
        string label = string.Empty;
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            label = ajo.Call<string>("getChannelLabel");
        }
        return label;
    }

    public void exit()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            ajo.Call("exit");
        }
    }

    public void releaseResource()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            ajo.Call("releaseResource");
        }
    }

    public void showAndroidToast(string info)
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            ajo.Call("showToast", info);
        }
    }

    public string getManifestData(string name)
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            string value = ajo.Call<string>("getMainifestMetaData", name);
            MonoBehaviour.print("The key is:" + name + " The value is:" + value);
            return value;
        }
    }

    /// <summary>
    /// Both exit handlers end in releaseResource, whichever path the Java side reports.
    /// </summary>
    void onNo3rdExiterProvide(string msg)
    {
        Debug.Log("onExitListeningProvid" + msg);
        Singleton.releaseResource();
    }

    void onExit(string msg)
    {
        Debug.Log("onExitListeningExit" + msg);
        Singleton.releaseResource(); 
    }

    /// <summary>
    /// Key-down and key-up are checked in the same frame pass, so a quick press still sends exit
    /// once.
    /// </summary>
    void Update()
    {
        if (!isExit && Input.GetKeyDown(KeyCode.Escape))
        {
            isExit = true;
            Singleton.exit();
        }

        if(Input.GetKeyUp(KeyCode.Escape))
        { 
            isExit = false; 
        }
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// For example, ("abc_1", "500", "gem") gives "abc_1,500,gem"; a comma inside an argument would
    /// add a field.
    /// </summary>
    private string GenCallbackInfo(string order_id, string current_coin, string item)
    {
        string callback_info = order_id + "," + current_coin + "," + item;
        return callback_info;
    }

    /// <summary>
    /// Device id plus UTC ticks, for example "&lt;device&gt;_638000000000000000", so orders from
    /// one device differ by creation time.
    /// </summary>
    private string GenOrderID()
    {
        return SystemInfo.deviceUniqueIdentifier + "_" + System.DateTime.UtcNow.Ticks;
    }

    /// <summary>
    /// False when no instance has woken yet or when the singleton component is disabled.
    /// </summary>
    public static bool IsEnable()
    {
        return LJSDK.Singleton != null && LJSDK.Singleton.enabled;
    }
}
public class LJData
{
    /// <summary>
    /// Starts empty; no shown code assigns it.
    /// </summary>
    public static string UserUID = string.Empty;
}
