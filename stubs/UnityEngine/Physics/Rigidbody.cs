// Stand-in for UnityEngine's Rigidbody, ConstantForce, ForceMode and RigidbodyConstraints: bodies moved by PhysicsWorld each fixed step.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// Moves the body only by adding velocity times the step to transform.position; unlike Unity's
    /// Rigidbody, this stub finds no collisions and has no drag, angular velocity or rotation, so
    /// its rotation constraints change nothing.
    /// </summary>
    public class Rigidbody : Component
    {
        [SerializeField]
        private float m_Mass = 1f;
        [SerializeField]
        private bool m_UseGravity = true;
        [SerializeField]
        private bool m_IsKinematic;
        [SerializeField]
        private RigidbodyConstraints m_Constraints;
        private Vector3 _velocity;
        private Vector3 _pendingVelocityChange;

        public Rigidbody()
        {
            PhysicsWorld.Hook();
        }

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1e-7f); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        /// <summary>Takes effect at the next fixed step, as in Unity; a kinematic body ignores it.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force:
                    _pendingVelocityChange += force * (dt / m_Mass);
                    break;
                case ForceMode.Acceleration:
                    _pendingVelocityChange += force * dt;
                    break;
                case ForceMode.Impulse:
                    _pendingVelocityChange += force / m_Mass;
                    break;
                default:
                    _pendingVelocityChange += force;
                    break;
            }
        }

        /// <summary>One fixed step: forces, gravity and constant forces change the velocity, the frozen axes stay, the transform moves.</summary>
        internal void Integrate(float dt)
        {
            Vector3 change = _pendingVelocityChange;
            _pendingVelocityChange = Vector3.zero;
            if (m_IsKinematic)
            {
                return;
            }
            Vector3 v = _velocity + change;
            if (m_UseGravity)
            {
                v += Physics.gravity * dt;
            }
            foreach (ConstantForce constant in GetComponents<ConstantForce>())
            {
                if (constant.enabled)
                {
                    v += constant.force * (dt / m_Mass);
                }
            }
            _velocity = Constrain(v);
            transform.position += _velocity * dt;
        }

        internal Vector3 Constrain(Vector3 v)
        {
            return new Vector3((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x,
                (m_Constraints & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y,
                (m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
        }
    }

    /// <summary>
    /// Only force is modelled; Unity's ConstantForce also has relativeForce, torque and
    /// relativeTorque.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        [SerializeField]
        private Vector3 m_Force;

        public Vector3 force
        {
            get { return m_Force; }
            set { m_Force = value; }
        }
    }
}
