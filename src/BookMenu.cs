/*
 * Builds the book screen. At start it creates a row of chapter tabs and a table-of-contents list
 * of chapter buttons; selecting a chapter from a button or tab replaces that list with entry rows
 * in a draggable list. Every created row is tracked in _CurrentEntries, so SelectChapter can
 * destroy the old contents before building new ones. A bottom banner ad is shown while the menu
 * exists and hidden when it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BookMenu : BaseMenu
{
	[SerializeField]
	UILabel _ChapterHeader;

	[SerializeField]
	BookEntry _EntryPrefab;

	[SerializeField]
	ChapterEntry _ChapterEntryPrefab;

	[SerializeField]
	ChapterTab _ChapterTabEntryPrefab;

	[SerializeField]
	BookEntry _CenteredEntryPrefab;

	[SerializeField]
	UIDragObject _ScrollingList;

    [SerializeField]
    GameObject _BackgroundAnchorTarget;

    [SerializeField]
    GameObject _TabAnchorTarget;

	[SerializeField]
	Transform _FillScreenTransform;

	/// <summary>
	/// _Spacer is the vertical gap between stacked rows, and _ChapterSelectionHeight is the y
	/// position of the first chapter button.
	/// </summary>
	float _Spacer = 15;
	float _ChapterSelectionHeight = 225;

	List<GameObject> _CurrentEntries = new List<GameObject>();
	List<ChapterTab> _ChapterTabs = new List<ChapterTab>();

    void Start()
    {
		MenuManager.Instance.SetOnlyMenu(this);

        CreateChapterList();
        CreateChapterTabs();
        PlatformServices.Instance.Ads.ShowBannerAd(BannerLocation.Bottom);
    }

    void OnDestroy()
    {
        PlatformServices.Instance.Ads.HideAllBannerAds();
    }

    void CreateChapterTabs()
    {
        List<BookManager.BookChapterData> chapters = BookManager.Instance.Chapters;
        // This sorts the shared chapter list in place with the table of contents first, so the tab
        // order matches the chapter list.
        chapters.Sort(SortChaptersByLocalizedName);

        for (int i = 0, max = chapters.Count; i < max; ++i)
        {
            BookManager.BookChapterData chapter = chapters[i];

			ChapterTab newTab = ((GameObject)Instantiate (_ChapterTabEntryPrefab.gameObject)).GetComponent<ChapterTab> ();
			Transform newTabTransform = newTab.transform;
			newTabTransform.parent = _TabAnchorTarget.transform;
			newTabTransform.localPosition = new Vector3 (0, 0, 0);
			newTabTransform.localRotation = Quaternion.identity;
			newTabTransform.localScale = Vector3.one;
            // The index and count let each tab take its own equal slice of the anchor target's
            // width.
            newTab.Init (chapter, i, max, _TabAnchorTarget);
            _ChapterTabs.Add (newTab);
        }
    }

	// Creates a list of initial chapter buttons
	void CreateChapterList()
	{
		Vector3 inPosition = new Vector3 (0, _ChapterSelectionHeight, 0);
		List<BookManager.BookChapterData> chapters = BookManager.Instance.Chapters;
        chapters.Sort(SortChaptersByLocalizedName);

		for (int i = 0, max = chapters.Count; i < max; ++i) 
		{
			BookManager.BookChapterData inData = chapters[i];
			if( inData.Chapter != BookChapter.TableOfContents )
			{
				ChapterEntry entry = ((GameObject)Instantiate (_ChapterEntryPrefab.gameObject)).GetComponent<ChapterEntry> ();
				Transform entryTransform = entry.transform;
				entryTransform.parent = _FillScreenTransform;
				entryTransform.localPosition = inPosition;
				entryTransform.localRotation = Quaternion.identity;
				entryTransform.localScale = Vector3.one;
				entry.Init (inData);
	
				// Buttons stack downward: with heights of 100, they sit at y 225, 110 and -5.
				inPosition.y -= entry.Height + _Spacer;
				_CurrentEntries.Add (entry.gameObject);
			}
		}

		// Chapter buttons are parented outside the draggable list, so dragging is turned off.
		_ScrollingList.enabled = false;
	}

    /// <summary>
    /// The table of contents sorts first; other chapters are compared by localized name with the
    /// culture-sensitive string.Compare.
    /// </summary>
    public static int SortChaptersByLocalizedName(BookManager.BookChapterData a, BookManager.BookChapterData b)
    {
		if(a.Chapter == BookChapter.TableOfContents)
		{
			return -1;
		}
		else if(b.Chapter == BookChapter.TableOfContents)
        {
            return 1;
        }
		return string.Compare(LM.Localize(a.Name + "ChapterName"), LM.Localize(b.Name + "ChapterName"));
    }

	void CreateEntriesFromEntryDataList(List<BookManager.BookEntryData> inEntries)
	{
		GameObject entryPrefab = null;
		// English uses the regular entry layout; every other language uses the centered prefab.
		if(LocalizationManager.Instance.CurrentLanguage == SystemLanguage.English )
		{
			entryPrefab = _EntryPrefab.gameObject;
		}
		else
		{
			entryPrefab = _CenteredEntryPrefab.gameObject;
		}

		Vector3 inPosition = new Vector3 (0, -60, 0);
		int index = 0;
		foreach (BookManager.BookEntryData inData in inEntries) 
		{
			// Instantiate a new book entry.. 
			BookEntry entry = ((GameObject)Instantiate (entryPrefab)).GetComponent<BookEntry> ();
			Transform entryTransform = entry.transform;
			entryTransform.parent = _ScrollingList.transform;
			entryTransform.localPosition = inPosition;
			entryTransform.localRotation = Quaternion.identity;
			entryTransform.localScale = Vector3.one;
			// The running index drives the left/right alternation in BookEntry.Init.
			entry.Init(inData, index, _BackgroundAnchorTarget);
			

			// 015 spacing between the entries. 
			inPosition.y -= entry.Height + _Spacer;
			_CurrentEntries.Add (entry.gameObject);
			++index;
		}
		_ScrollingList.enabled = true;
		// The list's drag position is reset to y -45 each time a chapter is built.
		_ScrollingList.transform.localPosition = new Vector3 (0, -45f, 0);
	}

	// Wipes them. 
	void RemoveEntries()
	{
		// This removes chapter buttons and entry rows alike, since both are tracked here.
		foreach (GameObject entry in _CurrentEntries) 
		{
			Destroy(entry);
		}
		_CurrentEntries.Clear();
	}

	// Select a chapter to view. 
	public void SelectChapter(BookManager.BookChapterData chapterData)
	{
		RemoveEntries();

		BookChapter chapter = chapterData.Chapter;
        _ChapterHeader.text = LM.Localize (chapterData.Header + "Subtitle");

        foreach (ChapterTab chapterTab in _ChapterTabs)
        {
            // The selected tab gets SetBrightened, which sets half alpha; the rest get full alpha.
            if (chapterTab.Chapter == chapter)
            {
                chapterTab.SetBrightened ();
            }
            else
            {
                chapterTab.SetDarkened ();
            }
        }

		switch(chapter)
		{
		// The table of contents rebuilds the chapter buttons, which re-sorts the chapter list.
		case BookChapter.TableOfContents:
			CreateChapterList();
			break;
		case BookChapter.Areas:
			CreateEntriesFromEntryDataList(BookManager.Instance.AreaEntries);
			break;
		default:
			CreateEntriesFromEntryDataList(BookManager.Instance.GetEntriesForChapter(chapter));
			break;
		}
	}

	public void GoBack()
	{
		// The returned load operation is not kept.
		Application.LoadLevelAsync("MainMenu");
	}
}
