/*
 * Builds and reveals the grid of reward tiles for a completed level, in a fixed order: currency
 * with a positive amount, then unlocked items, then unlocked events. InitForLevel clears the old
 * tiles, fits the background to the parent widget and chooses one square tile size. It then spawns
 * the tiles through SpawnGridItem, which flows them left to right and wraps to new rows.
 * SpawnGridItem relies on shared state: the _NextItemPos cursor that Reset places, the _ItemWidth
 * chosen beforehand, and _MaxHeight, which it updates for the background resize. BreakLocks is a
 * coroutine that unlocks the laid-out tiles one by one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class NGUIUnlockGridDisplay : MonoBehaviour
{
	[SerializeField]
	private NGUIUnlockGridItem _GridItemPrefab;
	[SerializeField]
	private UISprite _Background;
	[SerializeField]
	private UILabel _UnlockedLabel;
	[SerializeField]
	private Vector3 _EdgePadding = new Vector3(20.0f, 20.0f);
	[SerializeField]
	private Vector3 _InnerPadding = new Vector3(6.0f, 6.0f);

	[SerializeField]
	private float _DelayBetweenLockBreaks = 0.5f;

	private GameObject _ContinueButton;
	private float _ItemWidth;
	private Vector3 _NextItemPos;
	private float _MaxHeight;

	List<NGUIUnlockGridItem> _GridItems = new List<NGUIUnlockGridItem>();
	
	public void InitForLevel(PlayerLevel inPlayerLevel, NGUIMissionUpdateMenu inMissionUpdateMenu, GameObject inContinueButton)
	{
		Reset();
		UpdateDimensions();

		_ContinueButton = inContinueButton;

		// Kept as a float so the Ceil(count / rows) in GetItemSizeForRowCount divides fractionally
		// instead of truncating.
		float itemCount = inPlayerLevel.CurrencyCollection.Count + inPlayerLevel.ItemsUnlockedOnCompletion.Count + inPlayerLevel.EventsUnlockedOnCompletion.Count;
		float usableWidth = _Background.width - _EdgePadding.x * 2;
		// The vertical space runs from the bottom of the unlocked label down to the continue
		// button's position, less edge padding at top and bottom.
		float usableHeight = transform.localPosition.y + _UnlockedLabel.transform.localPosition.y - _UnlockedLabel.height - _ContinueButton.transform.localPosition.y - _EdgePadding.y * 2;

		float oneRowSize = GetItemSizeForRowCount(1, itemCount, usableWidth, usableHeight);
		float twoRowSize = GetItemSizeForRowCount(2, itemCount, usableWidth, usableHeight);
		// The larger tile wins. For example, with 6 items, a usable area of 400 by 300 and inner
		// padding 6, one row gives (400-30)/6 ≈ 61.7 and two rows give (400-12)/3 ≈ 129.3, so the
		// grid uses 129.3-unit tiles in two rows.
		_ItemWidth = Mathf.Max(oneRowSize, twoRowSize);

		AddCurrencyUnlocks(inPlayerLevel.CurrencyCollection, inMissionUpdateMenu);
		AddItemUnlocks(inPlayerLevel.ItemsUnlockedOnCompletion, inMissionUpdateMenu);
		AddEventUnlocks(inPlayerLevel.EventsUnlockedOnCompletion, inMissionUpdateMenu);

		_Background.height = (int)_MaxHeight;

		// Runs again so width and x position are re-applied after the background height has
		// changed.
		UpdateDimensions();
	}

	/// <summary>
	/// Columns are ceil(items / rows), and the usable width is split among them after subtracting
	/// the gaps between columns. If that many rows of that size would overflow the usable height,
	/// the size becomes height-limited instead. With zero items, colCount is 0, so the width
	/// becomes infinite and the height branch is taken.
	/// </summary>
	private float GetItemSizeForRowCount(float inRowCount, float inItemCount, float inUsableWidth, float inUsableHeight)
	{
		float colCount = Mathf.Ceil(inItemCount / inRowCount);
		float adjustedWidth = (inUsableWidth - (colCount - 1) * _InnerPadding.x) / colCount;

		if ((adjustedWidth * inRowCount) > (inUsableHeight - (inRowCount - 1) * _InnerPadding.y))
		{
			adjustedWidth = (inUsableHeight - _InnerPadding.y) / inRowCount;
		}
		
		return adjustedWidth;
	}

	public void UpdateDimensions()
	{
		UIWidget menu = transform.parent.GetComponent<UIWidget>();
		
		// Fit the menu.
		_Background.width = (int)(menu.width - 22.0f);
		
		// Tiles are laid out rightward from local x 0, so shifting left by half the background
		// width centres the grid on the parent's origin.
		Vector3 pos = transform.localPosition;
		pos.x = -_Background.width * 0.5f;
		transform.localPosition = pos;
	}

	public void Reset()
	{
		for (int i = 0, c = _GridItems.Count; i < c; ++i)
		{
			// Destroy is deferred by Unity to the end of the frame, but clearing the list at once
			// keeps BreakLocks and the layout from seeing stale tiles.
			Destroy(_GridItems[i].gameObject);
		}
		_GridItems.Clear();

		// The cursor marks the top-left corner of the next tile: edge padding in from the left,
		// just below the bottom of the label.
		_NextItemPos = new Vector3(_EdgePadding.x, -_UnlockedLabel.height + _UnlockedLabel.transform.localPosition.y, 0.0f);
	}

	public void AddItemUnlocks(List<string> inItemIds, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		for (int i = 0, c = inItemIds.Count; i < c; ++i)
		{
			ItemData itemData = ItemManager.Instance.GetItemByID(inItemIds[i]);
			NGUIUnlockGridItem item = SpawnGridItem();
			item.Init(itemData, inMissionUpdateMenu);
		}
	}

	public void AddEventUnlocks(List<string> inEventNames, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		for (int i = 0, c = inEventNames.Count; i < c; ++i)
		{
			ProceduralEventData eventData = ProceduralEventDataManager.Instance.Get(inEventNames[i]);
			NGUIUnlockGridItem item = SpawnGridItem();
			item.Init(eventData, inMissionUpdateMenu);
		}
	}

	public void AddCurrencyUnlocks(CurrencyCollection inCurrencyCollection, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		foreach (KeyValuePair<CurrencyType, int> kvp in inCurrencyCollection)
		{
			int amount = kvp.Value;
			// Only amounts above zero get a tile.
			if (amount > 0)
			{
				NGUIUnlockGridItem item = SpawnGridItem();
				item.Init(kvp.Key, kvp.Value, inMissionUpdateMenu);
			}
		}
	}

	NGUIUnlockGridItem SpawnGridItem()
	{
		NGUIUnlockGridItem item = ((GameObject)GameObject.Instantiate(_GridItemPrefab.gameObject)).GetComponent<NGUIUnlockGridItem>();
		Vector3 dimensions = new Vector3(_ItemWidth, _ItemWidth, 0.0f);
		// Sized before parenting. The Dimensions setter also rescales the tile's turntable to
		// match.
		item.Dimensions = dimensions;
		Transform itemTransform = item.transform;
		itemTransform.parent = transform;
		itemTransform.localScale = Vector3.one;
		float halfWidth = dimensions.x * 0.5f;
		// The cursor is a top-left corner and tile pivots are centred, so the position adds half
		// the width to the right and half the height downward.
		Vector3 localPos = _NextItemPos + new Vector3(halfWidth, dimensions.y * -0.5f, 0.0f);
		// This is the rightmost x a tile's edge may reach; the extra unit absorbs rounding from
		// the int background width.
		float rightPad = _Background.width - _EdgePadding.x + 1.0f; //the 1 is to account for rounding

		if (localPos.x + halfWidth > rightPad)
		{
			_NextItemPos.x = _EdgePadding.x;
			// A new row steps down by the tile height plus only half the inner padding, while
			// columns step by the full inner padding.
			_NextItemPos.y -= _InnerPadding.y * 0.5f + dimensions.y;
			localPos = _NextItemPos + new Vector3(dimensions.x * 0.5f, dimensions.y * -0.5f, 0.0f);
		}
		itemTransform.localPosition = localPos;

		// This is the distance from the origin to the bottom of the latest row, plus bottom
		// padding. For example, a cursor at y -40 with 100-unit tiles and padding 20 gives 160.
		_MaxHeight = -_NextItemPos.y + dimensions.y + _EdgePadding.y;
		_NextItemPos.x += dimensions.x + _InnerPadding.x;

		_GridItems.Add(item);

		return item;
	}
	
	/// <summary>
	/// Only locked tiles are broken, each followed by a wait; unlocked tiles such as currency are
	/// skipped with no delay.
	/// </summary>
	public IEnumerator BreakLocks()
	{
		for (int i = 0, c = _GridItems.Count; i < c; ++i)
		{
			NGUIUnlockGridItem gridItem = _GridItems[i];
			if (gridItem.IsLocked)
			{
				gridItem.BreakLock();
				yield return new WaitForSeconds(_DelayBetweenLockBreaks);
			}
		}
	}
}
