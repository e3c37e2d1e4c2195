/*
 * Anisotropic filtering dropdown whose options are the AnisotropicFiltering enum names; the
 * dropdown index is cast to and from the enum value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIAnisotripicQualitySetting : UIQualitySettingBase
{
    public override void UpdateToCurrentQualitySetting()
    {
        _dropdown.SetValue((int)QualitySettings.anisotropicFiltering);
    }

    protected override void SetOptions()
    {
        List<string> options = ((AnisotropicFiltering[])System.Enum.GetValues(typeof(AnisotropicFiltering))).Select(o => o.ToString()).ToList();
        _dropdown.SetOptions(options);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Dropdown changes apply only under the Custom quality preset; otherwise the preset's own
        // value stays.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.anisotropicFiltering = (AnisotropicFiltering)updatedSetting;
        }
    }
}
