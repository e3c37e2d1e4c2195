using UnityEngine;

/// <summary>
/// Locks the mouse cursor to the game view for play, or releases it for menus.
/// </summary>
public static class MouseLockToggle
{
    public static void LockCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public static void ReleaseCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
