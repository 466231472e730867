// Stand-in for Prime31's Google Play billing plugin. There is no store: it answers unpaid. A
// product counts as owned only when a test's own call marks it so. Events come on a later frame,
// never inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePurchase {
	public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

	public string productId;
	public GooglePurchaseState purchaseState;

	public override string ToString() { return productId + " " + purchaseState; }
}

public class GoogleSkuInfo {
	public string productId;
	public string price;
}

public static class GoogleIABManager {
	public static event Action billingSupportedEvent;
#pragma warning disable 67
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
#pragma warning restore 67
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void BillingSupported() {
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void QuerySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void PurchaseSucceeded(GooglePurchase purchase) {
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void PurchaseFailed(string error) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}
}

public static class GoogleIAB {
	static readonly HashSet<string> owned = new HashSet<string>();
	static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

	static GoogleIAB() {
		Host.resetting += () => {
			owned.Clear();
			prices.Clear();
		};
	}

	/// <summary>Test only: the store reports this product as bought.</summary>
	public static void MarkOwned(string productId) { owned.Add(productId); }

	/// <summary>Host: the price the store lists for a product.</summary>
	public static void SetPrice(string productId, string price) { prices[productId] = price; }

	public static void init(string publicKey) {
		// Ignores the key and always reports billing as supported on a later frame. The
		// not-supported and failure events are declared but never raised here, whereas the real
		// plugin can report them.
		Host.Later(GoogleIABManager.BillingSupported);
	}

	public static void queryInventory(string[] skus) {
		List<GoogleSkuInfo> info = skus.Select(s => new GoogleSkuInfo { productId = s, price = prices.ContainsKey(s) ? prices[s] : null }).ToList();
		List<GooglePurchase> purchases = skus.Where(owned.Contains)
			.Select(s => new GooglePurchase { productId = s, purchaseState = GooglePurchase.GooglePurchaseState.Purchased }).ToList();
		Host.Later(() => GoogleIABManager.QuerySucceeded(purchases, info));
	}

	public static void purchaseProduct(string sku) {
		// Unlike the store, no purchase flow runs. A product counts as bought only after
		// MarkOwned, and any other sku fails.
		if (owned.Contains(sku))
			Host.Later(() => GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased }));
		else
			Host.Later(() => GoogleIABManager.PurchaseFailed("Unable to buy item (response: 6:Error)"));
	}
}
