/*
 * Dropdown-backed setting that stores the selected index as an int preference and passes changes
 * on through ValueChanged. Each path that sets the value compares old and new, so listeners get
 * one notification: TMP_Dropdown's own event when the index changes, or a manual raise when it
 * does not. Init wires the dropdown listener before loading, so the loaded value is announced.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
public class UIGameSettingDropdown : UIGameSettingController
{
    public TMP_Dropdown _dropdown;
    [SerializeField]
    private int _defaultValue;

    protected event Action<int> _valueChanged;
    public event Action<int> ValueChanged
    {
        add
        {
            _valueChanged += value;
        }
        remove
        {
            _valueChanged -= value;
        }
    }

    public TMP_Dropdown DropDown { get { return _dropdown; } }

    /// <summary>
    /// The setter lets the owner choose the fallback index at runtime, as
    /// UIQualitySettingsController does for resolution.
    /// </summary>
    public int DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }

    public override void Init()
    {
        if (_dropdown == null)
        {
            _dropdown = GetComponent<TMP_Dropdown>();
        }
        _dropdown.onValueChanged.AddListener(this.OnValueChanged);
        base.Init();
    }

    public void OnValueChanged(int newValue)
    {
        if (_valueChanged != null)
        {
            _valueChanged(newValue);
        }
        IsDirty = true;
    }

    public void SetValue(int newValue)
    {
        // Setting value fires onValueChanged when it differs, so ValueChanged is raised here only
        // when it did not.
        int oldValue = _dropdown.value;
        _dropdown.value = newValue;

        if (_dropdown.value == oldValue && _valueChanged != null)
        {
            _valueChanged(newValue);
        }
        IsDirty = true;
    }

    public void SetOptions(List<string> options)
    {
        // The component is fetched here too, so options can be filled before Init runs.
        if (_dropdown == null)
        {
            _dropdown = GetComponent<TMP_Dropdown>();
        }
        _dropdown.ClearOptions();
        _dropdown.AddOptions(options);
    }

    public override void SetValueFromSave()
    {
        int oldValue = _dropdown.value;
        _dropdown.value = PlayerPrefs.GetInt(_settingKeyName.ToString());
        if (_dropdown.value == oldValue && _valueChanged != null)
        {
            _valueChanged(_dropdown.value);
        }
        // Loading fires OnValueChanged, which marks the setting dirty; the flag is reset because
        // the value now matches storage.
        IsDirty = false;
    }

    public override void SetDefaultValue()
    {
        int oldValue = _dropdown.value;
        _dropdown.value = _defaultValue;
        // Saving the default also clears the dirty flag that the dropdown's change event set.
        SaveValue();
        if (_dropdown.value == oldValue && _valueChanged != null)
        {
            _valueChanged(_dropdown.value);
        }
    }

    public override void SaveValue()
    {
        SaveValue(_dropdown.value);
        IsDirty = false;
    }
}
