// Stand-in for NGUI (the menu toolkit): UIRect, the base of widgets and panels, with its four anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side of a rectangle tied to a target: the side sits at `relative` of the way across the target's
	/// rectangle (0 = its left/bottom, 1 = its right/top), moved by `absolute` pixels.
	/// </summary>
	[Serializable]
	public class AnchorPoint
	{
		// Not [NonSerialized] in NGUI, but here no prefab data names a target, so the engine's placeholders must not invent one.
		[NonSerialized] public Transform target;
		public float relative;
		public int absolute;
		/// <summary>The target's own rectangle, if it has one.</summary>
		[NonSerialized] public UIRect rect;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		/// <summary>
		/// Anchors to the target's start, middle or end, whichever needs the smallest offset; each argument is
		/// the offset the side would need from that point.
		/// </summary>
		public void SetToNearest(float absFromStart, float absFromMiddle, float absFromEnd)
		{
			float rel = 0f, abs = absFromStart;
			if (Mathf.Abs(absFromMiddle) < Mathf.Abs(abs)) { rel = 0.5f; abs = absFromMiddle; }
			if (Mathf.Abs(absFromEnd) < Mathf.Abs(abs)) { rel = 1f; abs = absFromEnd; }
			Set(rel, abs);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>The UIRoot above this rectangle, or null.</summary>
	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

	/// <summary>Looks up each anchor target's rectangle again, then applies the anchors.</summary>
	public void ResetAnchors()
	{
		foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
		{
			a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
		}
		UpdateAnchors();
	}

	/// <summary>Moves and sizes this rectangle from its anchors' targets as they stand now.</summary>
	public void UpdateAnchors() { OnAnchor(); }

	/// <summary>Ties all four sides to the object (keeping their relative and absolute values) and applies them.</summary>
	public void SetAnchor(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		ResetAnchors();
	}

	protected virtual void OnAnchor() { }

	/// <summary>Width and height of this rectangle, centred on its transform.</summary>
	internal abstract Vector2 size { get; }

	/// <summary>
	/// The anchor's side position along x (horizontal) or y, in the local space of `space`, or null when the
	/// anchor has no target.
	/// </summary>
	internal static float? SidePosition(AnchorPoint a, Transform space, bool horizontal)
	{
		if (a.target == null) return null;
		UIRect r = a.rect != null ? a.rect : a.target.GetComponent<UIRect>();
		Vector2 s = r != null ? r.size : Vector2.zero;
		Vector3 lo = NGUIMath.WorldToLocal(space, a.target.TransformPoint(new Vector3(-s.x * 0.5f, -s.y * 0.5f, 0f)));
		Vector3 hi = NGUIMath.WorldToLocal(space, a.target.TransformPoint(new Vector3(s.x * 0.5f, s.y * 0.5f, 0f)));
		float from = horizontal ? lo.x : lo.y, to = horizontal ? hi.x : hi.y;
		return from + (to - from) * a.relative + a.absolute;
	}
}
