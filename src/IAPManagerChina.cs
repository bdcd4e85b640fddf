/*
 * Connects the IAPManager base to a platform billing service through a listener class that raises
 * events and a binding class that sends requests. The constructor subscribes handlers to the
 * listener's static events. RefreshProductData and Purchase send requests through the binding, and
 * the answers come back later through those handlers. A product refresh also fetches unconsumed
 * purchases, so unfinished purchases are replayed through the same success path as live ones. Each
 * purchase is recorded by transaction id in the persistent account data before
 * OnPurchaseSuccessful fires, and that record keeps a repeated callback from granting twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPManagerChina : IAPManager
{
    /// <summary>
    /// Held from RefreshProductData until the next successful product reply, then called once and
    /// cleared; a failed refresh leaves it waiting.
    /// </summary>
    private System.Action _OnProductsReceived;

    public IAPManagerChina()
    {
        NORVEVOChinaServicesListener.InitIfNecessary();

        // Handlers are added with +=, so constructing a second manager adds a second set of
        // handlers to these same static events.
        NORVEVOChinaServicesListener.RefreshProductDataSuceededEvent += HandleRefreshProductDataSuceeded;
        NORVEVOChinaServicesListener.RefreshProductDataFailedEvent += HandleRefreshProductDataFailed;

        NORVEVOChinaServicesListener.PurchaseSucceededEvent += HandlePurchaseSucceeded;
        NORVEVOChinaServicesListener.PurchaseFailedEvent += HandlePurchaseFailed;

        NORVEVOChinaServicesListener.ConsumeSucceededEvent += HandleConsumeSucceeded;
        NORVEVOChinaServicesListener.ConsumeFailedEvent += HandleConsumeFailed;

        NORVEVOChinaServicesListener.FetchUnconsumedPurchasesSucceededEvent += HandleFetchUnconsumedPurchasesSucceeded;
        NORVEVOChinaServicesListener.FetchUnconsumedPurchasesFailedEvent += HandleFetchUnconsumedPurchasesFailed;

        NoProductsTitle = LM.Localize("Problem");
        NoProductsBody = LM.Localize("You must be connected to the internet to make in app purchases");

        RateAppURL = NORVEVOChinaServicesBinding.GetRateAppURL();
        DownloadAppURL = NORVEVOChinaServicesBinding.GetDownloadAppURL();
    }

    public override void RefreshProductData(System.Action inOnProductsReceived)
    {
        // Overwrites any callback still waiting from an earlier refresh that has not been
        // answered.
        _OnProductsReceived = inOnProductsReceived;

        // Only the ids of items that cost real money are requested. The unconsumed-purchase fetch
        // goes out right after, and its reply goes to a separate handler.
        NORVEVOChinaServicesBinding.RefreshProductData(ItemManager.Instance.ItemsThatCostRealMoney);
        NORVEVOChinaServicesBinding.FetchUnconsumedPurchases();
    }

    private void HandleRefreshProductDataSuceeded(List<NORVEVOChinaServicesIAPProduct> inProducts)
    {
        Debug.Log("IAPManagerChina.HandleRefreshProductDataSuceeded: " + Utils.Concat(inProducts, ','));

        // The product table is rebuilt from scratch on each successful reply, so products missing
        // from the reply drop out.
        _Products.Clear();

        foreach (NORVEVOChinaServicesIAPProduct product in inProducts)
        {
            // Products with an empty price are not offered, but their currency override below is
            // still applied.
            if (!string.IsNullOrEmpty(product.FormattedPrice))
            {
                // The id is passed for both the identifier and the title, and the last argument is
                // always 1.0.
                IAPProduct loadedProduct = new IAPProduct(product.Id, product.Id, product.FormattedPrice, 1.0f);
                _Products.Add(loadedProduct.ProductIdentifier, loadedProduct);
            }

            // Only a positive override is passed to the matching item's currency bonus, e.g. an
            // override of 500 goes to UpdateExistingValue as 500; zero or less leaves the item as
            // configured.
            if (product.CurrencyCountOverride > 0)
            {
                ItemData item = ItemManager.Instance.GetItemByID(product.Id);

                if (item != null && item.CurrencyBonusOnPurchase != null)
                {
                    item.CurrencyBonusOnPurchase.UpdateExistingValue( product.CurrencyCountOverride );
                }
            }
        }

        if (_OnProductsReceived != null)
        {
            _OnProductsReceived();

            // Cleared after the call so that a later refresh nobody asked for does not call it
            // again.
            _OnProductsReceived = null;
        }
    }

    private void HandleRefreshProductDataFailed(string inError)
    {
        Debug.Log("IAPManagerChina.HandleRefreshProductDataFailed: " + inError);
    }

    public override void RestoreCompletedTransactions()
    {
    }

    public override void Purchase(string inProductIdentifier, int inQuantity)
    {
        // The quantity argument is not passed on, so each request buys a single unit.
        BeginPurchase();

        NORVEVOChinaServicesBinding.Purchase(inProductIdentifier);
    }

    private void HandlePurchaseSucceeded(NORVEVOChinaServicesPurchase inPurchase)
    {
        Debug.Log("IAPManagerChina.HandlePurchaseSucceeded: " + inPurchase);

        // Serves both live purchases and unconsumed ones replayed from
        // HandleFetchUnconsumedPurchasesSucceeded.
        string productIdentifier = inPurchase.ItemId;
        ItemData purchasedItem = ItemManager.Instance.GetItemByID(productIdentifier);

        // A recorded transaction was granted before. This branch only consumes it again and
        // returns without raising OnPurchaseSuccessful or calling HandlePurchaseComplete itself.
        if (PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(inPurchase.TransactionId))
        {
            Debug.Log("I've already recorded this transaction, so I should consume it...if it's consumable!");

            // An item unknown to ItemManager is treated as consumable.
            if (purchasedItem == null || purchasedItem.IsConsumable)
            {
                NORVEVOChinaServicesBinding.Consume(productIdentifier, inPurchase.TransactionId);
            }

            return;
        }
        else
        {
            AccountData.Transaction transaction = new AccountData.Transaction(inPurchase.TransactionId, inPurchase.TransactionId, inPurchase.Receipt);
            // Recording comes before the grant callback, so a second delivery of this transaction
            // takes the branch above.
            PersistentPlayerData.Instance.AccountData.RecordTransaction(transaction);
        }

        if (OnPurchaseSuccessful != null)
        {
            OnPurchaseSuccessful(productIdentifier, 1);
        }

        // Consumables finish later in HandleConsumeSucceeded or HandleConsumeFailed;
        // non-consumables finish here.
        if (purchasedItem == null || purchasedItem.IsConsumable)
        {
            NORVEVOChinaServicesBinding.Consume(productIdentifier, inPurchase.TransactionId);
        }
        else
        {
            HandlePurchaseComplete(Error.None);
        }
    }

    private void HandlePurchaseFailed(string error)
    {
        Debug.Log("IAPManagerChina.HandlePurchaseFailed: " + error);
        // Every purchase failure is reported to the base class as a cancellation, whatever the
        // error text says.
        HandlePurchaseComplete(Error.Cancelled);
    }

    private void HandleFetchUnconsumedPurchasesSucceeded(List<NORVEVOChinaServicesPurchase> inUnconsumedPurchases)
    {
        Debug.Log("IAPManagerChina.HandleFetchUnconsumedPurchasesSucceeded: " + Utils.Concat(inUnconsumedPurchases, ','));

        foreach (NORVEVOChinaServicesPurchase purchase in inUnconsumedPurchases)
        {
            string productIdentifier = purchase.ItemId;
            ItemData purchasedItem = ItemManager.Instance.GetItemByID(productIdentifier);

            // Unknown ids are skipped here, whereas HandlePurchaseSucceeded would consume them.
            if (purchasedItem == null)
            {
                continue;
            }

            if (purchasedItem.IsConsumable)
            {
                // A recorded consumable was granted but not consumed, so only the consume is
                // retried. An unrecorded one goes through the full success path to be granted.
                if (PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(purchase.TransactionId))
                {
                    Debug.Log("I've already recorded this transaction, so I should consume it...if it's consumable!");
                    NORVEVOChinaServicesBinding.Consume(productIdentifier, purchase.TransactionId);

                    continue;
                }
                else
                {
                    HandlePurchaseSucceeded(purchase);
                }
            }
            else
            {
                // A non-consumable is replayed only while its status is still ForSale, so an item
                // already owned is not granted again.
                if (PersistentPlayerData.Instance.GetItemStatus(productIdentifier) == ItemStatus.ForSale)
                {
                    HandlePurchaseSucceeded(purchase);
                }
            }
        }
    }

    private void HandleFetchUnconsumedPurchasesFailed(string inError)
    {
        Debug.Log("IAPManagerChina.HandleFetchUnconsumedPurchasesFailed: " + inError);
    }

    private void HandleConsumeSucceeded(NORVEVOChinaServicesPurchase inPurchase)
    {
        Debug.Log("IAPManagerChina.HandleConsumeSucceeded: " + inPurchase);

        // A positive pending count means a Purchase call is waiting on this consume. Otherwise the
        // consume came from a replayed purchase, and _OnOldPurchaseCompleted is notified if set.
        if (PendingPurchaseCount > 0)
        {
            HandlePurchaseComplete(Error.None);
        }
        else if (_OnOldPurchaseCompleted != null)
        {
            _OnOldPurchaseCompleted();
        }
    }

    private void HandleConsumeFailed(string error)
    {
        Debug.Log("IAPManagerChina.HandleConsumeFailed: " + error);
        // A failed consume ends the pending purchase as a connection error. For a new transaction,
        // OnPurchaseSuccessful has already been raised by then.
        HandlePurchaseComplete(Error.NoConnectionToServer);
    }
}
