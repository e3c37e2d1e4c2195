/*
 * Quits the application on click; Unity ignores Application.Quit in the editor.
 */
using UnityEngine;

public class CloseAppButton : ButtonClickHandler
{
    protected override void OnClick()
    {
        Application.Quit();
    }
}
