// Plain stand-in for the Unity engine (UnityEngine), which can't run here: only the members that
// the scripts, the example and the tests call. Components hang on a GameObject, the host sends
// them Start, Update, LateUpdate and OnDestroy, and a Mesh keeps its data and checks triangles.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Unity.Collections;

namespace UnityEngine
{
    // As in Unity, a destroyed object compares equal to null.
    public class Object
    {
        private bool destroyed;

        /// <summary>
        /// Marks the object destroyed at once, so it compares equal to null straight away; Unity
        /// delays the actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is not null)
            {
                obj.destroyed = true;
            }
        }

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();

        public readonly Transform transform;

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        // Calls the named method, private ones too, on each MonoBehaviour that has it.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                // A component without the method is skipped silently here; Unity's SendMessage,
                // with its default options, logs an error when no component receives the message.
                if (method != null)
                {
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3Int zero => new Vector3Int(0, 0, 0);

        public void Clamp(Vector3Int min, Vector3Int max)
        {
            x = Math.Clamp(x, min.x, max.x);
            y = Math.Clamp(y, min.y, max.y);
            z = Math.Clamp(z, min.z, max.z);
        }

        public static Vector3Int RoundToInt(Vector3 v) => new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));

        public static Vector3Int FloorToInt(Vector3 v) => new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);

        public static float Pow(float f, float p) => MathF.Pow(f, p);

        // Halves round to the even number, as the engine does.
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        public static int FloorToInt(float f) => (int)MathF.Floor(f);
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Gives values from 0 up to but not including 1, while Unity's Random.value can also
        /// return 1.
        /// </summary>
        public static float value => generator.NextSingle();
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode
    {
        LeftArrow, RightArrow, DownArrow, UpArrow, PageDown, PageUp, Home, End,
        Plus, KeypadPlus, Minus, KeypadMinus, Alpha0, Alpha1
    }

    public static class Input
    {
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        // Only the host (the example or a test) calls this, with the keys pressed in this frame.
        public static void SetKeysDown(IEnumerable<KeyCode> keys) => keysDown = new HashSet<KeyCode>(keys);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }

    public class Material
    {
    }

    public class MeshRenderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Gives the shared mesh itself, whereas Unity's mesh property copies a shared mesh on its
        /// first read and returns the copy.
        /// </summary>
        public Mesh mesh => sharedMesh;
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        private int[][] submeshes = { new int[0] };

        /// <summary>
        /// These are plain fields here, so reading vertices gives the mesh's own array and writing
        /// an element changes the mesh; Unity's vertices property returns a fresh copy on each
        /// read.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];

        public int subMeshCount
        {
            get => submeshes.Length;
            set => Array.Resize(ref submeshes, value);
        }

        public void MarkDynamic()
        {
        }

        public void SetVertices(NativeArray<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetTriangles(int[] triangles, int submesh)
        {
            foreach (int index in triangles)
            {
                if (index < 0 || index >= vertices.Length)
                {
                    throw new ArgumentException("Triangle index " + index + " is out of bounds for " + vertices.Length + " vertices");
                }
            }
            submeshes[submesh] = triangles;
        }

        public int[] GetTriangles(int submesh) => submeshes[submesh] ?? new int[0];

        // Each vertex normal is the sum of its triangles' face normals, normalised.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[vertices.Length];
            for (int s = 0; s < submeshes.Length; s++)
            {
                int[] t = GetTriangles(s);
                for (int i = 0; i < t.Length; i += 3)
                {
                    Vector3 face = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                    sums[t[i]] += face;
                    sums[t[i + 1]] += face;
                    sums[t[i + 2]] += face;
                }
            }
            normals = Array.ConvertAll(sums, n => n.normalized);
        }
    }
}
