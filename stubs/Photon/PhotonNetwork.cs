// Stand-in for Photon PUN's PhotonNetwork (the members the game's scripts call), the client of the in-process PhotonServer.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    /// <summary>An object made by PhotonNetwork.Instantiate (here or by a player on the server), as the room caches it.</summary>
    internal sealed class NetworkObject
    {
        public int OwnerId;
        public int InstantiationId;
        public string PrefabName;
        public Vector3 Position;
        public Quaternion Rotation;
        public int[] ViewIds;
        public object[] Data;
        public GameObject GameObject;
    }

    private static PhotonPlayer s_player = new PhotonPlayer(-1, "", true);
    private static Room s_room;
    private static ClientState s_state = ClientState.PeerCreated;
    private static ClientState s_masterState = ClientState.JoinedLobby;
    private static bool s_initialConnect;
    private static bool s_offline;
    private static int s_session;
    private static Scene? s_loadingFrom;
    private static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
    private static readonly Dictionary<int, NetworkObject> s_instantiated = new Dictionary<int, NetworkObject>();

    public static PhotonLogLevel logLevel { get; set; }

    public static AuthenticationValues AuthValues { get; set; }

    public static bool autoJoinLobby { get; set; } = true;

    public static string playerName
    {
        get { return s_player.NickName; }
        set { s_player.NickName = value; }
    }

    public static PhotonPlayer player
    {
        get { return s_player; }
    }

    /// <summary>The joined room (still set while leaving it), or the offline room.</summary>
    public static Room room
    {
        get { return s_room; }
    }

    public static bool inRoom
    {
        get { return connectionStateDetailed == ClientState.Joined; }
    }

    public static bool isMasterClient
    {
        get { return s_offline || (s_room != null && s_room.MasterClientId == s_player.ID); }
    }

    public static PhotonPlayer masterClient
    {
        get { return s_offline ? s_player : s_room?.FindPlayer(s_room.MasterClientId); }
    }

    /// <summary>The room's players by ID; outside a room only the local player.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return s_room != null ? s_room.Players.OrderBy(p => p.ID).ToArray() : new[] { s_player }; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return playerList.Where(p => p != s_player).ToArray(); }
    }

    public static bool offlineMode
    {
        get { return s_offline; }
        set
        {
            if (value == s_offline)
            {
                return;
            }
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            s_session++;
            s_offline = value;
            s_room = null;
            s_initialConnect = false;
            s_state = ClientState.Disconnected;
            s_player.ID = value ? 1 : -1;
            if (value)
            {
                SendCallback("OnConnectedToMaster");
            }
        }
    }

    public static bool connected
    {
        get
        {
            return s_offline || (!s_initialConnect && s_state != ClientState.PeerCreated && s_state != ClientState.Disconnected
                && s_state != ClientState.Disconnecting);
        }
    }

    public static bool connectedAndReady
    {
        get
        {
            if (!connected)
            {
                return false;
            }
            switch (connectionStateDetailed)
            {
                case ClientState.Authenticating:
                case ClientState.ConnectingToMasterserver:
                case ClientState.ConnectingToGameserver:
                case ClientState.Joining:
                    return false;
                default:
                    return true;
            }
        }
    }

    public static ConnectionState connectionState
    {
        get
        {
            if (s_offline)
            {
                return ConnectionState.Connected;
            }
            switch (s_state)
            {
                case ClientState.PeerCreated:
                case ClientState.Disconnected:
                    return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver:
                case ClientState.ConnectingToGameserver:
                    return ConnectionState.Connecting;
                case ClientState.Disconnecting:
                case ClientState.DisconnectingFromMasterserver:
                case ClientState.DisconnectingFromGameserver:
                    return ConnectionState.Disconnecting;
                default:
                    return ConnectionState.Connected;
            }
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (s_offline)
            {
                return s_room != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            }
            return s_state;
        }
    }

    /// <summary>The server's clock in seconds: the stand-in's server runs on game time.</summary>
    public static double time
    {
        get { return Time.time; }
    }

    public static int countOfPlayersInRooms
    {
        get { return connected && !s_offline ? PhotonServer.RoomList.Sum(r => r.PlayerCount) : 0; }
    }

    public static int countOfPlayers
    {
        // This is counted from the stub's own room list, plus one for the local player while it is
        // connected and not in a room. PUN instead reports the application-wide player count that
        // the master server sends as statistics.
        get { return countOfPlayersInRooms + (connected && !s_offline && s_room == null ? 1 : 0); }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        // gameVersion is ignored here, and so are the settings PUN reads for its app and region.
        // PUN uses the version to keep clients of different versions apart. This stub always
        // connects to its in-process server.
        return Connect();
    }

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
    {
        // The address, port, app ID and game version are all ignored. PUN connects to the master
        // server it is given; this stub always connects to its in-process server.
        return Connect();
    }

    /// <summary>Connected (OnConnectedToPhoton) a frame later, on the master server a frame after that; no network means OnFailedToConnectToPhoton.</summary>
    private static bool Connect()
    {
        if (s_state != ClientState.PeerCreated && s_state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectToMaster() failed. Can only connect while in state 'Disconnected'. Current state: " + s_state);
            return false;
        }
        if (s_offline)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectToMaster() disabled the offline mode. No longer offline.");
        }
        s_initialConnect = true;
        SetState(ClientState.ConnectingToMasterserver);
        Answer(() =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                s_initialConnect = false;
                SetState(ClientState.Disconnected);
                SendCallback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                SendCallback("OnDisconnectedFromPhoton");
                return;
            }
            SetState(ClientState.Authenticating);
            s_player.UserId = AuthValues?.UserId;
            SendCallback("OnConnectedToPhoton");
            Answer(() =>
            {
                s_initialConnect = false;
                ArriveOnMaster();
            });
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (s_offline || s_state != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinLobby() failed. Only possible on the master server, outside a lobby. State: " + connectionStateDetailed);
            return false;
        }
        Answer(EnterLobby);
        return true;
    }

    public static void Disconnect()
    {
        if (s_offline)
        {
            s_offline = false;
            s_room = null;
            s_player.ID = -1;
            SetState(ClientState.Disconnected);
            SendCallback("OnDisconnectedFromPhoton");
            return;
        }
        if (s_state == ClientState.PeerCreated || s_state == ClientState.Disconnected || s_state == ClientState.Disconnecting)
        {
            return;
        }
        s_session++;
        SetState(ClientState.Disconnecting);
        Answer(() => Drop(null));
    }

    /// <summary>Kicks another player (master client only): the server closes that player's connection.</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (!s_player.IsMasterClient)
        {
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
            return false;
        }
        if (kickPlayer == null)
        {
            Debug.LogError("CloseConnection: No such player connected!");
            return false;
        }
        if (!s_offline && !kickPlayer.IsLocal)
        {
            PhotonServer.Record(new PhotonServer.SentMessage("CloseConnection", 0, null, null, kickPlayer, null));
            PhotonServer.Post(() => PhotonServer.Leave(kickPlayer.ServerRoom, kickPlayer));
        }
        return true;
    }

    /// <summary>
    /// typedLobby is ignored, so every room lands in the one list that GetRoomList reads. PUN uses
    /// it to choose which lobby lists the new room.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (s_offline)
        {
            return EnterOfflineRoom(roomName, roomOptions);
        }
        if (!OnMasterServer("CreateRoom"))
        {
            return false;
        }
        RequestJoin(() =>
        {
            Room created = PhotonServer.NewRoom(roomName, roomOptions);
            if (created == null)
            {
                JoinFailed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
            }
            else
            {
                EnterRoom(created, true);
            }
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (s_offline)
        {
            return EnterOfflineRoom(roomName, null);
        }
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        if (!OnMasterServer("JoinRoom"))
        {
            return false;
        }
        RequestJoin(() => TryJoin(PhotonServer.FindRoom(roomName)));
        return true;
    }

    /// <summary>
    /// As in CreateRoom, typedLobby is ignored here, so a newly created room goes into the single
    /// shared list.
    /// </summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (s_offline)
        {
            return EnterOfflineRoom(roomName, roomOptions);
        }
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        if (!OnMasterServer("JoinOrCreateRoom"))
        {
            return false;
        }
        RequestJoin(() =>
        {
            Room existing = PhotonServer.FindRoom(roomName);
            if (existing != null)
            {
                TryJoin(existing);
            }
            else
            {
                EnterRoom(PhotonServer.NewRoom(roomName, roomOptions), true);
            }
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    /// <summary>Joins the oldest visible, open, not full room whose lobby-listed properties hold the expected values.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (s_offline)
        {
            return EnterOfflineRoom("offline room", null);
        }
        if (!OnMasterServer("JoinRandomRoom"))
        {
            return false;
        }
        Hashtable expected = Hashtable.StringKeys(expectedCustomRoomProperties);
        RequestJoin(() =>
        {
            Room match = PhotonServer.RoomList.FirstOrDefault(r => r.IsVisible && r.IsOpen && !r.IsFull
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && expected.All(p => r.PropertiesListedInLobby.Contains(p.Key) && Equals(r.CustomProperties[p.Key], p.Value)));
            if (match == null)
            {
                JoinFailed("OnPhotonRandomJoinFailed", 32760, "No match found");
            }
            else
            {
                EnterRoom(match, false);
            }
        });
        return true;
    }

    /// <summary>
    /// becomeInactive is ignored, and the player always leaves the room for good. In PUN, when the
    /// room gives players a time to live, leaving with true keeps the player in the room as
    /// inactive so it can rejoin later.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (s_offline)
        {
            if (s_room == null)
            {
                Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
                return false;
            }
            s_room = null;
            SendCallback("OnLeftRoom");
            return true;
        }
        if (s_state != ClientState.Joined)
        {
            Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + s_state);
            return false;
        }
        SetState(ClientState.Leaving);
        Answer(() =>
        {
            PhotonServer.Leave(s_room, s_player);
            LeftRoom();
            SetState(ClientState.ConnectingToMasterserver);
            Answer(ArriveOnMaster);
        });
        return true;
    }

    /// <summary>The lobby's list (visible rooms, lobby-listed properties only); empty outside the lobby.</summary>
    public static RoomInfo[] GetRoomList()
    {
        if (s_offline || s_state != ClientState.JoinedLobby)
        {
            return new RoomInfo[0];
        }
        return PhotonServer.RoomList.Where(r => r.IsVisible).Select(r => r.ListedInLobby()).ToArray();
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (object key in s_player.CustomProperties.Keys)
            {
                customProperties[key] = null;
            }
        }
        s_player.SetCustomProperties(customProperties);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>Loads the prefab from Resources, gives its views the local player's ids and calls OnPhotonInstantiate on the new object.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        int viewCount = CountViews(prefabName);
        if (viewCount <= 0)
        {
            return null;
        }
        // The group argument goes no further than here. PUN assigns it to the new object's
        // PhotonViews as their interest group.
        NetworkObject created = NewNetworkObject(s_room, s_player.ID, prefabName, position, rotation, viewCount, data);
        if (!s_offline)
        {
            s_room.Instantiations.Add(created);
            PhotonServer.Record(new PhotonServer.SentMessage("Instantiate", created.InstantiationId, prefabName, null, null, data));
        }
        return Spawn(created);
    }

    public static void Destroy(GameObject targetGo)
    {
        PhotonView view = targetGo != null ? targetGo.GetComponent<PhotonView>() : null;
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        NetworkObject created;
        if (view.instantiationId < 1 || !s_instantiated.TryGetValue(view.instantiationId, out created))
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + view + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        s_instantiated.Remove(created.InstantiationId);
        if (s_room != null && !s_offline)
        {
            s_room.Instantiations.Remove(created);
            PhotonServer.Record(new PhotonServer.SentMessage("Destroy", view.viewID, created.PrefabName, null, null, null));
        }
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>Master client only: removes every networked object of the room, everyone's.</summary>
    public static void DestroyAll()
    {
        if (!isMasterClient)
        {
            Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this.");
            return;
        }
        DestroyInstantiated(o => true);
        if (s_room != null && !s_offline)
        {
            s_room.Instantiations.Clear();
            PhotonServer.Record(new PhotonServer.SentMessage("DestroyAll", 0, null, null, null, null));
        }
    }

    /// <summary>Loads the scene; messages from the server wait until it has loaded, as PUN pauses its queue.</summary>
    public static void LoadLevel(string levelName)
    {
        s_loadingFrom = SceneManager.GetActiveScene();
        SceneManager.LoadScene(levelName);
    }

    internal static bool IsLoadingLevel
    {
        get
        {
            if (s_loadingFrom.HasValue && SceneManager.GetActiveScene() != s_loadingFrom.Value)
            {
                s_loadingFrom = null;
            }
            return s_loadingFrom.HasValue;
        }
    }

    private static void SetState(ClientState state)
    {
        s_state = state;
        if (logLevel == PhotonLogLevel.Full)
        {
            Debug.Log("PUN state: " + state);
        }
    }

    /// <summary>Runs the server's answer on a later frame, unless the client has connected or disconnected anew since.</summary>
    private static void Answer(Action answer)
    {
        int session = s_session;
        PhotonServer.Post(() =>
        {
            if (session == s_session)
            {
                answer();
            }
        });
    }

    private static bool OnMasterServer(string operation)
    {
        if (s_state == ClientState.JoinedLobby || s_state == ClientState.ConnectedToMaster)
        {
            return true;
        }
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    private static void ArriveOnMaster()
    {
        if (autoJoinLobby)
        {
            EnterLobby();
            return;
        }
        s_masterState = ClientState.ConnectedToMaster;
        SetState(ClientState.ConnectedToMaster);
        SendCallback("OnConnectedToMaster");
    }

    private static void EnterLobby()
    {
        s_masterState = ClientState.JoinedLobby;
        SetState(ClientState.JoinedLobby);
        SendCallback("OnJoinedLobby");
        SendCallback("OnReceivedRoomListUpdate");
    }

    private static void RequestJoin(Action answer)
    {
        SetState(ClientState.Joining);
        Answer(answer);
    }

    private static void TryJoin(Room target)
    {
        if (target == null)
        {
            JoinFailed("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
        }
        else if (!target.IsOpen)
        {
            JoinFailed("OnPhotonJoinRoomFailed", 32764, "Game closed");
        }
        else if (target.IsFull)
        {
            JoinFailed("OnPhotonJoinRoomFailed", 32765, "Game full");
        }
        else
        {
            EnterRoom(target, false);
        }
    }

    private static void JoinFailed(string callback, short code, string message)
    {
        SetState(s_masterState);
        SendCallback(callback, code, message);
    }

    private static void EnterRoom(Room target, bool created)
    {
        s_player.ID = target.NextActorId++;
        target.AddPlayer(s_player);
        s_room = target;
        SetState(ClientState.Joined);
        if (created)
        {
            SendCallback("OnCreatedRoom");
        }
        SendCallback("OnJoinedRoom");
        NetworkObject[] cached = target.Instantiations.ToArray();
        if (cached.Length > 0)
        {
            Answer(() =>
            {
                foreach (NetworkObject o in cached.Where(o => s_room == target && target.Instantiations.Contains(o)))
                {
                    Spawn(o);
                }
            });
        }
    }

    private static bool EnterOfflineRoom(string roomName, RoomOptions options)
    {
        if (s_room != null)
        {
            Debug.LogError("In offline mode you still have to leave a room to enter another.");
            return false;
        }
        s_room = new Room(roomName ?? "offline room", options);
        s_player.ID = s_room.NextActorId++;
        s_room.AddPlayer(s_player);
        SendCallback("OnCreatedRoom");
        SendCallback("OnJoinedRoom");
        return true;
    }

    /// <summary>The room is gone for this client: its networked objects are removed (PUN's auto clean-up), then OnLeftRoom.</summary>
    private static void LeftRoom()
    {
        DestroyInstantiated(o => true);
        s_room = null;
        s_player.ID = -1;
        SendCallback("OnLeftRoom");
    }

    /// <summary>The connection ends: by Disconnect, or by the server with a cause (OnConnectionFail first).</summary>
    internal static void Drop(DisconnectCause? cause)
    {
        if (s_state == ClientState.PeerCreated || s_state == ClientState.Disconnected)
        {
            return;
        }
        s_session++;
        bool wasInRoom = s_room != null;
        if (wasInRoom)
        {
            PhotonServer.Leave(s_room, s_player);
        }
        s_initialConnect = false;
        SetState(ClientState.Disconnected);
        if (cause.HasValue)
        {
            SendCallback("OnConnectionFail", cause.Value);
        }
        if (wasInRoom)
        {
            LeftRoom();
        }
        SendCallback("OnDisconnectedFromPhoton");
    }

    /// <summary>Another player left the joined room: its objects go, then OnMasterClientSwitched (if it was the master) and OnPhotonPlayerDisconnected.</summary>
    internal static void RemotePlayerLeft(PhotonPlayer other, bool masterSwitched)
    {
        DestroyInstantiated(o => o.OwnerId == other.ID);
        if (masterSwitched)
        {
            SendCallback("OnMasterClientSwitched", masterClient);
        }
        SendCallback("OnPhotonPlayerDisconnected", other);
    }

    private static void DestroyInstantiated(Func<NetworkObject, bool> which)
    {
        foreach (NetworkObject o in s_instantiated.Values.Where(which).ToArray())
        {
            s_instantiated.Remove(o.InstantiationId);
            UnityEngine.Object.Destroy(o.GameObject);
        }
    }

    internal static void ResetClient()
    {
        s_player = new PhotonPlayer(-1, "", true);
        s_room = null;
        s_state = ClientState.PeerCreated;
        s_masterState = ClientState.JoinedLobby;
        s_initialConnect = false;
        s_offline = false;
        s_session++;
        s_loadingFrom = null;
        s_views.Clear();
        s_instantiated.Clear();
        AuthValues = null;
        autoJoinLobby = true;
        logLevel = PhotonLogLevel.ErrorsOnly;
    }
}
