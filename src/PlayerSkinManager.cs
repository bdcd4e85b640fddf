/*
 * Loads every skin from the cached backend data once, when the shared instance is first read, and
 * indexes each skin by name. Lookups by name return the skin's prefab, mannequin, slot transform
 * or replacement item id. When the skin or entry is missing, they return null, a new
 * LocalTransform or the given item id.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class PlayerSkinManager {

	#region INSTANCE FIELDS
	
	private Dictionary< string, PlayerSkin > _PlayerSkins = new Dictionary<string, PlayerSkin>();
	
	#endregion
	
	#region INSTANCE FUNCTIONS
	
	private PlayerSkinManager()
	{
		LoadPlayerSkinsFromJSON();
	}
	
	#endregion
	
	#region INSTANCE PROPERTIES
	
	private static PlayerSkinManager _Instance = null;
	public static PlayerSkinManager Instance 
	{
		get 
		{
			if( _Instance == null) {
				_Instance = new PlayerSkinManager();
			}
			return _Instance;		
		}
	}
	
	#endregion
	
	#region INSTANCE FUNCTIONS

	private void LoadPlayerSkinsFromJSON()
	{
		JSONClass fullFile = CachedBackendDataManager.Instance.GetJSONData( "PlayerSkins" );
		// The data must hold a Skins array of objects, each of which becomes one PlayerSkin.
		JSONArray skinsArray = fullFile[ "Skins" ].AsArray;
		foreach( JSONClass skinClass in skinsArray )
		{
			PlayerSkin skin = new PlayerSkin( skinClass );
			// Dictionary.Add throws on a repeated or null name, so each skin needs a distinct
			// name.
			_PlayerSkins.Add( skin.Name, skin );
		}
		
	}
	
	public bool HasPlayerSkin( string inName )
	{
		return _PlayerSkins.ContainsKey( inName );
	}
	
	public GameObject GetPlayerPrefabByName( string inName )
	{
		PlayerSkin skin = null;
		if( _PlayerSkins.TryGetValue( inName, out skin ) )
		{
			return skin.PlayerPrefab;
		}
		return null;
	}
	
	public GameObject GetPlayerMannequinByName( string inName )
	{
		PlayerSkin skin = null;
		if( _PlayerSkins.TryGetValue( inName, out skin ) )
		{
			return skin.PlayerMannequin;
		}
		return null;
	}
	
	public LocalTransform GetItemTransformForSlot( string inName, ItemSlotType inSlotType )
	{
		LocalTransform transform = new LocalTransform();
		PlayerSkin skin = null;
		LocalTransform outValue; 
		if( _PlayerSkins.TryGetValue( inName, out skin ) && skin.ItemSlotTransforms.TryGetValue( inSlotType, out outValue ) )
		{
			transform = outValue;
		}
		return transform;
	}
	
	/// <summary>
	/// Example: if the named skin maps item id A to B in this slot, asking for A returns B; any
	/// other id or slot, or an unknown skin, returns the id unchanged.
	/// </summary>
	public string GetItemIDForPlayerSkin( string inName, string inItemID, ItemSlotType inSlotType )
	{
		string prefabName = inItemID;
		
		PlayerSkin skin = null;
		if( _PlayerSkins.TryGetValue( inName, out skin ) )
		{
			Dictionary< string, string > inValue = new Dictionary<string, string>();
			string outValue;
			
			if( skin.ItemPrefabReplacement.TryGetValue(inSlotType, out inValue ) && inValue.TryGetValue(inItemID, out outValue ) )
			{
				prefabName = outValue;
			}
		}
		return prefabName;
	}
	#endregion
}
