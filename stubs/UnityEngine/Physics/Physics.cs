// Stand-in for UnityEngine's Physics: plain geometric queries against enabled colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        /// <summary>The hit rigidbody's transform, else the collider's, as in Unity.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out RaycastHit hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 line = end - start;
            return Cast(new Ray(start, line), 0f, line.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        /// <summary>Every collider whose shape is within radius of the position (inside counts).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction)
                .Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        /// <summary>The nearest collider a ray (radius 0) or a swept sphere meets within maxDistance; colliders it starts inside are skipped, as in Unity.</summary>
        private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            if (ray.direction == Vector3.zero)
            {
                return false;
            }
            foreach (Collider collider in Colliders(layerMask, query))
            {
                if (collider.Cast(ray, radius, out float distance, out Vector3 point, out Vector3 normal)
                    && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = point, normal = normal, distance = distance, collider = collider };
                }
            }
            return found;
        }

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
        {
            return PhysicsWorld.ActiveColliders()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (query != QueryTriggerInteraction.Ignore || !c.isTrigger));
        }
    }
}
