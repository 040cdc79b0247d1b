// Part of the Unity engine stand-in: immediate-mode GUI. Every control drawn in a frame is
// recorded (kind, text, screen rect, enabled); a Button or Toggle answers a mouse-up inside its
// rect while GUI.enabled is true; text fields take text the host puts in by field index.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>One control drawn in the last Repaint pass, in GUI space (y down).</summary>
	public class GUIControl
	{
		public string Kind;
		public string Text;
		public Rect ScreenRect;
		public bool Enabled;
		public int FieldIndex = -1;
		public bool Value;

		public override string ToString()
		{
			string s = Kind + " \"" + Text + "\"" + (Enabled ? "" : " (disabled)");
			if (Kind == "Toggle") s += Value ? " [on]" : " [off]";
			if (FieldIndex >= 0) s += " field " + FieldIndex;
			return s;
		}
	}

	public static class GUI
	{
		public static bool enabled = true;
		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static Color backgroundColor = Color.white;
		/// <summary>
		/// Not read here, so OnGUI runs in behaviour order; Unity orders the OnGUI calls of
		/// different scripts by this depth.
		/// </summary>
		public static int depth;
		public static bool changed;
		/// <summary>
		/// Never set here; Unity fills it from the tooltip of the control under the mouse.
		/// </summary>
		public static string tooltip = "";
		/// <summary>
		/// Not applied here: control rects and mouse tests ignore it, while Unity transforms both
		/// by GUI.matrix.
		/// </summary>
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static GUISkin skinValue;
		public static GUISkin skin
		{
			get { return skinValue ?? (skinValue = GUISkin.CreateDefault()); }
			set { skinValue = value; }
		}

		/// <summary>The controls drawn in the last Repaint pass.</summary>
		public static readonly List<GUIControl> Controls = new List<GUIControl>();

		/// <summary>Text the host puts into the n-th text field drawn in the next frame.</summary>
		public static readonly Dictionary<int, string> PendingFieldText = new Dictionary<int, string>();

		/// <summary>Mouse or key events the host injects, each handled in an OnGUI pass of its own.</summary>
		public static readonly List<Event> PendingEvents = new List<Event>();

		struct Area { public Vector2 offset; public Rect clip; }

		static readonly Stack<Area> areas = new Stack<Area>();
		static readonly Stack<Vector2> scrollStack = new Stack<Vector2>();
		static bool recording;
		static int fieldCounter;
		static string nextControlName = "";
		static string focusedControl = "";
		static Vector2 offset;
		static Rect clip;

		internal static void RunFrame(Action onGui)
		{
			Event[] events = PendingEvents.ToArray();
			PendingEvents.Clear();
			foreach (Event e in events)
			{
				BeginPass(e, false);
				onGui();
			}
			// No Layout pass runs here; Unity calls OnGUI with a Layout event before each other
			// event.
			BeginPass(new Event(EventType.Repaint), true);
			Controls.Clear();
			onGui();
			PendingFieldText.Clear();
			Event.current = null;
		}

		static void BeginPass(Event e, bool repaint)
		{
			Event.current = e;
			recording = repaint;
			fieldCounter = 0;
			areas.Clear();
			offset = Vector2.zero;
			clip = new Rect(0, 0, Screen.width, Screen.height);
			enabled = true;
			color = Color.white;
			contentColor = Color.white;
			backgroundColor = Color.white;
		}

		internal static void ResetState()
		{
			Controls.Clear();
			PendingFieldText.Clear();
			PendingEvents.Clear();
			focusedControl = "";
			skinValue = null;
		}

		static Rect ToScreen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		static bool Visible(Rect screen) { return screen.Overlaps(clip); }

		static GUIControl Record(string kind, string text, Rect position)
		{
			Rect screen = ToScreen(position);
			if (!recording || !Visible(screen)) return null;
			GUIControl c = new GUIControl { Kind = kind, Text = text ?? "", ScreenRect = screen, Enabled = enabled };
			Controls.Add(c);
			return c;
		}

		// Whether the current event is a mouse event of the given type inside the control.
		static bool MouseIn(Rect position, EventType type)
		{
			Event e = Event.current;
			if (e == null || e.type != type) return false;
			Rect screen = ToScreen(position);
			return screen.Contains(e.mousePosition) && clip.Contains(e.mousePosition);
		}

		static string TextOf(GUIContent content) { return content == null ? "" : content.text; }

		// Labels and boxes ----------------------------------------------------------------------

		public static void Label(Rect position, string text) { Record("Label", text, position); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, position); }
		public static void Label(Rect position, GUIContent content) { Record("Label", TextOf(content), position); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", TextOf(content), position); }
		public static void Label(Rect position, Texture image) { Record("Label", "", position); }

		public static void Box(Rect position, string text) { Record("Box", text, position); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text, position); }
		public static void Box(Rect position, GUIContent content) { Record("Box", TextOf(content), position); }
		public static void Box(Rect position, Texture image) { Record("Box", "", position); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0f); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode, alphaBlend, 0f); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (image == null) Debug.LogError("ArgumentException: Texture is null");
			else Record("Texture", image.name, position);
		}

		// Buttons and toggles -------------------------------------------------------------------

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), null); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, null); }

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Record("Button", TextOf(content), position);
			// A mouse-up inside the rect is enough here; Unity's Button also needs the press to
			// have started on that button.
			if (!enabled || !MouseIn(position, EventType.MouseUp)) return false;
			Event.current.Use();
			changed = true;
			return true;
		}

		/// <summary>
		/// Acts as Button here, true once on mouse-up; Unity's RepeatButton returns true on every
		/// event while the button is held down.
		/// </summary>
		public static bool RepeatButton(Rect position, string text) { return Button(position, text); }

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text), null); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, null); }
		public static bool Toggle(Rect position, bool value, Texture image) { return Toggle(position, value, new GUIContent(image), null); }

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			GUIControl c = Record("Toggle", TextOf(content), position);
			if (c != null) c.Value = value;
			// As with Button, a lone mouse-up inside the rect flips the value; Unity also needs
			// the press to have started on the toggle.
			if (!enabled || !MouseIn(position, EventType.MouseUp)) return value;
			Event.current.Use();
			changed = true;
			return !value;
		}

		// Text fields ---------------------------------------------------------------------------

		public static string TextField(Rect position, string text) { return Field("TextField", position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return Field("TextField", position, text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Field("TextField", position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Field("TextField", position, text, maxLength); }
		public static string TextArea(Rect position, string text) { return Field("TextArea", position, text, -1); }
		public static string TextArea(Rect position, string text, GUIStyle style) { return Field("TextArea", position, text, -1); }

		public static string PasswordField(Rect position, string password, char maskChar) { return Field("PasswordField", position, password, -1); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Field("PasswordField", position, password, maxLength); }
		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Field("PasswordField", position, password, -1); }

		static string Field(string kind, Rect position, string text, int maxLength)
		{
			int index = fieldCounter++;
			string name = nextControlName;
			nextControlName = "";
			string pending;
			// Keys never reach the field here; a pending host value replaces the text whole, where
			// Unity edits it by key events on the focused field.
			if (enabled && PendingFieldText.TryGetValue(index, out pending))
			{
				if (text != pending) changed = true;
				text = pending;
				if (name.Length > 0) focusedControl = name;
			}
			if (maxLength >= 0 && text != null && text.Length > maxLength) text = text.Substring(0, maxLength);
			if (enabled && MouseIn(position, EventType.MouseDown)) focusedControl = name;
			// The recorded text is always one '*' per character, whatever maskChar was passed;
			// Unity masks with the given maskChar.
			GUIControl c = Record(kind, kind == "PasswordField" ? new string('*', (text ?? "").Length) : text, position);
			if (c != null) c.FieldIndex = index;
			return text;
		}

		public static void SetNextControlName(string name) { nextControlName = name ?? ""; }
		public static string GetNameOfFocusedControl() { return focusedControl; }
		public static void FocusControl(string name) { focusedControl = name ?? ""; }

		// Sliders -------------------------------------------------------------------------------

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Record("HorizontalSlider", value.ToString("0.##"), position);
			if (!enabled || !(MouseIn(position, EventType.MouseDown) || MouseIn(position, EventType.MouseDrag))) return value;
			Rect screen = ToScreen(position);
			float t = Mathf.Clamp01((Event.current.mousePosition.x - screen.x) / screen.width);
			Event.current.Use();
			changed = true;
			return Mathf.Lerp(leftValue, rightValue, t);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			return HorizontalSlider(position, value, leftValue, rightValue);
		}

		// Groups and scroll views ---------------------------------------------------------------

		public static void BeginGroup(Rect position) { BeginGroup(position, GUIContent.none, null); }
		public static void BeginGroup(Rect position, string text) { BeginGroup(position, new GUIContent(text), null); }
		public static void BeginGroup(Rect position, GUIStyle style) { BeginGroup(position, GUIContent.none, style); }

		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
		{
			if (TextOf(content).Length > 0) Record("Box", TextOf(content), position);
			Push(ToScreen(position), ToScreen(position));
		}

		public static void EndGroup() { Pop(); }

		static void Push(Rect newClipSource, Rect origin)
		{
			areas.Push(new Area { offset = offset, clip = clip });
			offset = new Vector2(origin.x, origin.y);
			float xMin = Mathf.Max(clip.xMin, newClipSource.xMin), yMin = Mathf.Max(clip.yMin, newClipSource.yMin);
			float xMax = Mathf.Min(clip.xMax, newClipSource.xMax), yMax = Mathf.Min(clip.yMax, newClipSource.yMax);
			clip = Rect.MinMaxRect(xMin, yMin, Mathf.Max(xMin, xMax), Mathf.Max(yMin, yMax));
		}

		static void Pop()
		{
			if (areas.Count == 0) return;
			Area a = areas.Pop();
			offset = a.offset;
			clip = a.clip;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect screen = ToScreen(position);
			Event e = Event.current;
			if (e != null && e.type == EventType.ScrollWheel && screen.Contains(e.mousePosition))
			{
				float maxY = Mathf.Max(0f, viewRect.height - position.height);
				scrollPosition.y = Mathf.Clamp(scrollPosition.y + e.delta.y * 20f, 0f, maxY);
				e.Use();
			}
			// No scrollbars are drawn or recorded here; Unity shows them when viewRect is larger
			// than position.
			Push(screen, new Rect(screen.x - scrollPosition.x + viewRect.x, screen.y - scrollPosition.y + viewRect.y, 0, 0));
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return BeginScrollView(position, scrollPosition, viewRect);
		}

		public static void EndScrollView() { Pop(); }
		/// <summary>
		/// handleScrollWheel is ignored: the wheel is always handled in BeginScrollView here, while
		/// Unity handles it in EndScrollView only when this is true.
		/// </summary>
		public static void EndScrollView(bool handleScrollWheel) { Pop(); }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextClipping { Overflow, Clip }

	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public static readonly GUIContent none = new GUIContent("");

		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip; }
		public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText, stretchWidth = true, stretchHeight;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;

		public GUIStyle() { }

		/// <summary>
		/// The style states and offsets are shared with other, so setting copy.normal.textColor
		/// also changes other; in Unity the copy owns its own states.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
			onNormal = other.onNormal; onHover = other.onHover; onActive = other.onActive; onFocused = other.onFocused;
			padding = other.padding; margin = other.margin; border = other.border; overflow = other.overflow;
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			clipping = other.clipping; imagePosition = other.imagePosition; contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}

		public static GUIStyle none { get { return new GUIStyle(); } }

		/// <summary>
		/// Font size plus 4, so 16 at the default 12; Unity takes the line height from the font's
		/// metrics.
		/// </summary>
		public float lineHeight { get { return (fontSize > 0 ? fontSize : 12) + 4; } }

		/// <summary>Measures text plainly: a character is 0.6 of the font size wide.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 12;
			string text = content == null ? "" : content.text;
			float w = fixedWidth > 0 ? fixedWidth : text.Length * size * 0.6f + padding.horizontal;
			float h = fixedHeight > 0 ? fixedHeight : lineHeight + padding.vertical;
			return new Vector2(w, h);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			Vector2 size = CalcSize(content);
			int lines = wordWrap && width > 0 ? Mathf.Max(1, Mathf.CeilToInt(size.x / width)) : 1;
			return lines * lineHeight + padding.vertical;
		}

		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle verticalSlider = new GUIStyle { name = "verticalslider" };
		public GUIStyle verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar", fixedHeight = 15 };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar", fixedWidth = 15 };
		public GUIStyle scrollView = new GUIStyle { name = "scrollview" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		internal static GUISkin CreateDefault()
		{
			GUISkin s = CreateInstance<GUISkin>();
			s.name = "BuiltinSkin";
			return s;
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null) Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return s ?? new GUIStyle();
		}

		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView })
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
	}
}
