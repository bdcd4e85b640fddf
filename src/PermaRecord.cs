/*
 * Keeps running totals per hashed type key, merges other records into them, and saves them with
 * each key written as a decimal string. A total of the monster entries is computed lazily and
 * cached, with -1 meaning stale, so each mutating method resets it.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class PermaRecord
{
	private Dictionary<uint, int> _Map = new Dictionary<uint, int>();
	private int _TotalKillCount = -1;

	public PermaRecord()
	{
	}

	public PermaRecord(JSONClass inClass)
	{
		_Map.Clear();
		foreach (KeyValuePair<string, JSONNode> keyValuePair in inClass)
		{
			// Older saves keyed the record by monster name rather than by hashed type
			if (Enum.IsDefined(typeof(MonsterType), keyValuePair.Key))
			{
				MonsterType monsterType = (MonsterType)Enum.Parse(typeof(MonsterType), keyValuePair.Key);
				_Map[TypeHasher.GetHash(monsterType, MiniGameType.MaxWalk)] = keyValuePair.Value.AsInt;
			}
			else
			{
				// Any key that is not a monster name must parse as a uint, or parsing throws.
				_Map[uint.Parse(keyValuePair.Key)] = keyValuePair.Value.AsInt;
			}
		}
	}

	public int TotalKillCount
	{
		get
		{
			if (_TotalKillCount < 0)
			{
				int total = 0;
				foreach (KeyValuePair<uint, int> entry in _Map)
				{
					MiniGameType gameType;
					TypeList listType;
					// Only entries whose hash unpacks to the Monster list count toward the total;
					// the unpacked game type is ignored.
					TypeHasher.UnHash(entry.Key, out gameType, out listType);
					if (listType == TypeList.Monster)
					{
						total += entry.Value;
					}
				}
				_TotalKillCount = total;
			}
			return _TotalKillCount;
		}
	}

	public void AddInPermaRecord(PermaRecord inPermaRecord)
	{
		_TotalKillCount = -1;
		foreach (KeyValuePair<uint, int> entry in inPermaRecord._Map)
		{
			uint hashedType = entry.Key;
			int value = entry.Value;
			// Keys missing here start at zero, so merging a count of 2 into an existing 3 gives 5.
			_Map[hashedType] = GetValue(hashedType) + value;
		}
	}

	public void IncrementValue(uint inHashedType)
	{
		_TotalKillCount = -1;
		_Map[inHashedType] = GetValue(inHashedType) + 1;
	}

	public void IncrementValue(uint inHashedType, int inIncrement)
	{
		_TotalKillCount = -1;
		_Map[inHashedType] = GetValue(inHashedType) + inIncrement;
	}

	public int GetValue(uint inHashedType)
	{
		int outValue = 0;
		_Map.TryGetValue(inHashedType, out outValue);
		return outValue;
	}

	public JSONClass GetAsJSON()
	{
		JSONClass outClass = new JSONClass();
		foreach (KeyValuePair<uint, int> entry in _Map)
		{
			outClass[entry.Key.ToString()] = new JSONData(entry.Value);
		}
		return outClass;
	}
}
