// Stand-in for the Unity engine: only the members that this project calls, doing their work in
// plain C#. Nothing is rendered; the host's frame loop sets Time and calls LateUpdate.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Creates the component and calls its Awake, as the engine does.</summary>
        public Component AddComponent(System.Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            for (System.Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo awake = t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (awake == null) continue;
                awake.Invoke(component, null);
                break;
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Stored on its own, so a parent's move or turn never changes it, while Unity's position
        /// is world space derived through the hierarchy.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 right => rotation * Vector3.right;

        /// <summary>
        /// Keeps localRotation, so the world rotation changes with the new parent, while Unity's
        /// SetParent keeps the world pose by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Degrees, applied in the engine's order: Z, then X, then Y.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);

        private static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.PI / 360f, s = (float)System.Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)System.Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        private static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float Angle(Quaternion a, Quaternion b) => (float)(System.Math.Acos(System.Math.Min(System.Math.Abs(Dot(a, b)), 1f)) * 360.0 / System.Math.PI);

        /// <summary>Spherical interpolation along the shorter arc, t clamped to 0..1.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = System.Math.Clamp(t, 0f, 1f);
            float dot = Dot(a, b), sign = dot < 0f ? -1f : 1f;
            double theta = System.Math.Acos(System.Math.Min(dot * sign, 1f)), sin = System.Math.Sin(theta);
            float wa = sin < 1e-6 ? 1f - t : (float)(System.Math.Sin((1f - t) * theta) / sin);
            float wb = sign * (sin < 1e-6 ? t : (float)(System.Math.Sin(t * theta) / sin));
            return new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public static float Max(float a, float b) => System.Math.Max(a, b);
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float MoveTowards(float current, float target, float maxDelta) =>
            System.Math.Abs(target - current) <= maxDelta ? target : current + System.Math.Sign(target - current) * maxDelta;
        /// <summary>
        /// When a equals b this divides by zero and gives 0, 1 or NaN, while Unity returns 0.
        /// </summary>
        public static float InverseLerp(float a, float b, float value) => System.Math.Clamp((value - a) / (b - a), 0f, 1f);
    }

    /// <summary>
    /// Plain fields that the host writes each frame; in Unity, time and deltaTime are read-only
    /// properties that the engine advances.
    /// </summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void LogError(object message) => System.Console.WriteLine("[Error] " + message);
    }

    /// <summary>
    /// The engine's bundle format cannot be decoded here, so a loaded bundle starts empty; a host
    /// adds the named assets that the art would hold.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle();
        public void AddAsset(string assetName, Object asset) => assets[assetName] = asset;
        public T LoadAsset<T>(string assetName) where T : Object => assets.TryGetValue(assetName, out Object asset) ? asset as T : null;
        /// <summary>
        /// Gives the names just as they were added, while Unity gives asset paths in lower case.
        /// </summary>
        public string[] GetAllAssetNames() => assets.Keys.ToArray();
    }
}
