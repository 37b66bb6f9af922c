/*
 * Gives editor tooling the local corner points of a box collider, a vertex wrapper for the
 * MIConvexHull library, and a colour inversion helper.
 */
using System.Collections.Generic;
using MIConvexHull;
using UnityEngine;

namespace DesktopEditor.Scripts.Utility
{
    /// <summary>
    /// Adapts a Unity point to the double-array position form that MIConvexHull's IVertex uses.
    /// </summary>
    internal class Vertex : IVertex
    {
        public Vertex(Vector3 point)
        {
            Position = new double[] { point.x, point.y, point.z };
        }

        public double[] Position { get; }
    }

    public static class ColliderVisualizationExtensions
    {
        /// <summary>
        /// Builds all eight corners from the collider's size alone, centred on the local origin.
        /// The x sign changes slowest, then z, then y.
        /// </summary>
        public static List<Vector3> GetColliderVertexPositions(this BoxCollider col)
        {
            var vertices = new List<Vector3>();
            Vector3 size = col.size;

            var halfWidth = size.x / 2;
            var halfHeight = size.y / 2;
            var halfDepth = size.z / 2;

            vertices.Add(new Vector3(-halfWidth, -halfHeight, halfDepth));
            vertices.Add(new Vector3(-halfWidth, halfHeight, halfDepth));
            vertices.Add(new Vector3(-halfWidth, -halfHeight, -halfDepth));
            vertices.Add(new Vector3(-halfWidth, halfHeight, -halfDepth));
            vertices.Add(new Vector3(halfWidth, -halfHeight, halfDepth));
            vertices.Add(new Vector3(halfWidth, halfHeight, halfDepth));
            vertices.Add(new Vector3(halfWidth, -halfHeight, -halfDepth));
            vertices.Add(new Vector3(halfWidth, halfHeight, -halfDepth));

            return vertices;
        }

        public static Color Invert(this Color color)
        {
            // Inverts each RGB channel, so (0.2, 0.5, 1) becomes (0.8, 0.5, 0). The three-argument
            // Color constructor sets alpha to 1.
            return new Color(1 - color.r, 1 - color.g, 1 - color.b);
        }
    }
}
