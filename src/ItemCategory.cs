/*
 * A named group holding an ordered list of item slot types; adding keeps duplicates.
 */
using System.Collections.Generic;

public class ItemCategory
{
    public string Name;
	public List<ItemSlotType> ItemSlotTypes = new List<ItemSlotType>();

    public ItemCategory(string inName)
    {
        Name = inName;
    }

    public void AddItemSlotType(ItemSlotType inItemSlotType)
    {
        ItemSlotTypes.Add(inItemSlotType);
    }
}
