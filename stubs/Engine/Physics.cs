// Stand-in for the Unity engine: Ray, RaycastHit, Physics ray casts and the box, sphere, capsule and mesh colliders.
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit, within maxDistance, on an enabled collider of an active object in the mask's layers.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            if (ray.direction == Vector3.zero) return false;
            float best = maxDistance;
            // Colliders are read from their transforms at call time, so a moved object is hit
            // where it is now; Unity, with automatic transform sync off by default, sees a
            // transform change only after the next simulation step or Physics.SyncTransforms.
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled && c.Hit(ray.origin, ray.direction, out float t, out Vector3 n) && t <= best)
                    {
                        best = t;
                        hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = c };
                    }
            }
            return hitInfo.collider != null;
        }

        internal static Bounds ToWorld(Matrix4x4 m, Bounds local)
        {
            var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return b;
        }

        // First entry of a ray into a sphere; none when it starts inside, as the engine's casts.
        internal static bool SphereHit(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), disc = b * b - (m.sqrMagnitude - r * r);
            t = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
            n = t >= 0f ? (o + d * t - c).normalized : Vector3.zero;
            return t >= 0f;
        }

        internal static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len == 0f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        internal static Vector3 OnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a).normalized;
            Vector3 q = p - Vector3.Dot(p - a, n) * n;
            if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0f && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0f) return q;
            return new[] { OnSegment(p, a, b), OnSegment(p, b, c), OnSegment(p, c, a) }.OrderBy(x => (x - p).sqrMagnitude).First();
        }

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
    }

    public partial class Collider
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public virtual Vector3 ClosestPoint(Vector3 position) => position;
        /// <summary>The distance along a unit world direction to where the ray enters this collider.</summary>
        internal virtual bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n) { t = 0f; n = Vector3.zero; return false; }
        protected Vector3 NormalToWorld(Vector3 local) => transform.worldToLocalMatrix.transpose.MultiplyVector(local).normalized;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Physics.ToWorld(transform.localToWorldMatrix, new Bounds(center, size));

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position) - center, e = size * 0.5f;
            for (int i = 0; i < 3; i++) p[i] = Mathf.Clamp(p[i], -e[i], e[i]);
            return transform.TransformPoint(p + center);
        }

        internal override bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            // Slabs in local space; the direction is carried along unnormalized, so t stays a world distance.
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 lo = w2l.MultiplyPoint3x4(o) - center, ld = w2l.MultiplyVector(d), e = size * 0.5f, face = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0f; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-12f)
                {
                    if (lo[i] < -e[i] || lo[i] > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - lo[i]) / ld[i], t2 = (e[i] - lo[i]) / ld[i], side = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); side = 1f; }
                if (t1 > tmin) { tmin = t1; face = Vector3.zero; face[i] = side; }
                tmax = Mathf.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0f) return false;
            t = tmin;
            n = NormalToWorld(face);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private Vector3 WorldCenter => transform.TransformPoint(center);
        private float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Physics.MaxAbs(Physics.MaxAbs(s.x, s.y), s.z); } }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 v = position - WorldCenter;
            return v.magnitude <= WorldRadius ? position : WorldCenter + v.normalized * WorldRadius;
        }
        internal override bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n) => Physics.SphereHit(o, d, WorldCenter, WorldRadius, out t, out n);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis along the height: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        // The segment between the centres of the end spheres and the radius, in world space.
        private void World(out Vector3 p0, out Vector3 p1, out float r)
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[direction] = 1f;
            r = radius * Physics.MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Mathf.Max(height * Mathf.Abs(s[direction]) * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), a = transform.TransformDirection(axis) * half;
            p0 = c - a;
            p1 = c + a;
        }

        public override Bounds bounds
        {
            get
            {
                World(out Vector3 p0, out Vector3 p1, out float r);
                var b = new Bounds(p0, Vector3.one * (2f * r));
                b.Encapsulate(new Bounds(p1, Vector3.one * (2f * r)));
                return b;
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            World(out Vector3 p0, out Vector3 p1, out float r);
            Vector3 q = Physics.OnSegment(position, p0, p1), v = position - q;
            return v.magnitude <= r ? position : q + v.normalized * r;
        }

        internal override bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            World(out Vector3 p0, out Vector3 p1, out float r);
            t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - Physics.OnSegment(o, p0, p1)).magnitude < r) return false;
            // The capsule is the union of the end spheres and the cylinder between them; the ray enters it at the first entry into any.
            foreach (Vector3 p in new[] { p0, p1 })
                if (Physics.SphereHit(o, d, p, r, out float ts, out Vector3 ns) && ts < t) { t = ts; n = ns; }
            Vector3 axis = p1 - p0;
            float len = axis.magnitude;
            if (len > 0f)
            {
                axis /= len;
                Vector3 m = o - p0, dp = d - Vector3.Dot(d, axis) * axis, mp = m - Vector3.Dot(m, axis) * axis;
                float a = dp.sqrMagnitude, b = Vector3.Dot(mp, dp), disc = b * b - a * (mp.sqrMagnitude - r * r);
                if (a > 0f && disc >= 0f)
                {
                    float tc = (-b - Mathf.Sqrt(disc)) / a, along = Vector3.Dot(m + d * tc, axis);
                    if (tc >= 0f && tc < t && along >= 0f && along <= len) { t = tc; n = (mp + dp * tc).normalized; }
                }
            }
            return !float.IsPositiveInfinity(t);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds => sharedMesh ? Physics.ToWorld(transform.localToWorldMatrix, sharedMesh.bounds) : base.bounds;

        private Vector3[] WorldVertices() => sharedMesh.vertices.Select(v => transform.TransformPoint(v)).ToArray();

        /// <summary>The engine answers this for convex meshes only; other meshes give the point back.</summary>
        public override Vector3 ClosestPoint(Vector3 position)
        {
            if (!sharedMesh || !convex) return position;
            Vector3[] v = WorldVertices();
            int[] tri = sharedMesh.triangles;
            bool inside = true;
            Vector3 best = position;
            float bestDist = float.PositiveInfinity;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
                if (Vector3.Dot(position - a, Vector3.Cross(b - a, c - a)) > 0f) inside = false;
                Vector3 q = Physics.OnTriangle(position, a, b, c);
                if ((q - position).sqrMagnitude < bestDist) { bestDist = (q - position).sqrMagnitude; best = q; }
            }
            return inside ? position : best;
        }

        /// <summary>
        /// The convex flag is not used here: the ray is tested against the mesh's own triangles,
        /// whereas Unity casts against the convex hull it builds from the vertices of a convex
        /// MeshCollider.
        /// </summary>
        internal override bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            // Front faces only (clockwise seen from outside), as the engine's mesh casts.
            t = float.PositiveInfinity; n = Vector3.zero;
            if (!sharedMesh) return false;
            Vector3[] v = WorldVertices();
            int[] tri = sharedMesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a, face = Vector3.Cross(e1, e2);
                if (Vector3.Dot(d, face) >= 0f) continue;
                Vector3 p = Vector3.Cross(d, e2), s = o - a, q = Vector3.Cross(s, e1);
                float inv = 1f / Vector3.Dot(e1, p), u = Vector3.Dot(s, p) * inv, w = Vector3.Dot(d, q) * inv, tt = Vector3.Dot(e2, q) * inv;
                if (u < 0f || w < 0f || u + w > 1f || tt < 0f || tt >= t) continue;
                t = tt;
                n = face.normalized;
            }
            return !float.IsPositiveInfinity(t);
        }
    }
}
