/*
 * Builds and drives an inventory or shop panel. show reads the moon coin balance, rebuilds one
 * cell per unlocked entry in m_showItems and blurs the game area. Cells call back into onClick or
 * onClickMoonScrap, which open the buy window. After a purchase, refreshNum re-reads every count
 * and pulses the bought cell. m_isShow keeps hide's side effects from running twice and tells
 * onTweenOver whether the panel was reopened during the hide tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInventory : MonoBehaviour
{
    static UIInventory m_instance;
    public GameObject m_prefab;
	public GameObject m_prefabMoonScrap;
	public GameObject m_MoonScrapPos;
    public UIGrid m_grid;
    public ShowSimpleUIEffect m_tween;
    public Transform m_gridAnchor;
    public GameObject m_dragTran;
    public UILabel m_MoonScrapNum;
	public ShowSimpleUIEffect m_moonTween;
    public string[] m_showItems;

    public GameObject m_hideObj;


    /// <summary>
    /// onClose invokes this delegate at most once and then clears it.
    /// </summary>
    public System.Action m_closeCallback;


    List<UIItemCell> m_cells = new List<UIItemCell>();
    public static UIInventory Instance
    {
        get { return m_instance; }
    }




    public bool m_isShow;

	void Awake ()
	{
        m_instance = this;
        m_isShow = false;
        m_tween.CreateEffect();
		m_moonTween.CreateEffect();
	}



    void OnDestroy()
    {
        m_instance = null;
        // Each cell's click delegate is dropped so no cell keeps calling back into this panel.
        foreach (UIItemCell c in m_cells)
        {
            c.m_click = null;
        }
    }

	void Start () 
    {
        m_hideObj.SetActive(false);
	}

    public void onTweenOver()
    {
        // If show ran again before the hide tween ended, m_isShow is true and m_hideObj stays
        // active.
        if (!m_isShow)
        {
            m_hideObj.SetActive(false);
        }
    }

    public void refreshNum(DataItem it)
    {
		// The balance is read into an AntiCheat holder with 0 as the default and shown as its
		// RealValue.
		AntiCheat moonCoin = new AntiCheat(0);
		SaveDataInJson.Instance.readAntiCheat("moonCoin",moonCoin,0);
		m_MoonScrapNum.text = moonCoin.RealValue.ToString();
        for (int i = 0; i < m_cells.Count; i++)
        {
            m_cells[i].refreshNum();
            // The match is by reference, so only the cell holding this exact DataItem instance
            // plays its scale pulse.
            if (m_cells[i].Data == it)
            {
                m_cells[i].playScale();
            }
        }
    }

	// Update is called once per frame
	void Update ()
	{    
	}

    public void show()
    {
		 AntiCheat moonCoin = new AntiCheat(0);
		SaveDataInJson.Instance.readAntiCheat("moonCoin",moonCoin,0);
		m_MoonScrapNum.text = moonCoin.RealValue.ToString();
        m_isShow = true;
        m_hideObj.SetActive(true);
        m_tween.ShowEffect();
		m_moonTween.ShowEffect();
        // createList must run before the loop below so the cells being refreshed are the new ones.
        createList();
        CapsApplication.Singleton.BlurGameArea(true);
		for (int i = 0;i < m_cells.Count;i++)
		{
			m_cells[i].loadTexture();
			m_cells[i].refreshNum();
		}
    }

    public void onClose()
    {
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }
        hide();
    }


    public void hide()
    {
        if (m_isShow)
        {
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
            CapsApplication.Singleton.BlurGameArea(false);
            m_isShow = false;
            m_tween.HideEffect(onTweenOver);
			m_moonTween.HideEffect(null);
        }
    }

    public void createList()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            // The old cells are destroyed and the list is cleared, so each show starts from an
            // empty grid.
            Destroy(m_cells[i].gameObject);
        }

        m_cells.Clear();
        for (int i = 0; i < m_showItems.Length; i++)
        {
            DataItem it = DataManager.Instance.getItemById(m_showItems[i]);
            // An item is skipped unless it is unlocked at the highest available stage index,
            // AvailabeStageCount - 1.
            if (!DataManager.Instance.m_toturialDB.isUnlock(it.m_id, GlobalVars.AvailabeStageCount - 1))
            {
                continue;
            }


            GameObject newObj;
			// The four moon scrap ids use their own prefab and, below, their own click handler.
			if(it.m_id == "MoonScrap_100" || it.m_id == "MoonScrap_1000" || it.m_id == "MoonScrap_5000" || it.m_id == "MoonScrap_10000")
			{
				newObj = NGUITools.AddChild(m_grid.gameObject, m_prefabMoonScrap);
			}
			else
			{
				newObj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
			}
            UIItemCell c = newObj.GetComponent<UIItemCell>();
			
            c.setup(it);
			if(it.m_id == "MoonScrap_100" || it.m_id == "MoonScrap_1000" || it.m_id == "MoonScrap_5000" || it.m_id == "MoonScrap_10000")
			{
				c.m_click = this.onClickMoonScrap;
			}
			else
			{
				c.m_click = this.onClick;
			}
            // Drag events on a cell are forwarded to m_dragTran, so dragging a cell moves the
            // list.
            c.m_drag.target = m_dragTran;
            m_cells.Add(c);
        }
        // The grid lays out the new children on its next update.
        m_grid.repositionNow = true;

	
    }

    public void onClick(UIItemCell item)
    {
        // At 99 or more of an item, a limit popup appears instead of the buy window.
        if (DataManager.Instance.getItemNumber(item.Data.m_id) >= 99)
        {
            UIPopup.Instance.show(Localization.Get("item_number_limit"), false);
        }
        else
        {
            UIBuyItem.Instance.show(item.Data, onBuyItem);
            UIBuyItem.Instance.setFlyPosition(item.m_texture.transform);

        }

    }

    void onBuyItem(DataItem dt)
    {
        // A null item skips the ban tip check but still refreshes every count.
        if (dt != null)
        {
            if (dt.m_purchaseEnum == PurchasedItem.ItemInGame_HammerBig)
            {
                DataManager.Instance.addBanTip(8);
            }
        }
        refreshNum(dt);
    }
    
	public void onClickMoonScrap(UIItemCell item)
	{
        // For moon scrap, refreshNum is the purchase callback and the fly effect targets the moon
        // scrap counter, not the cell's icon.
        UIBuyItem.Instance.show(item.Data, refreshNum);
        UIBuyItem.Instance.setFlyPosition(m_MoonScrapPos.transform);
	}

}
