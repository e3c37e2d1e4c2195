using UnityEngine;

/// <summary>
/// A toggled panel that its input action also opens and closes.
/// </summary>
public class KeyToggledUI : ToggledUI
{
    [SerializeField]
    private SkyVuInput.Options _toggleAction = SkyVuInput.Options.ToggleUI;

    protected override void Update()
    {
        base.Update();
        if (SkyVuInput.GetButtonDown(_toggleAction))
        {
            if (IsShown)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
