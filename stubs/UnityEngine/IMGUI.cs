// Stand-in for Unity's engine: the immediate-mode GUI (GUI, GUILayout, GUIStyle); it draws nothing. OnGUI runs only for a
// click the host feeds (Engine.ClickGUI): the enabled button or toggle showing that text is the one clicked.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; fontStyle = other.fontStyle;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public static GUIStyle none { get { return new GUIStyle(); } }
        public static implicit operator GUIStyle(string styleName) { return new GUIStyle(); }
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;
        public float fixedWidth;
        public float fixedHeight;
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle textArea = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle scrollView = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle();
        public GUIStyle verticalScrollbarThumb = new GUIStyle();
        public GUIStyle horizontalScrollbar = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        internal static string s_click;
        internal static bool Clicked(string text)
        {
            if (!enabled || s_click == null || s_click != text) return false;
            s_click = null;
            return true;
        }
        public static bool Button(Rect position, string text) { return Clicked(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return Clicked(text) ? !value : value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Clicked(text) ? !value : value; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++) if (GUI.Clicked(texts[i])) return i;
            return selected;
        }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }
}
