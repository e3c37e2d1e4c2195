/// <summary>
/// Which set of touch controls the touch HUD shows.
/// </summary>
public enum UITouchControlsState
{
    Disabled,
    Lobby,
    Matchmaking,
    InGame
}
