/*
 * Runs a vertical IMGUI list that draws a content provider's items inside BoxRect and scrolls them
 * by mouse drag. DoGUI, called during OnGUI, places items and recomputes the scroll limit. Update,
 * called each frame with the pointer in menu space, turns drags into scrolling and taps into item
 * clicks. On release it either snaps back inside the limits or keeps gliding while decelerating.
 * Update uses the limit from the most recent DoGUI.
 */
using System;
using UnityEngine;

[Serializable]
public class ScrollBox
{
	private BaseScrollBoxContentProvider _ContentProvider;

	[SerializeField]
	private float _Deceleration = 1f;

	[SerializeField]
	public Rect ExitItemSelectRect = new Rect(0f, 0f, 400f, 100f);

	[SerializeField]
	public Texture2D ExitItemSelectPicture;

	[SerializeField]
	public GUIStyle ExitItemSelectStyle;

	[SerializeField]
	public Rect BoxRect = new Rect(0f, 0f, 400f, 100f);

	[SerializeField]
	public GUIStyle BoxStyle;

	[SerializeField]
	private bool _ShouldClipOffscreenElement = true;

	private float _DeadZone = 3f;

	private float _SnapSpeed = 2000f;

	private Vector2 _FingerPosAtFingerDown;

	private float _ScrollOffsetAtFingerDown;

	private ScrollFingerState _FingerState;

	private float _ScrollOffset;

	private float _ScrollVelocity;

	private float _AvgScrollVelocity;

	private float _MaxScrollOffset;

	private float _DesiredScrollOffset;

	private bool _ShouldSnap;

	public BaseScrollBoxContentProvider ContentProvider
	{
		get
		{
			return _ContentProvider;
		}
		set
		{
			_ContentProvider = value;
			// A new provider always starts at the top.
			ScrollOffset = 0f;
		}
	}

	public bool IsShowing { get; set; }

	public float ScrollOffset
	{
		get
		{
			return _ScrollOffset;
		}
		set
		{
			// Setting both values leaves no pending snap distance.
			_ScrollOffset = value;
			_DesiredScrollOffset = value;
		}
	}

	public void DoGUI()
	{
		if (IsShowing)
		{
			GUI.BeginGroup(BoxRect, string.Empty, BoxStyle);
			// The limit is content height minus box height and top padding, floored at zero: 1000
			// of content, a 400 box and 20 padding give 580.
			_MaxScrollOffset = Mathf.Max(_ContentProvider.GetHeightOfAllItems() - BoxRect.height - _ContentProvider.InternalPadding.y, 0f);
			float itemTop = -_ScrollOffset + _ContentProvider.InternalPadding.y;
			_ContentProvider.DrawBackground();
			int itemCount = _ContentProvider.GetItemCount();
			for (int i = 0; i < itemCount; i++)
			{
				if (_ContentProvider.IsItemVisible(i))
				{
					float itemHeight = _ContentProvider.GetItemHeight(i);
					// Only items wholly above the box top are skipped, and they still advance
					// itemTop so later rows keep their places; hidden items take no space.
					if (!_ShouldClipOffscreenElement || (itemTop + itemHeight > 0f))
					{
						_ContentProvider.DrawElement(itemTop, i);
					}
					itemTop += itemHeight;
				}
			}
			GUI.EndGroup();
		}
	}

