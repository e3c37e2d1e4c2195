/*
 * Slider-backed setting that saves a float, or an int when the slider uses whole numbers, and
 * shows a remapped value in a text label. Slider changes mark it dirty, refresh the label and
 * raise Updated. Init must run before anything subscribes to Updated, because adding a handler
 * calls it at once with the current value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class UIGameSettingSlider : UIGameSettingController
{
    [SerializeField]
    private TextMeshProUGUI _value;
    [SerializeField]
    [Range(0, 4)]
    private int _decimalPlaces;
    [SerializeField]
    private float _defaultValue;
    [SerializeField]
    private float _displayMinValue;
    [SerializeField]
    private float _displayMaxValue;
    [SerializeField]
    private bool _showPercentDisplay;

    private Slider _slider;

    private event Action<float> _updated;
    public event Action<float> Updated
    {
        add
        {
            _updated += value;
            value(_slider.value);
        }
        remove
        {
            _updated -= value;
        }
    }

    public float Value { get { return _slider.value; } }

    public override void Init()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(this.OnValueChanged);
        base.Init();
        // Refreshed here because loading a value equal to the current one fires no change event.
        UpdateValueDisplay(_slider.value);
    }

    private void OnValueChanged(float value)
    {
        IsDirty = true;
        UpdateValueDisplay(value);

        if (_updated != null)
        {
            _updated(value);
        }
    }

    private void UpdateValueDisplay(float value)
    {
        // Maps the slider range onto the display range: with a slider from 0 to 1 and a display
        // from 0 to 100, a value of 0.25 gives 25, shown as "25%" with zero decimals and percent
        // on.
        float ratio = Mathf.InverseLerp(_slider.minValue, _slider.maxValue, value);
        float displayValue = Mathf.Lerp(_displayMinValue, _displayMaxValue, ratio);
        string displayStr = displayValue.ToString("F" + _decimalPlaces);
        if (_showPercentDisplay)
        {
            displayStr += "%";
        }
        _value.text = displayStr;
    }

    protected override void SaveValue(float value)
    {
        if (_slider.wholeNumbers)
        {
            // Whole-number sliders store ints so that SetValueFromSave can read them back with
            // GetInt.
            SaveValue((int)value);
        }
        else
        {
            base.SaveValue(value);
        }
    }

    #region UIGameSetting

    public override void SetValueFromSave()
    {
        if (_slider.wholeNumbers)
        {
            _slider.value = PlayerPrefs.GetInt(_settingKeyName.ToString());
        }
        else
        {
            _slider.value = PlayerPrefs.GetFloat(_settingKeyName.ToString());
        }
        IsDirty = false;
    }

    public override void SetDefaultValue()
    {
        // Clamped so that a default outside the slider range, such as 150 with a maximum of 100,
        // becomes 100.
        float value = Mathf.Clamp(_defaultValue, _slider.minValue, _slider.maxValue);
        _slider.value = value;
        SaveValue();
    }

    public override void SaveValue()
    {
        SaveValue(_slider.value);
        IsDirty = false;
    }

    #endregion
}
