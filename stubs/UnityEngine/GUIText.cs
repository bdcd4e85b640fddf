// Stand-in for the Unity engine (UnityEngine): GUIText, a screen text element that keeps its text and style and draws nothing.
namespace UnityEngine
{
	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
	}
}