	public void Update(Vector2 inFingerPosInMenuSpace)
	{
		if (!IsShowing)
		{
			return;
		}
		// A hotControl of zero means no IMGUI control holds the mouse, so presses on buttons do
		// not start a scroll.
		if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0)
		{
			HandleFingerDown(inFingerPosInMenuSpace);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			HandleFingerUp();
		}
		if (_FingerState == ScrollFingerState.Down && Mathf.Abs(inFingerPosInMenuSpace.y - _FingerPosAtFingerDown.y) > _DeadZone)
		{
			_FingerState = ScrollFingerState.Dragging;
		}
		if (_FingerState == ScrollFingerState.Dragging)
		{
			// Content that fits inside the box never scrolls.
			if (_MaxScrollOffset > 0f)
			{
				float previousScrollOffset = _ScrollOffset;
				float fingerDistance = _FingerPosAtFingerDown.y - inFingerPosInMenuSpace.y;
				_ScrollOffset = _ScrollOffsetAtFingerDown + fingerDistance;
				// Overscroll is damped to a quarter: a raw -40 becomes -10, and with a limit of
				// 580 a raw 620 becomes 590.
				if (_ScrollOffset < 0f)
				{
					_ScrollOffset *= 0.25f;
				}
				else if (_ScrollOffset > _MaxScrollOffset)
				{
					_ScrollOffset = _MaxScrollOffset + (_ScrollOffset - _MaxScrollOffset) * 0.25f;
				}
				_ScrollVelocity = (_ScrollOffset - previousScrollOffset) / GameClock.Instance.PausedDeltaTime;
				_AvgScrollVelocity = 0.1f * _ScrollVelocity + 0.9f * _AvgScrollVelocity;
			}
		}
		else if (_FingerState == ScrollFingerState.Up)
		{
			if (_ShouldSnap && _ScrollOffset != _DesiredScrollOffset)
			{
				float snapStep = _SnapSpeed * GameClock.Instance.PausedDeltaTime;
				if (_ScrollOffset < _DesiredScrollOffset)
				{
					_ScrollOffset += Mathf.Min(snapStep, _DesiredScrollOffset - _ScrollOffset);
				}
				else
				{
					_ScrollOffset -= Mathf.Min(snapStep, _ScrollOffset - _DesiredScrollOffset);
				}
			}
			else if (_ScrollVelocity != 0f)
			{
				// The glide uses Time.deltaTime, sheds _Deceleration units per second each second
				// and stops at either end.
				if (_ScrollVelocity > 0f)
				{
					_ScrollOffset = Mathf.Min(_ScrollOffset + _ScrollVelocity * Time.deltaTime, _MaxScrollOffset);
					_ScrollVelocity = Mathf.Max(_ScrollVelocity - _Deceleration * Time.deltaTime, 0f);
				}
				else if (_ScrollVelocity < 0f)
				{
					_ScrollOffset = Mathf.Max(_ScrollOffset + _ScrollVelocity * Time.deltaTime, 0f);
					_ScrollVelocity = Mathf.Min(_ScrollVelocity + _Deceleration * Time.deltaTime, 0f);
				}
			}
		}
	}

	private void HandleFingerDown(Vector2 inPosition)
	{
		if (BoxRect.Contains(inPosition))
		{
			_FingerState = ScrollFingerState.Down;
			_FingerPosAtFingerDown = inPosition;
			_ScrollOffsetAtFingerDown = _ScrollOffset;
			_ShouldSnap = false;
		}
	}

	private void HandleFingerUp()
	{
		if (_FingerState == ScrollFingerState.Dragging)
		{
			// A release inside the limits sets no snap, so Update keeps gliding with the last drag
			// velocity.
			if (_MaxScrollOffset > 0f)
			{
				if (_ScrollOffset < 0f)
				{
					_DesiredScrollOffset = 0f;
					_ShouldSnap = true;
				}
				else if (_ScrollOffset > _MaxScrollOffset)
				{
					_DesiredScrollOffset = _MaxScrollOffset;
					_ShouldSnap = true;
				}
			}
		}
		else if (_FingerState == ScrollFingerState.Down)
		{
			// A press that never passed the dead zone counts as a tap at the press position.
			int indexOfItemContainingPoint = GetIndexOfItemContainingPoint(_FingerPosAtFingerDown);
			if (indexOfItemContainingPoint > -1)
			{
				_ContentProvider.HandleClickOnItem(indexOfItemContainingPoint);
			}
			_AvgScrollVelocity = _ScrollVelocity;
		}
		_FingerState = ScrollFingerState.Up;
	}

	private int GetIndexOfItemContainingPoint(Vector2 inPosition)
	{
		// Maps the point into content space (box-relative y plus offset, minus top padding) and
		// walks visible items for the first whose bottom lies below it. A point above the first
		// item selects the first visible one. A point past the end returns the last index, visible
		// or not, and an empty list returns -1, so no click fires.
		float contentY = inPosition.y - BoxRect.y + _ScrollOffset - _ContentProvider.InternalPadding.y;
		int itemCount = _ContentProvider.GetItemCount();
		float itemTop = 0f;
		for (int i = 0; i < itemCount; i++)
		{
			if (!_ContentProvider.IsItemVisible(i))
			{
				continue;
			}
			float itemBottom = itemTop + _ContentProvider.GetItemHeight(i);
			if (contentY < itemBottom)
			{
				return i;
			}
			itemTop = itemBottom;
		}
		return itemCount - 1;
	}
}
