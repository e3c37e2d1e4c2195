/*
 * Exposes the sound-effect volume slider through a singleton, calling each new VolumeUpdated
 * subscriber at once with the current value and again on slider updates.
 */
using System;
using UI.Narration;
using UnityEngine;
using Utils;

[DisallowMultipleComponent]
public class SoundEffectSettingBroadcaster : MonoBehaviourSingleton<SoundEffectSettingBroadcaster>
{
    public event Action<float> VolumeUpdated
    {
        add
        {
            _settingSlider.Updated += value;
            value(_settingSlider.Value);
        }
        remove
        {
            // Removal is skipped once the slider reference reads as null.
            if (_settingSlider != null)
            {
                _settingSlider.Updated -= value;
            }
        }
    }

    public float Value
    {
        get
        {
            return _settingSlider.Value;
        }
    }

    [SerializeField]
    private UIGameSettingSlider _settingSlider;
}
