using System.Collections.Generic;

/// <summary>
/// The players in the room by their Photon owner id.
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
    /// Null for a null or unknown player.
    /// </summary>
    public static IPlayer GetPlayer(PhotonPlayer player)
    {
        PlayerIdentification identification;
        if (player != null && _playerIdentifications.TryGetValue(player.ID, out identification))
        {
            return identification.Player;
        }
        return null;
    }

    public static void ClearLists()
    {
        _playerIdentifications.Clear();
    }
}
