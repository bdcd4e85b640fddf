// Stand-in for NGUI (the menu toolkit): buttons, event triggers, layout containers, scroll view, input, progress bar, drag helpers and sound.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>NGUI's click message.</summary>
	protected void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
}

/// <summary>Lays its active children out in cells, row by row, maxPerLine to a row (0: all in one row).</summary>
public class UIGrid : UIWidgetContainer
{
	[SerializeField] float cellWidth = 200f;
	public float cellHeight = 200f;
	[SerializeField] int maxPerLine = 1;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			int col = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(col * cellWidth, -row * cellHeight, child.localPosition.z);
			i++;
		}
	}
}

/// <summary>Lays its active children out by their own sizes, `columns` to a row (0: all in one row), top-left first.</summary>
public class UITable : UIWidgetContainer
{
	[SerializeField] int columns = 1;
	[SerializeField] Vector2 padding = Vector2.zero;

	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			UIWidget w = child.GetComponent<UIWidget>();
			if (w == null) w = child.GetComponentInChildren<UIWidget>();
			Vector2 s = w != null ? w.size : Vector2.zero;
			child.localPosition = new Vector3(x + padding.x + s.x * 0.5f, y - padding.y - s.y * 0.5f, child.localPosition.z);
			x += s.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, s.y + padding.y * 2f);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

/// <summary>
/// Scrolls its content by moving its own transform. The position it had when it woke is the start: content
/// at its top-left.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	Vector3 mStart;

	protected void Awake() { mStart = transform.localPosition; }

	public void ResetPosition() { transform.localPosition = mStart; }

	public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }

	/// <summary>Scrolls to a share (0..1) of the way across (x) and down (y) the part of the content that does not fit.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector2 s = w.size;
			for (int side = -1; side <= 1; side += 2)
			{
				Vector3 p = NGUIMath.WorldToLocal(transform, w.transform.TransformPoint(new Vector3(s.x * 0.5f * side, s.y * 0.5f * side, 0f)));
				minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
				minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
			}
		}
		UIPanel panel = GetComponent<UIPanel>();
		Vector2 view = panel != null ? panel.size : new Vector2(Screen.width, Screen.height);
		float rangeX = Mathf.Max(0f, maxX - minX - view.x), rangeY = Mathf.Max(0f, maxY - minY - view.y);
		transform.localPosition = mStart + new Vector3(-x * rangeX, y * rangeY, 0f);
	}
}

/// <summary>A text field: shows its value in its label, or the default text while the value is empty.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; UpdateLabel(); }
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] float mValue = 1f;

	/// <summary>How full the bar is, 0 to 1.</summary>
	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

/// <summary>Plays its clip once on its own object.</summary>
public class UIPlaySound : MonoBehaviour
{
	[SerializeField] AudioClip audioClip;

	public void Play()
	{
		if (!enabled || audioClip == null) return;
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(audioClip);
	}
}

/// <summary>Lets the player drag the object (the stand-in has no pointer input, so it only holds enabled).</summary>
public class UIDragObject : MonoBehaviour { }

/// <summary>A camera that dragging moves (no pointer input here).</summary>
public class UIDraggableCamera : MonoBehaviour { }

/// <summary>Passes drags on this object to a draggable camera.</summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}

/// <summary>Springs an object to a target position (nothing starts one here; it only holds enabled).</summary>
public class SpringPosition : MonoBehaviour { }
