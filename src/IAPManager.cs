using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base store used when no platform store is set up. Purchase answers after a cheat-configured
/// delay, with a cheat-configured error.
/// </summary>
public class IAPManager
{    
    public enum Error
    {
        None,
        NoConnectionToServer,                                 //  Connection with the store server failed
        Cancelled,
        ReceiptValidationFailed,
    }

    public string NoProductsTitle { get; protected set; }       //  Title to display in the alert when there's no connecting to the store
    public string NoProductsBody { get; protected set; }        //  Body to display in the alert when there's no connecting to the store
    public string RateAppURL { get; protected set; }            //  What to URL to use to push the player to the in app store so they can rate this app.
    public string DownloadAppURL { get; protected set; }        //  What to URL to use to push the player to the in app store so they can download this app.

    public event Action<Error> OnIAPComplete;                   //  When purchase is complete
    public event Action<Error> OnRestoreTransactionsComplete;   //  When restoring transactions is complete

    protected Action _OnOldPurchaseCompleted;
    protected Dictionary<string, IAPProduct> _Products = new Dictionary<string, IAPProduct>();
    public bool HasProducts { get { return _Products.Count > 0; } }
    public IEnumerable<KeyValuePair<string, IAPProduct>> Products { get { return _Products; } }

    public Action<string, int> OnPurchaseSuccessful { get; set; }
    public int PendingPurchaseCount { get; protected set; }

    public IAPManager()
    {
        NoProductsTitle = LM.Localize("No Internet Connection!");
        NoProductsBody = LM.Localize("You must be connected to the internet to make in app purchases");
        RateAppURL = "http://itunes.apple.com/app/idAPP_ID";
        DownloadAppURL = "http://itunes.apple.com/app/idAPP_ID";
    }

    virtual public void Init(Action inOnOldPurchaseCompleted)
    {
        _OnOldPurchaseCompleted = inOnOldPurchaseCompleted;
    }

    /*
        Request all the online configured products from the store.
    */
    virtual public void RefreshProductData(Action inOnProductsReceived)
    {        
    }


    /*
        Begin process of restoring old transactions, called for example when the player has bought coins and the app was deleted, when
        re-installing the app the user will be prompted to this this so they can receive their goodies.
    */
    virtual public void RestoreCompletedTransactions()
    {        
    }

    virtual public void Purchase(string inProductIdentifier, int inQuantity)
    {
        BeginPurchase();

        // The delay is scaled by Time.timeScale. For example, a delay of 2 at timeScale 0.5
        // becomes 1.
        DelayedFunctionCaller.CallAfterDelay(CheatManager.Instance.IAPResponseDelay * Time.timeScale, delegate
        {
            HandlePurchase(inProductIdentifier, inQuantity, CheatManager.Instance.IAPResponseError);
        });
    }

    void HandlePurchase(string inProductIdentifier, int inQuantity, IAPManager.Error inError)
    {
        // The success callback runs before the completion event, and only on Error.None.
        if (inError == Error.None && OnPurchaseSuccessful != null)
        {
            OnPurchaseSuccessful(inProductIdentifier, inQuantity);
        }

        HandlePurchaseComplete(inError);
    }

    /// <summary>
    /// OnIAPComplete fires only while a purchase started by BeginPurchase is pending. The count is
    /// clamped at zero: an unsolicited completion at count 0 skips the event and leaves the count
    /// at 0.
    /// </summary>
    protected void HandlePurchaseComplete(Error inError)
    {
        Debug.Log("HandlePurchaseComplete called with PendingPurchaseCount " + PendingPurchaseCount);

        //  Only fire off the purchase success if we've physically requested a purchase within IAPManager!
        if (PendingPurchaseCount > 0 && OnIAPComplete != null)
        {
            OnIAPComplete(inError);
        }
        PendingPurchaseCount = Mathf.Max(PendingPurchaseCount - 1, 0);
    }

    protected void FireRestoreTransactionsComplete(Error inError)
    {
        if (OnRestoreTransactionsComplete != null)
        {
            OnRestoreTransactionsComplete(inError);
        }
    }

    /// <summary>
    /// Must run before the store request, so the completion sees the pending count.
    /// </summary>
    protected void BeginPurchase()
    {
        PendingPurchaseCount++;
    }
}
