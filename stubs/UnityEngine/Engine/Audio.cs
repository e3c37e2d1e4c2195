// Stand-in for UnityEngine's AudioSource and AudioListener: nothing is heard; a source plays for its clip's length in game time.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_audioClip;
        [SerializeField]
        private float m_Volume = 1f;
        [SerializeField]
        private float m_Pitch = 1f;
        [SerializeField]
        private bool m_Loop;
        private float _playStart = -1f;
        private float _oneShotsEnd = -1f;

        public AudioClip clip
        {
            get { return m_audioClip; }
            set { m_audioClip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>True from Play until the clip's length (at this pitch) has passed, for ever when looping, or while a one-shot lasts; a disabled source is silent.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }
                bool main = _playStart >= 0f && m_audioClip != null && (m_Loop || Time.time < _playStart + Length(m_audioClip));
                return main || Time.time < _oneShotsEnd;
            }
        }

        public void Play()
        {
            if (CanPlay())
            {
                _playStart = Time.time;
            }
        }

        public void Stop()
        {
            _playStart = -1f;
            _oneShotsEnd = -1f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (CanPlay())
            {
                _oneShotsEnd = Math.Max(_oneShotsEnd, Time.time + Length(clip));
            }
        }

        /// <summary>Plays the clip from a new "One shot audio" object at the position, destroyed once the clip is over.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        private bool CanPlay()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        private float Length(AudioClip clip)
        {
            return m_Pitch == 0f ? float.PositiveInfinity : clip.length / Math.Abs(m_Pitch);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Stand-in for Unity's AudioMixer asset; the scripts only import its namespace.</summary>
    public class AudioMixer : Object
    {
    }
}
