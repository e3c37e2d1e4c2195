/*
 * Anti-aliasing dropdown that maps each index to a multisample count through an ordered list, so
 * index 2 shows 4x and writes an antiAliasing value of 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAntiAliasingQualitySetting : UIQualitySettingBase
{
    private List<KeyValuePair<int, string>> _antialiasingOptions = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "Off"), new KeyValuePair<int, string>(2, "2x"), new KeyValuePair<int, string>(4, "4x"), new KeyValuePair<int, string>(8, "8x") };

    public override void UpdateToCurrentQualitySetting()
    {
        int index = 0;
        // Finds the index whose count matches the current setting, so 8 gives index 3. A count
        // that is not in the list leaves index 0, which is Off.
        for (int i = 0; i < _antialiasingOptions.Count; i++)
        {
            if (_antialiasingOptions[i].Key == QualitySettings.antiAliasing)
            {
                index = i;
                break;
            }
        }
        _dropdown.SetValue(index);
    }

    protected override void SetOptions()
    {
        var options = new List<string>();
        foreach (var option in _antialiasingOptions)
        {
            options.Add(option.Value);
        }
        _dropdown.SetOptions(options);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Applied only under the Custom preset.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.antiAliasing = _antialiasingOptions[updatedSetting].Key;
        }
    }
}
