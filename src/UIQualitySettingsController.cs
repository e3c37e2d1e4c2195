/*
 * Drives the video settings panel: the resolution, fullscreen and quality-preset dropdowns, plus
 * the per-feature quality dropdowns in _qualitySettings. Init fills the options and hooks the
 * dropdown events. SubscribeToPlayerPrefs then applies stored values to the screen and
 * QualitySettings, so it is expected after Init, whose option list and _customIndex the handlers
 * read. Choosing the last preset, Custom, unlocks the per-feature dropdowns; any other preset
 * locks them and refreshes them to that preset's values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIQualitySettingsController : MonoBehaviour
{
    [SerializeField]
    private UIGameSettingDropdown _resolutionDropdown;
    [SerializeField]
    private UIGameSettingDropdown _fullScreenDropdown;
    [SerializeField]
    private UIGameSettingDropdown _qualityDropdown;
    [SerializeField]
    private List<UIQualitySettingBase> _qualitySettings;

    private List<string> _fullScreenOptions = new List<string> { "Off", "On" };

    /// <summary>
    /// Starts at int.MaxValue so that any real stored index counts as a change in UpdateQuality.
    /// </summary>
    private int _currentQualitySetting = int.MaxValue;
    private int _customIndex;

    private bool _isFullscreen;

    private int _resWidth;
    private int _resHeight;

    public bool QualitySetToCustom { get { return _currentQualitySetting == _customIndex; } }

    public void Init()
    {
        var resOptions = new List<string>();

        List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);
        // Largest first, so default index 0 is the biggest mode: 1920 x 1200 sorts before 1920 x
        // 1080, which sorts before 1280 x 720.
        resolutions.Sort(ResolutionSort);
        foreach (Resolution res in resolutions)
        {
            string resolutionOption = string.Format("{0} x {1}", res.width, res.height);
            // Modes that differ only in refresh rate produce the same text and appear once.
            if (!resOptions.Contains(resolutionOption))
            {
                resOptions.Add(resolutionOption);
            }
        }
        _resolutionDropdown.DefaultValue = 0;
        _resolutionDropdown.SetOptions(resOptions);
        _fullScreenDropdown.SetOptions(_fullScreenOptions);
        _fullScreenDropdown.ValueChanged += FullscreenOptionChanged;

        var qualityOptions = QualitySettings.names.ToList();
        qualityOptions.Add("Custom");
        // Custom is appended after Unity's presets, so six presets put it at index 6.
        _customIndex = qualityOptions.Count - 1;
        _qualityDropdown.SetOptions(qualityOptions);
        _qualityDropdown.ValueChanged += QualityOptionChanged;
    }

    private int ResolutionSort(Resolution a, Resolution b)
    {
        int result = b.width.CompareTo(a.width);
        if (result != 0)
        {
            return result;
        }
        return b.height.CompareTo(a.height);
    }

    public void SubscribeToPlayerPrefs()
    {
        PlayerPrefsManager.AddListener(Constants.PlayerPrefConstants.GameSettings.QualityLevel.ToString(), UpdateQuality);
        PlayerPrefsManager.AddListener(Constants.PlayerPrefConstants.GameSettings.Resolution.ToString(), UpdateResolution);
        PlayerPrefsManager.AddListener(Constants.PlayerPrefConstants.GameSettings.Fullscreen.ToString(), UpdateFullscreen);
    }

    #region MonoBehaviour

    private void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(Constants.PlayerPrefConstants.GameSettings.QualityLevel.ToString(), UpdateQuality);
        PlayerPrefsManager.RemoveListener(Constants.PlayerPrefConstants.GameSettings.Resolution.ToString(), UpdateResolution);
        PlayerPrefsManager.RemoveListener(Constants.PlayerPrefConstants.GameSettings.Fullscreen.ToString(), UpdateFullscreen);
    }

    #endregion

    private void FullscreenOptionChanged(int newValue)
    {
        // Only records the choice for the next SetResolution; index 0 means Off.
        _isFullscreen = (newValue == 0) ? false : true;
    }

    private void QualityOptionChanged(int newValue)
    {
        _currentQualitySetting = newValue;
        UpdateInteractableState();

        // Custom keeps whatever level is active; a different preset is applied and the feature
        // dropdowns are refreshed to show its values.
        if (!QualitySetToCustom && QualitySettings.GetQualityLevel() != newValue)
        {
            QualitySettings.SetQualityLevel(newValue);
            UpdateQualityDropdowns();
        }
    }

    private void UpdateInteractableState()
    {
        if (QualitySetToCustom)
        {
            foreach (var uiSetting in _qualitySettings)
            {
                uiSetting.SetInteractable(true);
            }
        }
        else
        {
            foreach (var uiSetting in _qualitySettings)
            {
                uiSetting.SetInteractable(false);
            }
        }
    }

    private void UpdateQualityDropdowns()
    {
        foreach (var uiSetting in _qualitySettings)
        {
            uiSetting.UpdateToCurrentQualitySetting();
        }
    }

    private void UpdateResolution(int updatedValue)
    {
        // A stored index past the end of the list falls back to the default and is saved; nothing
        // is applied in this call.
        if (updatedValue >= _resolutionDropdown.DropDown.options.Count)
        {
            updatedValue = _resolutionDropdown.DefaultValue;
            PlayerPrefsManager.SaveValue(Constants.PlayerPrefConstants.GameSettings.Resolution.ToString(), updatedValue);
            return;
        }

        string newResolution = _resolutionDropdown.DropDown.options[updatedValue].text;
        // For "1920 x 1080", the text before 'x' parses to 1920 and the text after it parses to
        // 1080.
        string resX = newResolution.Substring(0, newResolution.IndexOf('x'));
        resX.Trim();
        _resWidth = int.Parse(resX);

        string resY = newResolution.Substring(newResolution.IndexOf('x') + 1);
        resY.Trim();
        _resHeight = int.Parse(resY);

        // SetResolution is called only when the size differs from the current screen.
        if (Screen.width != _resWidth || Screen.height != _resHeight)
        {
            Screen.SetResolution(_resWidth, _resHeight, _isFullscreen);
        }
    }

    private void UpdateFullscreen(int updatedSetting)
    {
        _isFullscreen = (updatedSetting == 0) ? false : true;
        if (Screen.fullScreen != _isFullscreen)
        {
            // Reuses the width and height parsed by the last UpdateResolution.
            Screen.SetResolution(_resWidth, _resHeight, _isFullscreen);
        }
    }

    private void UpdateQuality(int updatedSetting)
    {
        // Ignores an index equal to the current one, which QualityOptionChanged may already have
        // set.
        if (updatedSetting != _currentQualitySetting)
        {
            _currentQualitySetting = updatedSetting;
            if (!QualitySetToCustom)
            {
                // Passing true applies expensive changes, such as anti-aliasing, immediately.
                QualitySettings.SetQualityLevel(updatedSetting, true);
            }
            UpdateInteractableState();
        }
    }

    #region MonoBehaviour

    private void Reset()
    {
        _qualitySettings = GetComponentsInChildren<UIQualitySettingBase>().ToList();
    }

    #endregion
}
