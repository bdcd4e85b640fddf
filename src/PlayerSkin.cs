/*
 * Builds one skin definition from a JSON object: a JSON loader fills its fields and properties,
 * then each ItemSlotType name present as a key adds that slot's position, scale and rotation. Each
 * such slot also adds a map of item replacements when one is given. The two prefab properties load
 * from Resources on every read, logging an error and returning null when nothing is found.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class PlayerSkin
{
	public PlayerSkin( JSONClass inClass )
	{
		JSONUtils.LoadFieldsAndPropertiesFromJSON< PlayerSkin >( this, inClass );
		
		ItemSlotTransforms = new Dictionary< ItemSlotType, LocalTransform >();
		ItemPrefabReplacement = new Dictionary< ItemSlotType, Dictionary< string, string >>();
		
		// Names come from GetNames, so Enum.Parse always finds a matching slot for them.
		foreach( string itemSlotName in Enum.GetNames( typeof( ItemSlotType ) ) )
		{
			JSONClass slotClass = null;
			inClass.TryGetValue( itemSlotName, out slotClass );
			if( slotClass != null )
			{
				LocalTransform transform = new LocalTransform(); 
				
				Vector3 pos = Vector3.zero;
				slotClass.TryGetValue( "Offset", out pos );
				transform.Position = pos;
				
				Vector3 scale = Vector3.one;
				slotClass.TryGetValue( "Scale", out scale );
				transform.Scale = scale;
				
				Vector3 rot = Vector3.zero;
				slotClass.TryGetValue( "Rotation", out rot );
				// The rotation is read as Euler angles and stored as a quaternion.
				transform.Rotation = Quaternion.Euler( rot );
				
				ItemSlotTransforms.Add( ( ItemSlotType )Enum.Parse( typeof( ItemSlotType ), itemSlotName ), transform );
				
				JSONClass replacementObj = new JSONClass();
				// Slots without Replacements get no entry, which the manager's lookups treat as no
				// replacement.
				if( slotClass.TryGetValue( "Replacements", out replacementObj ) )
				{
					ItemPrefabReplacement.Add( ( ItemSlotType )Enum.Parse( typeof( ItemSlotType ), itemSlotName ), JSONUtils.MakeStringDictionaryFromJSONObject( replacementObj ) );
				}
			}
		}
	}
	
	public string PrefabName { get; private set; }
	public string Name { get; private set; }
	public string MannequinName { get; private set; }
	
	public Dictionary<ItemSlotType, LocalTransform> ItemSlotTransforms{ get; private set; }
	public Dictionary< ItemSlotType, Dictionary< string, string >> ItemPrefabReplacement{ get; private set; }
	
	public GameObject PlayerPrefab
	{
		get
		{ 
			GameObject prefab = ( GameObject )Resources.Load( PrefabName );
			if( prefab == null )
			{
				Debug.LogError( "Cannot find player prefab in Resources named: " + PrefabName );
			}
			return prefab;
		}
	}
	
	public GameObject PlayerMannequin
	{
		get
		{ 
			GameObject mannequin = ( GameObject )Resources.Load( MannequinName );
			if( mannequin == null )
			{
				Debug.LogError( "Cannot find mannequin prefab in Resources named: " + MannequinName );
			}
			return mannequin;
		}
	}
}
