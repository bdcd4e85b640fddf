/*
 * Holds the stat changes an item applies at a given level, filled from a JSON object. Properties
 * have private setters, so outside code reads but never assigns them. Every property here is
 * picked up by reflection in ItemStatDescriptionBuilder, where int values show as plain numbers
 * and float values as multipliers.
 */
using SimpleJSON;
using UnityEngine;

// Stat modifications that items can make
public class ItemStats
{
//----------------------------------------------------------------------//
// Initialization														//
//----------------------------------------------------------------------//
	public ItemStats(JSONClass inClass)
	{
		// The constructor hands this instance and the JSON object to the JSONUtils loader; any
		// property it does not set keeps its default of 0.
		JSONUtils.LoadFieldsAndPropertiesFromJSON<ItemStats>(this, inClass);
	}

//----------------------------------------------------------------------//
// Public member variables												//
//----------------------------------------------------------------------//
	public int          DamageAddition { get; private set; }
	public int          HPAddition { get; private set; }
	public int          FoodHPAddition { get; private set; }
	public int          CoinMagnetRadius { get; private set; }
	/// <summary>
	/// The float stats are multipliers. In descriptions a value of 0 counts as unset and 1 as no
	/// change.
	/// </summary>
	public float        AxeSpeedMultiplier { get; private set; }
	public float        AxeDistanceMultiplier { get; private set; }
	public float        GoldMultiplier { get; private set; }
	public float        RockGemChanceMultiplier { get; private set; }
	public float        MammothBootsIncrease { get; private set; }
	public float        MammothMagenetIncrease { get; private set; }
	public float        MammothFoodIncrease { get; private set; }
	public float        ScoreDoublerTimeIncrease { get; private set; }
	public int		    BoomShroomDamageIncrease { get; private set; }
	public float        InvulnerabilityTimeIncrease { get; private set; }
	public float		GoldBushValueIncrease { get; private set; }
}
