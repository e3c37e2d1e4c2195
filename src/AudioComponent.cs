/*
 * Plays per-event sound effects for a game object through AudioManager. In Awake, the
 * inspector-edited AudioList entries are copied into dictionaries keyed by event type, so play
 * calls only work after Awake has run. PlaySound plays through this object's AudioSource and
 * passes through ShouldPlaySound, which applies a per-event cooldown and, for a few event types, a
 * random skip. PlaySoundAtPoint plays at a world position and ignores both. Either path picks a
 * random clip unless the list is non-random and a non-negative index is passed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
public class AudioComponent : MonoBehaviour
{

    /// <summary>
    /// Probability (25%) that a sound for an event in _eventsToRandomizePlay is allowed to play
    /// once its cooldown is over.
    /// </summary>
    private const float CHANCE_TO_PLAY_RANDOMIZED_SOUNDS = .25f;

    /// <summary>
    /// Pairs a clip with the volume scale handed to AudioManager whenever that clip plays.
    /// </summary>
    [System.Serializable]
    public class CustomAudioClip
    {
        [SerializeField] private AudioClip _audioClip;
        [SerializeField] private float _volumeScale = 1.0f;

        public AudioClip AudioClip
        {
            get { return _audioClip; }
            set { _audioClip = value; }
        }
        public float VolumeScale
        {
            get { return _volumeScale; }
            set { _volumeScale = value; }
        }
    }

    /// <summary>
    /// Inspector entry holding every clip for one event type and how those clips are chosen and
    /// timed; its values are read only once, in Awake.
    /// </summary>
    [System.Serializable]
    public class AudioList
    {
        [SerializeField] private Enums.AudioEventType _audioEventType;
        /// <summary>
        /// When true, OverrideCooldownTime replaces the played clip's length as the wait before
        /// PlaySound may play this event again.
        /// </summary>
        [SerializeField] private bool _overrideTimeCooldown = false;
        [SerializeField] private List<CustomAudioClip> _audioClips = new List<CustomAudioClip>();
        [SerializeField] private bool _isRandom = true;
        [SerializeField] private float _overrideCooldownTime = 1f;

        public AudioList(Enums.AudioEventType audioType)
        {
            _audioEventType = audioType;
        }
        public bool IsRandom
        {
            get { return _isRandom; }
            set { _isRandom = value; }
        }
        public Enums.AudioEventType AudioEventType
        {
            get { return _audioEventType; }
            set { _audioEventType = value; }
        }
        public List<CustomAudioClip> AudioClips
        {
            get { return _audioClips; }
            set { _audioClips = value; }
        }

        public bool OverrideTimeCooldown
        {
            get
            {
                return _overrideTimeCooldown;
            }
            set
            {
                _overrideTimeCooldown = value;
            }
        }

        public float OverrideCooldownTime
        {
            get
            {
                return _overrideCooldownTime;
            }
            set
            {
                _overrideCooldownTime = value;
            }
        }
    }

    //Events whose sounds only play some of the time
    private readonly List<Enums.AudioEventType> _eventsToRandomizePlay = new List<Enums.AudioEventType>
    {
        Enums.AudioEventType.Ability, Enums.AudioEventType.ReloadVoice, Enums.AudioEventType.Damage
    };

    //all possible audio clips to play
    public List<AudioList> AudioClips = new List<AudioList>();
    private AudioSource _audioSource;
    
    /// <summary>
    /// Holds the same list objects as the AudioList entries, so clips added to those lists later
    /// are still seen here.
    /// </summary>
    private Dictionary<Enums.AudioEventType, List<CustomAudioClip>> _audioClips = new Dictionary<Enums.AudioEventType, List<CustomAudioClip>>();
    private Dictionary<Enums.AudioEventType, bool> _isRandom = new Dictionary<Enums.AudioEventType, bool>();
    /// <summary>
    /// Time.time after which each event may play again through PlaySound; it starts at 0 for every
    /// configured event.
    /// </summary>
    private Dictionary<Enums.AudioEventType, float> _lastSoundEnded = new Dictionary<Enums.AudioEventType, float>();
    /// <summary>
    /// Only events with OverrideTimeCooldown set have a key here, which is how PlaySound tells
    /// whether to use the override.
    /// </summary>
    private Dictionary<Enums.AudioEventType, float> _overrideCooldownTime = new Dictionary<Enums.AudioEventType, float>();


    private void Awake()
    {
        _audioClips = new Dictionary<Enums.AudioEventType, List<CustomAudioClip>>();
        foreach (AudioList a in AudioClips)
        {
            // Dictionary.Add throws on a repeated key, so two AudioList entries with the same
            // event type make Awake fail.
            _audioClips.Add(a.AudioEventType, a.AudioClips);
            _isRandom.Add(a.AudioEventType, a.IsRandom);
            _lastSoundEnded.Add(a.AudioEventType, 0f);
            if (a.OverrideTimeCooldown)
            {
                _overrideCooldownTime.Add(a.AudioEventType, a.OverrideCooldownTime);
            }
        }

        //assign an audio source
        //first look on this gameobject itself
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }

        //if this gameobject doesnt have one, make it have one
        if (_audioSource == null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
        
    }

    public AudioClip PlaySoundAtPoint(Enums.AudioEventType audioEvent, Vector3? position = null, int index = -1)
    {
        // An event with no AudioList entry returns null without logging anything.
        if (_audioClips.ContainsKey(audioEvent))
        {
            //if the list is empty, return null
            if (_audioClips[audioEvent].Count <= 0)
            {
                Debug.LogError("Audio component :" + gameObject.name + " EventType " + audioEvent + " doesnt have any audio clips assigned to it");
                return null;
            }

            //if no position, use this gameobjects position
            position = position ?? transform.position;

            //if random or index isnt specified, play a random sound
            if (index < 0 || _isRandom[audioEvent])
            {
                // Random.Range with int arguments excludes the upper bound, so any index from 0 to
                // Count-1 can be picked.
                CustomAudioClip audioclip = _audioClips[audioEvent][Random.Range(0, _audioClips[audioEvent].Count)];
                return AudioManager.Instance.PlayAudioClipAtPoint(audioclip.AudioClip, position.Value, audioclip.VolumeScale);
            }
            else
            {
                //play the specific sound if its index is supplied
                index = Mathf.Clamp(index, 0, _audioClips[audioEvent].Count - 1);
                // The index was clamped just above, so with 3 clips an index of 5 becomes 2.
                CustomAudioClip audioclip = _audioClips[audioEvent][index];
                return AudioManager.Instance.PlayAudioClipAtPoint(audioclip.AudioClip, position.Value, audioclip.VolumeScale);
            }
        }
        return null;
    }

    public AudioClip PlaySound(Enums.AudioEventType eventType, int index = -1)
    {
        // Nothing plays, and the cooldown is left unchanged, when the event is unknown, still
        // cooling down, or loses the random roll, so a skipped event can try again on the next
        // call.
        if (ShouldPlaySound(eventType))
        {
            if (index < 0 || _isRandom[eventType])
            {
                AudioClip clip = AudioManager.Instance.PlayRandomAudioFromList(_audioClips[eventType], _audioSource);
                // If AudioManager hands back null, the cooldown lasts zero seconds unless an
                // override exists.
                float clipLength = (clip != null) ? clip.length : 0f;

                if(_overrideCooldownTime.ContainsKey(eventType))
                {
                    clipLength = _overrideCooldownTime[eventType];
                }
                // At Time.time 10 with a 2.5 s clip, the event is blocked until 12.5; with a 1 s
                // override, it is blocked until 11.
                _lastSoundEnded[eventType] = Time.time + clipLength;
                return clip;
            }
            else
            {
                //play the specific sound if its index is supplied
                index = Mathf.Clamp(index, 0, _audioClips[eventType].Count - 1);
                CustomAudioClip audioclip = _audioClips[eventType][index];
                AudioManager.Instance.PlayAudioClip(audioclip.AudioClip, audioclip.VolumeScale, _audioSource);

                float clipLength = audioclip.AudioClip.length;
                if (_overrideCooldownTime.ContainsKey(eventType))
                {
                    clipLength = _overrideCooldownTime[eventType];
                }

                _lastSoundEnded[eventType] = Time.time + clipLength;

                return audioclip.AudioClip;
            }
        }

        return null;
    }

    private bool ShouldPlaySound(Enums.AudioEventType eventType)
    {

        bool soundExistsForEvent = _lastSoundEnded.ContainsKey(eventType);
        // The comparison is strict, so the event stays blocked at the exact time its previous
        // sound ends.
        bool isSoundDone = soundExistsForEvent && _lastSoundEnded[eventType] < Time.time;

       if(isSoundDone)
        {
            // Events not in the randomized list always play; listed events play only when
            // Random.value falls below 0.25.
            return !_eventsToRandomizePlay.Contains(eventType) || Random.value < CHANCE_TO_PLAY_RANDOMIZED_SOUNDS;
        } else
        {
            return false;
        }

    }

    /// <summary>
    /// Plays a random clip for the event under the same cooldown and chance rules as PlaySound, and
    /// discards the returned clip.
    /// </summary>
    private void PlayAudioEvent(Enums.AudioEventType audioEvent)
    {
        PlaySound(audioEvent);
    }

}
