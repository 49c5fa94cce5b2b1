// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUIStyle, GUIContent) keeping the last label only
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; normal.textColor = other.normal.textColor; font = other.font; wordWrap = other.wordWrap; richText = other.richText; }
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public static GUIStyle none => new GUIStyle();
	}

	public class GUIContent
	{
		public string text { get; set; }
		public Texture image { get; set; }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public static class GUI
	{
		public static string lastLabel { get; private set; }
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static void Label(Rect position, string text) { lastLabel = text; }
		public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
		public static void Label(Rect position, GUIContent content) { lastLabel = content?.text; }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { lastLabel = content?.text; }
		public static void Box(Rect position, string text) { lastLabel = text; }
		public static void Box(Rect position, string text, GUIStyle style) { lastLabel = text; }
		/// <summary>
		/// Never reports a click: this stub always returns false, while Unity's GUI.Button returns
		/// true in the frame the user clicks it.
		/// </summary>
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, string text, GUIStyle style) => false;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
