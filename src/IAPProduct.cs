using System;
using UnityEngine;

/*
    Represents an in-app purchase product.
    We will use these properties to display the price, etc, in our custom
    store.
*/
public struct IAPProduct
{
    /// <summary>
    /// Price is for non-dynamic display and FormattedPrice for the store. ToString yields "Name:
    /// FormattedPrice", e.g. "Gold Pack: $0.99", as used in logs.
    /// </summary>
    public string ProductIdentifier;   //    String identifier for the product, will be different on iOS or Android
    public string Name;     //    Name of the product
    public string FormattedPrice;   //    String ready to display of the local price for displaying in the store
    public float Price;     //    Numeric price of the item, use this to show a non-dynamic price

    public IAPProduct(string inProductIdentifier, string inName, string inFormattedPrice, float inPrice)
    {
        ProductIdentifier = inProductIdentifier;
        Name = inName;
        FormattedPrice = inFormattedPrice;
        Price = inPrice;
    }

    public override string ToString()
    {
        return string.Format("{0}: {1}", Name, FormattedPrice);
    }
}
