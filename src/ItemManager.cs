/*
 * Loads the item catalog once from cached backend JSON, serves it to the rest of the game, and
 * turns purchase and rewarded-video callbacks into player rewards. The lazily created singleton's
 * constructor runs Load. Load builds per-slot item lists, per-slot info, an ID lookup, and lists
 * of IDs that need real money or a watched video. The constructor then replaces the IAP and ad
 * success callbacks with its own handlers. Slot-based lists are indexed by the ItemSlotType value,
 * so slots absent from the data read as null. Granting an item updates PersistentPlayerData, sends
 * analytics for paid and video items, and saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

//----------------------------------------------------------------------//
// Singleton to manage all palyer inventory data								//
//----------------------------------------------------------------------//
public class ItemManager
{
//----------------------------------------------------------------------//
// Private Member Variables 											//
//----------------------------------------------------------------------//
	private List<ItemSlotInfo>					_ItemSlotInfos = new List<ItemSlotInfo>(15);
	/// <summary>
	/// Filled in load order from items whose SpecialRequirement is RealMoney; an ID repeated in the
	/// data is added once per occurrence.
	/// </summary>
	private List<string>						_ItemsThatCostRealMoney = new List<string>();
	private List<string>						_ItemsFromWatchingAds = new List<string>();
	private List<ItemCategory>					_ItemCategories = new List<ItemCategory>();
	
	/// <summary>
	/// Holds one entry per ItemSlotType value below Num. An entry stays null when the JSON has no
	/// such slot or the slot has no "Items" array.
	/// </summary>
	public List<List<ItemData>> ItemsBySlot { get; private set; }
	/// <summary>
	/// Every loaded item keyed by IDString; when an ID repeats, the item loaded last wins.
	/// </summary>
	public Dictionary<string, ItemData> ItemsByID {get; private set;}
	public ItemSlotInfo GetItemSlotInfo(ItemSlotType inSlotType)
	{
		// Returns null for a slot the JSON did not describe; a value at or past Num is outside the
		// list.
		return _ItemSlotInfos[(int) inSlotType];
	}
	public List<string> ItemsThatCostRealMoney
	{
		get { return _ItemsThatCostRealMoney; }
	}
	public List<string> ItemsFromWatchingAds
	{
		get { return _ItemsFromWatchingAds; }
	}
	public List<ItemCategory> ItemCategories
	{
		get { return _ItemCategories; }
	}
	public List<ItemData> GetItemsForSlot(ItemSlotType inSlotType)
	{
		// The range check only covers values past the list; a slot that exists but had no item
		// array still returns null, which is why callers test for null.
		return (int)inSlotType < ItemsBySlot.Count ? ItemsBySlot[(int)inSlotType] : null;
	}
	public List<ItemData> GetItemsForCategory(string inCategory)
	{
		List<ItemData> toReturn = new List<ItemData>();
		// Only the "Bling" category is registered, so any other name yields an empty list.
		ItemCategory itemCategory = GetItemCategory(inCategory);

		if (itemCategory != null)
		{
			foreach (ItemSlotType ist in itemCategory.ItemSlotTypes)
			{
				toReturn.AddRange(GetItemsForSlot(ist));
			}
		}
		return toReturn;
	}
	public ItemData GetItemByID(string inIDString)
	{
		ItemData itemData;

		// An unknown ID gives null rather than an exception.
		if (ItemsByID.TryGetValue(inIDString, out itemData ))
		{
			return itemData;
		}

		return null;
	}

	
//----------------------------------------------------------------------//
// Singleton Members													//
//----------------------------------------------------------------------//
	public static ItemManager Instance
	{
		get
		{
			// The first access builds the instance, and with it loads all item data.
			if (_Instance == null)
			{
				_Instance = new ItemManager();
				// This runs after _Instance is stored, so any ItemManager.Instance access it
				// triggers returns this object instead of building a second one.
				PlayerLevelManager.Instance.EnsureExists();
			}
			
			return _Instance;
		}
	}
	
	private ItemManager()
	{
		Load();
		// Plain assignment replaces whatever handler these delegates held before.
		PlatformServices.Instance.IAPManager.OnPurchaseSuccessful = HandleSpecialRequirementItemObtained;
		PlatformServices.Instance.Ads.OnVideoWatchSuccessful = HandleSpecialRequirementItemObtainedFromVideo;
	}
	private static ItemManager _Instance = null;

	
//----------------------------------------------------------------------//
// Initialization code													//
//----------------------------------------------------------------------//
	private void Load()
	{
		LoadItemCategories();		
		ItemsBySlot = new List<List<ItemData>>();
		ItemsByID = new Dictionary<string, ItemData>();
		
		// Pre-filling with null makes every slot index assignable. This lets the JSON slots arrive
		// in any order, since a List indexer cannot write past Count.
		for (int i=0; i<(int)ItemSlotType.Num; ++i)
		{
			ItemsBySlot.Add(null);
			_ItemSlotInfos.Add(null);
		}
		
		JSONClass allItems = CachedBackendDataManager.Instance.GetJSONData("Items");
	
		foreach( KeyValuePair<string, JSONNode> kvp in allItems)
		{
			// Parsing ignores case. A key that names no ItemSlotType makes Enum.Parse throw, which
			// stops the whole load.
			ItemSlotType itemSlotType = (ItemSlotType) Enum.Parse(typeof(ItemSlotType), kvp.Key, true);
			JSONClass itemSlotJSON = kvp.Value.AsObject;
			ItemSlotInfo itemSlotInfo = new ItemSlotInfo(itemSlotJSON);
			_ItemSlotInfos[(int)itemSlotType] = itemSlotInfo;

			string itemsString = "Items";
			JSONNode itemsVariable;
			// A slot without "Items" still gets its ItemSlotInfo but keeps a null item list.
			if (itemSlotJSON.TryGetValue(itemsString, out itemsVariable))
			{
				ItemsBySlot[(int)itemSlotType] = LoadItemArray(itemsVariable.AsArray, itemSlotType, itemSlotInfo.PrimaryAttribute);
			}
		}
	}

	private void LoadItemCategories()
	{
		ItemCategory bling = new ItemCategory("Bling");
		bling.AddItemSlotType(ItemSlotType.Helm);
		bling.AddItemSlotType(ItemSlotType.Axe);
		bling.AddItemSlotType(ItemSlotType.Glove);
		bling.AddItemSlotType(ItemSlotType.Bracelet);
		bling.AddItemSlotType(ItemSlotType.Magnet);
		bling.AddItemSlotType(ItemSlotType.Burp);
		_ItemCategories.Add(bling);
	}

	public ItemCategory GetItemCategory(string inName)
	{
		foreach (ItemCategory ic in _ItemCategories)
		{
			if (ic.Name == inName)
			{
				return ic;
			}
		}

		return null;
	}
	/// <summary>
	/// Besides building the slot list, this adds each item to ItemsByID and to the real-money or
	/// video-ad ID lists, so ItemsByID must exist before it runs.
	/// </summary>
	private List<ItemData> LoadItemArray(JSONArray inArray, ItemSlotType inItemSlotType, string inPrimaryAttribute)
	{
		List<ItemData> itemArray = new List<ItemData>();
		
		foreach (JSONNode node in inArray.Childs)
		{
			ItemData itemData = new ItemData(node.AsObject, inItemSlotType, inPrimaryAttribute);
			itemArray.Add(itemData);
			ItemsByID[itemData.IDString] = itemData;
			
			if (itemData.SpecialRequirement == SpecialRequirement.RealMoney)
			{
				_ItemsThatCostRealMoney.Add(itemData.IDString);
			}
			else if (itemData.SpecialRequirement == SpecialRequirement.VideoAd)
			{
				_ItemsFromWatchingAds.Add(itemData.IDString);
			}
		}
		
		return itemArray;
	}
	
	/// <summary>
	/// Copies the store's price string and numeric price onto items whose ID matches a product key;
	/// products with no matching item are ignored.
	/// </summary>
	public void UpdatePricesOfIAPs()
	{
		IEnumerable<KeyValuePair<string, IAPProduct>> IAPs = PlatformServices.Instance.IAPManager.Products;
	
		
		foreach (KeyValuePair<string, IAPProduct> kvp in IAPs)
		{
			ItemData itemData = GetItemByID(kvp.Key);
			if (itemData != null)
			{
				itemData.FormattedRealMoneyPrice = kvp.Value.FormattedPrice;
				itemData.RealMoneyPrice = kvp.Value.Price;
			}
		}
	}
	
//----------------------------------------------------------------------//
// Item interfacing code												//
//----------------------------------------------------------------------//	
	private void HandleSpecialRequirementItemObtainedFromVideo(string inIDString, bool inIsForDailyLogin)
	{
		// The daily-login bonus is recorded before the item is granted, and a video always grants
		// a quantity of 1.
		if (inIsForDailyLogin)
		{
			PersistentPlayerData.Instance.DailyLoginTracker.RecordBonusReceived(true);
		}
		
		HandleSpecialRequirementItemObtained(inIDString, 1);
	}
	
	public void HandleSpecialRequirementItemObtained(string inIDString, int inQuantity)
	{
		ItemData itemData = GetItemByID(inIDString);
		// An unknown ID logs and returns before anything is granted or saved.
		if (itemData == null)
		{
			Debug.Log("Couldn't find item " + inIDString);
			return;
		}
		
		// Currency bonus just makes money, we're not actually obtaining this item
		if (itemData.CurrencyBonusOnPurchase != null)
		{
			// The currency bonus is multiplied by inQuantity, so a bonus bought three times adds
			// three times the currency.
			PersistentPlayerData.Instance.PlayerBank.AddCurrency(itemData.CurrencyBonusOnPurchase * inQuantity);
			
			if (itemData.ItemBonusOnPurchase != null)
			{
				// The bonus item is equipped once, however large inQuantity is.
				PersistentPlayerData.Instance.EquipItem(itemData.ItemBonusOnPurchase);
			}
		}
		else
		{
			// inQuantity plays no part on this path.
			PersistentPlayerData.Instance.EquipItem(itemData);
			
			if (itemData.ShouldUnlockAllOnPurchase)
			{
				PersistentPlayerData.Instance.UnlockAllItems();
			}			
		}
				
		// Set purchase-logic flags based on the type of item obtained
		switch (itemData.SpecialRequirement)
		{
		case SpecialRequirement.RealMoney:
			Analytics.Instance.SendIAPEvent(itemData.IDString, PersistentPlayerData.Instance.PlayerLevelNum, itemData.FormattedRealMoneyPrice);
			
			// Exact match on the item ID marks the intro pack as bought.
			if (itemData.IDString == "IntroOffer")
			{
				PersistentPlayerData.Instance.HasPurchasedIntroComboPack = true;
			}
			break;
			
		case SpecialRequirement.VideoAd:
			PersistentPlayerData.Instance.ReportWatchedVideoForItem(itemData);
			Analytics.Instance.SendEvent("Watched Video For Item",
								"Level",             PersistentPlayerData.Instance.PlayerLevelNum,
								"Item",              itemData.IDString);
			break;
			
		case SpecialRequirement.LikeOnFacebook:
			PersistentPlayerData.Instance.HasRewardForLikingOnFacebook = true;
			break;

		case SpecialRequirement.SignInFacebook:
			PersistentPlayerData.Instance.HasRewardForSigningInFacebook = true;
			break;

		case SpecialRequirement.LikeNorsaNoFacebook:
			PersistentPlayerData.Instance.HasRewardForLikeNorsaNoFacebook = true;
			break;

		case SpecialRequirement.FollowOnTwitter:
			PersistentPlayerData.Instance.HasRewardForFollowOnTwitter = true;
			break;

		case SpecialRequirement.LikeRaldaZo:
			PersistentPlayerData.Instance.HasRewardForLikeRaldaZo = true;
			break;

		case SpecialRequirement.DownloadMoboGenie:
			PersistentPlayerData.Instance.HasRewardForDownloadingMoboGenie = true;
			break;
		}
		
		// Reached for every item that was found, so each grant is persisted at once.
		PersistentPlayerData.Instance.Save();
	}

	/// <summary>
	/// Gets the min and max primary attributes for all items in the given slot type
	/// </summary>
	public void GetMinAndMaxPrimaryAttributesForSlotType(ItemSlotType inItemSlotType, out float minAttributeValue, out float maxAttributeValue )
	{
		// If the slot has no items, the results stay at 10000 and 0, so the minimum exceeds the
		// maximum.
		List<ItemData> items = GetItemsForSlot(inItemSlotType);
		minAttributeValue = 10000f;
		maxAttributeValue = 0f;

		foreach (ItemData itemData in items)
		{
			float attributeValue = itemData.PrimaryAttributeValue;

			minAttributeValue = Mathf.Min(attributeValue, minAttributeValue);
			maxAttributeValue = Mathf.Max(attributeValue, maxAttributeValue);
		}
	}
	
	/// <summary>
	/// Return the attribute as a formatted string (in the default case, we just return an empty string.
	/// </summary>
	public string FormatPrimaryAttribute(string inPrimaryAttribute, float inValue, string inLabelColor, bool inShouldColor)
	{
		if (string.IsNullOrEmpty(inLabelColor))
		{
			// A null or empty color falls back to this default hex value.
			inLabelColor = "fbca45ff";
		}
		
		string labelBegin, labelEnd;

		if (inShouldColor)
		{
			labelBegin = string.Format("<color=#{0}>", inLabelColor);
			labelEnd = "</color>";
		}
		else
		{
			labelBegin = string.Empty;
			labelEnd = string.Empty;
		}

		switch (inPrimaryAttribute)
		{
		case "HPAddition":
			// The value counts half hearts: an odd value shows one decimal, so 3 becomes "1.5",
			// while an even value shows a whole number, so 4 becomes "2".
			return string.Format("{0}{1}:{2} {3}", labelBegin, LM.Localize("Hearts"), labelEnd,  ((int)inValue & 1) != 0 ? (inValue * 0.5f).ToString("f1") : (inValue * 0.5).ToString("n0"));
			
		case "DamageAddition":
			return string.Format("{0}{1}:{2} {3:n0}", labelBegin, LM.Localize("Damage"), labelEnd, inValue);
			
		case "AxeSpeedMultiplier":
			// The multiplier is shown as a percent gain: 1.25 gives (1.25 - 1) * 100 = "+25%". The
			// distance case below works the same way.
			return string.Format("{0}{1}:{2} +{3:n0}%", labelBegin, LM.Localize("Speed"),  labelEnd, (inValue - 1f) * 100f );
			
		case "AxeDistanceMultiplier":
			return string.Format("{0}{1}:{2} +{3:n0}%", labelBegin, LM.Localize("Distance"), labelEnd, (inValue - 1f) * 100f);
			
		case "CoinMagnetRadius":
			// Magnet radius is printed with one decimal place.
			return string.Format("{0}{1}:{2} {3:n1}", labelBegin, LM.Localize("Power"), labelEnd, inValue);
		}

		return string.Empty;
	}
	
	public ItemData GetItemBySpecialRequirement(SpecialRequirement inSpecialRequirement)
	{
		// Only the FreeStuff slot is searched, and the first item with the matching requirement is
		// returned.
		List<ItemData> items = GetItemsForSlot(ItemSlotType.FreeStuff);

		foreach (ItemData item in items)
		{
			if (item.SpecialRequirement == inSpecialRequirement)
			{
				return item;
			}
		}

		return null;
	}
	
}
