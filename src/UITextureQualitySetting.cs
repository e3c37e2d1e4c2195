/*
 * Texture quality dropdown whose index is written straight to masterTextureLimit: 0 keeps
 * full-resolution textures and 1 halves them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITextureQualitySetting : UIQualitySettingBase
{
    private List<string> _textureOptions = new List<string>() { "Full Resolution", "Half Resolution" };

    public override void UpdateToCurrentQualitySetting()
    {
        _dropdown.SetValue(QualitySettings.masterTextureLimit);
    }

    protected override void SetOptions()
    {
        _dropdown.SetOptions(_textureOptions);
    }

    protected override void UpdateSetting(int updatedSetting)
    {
        // Ignored unless the Custom preset is selected, so a preset's texture limit stays in
        // force.
        if (_qualitySettingsController.QualitySetToCustom)
        {
            QualitySettings.masterTextureLimit = updatedSetting;
        }
    }
}
