/*
 * Popup offering a gold pack bought by SMS. show picks the cheapest store item with a product id
 * whose gold amount exceeds the given cost, and looks up its SDK price. onClickBuy pays through
 * the SDK, and onFinishBuy grants the gold, doubled on the first charge, then runs the pending
 * callbacks.
 */
using UnityEngine;

public class UISmsGold : MonoBehaviour {
    /// <summary>
    /// Receives the whole array that was passed to show, including itself at index 0.
    /// </summary>
    public delegate void Callback(object[] datas);

    public GameObject m_anchor;
    public ShowSimpleUIEffect m_tween;
    public UISprite m_icon;
    public UILabel m_price;
    public UILabel m_coin;

    public GameObject m_firstCharge;
    public UILabel m_firstChargeNum;
  
    public UILabel m_itemNum;

    private ZalsarixConfig m_buyConfig;
    private DataItem m_iapItem;
    private object[] m_datas;

    public static UISmsGold Instance { get; set; }

    void Awake()
    {
        UISmsGold.Instance = this;
        m_tween.CreateEffect();
        m_anchor.SetActive(false);
    }

    void OnDestroy()
    {
        UISmsGold.Instance = null;
    }

    public void show(int cost, string item, int num, params object[] datas)
    {
        m_anchor.SetActive(true);
        m_tween.ShowEffect();

        // When datas is not empty, its first element must be a Callback. onFinishBuy casts it
        // after a successful buy.
        m_datas = datas;

        DataItem di = DataManager.Instance.getItemById(item);
        m_icon.spriteName = di.m_texture;

        // nMinCoin of -1 means nothing has been found yet. The loop keeps the smallest
        // m_coinPriceSafe above cost, so packs of 60, 300 and 980 with a cost of 100 select 300.
        int nMinCoin = -1;
        DataItem iapItem = null;

        m_itemNum.text = num.ToString();
        // The first-charge badge shows while the saved firstCharge value is 0 or less.
        m_firstCharge.SetActive(SaveDataInJson.Instance.GetInt("firstCharge") <= 0);

        for (int i = 0; i < DataManager.Instance.m_allItems.m_items.Length; i++)
        {
            DataItem ditem = DataManager.Instance.m_allItems.m_items[i];
            if (!string.IsNullOrEmpty(ditem.m_productId) && ditem.m_coinPriceSafe.RealValue > cost)
            {
                if (nMinCoin > 0)
                {
                    if (ditem.m_coinPriceSafe.RealValue < nMinCoin)
                    {
                        nMinCoin = ditem.m_coinPriceSafe.RealValue;
                        iapItem = ditem;
                    }
                }
                else
                {
                    nMinCoin = ditem.m_coinPriceSafe.RealValue;
                    iapItem = ditem;
                }
            }
        }

        m_iapItem = iapItem;

        m_firstChargeNum.text = string.Format(Localization.Get("Shop_first"), m_iapItem.m_coinPriceSafe.RealValue);

        ZalsarixConfig tc = ZalsaRixSDK.Singleton.m_arkToZalsarix[iapItem.m_productId];
        m_price.text = tc.m_price;
        m_coin.text = nMinCoin.ToString();
        m_buyConfig = tc;
    }

    void onFinishBuy(bool result)
    {
        if (result)
        {
            this.hide();
            // The first purchase doubles the gold, so 300 becomes 600. firstCharge is then set to
            // 1, and later buys give the base amount.
            int num = ((SaveDataInJson.Instance.GetInt("firstCharge") <= 0) ? 2 : 1) * m_iapItem.m_coinPriceSafe.RealValue;
            DataManager.Instance.addGold(num);
            DataManager.Instance.addLocalGold(num);
            SaveDataInJson.Instance.SetInt("firstCharge", 1);

            // OnPurchaseFunc runs at most once and is then cleared.
            if (GlobalVars.OnPurchaseFunc != null)
            {
                GlobalVars.OnPurchaseFunc();
                GlobalVars.OnPurchaseFunc = null;
            }

            if (m_datas != null && m_datas.Length > 0)
            {
                Callback fun = (Callback)m_datas[0];
                fun(m_datas);
            }
        }

        // m_datas is cleared for both results, so a callback cannot carry over to a later show.
        m_datas = null;
    }

    public void onClickBuy()
    {
        ZalsaRixSDK.Singleton.Pay(m_buyConfig.m_goodId, ZalsaRixSDK.PayType.SMS, onFinishBuy);
    }

    void doHide()
    {
        m_anchor.SetActive(false);
    }

    /// <summary>
    /// Runs and clears GlobalVars.OnCancelFunc, then deactivates the anchor after the tween.
    /// Because onFinishBuy calls hide, this also happens after a successful buy, before
    /// OnPurchaseFunc.
    /// </summary>
    public void hide()
    {
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }

        m_tween.HideEffect(doHide);
    }
}
