// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB, GoogleIABManager): billing works, but nothing is paid unless a test says so.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public static class GoogleIAB
	{
		// Harness: a test's own call sets these. Paid purchases are owned until consumed.
		public static bool testPurchasePaid;
		public static List<GooglePurchase> testPurchases = new List<GooglePurchase>();
		public static List<GoogleSkuInfo> testSkus = new List<GoogleSkuInfo>();

		/// <summary>
		/// _publicKey is ignored here, and billing is always reported as supported.
		/// </summary>
		public static void init(string _publicKey) { GoogleIABManager.answerInit(); }
		public static void queryInventory(string[] _skus) { GoogleIABManager.answerQuery(_skus); }
		public static void purchaseProduct(string _sku, string _developerPayload) { GoogleIABManager.answerPurchase(_sku, _developerPayload); }
		public static void consumeProduct(string _sku) { GoogleIABManager.answerConsume(_sku); }
	}

	// The answers come at once, inside the call that asked.
	public class GoogleIABManager : AbstractManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, consumePurchaseFailedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;

		internal static void answerInit()
		{
			billingSupportedEvent?.Invoke();
		}

		internal static void answerQuery(string[] _skus)
		{
			// Instead of asking Google Play, the owned list is a copy of testPurchases, and only
			// test SKUs named in _skus come back.
			queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(GoogleIAB.testPurchases), GoogleIAB.testSkus.FindAll(s => Array.IndexOf(_skus, s.productId) >= 0));
		}

		internal static void answerPurchase(string _sku, string _developerPayload)
		{
			if (!GoogleIAB.testPurchasePaid)
			{
				// Unless testPurchasePaid is set, every purchase fails as a user cancel, with no
				// purchase screen shown.
				purchaseFailedEvent?.Invoke("User cancelled.", -1005);
				return;
			}
			// Google Play would sign originalJson; in this stub the signature is left empty.
			GooglePurchase purchase = new GooglePurchase { productId = _sku, orderId = "GPA.test-" + Guid.NewGuid().ToString("N"), developerPayload = _developerPayload, signature = string.Empty };
			purchase.originalJson = JsonSerializer.Serialize(new { purchase.orderId, purchase.productId, purchase.developerPayload });
			GoogleIAB.testPurchases.Add(purchase);
			purchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void answerConsume(string _sku)
		{
			GooglePurchase purchase = GoogleIAB.testPurchases.Find(p => p.productId == _sku);
			if (purchase == null)
			{
				consumePurchaseFailedEvent?.Invoke("Item not owned: " + _sku);
				return;
			}
			GoogleIAB.testPurchases.Remove(purchase);
			consumePurchaseSucceededEvent?.Invoke(purchase);
		}
	}

	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string originalJson;
		public string signature;
		public string developerPayload;

		public override string ToString()
		{
			return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, developerPayload: {2}", productId, orderId, developerPayload);
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string description;
		public string price;
		public string priceCurrencyCode;
		public long priceAmountMicros;
	}
}
