/*
 * Counts how many times each named event tile has been used and saves those counts as a flat JSON
 * object of name to count, which the second constructor reads back.
 */
using System.Collections.Generic;
using SimpleJSON;

public class EventTileTracker
{
	private Dictionary<string, int> _EventToUseCount = new Dictionary<string, int>();

	public EventTileTracker()
	{
		// This will always be here. We need to ensure we have at least one event tile in play
		RegisterUse("Forest");
	}

	public EventTileTracker(JSONClass inJSON)
	{
		foreach (KeyValuePair<string, JSONNode> keyValuePair in inJSON)
		{
			_EventToUseCount[keyValuePair.Key] = keyValuePair.Value.AsInt;
		}
	}

	public JSONClass GetAsJSON()
	{
		JSONClass outClass = new JSONClass();

		foreach (KeyValuePair<string, int> eventJSONPair in _EventToUseCount)
		{
			outClass[eventJSONPair.Key] = new JSONData(eventJSONPair.Value);
		}

		return outClass;
	}

	public int GetUseCount(string inEventName)
	{
		int outValue = 0;
		_EventToUseCount.TryGetValue(inEventName, out outValue);
		return outValue;
	}

	public int RegisterUse(string inEventName)
	{
		// An unseen name counts from zero, so its first use stores and returns 1.
		return _EventToUseCount[inEventName] = GetUseCount(inEventName) + 1;
	}
}
