// Stands in for the Unity engine: vectors, rects, colours, the GUI matrix, Mathf and the screen size.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Plain value types and math helpers that imitate Unity's for the game code; GUI.cs draws
    /// through the 2D Matrix4x4 and tests clicks with Rect.Contains.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public Vector2 normalized
        {
            get
            {
                float length = MathF.Sqrt(x * x + y * y);
                return length > 1e-5f ? new Vector2(x / length, y / length) : new Vector2(0, 0);
            }
        }
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object other) => other is Vector2Int v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        /// <summary>Setting a min edge keeps the max edge where it was.</summary>
        public float xMin { get => x; set { width += x - value; x = value; } }
        public float yMin { get => y; set { height += y - value; y = value; } }
        public float xMax { get => x + width; set => width = value - x; }
        public float yMax { get => y + height; set => height = value - y; }
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        /// <summary>
        /// Unity prints a rect with named fields, as (x:…, y:…, width:…, height:…); this stub
        /// prints "x,y wxh" with at most one decimal, for example 10,20 100x30.5.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.#},{1:0.#} {2:0.#}x{3:0.#}", x, y, width, height);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color operator *(Color p, Color q) => new Color(p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a);
        /// <summary>
        /// Unity prints RGBA with three decimals per channel; this stub prints clamped, rounded hex
        /// bytes, so white reads #FFFFFFFF.
        /// </summary>
        public override string ToString() => "#" + Byte(r) + Byte(g) + Byte(b) + Byte(a);
        static string Byte(float v) => ((int)MathF.Round(Math.Clamp(v, 0, 1) * 255)).ToString("X2");
    }

    /// <summary>Only the 2D part of the GUI matrix: x' = a x + b y + tx, y' = c x + d y + ty.</summary>
    public struct Matrix4x4
    {
        float a, b, c, d, tx, ty;
        public static Matrix4x4 identity => new Matrix4x4 { a = 1, d = 1 };

        internal static Matrix4x4 Rotation(float degrees, Vector2 pivot)
        {
            float cos = MathF.Cos(degrees * Mathf.Deg2Rad), sin = MathF.Sin(degrees * Mathf.Deg2Rad);
            return new Matrix4x4 { a = cos, b = -sin, c = sin, d = cos, tx = pivot.x - cos * pivot.x + sin * pivot.y, ty = pivot.y - sin * pivot.x - cos * pivot.y };
        }

        public static Matrix4x4 operator *(Matrix4x4 m, Matrix4x4 n) => new Matrix4x4
        {
            a = m.a * n.a + m.b * n.c, b = m.a * n.b + m.b * n.d, tx = m.a * n.tx + m.b * n.ty + m.tx,
            c = m.c * n.a + m.d * n.c, d = m.c * n.b + m.d * n.d, ty = m.c * n.tx + m.d * n.ty + m.ty
        };

        public Vector2 MultiplyPoint(Vector2 p) => new Vector2(a * p.x + b * p.y + tx, c * p.x + d * p.y + ty);

        /// <summary>The screen rect that a rect covers once turned: the bounds of its four corners.</summary>
        internal Rect TransformRect(Rect r)
        {
            Vector2 p = MultiplyPoint(new Vector2(r.xMin, r.yMin)), q = MultiplyPoint(new Vector2(r.xMax, r.yMin));
            Vector2 s = MultiplyPoint(new Vector2(r.xMin, r.yMax)), t = MultiplyPoint(new Vector2(r.xMax, r.yMax));
            return Rect.MinMaxRect(Math.Min(Math.Min(p.x, q.x), Math.Min(s.x, t.x)), Math.Min(Math.Min(p.y, q.y), Math.Min(s.y, t.y)),
                Math.Max(Math.Max(p.x, q.x), Math.Max(s.x, t.x)), Math.Max(Math.Max(p.y, q.y), Math.Max(s.y, t.y)));
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Abs(int value) => Math.Abs(value);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Round(float f) => MathF.Round(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, where Screen reports the real window
        /// size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }
}
