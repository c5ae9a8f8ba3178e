/*
 * Verifies purchases by polling HTTP endpoints on ServerAddress.Host and reports results through
 * GlobalVars flags. StartCheckOrderStatus queries mPayingOrder. On a "has payed" reply whose MD5
 * signature matches, it records the item and starts ConfirmOrder. A successful confirm calls
 * RestoreOrder, which shows the UIBuying window and asks for another uncompleted order for this
 * device, feeding any result back into the check. The cycle ends when that fetch errors or returns
 * "no result", which hides the window. mCheckCount limits check attempts per order to five.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class PayVerification : MonoBehaviour
{	
	private static readonly string IP = ServerAddress.Host;
	/// <summary>
	/// Every endpoint is built from this root when the class is statically initialised.
	/// </summary>
	public static readonly string URL_ROOT = "http://"+IP+"/LJ/";
	
	public static readonly string URL_PAYCALLBACK_LJ = URL_ROOT + "paycallback";
	public static readonly string URL_PAYCALLBACK_Alipay = URL_ROOT + "alipay_notify";
	
	private static readonly string URL_CHECKORDER = URL_ROOT + "checkorder";
	private static readonly string URL_CONFIRMORDER = URL_ROOT + "confirmorder";
	private static readonly string URL_GETORDER = URL_ROOT + "getorder";
	public static PayVerification Singleton = null;
	/// <summary>
	/// Order id being verified. It is set by GetUncompletedOrder or TestPayingSuccess.
	/// </summary>
	public string mPayingOrder { get; set; }

    [HideInInspector]
	public int mCheckCount = 0;

    [HideInInspector]
	public bool mIsRestorOrder = false;
	/// <summary>
	/// Runs the full check flow on a hard-coded order id.
	/// </summary>
	public void TestPayingSuccess()
	{
		mCheckCount = 0;
		mPayingOrder = "238d31a59802cc1334b3783bfbe2f018_635762659553730470";
		StartCoroutine(StartCheckOrderStatus());
	}
	
    void Start()
    {

    }
	
	void Awake()
	{
		// The first instance wins; later ones do not replace it.
		if(Singleton == null) {
			Singleton = this;
		}
	}
	
	public static bool IsEnable()
	{
		return (Singleton != null && Singleton.enabled);
	}
	
	public IEnumerator StartCheckOrderStatus ()
	{
		Debug.Log ("StartCheckOrderStatus("+ mPayingOrder+")");
		// After five attempts the coroutine ends without setting any flag.
		if (mCheckCount < 5) {
			mCheckCount++;
			WWW www = new WWW (URL_CHECKORDER + "?order=" + mPayingOrder);
			yield return www;
			if (www.error == null) {
				// "has retried item" and "no result" mark failure. Any other reply text without
				// "has payed" does nothing.
				if (www.text == "has retried item") {
					onPayFail(www.text);
				}else if (www.text == "no result") {
					onPayFail(www.text);
				} else if (www.text.IndexOf("has payed") > -1) {
				
					//check key
					GlobalVars.PurchaseSuc = true;
					// The reply is comma separated, with the item at index 1 and the signature at
					// index 2.
					string[] s = www.text.Split(',');
					
					
					string item = s[1];
					string sign = s[2];
					// The item is wrapped in fixed salts, hashed, and compared to the server
					// signature case-insensitively.
					string mysign = Utils.Md5("<SIGN_SALT_PREFIX>"+item+"<SIGN_SALT_SUFFIX>");
					if(mysign.ToLower() == sign.ToLower()) {
						GlobalVars.PurchasingItemName = item;
                        // While syncing, the purchase is also recorded in saved JSON data.
                        if (LoginManager.Instance.IsInSyncUser)
                        {
                            Debug.Log("in  sync");
                            SaveDataInJson.Instance.addPurchaseIap(GlobalVars.PurchasingItemName);
                        }
						mCheckCount = 0;
						StartCoroutine(ConfirmOrder(mPayingOrder));
					}else {
						onPayFail(www.text);
					}
				}
			} else {
				// A network error retries after 3 s, and each retry counts toward the five
				// attempts.
				yield return new WaitForSeconds (3f);
				StartCoroutine (StartCheckOrderStatus ());
			}
		}
	}
	
	private IEnumerator ConfirmOrder(string order)
	{
		Debug.Log("ConfirmOrder("+order);
		if (mCheckCount < 5) {
			// Only runs while mCheckCount is below 5. Success moves on to the next uncompleted
			// order; an error retries immediately.
			WWW www = new WWW (URL_CONFIRMORDER + "?order=" + order);
			yield return www;
			if (www.error == null) {
				RestoreOrder();
			} else {
				StartCoroutine (ConfirmOrder (order));
			}
		}
	}
	
	public void RestoreOrder()
	{
		Debug.Log("RestoreOrder()");
		OpenRestoreLoadingUI();
		mIsRestorOrder = true;
		StartCoroutine(GetUncompletedOrder());
	}
	
	public IEnumerator GetUncompletedOrder()
	{
		string id = GetDeviceID();
		WWW www = new WWW(URL_GETORDER+"?id="+id);
		yield return www;
		// Any other body is taken as the next order id, and the count reset gives it five fresh
		// attempts.
		if (www.error == null && www.text != "no result") {
			mCheckCount = 0;
			mPayingOrder = www.text;
			StartCoroutine(StartCheckOrderStatus());
		} else {
			CloseRestoreLoadingUI();
		}
	}
	
	public void CloseRestoreLoadingUI()
	{
		if (mIsRestorOrder) {
			mIsRestorOrder = false;			
		}
		// The window shown by OpenRestoreLoadingUI is hidden here.
		UIWindow window = UIWindowManager.Singleton.GetUIWindow("UIBuying");
		window.HideWindow();
	}
	
	public void OpenRestoreLoadingUI()
	{
		UIWindow w = UIWindowManager.Singleton.GetUIWindow("UIBuying");
		w.ShowWindow();
	}
	
	private void onPayFail(string msg)
	{
		Debug.Log ("onPayFail("+msg+")");
		// Both the cancel and failed flags are raised.
		GlobalVars.PurchaseCancel =true;
		GlobalVars.PurchaseFailed = true;
	}
	
	private string GetDeviceID()
	{
		// The device id keys the lookup of uncompleted orders.
		return SystemInfo.deviceUniqueIdentifier;
	}


	
}
