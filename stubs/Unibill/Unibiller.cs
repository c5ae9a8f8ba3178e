// Stand-in for Unibill (in-app billing): Unibiller.
using System;

// Billing that is never paid: no store is reachable from here, it lists no item and every purchase
// fails. Only a test may switch TestPaid on to see the paid path.
public static class Unibiller
{
	static bool m_initialised;

	// For tests only: purchases complete as paid while this is true
	public static bool TestPaid;

	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;

	public static void Initialise()
	{
		m_initialised = true;
	}

	// The store lists no item, so no localized price is known
	public static PurchasableItem GetPurchasableItemById(string planId)
	{
		return null;
	}

	public static void initiatePurchase(string purchasableId)
	{
		PurchasableItem item = new PurchasableItem(purchasableId, "");
		if (!m_initialised)
		{
			if (onPurchaseCancelled != null) onPurchaseCancelled(item);
			return;
		}
		if (TestPaid)
		{
			if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "test-receipt-" + purchasableId + "-" + Guid.NewGuid().ToString("N")));
			return;
		}
		if (onPurchaseFailed != null) onPurchaseFailed(item);
	}

	// Nothing was ever bought, so nothing comes back
	public static void restoreTransactions()
	{
	}
}
