// Stand-in for the Unibill in-app billing library: its static entry Unibiller. It always answers
// unpaid: every purchase count is 0, a purchase ends cancelled and a restore finds nothing. Only
// tests may make it answer paid, by setting testPurchases (nothing in the game, the start, the
// settings or the other stand-ins sets it).
using System;
using System.Collections.Generic;

public static class Unibiller
{
	/// <summary>Test hook: when not null, purchases go through and are counted here, and a restore reports them.</summary>
	public static Dictionary<string, int> testPurchases;

	static bool initialised;

	public static event Action<bool> onBillerReady;
	public static event Action<string> onPurchaseComplete;
	public static event Action<string> onPurchaseCancelled;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get { return initialised; } }

	public static void Initialise()
	{
		initialised = true;
		if (onBillerReady != null) onBillerReady(true);
	}

	public static int GetPurchaseCount(string purchaseId)
	{
		int count;
		if (testPurchases != null && purchaseId != null && testPurchases.TryGetValue(purchaseId, out count)) return count;
		return 0;
	}

	public static void initiatePurchase(string purchaseId)
	{
		if (initialised && testPurchases != null && purchaseId != null)
		{
			testPurchases[purchaseId] = GetPurchaseCount(purchaseId) + 1;
			if (onPurchaseComplete != null) onPurchaseComplete(purchaseId);
			return;
		}
		if (onPurchaseCancelled != null) onPurchaseCancelled(purchaseId);
	}

	public static void restoreTransactions()
	{
		if (initialised && testPurchases != null && onPurchaseComplete != null)
			foreach (string id in new List<string>(testPurchases.Keys))
				if (testPurchases[id] > 0) onPurchaseComplete(id);
		if (onTransactionsRestored != null) onTransactionsRestored(initialised);
	}
}
