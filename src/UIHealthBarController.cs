using Constants.Messages;

using PlayFab.ClientModels;


using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UIHealthBarController : HealthBarController
{
    [SerializeField]
    protected TextMeshProUGUI _healthValue;
    [SerializeField]
    protected Image _fillbar;

    /// <summary>
    /// Setter intentionally ignores colour; the bar keeps its authored look.
    /// </summary>
    public override Color HealthBarColor
    {
        set
        {
            // We are doing nothing with setting the base color
        }
    }

    protected override void Init()
    {
        // Set fill amount to full
        _fillbar.fillAmount = 1.0f;
    }

    protected override void FillBar()
    {
        // Set fill amount to match the value of the unit.health
        _fillbar.fillAmount = _healthPercent;

        _healthValue.text = _current.ToString("F0");
    }
}
