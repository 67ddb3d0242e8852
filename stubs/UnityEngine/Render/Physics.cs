// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// This is always the collider's own transform. Unity gives the transform of the attached
        /// Rigidbody when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>Ray queries against the enabled colliders of active objects, using their shapes.</summary>
    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>The nearest hit within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = default;
            foreach (var h in hits)
                if (hitInfo.collider == null || h.distance < hitInfo.distance) hitInfo = h;
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Every hit within maxDistance, one for each collider, in no particular order (as in Unity).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            var ray = new Ray(origin, direction);
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Active || (c.isTrigger && !triggers) || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            }
            return hits.ToArray();
        }

        /// <summary>World-space box around a box given in the transform's local space.</summary>
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }

        /// <summary>Slab test of a ray against an axis-aligned box; a ray starting inside hits at 0.</summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            normal = Vector3.zero;
            t = 0f;
            for (int a = 0; a < 3; a++)
            {
                if (Mathf.Abs(d[a]) < 1e-8f)
                {
                    if (o[a] < min[a] || o[a] > max[a]) return false;
                    continue;
                }
                float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a];
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[a] = sign; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (tMax < 0f) return false;
            // Here a ray that starts inside the box reports a hit at distance 0. Unity's raycasts
            // do not detect colliders that contain the ray origin.
            if (tMin < 0f) { tMin = 0f; normal = -d.normalized; }
            t = tMin;
            return true;
        }

        /// <summary>Möller–Trumbore test against the front face of a triangle (clockwise seen from the front, as in Unity).</summary>
        internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t, out Vector3 normal)
        {
            Vector3 e1 = b - a, e2 = c - a;
            normal = Vector3.Cross(e1, e2).normalized;
            t = 0f;
            if (Vector3.Dot(normal, d) >= 0f) return false;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (Mathf.Abs(det) < 1e-12f) return false;
            Vector3 s = o - a;
            float u = Vector3.Dot(s, p) / det;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(d, q) / det;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, q) / det;
            return t >= 0f;
        }
    }
}
