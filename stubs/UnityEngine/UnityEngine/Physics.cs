// Stand-in for the Unity engine: 3D physics, reduced to ray queries against the world-space boxes of the enabled
// BoxCollider and MeshCollider components (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                // Only the size is scaled, not rotated, while Unity's bounds enclose the rotated
                // collider.
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(t.TransformPoint(local.center), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    if (filter != null)
                    {
                        m_Mesh = filter.sharedMesh;
                    }
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Physics
    {
        public static bool queriesHitTriggers { get; set; } = true;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in FindColliders())
            {
                if (!collider.enabled || (collider.isTrigger && !queriesHitTriggers) || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = collider.bounds;
                float distance;
                // Hits are against these bounds, not the exact box or mesh surface Unity tests.
                if (!b.IntersectRay(ray, out distance) || distance > maxDistance)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                Vector3 size = b.size;
                Vector3 min = b.min;
                Vector2 uv = new Vector2(size.x > 0f ? (point.x - min.x) / size.x : 0f, size.y > 0f ? (point.y - min.y) / size.y : 0f);
                // Unity gives the surface normal and mesh UV; here normal is the reversed ray and
                // textureCoord the hit's x/y fraction of the box.
                hits.Add(new RaycastHit { point = point, normal = -ray.direction, distance = distance, textureCoord = uv, collider = collider });
            }
            return hits.ToArray();
        }

        private static IEnumerable<Collider> FindColliders()
        {
            return Object.FindObjectsOfType<Collider>();
        }
    }
}
