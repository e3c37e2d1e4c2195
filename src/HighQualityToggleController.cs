/*
 * Switches Unity's quality level between preset index 3 and index 0 whenever PlayerPrefsManager
 * reports a change to the HighQualityToggle preference.
 */
using UnityEngine;

public class HighQualityToggleController : MonoBehaviour
{
    private const int HIGH_QUALITY_LEVEL = 3;

    #region MonoBehaviour

    private void Awake()
    {
        PlayerPrefsManager.AddListener(Constants.PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), OnHighQualityToggleChanged);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(Constants.PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), OnHighQualityToggleChanged);
    }

    #endregion

    private void OnHighQualityToggleChanged(bool isOn)
    {
        // Each branch sets the level only when it differs, so a repeated notification with the
        // same value does nothing.
        if (isOn && QualitySettings.GetQualityLevel() != HIGH_QUALITY_LEVEL)
        {
            QualitySettings.SetQualityLevel(HIGH_QUALITY_LEVEL);
        }
        else if (!isOn && QualitySettings.GetQualityLevel() != 0)
        {
            QualitySettings.SetQualityLevel(0);
        }
    }
}
