// Stand-in for UnityEngine's ParticleSystem: no particles, only whether it plays and its main settings.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;
        [SerializeField]
        private bool m_Looping = true;
        [SerializeField]
        private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        private float _playStart = -1f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>True from Play until Stop, or until the duration has passed when not looping.</summary>
        public bool isPlaying
        {
            get { return _playStart >= 0f && gameObject.activeInHierarchy && (m_Looping || Time.time < _playStart + m_Duration); }
        }

        /// <summary>Plays this system and the ones below it, as Unity does by default.</summary>
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._playStart = Time.time;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._playStart = -1f;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            /// <summary>
            /// This is read-only here, while Unity's duration can also be set while the system is
            /// stopped.
            /// </summary>
            public float duration
            {
                get { return _system.m_Duration; }
            }

            public MinMaxGradient startColor
            {
                get { return _system.m_StartColor; }
                set { _system.m_StartColor = value; }
            }
        }

        /// <summary>
        /// This holds one constant colour only, while Unity's also carries a mode, gradients and a
        /// second colour.
        /// </summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField]
            private Color m_Color;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
            }

            public Color color
            {
                get { return m_Color; }
                set { m_Color = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
