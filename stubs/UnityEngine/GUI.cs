// Stand-in for the engine: immediate mode GUI. Controls record what they draw for the host;
// buttons and text fields answer the host's clicks and typing.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class Font : Object { }

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent() { }

		public GUIContent(string text, Texture image, string tooltip)
		{
			this.text = text;
			this.image = image;
			this.tooltip = tooltip;
		}
	}

	/// <summary>Text is measured with a fixed advance of half the font size a character.</summary>
	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			font = other.font;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
		}

		int Size { get { return fontSize > 0 ? fontSize : 13; } }

		public float lineHeight { get { return Mathf.Round(Size * 1.2f); } }

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * Size * 0.5f + padding.left + padding.right, lines.Length * lineHeight + padding.top + padding.bottom);
		}
	}

	public sealed class GUISkin
	{
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static string tooltip = "";
		public static GUISkin skin = new GUISkin();

		public static void Label(Rect position, string text, GUIStyle style) { Host.Record("Label", position, text, null, style); }

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Host.Record("Label", position, content.text, content.image, style);
			Hover(position, content);
		}

		public static void Box(Rect position, string text, GUIStyle style) { Host.Record("Box", position, text, null, style); }

		public static void DrawTexture(Rect position, Texture image) { Host.Record("Texture", position, null, image, null); }

		/// <summary>True once, for a host click inside the button.</summary>
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Host.Record("Button", position, content.text, content.image, style);
			Hover(position, content);
			return Host.TakeClick(position);
		}

		/// <summary>A click inside gives the field the keyboard; the field then takes what the host types.</summary>
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			text = Host.TypeInto(position, text);
			Host.Record("TextField", position, text, null, style);
			return text;
		}

		static void Hover(Rect position, GUIContent content)
		{
			if (Host.mouse.HasValue && position.Contains(Host.mouse.Value)) tooltip = content.tooltip;
		}
	}
}
