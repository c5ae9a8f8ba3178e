/*
 * Payment component that, on Awake, becomes the static singleton if none exists and indexes
 * m_configs by product id and by goods id. Pay resolves an id through either index, shows the
 * UIBuying window, stores the callback and starts billing through a Java class. OnTianhuiPayResult
 * turns the returned status string into a call to OnPayResult, which hides that window, shows a
 * localized message, runs the callback and logs a business event. IsEnable tells other code, such
 * as achievement setup, whether this component is live.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 包含游戏支付相关
/// </summary>
public class ZalsaRixSDK : MonoBehaviour
{
    public ZalsarixConfig[] m_configs;
    public bool TestPaySuccess = true;
    /// <summary>
    /// Configs with an empty product id are left out of this index.
    /// </summary>
    public Dictionary<string, ZalsarixConfig> m_arkToZalsarix = new Dictionary<string, ZalsarixConfig>();
    /// <summary>
    /// Every config is indexed by goods id; a repeated goods id keeps the last one.
    /// </summary>
    public Dictionary<string, ZalsarixConfig> m_zalsaRixToArk = new Dictionary<string, ZalsarixConfig>();
    public static ZalsaRixSDK Singleton = null;
    private String mGoodsId = "0";
    private string status = string.Empty;
    /// <summary>
    /// 支付回调函数，成功返回true,失败返回false
    /// </summary>
    public                              delegate void PayCallback(bool result);
    public PayCallback                  mCallback;

    public enum PayType
    {
        SMS,
        Chanel
    };

    private ZalsarixConfig mItemConf;

    private void Awake()
    {
        if (Singleton == null)
            Singleton = this;

        for (int i = 0; i < m_configs.Length; i++)
        {
            if (!string.IsNullOrEmpty(m_configs[i].m_productId))
            {
                m_arkToZalsarix[m_configs[i].m_productId] = m_configs[i];
            }
            m_zalsaRixToArk[m_configs[i].m_goodId] = m_configs[i];
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnGUI()
    {
    }

    public AndroidJavaClass GetTHClass()
    {
        return new AndroidJavaClass("com.garsatro.bloomblast.ZalsarixPayForFF");
    }

    public static bool IsEnable()
    {
        return Singleton != null && Singleton.enabled;
    }

    /// <summary>
    /// Pay the specified goods_id, type and callback.
    /// 游戏支付
    /// 查看天幻 Zalsarix_pay_1.9.0.pdf
    /// </summary>
    /// <param name="goods_id">Goods_id.</param>
    /// <param name="pay_type">ZalsarixSDK.PayType.SMS consume sms point chip / ZalsarixSDK.PayType.Chanel QRcode</param>
    /// <param name="fun">called with true on success, false on failure</param>
    public void Pay(string goods_id, PayType pay_type, PayCallback fun)
    {
        mGoodsId = goods_id;
        // goods_id is tried as a product id first, then as a goods id; if neither matches, the
        // indexer throws KeyNotFoundException.
        if (!m_arkToZalsarix.TryGetValue(goods_id, out mItemConf))
        {
            mItemConf = m_zalsaRixToArk[goods_id];
        }
        UIWindow mUIBuying = UIWindowManager.Singleton.GetUIWindow("UIBuying");
        if (mUIBuying == null)
        {
            mUIBuying = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBuying", UIWindowManager.Anchor.Center, false, true);
        }
        mUIBuying.ShowWindow();
        mCallback = fun;
        // Billing gets the config's goods id parsed as an int, and the pay type as its ordinal, 0
        // for SMS and 1 for Chanel.
        GetTHClass().CallStatic("DoBilling", int.Parse(mItemConf.m_goodId), (int)pay_type);
    }

    /// <summary>
    /// Exactly "success" reports success, a string starting with "fail" reports failure, and any
    /// other string reports nothing. The reset of mItemConf and mGoodsId must come after
    /// OnPayResult, which reads mGoodsId for the analytics event.
    /// </summary>
    public void OnTianhuiPayResult(string log)
    {

        status = log;
        if (log == "success")
        {
            OnPayResult(true);
        }
        else if (log.Substring(0,4) == "fail")
        {
            OnPayResult(false);
        }
        mItemConf = null;
        mGoodsId = "0";
    }

    public void OnPayResult(bool is_success)
    {
        // An exception in any step below is logged and swallowed, so the later steps, such as the
        // callback or the analytics event, are skipped without the error reaching the caller.
        try
        {
            Debug.Log("1");
            UIWindow buyw = UIWindowManager.Singleton.GetUIWindow("UIBuying");
            buyw.HideWindow();
            Debug.Log("2");
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get(is_success ? "PurchaseSucceed" : "PurchaseFailed"));
            Debug.Log("3");
            if (mCallback != null)
            {
                Debug.Log("4");
                mCallback(is_success);
                Debug.Log("5");
            }

            //ga
            if (!m_arkToZalsarix.TryGetValue(mGoodsId, out mItemConf))
            {
                mItemConf = m_zalsaRixToArk[mGoodsId];
            }
            // The event is tagged with the item's product id and recorded as 1 USD.
            GA.API.Business.NewEvent("PurchaseByMessage:" + mItemConf.m_productId, "USD", 1);
            Debug.Log("6");
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public ZalsarixConfig GetGoodesByGoodsId(string goods_id)
    {
        return m_zalsaRixToArk[goods_id];
    }

    /// <summary>
    /// 应用退出
    /// </summary>
    public void QuitApplication()
    {
        GetTHClass().CallStatic("exitGame");
    }

    /// <summary>
    /// Determines whether store other pay way function is open.
    /// 功能配置
    /// 查看天幻 Zalsarix_pay_1.9.0.pdf
    /// <param name="function_name">Function_name</param>
    /// default(false_关闭，true_打开)
    /// store_other_pay_way: 渠道支付是否打开，是否需要显示渠道支付
    /// </summary>
    public bool IsFunctionOpen(string function_name)
    {
        // Both branches return false, so every function name reports closed.
        if (function_name == "store_other_pay_way")
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Sets the function open.
    /// "true",  "false"
    /// </summary>
    /// <param name="open_or_close">Open or close.</param>
    public void SetFunctionOpen(string open_or_close)
    {
    }
}
