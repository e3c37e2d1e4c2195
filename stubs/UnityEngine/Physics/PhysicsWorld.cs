// Part of the Unity physics stand-in: the fixed step. Moves the bodies, keeps dynamic bodies out of solid
// colliders, and sends the trigger and collision messages when overlaps begin, go on and end.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        private static Dictionary<(Collider, Collider), bool> s_contacts = new Dictionary<(Collider, Collider), bool>();

        /// <summary>Called when a collider or body is made. UnityHost.Reset drops FixedStep's handlers, so this re-adds the step exactly once.</summary>
        internal static void Hook()
        {
            UnityHost.FixedStep -= Step;
            UnityHost.FixedStep += Step;
        }

        internal static IEnumerable<Collider> ActiveColliders()
        {
            return UnityHost.SceneObjects.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<Collider>()).Where(c => !c._destroyed && c.enabled).ToArray();
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Rigidbody[] bodies = UnityHost.SceneObjects.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<Rigidbody>()).Where(b => !b._destroyed).ToArray();
            foreach (Rigidbody body in bodies)
            {
                body.Integrate(dt);
            }
            Collider[] colliders = ActiveColliders().ToArray();
            var owners = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            UpdateContacts(colliders, owners);
            foreach (Rigidbody body in bodies.Where(b => !b.isKinematic && !b._destroyed))
            {
                Separate(body, colliders, owners);
            }
        }

        /// <summary>Pushes a dynamic body's solid colliders out of the other solid colliders and stops its motion into them.</summary>
        private static void Separate(Rigidbody body, Collider[] colliders, Dictionary<Collider, Rigidbody> owners)
        {
            foreach (Collider own in colliders.Where(c => !c.isTrigger && owners[c] == body))
            {
                foreach (Collider other in colliders.Where(c => !c.isTrigger && owners[c] != body))
                {
                    if (!own.Penetration(other, out Vector3 push) || push.sqrMagnitude < 1e-12f)
                    {
                        continue;
                    }
                    Rigidbody otherBody = owners[other];
                    if (otherBody != null && !otherBody.isKinematic)
                    {
                        push *= 0.5f;
                    }
                    body.transform.position += body.Constrain(push);
                    Vector3 normal = push.normalized;
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0f)
                    {
                        body.velocity -= normal * into;
                    }
                }
            }
        }

        /// <summary>
        /// As in Unity, a pair counts only when one side has a rigidbody (and, for a collision, a non-kinematic one).
        /// Enter, Stay and Exit go to the collider's object and to its rigidbody's object. A pair whose collider is
        /// destroyed, disabled or deactivated is dropped without an Exit, as Unity does.
        /// </summary>
        private static void UpdateContacts(Collider[] colliders, Dictionary<Collider, Rigidbody> owners)
        {
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = owners[a], rb = owners[b];
                    if ((ra == null && rb == null) || (ra != null && ra == rb))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rb))
                    {
                        continue;
                    }
                    if (a.Overlaps(b))
                    {
                        now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trigger;
                    }
                }
            }
            Dictionary<(Collider, Collider), bool> before = s_contacts;
            s_contacts = now;
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
            {
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter", owners);
            }
            foreach (KeyValuePair<(Collider, Collider), bool> pair in before.Where(p => !now.ContainsKey(p.Key)))
            {
                if (Alive(pair.Key.Item1) && Alive(pair.Key.Item2))
                {
                    Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", owners);
                }
            }
        }

        private static bool IsDynamic(Rigidbody body)
        {
            return body != null && !body.isKinematic;
        }

        private static bool Alive(Collider collider)
        {
            return !Object.IsNull(collider) && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        private static void Notify(Collider a, Collider b, bool trigger, string phase, Dictionary<Collider, Rigidbody> owners)
        {
            Rigidbody ra = Owner(a, owners), rb = Owner(b, owners);
            Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
            Send(a, ra, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)b : new Collision(b, va - vb));
            Send(b, rb, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)a : new Collision(a, vb - va));
        }

        private static Rigidbody Owner(Collider collider, Dictionary<Collider, Rigidbody> owners)
        {
            return owners.TryGetValue(collider, out Rigidbody body) ? body : collider.attachedRigidbody;
        }

        private static void Send(Collider collider, Rigidbody body, string message, object argument)
        {
            if (Object.IsNull(collider) || !collider.gameObject.activeInHierarchy)
            {
                return;
            }
            collider.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != collider.gameObject)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
