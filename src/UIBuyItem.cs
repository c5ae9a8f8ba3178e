/*
 * Buy dialog for an item, with a quantity chooser. Two instances are used, the regular one and the
 * moon one (m_isBuyMoon), reachable as Instance and MoonInstance. show fills in the texts, sets
 * Time.timeScale to 0 and calls justShow, which picks the currency icon, shows balances and colors
 * the price. onClickBuy checks the 99-item cap and the balance. If the balance is enough it hands
 * off to UIBuyConnect with onRefresh as callback; otherwise it opens the moon dialog sized to the
 * shortfall, an SMS gold popup or the store, and hides with m_removeCallback false so the callback
 * is kept.
 */
using UnityEngine;

/// <summary>
/// Bundle of an item, a quantity and an item callback.
/// </summary>
public class BuyState
{
    public DataItem m_item;
    public int m_num;
    public System.Action<DataItem> m_callback;
}

public class UIBuyItem : MonoBehaviour {
    public System.Action<DataItem> m_callBack;
    public UILabel m_name;
    public GameObject m_anchor;
    public UISprite m_icon;
    public UISprite m_coinIcon;
    public UILabel m_moonTotal;
    private DataItem m_item;
    public int m_currentNum;
    public UILabel m_num;
    public UILabel m_skillMoonNum;
    public UILabel m_skillCoinNum;
    public UILabel m_price;
    /// <summary>
    /// Total price for m_item at m_currentNum, read through RealValue and recomputed by refreshText
    /// whenever the quantity changes.
    /// </summary>
    private AntiCheat m_currenPrice;
    public ShowSimpleUIEffect m_tween;
    public GameObject m_moonAnchor;
    public GameObject m_skillAnchor;
    private bool m_isFly;
    public FlyIcon m_flyIcon;
    public UILabel m_des;
    public UILabel m_coinNum;
    public GameObject m_loadingBtn;
    public GameObject m_buyBtn;
    public bool m_isShow;
    static UIBuyItem m_instance;
    public static UIBuyItem Instance { get { return m_instance; } }

    static UIBuyItem m_moonInstance;
    public static UIBuyItem MoonInstance { get { return m_moonInstance; } }
    public bool m_isBuyMoon;

    /// <summary>
    /// Set by onClose and by a purchase that has enough balance; onHide restores Time.timeScale to
    /// 1 only when it is true.
    /// </summary>
    bool m_resumeTime;

    public ShowSimpleUIEffect[] m_playlist;

    BuyState m_savedState = new BuyState();
	// Use this for initialization
	void Awake () {
        if (m_isBuyMoon)
        {
            m_moonInstance = this;
        }
        else
        {
            m_instance = this;
        }
        m_anchor.SetActive(false);
        m_tween.CreateEffect();
        m_currenPrice = new AntiCheat(999999999);
        for (int i = 0; i < m_playlist.Length; i++)
        {
            m_playlist[i].CreateEffect();
        }
	}

    public void setFlyPosition(Transform t)
    {
        m_flyIcon.m_target = t;
        m_isFly = true;
    }

