// Stands in for Unity (UnityEngine): the value types and static helpers the scripts call. It is
// not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector2(0, 0);

        public static float Dot(Vector2 lhs, Vector2 rhs) => lhs.x * rhs.x + lhs.y * rhs.y;
        /// <summary>Degrees from one to the other, anticlockwise positive.</summary>
        public static float SignedAngle(Vector2 from, Vector2 to) =>
            MathF.Atan2(from.x * to.y - from.y * to.x, Dot(from, to)) * 180 / MathF.PI;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    /// <summary>Only turns about z, as in a 2D game.</summary>
    public struct Quaternion
    {
        float z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
        internal float Angle => 2 * MathF.Atan2(z, w) * 180 / MathF.PI;

        internal static Quaternion FromAngle(float degrees)
        {
            float half = degrees * MathF.PI / 360;
            return new Quaternion { z = MathF.Sin(half), w = MathF.Cos(half) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
        internal static Color white => new Color(1, 1, 1, 1);
        public static Color operator *(Color p, Color q) => new Color(p.r * q.r, p.g * q.g, p.b * q.b, p.a * q.a);
        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static float value => (float)source.NextDouble();
        /// <summary>
        /// Random.value comes from NextDouble, which is always below 1, so this never returns
        /// maxInclusive. Unity's float Range can return its max.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => source.Next(minInclusive, maxExclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2 * MathF.PI, radius = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only in this stub. Unity's fixed timestep also defaults to 0.02,
        /// but it can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale = 1;
    }

    public enum KeyCode { None, UpArrow, DownArrow, LeftArrow, RightArrow, W, A, S, D, Escape }

    /// <summary>Reads the keys the host holds; an axis is -1, 0 or 1 from the arrows and WASD.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        /// <summary>
        /// Unlike Unity, the result jumps straight to -1, 0 or 1 with no smoothing. Any name but
        /// Horizontal reads the vertical keys, where Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal"
            ? Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A)
            : Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);

        static float Axis(KeyCode plus, KeyCode plusAlt, KeyCode minus, KeyCode minusAlt) =>
            (GetKey(plus) || GetKey(plusAlt) ? 1 : 0) - (GetKey(minus) || GetKey(minusAlt) ? 1 : 0);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"gizmo line {from} -> {to} {color}");
    }

    public static class Application
    {
        public static void Quit() => Host.quitRequested = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponentAttribute : Attribute
    {
        public RequireComponentAttribute(Type requiredComponent) { }
    }
}
