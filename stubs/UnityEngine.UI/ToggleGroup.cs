// Stand-in for Unity UI's ToggleGroup (at most one toggle on; allowSwitchOff).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Lacks Unity's GetFirstActiveToggle and SetAllTogglesOff.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        [NonSerialized]
        private List<Toggle> m_Toggles;

        private List<Toggle> Toggles
        {
            get { return m_Toggles ?? (m_Toggles = new List<Toggle>()); }
        }

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected virtual void Start()
        {
            EnsureValidState();
        }

        protected virtual void OnEnable()
        {
            EnsureValidState();
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle))
            {
                Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            Toggles.Remove(toggle);
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !Toggles.Contains(toggle))
            {
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            }
            foreach (Toggle other in Toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return Toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Toggles.Where(t => t.isOn);
        }

        /// <summary>Turns the first toggle on when none may be off, and all but one off when several are on.</summary>
        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && Toggles.Count != 0)
            {
                Toggles[0].isOn = true;
                NotifyToggleOn(Toggles[0]);
            }
            List<Toggle> active = ActiveToggles().ToList();
            for (int i = 1; i < active.Count; i++)
            {
                active[i].isOn = false;
            }
        }
    }
}
