// Stand-in for MIConvexHull (the part missing from src/MIConvexHull): the 3D convex hull of a point list, built incrementally.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIConvexHull
{
    public abstract class TriangulationCell<TVertex, TCell> where TCell : TriangulationCell<TVertex, TCell>
    {
        /// <summary>
        /// Faces carry only their vertices here; MIConvexHull's cells also hold Adjacency, and its
        /// faces hold a Normal.
        /// </summary>
        public TVertex[] Vertices { get; set; }
    }

    public class DefaultConvexFace<TVertex> : TriangulationCell<TVertex, DefaultConvexFace<TVertex>> { }

    public class ConvexHull<TVertex, TFace> where TFace : TriangulationCell<TVertex, TFace>
    {
        public IEnumerable<TVertex> Points { get; internal set; }
        public IEnumerable<TFace> Faces { get; internal set; }
    }

    public class ConvexHullCreationResult<TVertex, TFace> where TFace : TriangulationCell<TVertex, TFace>
    {
        /// <summary>The hull; null when the points span no volume.</summary>
        public ConvexHull<TVertex, TFace> Result { get; internal set; }
    }

    /// <summary>
    /// Builds the hull in three dimensions only, using the first three Position coordinates, while
    /// MIConvexHull takes its dimension from the length of the vertices' Position.
    /// </summary>
    public static class ConvexHull
    {
        private sealed class Face
        {
            public int A, B, C;
            public double[] N;
            public double D;
            public bool Dead;
        }

        /// <summary>
        /// Each vertex must carry a 3-coordinate Position (IVertex lives with the callers, so it is read by name).
        /// Points no farther than the tolerance (at least 1e-10 of the points' extent) from a face count as inside it.
        /// </summary>
        public static ConvexHullCreationResult<TVertex, DefaultConvexFace<TVertex>> Create<TVertex>(IList<TVertex> data, double tolerance)
        {
            var result = new ConvexHullCreationResult<TVertex, DefaultConvexFace<TVertex>>();
            // Position is read by reflection, with no IVertex constraint on TVertex as
            // MIConvexHull's Create has, so a vertex type without a Position property fails here
            // at run time.
            double[][] p = data.Select(v => (double[])v.GetType().GetProperty("Position").GetValue(v)).ToArray();
            if (p.Length < 4) return result;
            double extent = p.SelectMany(x => x).Max(Math.Abs);
            double eps = Math.Max(tolerance, 1e-10 * Math.Max(extent, 1));

            // A first tetrahedron: the farthest point from p0, from that line, then from that plane.
            int i1 = Farthest(p, i => Length(Sub(p[i], p[0])));
            int i2 = Farthest(p, i => Length(Cross(Sub(p[i1], p[0]), Sub(p[i], p[0]))));
            double[] n012 = Cross(Sub(p[i1], p[0]), Sub(p[i2], p[0]));
            int i3 = Farthest(p, i => Math.Abs(Dot(n012, Sub(p[i], p[0]))));
            if (Length(Sub(p[i1], p[0])) <= eps || Length(n012) <= eps * Length(Sub(p[i1], p[0]))
                || Math.Abs(Dot(n012, Sub(p[i3], p[0]))) <= eps * Length(n012)) return result;

            var faces = new List<Face>();
            if (Dot(n012, Sub(p[i3], p[0])) > 0) { int t = i1; i1 = i2; i2 = t; }
            foreach (int[] f in new[] { new[] { 0, i1, i2 }, new[] { 0, i3, i1 }, new[] { i1, i3, i2 }, new[] { 0, i2, i3 } })
                faces.Add(MakeFace(p, f[0], f[1], f[2]));

            for (int i = 0; i < p.Length; i++)
            {
                List<Face> visible = faces.Where(f => !f.Dead && Dot(f.N, p[i]) - f.D > eps).ToList();
                if (visible.Count == 0) continue;
                var owner = new Dictionary<(int, int), Face>();
                foreach (Face f in faces.Where(f => !f.Dead))
                {
                    owner[(f.A, f.B)] = f;
                    owner[(f.B, f.C)] = f;
                    owner[(f.C, f.A)] = f;
                }
                foreach (Face f in visible) f.Dead = true;
                foreach (Face f in visible)
                    foreach ((int a, int b) in new[] { (f.A, f.B), (f.B, f.C), (f.C, f.A) })
                        if (!owner[(b, a)].Dead) faces.Add(MakeFace(p, a, b, i));
            }

            List<Face> hull = faces.Where(f => !f.Dead).ToList();
            int[] used = hull.SelectMany(f => new[] { f.A, f.B, f.C }).Distinct().OrderBy(i => i).ToArray();
            result.Result = new ConvexHull<TVertex, DefaultConvexFace<TVertex>>
            {
                Points = used.Select(i => data[i]).ToList(),
                Faces = hull.Select(f => new DefaultConvexFace<TVertex> { Vertices = new[] { data[f.A], data[f.B], data[f.C] } }).ToList()
            };
            return result;
        }

        /// <summary>A face whose corners run counter-clockwise seen from outside; its unit normal points out.</summary>
        private static Face MakeFace(double[][] p, int a, int b, int c)
        {
            double[] n = Cross(Sub(p[b], p[a]), Sub(p[c], p[a]));
            double len = Length(n);
            n = new[] { n[0] / len, n[1] / len, n[2] / len };
            return new Face { A = a, B = b, C = c, N = n, D = Dot(n, p[a]) };
        }

        private static int Farthest(double[][] p, Func<int, double> distance)
            => Enumerable.Range(0, p.Length).OrderByDescending(distance).First();

        private static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        private static double Length(double[] a) => Math.Sqrt(Dot(a, a));
        private static double[] Cross(double[] a, double[] b)
            => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    }
}
