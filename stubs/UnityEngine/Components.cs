// Stand-in for Unity's built-in components and small engine classes: Camera, Light, Animator,
// Collider, BoxCollider, MeshFilter, MeshRenderer, Mesh, ComputeShader, the script attributes,
// Debug, the legacy Input class and PlayerPrefs. They keep plain state; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) => types = new[] { requiredComponent };
        public RequireComponent(Type requiredComponent, Type requiredComponent2) => types = new[] { requiredComponent, requiredComponent2 };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class Animator : Behaviour
    {
        /// <summary>Nothing is animated here.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshRenderer : Component
    {
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh mesh => _mesh ??= new Mesh();
    }

    public sealed class Mesh : Object
    {
        private int[] _triangles = Array.Empty<int>();

        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public Vector3[] normals { get; private set; } = Array.Empty<Vector3>();

        /// <summary>Refused, as Unity refuses it, when an index points past the vertices.</summary>
        public int[] triangles
        {
            get => _triangles;
            set
            {
                if (value.Any(i => i < 0 || i >= vertices.Length))
                {
                    Debug.Log("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                _triangles = value;
            }
        }

        public void Clear()
        {
            vertices = Array.Empty<Vector3>();
            normals = Array.Empty<Vector3>();
            _triangles = Array.Empty<int>();
        }

        /// <summary>Each vertex gets the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                var face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            normals = sums.Select(n => n.magnitude > 0 ? n / n.magnitude : n).ToArray();
        }
    }

    /// <summary>Nothing runs on a GPU here.</summary>
    public class ComputeShader : Object
    {
    }

    public enum KeyCode
    {
        Space = 32,
        A = 97,
        B = 98,
        M = 109,
    }

    /// <summary>The legacy input class, read from the same keyboard as the Input System.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Key(key).wentDown;
        public static bool GetKeyUp(KeyCode key) => Key(key).wentUp;

        private static InputControl Key(KeyCode key) => Keyboard.current.Control(key.ToString().ToLowerInvariant());
    }

    /// <summary>Kept in memory; Save writes them to a file beside the running program, read back on first use.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _prefs;
        private static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, object> Prefs => _prefs ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 3)).ToDictionary(
                p => p[1], p => p[0] == "i" ? (object)int.Parse(p[2]) : p[2])
            : new Dictionary<string, object>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => Prefs.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();

        public static void Save() => File.WriteAllLines(FilePath,
            Prefs.Select(p => $"{(p.Value is int ? "i" : "s")}\t{p.Key}\t{p.Value}"));
    }
}
