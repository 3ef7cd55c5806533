// Stand-in for the Unity engine: the 2D colliders. Each shape is taken as its world-space axis-aligned box, and a
// circle as a circle, which is what the Physics2D queries measure against.
using System;

namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }

        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public Rigidbody2D attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody2D>() : null;

        internal virtual bool IsCircle => false;

        internal virtual Vector2 LocalSize => Vector2.zero;

        internal Vector2 WorldCenter
        {
            get
            {
                Transform t = transform;
                return t != null ? (Vector2)t.TransformPoint(offset) : offset;
            }
        }

        internal virtual float WorldRadius => 0f;

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null)
                {
                    return new Bounds(offset, LocalSize);
                }
                if (IsCircle)
                {
                    float r = WorldRadius;
                    Vector3 c = WorldCenter;
                    return new Bounds(new Vector3(c.x, c.y, t.position.z), new Vector3(r * 2f, r * 2f, 0f));
                }
                Vector2 half = LocalSize * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(offset + new Vector2(-half.x, -half.y)), Vector3.zero);
                b.Encapsulate(t.TransformPoint(offset + new Vector2(half.x, -half.y)));
                b.Encapsulate(t.TransformPoint(offset + new Vector2(-half.x, half.y)));
                b.Encapsulate(t.TransformPoint(offset + new Vector2(half.x, half.y)));
                Vector3 center = b.center;
                Vector3 size = b.size;
                return new Bounds(new Vector3(center.x, center.y, t.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        internal bool Usable => isActiveAndEnabled;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }

        internal override Vector2 LocalSize => size + new Vector2(edgeRadius * 2f, edgeRadius * 2f);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool IsCircle => true;

        internal override Vector2 LocalSize => new Vector2(radius * 2f, radius * 2f);

        internal override float WorldRadius
        {
            get
            {
                Transform t = transform;
                if (t == null)
                {
                    return radius;
                }
                Vector3 s = t.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        /// <summary>
        /// Unity's capsule has rounded ends, so once rotated its bounds are tighter than the box of
        /// this full size that the stub measures.
        /// </summary>
        internal override Vector2 LocalSize => size;
    }
}
