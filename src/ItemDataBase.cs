/*
 * Holds the item table; init must run before any lookup, and it builds m_dict by item id, collects
 * the items whose purchase enum is Item_MoonScrap and initialises each gold key entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataBase : ScriptableObject
{
    public DataItem[] m_items;
    public DataItem[] m_goldKey;
    public Dictionary<string, DataItem> m_dict;
    [System.NonSerialized]
    public List<DataItem> m_moonItems = new List<DataItem>();

	public void init()
    {
        m_dict = new Dictionary<string, DataItem>();
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i].init();
            // Dictionary.Add throws on a repeated id, so ids must be unique.
            m_dict.Add(m_items[i].m_id, m_items[i]);
            if (m_items[i].m_purchaseEnum == PurchasedItem.Item_MoonScrap)
            {
                m_moonItems.Add(m_items[i]);
            }
        }
        for (int i = 0; i < m_goldKey.Length; i++)
        {
            m_goldKey[i].init();
        }
    }

	


}
