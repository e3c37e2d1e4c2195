/*
 * VSync dropdown whose index is the vSyncCount: Off is 0 and On is 1, which syncs to every
 * vertical blank.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIVsyncQualitySetting : UIQualitySettingBase
{
    private List<string> _vsyncOptions = new List<string>() { "Off", "On" };

    public override void UpdateToCurrentQualitySetting()
    {
        _dropdown.SetValue(QualitySettings.vSyncCount);
    }
    
    protected override void SetOptions()
    {
        _dropdown.SetOptions(_vsyncOptions);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Applied only under the Custom preset.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.vSyncCount = updatedSetting;
        }
    }
}
