/*
 * Scales the AudioSource volume by a 0–1 setting, using the volume read in Awake as the ceiling.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSettingUpdater : MonoBehaviour
{
    private AudioSource _audioSource;
    private float _max = 1;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _max = _audioSource.volume;
    }

    public void UpdateVolume(float value)
    {
        _audioSource.volume = Mathf.Clamp01(value) * _max;
    }
}
