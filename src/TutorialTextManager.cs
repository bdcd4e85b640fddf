/*
 * Builds a lookup of tutorial popup parameters from the cached backend JSON under the
 * TutorialPopups key. The lookup is built when the lazily created singleton is first used and is
 * then read by popup key.
 */
using UnityEngine;
using System.Collections.Generic;


public class TutorialTextManager
{
	private const string TutorialDataKey = "TutorialPopups";

	public TutorialTextManager()
	{
		SimpleJSON.JSONClass theJSONData = CachedBackendDataManager.Instance.GetJSONData(TutorialDataKey);
		// Each entry's key becomes the lookup key and its object value becomes a PopupParams;
		// indexer assignment means a later entry with the same key replaces an earlier one.
		foreach(KeyValuePair<string, SimpleJSON.JSONNode> popup in theJSONData)
		{
			SimpleJSON.JSONClass paramsClass = popup.Value.AsObject;
			PopupParams popupParams = new PopupParams(paramsClass);
			_PopupParams[popup.Key] = popupParams;
		}
	}

	/// <summary>
	/// Field initializers run before the constructor body, so this dictionary exists when the
	/// constructor fills it.
	/// </summary>
	private Dictionary<string, PopupParams> _PopupParams = new Dictionary<string, PopupParams>();
	
	private static TutorialTextManager _Instance = null;
	public static TutorialTextManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new TutorialTextManager();						
			}
			return _Instance;
		}					
	}

	/// <summary>
	/// The body is empty; reaching it through Instance is enough to trigger the one-time load in
	/// the constructor.
	/// </summary>
	public void EnsureLoaded()
	{
	}
		
	public PopupParams GetPopupParams(string inKey) 
	{
		PopupParams popupParams = null;
		// A missing key yields null.
		_PopupParams.TryGetValue(inKey, out popupParams);
		return popupParams;
	}

	private string GetStringFromKey(SimpleJSON.JSONClass inObject, string inKey)
	{
		SimpleJSON.JSONNode value;
		if (inObject.TryGetValue(inKey, out value))
		{
			return value.Value;
		}
		// A missing key gives the empty string rather than null.
		return string.Empty;
	}

}
