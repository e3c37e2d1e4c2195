/*
 * Extends the tab header by tinting its icon with the base selected or hidden colour after the
 * base show or hide.
 */
using UnityEngine;
using UnityEngine.UI;

// Tab header with an icon

public class UIIconTabHeader : UITabHeader
{
    [SerializeField] private Image _icon;

    public override void Show()
    {
        base.Show();
        _icon.color = _selectedColor;
    }

    public override void Hide()
    {
        base.Hide();
        _icon.color = _hiddenColor;
    }
}
