/*
 * Shadow resolution dropdown whose options are the ShadowResolution enum names; the index is cast
 * to and from that enum.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIShadowQualitySetting : UIQualitySettingBase
{
    public override void UpdateToCurrentQualitySetting()
    {
        _dropdown.SetValue((int)QualitySettings.shadowResolution);
    }

    protected override void SetOptions()
    {
        List<string> options = ((ShadowResolution[])System.Enum.GetValues(typeof(ShadowResolution))).Select(o => o.ToString()).ToList();
        _dropdown.SetOptions(options);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Applied only under the Custom preset, so presets keep their own shadow resolution.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.shadowResolution = (ShadowResolution)updatedSetting;
        }
    }
}
