// Stand-in for the Unity engine: only the members that the mod and the game's stand-ins call, holding
// plain state. There is no renderer: GUI.Label prints on the console, RenderSettings only keeps values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // The live objects of the scene: each registers when it is made and leaves when destroyed.
        private static readonly List<Object> s_live = new();

        public Object() => s_live.Add(this);

        public static void Destroy(Object obj) => s_live.Remove(obj);

        public static T FindObjectOfType<T>() where T : Object => s_live.OfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => s_live.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public Transform transform { get; } = new();

        // Calls the named method of this object, as the engine sends Awake, Update and OnGUI.
        public void SendMessage(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }

    public class Transform
    {
        public Vector3 position;
    }

    public class Rigidbody : Component
    {
        public Vector3 position;
        public Vector3 velocity;
        public bool isKinematic;

        // Changes the velocity by the force, away from the origin.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier, ForceMode mode) =>
            velocity = velocity + (position - explosionPosition).normalized * explosionForce;
    }

    public enum ForceMode { VelocityChange }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static Color fogColor { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y);
                return length > 0f ? new Vector2(x / length, y / length) : new Vector2();
            }
        }

        public static Vector2 operator *(Vector2 v, float d) => new(v.x * d, v.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float sqrMagnitude => x * x + y * y + z * z;

        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(sqrMagnitude);
                return length > 0f ? this * (1f / length) : new Vector3();
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float d) => new(v.x * d, v.y * d, v.z * d);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public static class Random
    {
        private static readonly System.Random s_random = new();

        // The upper bound is excluded.
        public static int Range(int minInclusive, int maxExclusive) => s_random.Next(minInclusive, maxExclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }

    public static class Time
    {
        // Set by the host before each frame.
        public static float deltaTime { get; set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class GUI
    {
        private static string s_last;

        // The stand-in's screen: a label is printed on the console when it differs from the last one drawn.
        public static void Label(Rect position, string text)
        {
            if (text != s_last) Console.WriteLine($"[screen] {text}");
            s_last = text;
        }
    }
}
