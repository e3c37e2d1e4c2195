/*
 * Opens the game settings screen through UIGameSettingsManager when the button's click is handled.
 */
using Snails;

using UnityEngine;

public class UIOpenSettingsButton : UIButtonOnClickHandler
{
    protected override void HandleOnClick()
    {
        UIGameSettingsManager.Instance.Open();
    }
}
