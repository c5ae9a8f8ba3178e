// Stand-in for Unibill (in-app billing): PurchasableItem.
public class PurchasableItem
{
	public PurchasableItem(string id, string localizedPriceString)
	{
		Id = id;
		this.localizedPriceString = localizedPriceString;
	}

	public string Id { get; private set; }
	public string localizedPriceString { get; private set; }
}
