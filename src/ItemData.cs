/*
 * Builds one item's definition from a JSON node. It first parses an optional upgrade path into
 * per-level cost and stats, and an optional purchase currency bonus. It then fills public fields
 * reflectively from the same node, applies derived defaults and caches a numeric primary attribute
 * picked by field name. The bonus item is resolved lazily through ItemManager on first access.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SimpleJSON;

public class ItemData
{
    public string IDString;
    public string Name;
    public ItemStatus DefaultStatus;
    public ItemSlotType ItemSlotType;
    public bool IsConsumable;

    public string SpriteName;
    public Rect SheetTexCoords;

    public string HintTextOverride;
    public string DealCenturyDisclaimer;
    public CurrencyCollection CurrencyBonusOnPurchase;
    public string ItemIDBonusOnPurchase;
    public bool ShouldUnlockAllOnPurchase;
    
    public bool DoesRequirePreviousItem;
    public bool ShouldHideMaterialUnderneath;

    public string FormattedRealMoneyPrice;
    public float RealMoneyPrice;

    public SpecialRequirement SpecialRequirement;
    public string Description;

    public bool CanCancelAxe;
    public bool ShouldRemoveAds;
    public int RequiredPlayerLevel;

    public Vector3 DisplayPosition;
    public Vector3 DisplayRotation;
    public Vector3 DisplayScale;
    public Vector3 ShopDisplayPosition;
    public Vector3 ShopDisplayRotation;
    public Vector3 ShopDisplayScale;
    public Vector3 UnlockDisplayPosition;
    public Vector3 UnlockDisplayRotation;
    public Vector3 UnlockDisplayScale;

    public int USCents;
    public Vector3 ShopTutorialArrowOffset;
    public bool ShouldRotateInStore = true;

    private ItemData _ItemBonusOnPurchase;
    private List<UpgradeLevel> _UpgradeLevels = new List<UpgradeLevel>();

    /// <summary>
    /// Defaults are set before LoadFieldsAndPropertiesFromJSON so values in the node can replace
    /// them; the checks after it then adjust the loaded values.
    /// </summary>
    public ItemData(JSONClass inNode, ItemSlotType inItemSlotType, string inPrimaryAttribute)
    {
        DoesRequirePreviousItem = true;

        _UpgradeLevels.Clear();

        JSONArray upgradePath = null;
        if (inNode.TryGetValue("UpgradePath", out upgradePath))
        {
            // A level with no Cost gets an empty CurrencyCollection, so GetCostForLevel returns
            // non-null for every in-range index.
            foreach (JSONClass upgradeLevelNode in upgradePath)
            {
                UpgradeLevel level = new UpgradeLevel();
                level.Stats = new ItemStats(upgradeLevelNode);

                JSONClass costNode;
                if (upgradeLevelNode.TryGetValue("Cost", out costNode))
                {
                    level.Cost = new CurrencyCollection(costNode);
                    level.Cost.AutoCalculateHardCost();
                }
                else
                {
                    level.Cost = new CurrencyCollection();
                }
                
                _UpgradeLevels.Add(level);
            }
        }

        JSONNode currencyBonusNode;
        if (inNode.TryGetValue("CurrencyBonusOnPurchase", out currencyBonusNode))
        {
            CurrencyBonusOnPurchase = new CurrencyCollection(currencyBonusNode.AsObject);
        }

        // Vector3.one works as a marker: if ShopDisplayRotation still equals (1,1,1) after
        // loading, it is replaced by DisplayRotation, even when the node set exactly (1,1,1).
        ShopDisplayPosition = new Vector3(0.0f, 20.0f, 0.0f);
        ShopDisplayRotation = Vector3.one;
        JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inNode);
        // Any special requirement forces DoesRequirePreviousItem to false, overriding the JSON
        // value.
        if (SpecialRequirement != SpecialRequirement.None)
        {
            DoesRequirePreviousItem = false;
        }
        if (ShopDisplayRotation == Vector3.one)
        {
            ShopDisplayRotation = DisplayRotation;
        }

        // Runs after the fields are loaded, so the cached value reflects the node's data.
        if (inPrimaryAttribute != null)
        {
            UpdatePrimaryAttributeValue(inPrimaryAttribute);
        }

        // Assigned last, so the argument wins over any slot type read from the node.
        ItemSlotType = inItemSlotType;
    }

    /// <summary>
    /// With no upgrade path this is -1, and both level getters return null for every index.
    /// </summary>
    public int MaxLevel { get { return _UpgradeLevels.Count - 1; } }
    
    public float PrimaryAttributeValue { get; private set; }

    /// <summary>
    /// If the lookup returns null, it is retried on every access because the cache stays null.
    /// </summary>
    public ItemData ItemBonusOnPurchase
    {
        get
        {
            if (_ItemBonusOnPurchase == null && !string.IsNullOrEmpty(ItemIDBonusOnPurchase))
            {
                _ItemBonusOnPurchase = ItemManager.Instance.GetItemByID(ItemIDBonusOnPurchase);
            }
            
            return _ItemBonusOnPurchase;
        }
    }

    /// <summary>
    /// GetField with only a name finds public fields, so only public float or int fields count; an
    /// unknown name or another type leaves the value at 0. For example "RequiredPlayerLevel"
    /// holding 5 gives 5.0.
    /// </summary>
    private void UpdatePrimaryAttributeValue(string inPrimaryAttribute)
    {
        FieldInfo primaryFieldInfo = typeof(ItemData).GetField(inPrimaryAttribute);
        if (primaryFieldInfo != null)
        {
            object primaryValue = primaryFieldInfo.GetValue(this);
            
            if (primaryValue is float)
            {
                PrimaryAttributeValue = (float)primaryValue;
            }
            else if (primaryValue is int)
            {
                PrimaryAttributeValue = (int)primaryValue;
            }
        }
    }

    /// <summary>
    /// Out-of-range indices return null; with three levels, index 3 or -1 both give null.
    /// </summary>
    public CurrencyCollection GetCostForLevel(int inLevelIndex)
    {
        if (inLevelIndex < _UpgradeLevels.Count && inLevelIndex >= 0)
        {
            return _UpgradeLevels[inLevelIndex].Cost;
        }
        
        return null;
    }

    public ItemStats GetStatsForLevel(int inLevelIndex)
    {
        if (inLevelIndex < _UpgradeLevels.Count && inLevelIndex >= 0)
        {
            return _UpgradeLevels[inLevelIndex].Stats;
        }
        
        return null;
    }

    public override string ToString()
    {
        return IDString;
    }

    public class UpgradeLevel
    {
        public CurrencyCollection Cost;
        public ItemStats Stats;
    }
}
