/*
 * One row of the inventory grid. setup fills the name, price with currency icon, sprite, owned
 * count and discount badge from a DataItem. onClick forwards to the m_click delegate that the
 * owning panel assigns.
 */
using UnityEngine;

public class UIItemCell : MonoBehaviour
{
    public UISprite m_texture;
    public UILabel m_name;
    public UILabel m_price;
  
    public UINumWithBg m_number;
    public UIForwardEvents m_drag;
    public GameObject m_discount;
    public UILabel m_discountNum;
    public TweenScale m_scaleTween;
    public UISprite m_coinIcon;
    DataItem m_item;

    public DataItem Data
    {
        get
        {
            return m_item;
        }
    }

    public System.Action<UIItemCell> m_click;
	// Use this for initialization
    public void setup(DataItem item)
    {
        m_item = item;
        // The moon price wins when positive; at zero or below, the coin price and coin icon are
        // used.
        int price = m_item.m_moonPriceSafe.RealValue;
        if (price <= 0)
        {
            m_coinIcon.spriteName = "CoinBig";
            price = m_item.m_coinPriceSafe.RealValue;
        }
        else
        {
            m_coinIcon.spriteName = "moon";
        }
        m_name.text = Localization.Get(item.m_name);
        m_price.text = price.ToString();
        loadTexture();
        refreshNum();
        // A discount of 1.0 or more hides the badge.
        m_discount.SetActive(m_item.m_discount < 1.0f);
        if (m_item.m_discount < 1.0f)
        {
            // The badge shows the reduction as a percent: a discount of 0.75 gives RoundToInt(25)
            // and shows "25%".
            m_discountNum.text = Mathf.RoundToInt((1.0f - m_item.m_discount) * 100) + "%";
        }
    }

    public void playScale()
    {
        m_scaleTween.ResetToBeginning();
        // The tween restarts from its beginning so repeated purchases each replay the full pulse.
        m_scaleTween.Play(true);
    }

    public void loadTexture()
    {
        m_texture.spriteName = m_item.m_texture;
    }

    public void refreshNum()
    {
        m_number.setNum(DataManager.Instance.getItemNumber(m_item.m_id));
    }

	void Start () 
	{
		
	}

    public void onClick()
    {
        if (m_click != null)
        {
            m_click(this);
        }
    }

	// Update is called once per frame
	void Update () 
	{
        
	}
}
