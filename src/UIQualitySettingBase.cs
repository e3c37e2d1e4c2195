/*
 * Base for one per-feature quality dropdown. Init fills the options and subscribes UpdateSetting
 * to the feature's preference. Subclasses apply a stored index only under the Custom preset, and
 * UpdateToCurrentQualitySetting pulls the live value back into the dropdown after a preset change.
 */
using UnityEngine;

public abstract class UIQualitySettingBase : MonoBehaviour
{
    [SerializeField]
    protected Constants.PlayerPrefConstants.GameSettings _settingKeyName;
    [SerializeField]
    protected UIGameSettingDropdown _dropdown;
    [SerializeField]
    protected UIQualitySettingsController _qualitySettingsController;

    protected abstract void SetOptions();
    protected abstract void UpdateSetting(int updatedSetting);
    public abstract void UpdateToCurrentQualitySetting();

    public virtual void Init()
    {
        SetOptions();
        PlayerPrefsManager.AddListener(_settingKeyName.ToString(), UpdateSetting);
    }

    public virtual void SetInteractable(bool isInteractable)
    {
        _dropdown.DropDown.interactable = isInteractable;
    }

    protected virtual void OnDestroy()
    {
        PlayerPrefsManager.RemoveListener(_settingKeyName.ToString(), UpdateSetting);
    }

    #region MonoBehaviour

    private void Reset()
    {
        // Reset wires the child dropdown and the parent controller automatically in the editor.
        _dropdown = GetComponentInChildren<UIGameSettingDropdown>();
        _qualitySettingsController = GetComponentInParent<UIQualitySettingsController>();
    }

    #endregion
}
