/*
 * Shows a book of entries grouped into chapters, built from inspector-assigned entry and chapter
 * lists. On Awake the component publishes itself as Instance and fills a chapter-to-entries map;
 * then every chapter from Threats to Breakables has a list sorted by the compare method. Area
 * entries are built separately and lazily from the procedural event data the first time they are
 * asked for. GetSpecialInfo adds an extra stat line for a few object types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BookManager : MonoBehaviour
{
	[Serializable]
	public class BookEntryData
	{
		public string Key = string.Empty;
		[ObjectType]
		public int MonsterType;
		public GameObject Prefab;
		public Texture OverrideTexture;
		public BookChapter BookChapter;
	}
	
	[Serializable]
	public class BookChapterData
	{
		public BookChapter Chapter;
		public string Name = string.Empty;
		public string Header = string.Empty;
		public string SpriteName = string.Empty;
	}
	
	[SerializeField]
	private List<BookEntryData> _Data;
	
	[SerializeField]
	private List<BookChapterData> _ChapterData;
	
	private List<BookEntryData> _AreaEntries;
	
	private Dictionary<BookChapter, List<BookEntryData>> _ChapterToEntryMap = new Dictionary<BookChapter, List<BookEntryData>>();
	
	public static BookManager Instance { get; private set; }
	
	/// <summary>
	/// Never returns null: a missing chapter gets a new empty list, which is stored in the map.
	/// Callers get the live list, so adding to it changes what later callers see for that chapter.
	/// </summary>
	public List<BookEntryData> GetEntriesForChapter(BookChapter inChapter)
	{
		List<BookEntryData> list = null;
		if(!_ChapterToEntryMap.TryGetValue(inChapter, out list))
		{
			list = new List<BookEntryData>();
			_ChapterToEntryMap[inChapter] = list;
		}
		return list;
	}
	
	public List<BookEntryData> AreaEntries
	{
		get
		{
			// Built once and cached, so events added to the procedural event data after the first
			// access never show up here.
			if(_AreaEntries == null)
			{
				_AreaEntries = new List<BookEntryData>();
				foreach(ProceduralEventData eventData in ProceduralEventDataManager.Instance.AllEvents)
				{
					BookEntryData data = new BookEntryData();
					data.Key = eventData.Name;
					data.OverrideTexture = eventData.Texture;
					data.BookChapter = BookChapter.Areas;
					// Area entries have no object type, so MonsterType is 0 for all of them.
					data.MonsterType = 0;
					_AreaEntries.Add(data);
					_AreaEntries.Sort(CompareBookEntriesByLocalizedName);
				}
			}
			return _AreaEntries;
		}
	}
	
	void Awake()
	{
		// Instance is set before the map is built, so the last BookManager to wake replaces any
		// earlier one.
		Instance = this;
		BuildChapterToEntryMap();
	}
	
	private void BuildChapterToEntryMap()
	{
		foreach(BookEntryData entry in Data)
		{
			// Entries are added in serialized order and then sorted by the loop below, so their
			// inspector order does not affect display order.
			List<BookEntryData> list = GetEntriesForChapter(entry.BookChapter);
			list.Add(entry);
		}
		
		// Every content chapter, Threats through Breakables (the values before TableOfContents).
		for(BookChapter chapter = BookChapter.Threats; chapter <= BookChapter.Breakables; chapter++)
		{
			List<BookEntryData> list = GetEntriesForChapter(chapter);
			list.Sort(CompareBookEntriesByLocalizedName);
		}
	}
	
	/// <summary>
	/// Compares the LM.Localize results for the two keys. "Name" is appended to the key except for
	/// Areas entries, so key "Bat" sorts by the result for "BatName". An area key sorts by its bare
	/// value.
	/// </summary>
	private static int CompareBookEntriesByLocalizedName(BookEntryData a, BookEntryData b)
	{
		return string.Compare(LM.Localize(a.Key + (a.BookChapter == BookChapter.Areas ? string.Empty : "Name")), LM.Localize(b.Key + (b.BookChapter == BookChapter.Areas ? string.Empty : "Name")));
	}
	
	/// <summary>
	/// Returns a leading newline plus one label and value line, or an empty string for other types.
	/// The exploding-crate hash is checked first, so it gets the damage line even if it would also
	/// unhash to the food subtype.
	/// </summary>
	public static string GetSpecialInfo(int monsterType)
	{
		TypeList subType = TypeList.Invalid;
		MiniGameType miniGameType;
		int id = TypeHasher.UnHash((uint)monsterType, out miniGameType, out subType);
		
		if(monsterType == TypeHasher.GetHash(CrateType.ExplodingCrate, MiniGameType.MaxWalk))
		{
			return string.Format("\n{0}: {1}", LM.Localize("Damage"), ItemUtils.GetBoomShroomPower().ToString());
		}
		else if(subType == TypeList.Food)
		{
			return string.Format("\n{0}: {1}", LM.Localize("Heals"), FoodHealManager.Instance.GetHealAmount((FoodType)id).ToString());
		}
		
		return string.Empty;
	}
	
	public List<BookChapterData> Chapters { get { return _ChapterData; } }
	public List<BookEntryData> Data { get { return _Data; } }
}
