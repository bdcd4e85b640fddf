/*
 * Chooses which hint to show at the end of a run and hands it to the shop screen. The lazily
 * created singleton loads the backend Hints data once, keeping the Random array as a list drawn
 * from in turn and the Contextual object as a dictionary keyed by name. GetWrapUpHint walks a
 * fixed priority chain of player-data checks and returns the first match. CacheHintForShop or
 * CacheGoldDoublerHintForShop stores a hint, and GetCachedShopHint hands it out once and clears
 * it, with a cheat-forced hint taking precedence.
 */
using SimpleJSON;
using System;
using UnityEngine;
using System.Collections.Generic;

public class HintManager
{
    /// <summary>
    /// Set by the two Cache methods and cleared on every read, so each cached hint is handed out at
    /// most once.
    /// </summary>
    Hint _CachedHint;

    //  Singleton instance
    private static HintManager _Instance = null;
    /// <summary>
    /// Created on first access, so the backend hint data must be available by then; the constructor
    /// reads it immediately.
    /// </summary>
    public static HintManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new HintManager();
            }
            return _Instance;
        }
    }

    List<Hint> _RandomHints = new List<Hint>();
    Dictionary<string, Hint> _ContextualHints = new Dictionary<string, Hint>();

    public HintManager()
    {
        JSONClass hintsJSON = CachedBackendDataManager.Instance.GetJSONData("Hints");
        JSONArray randomHints = hintsJSON["Random"].AsArray;
        foreach (JSONNode node in randomHints)
        {
            _RandomHints.Add(new Hint(node.AsObject));
        }

        JSONClass contextualHints = hintsJSON["Contextual"].AsObject;
        foreach(KeyValuePair<string, JSONNode> pair in contextualHints)
        {
            // A repeated key overwrites the earlier hint instead of throwing.
            _ContextualHints[pair.Key] = new Hint(pair.Value.AsObject);
        }
    }

    public void EnsureLoaded()
    {

    }

    public Hint GetCachedShopHint()
    {
        Hint hint = GetForcedCheatHint();
        if (hint == null)
        {
            hint = _CachedHint;
        }
        // Cleared even when a cheat hint is returned, so the cached hint is discarded rather than
        // kept for a later call.
        _CachedHint = null;
        return hint;
    }

    Hint GetForcedCheatHint()
    {
        Hint result = null;
        // A non-empty ID is tried first as an item ID, then as the keywords Recent or
        // RandomAffordable, then as a contextual hint key; an unmatched key leaves result null.
        string hintID = CheatManager.Instance.ForceHint;

        if (!string.IsNullOrEmpty(hintID))
        {
            ItemData forcedItem = ItemManager.Instance.GetItemByID(hintID);
            if (forcedItem != null)
            {
                result = new Hint(forcedItem);
            }
            else if (hintID == "Recent")
            {
                result = new Hint(GetRecentlyUnlockedBuyableItem());
            }
            else if (hintID == "RandomAffordable")
            {
                result = new Hint(GetRandomAvailableUnlockedItem());
            }
            else
            {
                _ContextualHints.TryGetValue(hintID, out result);
            }
        }

        return result;
    }

    public void CacheGoldDoublerHintForShop()
    {
        _CachedHint = new Hint(ItemManager.Instance.GetItemByID("GoldDoubler3"));
    }

    public void CacheHintForShop()
    {
        _CachedHint = GetWrapUpHint();
    }

    public Hint GetWrapUpHint()
    {
        Hint hint = null;
        bool connectedToInternet = Application.internetReachability != NetworkReachability.NotReachable;
        PersistentPlayerData data = PersistentPlayerData.Instance;
        ItemData hintItem;
        
        // Branches are in priority order and only the first true check applies. The dictionary
        // indexer throws KeyNotFoundException if the hint data lacks a key named below when its
        // branch is reached.
        if (connectedToInternet && data.IsTimeForRateAppHint(10, 20))
        {
            hint = _ContextualHints["RateApp"];
        }
        else if (connectedToInternet && data.IsTimeForSignInFacebookHint(8, 25))
        {
            hint = _ContextualHints["SignInFacebook"];
        }
        else if (connectedToInternet && data.IsTimeForPostOnFacebookHint(8, 16))
        {
            hint = _ContextualHints["PostOnFacebook"];
        }
        else if (connectedToInternet && data.IsTimeForLikeOnFacebookHint(9, 25))
        {
            hint = _ContextualHints["LikeOnFacebook"];
        }
        else if (connectedToInternet && data.IsTimeForFreeStuffHint(8, 15))
        {
            hint = _ContextualHints["FreeStuff"];
        }
        else if (connectedToInternet && data.IsTimeForGoldDoublerHint(10, 10))
        {
            hint = new Hint(ItemManager.Instance.GetItemByID("GoldDoubler3"));
        }
        else if (connectedToInternet && data.IsTimeForIntroOfferHint(5, 7))
        {
            hint = new Hint(ItemManager.Instance.GetItemByID("IntroOffer"));
        }
        else if (connectedToInternet && data.IsTimeForRemoveAdsHint(5, 20))
        {            
            hint = _ContextualHints["TiredOfAds"];
        }
        else if (connectedToInternet && data.HasPurchasedIntroComboPack && PersistentPlayerData.Instance.IsTimeForBlingHint(15, 20))
        {            
            hint = new Hint(ItemManager.Instance.GetItemByID("BlingMound"));
        }
        else if (connectedToInternet && data.HasPurchasedIntroComboPack && PersistentPlayerData.Instance.IsTimeForRezTokenHint(17, 23))
        {
            hint = new Hint(ItemManager.Instance.GetItemByID("TokenBarrel"));
        }
        else if ((hintItem = GetRecentlyUnlockedBuyableItem()) != null)
        {
            // The item was assigned inside the condition above; this branch also updates player
            // data through HandleGivingItemHint before building the hint.
            data.HandleGivingItemHint();
            hint = new Hint(hintItem);
        }
        else if ((hintItem = GetRandomAvailableUnlockedItem()) != null && PersistentPlayerData.Instance.IsTimeForRandomPurchaseHint(2, 3))
        {
            // Because of short-circuit evaluation, the timing check runs only when some item was
            // found.
            hint = new Hint(hintItem);
        }
        else if (data.MaxComboCount <= 2)
        {            
            // The remaining checks use play statistics and need no connection; for example, a best
            // combo of 4 fails the first test and, if nothing earlier matched, picks Only5Combo.
            hint = _ContextualHints["Only2Combo"];
        }
        else if (data.MaxComboCount <= 5)
        {            
            hint = _ContextualHints["Only5Combo"];
        }
        else if (data.BushesDestroyed <= 3)
        {            
            hint = _ContextualHints["Only3Bushes"];
        }
        else if (data.RocksDestroyed < 1)
        {
            hint = _ContextualHints["NoRocks"];
        }
        else if (data.IsTimeForDeathHint("Blue Slime", 0, 15) && PersistentPlayerData.Instance.PlayerLevelNum < 6)
        {
            hint = _ContextualHints["KilledByBlueSlime"];
        }
        else if (data.IsTimeForDeathHint("Ogre", 0, 14) && PersistentPlayerData.Instance.PlayerLevelNum < 6)
        {
            hint = _ContextualHints["KilledByOgre"];
        }
        else if (data.IsTimeForMissionSkipHint(10, 10, 10))
        {
            hint = _ContextualHints["SkipMission"];
        }
        //  Always show a random hint for low level missions
        else if (data.PlayerLevelIndex < 7)
        {
            // At level index 7 or above with no earlier match, hint stays null and the method
            // returns null.
            hint = GetRandomHint();            
        }

        //  HACK! Make sure you can't skip hard missions
        while (   hint != null 
               && (   (data.PlayerLevelIndex >= 23 && hint == _ContextualHints["SkipMission"])
                   || (data.EquippedItems[(int)ItemSlotType.Helm].Name == "King's Crown" && hint.SpecialItemSlot == "Health")
                   || (data.EquippedItems[(int)ItemSlotType.Axe].Name == "Immortal Axe" && hint.SpecialItemSlot == "Axe")
                  ))
        {
            // The SkipMission test compares references with the dictionary's own instance, which
            // works because contextual hints are stored once; each retry draws again through
            // GetRandomHint until no condition holds.
            hint = GetRandomHint();
        }

        return hint;
    }

    Hint GetRandomHint()
    {        
        // The index is kept in persistent player data and the list size is passed in; an empty
        // Random list makes the indexer below throw.
        int randomIndex = PersistentPlayerData.Instance.IncrementRandomHintIndex(_RandomHints.Count);
        return _RandomHints[randomIndex];
    }

    /// <summary>
    /// Returns an item unlocked in the last game that is now the first purchasable entry in its
    /// slot, preferring ones the player can afford in soft currency, or null.
    /// </summary>
    ItemData GetRecentlyUnlockedBuyableItem()
    {
        ItemData itemData = null;        

        // With every item always unlocked, the method offers nothing.
        if (TuningVariables.Instance.AreAllItemsAlwaysUnlocked)
        {
            return itemData;
        }

        List<ItemData> validItems = new List<ItemData>();
        List<ItemData> validBuyableItems = new List<ItemData>();

        foreach (ItemData item in PersistentPlayerData.Instance.LastGame.ItemsUnlocked)
        {
            // Only the first NewlyUnlocked or ForSale item in a slot's list counts, so an unlock
            // that sits behind another purchasable item in the same slot is ignored.
            if (item == GetFirstForSaleItemInSlot(item.ItemSlotType) && item != null)
            {
                validItems.Add(item);
                if (ItemUtils.GetCostForNextLevel(item) == null)
                {
                    Debug.LogError("Missing Currency Collection for Item " + item.IDString);
                }

                if (PersistentPlayerData.Instance.PlayerBank.CanAfford(ItemUtils.GetCostForNextLevel(item), CurrencyOption.Soft))
                {
                    validBuyableItems.Add(item);
                }
            }
        }

        int validValidNum = validItems.Count;
        int validBuyableNum = validBuyableItems.Count;

        Debug.Log("GetRecentlyUnlockedBuyableItem.validItems: " + Utils.Concat(validItems, ','));
        Debug.Log("GetRecentlyUnlockedBuyableItem.validBuyableItems: " + Utils.Concat(validBuyableItems, ','));            

        //  First try to find a valid buyable item
        if (validBuyableNum > 0)
        {
            // UnityEngine.Random.Range with ints excludes the maximum, so with 3 buyable items the
            // index is 0, 1 or 2.
            itemData = validBuyableItems[UnityEngine.Random.Range(0, validBuyableNum)];
        }
        //  Otherwise, pick a valid item
        else if (!HasForSaleItem() && validValidNum > 0)
        {
            // Unaffordable unlocks are offered only when no slot has an affordable next item; an
            // affordable upgrade elsewhere suppresses them and the method returns null.
            itemData = validItems[UnityEngine.Random.Range(0, validValidNum)];
        }

        return itemData;
    }

    /// <summary>
    /// Despite the name, returns true only when some slot's next best unowned item is NewlyUnlocked
    /// or ForSale and is also affordable in soft currency.
    /// </summary>
    bool HasForSaleItem()
    {
        bool result = false;

        //  Loop for each item that looks at things in ForSale (not NewlyUnlocked)
        for (ItemSlotType itemSlot = ItemSlotType.Glove; itemSlot < ItemSlotType.Num; itemSlot++)
        {
            // Slots run from Glove up to but not including Num, so the enum order must keep every
            // item slot in that range.
            ItemData nextBestForSlot = ItemUtils.GetNextBestUnownedItemForSlot(itemSlot);
            if (nextBestForSlot != null)
            {
                ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(nextBestForSlot.IDString);
                if (itemStatus == ItemStatus.NewlyUnlocked || itemStatus == ItemStatus.ForSale)
                {
                    if (ItemUtils.GetCostForNextLevel(nextBestForSlot) == null)
                    {
                        Debug.LogError("Missing Currency Collection for Item " + nextBestForSlot.IDString);
                    }

                    if (PersistentPlayerData.Instance.PlayerBank.CanAfford(ItemUtils.GetCostForNextLevel(nextBestForSlot), CurrencyOption.Soft))
                    {
                        result = true;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Scans in ItemManager's list order and returns null when no item in the slot is NewlyUnlocked
    /// or ForSale.
    /// </summary>
    ItemData GetFirstForSaleItemInSlot(ItemSlotType inSlotType)
    {
        List<ItemData> itemsForSlot = ItemManager.Instance.GetItemsForSlot(inSlotType);
        for (int i = 0, imax = itemsForSlot.Count; i < imax; i++)
        {
            ItemData itemData = itemsForSlot[i];
            ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(itemData.IDString);
            if (itemStatus == ItemStatus.NewlyUnlocked || itemStatus == ItemStatus.ForSale)
            {
                return itemData;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes each slot's next best unowned item that is not Locked and picks at random from the
    /// affordable ones, else from all of them, else returns null; slots offering A (affordable) and
    /// B (not) always give A.
    /// </summary>
    ItemData GetRandomAvailableUnlockedItem()
    {
        List<ItemData> affordableItems = new List<ItemData>();
        List<ItemData> buyableItems = new List<ItemData>();
        
        for (ItemSlotType itemSlot = ItemSlotType.Glove; itemSlot < ItemSlotType.Num; itemSlot++)
        {
            ItemData nextBestForSlot = ItemUtils.GetNextBestUnownedItemForSlot(itemSlot);
            if (nextBestForSlot != null)
            {
                ItemStatus itemStatus = PersistentPlayerData.Instance.GetItemStatus(nextBestForSlot.IDString);
                if (itemStatus != ItemStatus.Locked)
                {
                    buyableItems.Add(nextBestForSlot);
                    CurrencyCollection cost = ItemUtils.GetCostForNextLevel(nextBestForSlot);
                    if (PersistentPlayerData.Instance.PlayerBank.CanAfford(cost, CurrencyOption.Soft))
                    {
                        affordableItems.Add(nextBestForSlot);
                    }
                }
            }
        }

        Debug.Log("GetRandomAvailableUnlockedItem.affordableItems: " + Utils.Concat(affordableItems, ','));
        Debug.Log("GetRandomAvailableUnlockedItem.buyableItems: " + Utils.Concat(buyableItems, ','));

        if (affordableItems.Count > 0)
        {
            return affordableItems[UnityEngine.Random.Range(0, affordableItems.Count)];
        }
        else if (buyableItems.Count > 0)
        {
            return buyableItems[UnityEngine.Random.Range(0, buyableItems.Count)];
        }

        return null;
    }
}
