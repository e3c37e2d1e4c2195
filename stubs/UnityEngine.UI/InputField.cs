// Stand-in for Unity UI's legacy InputField (text with onValueChanged, placeholder, focus).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected Graphic m_Placeholder;
        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>True from ActivateInputField until the field is disabled.</summary>
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // Focus is set at once here; Unity's field only gains focus on its next LateUpdate.
            isFocused = true;
        }

        protected virtual void OnDisable()
        {
            isFocused = false;
        }

        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value)
            {
                return;
            }
            // A single-line field, Unity's default: no NULs, line breaks or tabs.
            value = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            // Stored uncut and unvalidated here; Unity's InputField also trims to characterLimit
            // and applies its character validation.
            m_Text = value;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
