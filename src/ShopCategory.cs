/*
 * One shop category, named by its key in the shop JSON, with display fields filled in by
 * JSONUtils. ItemsForCategory is built on first read by collecting ItemManager's items for each
 * slot type in ItemSlotTypes, and that list is returned unchanged on later reads.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ShopCategory
{
    private List<ItemData> _ItemsForCategory;

    public ShopCategory(string inName, JSONClass inClass)
    {
        Name = inName;
        JSONUtils.LoadFieldsAndPropertiesFromJSON<ShopCategory>(this, inClass);

        if (Name == "fail")
        {
            JSONUtils.MakeEnumListFromJSONArray<ItemSlotType>(null);
        }
    }

    public string Name
    {
        get;
        private set;
    }

    public string DefaultImageName
    {
        get;
        private set;
    }

    public string SpriteName
    {
        get;
        private set;
    }

    public List<ItemSlotType> ItemSlotTypes
    {
        get;
        private set;
    }

    public List<ItemData> ItemsForCategory
    {
        get
        {
            // The list is built only once, so items reported by ItemManager later are not added. A
            // slot type listed twice adds its items twice.
            if (_ItemsForCategory == null)
            {
                _ItemsForCategory = new List<ItemData>();
                foreach (var itemType in ItemSlotTypes)
                {
                    _ItemsForCategory.AddRange(ItemManager.Instance.GetItemsForSlot(itemType));
                }
            }
            return _ItemsForCategory;
        }
    }
}
