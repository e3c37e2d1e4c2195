/*
 * A singleton MonoBehaviour plays music, a looping ambient track and one-shot sound effects on
 * three AudioSources. The Instance getter creates a GameObject with the component on first access.
 * Awake makes the newest component the singleton, builds any missing sources, reads saved volumes
 * from PlayerPrefs and preloads a UI clip for each enum value. Music and effects volumes are
 * static and are saved when set globally, while ambient and music scales multiply those values.
 * The music fade runs as a named coroutine so PlayMusic or a new fade can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Audio;
using Facebook.Unity;

public class AudioManager : MonoBehaviour
{

    [SerializeField]
    private AudioSource _musicAudioSource; // music AudioSource
    [SerializeField]
    private AudioSource _ambientAudioSource; //Ambient AudioSource

    [SerializeField]
    private AudioSource _soundEffectsAudioSource; //SFX AudioSource
    /// <summary>
    /// Static volumes are shared by every instance and survive when the singleton is replaced.
    /// </summary>
    private static float _soundEffectsVolume = 1f;
    private static float _musicVolume = 1f;
    /// <summary>
    /// Remembered so a change to the effects volume can reapply the ambient scale.
    /// </summary>
    private float _ambientVolumeScale = 1f;

    private static AudioManager _instance;
    [SerializeField]
    private bool _doNotDestroyOnLoad = true;

    //catagory GUI 
    Dictionary<Enums.UISoundEffect, AudioClip> _uiClipsByEnum = new Dictionary<Enums.UISoundEffect, AudioClip>();

    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject g = new GameObject("AudioManager");
                // AddComponent runs Awake at once, and Awake also sets _instance to this
                // component.
                _instance = g.AddComponent<AudioManager>();

            }

            return _instance;
        }
        private set { _instance = value; }
    }

    public float MusicVolume
    {
        get { return _musicVolume; }
    }

    public float SoundEffectsVolume
    {
        get { return _soundEffectsVolume; }
    }

    void Awake()
    {
        // A newer AudioManager replaces the current one and destroys the old one's whole
        // GameObject, rather than destroying itself.
        if (_instance != this)
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
            }

            _instance = this;
        }

        if (_doNotDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }

        SetupAudioSources();

        // Get saved volume settings
        _musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        _soundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 1.0f);

        LoadUISounds();

    }

    void SetupAudioSources()
    {
        //Set up music Audio Source
        if(_musicAudioSource == null)
        {
            var g = new GameObject("MusicAudioSource");
            _musicAudioSource = g.AddComponent<AudioSource>();
            _musicAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        //Set up ambient Audio Source
        if (_ambientAudioSource == null)
        {
            var g = new GameObject("AmbientAudioSource");
            _ambientAudioSource = g.AddComponent<AudioSource>();
            _ambientAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        //Set up sound effects Audio Source
        if (_soundEffectsAudioSource == null)
        {
            var g = new GameObject("SoundEffectsAudioSource");
            _soundEffectsAudioSource = g.AddComponent<AudioSource>();
            _soundEffectsAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        _soundEffectsAudioSource.volume = _soundEffectsVolume;
        // The ambient source follows the effects volume, not the music volume.
        _ambientAudioSource.volume = _soundEffectsVolume;
        _musicAudioSource.volume = _musicVolume;
    }


    void LoadUISounds()
    {
        foreach (Enums.UISoundEffect s in Enum.GetValues(typeof(Enums.UISoundEffect)))
        {
            // Each clip is loaded from Sounds/GUI/ followed by the enum value's name.
            var clip = SkyVuResources.Instance.Load("Sounds/GUI/" + s.ToString()) as AudioClip;
            if (clip != null)
            {
                _uiClipsByEnum.Add(s, clip);
            }
        }
    }

    /// <summary>
    /// plays the given sound effect clip on the given AudioSource, or on the sound effects AudioSource if none is given
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    /// <param name="volumeScale">Volume modifier</param>
    /// <param name="audioSource">AudioSource to play on</param>
    public void PlayAudioClip(AudioClip audioClip, float volumeScale = 1f, AudioSource audioSource = null)
    {
        if (audioSource == null)
        {
            audioSource = _soundEffectsAudioSource;
        }

        // The source volume is reset to the global effects volume on every call, and PlayOneShot
        // multiplies it by volumeScale. For example, 0.8 × 0.5 plays at 0.4. This also undoes Mute
        // on that source and overrides the volume of any source passed in.
        audioSource.volume = _soundEffectsVolume;

        audioSource.PlayOneShot(audioClip, volumeScale);
    }

    public void PlayUISoundEffect(Enums.UISoundEffect effect, float volumeScale = 1f)
    {
        if (_uiClipsByEnum.ContainsKey(effect))
        {
            PlayAudioClip(_uiClipsByEnum[effect], volumeScale);
        }

    }



    public void StopSoundEffects()
    {
        // Stop also ends clips started with PlayOneShot on this source.
        if (_soundEffectsAudioSource != null)

            _soundEffectsAudioSource.Stop();
    }
 
    public void PlayResourceAudioClip(string soundName, float volumeScale = 1f, AudioSource audioSource = null)
    {
        var clip = SkyVuResources.Instance.Load("Sounds/" + soundName) as AudioClip;
        if (clip != null)
        {
            PlayAudioClip(clip, volumeScale, audioSource);
        }


    }
    /// <summary>
    /// plays the given audio clip at a world position, scaled by the sound effects volume
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    /// <param name="position"></param>

    /// <param name="volumeScale"></param>
    /// <returns></returns>
    public AudioClip PlayAudioClipAtPoint(AudioClip audioClip, Vector3 position, float volumeScale = 1f)
    {
        if (audioClip != null)
        {

            // PlayClipAtPoint uses its own temporary source, so the effects volume is applied here
            // by multiplication.
            AudioSource.PlayClipAtPoint(audioClip, position, volumeScale * _soundEffectsVolume);

        }

        return audioClip;
    }

    /// <summary>
    /// plays the given audio clip as a loop on the ambient AudioSource
    /// </summary>
    /// <param name="audioClip">AudioClip</param>
    /// <param name="volumeScale">Volume modifier</param>
    public void PlayAmbientLoop(AudioClip audioClip, float volumeScale = 1f)
    {
        // The scale is stored so SetGlobalSoundEffectsVolume can reapply it later.
        _ambientAudioSource.Stop();
        _ambientVolumeScale = volumeScale;
        _ambientAudioSource.volume = _soundEffectsVolume * volumeScale;
        _ambientAudioSource.loop = true;
        _ambientAudioSource.clip = audioClip;
        _ambientAudioSource.Play();
    }

    /// <summary>
    /// plays an audio clip from a provided list of Audio Clips
    /// </summary>
    /// <param name="audioClips">List<AudioClip></param>
    /// <param name="audioSource">AudioSource</param>
    public AudioClip PlayRandomAudioFromList(List<AudioClip> audioClips, AudioSource audioSource, float volumeScale = 1f)
    {
        if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to Count
        // − 1.
        AudioClip clip = audioClips[UnityEngine.Random.Range(0, audioClips.Count)];

        PlayAudioClip(clip, volumeScale, audioSource);

        return clip;
    }

    /// <summary>
    /// plays an audio clip from a provided list of Audio Clips
    /// </summary>
    /// <param name="audioClips">List<AudioClip></param>
    /// <param name="audioSource">AudioSource</param>
    public AudioClip PlayRandomAudioFromList(List<AudioComponent.CustomAudioClip> audioClips, AudioSource audioSource)
    {
        if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        AudioComponent.CustomAudioClip customClip = audioClips[UnityEngine.Random.Range(0, audioClips.Count)];

        // Each custom clip carries its own volume scale, which is used instead of a caller
        // argument.
        PlayAudioClip(customClip.AudioClip, customClip.VolumeScale, audioSource);

        return customClip.AudioClip;
    }

    public void SetMusicVolumeScale(float volumePercent)
    {
        if (_musicAudioSource != null)
        {
            // The scale is not saved. With music at 0.8, a scale of 1.5 gives 1.2, which is
            // clamped to 1. A later PlayMusic or SetGlobalMusicVolume resets the volume without
            // the scale.
            _musicAudioSource.volume = Mathf.Clamp(volumePercent * _musicVolume, 0f, 1f);
        }
    }

    public void SetGlobalMusicVolume(float volume)
    {
        _musicVolume = volume;

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = _musicVolume;
        }

        PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
    }

    public void SetGlobalSoundEffectsVolume(float volume)
    {
        _soundEffectsVolume = volume;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = _soundEffectsVolume;
        }
        // Reapplies the ambient scale with the new effects volume. For example, a scale of 0.5
        // with a volume of 0.6 gives 0.3.
        SetAmbientVolumeScale(_ambientVolumeScale);

        PlayerPrefs.SetFloat("SoundEffectsVolume", _soundEffectsVolume);
    }

    public void Mute()
    {
        // The ambient source is not muted, and the stored volumes are untouched, so Unmute can
        // restore them.
        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = 0f;
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = 0f;
        }
    }

    public void Unmute()
    {
        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = _soundEffectsVolume;
        }

        if (_musicAudioSource != null)
        {
            // Restores the global music volume without any scale set by SetMusicVolumeScale.
            _musicAudioSource.volume = _musicVolume;
        }
    }

    public void SetAmbientVolumeScale(float volumePercent)
    {
        _ambientVolumeScale = volumePercent;
        if (_ambientAudioSource != null)
        {
            _ambientAudioSource.volume = Mathf.Clamp(volumePercent * _soundEffectsVolume, 0f, 1f);
        }
    }

    public void FadeOutMusic(float secondsToFade = 3f)
    {
        if (_musicAudioSource != null)
        {
            // Stopping by name first means only one fade runs at a time. The string form of
            // StartCoroutine is needed for the string StopCoroutine to find it.
            StopCoroutine("FadeOutMusicRoutine");
            StartCoroutine("FadeOutMusicRoutine", secondsToFade);
        }
    }

    IEnumerator FadeOutMusicRoutine(float secondsToFade = 2.0f)
    {
        float volume = _musicAudioSource.volume;

        if (volume <= 0f)
        {
            yield break;
        }

        // The fade is linear from the current volume. For example, 0.6 over 3 s falls by 0.2 per
        // second and reaches 0 after about 3 s, whatever the frame rate.
        float volumeChangeInterval = volume / secondsToFade;

        while (volume > 0f)
        {
            volume = Mathf.Clamp(volume - (volumeChangeInterval * Time.deltaTime), 0f, 1f);
            _musicAudioSource.volume = volume;
            yield return null;
        }

        _musicAudioSource.Stop();
        // After stopping, the volume is restored so the next track does not start silent.
        _musicAudioSource.volume = _musicVolume;
        yield return null;
    }

    public void LoadAndPlayMusic(string resourceName, float volumeScale, bool loop = true)
    {
        var music = SkyVuResources.Instance.Load(resourceName) as AudioClip;

        this.PlayMusic(music, volumeScale, loop);
    }

    public void LoadAndPlayMusic(string resourceName, bool loop = true)
    {
        var music = SkyVuResources.Instance.Load(resourceName) as AudioClip;

        // If the resource is missing or is not an AudioClip, the null clip makes PlayMusic do
        // nothing.
        this.PlayMusic(music, loop);
    }

    public void PlayMusic(AudioClip audioClip, float volumeScale, bool loop = true)
    {
        PlayMusic(audioClip, loop);
        // The scale is applied after PlayMusic, because PlayMusic resets the volume to the global
        // music volume.
        SetMusicVolumeScale(volumeScale);
    }

    public void PlayMusic(AudioClip audioClip, bool loop = true)
    {
        // The clip already playing is not restarted, and its loop flag and volume are left as
        // they are. The scaled overload still applies its scale.
        if (audioClip != null && _musicAudioSource != null && (_musicAudioSource.clip != audioClip || !_musicAudioSource.isPlaying))
        {
            // Any fade in progress is stopped so it does not keep lowering the new track.
            StopCoroutine("FadeOutMusicRoutine");
            _musicAudioSource.Stop();

            _musicAudioSource.volume = _musicVolume;
            _musicAudioSource.clip = audioClip;
            _musicAudioSource.loop = loop;
            _musicAudioSource.Play();
        }
    }

    public void SetMusicPitch(float pitch)
    {
        _musicAudioSource.pitch = pitch;
    }
}
