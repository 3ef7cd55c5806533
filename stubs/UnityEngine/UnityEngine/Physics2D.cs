// Stand-in for the Unity engine: Physics2D, its queries answered by plain geometry over the enabled Collider2D
// components of active GameObjects (boxes as world-space axis-aligned boxes, circles as circles; no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        private static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        // Per-pair collision ignores (recorded; read back by GetIgnoreCollision).

        private static long PairKey(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID();
            long y = b.GetInstanceID();
            return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null)
            {
                throw new ArgumentNullException(collider1 == null ? nameof(collider1) : nameof(collider2));
            }
            if (ignore)
            {
                s_IgnoredPairs.Add(PairKey(collider1, collider2));
            }
            else
            {
                s_IgnoredPairs.Remove(PairKey(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            if (collider1 == null || collider2 == null)
            {
                return false;
            }
            return s_IgnoredPairs.Contains(PairKey(collider1, collider2));
        }

        // Shapes.

        internal static IEnumerable<Collider2D> ActiveColliders()
        {
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.Usable)
                {
                    yield return collider;
                }
            }
        }

        private static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (Collider2D collider in ActiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.isTrigger && !queriesHitTriggers)
                {
                    continue;
                }
                yield return collider;
            }
        }

        /// <summary>
        /// Every collider that is not a circle, including rotated or polygonal ones, is handled
        /// here as its world axis-aligned bounds, whereas Unity's queries test the true shape.
        /// </summary>
        private static void BoxOf(Collider2D c, out Vector2 min, out Vector2 max)
        {
            Bounds b = c.bounds;
            min = b.min;
            max = b.max;
        }

        internal static bool ShapeContainsPoint(Collider2D c, Vector2 point)
        {
            if (c.IsCircle)
            {
                float r = c.WorldRadius;
                return (point - c.WorldCenter).sqrMagnitude <= r * r;
            }
            Vector2 min, max;
            BoxOf(c, out min, out max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }

        private static Vector2 ClosestPointOnShape(Collider2D c, Vector2 point)
        {
            if (c.IsCircle)
            {
                Vector2 center = c.WorldCenter;
                Vector2 d = point - center;
                float m = d.magnitude;
                return m > 1E-06f ? center + d / m * c.WorldRadius : center;
            }
            Vector2 min, max;
            BoxOf(c, out min, out max);
            return new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
        }

        private static bool CircleOverlapsShape(Collider2D c, Vector2 center, float radius)
        {
            if (c.IsCircle)
            {
                float r = radius + c.WorldRadius;
                return (c.WorldCenter - center).sqrMagnitude <= r * r;
            }
            Vector2 min, max;
            BoxOf(c, out min, out max);
            Vector2 closest = new Vector2(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        private static bool BoxOverlapsShape(Collider2D c, Vector2 min, Vector2 max)
        {
            if (c.IsCircle)
            {
                Vector2 center = c.WorldCenter;
                float r = c.WorldRadius;
                Vector2 closest = new Vector2(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y));
                return (closest - center).sqrMagnitude <= r * r;
            }
            Vector2 cmin, cmax;
            BoxOf(c, out cmin, out cmax);
            return cmin.x <= max.x && cmax.x >= min.x && cmin.y <= max.y && cmax.y >= min.y;
        }

        // Sweeps a point (a ray), a circle (radius) or a box (halfExtents) along a direction against one shape.
        private static bool Sweep(Collider2D c, Vector2 origin, Vector2 dir, float maxDistance, float radius, Vector2 halfExtents, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D();
            float t;
            Vector2 normal;
            bool startsInside;
            if (c.IsCircle)
            {
                Vector2 center = c.WorldCenter;
                // A box cast against a circle is treated as a circle of its larger half-extent, so
                // it can miss, or report later, hits that Unity's exact box finds near its
                // corners.
                float r = c.WorldRadius + radius + Math.Max(halfExtents.x, halfExtents.y);
                Vector2 m = origin - center;
                float cc = Vector2.Dot(m, m) - r * r;
                startsInside = cc <= 0f;
                t = 0f;
                normal = Vector2.zero;
                if (!startsInside)
                {
                    float b = Vector2.Dot(m, dir);
                    float disc = b * b - cc;
                    if (dir == Vector2.zero || b > 0f || disc < 0f)
                    {
                        return false;
                    }
                    t = -b - (float)Math.Sqrt(disc);
                    normal = (origin + dir * t - center).normalized;
                }
            }
            else
            {
                Vector2 min, max;
                BoxOf(c, out min, out max);
                // Growing the box by the radius on each axis keeps its corners square, so a circle
                // cast can report a hit near a box corner earlier than Unity, whose swept circle
                // rounds them.
                Vector2 grow = new Vector2(radius + halfExtents.x, radius + halfExtents.y);
                min -= grow;
                max += grow;
                startsInside = origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y;
                t = 0f;
                normal = Vector2.zero;
                if (!startsInside)
                {
                    float tmin = float.NegativeInfinity;
                    float tmax = float.PositiveInfinity;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float o = origin[axis];
                        float d = dir[axis];
                        if (Math.Abs(d) < 1E-12f)
                        {
                            if (o < min[axis] || o > max[axis])
                            {
                                return false;
                            }
                            continue;
                        }
                        float t1 = (min[axis] - o) / d;
                        float t2 = (max[axis] - o) / d;
                        float sign = -1f;
                        if (t1 > t2)
                        {
                            float tmp = t1;
                            t1 = t2;
                            t2 = tmp;
                            sign = 1f;
                        }
                        if (t1 > tmin)
                        {
                            tmin = t1;
                            normal = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
                        }
                        tmax = Math.Min(tmax, t2);
                    }
                    if (tmin > tmax || tmin < 0f)
                    {
                        return false;
                    }
                    t = tmin;
                }
            }
            if (startsInside)
            {
                if (!queriesStartInColliders)
                {
                    return false;
                }
                t = 0f;
                normal = -dir;
            }
            if (t > maxDistance)
            {
                return false;
            }
            Vector2 centroid = origin + dir * t;
            bool isRay = radius == 0f && halfExtents == Vector2.zero;
            hit.centroid = centroid;
            hit.point = isRay || startsInside ? centroid : ClosestPointOnShape(c, centroid);
            hit.normal = normal;
            hit.distance = t;
            hit.fraction = float.IsInfinity(maxDistance) || maxDistance >= float.MaxValue || maxDistance <= 0f ? t : t / maxDistance;
            hit.collider = c;
            return true;
        }

        private static List<RaycastHit2D> CastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float radius, Vector2 halfExtents)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                RaycastHit2D hit;
                if (Sweep(c, origin, dir, distance, radius, halfExtents, out hit))
                {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static RaycastHit2D First(List<RaycastHit2D> hits) => hits.Count > 0 ? hits[0] : new RaycastHit2D();

        private static int Fill<T>(List<T> found, T[] results)
        {
            int count = Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = found[i];
            }
            return count;
        }

        /// <summary>
        /// A rotated box cast sweeps the axis-aligned box that encloses the rotated one, so size
        /// (2, 1) at 90 degrees gives half-extents (0.5, 1); Unity sweeps the rotated box itself,
        /// so hits can come earlier here.
        /// </summary>
        private static Vector2 BoxHalfExtents(Vector2 size, float angle)
        {
            float rad = angle * Mathf.Deg2Rad;
            float c = Math.Abs((float)Math.Cos(rad));
            float s = Math.Abs((float)Math.Sin(rad));
            return new Vector2(size.x * c + size.y * s, size.x * s + size.y * c) * 0.5f;
        }

        // Raycasts.

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => First(CastAll(origin, direction, distance, layerMask, 0f, Vector2.zero));

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance) => RaycastNonAlloc(origin, direction, results, distance, DefaultRaycastLayers);
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) => Fill(CastAll(origin, direction, distance, layerMask, 0f, Vector2.zero), results);

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask) => RaycastNonAlloc(start, end - start, results, (end - start).magnitude, layerMask);

        // Shape casts.

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) => Fill(CastAll(origin, direction, distance, layerMask, Math.Max(0f, radius), Vector2.zero), results);

        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) => Fill(CastAll(origin, direction, distance, layerMask, 0f, BoxHalfExtents(size, angle)), results);

        // Overlaps.

        private static List<Collider2D> OverlapPointList(Vector2 point, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                if (ShapeContainsPoint(c, point))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static List<Collider2D> OverlapCircleList(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                if (CircleOverlapsShape(c, point, radius))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static List<Collider2D> OverlapAreaList(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Vector2 min = Vector2.Min(pointA, pointB);
            Vector2 max = Vector2.Max(pointA, pointB);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                if (BoxOverlapsShape(c, min, max))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask) => Fill(OverlapPointList(point, layerMask), results);

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results) => OverlapCircleNonAlloc(point, radius, results, DefaultRaycastLayers);
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask) => Fill(OverlapCircleList(point, radius, layerMask), results);

        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results) => OverlapAreaNonAlloc(pointA, pointB, results, DefaultRaycastLayers);
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask) => Fill(OverlapAreaList(pointA, pointB, layerMask), results);
    }
}
