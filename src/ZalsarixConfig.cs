/*
 * Serializable holder for a product id, goods id and string price.
 */
using System;

[Serializable]
public class ZalsarixConfig
{
    public string m_productId;
    public string m_goodId;
    public string m_price;
}
