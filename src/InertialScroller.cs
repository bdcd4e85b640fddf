/*
 * Turns left-button presses inside BoxRect into a two-axis scroll offset. The offset rubber-bands
 * past its limits and snaps to a grid of ItemSize cells on release. Update must be called every
 * frame with the pointer in the same space as BoxRect. It moves through Down, then Dragging after
 * a 3-unit dead zone, then Up. Presses outside the box leave the state unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class InertialScroller
{
	private Vector2 _ScrollOffset = new Vector2(0f, 0f);

	[SerializeField]
	public Rect BoxRect = new Rect(0f, 0f, 400f, 100f);

	private float _DeadZone = 3f;

	[SerializeField]
	private float _SnapSpeed = 4000f;

	[SerializeField]
	public Vector2 _SnapVelocityThreshold = new Vector2(30f, 30f);

	public Vector2 ItemSize = new Vector2(1f, 1f);

	private Vector2 _FingerPosAtFingerDown;

	private Vector2 _ScrollOffsetAtFingerDown;

	private ScrollFingerState _FingerState;

	private Vector2 _DesiredScrollOffset;

	private bool _IsSnapping;

	private Vector2 _Velocity;

	private Vector2 _AvgVelocity;

	public Vector2 ScrollOffset
	{
		get
		{
			return _ScrollOffset;
		}
	}

	public Vector2 MaxScrollOffset { get; set; }

	/// <summary>
	/// Moves horizontally by inDirection items from the clamped offset, while y stays at its
	/// clamped, unrounded value. Example: ItemSize.x 100, offset x 230 and direction 1 give 2.3+1,
	/// rounded to 3, for a target of 300. ItemSize components must be nonzero.
	/// </summary>
	public void ForceSnapScroll(float inDirection)
	{
		_DesiredScrollOffset = MathfUtils.GetClamped(_ScrollOffset, Vector2.zero, MaxScrollOffset);
		Vector2 inVec = new Vector2(_DesiredScrollOffset.x / ItemSize.x, _DesiredScrollOffset.y / ItemSize.y);
		inVec.x = Mathf.Round(inVec.x + inDirection);
		_DesiredScrollOffset = new Vector2(inVec.x * ItemSize.x, inVec.y * ItemSize.y);
		_IsSnapping = true;
	}

	/// <summary>
	/// Jumps at once and cancels any snap or carried velocity.
	/// </summary>
	public void ScrollToItem(Vector2 inItemIndex)
	{
		_ScrollOffset = new Vector2(ItemSize.x * inItemIndex.x, ItemSize.y * inItemIndex.y);
		_Velocity = Vector2.zero;
		_AvgVelocity = Vector2.zero;
		_IsSnapping = false;
	}

	private void HandleFingerDown(Vector2 inPosition)
	{
		if (BoxRect.Contains(inPosition))
		{
			_FingerState = ScrollFingerState.Down;
			_FingerPosAtFingerDown = inPosition;
			_ScrollOffsetAtFingerDown = _ScrollOffset;
			_Velocity = Vector2.zero;
			_AvgVelocity = Vector2.zero;
			_IsSnapping = false;
		}
	}

	private void HandleFingerUp()
	{
		// A tap never reaches Dragging, so it starts no snap.
		if (_FingerState == ScrollFingerState.Dragging)
		{
			_DesiredScrollOffset = MathfUtils.GetClamped(_ScrollOffset, Vector2.zero, MaxScrollOffset);
			Vector2 vector = new Vector2(_DesiredScrollOffset.x / ItemSize.x, _DesiredScrollOffset.y / ItemSize.y);
			vector = MathfUtils.RoundWithVelocityThreshold(vector, _Velocity, _AvgVelocity, _SnapVelocityThreshold);
			_DesiredScrollOffset = new Vector2(vector.x * ItemSize.x, vector.y * ItemSize.y);
			_IsSnapping = true;
		}
		_FingerState = ScrollFingerState.Up;
	}

	public void Update(Vector2 inFingerPosInMenuSpace)
	{
		if (Input.GetMouseButtonDown(0))
		{
			HandleFingerDown(inFingerPosInMenuSpace);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			HandleFingerUp();
		}
		if (_FingerState == ScrollFingerState.Down && (inFingerPosInMenuSpace - _FingerPosAtFingerDown).sqrMagnitude > _DeadZone * _DeadZone)
		{
			_FingerState = ScrollFingerState.Dragging;
		}
		if (_FingerState == ScrollFingerState.Dragging)
		{
			Vector2 inVec = _FingerPosAtFingerDown - inFingerPosInMenuSpace;
			// Dragging up or left raises the offset, and any overshoot past [0, Max] is damped by
			// the 0.25 factor. An axis whose maximum is zero stays pinned at zero.
			Vector2 rubberBanded = MathfUtils.GetRubberBanded(_ScrollOffsetAtFingerDown + inVec, Vector2.zero, MaxScrollOffset, 0.25f);
			if (MaxScrollOffset.x == 0f)
			{
				rubberBanded.x = 0f;
			}
			if (MaxScrollOffset.y == 0f)
			{
				rubberBanded.y = 0f;
			}
			_Velocity = (rubberBanded - _ScrollOffset) / GameClock.Instance.PausedDeltaTime;
			// Each frame gives the new velocity a weight of 10% in the running average.
			_AvgVelocity = 0.1f * _Velocity + 0.9f * _AvgVelocity;
			_ScrollOffset = rubberBanded;
		}
		else if (_FingerState == ScrollFingerState.Up && _IsSnapping && _ScrollOffset != _DesiredScrollOffset)
		{
			// Moves toward the target at _SnapSpeed units per second of paused-clock time and
			// lands on it exactly.
			float maxDelta = _SnapSpeed * GameClock.Instance.PausedDeltaTime;
			_ScrollOffset = Vector2.MoveTowards(_ScrollOffset, _DesiredScrollOffset, maxDelta);
		}
	}
}
