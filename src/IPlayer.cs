using UnityEngine;

/// <summary>
/// A player's snail, as the match reaches it through IdManager.
/// </summary>
public interface IPlayer
{
    Transform transform { get; }

    Color CurrentTeamColor { get; }

    void EnableControls();

    void DisableControls();
}
