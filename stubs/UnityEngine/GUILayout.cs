// Stands in for the Unity engine: automatic IMGUI layout in areas, vertical and horizontal groups.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    /// <summary>
    /// Controls stack downwards in vertical groups and rightwards in horizontal ones. Width, Height
    /// and MinHeight are honoured; other sizes are fixed. A group grows to hold its content.
    /// </summary>
    public static class GUILayout
    {
        const float FixedWidth = 120, FixedHeight = 20;

        sealed class Group
        {
            public Rect rect;
            public bool horizontal;
            public float used, extent, height;
            public Drawn box;
        }

        static readonly Stack<Group> groups = new Stack<Group>();

        internal static void Reset() => groups.Clear();

        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption("MinHeight", minHeight);
        /// <summary>Expanding takes no room here.</summary>
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption("Expand", 0);

        static float? Option(GUILayoutOption[] options, string kind)
        {
            foreach (var option in options)
            {
                if (option.kind == kind)
                    return option.value;
            }
            return null;
        }

        /// <summary>Where the group's next control starts.</summary>
        static Vector2 Cursor(Group g) => new Vector2(g.rect.x + (g.horizontal ? g.used : 0), g.rect.y + (g.horizontal ? 0 : g.used));

        /// <summary>Takes the next w x h rect of the group and moves its cursor past it.</summary>
        static Rect Place(Group g, float w, float h)
        {
            var r = new Rect(Cursor(g).x, Cursor(g).y, w, h);
            g.used += g.horizontal ? w : h;
            g.extent = Mathf.Max(g.extent, g.horizontal ? h : w);
            return r;
        }

        static Rect Control(GUILayoutOption[] options)
        {
            Group g = groups.Peek();
            return Place(g, Option(options, "Width") ?? (g.horizontal ? FixedWidth : g.rect.width),
                Option(options, "Height") ?? Option(options, "MinHeight") ?? FixedHeight);
        }

        /// <summary>A group starts at the parent's cursor and is as wide as what the parent has left.</summary>
        static void Begin(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            Group p = groups.Peek();
            float width = Option(options, "Width") ?? (p.horizontal ? p.rect.width - p.used : p.rect.width);
            var g = new Group { horizontal = horizontal, height = Option(options, "Height") ?? 0 };
            g.rect = new Rect(Cursor(p).x, Cursor(p).y, width, g.height);
            if (style != null && style != GUIStyle.none)
                g.box = GUI.Record("Box", g.rect, GUI.color * GUI.backgroundColor, "");
            groups.Push(g);
        }

        /// <summary>The parent moves past the group, now that its content is known.</summary>
        static void End()
        {
            Group g = groups.Pop();
            Rect r = Place(groups.Peek(), g.rect.width, Mathf.Max(g.height, g.horizontal ? g.extent : g.used));
            if (g.box != null)
                g.box.Rect = r;
        }

        public static void BeginArea(Rect screenRect) => groups.Push(new Group { rect = screenRect });
        public static void EndArea() => groups.Pop();
        public static void BeginHorizontal(params GUILayoutOption[] options) => Begin(true, null, options);
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Begin(true, style, options);
        public static void EndHorizontal() => End();
        public static void BeginVertical(params GUILayoutOption[] options) => Begin(false, null, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Begin(false, style, options);
        public static void EndVertical() => End();

        /// <summary>The content is laid out where it stands; nothing scrolls.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            Begin(false, null, options);
            return scrollPosition;
        }

        public static void EndScrollView() => End();

        public static void Space(float pixels)
        {
            Group g = groups.Peek();
            Place(g, g.horizontal ? pixels : 0, g.horizontal ? 0 : pixels);
        }

        public static void FlexibleSpace() { }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(Control(options), text, style);
        public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Record("Label", Control(options), GUI.color, null, image);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Box(Control(options), new GUIContent(text));
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(Control(options), text);
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => GUI.Field("TextField", Control(options), text, maxLength);
        public static string TextArea(string text, params GUILayoutOption[] options) => GUI.Field("TextArea", Control(options), text, int.MaxValue);
    }
}
