/*
 * Static input queries for one Rewired player, reached through a singleton instance. Each query
 * takes either an action name or an Options value, and the Options value is cast to its integer
 * and passed to Rewired as the action id.
 */
using Chimera.Utility;
using Rewired;
using UnityEngine;

public class SkyVuInput : Utils.SelfInstantiatingSingleton<SkyVuInput>
{
    /// <summary>
    /// Enum order sets each member's integer, and that integer must match the Rewired action id, so
    /// inserting or reordering members changes which action is read.
    /// </summary>
    public enum Options
    {
        Fire,
        Toggle1stPerson,
        Horizontal,
        Vertical,
        CameraHorizontal,
        CameraVertical,
        Submit,
        Cancel,
        Clear,
        Zoom,
        Jump,
        Reload,
        Unlock,
        Inventory,
        Shop,
        ReleaseMouse,
        EmoteWheel,
        ToggleUI
    }

    private int _playerId = 0;
    private Player player;

    public SkyVuInput()
    {
        // Player 0 is fetched once here and reused for every later query.
        player = ReInput.players.GetPlayer(_playerId);
    }

    private static Player _player { get { return Instance.player; } }

    public static float GetAxis(string option)
    {
        return _player.GetAxis(option);
    }

    public static float GetAxis(Options option)
    {
        return _player.GetAxis((int)option);
    }

    public static bool GetButtonDown(string option)
    {
        return _player.GetButtonDown(option);
    }

    public static bool GetButtonDown(Options option)
    {
        return _player.GetButtonDown((int)option);
    }

    public static bool GetButton(string option)
    {
        return _player.GetButton(option);
    }

    public static bool GetButton(Options option)
    {
        return _player.GetButton((int)option);
    }

    public static bool GetButtonUp(string option)
    {
        return _player.GetButtonUp(option);
    }

    public static bool GetButtonUp(Options option)
    {
        return _player.GetButtonUp((int)option);
    }
}
