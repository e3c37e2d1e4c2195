// Stand-in for UnityEngine's Camera: a perspective camera on its transform, projecting onto Screen.width x Screen.height.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private float m_FieldOfView = 60f;
        [SerializeField]
        private float m_NearClipPlane = 0.3f;
        [SerializeField]
        private float m_FarClipPlane = 1000f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return Enabled().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
        }

        private static float Aspect
        {
            get { return Screen.width / (float)Screen.height; }
        }

        private float TanHalfFov
        {
            get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>Pixel coordinates from the bottom left; z is the distance in front of the camera (negative behind it).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Math.Abs(local.z) < 1e-7f ? 1e-7f : local.z;
            float x = local.x / (depth * TanHalfFov * Aspect), y = local.y / (depth * TanHalfFov);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The ray from the near plane through the given pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * TanHalfFov * Aspect, (position.y / Screen.height * 2f - 1f) * TanHalfFov, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * m_NearClipPlane, direction);
        }

        internal static IEnumerable<Camera> Enabled()
        {
            return UnityHost.SceneObjects.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled);
        }

        /// <summary>Whether the point is inside this camera's view between the clip planes.</summary>
        internal bool Sees(Vector3 position)
        {
            Vector3 screen = WorldToScreenPoint(position);
            return screen.z >= m_NearClipPlane && screen.z <= m_FarClipPlane
                && screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height;
        }
    }
}
