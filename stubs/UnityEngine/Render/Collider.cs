// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and MeshCollider (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { Physics.EnsureTicker(); }

        /// <summary>World-space box around the collider.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Casts the ray against this collider only.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray.origin, ray.direction.normalized, out float t, out Vector3 normal) || t < 0f || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.origin + ray.direction.normalized * t, normal = normal, distance = t, collider = this };
            return true;
        }

        /// <summary>Nearest hit of the ray (unit direction) with this collider's shape: distance along it and world normal.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
            => Physics.RayBox(origin, dir, bounds.min, bounds.max, out t, out normal);

        internal bool Active => enabled && gameObject.activeInHierarchy;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => Physics.WorldBounds(transform, new Bounds(center, size));

        /// <summary>Tested in the box's own space, so rotated and scaled boxes are exact.</summary>
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + dir) - o;
            bool hit = Physics.RayBox(o, d, center - size * 0.5f, center + size * 0.5f, out t, out normal);
            normal = (transform.rotation * normal).normalized;
            return hit;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));

        internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Vector3 c = WorldCenter, m = origin - c;
            float r = WorldRadius, b = Vector3.Dot(m, dir), q = Vector3.Dot(m, m) - r * r, disc = b * b - q;
            t = 0f;
            normal = Vector3.zero;
            if (disc < 0f || (q > 0f && b > 0f)) return false;
            // A ray starting inside the sphere (q <= 0) counts as a hit at distance 0, with the
            // normal pointing from the center toward the origin. Unity's physics raycasts do not
            // detect a collider whose volume holds the ray's origin.
            t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (origin + dir * t - c).normalized;
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        /// <summary>The assigned mesh, else the one of the object's MeshFilter.</summary>
        Mesh UsedMesh
        {
            get
            {
                if (sharedMesh != null) return sharedMesh;
                var f = GetComponent<MeshFilter>();
                return f != null ? f.sharedMesh : null;
            }
        }

        public override Bounds bounds => UsedMesh != null ? Physics.WorldBounds(transform, UsedMesh.bounds) : base.bounds;

        /// <summary>Tested against the mesh's triangles in world space; a convex collider or a mesh without triangles uses its box.</summary>
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Mesh mesh = UsedMesh;
            if (mesh == null) return false;
            int[] tris = mesh.triangles;
            // A convex collider is tested against the mesh's world-space axis-aligned box, so hits
            // can land in empty space around the mesh. Unity's convex MeshCollider uses the mesh's
            // convex hull.
            if (convex || tris.Length == 0) return base.Intersect(origin, dir, out t, out normal);
            Vector3[] v = mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = transform.TransformPoint(v[i]);
            bool hit = false;
            t = float.PositiveInfinity;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                if (Physics.RayTriangle(origin, dir, v[tris[i]], v[tris[i + 1]], v[tris[i + 2]], out float d, out Vector3 n) && d < t)
                {
                    t = d;
                    normal = n;
                    hit = true;
                }
            }
            return hit;
        }
    }
}
