/*
 * Static immediate-mode GUI helpers. They offset and scale rectangles, and draw labels and
 * textures twice to give them a black drop shadow. They also draw a two-texture panel, give the
 * time left until the next UTC midnight, and strip angle-bracket tags from rich text. Drawing
 * helpers change GUI.color or GUI.matrix temporarily and restore the saved value before returning.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class UIUtils
{
	/// <summary>
	/// Matches any run from &lt; to the next &gt;, so every tag is removed, not only color tags.
	/// </summary>
	static private Regex _WithoutColorTagsRegex = new Regex(@"<[^>]*>");
	
	static public Rect GetScaledUpRect(Rect inRect, float inRatio)
	{
		// Scales about the rect's centre. For example, a 100x50 rect at (0, 0) with ratio 2
		// becomes a 200x100 rect at (-50, -25).
		return new Rect(inRect.x + inRect.width * (1.0f - inRatio) * 0.5f, inRect.y + inRect.height * (1.0f - inRatio) * 0.5f, inRect.width * inRatio, inRect.height * inRatio);
	}

	static public Rect GetOffsetRect(Rect inRect, Vector2 inOffset)
	{
		return new Rect(inRect.x + inOffset.x, inRect.y + inOffset.y, inRect.width, inRect.height);
	}

	static public Rect GetOffsetRect(Rect inRect, Rect inOffset)
	{
		return new Rect(inRect.x + inOffset.x, inRect.y + inOffset.y, inRect.width, inRect.height);
	}

	static public Rect GetYOffsetRect(Rect inRect, float inYOffset)
	{
		return new Rect(inRect.x, inRect.y + inYOffset, inRect.width, inRect.height);
	}

	static public Rect TransformRect(Rect inRect, Matrix4x4 inMatrix)
	{
		// Uses only the matrix's x and y scale entries, so translation and rotation are not
		// applied.
		return new Rect(inRect.x * inMatrix.m00, inRect.y * inMatrix.m11, inRect.width * inMatrix.m00, inRect.height * inMatrix.m11);
	}

	static public void LabelScaledWithDropShadow(Rect inRect, string inText, GUIStyle inStyle, Vector2 inOffset, float inScale)
	{
		var savedMatrix = GUI.matrix;
		
		// Clamped so a zero or negative scale never reaches the matrix, and growth is capped at
		// tenfold.
		var scaleVal = Mathf.Clamp(inScale, 0.00001f, 10.0f);
		Vector3 center = new Vector3(inRect.x + 0.5f * inRect.width, inRect.y + 0.5f * inRect.height, 0.0f);
		Matrix4x4 m = Matrix4x4.TRS(center, Quaternion.identity, new Vector3(scaleVal, scaleVal, 1.0f));
		// The scale is applied about the rect's centre and combined with any matrix already set.
		GUI.matrix = savedMatrix * m;
		
		
		// The rect is centred on the origin of the new space, so the scaled label stays centred on
		// the original rect.
		Rect scaledRect = new Rect(-inRect.width * 0.5f, -inRect.height * 0.5f, inRect.width, inRect.height);
		LabelWithDropShadow(scaledRect, inText, inStyle, inOffset);
		
		
		GUI.matrix = savedMatrix;
		
	}

	static public void LabelWithDropShadow(Rect inRect, string inText, GUIStyle inStyle, Vector2 inOffset)
	{
		LabelWithDropShadow(inRect, inText, inText, inStyle, inOffset);
	}
	
	static public void LabelWithDropShadow(Rect inRect, string inText, string inShadowText, GUIStyle inStyle, Vector2 inOffset)
	{                                                       
		Rect shadowRect = GetOffsetRect(inRect, inOffset);
		Color savedColor = GUI.color;
		// Keeps the current alpha so the shadow fades along with the text.
		GUI.color = new Color(0.0f, 0.0f, 0.0f, savedColor.a);
		
		// The shadow is drawn first so the main text lands over it.
		GUI.Label(shadowRect, inShadowText, inStyle);
		GUI.color = savedColor;
		GUI.Label(inRect, inText, inStyle);
	}

	static public void LabelWithDropShadow(Rect inRect, GUIContent inContent, GUIStyle inStyle, Vector2 inOffset, bool inShouldShadowImage)
	{ 
		Rect shadowRect = GetOffsetRect(inRect, inOffset);
		Color savedColor = GUI.color;
		// Unlike the string overload, this shadow uses Color.black with full alpha instead of the
		// current alpha.
		GUI.color = Color.black;
		
		// When false, only the text is shadowed and any image in the content casts no shadow.
		if(inShouldShadowImage)
		{
			GUI.Label(shadowRect, inContent, inStyle);
		}
		else
		{
			GUI.Label(shadowRect, inContent.text, inStyle);
		}

		GUI.color = savedColor;
		GUI.Label(inRect, inContent, inStyle);
	}

	static public void DrawTextureWithDropShadow(Rect inRect, Texture2D inTexture, Vector2 inOffset)
	{
		Rect shadowRect = GetOffsetRect(inRect, inOffset);
		Color savedColor = GUI.color;
		GUI.color = Color.black;
		
		GUI.DrawTexture(shadowRect, inTexture);
		GUI.color = savedColor;
		GUI.DrawTexture(inRect, inTexture);
	}
	
	static public void DrawLeatherPanel(Rect inRect, Texture2D inLeatherTop, Texture2D inLeatherBottom, Material inMaterial)
	{
		if (inLeatherTop != null)
		{
			float originalHeight = inRect.height;
			// The top texture fills the rect minus 30 pixels of height, unscaled vertically. For
			// example, a 230-high rect gives 200, and over a 400-high texture the ratio 0.5
			// selects v from 0.5 to 1.0.
			inRect.height -= 30.0f;
			float widthRatio = inRect.height / inLeatherTop.height;
			Rect srcRect = new Rect(0.0f, 1.0f - widthRatio, 1.0f, widthRatio);
	
			// The bottom texture is scaled to the rect width at its own aspect and aligned to the
			// original bottom edge. For example, a 300-wide rect over a 150x40 texture gives an
			// 80-high strip.
			float scaleRatio = inRect.width / inLeatherBottom.width;
			float height = scaleRatio * inLeatherBottom.height;
			Rect bottomRect = new Rect(inRect.x, inRect.y + originalHeight - height, inRect.width, height);
		
			if (inMaterial)
			{
				Graphics.DrawTexture(inRect, inLeatherTop, srcRect, 0, 0, 0, 0, inMaterial);
				Graphics.DrawTexture(bottomRect, inLeatherBottom, inMaterial);
			}
			else
			{
				GUI.DrawTextureWithTexCoords(inRect, inLeatherTop, srcRect);
				GUI.DrawTexture(bottomRect, inLeatherBottom);
			}
		}
	}

	static public string GetTimeUntilTomorrow()
	{
		DateTime now = DateTime.UtcNow;
		// Today's midnight in UTC, so the next midnight is one day later.
		DateTime date = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Utc);
		DateTime tomorrow = date.AddDays(1);

		TimeSpan dif = tomorrow - now;
		string difstring = dif.ToString();
		int end = difstring.IndexOf(".");
		// The difference is under a day, so the string has no day prefix and the first dot, if
		// any, starts the fraction. For example, 05:12:09.1234567 becomes 05:12:09.
		if (end>0)
		{
			difstring = difstring.Substring(0, end);
		}
		
		return difstring;
	}
	
	static public string GetWithoutColorTags(string inText)
	{
		// Null or empty input is returned unchanged.
		return string.IsNullOrEmpty(inText) ? inText : _WithoutColorTagsRegex.Replace(inText, String.Empty);
	}

}
