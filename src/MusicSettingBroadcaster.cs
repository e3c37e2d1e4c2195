/*
 * Exposes a music volume slider as an event that immediately replays the current value to each new
 * subscriber, so listeners start in sync without a separate read.
 */
using System;
using UnityEngine;
using Utils;

[DisallowMultipleComponent]
public class MusicSettingBroadcaster : MonoBehaviourSingleton<MusicSettingBroadcaster> {
    [SerializeField] private UIGameSettingSlider _settingSlider;

    public event Action<float> VolumeUpdated {
        add {
            _settingSlider.Updated += value;
            value(_settingSlider.Value);
        }
        remove {
            if(_settingSlider != null){
                _settingSlider.Updated -= value;
            }
        }
    }

    public float Value {
        get {
            return _settingSlider.Value;
        }
    }
}
