using System;
using UnityEngine;

/// <summary>
/// A small looping dance for an IMGUI texture, such as the figure-8 wobble of the "new" label or
/// the bouncing arrow over a popup button. The texture is offset along the path and keeps its
/// size. Fields follow UIDancer: the offset is Amplitude * sin((time + Phase) * Frequency) per axis,
/// so a y frequency twice the x frequency traces a figure 8.
/// </summary>
[Serializable]
public class DancingUIParams
{
	public Vector2 Amplitude = new Vector2(6f, 3f);
	public Vector2 Frequency = new Vector2(3f, 6f);
	public Vector2 Phase = new Vector2(0f, 0f);

	/// <summary>
	/// Dances in game time, so it stops while the game is paused.
	/// </summary>
	public void DrawTextureNoScale(Rect inRect, Texture2D inTexture)
	{
		DrawAtTime(inRect, inTexture, Time.time);
	}

	/// <summary>
	/// Dances in real time, so it keeps moving while the game is paused.
	/// </summary>
	public void DrawTextureNoScaleRealTime(Rect inRect, Texture2D inTexture)
	{
		DrawAtTime(inRect, inTexture, Time.realtimeSinceStartup);
	}

	private void DrawAtTime(Rect inRect, Texture2D inTexture, float inTime)
	{
		if (inTexture == null)
		{
			return;
		}
		Rect dancedRect = inRect;
		dancedRect.x += Amplitude.x * Mathf.Sin((inTime + Phase.x) * Frequency.x);
		dancedRect.y += Amplitude.y * Mathf.Sin((inTime + Phase.y) * Frequency.y);
		GUI.DrawTexture(dancedRect, inTexture);
	}
}
