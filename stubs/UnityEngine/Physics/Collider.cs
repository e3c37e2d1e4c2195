// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider and Collision: shapes as world boxes and spheres.
using System;

namespace UnityEngine
{
    /// <summary>A bare Collider is a unit box on its transform; BoxCollider sets the box, SphereCollider is a sphere.</summary>
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private bool m_IsTrigger;

        public Collider()
        {
            PhysicsWorld.Hook();
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody>(); }
        }

        internal virtual Vector3 BoxCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 BoxSize
        {
            get { return Vector3.one; }
        }

        /// <summary>The world-space box around the collider (a rotated box gives the box around its corners).</summary>
        public virtual Bounds bounds
        {
            // This stub builds the box from the transform even when the collider is disabled or
            // its object is inactive, where Unity gives empty bounds.
            get
            {
                Vector3 half = BoxSize * 0.5f, c = BoxCenter;
                var result = new Bounds(transform.TransformPoint(c - half), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    result.Encapsulate(transform.TransformPoint(c + corner));
                }
                return result;
            }
        }

        /// <summary>The point of the collider nearest to position; the position itself when it is inside.</summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            // This uses the world axis-aligned bounds, so for a rotated box the point can lie off
            // the real box, unlike Unity, which uses the collider's actual shape.
            return bounds.ClosestPoint(position);
        }

        internal virtual bool Overlaps(Collider other)
        {
            return other is SphereCollider ? other.Overlaps(this) : bounds.Intersects(other.bounds);
        }

        /// <summary>The shortest move that takes this collider out of the other one; false when they do not overlap.</summary>
        internal virtual bool Penetration(Collider other, out Vector3 push)
        {
            if (other is SphereCollider)
            {
                bool found = other.Penetration(this, out push);
                push = -push;
                return found;
            }
            Bounds a = bounds, b = other.bounds;
            push = Vector3.zero;
            if (!a.Intersects(b))
            {
                return false;
            }
            float best = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = Axis(b.max, axis) - Axis(a.min, axis), down = Axis(a.max, axis) - Axis(b.min, axis);
                float depth = Math.Min(up, down);
                if (depth < best)
                {
                    best = depth;
                    push = Unit(axis) * (up < down ? up : -down);
                }
            }
            return true;
        }

        /// <summary>Where a ray, or a sphere of the given radius swept along it, first touches this collider.</summary>
        internal virtual bool Cast(Ray ray, float radius, out float distance, out Vector3 point, out Vector3 normal)
        {
            Bounds box = bounds;
            // The box is widened by the radius on every axis and a rotated box is cast as its
            // world bounds. So a sphere cast can report hits near edges and corners that a true
            // swept sphere would miss, unlike Unity, which casts against the exact shape.
            Vector3 lo = box.min - Vector3.one * radius, hi = box.max + Vector3.one * radius;
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            int enterAxis = 0;
            distance = 0f;
            point = normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), l = Axis(lo, axis), h = Axis(hi, axis);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < l || o > h)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (l - o) / (double)d, t2 = (h - o) / (double)d;
                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    enterAxis = axis;
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (exit < enter || enter < 0.0)
            {
                return false;
            }
            distance = (float)enter;
            Vector3 center = ray.GetPoint(distance);
            point = box.ClosestPoint(center);
            normal = radius > 0f && (center - point).sqrMagnitude > 1e-12f
                ? (center - point).normalized
                : Unit(enterAxis) * (Axis(ray.direction, enterAxis) > 0f ? -1f : 1f);
            return true;
        }

        internal static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        internal static Vector3 Unit(int axis)
        {
            return axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector3 BoxCenter
        {
            get { return m_Center; }
        }

        internal override Vector3 BoxSize
        {
            get { return m_Size; }
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(m_Center); }
        }

        /// <summary>The radius scaled by the largest axis of the transform's scale, as Unity does.</summary>
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f)); }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter, offset = position - c;
            float r = WorldRadius;
            return offset.sqrMagnitude <= r * r ? position : c + offset.normalized * r;
        }

        internal override bool Overlaps(Collider other)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            return (other.ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }

        internal override bool Penetration(Collider other, out Vector3 push)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            push = Vector3.zero;
            if (other is SphereCollider sphere)
            {
                Vector3 apart = c - sphere.WorldCenter;
                float depth = r + sphere.WorldRadius - apart.magnitude;
                push = (apart.sqrMagnitude > 1e-12f ? apart.normalized : Vector3.up) * depth;
                return depth > 0f;
            }
            Bounds box = other.bounds;
            Vector3 q = box.ClosestPoint(c);
            if ((q - c).sqrMagnitude > 1e-12f)
            {
                float gap = (c - q).magnitude;
                push = (c - q) / gap * (r - gap);
                return gap < r;
            }
            float best = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = Axis(box.max, axis) - Axis(c, axis), down = Axis(c, axis) - Axis(box.min, axis);
                if (Math.Min(up, down) < best)
                {
                    best = Math.Min(up, down);
                    push = Unit(axis) * (up < down ? up + r : -(down + r));
                }
            }
            return true;
        }

        internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 point, out Vector3 normal)
        {
            Vector3 c = WorldCenter, m = ray.origin - c;
            float r = WorldRadius, reach = r + radius;
            float b = Vector3.Dot(m, ray.direction), k = Vector3.Dot(m, m) - reach * reach;
            distance = 0f;
            point = normal = Vector3.zero;
            if (k <= 0f || b > 0f || b * b - k < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(b * b - k);
            normal = (ray.GetPoint(distance) - c).normalized;
            point = c + normal * r;
            return true;
        }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and the bodies' relative velocity.</summary>
    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }
    }
}
