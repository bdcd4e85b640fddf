// Stand-in for the Amazon In-App Purchasing Unity plugin (AmazonIAP, AmazonIAPManager): the store answers unpaid unless a test pays the next purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A product as the store lists it.</summary>
public class AmazonItem
{
	public string sku;
	public string title;
	public string price;
}

/// <summary>Proof of a paid purchase.</summary>
public class AmazonReceipt
{
	public string sku;
	public string token;

	public override string ToString() { return "{\"sku\":\"" + sku + "\",\"token\":\"" + token + "\"}"; }
}

/// <summary>The plugin's component; the store's answers come through its static events.</summary>
public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;

	internal static void RaiseItemData(List<string> inUnavailable, List<AmazonItem> inAvailable)
	{
		if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(inUnavailable, inAvailable);
	}

	internal static void RaisePurchase(AmazonReceipt inReceipt, string inFailure)
	{
		if (inReceipt != null)
		{
			if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(inReceipt);
		}
		else if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(inFailure);
		}
	}
}

public static class AmazonIAP
{
	/// <summary>Shown as each product's price; nothing is ever charged.</summary>
	internal const string DisplayPrice = "$0.99";

	static bool _PayNext;
	static string _NextToken;

	/// <summary>Every sku asked for is listed, titled by its sku.</summary>
	public static void initiateItemDataRequest(string[] inSkus)
	{
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in inSkus)
			items.Add(new AmazonItem { sku = sku, title = sku, price = DisplayPrice });
		AmazonIAPManager.RaiseItemData(new List<string>(), items);
	}

	/// <summary>Fails (the player cancels) unless a test paid this purchase.</summary>
	public static void initiatePurchaseRequest(string inSku)
	{
		AmazonReceipt receipt = null;
		if (_PayNext)
		{
			receipt = new AmazonReceipt { sku = inSku, token = _NextToken ?? Guid.NewGuid().ToString("N") };
			_PayNext = false;
			_NextToken = null;
		}
		AmazonIAPManager.RaisePurchase(receipt, "User canceled");
	}

	/// <summary>Test hook: only a test calls this. The NEXT purchase request succeeds once, with a receipt for
	/// the asked sku and inToken (a fresh token when null); after it the store answers unpaid again.</summary>
	public static void TestPayNextPurchase(string inToken = null)
	{
		_PayNext = true;
		_NextToken = inToken;
	}

	internal static void ResetStandIn()
	{
		_PayNext = false;
		_NextToken = null;
	}
}
