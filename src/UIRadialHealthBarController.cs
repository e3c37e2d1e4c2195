/*
 * Radial health bar whose fill is capped at _maxFillAmount at full health and scaled by health
 * percent, e.g. 50% gives 0.5 × 0.2398 = 0.1199. It shows health as a whole number and is coloured
 * by current health.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;
using Snails.CharacterScripts;

public class UIRadialHealthBarController : UIHealthBarController
{
    [SerializeField] protected float _maxFillAmount = 0.2398f;

    protected override void Init()
    {
        _fillbar.fillAmount = _maxFillAmount;
        _fillbar.color = ColorFromCurrentHealth();
    }

    protected override void FillBar()
    {
        _fillbar.fillAmount = _healthPercent * _maxFillAmount;
        _healthValue.text = _current.ToString("F0");
        _fillbar.color = ColorFromCurrentHealth();
    }
}
