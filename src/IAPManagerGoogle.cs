/*
 * Connects the IAPManager base to Google Play billing through GoogleIAB calls and GoogleIABManager
 * events. Nothing is refreshed or bought until the billing-supported event sets
 * _IsBillingSupported. Item ids go to the store in lower case, so each refresh rebuilds maps in
 * both directions, and every store reply is mapped back to the game's own id. An inventory reply
 * replays owned purchases and then rebuilds the product table. Each purchase is recorded by
 * purchase token before OnPurchaseSuccessful fires; consumables then finish after a consume, and
 * other items finish at once.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class IAPManagerGoogle : IAPManager
{
    private System.Action _OnProductsReceived;
    /// <summary>
    /// Lower-case ids sent in the inventory query, rebuilt on every refresh.
    /// </summary>
    private string[] _ItemsForSale;
    /// <summary>
    /// Starts false and changes only through the billing events. While it is false,
    /// RefreshProductData and Purchase do nothing, so their callbacks and completions never fire.
    /// </summary>
    private bool _IsBillingSupported;
    private string _ThisThing = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    /// <summary>
    /// Maps each lower-case store id back to the game's id, e.g. "gems_small" back to "Gems_Small".
    /// Indexing it with an id that is not present throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> _LowerToProperDict = new Dictionary<string, string>();    // google did not like mixed case
    private Dictionary<string, string> _ProperToLowerDict = new Dictionary<string, string>();    // google did not like mixed case

    public IAPManagerGoogle()
    {
        GoogleIAB.init(_ThisThing);

        // Handlers are added with +=, so each new manager adds another set to these static events.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += HandleQueryInventoryRequestSucceeded;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        NoProductsTitle = LM.Localize("Problem");
        NoProductsBody = LM.Localize("NoGoogleIAPConnection");

        // Both links open the store page for this app's bundle id.
        RateAppURL = "market://details?id=" + VersionInfo.Instance.Config.BundleId;
        DownloadAppURL = "market://details?id=" + VersionInfo.Instance.Config.BundleId;
    }

    public override void RefreshProductData(System.Action inOnProductsReceived)
    {
        if (_IsBillingSupported)
        {
            // The callback is kept only when billing is supported; otherwise it is dropped and
            // never called.
            _OnProductsReceived = inOnProductsReceived;
            // The maps are built before the query because every reply handler translates ids
            // through them.
            BuildCaseConversionMaps();

            GoogleIAB.queryInventory(_ItemsForSale);
        }
    }

    protected void BuildCaseConversionMaps()
    {
        List<string> itemsForSale = ItemManager.Instance.ItemsThatCostRealMoney;

        // Sized to the current item count each time, so items no longer listed by ItemManager stop
        // being queried.
        _ItemsForSale = new string[itemsForSale.Count];

        // Google gets confused by lower/upper distinctions in identifiers
        _LowerToProperDict.Clear();
        _ProperToLowerDict.Clear();
        for (int i = 0; i < itemsForSale.Count; ++i)
        {
            string properCase = itemsForSale[i];
            // Two ids that differ only in case share one lower-case id, and the later one wins in
            // _LowerToProperDict, e.g. "A" then "a" both map from "a" to "a".
            string lowerCase = properCase.ToLower();
            _LowerToProperDict[lowerCase] = properCase;
            _ProperToLowerDict[properCase] = lowerCase;

            _ItemsForSale[i] = lowerCase;
        }
    }

    public override void RestoreCompletedTransactions()
    {
    }

    public override void Purchase(string inProductIdentifier, int inQuantity)
    {
        Debug.Log("***********IAPManagerGoogle Purchase" + inProductIdentifier);
        // When billing is unsupported the request is ignored without calling BeginPurchase or
        // HandlePurchaseComplete.
        if (_IsBillingSupported)
        {
            BeginPurchase();
            // Relies on RefreshProductData having built the maps, and on the id being one of
            // ItemManager's real-money items.
            GoogleIAB.purchaseProduct(_ProperToLowerDict[inProductIdentifier]);
        }
    }

    //
    // Google Play events
    //
    private void billingSupportedEvent()
    {
        _IsBillingSupported = true;
    }

    private void billingNotSupportedEvent(string error)
    {
        _IsBillingSupported = false;
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    private void HandleQueryInventoryRequestSucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Owned purchases are replayed before the product table is rebuilt, so
        // OnPurchaseSuccessful can fire inside this handler before _OnProductsReceived.
        _Products.Clear();

        foreach(GooglePurchase purchase in purchases)
        {
            HandleExistingPurchaseAtStartup(purchase);
        }

        foreach(GoogleSkuInfo sku in skus)
        {
            if (!string.IsNullOrEmpty(sku.price))
            {
                // The lower-case sku id is mapped back to the game's id, which keys _Products; the
                // store's title is passed as the second argument.
                IAPProduct loadedProduct = new IAPProduct(_LowerToProperDict[sku.productId], sku.title, sku.price, 1.0f);
                _Products.Add(loadedProduct.ProductIdentifier, loadedProduct);
            }
        }

        if (_OnProductsReceived != null)
        {
            _OnProductsReceived();
            _OnProductsReceived = null;
        }
    }

    private void HandleExistingPurchaseAtStartup(GooglePurchase inPurchase)
    {
        string productIdentifier = _LowerToProperDict[inPurchase.productId];
        ItemData item = ItemManager.Instance.GetItemByID(productIdentifier);

        // Unknown items are skipped here, whereas purchaseSucceededEvent treats them as
        // consumable.
        if (item == null)
        {
            return;
        }

        if (item.IsConsumable)
        {
            // The purchase token serves as the transaction id. A recorded consumable was granted
            // but not consumed, so only the consume is retried.
            if (PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(inPurchase.purchaseToken))
            {
                Debug.Log("I've already recorded this transaction, so I should consume it...if it's consumable!");
                // Consumption is requested by the store's lower-case product id, not by the token.
                GoogleIAB.consumeProduct(inPurchase.productId);

                return;
            }
            else
            {
                // if the transaction is not recorded, then this is an 'old' transaction
                //  meaning it happened before this is installed
                purchaseSucceededEvent(inPurchase);
            }
        }
        else
        {
            // A non-consumable still ForSale in player data is granted through the success path;
            // items already owned are left alone.
            if (PersistentPlayerData.Instance.GetItemStatus(productIdentifier) == ItemStatus.ForSale)
            {
                // this will catch already purchased items that are not rep
                purchaseSucceededEvent(inPurchase);
            }
        }
    }

    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }

    /// <summary>
    /// Only logs the purchase data and signature; nothing here changes the purchase flow.
    /// </summary>
    private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    /// <summary>
    /// Builds a JSON-shaped text of the purchase for the transaction record. Fields are written one
    /// per line, with purchaseState as a bare integer and every other value quoted.
    /// </summary>
    private string GetPurchaseAsString(GooglePurchase inPurchase)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        builder.Append("\"packageName\":\"");
        builder.Append(inPurchase.packageName);
        builder.Append("\",\n\"orderId\":\"");
        builder.Append(inPurchase.orderId);
        builder.Append("\",\n\"productId\":\"");
        builder.Append(inPurchase.productId);
        builder.Append("\",\n\"developerPayload\":\"");
        builder.Append(inPurchase.developerPayload);
        builder.Append("\",\n\"type\":\"");
        builder.Append(inPurchase.type);
        builder.Append("\",\n\"purchaseTime\":\"");
        builder.Append(inPurchase.purchaseTime);
        builder.Append("\",\n\"purchaseState\":");
        builder.Append((int)inPurchase.purchaseState);
        builder.Append(",\n\"purchaseToken\":\"");
        builder.Append(inPurchase.purchaseToken);
        builder.Append("\",\n\"signature\":\"");
        builder.Append(inPurchase.signature);
        builder.Append("\"}");

        return builder.ToString();
    }

    private void purchaseSucceededEvent(GooglePurchase inPurchase)
    {
        Debug.Log("Purchase suceeded: " + inPurchase);

        // Live purchases and startup replays both land here, and the store's lower-case id is
        // mapped back first.
        string productIdentifier = _LowerToProperDict[inPurchase.productId];
        ItemData purchasedItem = ItemManager.Instance.GetItemByID(productIdentifier);

        // For an already recorded token, the item is consumed again if it is consumable or
        // unknown. The method then returns without granting or completing directly.
        if (PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(inPurchase.purchaseToken))
        {
            Debug.Log("I've already recorded this transaction, so I should consume it...if it's consumable!");

            if (purchasedItem == null || purchasedItem.IsConsumable)
            {
                GoogleIAB.consumeProduct(inPurchase.productId);
            }

            return;
        }
        else
        {
            // The token fills both id fields, and the text from GetPurchaseAsString is stored as
            // the receipt.
            AccountData.Transaction transaction = new AccountData.Transaction(inPurchase.purchaseToken, inPurchase.purchaseToken, GetPurchaseAsString(inPurchase));
            // Recording before the grant means a duplicate delivery of this token takes the
            // early-return branch above.
            PersistentPlayerData.Instance.AccountData.RecordTransaction(transaction);
        }

        if (OnPurchaseSuccessful != null)
        {
            OnPurchaseSuccessful(productIdentifier, 1);
        }

        // Consumables finish when the consume reply arrives; non-consumables finish here.
        if (purchasedItem == null || purchasedItem.IsConsumable)
        {
            GoogleIAB.consumeProduct(inPurchase.productId);
        }
        else
        {
            HandlePurchaseComplete(Error.None);
        }
    }

    private void purchaseFailedEvent(string error)
    {
        Debug.Log("purchaseFailedEvent: " + error);
        // Every purchase failure is reported as a cancellation, whatever the error text says.
        HandlePurchaseComplete(Error.Cancelled);
    }

    private void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);

        // A pending count above zero means a Purchase call is waiting. Otherwise the consume came
        // from a startup replay, and _OnOldPurchaseCompleted is notified if set.
        if (PendingPurchaseCount > 0)
        {
            HandlePurchaseComplete(Error.None);
        }
        else if (_OnOldPurchaseCompleted != null)
        {
            _OnOldPurchaseCompleted();
        }
    }

    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        // Consume failures end the pending purchase as a connection error; for a new token, the
        // grant already happened in purchaseSucceededEvent.
        HandlePurchaseComplete(Error.NoConnectionToServer);
    }
}
