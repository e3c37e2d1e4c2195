// Stand-in for UnityEngine's Renderer, MeshRenderer and LineRenderer: what they draw with, held as data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material[] m_Materials = new Material[0];
        private readonly List<Material> _instances = new List<Material>();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>A copy of the material list; assigning replaces it.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copies of its materials, made on first use, so changing them leaves the shared assets alone.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Material shared = m_Materials[i];
                    if (shared != null && !_instances.Contains(shared))
                    {
                        Material copy = Object.Instantiate(shared);
                        copy.name = shared.name + " (Instance)";
                        _instances.Add(copy);
                        m_Materials[i] = copy;
                    }
                }
                return (Material[])m_Materials.Clone();
            }
        }

        /// <summary>The first of <see cref="materials"/>; null when there is none.</summary>
        public Material material
        {
            get { return materials.FirstOrDefault(); }
        }

        /// <summary>Enabled, on an active object, and its position inside an enabled camera's view.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy && Camera.Enabled().Any(c => c.Sees(transform.position)); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        /// <summary>Sets the first positionCount points from the array (fewer when the array is shorter).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }
    }
}
