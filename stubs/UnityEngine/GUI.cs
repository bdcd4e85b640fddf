// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent,
// GUIUtility, Event). State is kept, nothing is drawn, no button is ever clicked.
using System;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, string text, GUIStyle style) => false;
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, string text, GUIStyle style) { }
		public static void EndGroup() { }
	}

	public sealed class GUILayoutOption
	{
		internal readonly float Width;
		internal GUILayoutOption(float inWidth) { Width = inWidth; }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
	}

	public static class GUIUtility
	{
		/// The control that holds the mouse; 0 when none (always, since nothing is drawn).
		public static int hotControl { get; set; }
	}

	[Serializable]
	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent() { text = string.Empty; }
		public GUIContent(string text) { this.text = text; }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool wordWrap;
		public ImagePosition imagePosition;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }

		float LineHeight => (fontSize > 0 ? fontSize : 16) * 1.2f;
		float CharWidth => (fontSize > 0 ? fontSize : 16) * 0.55f;

		/// Estimated size of the content on one line per text line (no font metrics: each character is
		/// about half the font size wide).
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content?.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * CharWidth, lines.Length * LineHeight);
		}

		/// Estimated height of the content laid out in the given width (wrapping when wordWrap is on).
		public float CalcHeight(GUIContent content, float width)
		{
			string[] lines = (content?.text ?? string.Empty).Split('\n');
			int perLine = Math.Max(1, (int)(width / CharWidth));
			int count = 0;
			foreach (string l in lines) count += wordWrap ? Math.Max(1, (l.Length + perLine - 1) / perLine) : 1;
			return count * LineHeight;
		}
	}

	public class Event
	{
		public EventType type = EventType.Repaint;

		/// The event being handled; Repaint unless a test sets another.
		public static Event current { get; set; } = new Event();
	}
}
