// Stand-in for UnityEngine's CanvasGroup (alpha, interactable, blocksRaycasts) and Canvas.
using System;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Math.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    /// <summary>
    /// Empty here, unlike Unity's Canvas, which has renderMode, sortingOrder and scaleFactor.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }
}
