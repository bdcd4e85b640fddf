// Stand-in for NGUI (the menu toolkit): the helper classes NGUITools, NGUIMath, NGUIText and RealTime.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The screen's size in pixels.</summary>
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	/// <summary>The first live, enabled camera that draws the given layer, or null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	/// <summary>Puts the object and everything under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}

	/// <summary>The component on the object or on its nearest parent that has one, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>Keeps the fractional part, so the result lies in [0, 1).</summary>
	public static float Wrap01(float val) { return val - Mathf.Floor(val); }

	/// <summary>
	/// Slows the velocity down as a spring would over deltaTime (a stronger spring slows it faster) and
	/// returns the distance covered meanwhile.
	/// </summary>
	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		// The velocity keeps this share of itself each millisecond.
		float keptPerMs = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float kept = Mathf.Pow(keptPerMs, ms);
		// Distance is the sum of the shrinking velocity over the milliseconds, at 0.06 units per velocity-millisecond.
		Vector2 moved = velocity * ((kept - 1f) / Mathf.Log(keptPerMs) * 0.06f);
		velocity = velocity * kept;
		return moved;
	}

	/// <summary>Where a world point lies in the local space of the transform (null means world space).</summary>
	internal static Vector3 WorldToLocal(Transform space, Vector3 world)
	{
		if (space == null) return world;
		Vector3 o = space.TransformPoint(Vector3.zero);
		Vector3 d = world - o;
		return new Vector3(Along(d, space.TransformPoint(Vector3.right) - o),
			Along(d, space.TransformPoint(Vector3.up) - o),
			Along(d, space.TransformPoint(Vector3.forward) - o));
	}

	static float Along(Vector3 d, Vector3 axis)
	{
		float len2 = axis.x * axis.x + axis.y * axis.y + axis.z * axis.z;
		return len2 > 0f ? (d.x * axis.x + d.y * axis.y + d.z * axis.z) / len2 : 0f;
	}
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right }
}

/// <summary>Time that runs on while the game's time scale is 0 (paused menus still animate).</summary>
public static class RealTime
{
	static int mFrame = -1;
	static float mLast;
	static float mDelta;

	/// <summary>Unscaled seconds since the previous frame.</summary>
	public static float deltaTime
	{
		get
		{
			if (mFrame != Time.frameCount)
			{
				float now = Time.realtimeSinceStartup;
				mDelta = mFrame == Time.frameCount - 1 ? now - mLast : 0f;
				mFrame = Time.frameCount;
				mLast = now;
			}
			return mDelta;
		}
	}
}
