// Stand-in for the Unity engine (UnityEngine): the maths, random, input and logging that the mod uses.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new(0f, 0f);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;

    public void Normalize() => this = normalized;

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1E-05f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

    public override bool Equals(object obj) => obj is Vector2 v && v == this;
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"({x:0.0}, {y:0.0})";
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new(1f, 1f, 1f);
    public static Color red => new(1f, 0f, 0f);
    public static Color yellow => new(1f, 0.92156863f, 0.015686275f);

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static bool operator ==(Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
    public static bool operator !=(Color a, Color b) => !(a == b);
    public override bool Equals(object obj) => obj is Color c && c == this;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public static class Random
{
    public struct State
    {
        internal int seed;
        internal long draws;
    }

    static State current;
    /// <summary>
    /// Starts from seed 0, so a run that never calls InitState draws the same numbers every time;
    /// Unity seeds its generator differently at each start.
    /// </summary>
    static System.Random generator = new(0);

    // A seeded System.Random cannot be copied, so a state is its seed and the number of values drawn since.
    public static State state
    {
        get => current;
        set
        {
            InitState(value.seed);
            while (current.draws < value.draws)
                Next();
        }
    }

    /// <summary>
    /// NextDouble never returns 1, so value and the float Range never reach their upper end in this
    /// stub; Unity's value can be exactly 1.
    /// </summary>
    public static float value => (float)Next();

    public static void InitState(int seed)
    {
        generator = new System.Random(seed);
        current = new State { seed = seed };
    }

    public static float Range(float min, float max) => min + (max - min) * value;

    public static int Range(int min, int max) => max > min ? min + (int)(Next() * (max - min)) : min;

    static double Next()
    {
        current.draws++;
        return generator.NextDouble();
    }
}

public static class Input
{
    public static Vector3 mousePosition;
    public static readonly System.Collections.Generic.HashSet<string> keysHeld = new();

    /// <summary>
    /// Answers from the keysHeld set that callers fill, not from a real keyboard as Unity does.
    /// </summary>
    public static bool GetKey(string name) => keysHeld.Contains(name);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
