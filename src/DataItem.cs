/*
 * Describes a store item filled by serialization; init must run before the Safe price fields are
 * used, because it wraps the serialized coin and moon prices in AntiCheat values.
 */
using System;
using UnityEngine;

[Serializable]
public class DataItem
{
	public string m_id;
	public string m_name;
	public string m_texture;
	public string m_des;

	[SerializeField]
	private int m_coinPrice = 100;
	[SerializeField]
	private int m_moonPrice;
	public string m_productId;
	public int m_storePrice;
	public int m_storePriceLJ;
	public float m_discount = 1f;
	public int m_number;
	public AntiCheat m_coinPriceSafe;
	public AntiCheat m_moonPriceSafe;

	public PurchasedItem m_purchaseEnum;

	public void init()
	{
		m_coinPriceSafe = new AntiCheat(999999, 200);
		m_coinPriceSafe.RealValue = m_coinPrice;

		m_moonPriceSafe = new AntiCheat(999999, 100);
		m_moonPriceSafe.RealValue = m_moonPrice;
	}
}
