// Stands in for the immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, GUIContent): nothing is drawn; each control is listed for the host, and host clicks and typing come back through it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent(Texture image) : this("", image) { }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }

        // What the host sees and clicks: the text, else the image's name.
        internal string Caption { get { return !string.IsNullOrEmpty(text) || image == null ? text ?? "" : image.name; } }
    }

    public class GUIStyle
    {
        public static readonly GUIStyle none = new GUIStyle();
        public string name = "";
    }

    public class GUISkin : Object
    {
        public GUIStyle box = Named("box");
        public GUIStyle label = Named("label");
        public GUIStyle button = Named("button");
        public GUIStyle toggle = Named("toggle");
        public GUIStyle textField = Named("textfield");
        public GUIStyle textArea = Named("textarea");
        public GUIStyle[] customStyles = new GUIStyle[0];

        private static GUIStyle Named(string name) { return new GUIStyle { name = name }; }

        public GUIStyle FindStyle(string styleName)
        {
            // Unity's skins also carry window, scroll bar, slider and scroll view styles, but only
            // these six built-in styles and customStyles are searched here.
            foreach (GUIStyle s in new[] { box, label, button, toggle, textField, textArea })
            {
                if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
                    return s;
            }
            foreach (GUIStyle s in customStyles)
            {
                if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
                    return s;
            }
            return null;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null)
                return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return GUIStyle.none;
        }
    }

    // Sizes for a layout that is never computed here.
    public class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        private static GUISkin defaultSkin;
        private static GUISkin currentSkin;
        private static string pendingClick;
        private static string pendingType;
        private static int focusedField = -1;
        private static int fieldCount;
        private static string lastLabel;

        // What was drawn in the last frame, one line a control ("Button: Exit"), for the host's screen print.
        public static readonly List<string> HostDrawn = new List<string>();

        public static bool enabled = true;
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        static GUI()
        {
            Engine.BeforeFrame += NewFrame;
            Engine.AfterFrame += EndFrame;
            Engine.Resetting += Clear;
        }

        public static GUISkin skin
        {
            get
            {
                if (currentSkin != null)
                    return currentSkin;
                if (defaultSkin == null)
                    defaultSkin = new GUISkin { name = "GameSkin" };
                return defaultSkin;
            }
            set { currentSkin = value; }
        }

        // Clicks a control drawn last frame with this text (or a text field's label, which focuses it):
        // it answers next frame. False if nothing drawn last frame shows that text.
        public static bool HostClick(string text)
        {
            foreach (string line in HostDrawn)
            {
                int colon = line.IndexOf(": ");
                if (colon >= 0 && line.Substring(colon + 2) == text)
                {
                    pendingClick = text;
                    return true;
                }
            }
            return false;
        }

        // The next frame's focused text field (the first one if none is focused) returns this text.
        public static void HostType(string text) { pendingType = text; }

        private static void Clear()
        {
            HostDrawn.Clear();
            pendingClick = null;
            pendingType = null;
            focusedField = -1;
            currentSkin = null;
            enabled = true;
            matrix = Matrix4x4.identity;
            color = Color.white;
        }

        private static void NewFrame()
        {
            HostDrawn.Clear();
            fieldCount = 0;
            lastLabel = null;
            GUILayout.NewFrame();
        }

        private static void EndFrame()
        {
            pendingClick = null;
            if (pendingType != null && fieldCount > 0)
                pendingType = null;
        }

        private static void Record(string kind, string text) { HostDrawn.Add(kind + (enabled ? "" : " (disabled)") + ": " + text); }

        internal static bool Clicked(string kind, string text)
        {
            Record(kind, text);
            lastLabel = null;
            if (pendingClick == null || pendingClick != text || !enabled)
                return false;
            pendingClick = null;
            return true;
        }

        internal static void Labelled(string kind, string text)
        {
            Record(kind, text);
            lastLabel = text;
        }

        // A text field shows `shown` (the mask for a password) and returns its value or the host's typing.
        internal static string Field(string kind, string shown, string value)
        {
            int index = fieldCount++;
            Record(kind, shown);
            if (pendingClick != null && (pendingClick == shown || pendingClick == lastLabel))
            {
                focusedField = index;
                pendingClick = null;
            }
            lastLabel = null;
            if (pendingType != null && enabled && (index == focusedField || focusedField < 0 && index == 0))
            {
                // Typed text replaces the field's whole value, where Unity inserts keystrokes at
                // the caret.
                value = pendingType;
                pendingType = null;
            }
            return value;
        }

        internal static bool Toggled(bool value, string text) { return Clicked(value ? "Toggle [x]" : "Toggle [ ]", text) ? !value : value; }

        internal static int Grid(int selected, string[] texts)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                if (Clicked(i == selected ? "Grid [x]" : "Grid [ ]", texts[i]))
                    result = i;
            }
            return result;
        }

        public static bool Button(Rect position, string text) { return Clicked("Button", text); }
        public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image)); }
        public static bool Button(Rect position, GUIContent content) { return Clicked("Button", content.Caption); }
        /// <summary>
        /// The style is ignored here, while Unity draws the image with it.
        /// </summary>
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, image); }
        public static void Label(Rect position, string text) { Labelled("Label", text); }
    }

    public static class GUILayout
    {
        private static readonly Stack<string> groups = new Stack<string>();

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        internal static void NewFrame() { groups.Clear(); }
        private static void Begin(string kind) { groups.Push(kind); }

        private static void End(string kind)
        {
            if (groups.Count == 0 || groups.Peek() != kind)
                Debug.LogError("GUILayout: Mismatched LayoutGroup." + kind);
            else
                groups.Pop();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin("Horizontal"); }
        public static void EndHorizontal() { End("Horizontal"); }
        public static void BeginVertical(params GUILayoutOption[] options) { Begin("Vertical"); }
        public static void EndVertical() { End("Vertical"); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // The position comes back unchanged because nothing scrolls here, whereas Unity
            // returns the position moved by the user's dragging or wheel.
            Begin("ScrollView");
            return scrollPosition;
        }

        public static void EndScrollView() { End("ScrollView"); }

        // Spacing is layout only: nothing to list.
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Labelled("Label", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked("Button", text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggled(value, text); }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            // xCount is ignored because no grid is laid out, while Unity uses it as the number of
            // columns.
            return GUI.Grid(selected, texts);
        }

        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field("TextField", text, text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Field("TextArea", text, text); }

        // The list shows the mask, never the password.
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options)
        {
            return GUI.Field("PasswordField", new string(maskChar, (password ?? "").Length), password);
        }
    }
}
