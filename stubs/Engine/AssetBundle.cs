// Stand-in for the Unity engine: AssetBundle, here a JSON description of one prefab (name, primitive mesh, components
// with field values, children) that LoadFromMemory turns into an inactive GameObject tree; component types are found
// by name in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        /// <summary>
        /// LoadFromMemory builds the prefab root as an inactive scene object and keeps it across
        /// scene loads with DontDestroyOnLoad. In Unity, the assets of a loaded bundle are not in
        /// any scene until they are instantiated.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var root = Build(JObject.Parse(Encoding.UTF8.GetString(binary)), null);
            DontDestroyOnLoad(root);
            return new AssetBundle { name = root.name, mainAsset = root };
        }

        private static GameObject Build(JObject d, Transform parent)
        {
            var go = new GameObject((string)d["Name"] ?? "GameObject");
            if (parent == null) go.SetActive(false);
            else go.transform.SetParent(parent, false);
            Transform t = go.transform;
            if (d["Position"] != null) t.localPosition = d["Position"].ToObject<Vector3>();
            if (d["Rotation"] != null) t.localEulerAngles = d["Rotation"].ToObject<Vector3>();
            if (d["Scale"] != null) t.localScale = d["Scale"].ToObject<Vector3>();
            if (d["Mesh"] != null)
            {
                go.AddComponent<MeshFilter>().sharedMesh = Primitive((string)d["Mesh"]);
                go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            foreach (JObject c in d["Components"] ?? new JArray())
            {
                string typeName = (string)c["Type"];
                Type type = FindType(typeName) ?? (LoadScriptAssemblies() ? FindType(typeName) : null);
                if (type == null) throw new ArgumentException("no component type " + typeName);
                Component component = go.GetComponent(type) ?? go.AddComponent(type);
                foreach (JProperty f in ((JObject)c["Fields"])?.Properties() ?? Enumerable.Empty<JProperty>()) Set(component, f.Name, f.Value);
            }
            foreach (JObject child in d["Children"] ?? new JArray()) Build(child, t);
            return go;
        }

        private static Type FindType(string name)
            => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name));

        /// <summary>Loads the assemblies beside the engine's that are not loaded yet, as the player loads every script assembly.</summary>
        private static bool LoadScriptAssemblies()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string dll in Directory.GetFiles(Path.GetDirectoryName(typeof(AssetBundle).Assembly.Location), "*.dll"))
            {
                if (loaded.Contains(Path.GetFileNameWithoutExtension(dll))) continue;
                try { Assembly.LoadFrom(dll); } catch (BadImageFormatException) { }
            }
            return true;
        }

        private static void Set(Component component, string member, JToken value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo p = component.GetType().GetProperty(member, flags);
            FieldInfo f = component.GetType().GetField(member, flags);
            if (p != null && p.CanWrite) p.SetValue(component, value.ToObject(p.PropertyType));
            else if (f != null) f.SetValue(component, value.ToObject(f.FieldType));
            else throw new ArgumentException($"{component.GetType().Name} has no member {member}");
        }

        /// <summary>The unit primitives: Cube (a box of side 1), Sphere (diameter 1), Quad (1 x 1 facing -z).</summary>
        internal static Mesh Primitive(string kind)
        {
            var v = new List<Vector3>();
            var tris = new List<int>();
            switch (kind)
            {
                case "Cube":
                    for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
                    tris.AddRange(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 });
                    break;
                case "Sphere":
                    const int rings = 8, segments = 12;
                    for (int r = 0; r <= rings; r++)
                        for (int s = 0; s <= segments; s++)
                        {
                            float a = Mathf.PI * r / rings, b = 2 * Mathf.PI * s / segments;
                            v.Add(0.5f * new Vector3(Mathf.Sin(a) * Mathf.Cos(b), Mathf.Cos(a), Mathf.Sin(a) * Mathf.Sin(b)));
                        }
                    for (int r = 0; r < rings; r++)
                        for (int s = 0; s < segments; s++)
                        {
                            int i = r * (segments + 1) + s, j = i + segments + 1;
                            tris.AddRange(new[] { i, i + 1, j, i + 1, j + 1, j });
                        }
                    break;
                case "Quad":
                    v.AddRange(new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) });
                    tris.AddRange(new[] { 0, 2, 1, 2, 3, 1 });
                    break;
                default:
                    throw new ArgumentException("no primitive " + kind);
            }
            // Each primitive mesh gets only vertices and triangles, with no normals or UVs, unlike
            // Unity's built-in primitive meshes; the cube shares 8 corner vertices where Unity's
            // cube has 24.
            return new Mesh { name = kind, vertices = v.ToArray(), triangles = tris.ToArray() };
        }
    }

    /// <summary>
    /// Only three of Unity's six primitive types are here, and they keep Unity's numbers; Capsule,
    /// Cylinder and Plane have no entry.
    /// </summary>
    public enum PrimitiveType { Sphere = 0, Cube = 3, Quad = 5 }

    public sealed partial class GameObject
    {
        /// <summary>A primitive with its mesh, renderer and collider, as the engine makes one.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = AssetBundle.Primitive(type.ToString());
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // A Quad gets a BoxCollider of size (1, 1, 0) here, where Unity gives a Quad a
            // MeshCollider; Sphere and Cube get the same colliders as in Unity.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>().size = type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f) : Vector3.one;
            return go;
        }
    }
}