	void OnDestroy()
	{
        // Both static references are cleared whichever of the two instances is destroyed.
        m_instance = null;
        m_moonInstance = null;
	}
    public bool m_isShowBuyCoin;
    public void show(DataItem item, System.Action<DataItem> callback)
    {
        show(item, callback, false);
    }
    /// <summary>
    /// Same as the other show overloads, but starts from the given quantity instead of 1;
    /// openBuyMoon uses it.
    /// </summary>
    public void show(DataItem item, System.Action<DataItem> callback, int currentNum)
    {
        m_callBack = callback;
        m_item = item;
        m_name.text = Localization.Get(item.m_name);
        m_des.text = Localization.Get(item.m_des);
        m_currentNum = currentNum;
        m_icon.spriteName = item.m_texture;
        Time.timeScale = 0;
        m_resumeTime = false;

        m_isShowBuyCoin = true;
        justShow();
    }
    /// <summary>
    /// 0 or 1: whether this dialog has turned the game-area blur on, so justShow turns it on once
    /// and onHide turns it off once.
    /// </summary>
    int blurToLimit = 0;
    public void show(DataItem item, System.Action<DataItem> callback, bool needBlur)
    {
        m_callBack = callback;
        m_item = item;
        m_name.text = Localization.Get(item.m_name);
        m_des.text = Localization.Get(item.m_des);
        m_currentNum = 1;
        m_icon.spriteName = item.m_texture;
        Time.timeScale = 0;
        m_resumeTime = false;

        m_isShowBuyCoin = true;
        justShow();
    }

    
    /// <summary>
    /// Set false when the balance falls short: onHide then keeps m_callBack and the fly setting,
    /// and hide does not reopen the regular dialog, so the purchase can go on after topping up.
    /// </summary>
    public bool m_removeCallback = true;
    public void justShow()
    {
        m_isShow = true;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        // While the skill panel is open, balances appear in the skill layout instead of the moon
        // layout.
        if (UISkill.Instance != null && UISkill.Instance.IsShow)
        {
            m_moonAnchor.SetActive(false);
            m_skillAnchor.SetActive(true);
        }
        else
        {
            m_moonAnchor.SetActive(true);
            m_skillAnchor.SetActive(false);
        }

        for (int i = 0; i < m_playlist.Length; i++)
        {
            m_playlist[i].ShowEffect();
        }

        // A positive moon price means the item is paid in moon coins; otherwise it is paid in
        // gold.
        if (m_item.m_moonPriceSafe.RealValue > 0)
        {
            m_coinIcon.spriteName = "moon";
        }
        else
        {
            m_coinIcon.spriteName = "CoinBig";
        }

        m_coinNum.text = DataManager.Instance.Gold.ToString();
        m_moonTotal.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();

        m_skillCoinNum.text = DataManager.Instance.Gold.ToString();
        m_skillMoonNum.text = m_moonTotal.text;
        refreshText();

        if (blurToLimit == 0)
        {
            CapsApplication.Singleton.BlurGameArea(true);
            blurToLimit = 1;
        }
        m_removeCallback = true;
    }

	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Shows a loading button in place of the buy button while the user sync runs.
        m_loadingBtn.SetActive(LoginManager.Instance.IsInSyncUser);
        m_buyBtn.SetActive(!LoginManager.Instance.IsInSyncUser);
    }

    /// <summary>
    /// Shows the price for the current quantity in red when the balance in the item's currency is
    /// lower, and in white otherwise.
    /// </summary>
    void refreshText()
    {
        m_num.text = m_currentNum.ToString();
        m_currenPrice.RealValue = DataManager.Instance.getItemPrice(m_item, m_currentNum);
        m_price.text = m_currenPrice.RealValue.ToString();
        int total = DataManager.Instance.Gold;
        if (m_item.m_moonPriceSafe.RealValue > 0)
        {
            AntiCheat value = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("moonCoin", value, 0);
            total = value.RealValue;
        }
        Color color = total < m_currenPrice.RealValue ? Color.red : Color.white;
        m_price.color = color;
    }

    /// <summary>
    /// The callback is always called with null first. The moon dialog, when it closes with
    /// m_removeCallback and m_isShowBuyCoin both true, reopens the regular dialog through justShow.
    /// </summary>
    public void hide()
    {
        m_isShow = false;
        if (m_callBack != null)
        {
            m_callBack(null);
        }
        if (m_isBuyMoon && m_removeCallback && m_isShowBuyCoin)
        {
            Instance.justShow();
        }
        m_tween.HideEffect(new UIWindow.WindowEffectFinished(onHide));
        for (int i = 0; i < m_playlist.Length; i++)
        {
            m_playlist[i].HideEffect(null);
        }
    }


    /// <summary>
    /// Picks the moon pack and count that cover need at the lowest total: each pack's count is need
    /// divided by its size, rounded up and capped at 99, and the smallest count times size wins.
    /// Ties keep the earlier pack. For need 25 with packs of 10 and 30, the counts are 3 and 1 and
    /// both totals are 30, so the first pack with count 3 is used.
    /// </summary>
    DataItem computeMoonItem(out int num, int need)
    {
        int[] value = new int[DataManager.Instance.m_allItems.m_moonItems.Count];
        int min = 1000000;
        int minIndex = 0;
        for (int i = 0; i < value.Length; i++)
        {
            DataItem item = DataManager.Instance.m_allItems.m_moonItems[i];
            value[i] = need / item.m_number;
            if (need > item.m_number * value[i])
            {
                value[i]++;
            }
            if (value[i] > 99)
            {
                value[i] = 99;
            }
            int total = item.m_number * value[i];
            if(total >= 0 && total < min)
            {
                min = total;
                minIndex = i;
            }
        }
        num = value[minIndex];
        return DataManager.Instance.m_allItems.m_moonItems[minIndex];
    }

    public void openBuyMoon(int needNum)
    {
        int num = 0;
        DataItem item = computeMoonItem(out num, needNum);
        show(item, null, num);
    }

	/// <summary>
	/// End of the close tween; it clears the callback and fly only when m_removeCallback is set,
	/// and undoes the time freeze and blur that this dialog applied.
	/// </summary>
	public void onHide()
	{
        m_anchor.SetActive(false);
        if (m_removeCallback)
        {
            m_callBack = null;
            m_isFly = false;
        }
        if (m_resumeTime)
        {
            Time.timeScale = 1;
        }
        if (blurToLimit == 1)
        {
            CapsApplication.Singleton.BlurGameArea(false);
            blurToLimit = 0;
        }
	}

    public void onClose()
    {
        m_resumeTime = true;
        hide();
    }
    /// <summary>
    /// onClickAdd and onClickSub keep the quantity between 1 and 99.
    /// </summary>
    public void onClickAdd()
    {
        if (m_currentNum >= 99)
        {
            return;
        }
        m_currentNum++;
        refreshText();
    }

    public void onClickSub()
    {
        if (m_currentNum <= 1)
        {
            return;
        }
        m_currentNum--;
        refreshText();
    }

    /// <summary>
    /// Purchase callback from UIBuyConnect; a failure does nothing here. On success the player's
    /// fail count changes by +1 for ids containing MoonScrap and by -1 otherwise. The item then
    /// goes to the callback, the icon may fly, the data is saved and the dialog hides.
    /// </summary>
    void onRefresh(bool success)
    {
        if (success)
        {
            if (m_item.m_id.Contains("MoonScrap"))
            {
                PlayerModel.mInstance.AdjustFailCount(1);
                
            }
            else
            {
                PlayerModel.mInstance.AdjustFailCount(-1);
            }
            if (m_callBack != null)
            {
                m_callBack(m_item);
            }
            if (m_isFly)
            {
                m_flyIcon.GetComponent<UISprite>().spriteName = m_item.m_texture;
                m_flyIcon.startFly();
            }
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            hide();
        }
    }

    /// <summary>
    /// Continues the purchase through UIBuyConnect with the current item and quantity, in the same
    /// way as a normal buy.
    /// </summary>
    public void onBuyGoldBySms(object[] datas)
    {
        UIBuyConnect.Instance.show(m_item.m_texture, m_item.m_id, m_currentNum, onRefresh);
    }

    public void onClickBuy()
    {
        if (!m_isShow)
        {
            return;
        }
        // Rejects a purchase that would take the owned count above 99, for example 60 owned plus
        // 40 chosen.
        if (m_currentNum + DataManager.Instance.getItemNumber(m_item.m_id) > 99)
        {
            UIPopup.Instance.show("buy_item_number_limit", false, null, null);
            return;
        }
        int total = DataManager.Instance.Gold;
        if (m_item.m_moonPriceSafe.RealValue > 0)
        {
            total = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);
        }
        if (total >= m_currenPrice.RealValue)
        {
            m_resumeTime = true;
            UIBuyConnect.Instance.show(m_item.m_texture, m_item.m_id, m_currentNum, onRefresh);
        }
        else
        {
            m_removeCallback = false;
            if (!m_isBuyMoon && m_item.m_moonPriceSafe.RealValue > 0)
            {
                // The moon dialog is sized to the shortfall: a price of 50 with 20 moon coins
                // opens it for 30.
                MoonInstance.openBuyMoon(m_currenPrice.RealValue - total);
            }
            else
            {
                // Registers justShow and refreshText as global cancel and purchase hooks, so this
                // dialog can be reopened or repriced after gold is bought.
                GlobalVars.OnCancelFunc = new UIWindow.WindowEffectFinished(justShow);
                GlobalVars.OnPurchaseFunc = new UIWindow.WindowEffectFinished(refreshText);
				// Shortfalls of 690 or less use the SMS gold popup when ZalsaRixSDK.IsEnable() is
				// true; anything else opens the store.
				if(ZalsaRixSDK.IsEnable() && m_currenPrice.RealValue - total <= 690)
				{
                    UISmsGold.Callback cb = new UISmsGold.Callback(onBuyGoldBySms);
                    UISmsGold.Instance.show(m_currenPrice.RealValue - total, m_item.m_id, m_currentNum, cb);
				}
				else
				{
		            UIStorePanel.Instance.show();
				}
            }
            hide();
        }
    }
}
