/*
 * Loads a serialized list of CurrencyInfo entries from a Resources asset on first Instance access.
 * It then indexes that list by currency type and by theme. Lookups return null when nothing
 * matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CurrencyInfo
{
	public GameObject			InGamePickup;
	public CurrencyType			CurrencyType;
	public string				Theme;
	public Vector3				DisplayOffset				= Vector3.zero;
	public Vector3 				DisplayScale 				= Vector3.one;
	public string				NGUIColor;
	public string				Name;
	public string				Description					= string.Empty;
}

public class CurrencyPrefabMap : ScriptableObject
{
	private static CurrencyPrefabMap _Instance = null;
	public static CurrencyPrefabMap Instance
	{
		get
		{
			if( _Instance == null )
			{
				_Instance = (CurrencyPrefabMap) Resources.Load( "CurrencyPrefabMap" );
				// The lookup dictionaries are not serialized, so they must be rebuilt from the
				// list after every load.
				_Instance.BuildMaps();
			}
			return _Instance;
		}
	}
	
	[SerializeField]
	private List<CurrencyInfo> _CurrencyMap = new List<CurrencyInfo>();
	private Dictionary<CurrencyType, CurrencyInfo> _ByTypeMap = new Dictionary<CurrencyType, CurrencyInfo>();
	private Dictionary<string, CurrencyInfo> _ByThemeMap = new Dictionary<string, CurrencyInfo>();
	
	private void BuildMaps()
	{
		foreach( CurrencyInfo info in _CurrencyMap )
		{
			
			// With a duplicated type or theme, the later list entry wins. Entries with a null or
			// empty Theme can only be found by type.
			_ByTypeMap[info.CurrencyType] = info;
			if(string.IsNullOrEmpty(info.Theme) == false)
			{
				_ByThemeMap[info.Theme] = info;
			}
		}
	}
	
	public CurrencyInfo GetCurrencyInfo( CurrencyType inType )
	{
		CurrencyInfo info = null;
		_ByTypeMap.TryGetValue(inType, out info);
		return info;
	}
	
	public CurrencyInfo GetCurrencyInfoByTheme( string inTheme )
	{
		CurrencyInfo info = null;
		// A null theme makes TryGetValue throw ArgumentNullException; an unknown theme returns
		// null.
		_ByThemeMap.TryGetValue(inTheme, out info);
		return info;
	}
}
