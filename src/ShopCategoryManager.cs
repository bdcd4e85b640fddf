/*
 * Keeps the list of shop categories. The constructor reads the cached backend "Shop" data and adds
 * one ShopCategory per top-level key, in the order the JSON enumerates them.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ShopCategoryManager
{
    static ShopCategoryManager _Instance = null;
    public static ShopCategoryManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Instance builds the manager on first read. The constructor is public, so any
                // extra instance reloads the data on its own.
                _Instance = new ShopCategoryManager();
            }
            return _Instance;
        }
    }

    List<ShopCategory> _Categories = new List<ShopCategory>();

    public ShopCategoryManager()
    {
        var shopJim = CachedBackendDataManager.Instance.GetJSONData("Shop");
        foreach (var categoryPair in shopJim)
        { 
            var name = categoryPair.Key;
            // Each category's value is read as a JSON object and handed to ShopCategory together
            // with its key as the name.
            var catRecord = categoryPair.Value.AsObject;
            _Categories.Add(new ShopCategory(name, catRecord));
        }
    }

    public List<ShopCategory> Categories
    {
        get
        {
            return _Categories;
        }
    }
}
