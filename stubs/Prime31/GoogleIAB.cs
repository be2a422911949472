// Stand-in for Prime31's Google Play In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo).
// Billing is supported but nothing is ever paid: inventory queries return no purchases and no product details, and
// purchaseProduct fails through GoogleIABManager.purchaseFailedEvent. Events fire at once, inside the call.
// Test-only: GoogleIAB.testPurchasesSucceed (off by default) makes purchaseProduct succeed instead
// (purchaseCompleteAwaitingVerificationEvent, then purchaseSucceededEvent); such purchases are owned until consumed.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIAB
	{
		public static bool testPurchasesSucceed;

		static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		public static void init(string publicKey)
		{
			GoogleIABManager.billingSupportedEvent?.Invoke();
		}

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
			GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku)
		{
			if (!testPurchasesSucceed)
			{
				GoogleIABManager.purchaseFailedEvent?.Invoke("Purchase not paid: " + sku, 1);
				return;
			}
			GooglePurchase purchase = new GooglePurchase { productId = sku, originalJson = "{\"productId\":\"" + sku + "\"}", signature = "test-signature" };
			owned.Add(purchase);
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
			GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
		}

		public static void consumeProduct(string sku)
		{
			owned.RemoveAll(p => p.productId == sku);
		}
	}

	public static class GoogleIABManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;
	}

	public class GooglePurchase
	{
		public string productId;
		public string originalJson;
		public string signature;

		public override string ToString() { return "<GooglePurchase> productId: " + productId; }
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public long priceAmountMicros;
	}
}
