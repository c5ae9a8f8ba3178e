/*
 * One store item row. setup stores the item and SMS mode, fills the text and discount badge, and
 * calls refreshPrice, which picks the price text from the active payment route. onClick starts a
 * purchase through the first route that applies: SDK pay, no-network dialog, cheat shortcut,
 * verified pay, or a Unibiller purchase. Outcomes are passed on through GlobalVars flags and
 * CapsApplication.m_purchasingItem.
 */
using UnityEngine;

public class UIStoreCell : MonoBehaviour
{
    public UISprite m_icon;
    public UILabel m_name;
    public UILabel m_des;
    public UILabel m_price;
    public UILabel m_discount;
    public UISprite m_discountBg;
    public UILabel m_doubleLabel;
    public UILabel m_moonNum;
    public GameObject m_maxHeart;
    public GameObject m_firstCharge;
    private DataItem m_item;
    private string m_productId;
    private bool m_isSms;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setup(DataItem item, bool isSms)
    {
        m_isSms = isSms;
        m_item = item;
        m_productId = m_item.m_productId;
        m_icon.spriteName = item.m_texture;
        m_name.text = Localization.Get(item.m_name);
        m_des.text = Localization.Get(item.m_des);
        m_moonNum.text = string.Format(Localization.Get("AddMoon"), m_item.m_moonPriceSafe.RealValue);
        refreshPrice();

        if (item.m_discount > 0)
        {
            m_discountBg.gameObject.SetActive(true);
            // A discount above 1 shows the red Popular badge. A value above 0 up to 1 shows the
            // green discount badge. 0 or less hides the badge.
            m_discountBg.spriteName = item.m_discount > 1 ? "RedPiece" : "GreenPiece";
            m_discount.text = Localization.Get(item.m_discount > 1 ? "Shop_Popular" : "Shop_discount");

        }
        else
        {
            m_discountBg.gameObject.SetActive(false);
        }
    }

    public void refreshPrice()
    {
        bool isMaxHeart = false;
        // The first-charge label appears only while the saved firstCharge value is exactly 0.
        if (SaveDataInJson.Instance.GetInt("firstCharge") == 0)
        {
            m_firstCharge.SetActive(true);
            m_doubleLabel.text = string.Format(Localization.Get("Shop_first"), m_item.m_coinPriceSafe.RealValue);
        }
        else
        {
            m_firstCharge.SetActive(false);
        }


        foreach (string id in DataManager.Instance.m_maxHeartItem)
        {
            if (id == m_item.m_id)
            {
                isMaxHeart = true;
                break;
            }
        }

        // Items listed in m_maxHeartItem show the max-heart marker, but not in SMS cells.
        if (isMaxHeart)
            m_maxHeart.SetActive(m_isSms ? false : true);
        else m_maxHeart.SetActive(false);

        // SMS cells, and any cell while the SDK is enabled, use the SDK config price keyed by
        // product id. Verified-pay builds show m_storePriceLJ divided by 100, so 99 shows ￥0.99.
        // Otherwise the Unibiller localized price is used, falling back to m_storePrice divided by
        // 100 when Unibiller has no such item.
        if (m_isSms || ZalsaRixSDK.IsEnable())
        {
            ZalsarixConfig tc = ZalsaRixSDK.Singleton.m_arkToZalsarix[m_item.m_productId];
            m_price.text = tc.m_price;
        }
        else
        {
            if (PayVerification.IsEnable())
            {
                m_price.text = "￥" + (m_item.m_storePriceLJ / 100f).ToString();
            }
            else
            {
                PurchasableItem purchase = Unibiller.GetPurchasableItemById(m_productId);
                if (purchase == null)
                {
                    m_price.text = "$ " + (m_item.m_storePrice / 100f).ToString();
                }
                else
                {
                    m_price.text = purchase.localizedPriceString;
                }
            }
        }
    }

