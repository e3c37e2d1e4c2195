/*
 * Opens the native share sheet with a fixed invite message when the button is clicked.
 */
using UnityEngine;

public class UIInviteFriendsButton : UIButtonOnClickHandler
{
    private const string SHARE_TEXT = "Join me in @ExampleGame! A new cross-play game by @ExampleStudio https://game.example";

    protected override void HandleOnClick()
    {
        new NativeShare().SetText(SHARE_TEXT).Share();
    }
}
