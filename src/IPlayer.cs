using UnityEngine;

/// <summary>
/// A player in the match as the rest of the game sees it (the snail).
/// </summary>
public interface IPlayer
{
    Color CurrentTeamColor { get; }

    Transform transform { get; }

    void EnableControls();

    void DisableControls();
}
