// Stands in for the Unity engine: immediate-mode GUI (IMGUI) controls, events and styles.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's IMGUI by recording instead of drawing. Each control called during a Repaint
    /// adds a Drawn entry to GUI.drawn, with its rect passed through GUI.matrix, and the controls
    /// answer input events themselves. Reset returns the colours, enabled state, matrix, field
    /// numbering and layout to their defaults before each OnGUI, so text fields are told apart by
    /// the order in which they are drawn.
    /// </summary>
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, Repaint, Used }
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, LowerCenter }
    public enum ScaleMode { StretchToFill, ScaleToFit }

    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
        public int button { get; internal set; }
        public Vector2 mousePosition { get; internal set; }
        public char character { get; internal set; }
        public void Use() => type = EventType.Used;
    }

    public class GUIContent
    {
        public static GUIContent none => new GUIContent("");
        public GUIContent(string text) => this.text = text;
        public string text { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get; } = new GUIStyle();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle box { get; } = new GUIStyle();
    }

    /// <summary>One thing that the last Repaint drew: its kind, screen rect, tint, and text or texture.</summary>
    public sealed class Drawn
    {
        public string Kind { get; internal init; }
        public Rect Rect { get; internal set; }
        public Color Tint { get; internal init; }
        public string Text { get; internal init; }
        public Texture Texture { get; internal init; }
        public bool Enabled { get; internal init; }

        public override string ToString() => Kind + " " + Rect + " " + Tint
            + (Text != null ? " \"" + Text.Replace("\n", "\\n") + "\"" : "")
            + (Texture != null ? string.Format(CultureInfo.InvariantCulture, " texture {0}x{1}", Texture.width, Texture.height) : "")
            + (Enabled ? "" : " disabled");
    }

    public static class GUI
    {
        internal static List<Drawn> drawn;
        static int fieldCount;

        public static Color color { get; set; }
        public static Color backgroundColor { get; set; }
        public static bool enabled { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>Each OnGUI call starts from the default state.</summary>
        internal static void Reset()
        {
            color = backgroundColor = Color.white;
            enabled = true;
            matrix = Matrix4x4.identity;
            fieldCount = 0;
            GUILayout.Reset();
        }

        /// <summary>Only a Repaint draws; the drawing goes through the matrix.</summary>
        internal static Drawn Record(string kind, Rect position, Color tint, string text, Texture image = null)
        {
            if (Event.current.type != EventType.Repaint)
                return null;
            var item = new Drawn { Kind = kind, Rect = matrix.TransformRect(position), Tint = tint, Text = text, Texture = image, Enabled = enabled };
            drawn.Add(item);
            return item;
        }

        /// <summary>
        /// The style argument is ignored in this stub, whereas Unity draws the label with it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Record("Label", position, color, text);

        public static void Box(Rect position, GUIContent content) => Record("Box", position, color * backgroundColor, content.text);

        public static bool Button(Rect position, string text) => Button(position, new GUIContent(text), GUIStyle.none);

        /// <summary>A left mouse-up inside an enabled button presses it and uses the event.</summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Record("Button", position, color * backgroundColor, content.text);
            Event e = Event.current;
            // Unity presses a button only when the mouse-up follows a mouse-down on that same
            // button; here any left mouse-up inside presses it, and the style is ignored.
            if (e.type != EventType.MouseUp || e.button != 0 || !enabled || !position.Contains(e.mousePosition))
                return false;
            e.Use();
            return true;
        }

        public static void DrawTexture(Rect position, Texture image) => Record("DrawTexture", position, color, null, image);

        /// <summary>ScaleToFit keeps the texture's aspect, centred in the rect.</summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            if (scaleMode == ScaleMode.ScaleToFit)
            {
                float scale = Mathf.Min(position.width / image.width, position.height / image.height);
                float w = image.width * scale, h = image.height * scale;
                position = new Rect(position.x + (position.width - w) / 2, position.y + (position.height - h) / 2, w, h);
            }
            DrawTexture(position, image);
        }

        /// <summary>
        /// A text field or area. A mouse-down inside it takes the keyboard; while it has the keyboard,
        /// each typed character is added up to maxLength and a backspace ('\b') removes the last one.
        /// </summary>
        internal static string Field(string kind, Rect position, string text, int maxLength)
        {
            int id = ++fieldCount;
            Event e = Event.current;
            if (e.type == EventType.MouseDown && enabled && position.Contains(e.mousePosition))
            {
                GUIUtility.keyboardControl = id;
                e.Use();
            }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                if (e.character == '\b')
                    text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                else if (text.Length < maxLength)
                    text += e.character;
                e.Use();
            }
            Record(kind, position, color, text);
            return text;
        }
    }

    public static class GUIUtility
    {
        /// <summary>The text field that has the keyboard, 0 for none.</summary>
        internal static int keyboardControl;

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) => GUI.matrix = Matrix4x4.Rotation(angle, pivotPoint) * GUI.matrix;
    }
}
