using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public static class PhysicsUtils
    {
        private const float DefaultTimeStep = 0.05f;
        private const float DefaultMaxTime = 10f;

        /// <summary>
        /// Casts a ballistic arc under the world's gravity; true with the first surface it meets.
        /// </summary>
        public static bool TrajectoryCast(Vector3 origin, Vector3 velocity, out RaycastHit hit, LayerMask layers)
        {
            Vector3[] points;
            return TrajectoryCast(origin, velocity, out hit, out points, Physics.gravity, layers, DefaultTimeStep, DefaultMaxTime, true);
        }

        /// <summary>
        /// Follows the arc from origin in steps of timeStep seconds up to maxTime, casting a line
        /// between each two points; true with the first hit. The points run to the hit when
        /// endAtHit, else over the whole time.
        /// </summary>
        public static bool TrajectoryCast(Vector3 origin, Vector3 velocity, out RaycastHit hit, out Vector3[] points, Vector3 gravity, LayerMask layers, float timeStep, float maxTime, bool endAtHit)
        {
            var path = new List<Vector3> { origin };
            bool found = false;
            hit = default(RaycastHit);
            Vector3 previous = origin;
            for (float t = timeStep; t <= maxTime; t += timeStep)
            {
                Vector3 next = origin + velocity * t + 0.5f * gravity * t * t;
                RaycastHit stepHit;
                if (!found && Physics.Linecast(previous, next, out stepHit, layers))
                {
                    found = true;
                    hit = stepHit;
                    if (endAtHit)
                    {
                        path.Add(stepHit.point);
                        break;
                    }
                }
                path.Add(next);
                previous = next;
            }
            points = path.ToArray();
            return found;
        }
    }
}
