/*
 * Starts an Alipay purchase from Unity. Pay stores a new order ID on PayVerification, converts a
 * price in hundredths to a decimal string and builds a callback string, then a coroutine asks the
 * game server to sign those fields and passes them to an Android Java plugin. On success, the
 * public handlers start PayVerification's order-status polling; on failure or timeout, they set
 * the global cancel and failed flags.
 */
using UnityEngine;
using System.Collections;

public class AlipaySDK : MonoBehaviour {


	public static bool is_notified = false;
	
	private string Debug_price = string.Empty;
	private string debug_order = string.Empty;
	private string debug_item = string.Empty;
	private string debug_url = string.Empty;
	private string debug_callbackinfo = string.Empty;


	public static AlipaySDK Singleton = null;

	public string SIGN_URL {
				get { 
						return ServerAddress.Url + "/LJ/alipay_sign";
			}
	}
	
	void Awake ()
	{
		// Only the first instance becomes Singleton; later instances leave it unchanged.
		if (Singleton == null) {
			Singleton = this;		
		}
	
	}

	void Start ()
	{

	}

	public static bool IsEnable ()
	{
		return Singleton != null && Singleton.enabled;
	}


	public void Pay (int total, int count)
	{

		PayVerification.Singleton.mIsRestorOrder = false;
		PayVerification.Singleton.mPayingOrder = GenOrderID ();


		// The total is in hundredths, so 600 becomes "6" and 150 becomes "1.5".
		Debug_price = ((float)total * 0.01).ToString ();


		debug_url = ServerAddress.Url + "/LJ/alipay_notify";
		
		
		debug_callbackinfo = GenCallbackInfo (PayVerification.Singleton.mPayingOrder, DataManager.Instance.Gold.ToString (), GlobalVars.PurchasingItemName);
	
		StartCoroutine (CallPayInterface (SIGN_URL, count + "金币", "游戏内购", Debug_price, debug_callbackinfo, debug_url));
	}
	
	IEnumerator CallPayInterface (string sign_url, string subject, string body, string price, string callback_info, string notify_url)
	{
		string url = sign_url + "?subject=" + subject + "&body=" + body + "&price=" + price + "&callback_info=" + callback_info + "&notify_url=" + notify_url;
		print ("url:" + url);
		WWW sign_request = new WWW (sign_url + "?subject=" + subject + "&body=" + body + "&price=" + price + "&callback_info=" + callback_info + "&notify_url=" + notify_url);
		yield return sign_request;
		
		// If signing fails, the failed flags are set at once and the message box appears one
		// second later.
		if (sign_request.error == null) {
			
			string sign = sign_request.text;
			print ("sign=" + sign);
			
			try {
				AndroidJavaClass jo = new AndroidJavaClass ("com.alipay.sdk.pay.AliPayUnityPlugIn");
				jo.CallStatic ("Pay", subject, body, price, callback_info, notify_url, sign);
			} catch (System.Exception e) {
				
				Debug.Log (e.ToString ());				
				OnAlipayPayFail ();
			}
			
		} else {		
			
			OnAlipayPayFail ();
			Timer.AddDelayFunc (1.0f, () => {
				UIWindowManager.Singleton.GetUIWindow<UIMessageBox> ().SetString ("sign error!");
			});				
		}
	}
	
	string GenCallbackInfo (string order_id, string current_coin, string item)
	{
		string TOKEN = "_";
		
		string[] pids = item.Split ('.');
		// Takes the last dot-separated segment, so "a.b.coins" gives "coins".
		string pid_=  pids[pids.Length-1];
		string s = order_id + TOKEN + current_coin + TOKEN + item;
		// Above 64 characters, this keeps only the order ID and that segment, which may still
		// exceed 64.
		if (s.Length > 64) {
			s = order_id + TOKEN + pid_;
		}
		return s;
	}

	string GenOrderID ()
	{
		// Device identifier plus current UTC ticks, so repeated purchases on one device get
		// different IDs.
		return SystemInfo.deviceUniqueIdentifier + "_" + System.DateTime.UtcNow.Ticks;
	}

	public void OnAlipayPaySuccess ()
	{
		print ("OnAlipayPyaSuccess()");
	
		// Resets the check counter before polling starts.
		PayVerification.Singleton.mCheckCount = 0;
		
		StartCoroutine (PayVerification.Singleton.StartCheckOrderStatus ());
		
	}
	
	public void OnAlipayPayOvertime ()
	{
		print ("OnAlipayPayOvertime()");
		GlobalVars.PurchaseCancel = true;
		GlobalVars.PurchaseFailed = true;
	}
	
	
	public void OnAlipayPayFail ()
	{
		print ("OnAlipayPayFail()");
		GlobalVars.PurchaseCancel = true;
		GlobalVars.PurchaseFailed = true;
	}
	
}
