/*
 * Draws the colliders under this object as GL lines or shaded triangles while the project is in
 * Play mode. Init collects each child collider once, copies each box, sphere, capsule and readable
 * mesh shape into a per-kind list, first rebuilding convex meshes as a triangle hull. It then
 * subscribes to the editor's visualization-type and game-mode events and builds the materials.
 * Each OnRenderObject loads the main camera's projection, sets the chosen material's pass and
 * walks the lists, skipping shapes whose collider is gone, disabled or inactive. Centers, radii
 * and vertex data are taken at Init, while transforms are read on every draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DesktopEditor.Scripts.Utility.CacheRecalculation;
using Empyrean.Utils;
using MIConvexHull;
using UnityEngine;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.Models.Data;

namespace DesktopEditor.Scripts.Utility
{
    /// <summary>
    /// Init must run before the first render, since OnRenderObject reads the collider array that
    /// Init fills.
    /// </summary>
    public class ColliderVisualization : MonoBehaviour
    {
        /// <summary>
        /// Pure red, used as-is for Edges mode and as the saturation and value base for the
        /// per-object hue in Solid mode.
        /// </summary>
        private static readonly Color WireframeColor = new Color(1, 0, 0);

        /// <summary>
        /// Property IDs are looked up once so later SetColor calls avoid hashing the name each
        /// time.
        /// </summary>
        private static readonly int MainColor = Shader.PropertyToID("_MainColor");
        private static readonly int ShadedTransparency = Shader.PropertyToID("_ShadedTransparency");

        /// <summary>
        /// Tolerance handed to the convex hull builder when Init rebuilds convex mesh colliders.
        /// </summary>
        private const double ConvexTolerance = 1E-15;
        /// <summary>
        /// Three circles per edge sphere, one each in the YZ, XZ and XY planes.
        /// </summary>
        private const int SphereEdgeCount = 3;
        /// <summary>
        /// Two half arcs per edge capsule cap; each cap also gets one full ring.
        /// </summary>
        private const int HemisphereEdgeCount = 2;
        /// <summary>
        /// Solid spheres, caps and cylinders are split into 8 steps per full turn, so the step
        /// below is 2π/8 = π/4, about 0.785 radians.
        /// </summary>
        private const int SphereSolidEdgeSmoothing = 8;
        private const float SphereSmoothStep = 2f * Mathf.PI / SphereSolidEdgeSmoothing;

        /// <summary>
        /// One list per collider kind, filled only by Init and never cleared, so calling Init a
        /// second time adds each collider again.
        /// </summary>
        private readonly List<Cube> _cubes = new List<Cube>();
        private readonly List<Sphere> _spheres = new List<Sphere>();
        private readonly List<Capsule> _capsules = new List<Capsule>();
        private readonly List<ConvexMesh> _convexMeshColliders = new List<ConvexMesh>();
        private readonly List<NonConvexMesh> _nonConvexMeshColliders = new List<NonConvexMesh>();

        /// <summary>
        /// None stops drawing; Edges or Solid selects which set of draw calls OnRenderObject runs.
        /// </summary>
        public ColliderVisualizationType visualizationType;

        /// <summary>
        /// All colliders under this object, inactive ones included, as found by Init; an empty
        /// array turns drawing off.
        /// </summary>
        private Collider[] _colliders;
        /// <summary>
        /// Points at either the wireframe or the solid material, chosen by SwitchVisualizationMode;
        /// OnRenderObject throws if it is null.
        /// </summary>
        private Material _colliderMaterial = default;
        private Material _wireframeMaterial = default;
        private Material _solidWireframeMaterial = default;

        /// <summary>
        /// Static so the lookup is shared across instances and Shader.Find runs only while no
        /// shader has been found.
        /// </summary>
        private static Shader _solidWireframeShader = default;

        private EditorController _editorController = default;

        /// <summary>
        /// Starts as Edit so nothing is drawn until Init or the game-mode event reports Play.
        /// </summary>
        private GameMode _currentGameMode = GameMode.Edit;

        /// <summary>
        /// objectId is used only to pick the solid material's hue. With no colliders the method
        /// returns before subscribing to events or creating materials, so such a component stays
        /// inert.
        /// </summary>
        public void Init(int objectId = 0)
        {
            _colliders = GetComponentsInChildren<Collider>(true);

            if (_colliders.Length == 0)
            {
                return;
            }
            
            _editorController = EditorController.Instance;
            // Subscribing after the empty check keeps inert components out of both events;
            // OnDestroy removes both handlers.
            _editorController.ColliderVisualizationTypeChanged += SwitchVisualizationMode;
            ProjectData.GameModeChanged += ProjectDataOnGameModeChanged;

            foreach (Collider col in _colliders)
            {
                // The switch matches the collider's runtime type; Collider types with no case here
                // are ignored.
                switch (col)
                {
                    case BoxCollider boxCollider:
                        // The box's corner positions and center are taken now, so later edits to
                        // its size or center are not reflected.
                        _cubes.Add(new Cube(boxCollider.GetColliderVertexPositions(), boxCollider.center, boxCollider.transform, boxCollider));
                        break;
                    case SphereCollider sphereCollider:
                        _spheres.Add(new Sphere(sphereCollider.center, sphereCollider.radius, sphereCollider.transform, sphereCollider));
                        break;
                    case CapsuleCollider capsuleCollider:
                        _capsules.Add(new Capsule(capsuleCollider.center, capsuleCollider.radius, capsuleCollider.height, capsuleCollider.direction, capsuleCollider.transform, capsuleCollider));

                        break;
                    case MeshCollider meshCollider:
                        // Meshes with no shared mesh or not marked readable are skipped, because
                        // their vertex data cannot be read on the CPU.
                        if (meshCollider.sharedMesh && meshCollider.sharedMesh.isReadable)
                        {
                            if (!meshCollider.convex)
                            {
                                // Non-convex meshes keep their raw vertex and triangle index
                                // arrays, drawn later three indices per triangle.
                                Mesh mesh = meshCollider.sharedMesh;
                                _nonConvexMeshColliders.Add(new NonConvexMesh(mesh.vertices, mesh.triangles, meshCollider.transform, meshCollider));
                                continue;
                            }

                            // For convex colliders the hull of the mesh vertices is built instead;
                            // Result is null when no hull could be made, and that collider is then
                            // skipped.
                            ConvexHull<Vertex, DefaultConvexFace<Vertex>> convexHull = MIConvexHull.ConvexHull.Create(
                                meshCollider.sharedMesh.vertices.Select(vertex => new Vertex(vertex)).ToList(), ConvexTolerance).Result;

                            if (convexHull == null)
                            {
                                continue;
                            }

                            // pointsArray keeps the hull's point order, the same order as the
                            // vertices array, so each face vertex can be turned back into an
                            // index.
                            Vertex[] pointsArray = convexHull.Points.ToArray();
                            Vector3[] vertices = convexHull.Points.Select(vertex => new Vector3((float) vertex.Position[0], (float) vertex.Position[1], (float) vertex.Position[2])).ToArray();

                            MeshFace[] meshFaces = new MeshFace[convexHull.Faces.Count()];
                            int index = 0;

                            foreach (DefaultConvexFace<Vertex> face in convexHull.Faces)
                            {
                                // Faces of a 3D hull are triangles, so three slots suffice;
                                // Array.IndexOf scans the whole point array for every face vertex,
                                // so this step grows with faces times points.
                                int[] faceVertexIndexes = new int[3];
                                int faceVertexIndex = 0;

                                foreach (Vertex faceVertex in face.Vertices)
                                {
                                    faceVertexIndexes[faceVertexIndex] = Array.IndexOf(pointsArray, faceVertex);
                                    faceVertexIndex++;
                                }

                                meshFaces[index] = new MeshFace(faceVertexIndexes);
                                index++;
                            }

                            _convexMeshColliders.Add(new ConvexMesh(vertices, meshFaces, meshCollider.transform, meshCollider));
                        }

                        break;
                }
            }

            // The mode is read here rather than waiting for the event, so a component set up
            // during Play draws straight away.
            _currentGameMode = ProjectData.GameMode;
            CreateColliderMaterials(objectId);
            // Applies the editor's current type, which also sets _colliderMaterial; without this
            // call OnRenderObject would throw on a null material.
            SwitchVisualizationMode(_editorController.CurrentColliderVisualizationType);
        }

        /// <summary>
        /// Handler for the editor's type-changed event and the last step of Init. Any type other
        /// than Solid selects the wireframe material; the material is chosen first and the type is
        /// stored last.
        /// </summary>
        private void SwitchVisualizationMode(ColliderVisualizationType type)
        {
            _colliderMaterial = type == ColliderVisualizationType.Solid ? _solidWireframeMaterial : _wireframeMaterial;
            HandleNonConvexOnVisualizationModeChanged(type);
            visualizationType = type;
        }

        /// <summary>
        /// None draws nothing, Edges and Solid draw the non-convex meshes at once, and any other
        /// value throws.
        /// </summary>
        private void HandleNonConvexOnVisualizationModeChanged(ColliderVisualizationType newType)
        {
            switch (newType)
            {
                case ColliderVisualizationType.None:
                    break;
                case ColliderVisualizationType.Edges:
                    DrawEdgeNonConvex();
                    break;
                case ColliderVisualizationType.Solid:
                    DrawSolidNonConvex();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CreateColliderMaterials(int objectId)
        {
            // The wireframe material comes from a shared static source and is recoloured red on
            // every Init.
            _wireframeMaterial = ColliderVisualisationMaterial.WireframeMaterial;
            _wireframeMaterial.SetColor(MainColor, WireframeColor);

            if (!_solidWireframeShader)
            {
                _solidWireframeShader = Shader.Find("Evvavo/Effects/ShadedWireframe");
            }

            // Each component gets its own material instance so it can carry its own hue; OnDestroy
            // destroys it.
            _solidWireframeMaterial = new Material(_solidWireframeShader);

            HSVColor solidColorHSV = WireframeColor.ToHsv();
            // Hue is objectId squared times the name length wrapped into 0–180, then wrapped into
            // 0–360. For example, objectId 3 and a 10-character name give 9 * 10 = 90; objectId 0
            // always gives 0, keeping the red base.
            solidColorHSV.h = Mathf.Repeat(Mathf.Pow(objectId, 2f) * Mathf.Repeat(gameObject.name.Length, 180f), 360f);
            _solidWireframeMaterial.SetColor(MainColor, solidColorHSV.ToRGB());
        }
        
        /// <summary>
        /// Unity calls this after a camera renders the scene. Drawing happens only in Play mode,
        /// with a type other than None and at least one collider.
        /// </summary>
        private void OnRenderObject()
        {
            if (_currentGameMode != GameMode.Play)
            {
                return;
            }

            if (visualizationType == ColliderVisualizationType.None || _colliders.Length == 0)
            {
                return;
            }

            // Uses the main camera's projection; with no main camera, every render throws.
            if (Camera.main)
            {
                GL.LoadProjectionMatrix(Camera.main.projectionMatrix);
            }
            else
            {
                throw new Exception("Main camera is null");
            }

            if (_colliderMaterial)
            {
                // SetPass(0) comes before the GL.Begin calls so the primitives use this material's
                // first pass.
                _colliderMaterial.SetPass(0);
            }
            else
            {
                throw new Exception("Collider material is null");
            }

            // Push and Pop bracket the draw calls so the model matrices set by each shape do not
            // carry into later GL drawing.
            GL.PushMatrix();

            // Each Draw method filters its list to drawable shapes first. The None case cannot be
            // reached here because of the early return above.
            switch (visualizationType)
            {
                case ColliderVisualizationType.Edges:
                    DrawEdgeBoxes();
                    DrawEdgeSpheres();
                    DrawEdgeCapsules();
                    DrawEdgeConvexes();
                    DrawEdgeNonConvex();
                    break;
                case ColliderVisualizationType.Solid:
                    DrawSolidBoxes();
                    DrawSolidSpheres();
                    DrawSolidCapsules();
                    DrawSolidConvexes();
                    DrawSolidNonConvex();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case ColliderVisualizationType.None:
                    break;
            }

            GL.PopMatrix();
        }

        private void OnDestroy()
        {
            // The controller is unsubscribed only when Init got far enough to store it.
            if (_editorController)
            {
                _editorController.ColliderVisualizationTypeChanged -= SwitchVisualizationMode;
            }

            // Removing a handler that was never added does nothing for C# events, so this also
            // runs for components that returned early in Init.
            ProjectData.GameModeChanged -= ProjectDataOnGameModeChanged;

            // The solid material is this component's own; the wireframe one is shared.
            if (_solidWireframeMaterial)
            {
                Destroy(_solidWireframeMaterial);
            }
        }

        /// <summary>
        /// Matches the int values of CapsuleCollider.direction: 0 for X, 1 for Y, 2 for Z.
        /// </summary>
        private enum CapsuleDirection
        {
            X = 0,
            Y = 1,
            Z = 2
        }
        
        /// <summary>
        /// A segment given as two indices into a box's corner list.
        /// </summary>
        private readonly struct Edge
        {
            public readonly int Start;
            public readonly int End;

            public Edge(int start, int end)
            {
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// A hull face given as three indices into ConvexMesh.Vertices.
        /// </summary>
        private readonly struct MeshFace
        {
            public readonly int[] VertexIndexes;

            public MeshFace(int[] vertexIndexes)
            {
                VertexIndexes = vertexIndexes;
            }
        }

        #region ColliderStructs

        /// <summary>
        /// Corner positions and center as read at Init, plus the live transform and collider used
        /// for drawing and for the checks below.
        /// </summary>
        private readonly struct Cube
        {
            public readonly List<Vector3> Vertexes;
            public readonly Vector3 Center;
            public readonly Transform Origin;
            public readonly BoxCollider Collider;

            public Cube(List<Vector3> vertexArray, Vector3 center, Transform origin, BoxCollider boxCollider)
            {
                Vertexes = vertexArray;
                Center = center;
                Origin = origin;
                Collider = boxCollider;
            }

            /// <summary>
            /// Unity's overloaded truth test treats destroyed objects as false, so this turns false
            /// once the collider, its transform or its object has been destroyed.
            /// </summary>
            public bool IsValid()
            {
                return Origin
                       && Collider
                       && Collider.gameObject;
            }

            /// <summary>
            /// Also requires the object to be active in the hierarchy and the collider enabled, so
            /// disabled colliders stop being drawn without leaving the list.
            /// </summary>
            public bool IsDrawable()
            {
                return IsValid()
                       && Collider.gameObject.activeInHierarchy
                       && Collider.enabled;
            }
        }

        /// <summary>
        /// The 12 box edges as corner index pairs. Each pair differs in exactly one bit, so the
        /// table relies on GetColliderVertexPositions returning corners in a matching order.
        /// </summary>
        private static readonly Edge[] CubeEdges = new[]
        {
            new Edge(0, 1),
            new Edge(0, 2),
            new Edge(0, 4),
            new Edge(1, 3),
            new Edge(1, 5),
            new Edge(2, 3),
            new Edge(2, 6),
            new Edge(3, 7),
            new Edge(4, 5),
            new Edge(4, 6),
            new Edge(5, 7),
            new Edge(6, 7)
        };

        /// <summary>
        /// Two triangles per box side, 12 in all, indexed like CubeEdges; the order of each triple
        /// sets which side faces out.
        /// </summary>
        private static readonly int[][] CubeTriangles = new[]
        {
            new[] {5, 1, 4},
            new[] {1, 0, 4},
            new[] {6, 2, 3},
            new[] {3, 7, 6},
            new[] {4, 0, 2},
            new[] {2, 6, 4},
            new[] {7, 3, 1},
            new[] {1, 5, 7},
            new[] {3, 2, 0},
            new[] {0, 1, 3},
            new[] {6, 7, 5},
            new[] {5, 4, 6}
        };

        /// <summary>
        /// Center and radius are local-space values copied at Init; scale comes from the transform
        /// when drawing.
        /// </summary>
        private readonly struct Sphere
        {
            public readonly Vector3 Center;
            public readonly float Radius;
            public readonly Transform Origin;
            public readonly SphereCollider Collider;

            public Sphere(Vector3 center, float radius, Transform origin, SphereCollider sphereCollider)
            {
                Center = center;
                Radius = radius;
                Origin = origin;
                Collider = sphereCollider;
            }

            public bool IsValid()
            {
                return Origin
                       && Collider
                       && Collider.gameObject;
            }

            public bool IsDrawable()
            {
                return IsValid()
                       && Collider.gameObject.activeInHierarchy
                       && Collider.enabled;
            }
        }

        /// <summary>
        /// Height is the full tip-to-tip length along Direction, as CapsuleCollider defines it; the
        /// same validity checks as Cube apply.
        /// </summary>
        private readonly struct Capsule
        {
            public readonly Vector3 Center;
            public readonly float Radius;
            public readonly float Height;
            public readonly int Direction; //x/y/z
            public readonly Transform Origin;
            public readonly CapsuleCollider Collider;

            public Capsule(Vector3 center, float radius, float height, int direction, Transform origin, CapsuleCollider capsuleCollider)
            {
                Center = center;
                Radius = radius;
                Height = height;
                Direction = direction;
                Origin = origin;
                Collider = capsuleCollider;
            }

            public bool IsValid()
            {
                return Origin
                       && Collider
                       && Collider.gameObject;
            }

            public bool IsDrawable()
            {
                return IsValid()
                       && Collider.gameObject.activeInHierarchy
                       && Collider.enabled;
            }
        }

        /// <summary>
        /// A hull rebuilt at Init, with Faces indexing into Vertices.
        /// </summary>
        private readonly struct ConvexMesh
        {
            public readonly Vector3[] Vertices;
            public readonly MeshFace[] Faces;
            public readonly Transform Origin;
            public readonly MeshCollider Collider;

            public ConvexMesh(Vector3[] vertices, MeshFace[] faces, Transform origin, MeshCollider meshCollider)
            {
                Vertices = vertices;
                Faces = faces;
                Origin = origin;
                Collider = meshCollider;
            }

            public bool IsValid()
            {
                return Origin
                       && Collider
                       && Collider.gameObject;
            }

            public bool IsDrawable()
            {
                return IsValid()
                       && Collider.gameObject.activeInHierarchy
                       && Collider.enabled;
            }
        }

        /// <summary>
        /// Raw mesh data: Indices holds three entries per triangle into Vertices.
        /// </summary>
        private readonly struct NonConvexMesh
        {
            public readonly Vector3[] Vertices;
            public readonly int[] Indices;
            public readonly Transform Origin;
            public readonly MeshCollider Collider;

            public NonConvexMesh(Vector3[] vertices, int[] indices, Transform origin, MeshCollider meshCollider)
            {
                Vertices = vertices;
                Indices = indices;
                Origin = origin;
                Collider = meshCollider;
            }

            public bool IsValid()
            {
                return Origin
                       && Collider
                       && Collider.gameObject;
            }

            public bool IsDrawable()
            {
                return IsValid()
                       && Collider.gameObject.activeInHierarchy
                       && Collider.enabled;
            }
        }

        #endregion

        #region Edge

        /// <summary>
        /// Edge shapes are drawn in local space under the full localToWorldMatrix, so scale,
        /// including uneven scale, stretches them.
        /// </summary>
        private void DrawEdgeBoxes()
        {
            IEnumerable<Cube> validCubes = _cubes.Where(cube => cube.IsDrawable());

            foreach (var cube in validCubes)
            {
                DrawEdgeBox(cube.Origin, cube.Vertexes, cube.Center);
            }
        }

        private void DrawEdgeSpheres()
        {
            IEnumerable<Sphere> validSpheres = _spheres.Where(sphere => sphere.IsDrawable());

            foreach (Sphere sphere in validSpheres)
            {
                DrawEdgeSphere(sphere.Origin, sphere.Center, sphere.Radius);
            }
        }

        private void DrawEdgeCapsules()
        {
            IEnumerable<Capsule> validCapsules = _capsules.Where(capsule => capsule.IsDrawable());

            foreach (Capsule capsule in validCapsules)
            {
                // A capsule with near-zero height is drawn as a plain sphere.
                if (capsule.Height.ApproximatelyEquals(0))
                {
                    DrawEdgeSphere(capsule.Origin, capsule.Center, capsule.Radius);
                }
                else
                {
                    Vector3 axis = default;
                    Quaternion rotation = default;

                    // rotation turns the drawing's local Y axis onto the capsule axis: -90° about
                    // Z maps Y to X, and 90° about X maps Y to Z.
                    switch (capsule.Direction)
                    {
                        case (int)CapsuleDirection.X:
                            axis = new Vector3(1, 0, 0);
                            rotation = Quaternion.Euler(0, 0, -90);
                            break;
                        case (int)CapsuleDirection.Y:
                            axis = new Vector3(0, 1, 0);
                            rotation = Quaternion.Euler(0, 0, 0);
                            break;
                        case (int)CapsuleDirection.Z:
                            axis = new Vector3(0, 0, 1);
                            rotation = Quaternion.Euler(90, 0, 0);
                            break;
                    }

                    // Each cap's center sits height/2 - radius along the axis. For example, a Y
                    // capsule of height 2 and radius 0.5 gives offset (0, 0.5, 0), so the caps
                    // reach y = ±1.
                    var offset = axis * (capsule.Height / 2f - capsule.Radius);
                    // startAngle 0 draws the half arcs on the +axis side and 180 draws those on
                    // the -axis side, matching +offset and -offset.
                    DrawEdgeHemisphere(capsule.Origin, capsule.Center, offset, rotation, capsule.Radius, 0);
                    DrawEdgeCylinder(capsule.Origin, capsule.Center, offset, rotation, capsule.Radius);
                    DrawEdgeHemisphere(capsule.Origin, capsule.Center, -offset, rotation, capsule.Radius, 180);
                }
            }
        }

        private void DrawEdgeConvexes()
        {
            IEnumerable<ConvexMesh> validConvexMeshCollider = _convexMeshColliders.Where(convexMeshCollider => convexMeshCollider.IsDrawable());

            foreach (ConvexMesh convexMeshCollider in validConvexMeshCollider)
            {
                DrawEdgeConvex(convexMeshCollider.Origin, convexMeshCollider.Faces, convexMeshCollider.Vertices);
            }
        }

        private void DrawEdgeNonConvex()
        {
            IEnumerable<NonConvexMesh> validNonConvexMeshCollider = _nonConvexMeshColliders.Where(nonConvexMeshCollider => nonConvexMeshCollider.IsDrawable());

            foreach (NonConvexMesh nonConvexMeshCollider in validNonConvexMeshCollider)
            {
                DrawEdgeConvex(nonConvexMeshCollider.Origin, nonConvexMeshCollider.Indices, nonConvexMeshCollider.Vertices);
            }
        }

        /// <summary>
        /// Adds the box center to every corner, then emits each of the 12 edges as its own GL.LINES
        /// pair.
        /// </summary>
        private static void DrawEdgeBox(Transform origin, IReadOnlyList<Vector3> vertices, Vector3 center)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.LINES);

            foreach (Edge edgeIndexes in CubeEdges)
            {
                GL.Vertex(vertices[edgeIndexes.Start] + center);
                GL.Vertex(vertices[edgeIndexes.End] + center);
            }

            GL.End();
        }

        /// <summary>
        /// Each circle has radius around center and one point per degree from 0 to 359.
        /// </summary>
        private static void DrawEdgeSphere(Transform origin, Vector3 center, float radius)
        {
            GL.MultMatrix(origin.localToWorldMatrix);

            for (var i = 0; i < SphereEdgeCount; i++)
            {
                GL.Begin(GL.LINE_STRIP);

                for (var j = 0; j < 360; j++)
                {
                    var angle = j * Mathf.PI / 180f;
                    var sin = Mathf.Sin(angle);
                    var cos = Mathf.Cos(angle);

                    switch (i)
                    {
                        case 0:
                            GL.Vertex3(center.x, radius * cos + center.y, radius * sin + center.z);
                            break;
                        case 1:
                            GL.Vertex3(radius * cos + center.x, center.y, radius * sin + center.z);
                            break;
                        case 2:
                            GL.Vertex3(radius * cos + center.x, radius * sin + center.y, center.z);
                            break;
                    }
                }

                GL.End();
            }
        }

        /// <summary>
        /// Draws two half arcs from startAngle to startAngle + 179 degrees in two planes that
        /// contain the rotated axis. It then draws a full ring of 360 points across the axis, where
        /// the cap meets the cylinder. All points are rotated, then shifted by center and offset.
        /// </summary>
        private static void DrawEdgeHemisphere(Transform origin, Vector3 center, Vector3 offset, Quaternion rotation, float radius, int startAngle)
        {
            GL.MultMatrix(origin.localToWorldMatrix);

            for (var i = 0; i < HemisphereEdgeCount; i++)
            {
                GL.Begin(GL.LINE_STRIP);

                for (var j = startAngle; j < startAngle + 180; j++)
                {
                    var angle = j * Mathf.PI / 180f;
                    var sin = Mathf.Sin(angle);
                    var cos = Mathf.Cos(angle);

                    switch (i)
                    {
                        case 0:
                            GL.Vertex(rotation * new Vector3(0, radius * sin, radius * cos) + center + offset);
                            break;
                        case 1:
                            GL.Vertex(rotation * new Vector3(radius * cos, radius * sin, 0) + center + offset);
                            break;
                    }
                }

                GL.End();
            }

            GL.Begin(GL.LINE_STRIP);

            for (var i = 0; i < 360; i++)
            {
                var angle = i * Mathf.PI / 180f;
                var sin = Mathf.Sin(angle);
                var cos = Mathf.Cos(angle);

                GL.Vertex(rotation * new Vector3(radius * sin, 0f, radius * cos) + center + offset);
            }

            GL.End();
        }

        /// <summary>
        /// Joins the two rings with four lines at 0, 90, 180 and 270 degrees, each running from
        /// center + offset to center - offset.
        /// </summary>
        private static void DrawEdgeCylinder(Transform origin, Vector3 center, Vector3 offset, Quaternion rotation, float radius)
        {
            GL.MultMatrix(origin.localToWorldMatrix);

            for (var i = 0; i < 360; i += 90)
            {
                var angle = i * Mathf.PI / 180f;
                var sin = Mathf.Sin(angle);
                var cos = Mathf.Cos(angle);

                GL.Begin(GL.LINES);
                GL.Vertex(rotation * new Vector3(radius * sin, 0f, radius * cos) + center + offset);
                GL.Vertex(rotation * new Vector3(radius * sin, 0f, radius * cos) + center - offset);
                GL.End();
            }
        }

        /// <summary>
        /// Feeds the vertices of all faces, in face order, into a single line strip.
        /// </summary>
        private static void DrawEdgeConvex(Transform origin, IEnumerable<MeshFace> faces, IReadOnlyList<Vector3> vertices)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.LINE_STRIP);

            foreach (MeshFace face in faces)
            {
                foreach (int vertexIndex in face.VertexIndexes)
                {
                    GL.Vertex(vertices[vertexIndex]);
                }
            }

            GL.End();
        }

        /// <summary>
        /// Draws each triangle's three sides as separate segments, so an edge shared by two
        /// triangles is drawn twice; indices must hold a multiple of three entries.
        /// </summary>
        private static void DrawEdgeConvex(Transform origin, int[] indices, IReadOnlyList<Vector3> vertices)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.LINES);

            for (int i = 0; i < indices.Length; i += 3)
            {
                // AB
                GL.Vertex(vertices[indices[i]]);
                GL.Vertex(vertices[indices[i + 1]]);

                // BC
                GL.Vertex(vertices[indices[i + 1]]);
                GL.Vertex(vertices[indices[i + 2]]);

                // CA
                GL.Vertex(vertices[indices[i + 2]]);
                GL.Vertex(vertices[indices[i]]);
            }

            GL.End();
        }

        #endregion

        #region Solid

        private void DrawSolidBoxes()
        {
            IEnumerable<Cube> validCubes = _cubes.Where(cube => cube.IsDrawable());

            foreach (var cube in validCubes)
            {
                DrawSolidBox(cube.Origin, cube.Vertexes, cube.Center);
            }
        }

        private void DrawSolidSpheres()
        {
            IEnumerable<Sphere> validSpheres = _spheres.Where(sphere => sphere.IsDrawable());

            foreach (Sphere sphere in validSpheres)
            {
                DrawSolidSphere(sphere.Origin, sphere.Center, sphere.Radius);
            }
        }

        /// <summary>
        /// The solid caps and cylinder are drawn with a scale-free matrix, so scale is applied to
        /// the values computed below instead.
        /// </summary>
        private void DrawSolidCapsules()
        {
            IEnumerable<Capsule> validCapsules = _capsules.Where(capsule => capsule.IsDrawable());

            foreach (Capsule capsule in validCapsules)
            {
                if (capsule.Height.ApproximatelyEquals(0))
                {
                    DrawSolidSphere(capsule.Origin, capsule.Center, capsule.Radius);
                }
                else
                {
                    Vector3 axis = default;
                    Quaternion upRotation = default;
                    Quaternion downRotation = default;
                    Vector3 cylinderAxis = default;
                    Quaternion cylinderRotation = default;

                    // Before rotation each half-shell lies on the +X side; upRotation turns it
                    // toward +axis and downRotation toward -axis. For example, along Y, 90° about
                    // Z maps +X to +Y and its inverse maps +X to -Y. cylinderRotation turns the
                    // cylinder's local Y onto the axis, as in the edge path.
                    switch (capsule.Direction)
                    {
                        case (int)CapsuleDirection.X:
                            axis = new Vector3(1, 0, 0);
                            upRotation = Quaternion.Euler(0, 0, 0);
                            downRotation = Quaternion.Euler(0, 0, 180);
                            cylinderAxis = axis;
                            cylinderRotation = Quaternion.Euler(0, 0, -90);
                            break;
                        case (int)CapsuleDirection.Y:
                            axis = new Vector3(0, 1, 0);
                            upRotation = Quaternion.Euler(0, 0, 90);
                            downRotation = Quaternion.Inverse(upRotation);
                            cylinderAxis = axis;
                            cylinderRotation = Quaternion.Euler(0, 0, 0);
                            break;
                        case (int)CapsuleDirection.Z:
                            axis = new Vector3(0, 0, 1);
                            upRotation = Quaternion.Euler(0, -90, 0);
                            downRotation = Quaternion.Inverse(upRotation);
                            cylinderAxis = axis;
                            cylinderRotation = Quaternion.Euler(90, 0, 0);
                            break;
                    }

                    Vector3 scale = capsule.Origin.lossyScale;
                    // The caps and the cylinder are drawn without scale, so the radius is scaled
                    // here by the larger of the two axes across the direction, and the height only
                    // by the direction's axis. For example, along Y, scale (2,1,3) with radius 0.5
                    // gives a radius of 1.5. The centre is scaled as well.
                    float radius = Mathf.Max(Mathf.Abs(scale[(capsule.Direction + 1) % 3]), Mathf.Abs(scale[(capsule.Direction + 2) % 3])) * capsule.Radius;
                    float height = Mathf.Abs(capsule.Height * scale[capsule.Direction]);
                    Vector3 center = Vector3.Scale(capsule.Center, scale);

                    // When the scaled height cannot hold two caps, a sphere is drawn instead;
                    // DrawSolidSphere applies scale itself, so the unscaled values are passed. For
                    // example, height 0.8 and radius 0.5 at unit scale give 0.8 < 1.
                    if (height < radius * 2)
                    {
                        DrawSolidSphere(capsule.Origin, capsule.Center, capsule.Radius);
                        continue;
                    }

                    // For example, a scaled height of 3 and a radius of 0.5 give offsetLength 1,
                    // so the cap centers sit 1 unit on either side of center.
                    float offsetLength = height / 2f - radius;
                    Vector3 capOffset = axis * offsetLength;
                    Vector3 cylinderOffset = cylinderAxis * offsetLength;
                    DrawSolidHemisphere(capsule.Origin, center, capOffset, upRotation, radius);
                    DrawSolidCylinder(capsule.Origin, center, cylinderOffset, cylinderRotation, radius);
                    DrawSolidHemisphere(capsule.Origin, center, -capOffset, downRotation, radius);
                }
            }
        }

        private void DrawSolidConvexes()
        {
            IEnumerable<ConvexMesh> validConvexMeshCollider = _convexMeshColliders.Where(convexMeshCollider => convexMeshCollider.IsDrawable());

            foreach (ConvexMesh convexMeshCollider in validConvexMeshCollider)
            {
                DrawSolidConvex(convexMeshCollider.Origin, convexMeshCollider.Faces, convexMeshCollider.Vertices);
            }
        }
        
        private void DrawSolidNonConvex()
        {
            IEnumerable<NonConvexMesh> validNonConvexMeshCollider = _nonConvexMeshColliders.Where(nonConvexMeshCollider => nonConvexMeshCollider.IsDrawable());

            foreach (NonConvexMesh nonConvexMeshCollider in validNonConvexMeshCollider)
            {
                DrawSolidConvex(nonConvexMeshCollider.Origin, nonConvexMeshCollider.Indices, nonConvexMeshCollider.Vertices);
            }
        }

        /// <summary>
        /// Winding is reversed when the transform mirrors, so the triangles still face outward
        /// after the flip.
        /// </summary>
        private static void DrawSolidBox(Transform origin, IReadOnlyList<Vector3> vertices, Vector3 center)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.TRIANGLES);

            bool isInvertedTransform = IsInverted(origin.lossyScale);

            foreach (int[] triangle in CubeTriangles)
            {
                if (isInvertedTransform)
                {
                    for (int j = triangle.Length - 1; j >= 0; j--)
                    {
                        GL.Vertex(vertices[triangle[j]] + center);
                    }
                }
                else
                {
                    foreach (int index in triangle)
                    {
                        GL.Vertex(vertices[index] + center);
                    }
                }
            }

            GL.End();
        }

        /// <summary>
        /// Replaces the transform's scale with its largest absolute axis on all three axes so the
        /// sphere stays round. For example, scale (1, -2, 3) becomes (3, 3, 3), so a radius of 0.5
        /// is drawn at 1.5, and center is scaled by the same matrix.
        /// </summary>
        private static void DrawSolidSphere(Transform origin, Vector3 center, float radius)
        {
            Matrix4x4 localToWorld = origin.localToWorldMatrix;
            Vector3 lossyPosition = localToWorld.GetPosition();
            Quaternion rotation = localToWorld.rotation;
            Vector3 lossyScale = localToWorld.lossyScale;

            float maxScaleValue = Mathf.Max(Mathf.Max(Mathf.Abs(lossyScale.x), Mathf.Abs(lossyScale.y)), Mathf.Abs(lossyScale.z));

            Vector3 maxLossyScale = new Vector3(maxScaleValue, maxScaleValue, maxScaleValue);

            localToWorld = Matrix4x4.TRS(lossyPosition, rotation, maxLossyScale);

            GL.MultMatrix(localToWorld);
            GL.Begin(GL.QUADS);

            // Builds latitude–longitude quads in π/4 steps: az runs around the pole and ze runs
            // from pole to pole. Corners r1 to r4 are the four mixes of the current and next az
            // and ze, and writing them as (y, z, x) puts the pole on local Y.
            for (float az = 0; az <= 2.0f * Mathf.PI; az += SphereSmoothStep)
            {
                for (float ze = 0; ze <= Mathf.PI; ze += SphereSmoothStep)
                {
                    float sinZe = Mathf.Sin(ze);
                    float cosZe = Mathf.Cos(ze);

                    float sinAz = Mathf.Sin(az);
                    float cosAz = Mathf.Cos(az);

                    float sinZePsmth = Mathf.Sin(ze + SphereSmoothStep);
                    float cosZePsmth = Mathf.Cos(ze + SphereSmoothStep);

                    float sinAzPsmth = Mathf.Sin(az + SphereSmoothStep);
                    float cosAzPsmth = Mathf.Cos(az + SphereSmoothStep);

                    float r1x = radius * sinZePsmth * cosAzPsmth;
                    float r1y = radius * sinZePsmth * sinAzPsmth;
                    float r1z = radius * cosZePsmth;

                    float r2x = radius * sinZe * cosAzPsmth;
                    float r2y = radius * sinZe * sinAzPsmth;
                    float r2z = radius * cosZe;

                    float r3x = radius * sinZe * cosAz;
                    float r3y = radius * sinZe * sinAz;
                    float r3z = radius * cosZe;

                    float r4x = radius * sinZePsmth * cosAz;
                    float r4y = radius * sinZePsmth * sinAz;
                    float r4z = radius * cosZePsmth;

                    GL.Vertex(new Vector3(r4y, r4z, r4x) + center);
                    GL.Vertex(new Vector3(r1y, r1z, r1x) + center);
                    GL.Vertex(new Vector3(r2y, r2z, r2x) + center);
                    GL.Vertex(new Vector3(r3y, r3z, r3x) + center);
                }
            }

            GL.End();
        }

        /// <summary>
        /// Same quad scheme as DrawSolidSphere, but az stays below π, so only the half with x ≥ 0
        /// before rotation is built. The matrix has no scale, since the caller has already scaled
        /// center and radius.
        /// </summary>
        private static void DrawSolidHemisphere(Transform origin, Vector3 center, Vector3 offset, Quaternion rotation, float radius)
        {
            GL.MultMatrix(GetTRMatrix(origin.localToWorldMatrix));
            GL.Begin(GL.QUADS);

            for (float az = 0; az < Mathf.PI - SphereSmoothStep; az += SphereSmoothStep)
            {
                for (float ze = 0; ze < Mathf.PI - SphereSmoothStep; ze += SphereSmoothStep)
                {
                    float sinZe = Mathf.Sin(ze);
                    float cosZe = Mathf.Cos(ze);

                    float sinAz = Mathf.Sin(az);
                    float cosAz = Mathf.Cos(az);

                    float sinZePsmth = Mathf.Sin(ze + SphereSmoothStep);
                    float cosZePsmth = Mathf.Cos(ze + SphereSmoothStep);

                    float sinAzPsmth = Mathf.Sin(az + SphereSmoothStep);
                    float cosAzPsmth = Mathf.Cos(az + SphereSmoothStep);

                    float r1x = radius * sinZePsmth * cosAzPsmth;
                    float r1y = radius * sinZePsmth * sinAzPsmth;
                    float r1z = radius * cosZePsmth;

                    float r2x = radius * sinZe * cosAzPsmth;
                    float r2y = radius * sinZe * sinAzPsmth;
                    float r2z = radius * cosZe;

                    float r3x = radius * sinZe * cosAz;
                    float r3y = radius * sinZe * sinAz;
                    float r3z = radius * cosZe;

                    float r4x = radius * sinZePsmth * cosAz;
                    float r4y = radius * sinZePsmth * sinAz;
                    float r4z = radius * cosZePsmth;

                    GL.Vertex(rotation * new Vector3(r4y, r4z, r4x) + center + offset);
                    GL.Vertex(rotation * new Vector3(r1y, r1z, r1x) + center + offset);
                    GL.Vertex(rotation * new Vector3(r2y, r2z, r2x) + center + offset);
                    GL.Vertex(rotation * new Vector3(r3y, r3z, r3x) + center + offset);
                }
            }

            GL.End();
        }

        /// <summary>
        /// Drops the scale from the matrix, as for the caps, then builds side quads between the
        /// rings at center + offset and center - offset, one per π/4 step around the axis.
        /// </summary>
        private static void DrawSolidCylinder(Transform origin, Vector3 center, Vector3 offset, Quaternion rotation, float radius)
        {
            Matrix4x4 localToWorld = origin.localToWorldMatrix;
            localToWorld = Matrix4x4.TRS(localToWorld.GetPosition(), localToWorld.rotation, Vector3.one);

            GL.MultMatrix(localToWorld);
            GL.Begin(GL.QUADS);

            for (float az = 0; az < 2.0f * Mathf.PI; az += SphereSmoothStep)
            {
                float sinAz = Mathf.Sin(az);
                float cosAz = Mathf.Cos(az);

                float azp = az + SphereSmoothStep;

                float sinAzPsmth = Mathf.Sin(azp);
                float cosAzPsmth = Mathf.Cos(azp);

                GL.Vertex(rotation * new Vector3(radius * sinAz, 0, radius * cosAz) + center + offset);
                GL.Vertex(rotation * new Vector3(radius * sinAz, 0, radius * cosAz) + center - offset);
                GL.Vertex(rotation * new Vector3(radius * sinAzPsmth, 0, radius * cosAzPsmth) + center - offset);
                GL.Vertex(rotation * new Vector3(radius * sinAzPsmth, 0, radius * cosAzPsmth) + center + offset);
            }

            GL.End();
        }

        /// <summary>
        /// Under a mirroring scale, each triangle's vertex order is reversed, as in DrawSolidBox.
        /// </summary>
        private static void DrawSolidConvex(Transform origin, IEnumerable<MeshFace> faces, IReadOnlyList<Vector3> vertices)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.TRIANGLES);

            bool isInvertedTransform = IsInverted(origin.lossyScale);

            foreach (MeshFace face in faces)
            {
                if (isInvertedTransform)
                {
                    for (int j = face.VertexIndexes.Length - 1; j >= 0; j--)
                    {
                        GL.Vertex(vertices[face.VertexIndexes[j]]);
                    }
                }
                else
                {
                    foreach (int vertexIndex in face.VertexIndexes)
                    {
                        GL.Vertex(vertices[vertexIndex]);
                    }
                }
            }

            GL.End();
        }

        /// <summary>
        /// Reversing the whole index array reverses each triangle and the order of triangles
        /// together, since triangles start at multiples of three. For example, indices 0,1,2,3,4,5
        /// are read as 5,4,3 then 2,1,0.
        /// </summary>
        private static void DrawSolidConvex(Transform origin, int[] indices, IReadOnlyList<Vector3> vertices)
        {
            GL.MultMatrix(origin.localToWorldMatrix);
            GL.Begin(GL.TRIANGLES);

            bool isInvertedTransform = IsInverted(origin.lossyScale);
            for (int i = 0; i < indices.Count(); i++)
            {
                int inputIndex = isInvertedTransform ? indices.Count() - 1 - i : i;
                GL.Vertex(vertices[indices[inputIndex]]);
            }

            GL.End();
        }

        #endregion
        
        /// <summary>
        /// The stored mode is compared before being overwritten, so the non-convex handling runs
        /// only on the step into Play, not on repeated Play notifications.
        /// </summary>
        private void ProjectDataOnGameModeChanged(GameMode newGameMode)
        {
            if (_currentGameMode != GameMode.Play && newGameMode == GameMode.Play)
            {
                HandleNonConvexOnVisualizationModeChanged(visualizationType);
            }
            
            _currentGameMode = newGameMode;
        }
        
        /// <summary>
        /// Keeps the position and rotation and sets the scale to one.
        /// </summary>
        private static Matrix4x4 GetTRMatrix(Matrix4x4 matrix)
        {
            matrix = Matrix4x4.TRS(matrix.GetPosition(), matrix.rotation, Vector3.one);
            return matrix;
        }

        /// <summary>
        /// An odd number of negative axes mirrors space and flips triangle winding. For example,
        /// (-1, 1, 1) gives true, while (-1, -1, 1) gives false because the two flips cancel.
        /// </summary>
        private static bool IsInverted(Vector3 scale)
        {
            return (scale.x < 0f) ^ (scale.y < 0f) ^ (scale.z < 0f);
        }
    }
}
