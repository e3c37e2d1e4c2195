/*
 * Toggle-button setting stored as a bool preference. Init must run before anything subscribes to
 * Toggled, because that event forwards straight to the UIToggleButton that Init finds.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIToggleButton))]
public class UIGameSettingToggle : UIGameSettingController
{
    [SerializeField]
    private bool _defaultValue;

    private UIToggleButton _toggleButton;

    public event Action<bool> Toggled
    {
        add
        {
            _toggleButton.Toggled += value;
        }
        remove
        {
            _toggleButton.Toggled -= value;
        }
    }

    public override void Init()
    {
        _toggleButton = GetComponent<UIToggleButton>();
        _toggleButton.Toggled += OnToggle;
        base.Init();
    }

    private void OnToggle(bool on)
    {
        // Any toggle marks the setting unsaved; loading and saving reset the flag afterwards.
        IsDirty = true;
    }

    #region UIGameSetting

    public override void SetValueFromSave()
    {
        // Read through PlayerPrefsManager because PlayerPrefs has no bool type.
        _toggleButton.On = PlayerPrefsManager.GetBool(_settingKeyName.ToString());
        IsDirty = false;
    }

    public override void SetDefaultValue()
    {
        _toggleButton.On = _defaultValue;
        SaveValue();
    }

    public override void SaveValue()
    {
        SaveValue(_toggleButton.On);
        IsDirty = false;
    }

    #endregion
}
