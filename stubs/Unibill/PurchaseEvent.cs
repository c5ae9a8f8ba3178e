// Stand-in for Unibill (in-app billing): PurchaseEvent.
public class PurchaseEvent
{
	public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
	{
		PurchasedItem = purchasedItem;
		Receipt = receipt;
	}

	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }
}
