/*
 * Sets the global audio volume from a slider-style value.
 */
using UnityEngine;

public class MasterVolumeSettingUpdater : MonoBehaviour
{
    public void UpdateVolume(float volume)
    {
        // Clamped to AudioListener's 0 to 1 range, so 1.3 becomes 1.
        AudioListener.volume = Mathf.Clamp01(volume);
    }
}