    /// <summary>
    /// Runs directly when LJ is already logged in, or as the login callback. It pays for
    /// GlobalVars.PurchasingItemName, which onClick sets beforehand. A failed login shows the
    /// failure message and hides the buying window that onClick opened.
    /// </summary>
    void ContinueLJPay(bool is_login_success)
    {
        if (is_login_success)
        {
            DataItem item = DataManager.Instance.getItemFromIap(GlobalVars.PurchasingItemName);
            LJSDK.Singleton.simplePay(item.m_storePriceLJ, item.m_coinPriceSafe.RealValue);
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("PurchaseFailed"));
            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();

            UIWindow uiwait = UIWindowManager.Singleton.GetUIWindow("UIBuying");
            uiwait.HideWindow();
        }
    }

    void ContinueAlipay()
    {
        DataItem item = DataManager.Instance.getItemFromIap(GlobalVars.PurchasingItemName);
        AlipaySDK.Singleton.Pay(item.m_storePriceLJ, item.m_coinPriceSafe.RealValue);
    }

    /// <summary>
    /// Callback for SDK pay. Success sets PurchaseSuc and clears GiveMoonByGold. Failure shows the
    /// message box, sets PurchaseFailed and closes the store. Both results store the Unibiller item
    /// on CapsApplication.
    /// </summary>
    void onBuyGood(bool result)
    {
        if (result)
        {
            GlobalVars.PurchaseSuc = true;
            GlobalVars.GiveMoonByGold = false;
            CapsApplication.Singleton.m_purchasingItem = Unibiller.GetPurchasableItemById(m_item.m_productId);
        }
        else
        {
            UIMessageBox mb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            mb.ShowWindow();

            GlobalVars.PurchaseFailed = true;
            CapsApplication.Singleton.m_purchasingItem = Unibiller.GetPurchasableItemById(m_item.m_productId);
            UIStorePanel.Instance.hide();
        }
    }

    public void onClick()
    {
        // GiveMoonByGold is set before any route runs. onBuyGood clears it only on success.
        GlobalVars.GiveMoonByGold = true;

        if (ZalsaRixSDK.IsEnable())
        {
            ZalsaRixSDK.Singleton.Pay(this.m_item.m_productId, this.m_isSms ? ZalsaRixSDK.PayType.SMS : ZalsaRixSDK.PayType.Chanel, onBuyGood);
            return;
        }

        // The SDK route returns before this check, so the no-network dialog applies only to the
        // other routes.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIBuyConnect.Instance.show(string.Empty, string.Empty, 0, null, 0, false);
            return;
        }

        // These globals are read later by the LJ and Alipay continuations and by the analytics
        // event.
        GlobalVars.PurchasingItemName = m_item.m_productId;
        GlobalVars.PurchasingItemPrice = m_item.m_storePrice;

        UIWindow uiwait = UIWindowManager.Singleton.GetUIWindow("UIBuying");
        uiwait.ShowWindow();

        if (CapsConfig.EnableGA)
            GA.API.Design.NewEvent("WantToPurchase", (float)GlobalVars.PurchasingItemPrice);
        // The cheat path marks success without paying and returns with the buying window still
        // shown.
        if (CheatManager.Instance.CheatPurchase)
        {
            GlobalVars.PurchaseSuc = true;
            CapsApplication.Singleton.m_purchasingItem = Unibiller.GetPurchasableItemById(m_item.m_productId);
            return;
        }

        // In verified-pay builds Alipay takes priority over LJ. The method returns here whichever
        // branch runs.
        if (PayVerification.IsEnable())
        {
            if (AlipaySDK.IsEnable())
            {
                ContinueAlipay();
            }
            else if (LJSDK.IsEnable())
            {
                if (LJSDK.IsLogin)
                {
                    ContinueLJPay(true);
                }
                else if (PayVerification.IsEnable() && !LJSDK.IsLogin)
                {
                    LJSDK.Singleton.OnLoginCallback = ContinueLJPay;
                    LJSDK.Singleton.Login("");
                }
            }

            return;
        }

        // The default route starts the Unibiller purchase and hides the buying window immediately.
        Unibiller.initiatePurchase(m_productId);
        uiwait.HideWindow();
    }
}
