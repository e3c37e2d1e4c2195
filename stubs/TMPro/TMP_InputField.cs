// Stand-in for TextMesh Pro's TMP_InputField (text with onValueChanged, wasCanceled).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                // A single-line field, the default: no NULs, line breaks or tabs.
                m_Text = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>Set when the user leaves the field with Escape; no keyboard does here, so false.</summary>
        public bool wasCanceled
        {
            get { return false; }
        }
    }
}
