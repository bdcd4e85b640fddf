/*
 * Static helpers that join ItemManager's catalog with PersistentPlayerData's per-player status and
 * levels. They cover next-level cost and stats, new and for-sale flags behind shop badges, sticker
 * choice, recommended purchases, and currency totals. Slot-based helpers tolerate the null lists
 * GetItemsForSlot returns for slots with no items. Helpers that change seen flags call Save once
 * after all updates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ItemUtils
{
	public static CurrencyCollection GetCostForNextLevel(ItemData inItem)
	{
		int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
		return inItem.GetCostForLevel(currentLevel + 1);
	}
	
	// Should call this with nextlevel stats so it'll work with no items owned
	public static ItemStats GetStatsForNextLevel(ItemData inItem)
	{
		int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
		return inItem.GetStatsForLevel(currentLevel + 1);
	}
	
	public static ItemStats GetStatsForNextOrMaxLevel(ItemData inItem)
	{
		int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
		// The level is capped at MaxLevel, so an item at its top level returns its top stats
		// instead of asking for one past the maximum.
		return inItem.GetStatsForLevel(Mathf.Min(currentLevel + 1, inItem.MaxLevel));
	}

	public static ItemStats GetStatsForCurrentLevel(ItemData inItem)
	{
		int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
		return inItem.GetStatsForLevel(currentLevel);
	}
	
	public static bool IsUpgradeOrPurchaseAvailable(ItemData inItem)
	{
		int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
		// Becomes false once the player's level for the item reaches MaxLevel.
		return currentLevel < inItem.MaxLevel;
	}

	public static void SetNewFlagsofItemsToSeen(List<ItemData> inItems)
	{
		foreach (ItemData itemData in inItems)
		{
			PersistentPlayerData.Instance.HandleSeenItem(itemData);
		}
		
		// Saving once after the loop persists the whole batch together.
		PersistentPlayerData.Instance.Save();
	}
	
	public static void SetNewFlagsOfItemTypeToSeen(ItemSlotType inSlotType)
	{
		List<ItemData> itemsAtSlot = ItemManager.Instance.GetItemsForSlot(inSlotType);
			
		if (itemsAtSlot != null)
		{
			SetNewFlagsofItemsToSeen(itemsAtSlot);
		}
	}
	
	/// <summary>
	/// Same as the list version, but across several slots with one save at the end.
	/// </summary>
	public static void SetNewFlagsOfItemTypeToSeen(List<ItemSlotType> inSlotTypes)
	{
		foreach (ItemSlotType itemSlotType in inSlotTypes)
		{
			List<ItemData> itemsAtSlot = ItemManager.Instance.GetItemsForSlot(itemSlotType);
			
			if (itemsAtSlot != null)
			{
				foreach (ItemData itemData in itemsAtSlot)
				{
					PersistentPlayerData.Instance.HandleSeenItem(itemData);
				}
			}
		}
		
		PersistentPlayerData.Instance.Save();
	}
	
	public static bool HasUnseenItemsOfType(ItemSlotType inSlotType)
	{
		List<ItemData> itemsAtSlot = ItemManager.Instance.GetItemsForSlot(inSlotType);
			
		if (itemsAtSlot != null)
		{
			foreach (ItemData itemData in itemsAtSlot)
			{
				ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
				
				// Only NewlyUnlocked counts as unseen.
				if (itemStatus == ItemStatus.NewlyUnlocked)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static bool HasUnseenItemsOfTypes(List<ItemSlotType> inSlotTypes)
	{
		foreach (ItemSlotType itemSlotType in inSlotTypes)
		{
			List<ItemData> itemsAtSlot = ItemManager.Instance.GetItemsForSlot(itemSlotType);
			
			if (itemsAtSlot != null)
			{
				foreach (ItemData itemData in itemsAtSlot)
				{
					ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
					
					if (itemStatus == ItemStatus.NewlyUnlocked)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
			
	public static bool HasForSaleItemsOfType(ItemSlotType inSlotType)
	{
		List<ItemData> itemsAtSlot = ItemManager.Instance.GetItemsForSlot(inSlotType);
			
		if (itemsAtSlot != null)
		{
			foreach (ItemData itemData in itemsAtSlot)
			{
				ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
				
				// Newly unlocked items count as for sale here too.
				if (itemStatus == ItemStatus.NewlyUnlocked ||
				    itemStatus == ItemStatus.ForSale)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static ItemStatus GetNewestForSaleStatusForSlot(ItemSlotType inSlotType)
	{
		return GetNewestForSaleStatusForItems(ItemManager.Instance.GetItemsForSlot(inSlotType));
	}

	public static ItemStatus GetNewestForSaleStatusForItems(List<ItemData> inItems)
	{
		// Priority is NewlyUnlocked, then ForSale, then Owned. The loop returns at the first
		// NewlyUnlocked. A null list, an empty one, or one holding neither status returns Owned.
		ItemStatus bestItemStatus = ItemStatus.Owned;
		PersistentPlayerData playerData = PersistentPlayerData.Instance;
		
		if (inItems != null)
		{
			foreach (ItemData itemData in inItems)
			{
				ItemStatus itemStatus = playerData.GetItemStatus(itemData.IDString);

				if (itemStatus == ItemStatus.NewlyUnlocked)
				{
					return ItemStatus.NewlyUnlocked;
				}
				
				if (itemStatus == ItemStatus.ForSale)
				{
					bestItemStatus = ItemStatus.ForSale;
				}
			}
		}
		
		return bestItemStatus;
	}
		
	public static ShopStickerType GetShopStickerTypeForItem(ItemData inItem)
	{
		ItemStatus newItemStatus = PersistentPlayerData.Instance.GetItemStatus(inItem.IDString);

		if (newItemStatus == ItemStatus.NewlyUnlocked)
		{
			return ShopStickerType.New;
		}

		// Locked items never get a sticker. Others are Affordable only if a next-level cost exists
		// and soft currency alone can pay it.
		if (newItemStatus != ItemStatus.Locked)
		{
			CurrencyCollection cost = GetCostForNextLevel(inItem);

			if (cost != null &&
			    PersistentPlayerData.Instance.PlayerBank.CanAfford(cost, CurrencyOption.Soft))
			{
				return ShopStickerType.Affordable;
			}
		}
		
		return ShopStickerType.None;
	}
	
	public static ShopStickerType GetNewestStickerTypeForItems(List<ItemData> inItems)
	{
		ShopStickerType bestSticker = ShopStickerType.None;
		
		if (inItems != null)
		{
			foreach (ItemData itemData in inItems)
			{
				ShopStickerType itemSticker = GetShopStickerTypeForItem(itemData);
				
				switch (itemSticker)
				{
				case ShopStickerType.New:
					// New beats Affordable, so the search stops at the first New item.
					return ShopStickerType.New;
				case ShopStickerType.Affordable:
					bestSticker = ShopStickerType.Affordable;
					break;
				}
			}
		}
		
		return bestSticker;
	}
	
	public static bool HasUnseenItemsOfAnyType()
	{
		// Walks every slot type from 0 up to but not including Num.
		for (int itemSlotType = 0; itemSlotType < (int)ItemSlotType.Num; ++itemSlotType)
		{
			if (HasUnseenItemsOfType((ItemSlotType)itemSlotType))
			{
				return true;
			}
		}
		
		return false;
	}

	public static bool HasForSaleItemsOfAnyType()
	{
		for (int itemSlotType = 0; itemSlotType < (int)ItemSlotType.Num; ++itemSlotType)
		{
			if (HasForSaleItemsOfType((ItemSlotType)itemSlotType))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static List<ItemData> GetListOfActionableItems(List<ItemData> inItems)
	{
		List<ItemData> toReturn = new List<ItemData>();

		foreach (ItemData itemData in inItems)
		{
			ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
			
			// An item is actionable when it is not locked and its next-level cost exists and is
			// affordable with soft currency.
			if (itemStatus != ItemStatus.Locked)
			{
				CurrencyCollection cost = GetCostForNextLevel(itemData);

				if (cost != null &&
				    PersistentPlayerData.Instance.PlayerBank.CanAfford(cost, CurrencyOption.Soft))
				{
					toReturn.Add(itemData);
				}
			}
		}

		return toReturn;
	}

	public static List<ItemData> GetListOfUnlockedUnownedItems(List<ItemData> inItems)
	{
		List<ItemData> toReturn = new List<ItemData>();

		foreach (ItemData itemData in inItems)
		{
			ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
			
			if (itemStatus == ItemStatus.ForSale ||
			    itemStatus == ItemStatus.NewlyUnlocked)
			{
				toReturn.Add(itemData);
			}
		}

		return toReturn;
	}

	public static ItemData GetFirstUnownedItem(List<ItemData> inItems)
	{
		foreach (ItemData itemData in inItems)
		{
			ItemStatus status = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);

			// The comparison relies on ItemStatus declaration order: any status declared before
			// Owned counts as unowned.
			if (status < ItemStatus.Owned)
			{
				return itemData;
			}
		}

		return null;
	}

	public static ItemData GetFirstEquippedItem(List<ItemData> inItems)
	{
		foreach (ItemData itemData in inItems)
		{
			ItemStatus status = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);

			if (status == ItemStatus.Equipped)
			{
				return itemData;
			}
		}

		return null;
	}

	public static bool HasGoldDoubler()
	{
		// True when this one item's status is Owned or any status declared after it.
		return PersistentPlayerData.Instance.GetItemStatus("GoldDoubler3") >= ItemStatus.Owned;
	}

	public static ItemData GetNextBestUnownedItemForSlot(ItemSlotType inSlotType)
	{
		ItemSlotInfo itemSlotInfo = ItemManager.Instance.GetItemSlotInfo(inSlotType);
		List<ItemData> itemsOfType = ItemManager.Instance.GetItemsForSlot(inSlotType);

		// Slots with an item list always received an ItemSlotInfo in Load, and the || stops before
		// the info is read for slots without a list. DoNothing slots never recommend anything.
		if (itemsOfType == null || itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.DoNothing)
		{
			return null;
		}

		List<ItemData> possibleItems = new List<ItemData>();

		for (int i = 0; i < itemsOfType.Count; ++i)
		{
			ItemData itemData = itemsOfType[i];

			// For MultiEquippedAlways, every item that can still be bought or upgraded is a
			// candidate, and one is picked at random below.
			if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.MultiEquippedAlways)
			{
				if (IsUpgradeOrPurchaseAvailable(itemData))
				{
					possibleItems.Add(itemData);
				}
				
				continue;
			}

			if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.SingleEquipped)
			{
				ItemStatus status = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);

				if (status == ItemStatus.ForSale || status == ItemStatus.NewlyUnlocked || status == ItemStatus.Locked)
				{
					possibleItems.Add(itemData);
				}
				else
				{
					// For SingleEquipped, any owned-type status clears the candidates. For
					// statuses [Owned, ForSale, Owned, Locked, ForSale], the list resets at the
					// second Owned and ends as [Locked, ForSale], so the Locked item is returned.
					possibleItems.Clear();
				}
			}
		}

		if (possibleItems.Count > 0)
		{
			if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.SingleEquipped && possibleItems.Count > 0)
			{
				return possibleItems[0];
			}

			// Random.Range with int bounds excludes the upper bound, so every candidate index can
			// be chosen.
			return possibleItems[UnityEngine.Random.Range(0, possibleItems.Count)];
		}

		return null;
	}

	/// Gets the power of the boom shroom after taking into account bonuses from other items
	public static int GetBoomShroomPower()
	{
		// Starts at 1 and adds each equipped item's and permanent buff's BoomShroomDamageIncrease
		// at its current level. Increases of 2 and 1 give a power of 4.
		int boomShroomPower = 1;

		foreach (ItemData itemData in PersistentPlayerData.Instance.EquippedItems)
		{
			boomShroomPower += GetItemBoomShroomDamageIncrease(itemData);
		}

		foreach (ItemData itemData in PersistentPlayerData.Instance.PermanentBuffs)
		{
			boomShroomPower += GetItemBoomShroomDamageIncrease(itemData);
		}

		return boomShroomPower;
	}

	public static void AddInItemWealth(PlayerBank ioBank, PersistentPlayerData inPlayerData)
	{
		// Adds the item costs into ioBank in place; levels come from inPlayerData.
		List<string> itemIds = inPlayerData.OwnedItemIds;

		foreach (string itemId in itemIds)
		{
			ItemData itemData = ItemManager.Instance.GetItemByID(itemId);
			int itemLevel = inPlayerData.GetItemLevel(itemData);

			// Adds the cost of levels 0 (the purchase) up to the current level; this is the range
			// GetCostForLevel is called with here.
			for (int levelNum = 0; levelNum <= itemLevel; ++levelNum)
			{
				CurrencyCollection itemCost = itemData.GetCostForLevel(levelNum);

				if (itemCost != null)
				{
					ioBank.AddCurrency(itemCost);
				}
			}
		}
	}

	public static void UnlockItems(List<string> inItemIds)
	{
		foreach (string itemId in inItemIds)
		{
			PersistentPlayerData.Instance.UnlockItem(itemId);
		}
	}

	public static int GetHardEquivalent(PlayerBank inBank)
	{
		// THIS HAS TO MATCH CODE IN PlayerBank.GetRealWorldAmountFromPlayerInventory()
		int hardEquivalent = inBank[CurrencyType.Hard] +
							inBank[CurrencyType.Gold] / TuningVariables.Instance.GoldPerHard +
							inBank[CurrencyType.ForestToken] * TuningVariables.Instance.HardPerCollectable +
							inBank[CurrencyType.WinterToken] * TuningVariables.Instance.HardPerCollectable +
							inBank[CurrencyType.EgyptToken] * TuningVariables.Instance.HardPerCollectable;
		return hardEquivalent;
	}

	public static int GetGoldEquivalent(PlayerBank inBank)
	{
		// THIS HAS TO MATCH CODE IN PlayerBank.GetRealWorldAmountFromPlayerInventory()
		int goldEquivalent =    inBank[CurrencyType.Hard] * TuningVariables.Instance.GoldPerHard +
								inBank[CurrencyType.Gold] +
								inBank[CurrencyType.ForestToken] * TuningVariables.Instance.HardPerCollectable * TuningVariables.Instance.GoldPerHard +
								inBank[CurrencyType.WinterToken] * TuningVariables.Instance.HardPerCollectable * TuningVariables.Instance.GoldPerHard +
								inBank[CurrencyType.EgyptToken] * TuningVariables.Instance.HardPerCollectable * TuningVariables.Instance.GoldPerHard;
		return goldEquivalent;
	}

	// Make a string of all the items the player has equipped
	public static string GetEquippedString(PersistentPlayerData inPlayerData)
	{
		StringBuilder builder = new StringBuilder();
		// Builds "id:level " entries, each with a trailing space. Status is read from
		// PersistentPlayerData.Instance, while the IDs and levels come from inPlayerData.
		List<string> itemIds = inPlayerData.OwnedItemIds;

		foreach (string itemId in itemIds)
		{
			if (PersistentPlayerData.Instance.GetItemStatus(itemId) == ItemStatus.Equipped)
			{
				builder.Append(itemId);
				builder.Append(':');
				builder.Append(inPlayerData.GetItemLevel(itemId));
				builder.Append(' ');
			}
		}

		return builder.ToString();
	}

	private static int GetItemBoomShroomDamageIncrease(ItemData inItem)
	{
		// A null item or missing stats contributes 0 to the boom shroom power.
		if (inItem != null)
		{
			ItemStats itemStats = GetStatsForCurrentLevel(inItem);

			if (itemStats != null)
			{
				return itemStats.BoomShroomDamageIncrease;
			}
		}

		return 0;
	}
}
