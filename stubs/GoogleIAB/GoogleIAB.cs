// Stand-in for the Google In-App Billing Unity plugin (GoogleIAB, GoogleIABManager): billing is there, the store answers unpaid unless a test pays the next purchase.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string type;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string purchaseToken;
	public string signature;

	public override string ToString() { return "GooglePurchase " + productId + " order " + orderId + " token " + purchaseToken; }
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
}

/// <summary>The store's answers, as static events.</summary>
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }

	internal static void RaiseInventory(List<GooglePurchase> inPurchases, List<GoogleSkuInfo> inSkus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inPurchases, inSkus);
	}

	internal static void RaisePurchase(GooglePurchase inPurchase, string inFailure)
	{
		if (inPurchase != null)
		{
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(inPurchase);
		}
		else if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(inFailure);
		}
	}

	internal static void RaiseConsume(GooglePurchase inPurchase, string inFailure)
	{
		if (inPurchase != null)
		{
			if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(inPurchase);
		}
		else if (consumePurchaseFailedEvent != null)
		{
			consumePurchaseFailedEvent(inFailure);
		}
	}
}

public static class GoogleIAB
{
	/// <summary>Shown as each product's price; nothing is ever charged.</summary>
	internal const string DisplayPrice = "$0.99";

	static readonly List<GooglePurchase> _Owned = new List<GooglePurchase>();   // paid, not yet consumed
	static bool _PayNext;
	static string _NextOrderId;
	static int _OrderCount;

	/// <summary>Billing is supported; told on the next frame, after the caller has attached its handlers.</summary>
	public static void init(string inPublicKey)
	{
		SdkStandIn.Later(GoogleIABManager.RaiseBillingSupported);
	}

	/// <summary>Every asked product is listed, titled by its id; the purchases listed are the paid, unconsumed ones.</summary>
	public static void queryInventory(string[] inSkus)
	{
		List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
		foreach (string sku in inSkus)
			skus.Add(new GoogleSkuInfo { productId = sku, title = sku, price = DisplayPrice });
		GoogleIABManager.RaiseInventory(new List<GooglePurchase>(_Owned), skus);
	}

	/// <summary>Fails (the player cancels) unless a test paid this purchase.</summary>
	public static void purchaseProduct(string inSku)
	{
		GooglePurchase purchase = null;
		if (_PayNext)
		{
			_OrderCount++;
			purchase = new GooglePurchase
			{
				packageName = string.Empty,
				orderId = _NextOrderId ?? ("GPA.STANDIN-" + _OrderCount),
				productId = inSku,
				developerPayload = string.Empty,
				type = "inapp",
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
				purchaseToken = Guid.NewGuid().ToString("N"),
				signature = string.Empty,
			};
			_Owned.Add(purchase);
			_PayNext = false;
			_NextOrderId = null;
		}
		GoogleIABManager.RaisePurchase(purchase, "User canceled");
	}

	/// <summary>Succeeds for a paid purchase of inSku not yet consumed, and uses it up.</summary>
	public static void consumeProduct(string inSku)
	{
		GooglePurchase purchase = _Owned.Find(p => p.productId == inSku);
		if (purchase != null)
			_Owned.Remove(purchase);
		GoogleIABManager.RaiseConsume(purchase, "Item not owned: " + inSku);
	}

	/// <summary>Test hook: only a test calls this. The NEXT purchase succeeds once (a purchase of the asked
	/// product with a fresh purchaseToken, orderId inOrderId or a fresh one); after it the store answers unpaid again.</summary>
	public static void TestPayNextPurchase(string inOrderId = null)
	{
		_PayNext = true;
		_NextOrderId = inOrderId;
	}

	internal static void ResetStandIn()
	{
		_Owned.Clear();
		_PayNext = false;
		_NextOrderId = null;
	}
}
