/*
 * Connects the base purchase flow to the AmazonIAP library, whose static events deliver product
 * data, purchase results and purchase updates back to this object. RefreshProductData requests the
 * real-money SKUs, and the finished event rebuilds the product table. Purchase counts a pending
 * request, and the success or failure events close it through HandlePurchaseComplete. A receipt
 * that arrives with no pending request is treated as an earlier purchase, and the transaction
 * record keyed by receipt token stops purchase updates from granting the same receipt twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPManagerAmazon : IAPManager
{
    Action _OnProductsReceived;

    public IAPManagerAmazon()
    {
        GameObject go = new GameObject();        
        go.AddComponent<AmazonIAPManager>();        

        AmazonIAPManager.itemDataRequestFailedEvent += HandleItemDataRequestFailed;
        AmazonIAPManager.itemDataRequestFinishedEvent += HandleItemDataRequestFinished;

        AmazonIAPManager.purchaseFailedEvent += HandlePurchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += HandlePurchaseSuccessfulEvent;
                
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += HandlePurchaseUpdatesRequestSuccessfulEvent;

        NoProductsTitle = LM.Localize("Problem");
        NoProductsBody = LM.Localize("NoAmazonIAPConnection"); 
        RateAppURL = "amzn://apps/android?p=" + VersionInfo.Instance.Config.BundleId;
        DownloadAppURL = "amzn://apps/android?p=" + VersionInfo.Instance.Config.BundleId; 
    }

    override public void RefreshProductData(Action inOnProductsReceived)
    {
        List<string> items = ItemManager.Instance.ItemsThatCostRealMoney;
        string[] skus = new string[items.Count];
        ItemManager.Instance.ItemsThatCostRealMoney.CopyTo(skus, 0);
        // Stored for one use: it is called and cleared when item data arrives, and a failed
        // request leaves it stored without calling it.
        _OnProductsReceived = inOnProductsReceived;
        AmazonIAP.initiateItemDataRequest(skus);
    }

    void HandleItemDataRequestFailed()
    {
        Debug.Log("IAPManagerAmazon: HandleItemDataRequestFailed");
    }

    void HandleItemDataRequestFinished(List<string> inUnavailableItems, List<AmazonItem> inAvailableItems)
    {
        string availableItemsString = string.Empty;
        foreach (string unavailableItem in inUnavailableItems)
        {
            availableItemsString += " Unavailable: " + unavailableItem + "\n";
        }

        // The table is rebuilt from scratch on each response; items with no price are left out,
        // and a SKU listed twice makes Dictionary.Add throw.
        _Products.Clear();
        foreach (AmazonItem availableItem in inAvailableItems)
        {
            if (!string.IsNullOrEmpty(availableItem.price))
            {                
                // Price is always 1 here, so only FormattedPrice reflects the store's price.
                IAPProduct iapProduct = new IAPProduct(availableItem.sku, availableItem.title, availableItem.price, 1f);
                _Products.Add(iapProduct.ProductIdentifier, iapProduct);

                availableItemsString += " Available " + iapProduct + "\n";
            }
        }
        Debug.Log(availableItemsString);

        if (_OnProductsReceived != null)
        {
            _OnProductsReceived();
            _OnProductsReceived = null;
        }
    }

    override public void RestoreCompletedTransactions()
    {
    }

    override public void Purchase(string inProductIdentifier, int inQuantity)
    {
        Debug.Log("IAPMAnagerAmazon: attempting to purchase: " + inProductIdentifier);
        BeginPurchase();
        AmazonIAP.initiatePurchaseRequest(inProductIdentifier);        
    }

    void HandlePurchaseFailedEvent(string reason)
    {
        Debug.Log("IAPMAnagerAmazon: Purchase Failed Event: " + reason);
        // Every failure reason maps to Cancelled, and the base method lowers the pending count.
        HandlePurchaseComplete(IAPManager.Error.Cancelled);
    }

    void HandlePurchaseSuccessfulEvent(AmazonReceipt inReceipt)
    {        
        // The receipt token fills both identifier fields, and recording it here lets the updates
        // handler recognise this receipt later.
        AccountData.Transaction transaction = new AccountData.Transaction(inReceipt.token, inReceipt.token, inReceipt.ToString());
        PersistentPlayerData.Instance.AccountData.RecordTransaction(transaction);

        if (OnPurchaseSuccessful != null)
        {
            // Items are granted before the pending check, so old and new purchases both deliver
            // with quantity 1.
            OnPurchaseSuccessful(inReceipt.sku, 1);
        }

        //  If we've started a request...
        if (PendingPurchaseCount > 0)
        {
            HandlePurchaseComplete(IAPManager.Error.None);
        }
        //  Otherwise, this is an old purchase being delivered
        else if (_OnOldPurchaseCompleted != null)
        {
            Debug.Log("IAPMAnagerAmazon:  calling _OnOldPurchaseCompleted");
            _OnOldPurchaseCompleted();
        }
    }

    void HandlePurchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {                
        foreach(AmazonReceipt receipt in receipts)
        {
            // Only tokens never recorded are replayed, each through the live purchase path, which
            // then records it.
            if (!PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(receipt.token))
            {
                HandlePurchaseSuccessfulEvent(receipt);
            }
        }
    }
}
