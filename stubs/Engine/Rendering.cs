// Stand-in for the Unity engine: Mesh, Shader, Material, Renderer, MeshRenderer, MeshFilter, and GL, which only records what is drawn.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class Mesh
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public bool isReadable => true;
        public Bounds bounds { get; private set; }
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])_triangles.Clone(); set { _triangles = (int[])value.Clone(); RecalculateBounds(); } }

        private void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public partial class Shader
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> Properties = new Dictionary<string, int>();

        /// <summary>The project's shaders are assets that are not rebuilt: each name stands for one shader object.</summary>
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out Shader s) || !s) Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!Properties.TryGetValue(name, out int id)) Properties[name] = id = Properties.Count + 1;
            return id;
        }
    }

    public partial class Material
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; }
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public bool SetPass(int pass) => true;
    }

    public partial class Renderer
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }

        /// <summary>The world box around the mesh of the object's MeshFilter, or a point at the object.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh ? Physics.ToWorld(transform.localToWorldMatrix, mesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public static class GL
    {
        public const int LINES = 1, LINE_STRIP = 2, TRIANGLES = 4, QUADS = 7;
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string> { [LINES] = "LINES", [LINE_STRIP] = "LINE_STRIP", [TRIANGLES] = "TRIANGLES", [QUADS] = "QUADS" };
        // Begin..End batches of this frame: mode and vertex count.
        private static readonly List<KeyValuePair<int, int>> Drawn = new List<KeyValuePair<int, int>>();
        private static int _mode = -1, _count;

        static GL() => Player.Dumping += Summary;

        internal static void NewFrame() { Drawn.Clear(); _mode = -1; }

        public static void LoadProjectionMatrix(Matrix4x4 projection) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { _mode = mode; _count = 0; }
        public static void Vertex(Vector3 v) { if (_mode >= 0) _count++; }
        public static void Vertex3(float x, float y, float z) => Vertex(new Vector3(x, y, z));
        public static void End()
        {
            if (_mode >= 0) Drawn.Add(new KeyValuePair<int, int>(_mode, _count));
            _mode = -1;
        }

        /// <summary>One line for the dump: the primitives drawn in the last frame, e.g. "GL: 12 LINES, 3 TRIANGLES".</summary>
        private static void Summary(TextWriter w)
        {
            if (Drawn.Count == 0) return;
            var parts = Drawn.GroupBy(d => d.Key).Select(g =>
            {
                int vertices = g.Sum(d => d.Value);
                int count = g.Key == LINES ? vertices / 2 : g.Key == TRIANGLES ? vertices / 3 : g.Key == QUADS ? vertices / 4 : g.Count();
                return $"{count} {Names[g.Key]}";
            });
            w.WriteLine("GL: " + string.Join(", ", parts));
        }
    }
}
