// Stand-in for UnityEngine.EventSystems' EventSystem: the current one and its selected object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>The first enabled EventSystem, as in Unity; null while a scene has none.</summary>
        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected)
            {
                return;
            }
            // Only the reference changes here; Unity also sends a deselect event to the old object
            // and a select event to the new one.
            m_SelectionGuard = true;
            m_CurrentSelected = selected;
            m_SelectionGuard = false;
        }

        protected virtual void OnEnable()
        {
            s_EventSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_EventSystems.Remove(this);
        }
    }
}
