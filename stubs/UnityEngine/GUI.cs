// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent,
// GUIUtility, Event). State is kept, nothing is drawn. The frame loop calls OnGUI with the mouse events of Input
// (button 0) and a repaint; a button is clicked by a mouse release over it.
using System;
using System.Collections.Generic;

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
		public static bool Button(Rect position, string text) => Clicked(position);
		public static bool Button(Rect position, string text, GUIStyle style) => Clicked(position);
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void BeginGroup(Rect position) { _Groups.Push(position.position); }
		public static void BeginGroup(Rect position, string text, GUIStyle style) { _Groups.Push(position.position); }
		public static void EndGroup() { if (_Groups.Count > 0) _Groups.Pop(); }

		static readonly Stack<Vector2> _Groups = new Stack<Vector2>();

		/// The frame loop's GUI pass: each started script's OnGUI hears this frame's press and release of mouse
		/// button 0 at Input.mousePosition (in GUI coordinates, top left origin), then a repaint; each call
		/// starts from the identity matrix, white and no group.
		internal static void RunFrame(List<MonoBehaviour> inScripts)
		{
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			List<EventType> types = new List<EventType>();
			if (Input.GetMouseButtonDown(0)) types.Add(EventType.MouseDown);
			if (Input.GetMouseButtonUp(0)) types.Add(EventType.MouseUp);
			types.Add(EventType.Repaint);
			foreach (EventType type in types)
			{
				Event e = new Event { type = type, mousePosition = mouse };
				foreach (MonoBehaviour mb in inScripts)
				{
					if (!mb._started || !mb._onEnabled) continue;
					Event.current = e;
					matrix = Matrix4x4.identity;
					color = Color.white;
					_Groups.Clear();
					Lifecycle.Message(mb, "OnGUI");
				}
			}
			Event.current = new Event();
		}

		/// A mouse release over the button: the event's point taken back through GUI.matrix and the open groups.
		/// The button uses the event, so no later control sees it.
		static bool Clicked(Rect position)
		{
			Event e = Event.current;
			if (e == null || e.type != EventType.MouseUp) return false;
			Vector2 p = matrix.inverse.MultiplyPoint(e.mousePosition);
			foreach (Vector2 offset in _Groups) p -= offset;
			if (!position.Contains(p)) return false;
			e.Use();
			return true;
		}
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
		/// Where the mouse is, in screen GUI coordinates (top left origin).
		public Vector2 mousePosition;

		public void Use() { type = EventType.Used; }

		/// The event being handled; Repaint outside the frame loop's GUI pass.
		public static Event current { get; set; } = new Event();
	}
}
