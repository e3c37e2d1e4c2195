// Stand-in for Photon PUN's RoomInfo, Room, RoomOptions, TypedLobby and AuthenticationValues.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>A room as the lobby lists it: only the properties the room lists for the lobby.</summary>
public class RoomInfo
{
    private readonly int _playerCount;

    internal RoomInfo(string name, Hashtable properties, int maxPlayers, bool isOpen, bool isVisible, int playerCount)
    {
        Name = name;
        CustomProperties = properties ?? new Hashtable();
        MaxPlayers = maxPlayers;
        IsOpen = isOpen;
        IsVisible = isVisible;
        _playerCount = playerCount;
    }

    public string Name { get; private set; }

    public Hashtable CustomProperties { get; private set; }

    public int MaxPlayers { get; private set; }

    public bool IsOpen { get; private set; }

    public bool IsVisible { get; private set; }

    public virtual int PlayerCount
    {
        get { return _playerCount; }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", Name, IsVisible ? "visible" : "hidden", IsOpen ? "open" : "closed", PlayerCount, MaxPlayers);
    }
}

/// <summary>A room on the stand-in's server (the joined one is PhotonNetwork.room), or a plain description made by the game.</summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal readonly List<PhotonNetwork.NetworkObject> Instantiations = new List<PhotonNetwork.NetworkObject>();
    internal int MasterClientId;
    internal int NextActorId = 1;
    private readonly Dictionary<int, int> _lastViewSubId = new Dictionary<int, int>();

    public Room(string roomName, RoomOptions options)
        : base(roomName, Hashtable.StringKeys(options?.CustomRoomProperties), options?.MaxPlayers ?? 0, options?.IsOpen ?? true, options?.IsVisible ?? true, 0)
    {
        PropertiesListedInLobby = options?.CustomRoomPropertiesForLobby ?? new string[0];
        PublishUserId = options?.PublishUserId ?? false;
    }

    /// <summary>As in PUN, the players of a room know each other's user ids only when the room publishes them.</summary>
    internal bool PublishUserId { get; private set; }

    public string[] PropertiesListedInLobby { get; private set; }

    public override int PlayerCount
    {
        get { return Players.Count; }
    }

    /// <summary>Merges the properties (a null value removes its key) and raises OnPhotonCustomRoomPropertiesChanged when this is the joined room.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changes = Hashtable.StringKeys(propertiesToSet);
        CustomProperties.MergeChanges(changes);
        if (this == PhotonNetwork.room)
        {
            PhotonNetwork.SendCallback("OnPhotonCustomRoomPropertiesChanged", changes);
        }
    }

    internal RoomInfo ListedInLobby()
    {
        var listed = new Hashtable();
        foreach (string key in PropertiesListedInLobby.Where(CustomProperties.ContainsKey))
        {
            listed[key] = CustomProperties[key];
        }
        return new RoomInfo(Name, listed, MaxPlayers, IsOpen, IsVisible, PlayerCount);
    }

    internal bool IsFull
    {
        get { return MaxPlayers > 0 && PlayerCount >= MaxPlayers; }
    }

    internal PhotonPlayer FindPlayer(int id)
    {
        return Players.FirstOrDefault(p => p.ID == id);
    }

    internal PhotonPlayer AddPlayer(PhotonPlayer player)
    {
        Players.Add(player);
        if (FindPlayer(MasterClientId) == null)
        {
            MasterClientId = player.ID;
        }
        return player;
    }

    /// <summary>Takes the player out with the objects it made; true when the master client changed.</summary>
    internal bool RemovePlayer(PhotonPlayer player)
    {
        Players.Remove(player);
        Instantiations.RemoveAll(o => o.OwnerId == player.ID);
        if (player.ID != MasterClientId)
        {
            return false;
        }
        MasterClientId = Players.Count == 0 ? 0 : Players.Min(p => p.ID);
        return MasterClientId != 0;
    }

    /// <summary>View ids as PUN makes them: owner * 1000 + a running number, skipping ids in use.</summary>
    internal int[] AllocateViewIds(int ownerId, int count)
    {
        var ids = new int[count];
        int last;
        _lastViewSubId.TryGetValue(ownerId, out last);
        for (int i = 0; i < count; i++)
        {
            int id;
            int tries = 0;
            do
            {
                last = last % (PhotonNetwork.MAX_VIEW_IDS - 1) + 1;
                id = ownerId * PhotonNetwork.MAX_VIEW_IDS + last;
                if (++tries > PhotonNetwork.MAX_VIEW_IDS)
                {
                    throw new InvalidOperationException("No free view id left for player " + ownerId);
                }
            }
            while (PhotonView.Find(id) != null || ids.Take(i).Contains(id));
            ids[i] = id;
        }
        _lastViewSubId[ownerId] = last;
        return ids;
    }
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
    public bool PublishUserId;
}

/// <summary>The stand-in's server has a single lobby; the game passes null.</summary>
public class TypedLobby
{
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;

    public string AuthGetParameters { get; set; }

    public string UserId { get; set; }

    public void AddAuthParameter(string key, string value)
    {
        string pair = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
        AuthGetParameters = string.IsNullOrEmpty(AuthGetParameters) ? pair : AuthGetParameters + "&" + pair;
    }
}
