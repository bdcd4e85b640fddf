/*
 * On first access to Instance, loads a table from the cached backend "Food" data that maps each
 * food type to its heal amount, and answers heal lookups from that table.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class FoodHealManager
{
    private FoodHealManager()
    {
        Load();
    }


    private void Load()
    {
        JSONClass root = CachedBackendDataManager.Instance.GetJSONData("Food");
        
        JSONArray foodsArray = root[ "Foods" ].AsArray;
        foreach( JSONNode foodNode in foodsArray )
        {
            // Enum.Parse throws on a name that is not a FoodType, and Add throws if a food type is
            // listed twice.
            FoodType foodType = (FoodType) System.Enum.Parse( typeof( FoodType ), foodNode[ "FoodType" ].Value );
            int healAmount = foodNode[ "HealAmount" ].AsInt;
            _FoodHealAmounts.Add( foodType, healAmount );
        }
    }


    public int GetHealAmount( FoodType inFoodType )
    {
        // Food types missing from the data heal for 0.
        if( _FoodHealAmounts.ContainsKey( inFoodType ) )
        {
            return( _FoodHealAmounts[ inFoodType ] );
        }
        return( 0 );
    }


    private Dictionary<FoodType, int> _FoodHealAmounts = new Dictionary<FoodType, int>();

    #region Singleton
    private static FoodHealManager _Instance = null;
    public static FoodHealManager Instance
    {
        get
        {
            if( _Instance == null )
            {
                _Instance = new FoodHealManager();
            }
            return( _Instance );
        }
    }
    #endregion
}
