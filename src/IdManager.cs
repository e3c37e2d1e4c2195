using System.Collections.Generic;

/// <summary>
/// The snails in the room, by their owner's player id, as each registers when it spawns.
/// </summary>
public static class IdManager
{
    private static readonly Dictionary<int, PlayerIdentification> _playerIdentifications = new Dictionary<int, PlayerIdentification>();

    public static Dictionary<int, PlayerIdentification> PlayerIdentifications
    {
        get { return _playerIdentifications; }
    }

    public static void AddPlayer(PhotonView view, IPlayer player)
    {
        _playerIdentifications[view.ownerId] = new PlayerIdentification(view, player);
    }

    public static void RemovePlayer(int ownerId)
    {
        _playerIdentifications.Remove(ownerId);
    }

    /// <summary>
    /// Null while the player has no snail.
    /// </summary>
    public static IPlayer GetPlayer(PhotonPlayer player)
    {
        PlayerIdentification identification;
        return _playerIdentifications.TryGetValue(player.ID, out identification) ? identification.Player : null;
    }

    public static void ClearLists()
    {
        _playerIdentifications.Clear();
    }
}
