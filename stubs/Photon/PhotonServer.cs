// Stand-in for the Photon Cloud room server: in-process, answering the client on later frames; tests and the example drive other players through it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public static class PhotonServer
{
    /// <summary>Something the local client sent to the room: an RPC, an Instantiate, a Destroy, a DestroyAll or a CloseConnection.</summary>
    public sealed class SentMessage
    {
        internal SentMessage(string kind, int viewId, string name, PhotonTargets? target, PhotonPlayer targetPlayer, object[] parameters)
        {
            Kind = kind;
            ViewId = viewId;
            Name = name;
            Target = target;
            TargetPlayer = targetPlayer;
            Parameters = parameters ?? new object[0];
        }

        /// <summary>"RPC", "Instantiate", "Destroy", "DestroyAll" or "CloseConnection".</summary>
        public string Kind { get; private set; }

        /// <summary>The RPC's view, or the object's first view id (its instantiation id).</summary>
        public int ViewId { get; private set; }

        /// <summary>The RPC's method or the instantiated prefab.</summary>
        public string Name { get; private set; }

        public PhotonTargets? Target { get; private set; }

        public PhotonPlayer TargetPlayer { get; private set; }

        /// <summary>The RPC's arguments or the instantiation data.</summary>
        public object[] Parameters { get; private set; }

        public override string ToString()
        {
            string to = TargetPlayer != null ? " to " + TargetPlayer : Target != null ? " to " + Target : "";
            return Kind + " " + Name + " view " + ViewId + to;
        }
    }

    private sealed class PhotonHandler : MonoBehaviour
    {
        private void Update()
        {
            Tick();
        }
    }

    private const float SerializeInterval = 0.1f;
    internal static readonly List<Room> RoomList = new List<Room>();
    private static readonly List<SentMessage> s_sent = new List<SentMessage>();
    private static readonly Dictionary<int, object[]> s_serialized = new Dictionary<int, object[]>();
    private static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();
    private static GameObject s_handler;
    private static float s_nextSerialize;

    /// <summary>The rooms on the server, the local client's included.</summary>
    public static Room[] Rooms
    {
        get { return RoomList.ToArray(); }
    }

    public static SentMessage[] Sent
    {
        get { return s_sent.ToArray(); }
    }

    /// <summary>What the local client's view last wrote in OnPhotonSerializeView (written ten times a second while others are in the room).</summary>
    public static object[] LastSerialized(int viewId)
    {
        object[] data;
        return s_serialized.TryGetValue(viewId, out data) ? data : null;
    }

    /// <summary>A fresh server and client: no rooms, nothing pending, disconnected, online, and an empty chat server.</summary>
    public static void Reset()
    {
        s_pending.Clear();
        RoomList.Clear();
        s_sent.Clear();
        s_serialized.Clear();
        s_nextSerialize = 0f;
        if (s_handler != null)
        {
            UnityEngine.Object.DestroyImmediate(s_handler);
        }
        s_handler = null;
        PhotonNetwork.ResetClient();
        ChatClient.ResetServer();
    }

    /// <summary>Opens a room on the server at once (for others to be added to, or for the lobby's list).</summary>
    public static Room CreateRoom(string roomName, RoomOptions options = null)
    {
        Room room = NewRoom(roomName, options);
        if (room == null)
        {
            throw new InvalidOperationException("A room named " + roomName + " already exists.");
        }
        return room;
    }

    /// <summary>Another player joins a room (by default the local client's); the local client hears of it on a later frame.</summary>
    public static PhotonPlayer AddPlayer(string nickName, Hashtable customProperties = null, string roomName = null, string userId = null)
    {
        Room room = roomName == null ? PhotonNetwork.room : FindRoom(roomName);
        if (room == null || !RoomList.Contains(room))
        {
            throw new InvalidOperationException(roomName == null ? "The local client is in no online room." : "There is no room named " + roomName + ".");
        }
        if (room.IsFull)
        {
            throw new InvalidOperationException("Room " + room.Name + " is full.");
        }
        var player = new PhotonPlayer(room.NextActorId++, nickName, false) { ServerRoom = room, UserId = room.PublishUserId ? userId : null };
        player.CustomProperties.MergeChanges(Hashtable.StringKeys(customProperties));
        Post(() =>
        {
            if (!RoomList.Contains(room))
            {
                RoomList.Add(room);
            }
            room.AddPlayer(player);
            if (room == PhotonNetwork.room)
            {
                PhotonNetwork.SendCallback("OnPhotonPlayerConnected", player);
            }
        });
        return player;
    }

    /// <summary>A player the server added leaves its room: its objects go and the master client switches if it was the master.</summary>
    public static void RemovePlayer(PhotonPlayer player)
    {
        CheckRemote(player);
        Post(() => Leave(player.ServerRoom, player));
    }

    public static void SetPlayerProperties(PhotonPlayer player, Hashtable properties)
    {
        CheckRemote(player);
        Post(() =>
        {
            Hashtable changes = Hashtable.StringKeys(properties);
            player.CustomProperties.MergeChanges(changes);
            if (player.ServerRoom != null && player.ServerRoom == PhotonNetwork.room)
            {
                PhotonNetwork.SendCallback("OnPhotonPlayerPropertiesChanged", player, changes);
            }
        });
    }

    /// <summary>Another player changes a room's properties (by default the local client's room).</summary>
    public static void SetRoomProperties(Hashtable properties, string roomName = null)
    {
        Room room = roomName == null ? PhotonNetwork.room : FindRoom(roomName);
        if (room == null)
        {
            throw new InvalidOperationException("There is no such room.");
        }
        Post(() => room.SetCustomProperties(properties));
    }

    /// <summary>Another player's RPC reaching the local client (sent to it, to All or to the master).</summary>
    public static void SendRpc(PhotonPlayer sender, int viewId, string methodName, params object[] parameters)
    {
        CheckRemote(sender);
        Post(() =>
        {
            if (sender.ServerRoom != null && sender.ServerRoom == PhotonNetwork.room)
            {
                PhotonNetwork.ExecuteRpc(viewId, methodName, (parameters ?? new object[0]).Select(PhotonPeer.OverTheWire).ToArray(), sender);
            }
        });
    }

    /// <summary>Another player's view update reaching the local client: its observed components read the values in order.</summary>
    public static void SendSerializedView(PhotonPlayer sender, int viewId, params object[] data)
    {
        CheckRemote(sender);
        Post(() =>
        {
            if (sender.ServerRoom != null && sender.ServerRoom == PhotonNetwork.room)
            {
                PhotonNetwork.ReadViewUpdate(viewId, data ?? new object[0], sender);
            }
        });
    }

    /// <summary>Another player's PhotonNetwork.Instantiate; answers the instantiation id (the object's first view id).</summary>
    public static int Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
    {
        CheckRemote(owner);
        Room room = owner.ServerRoom;
        if (room == null)
        {
            throw new InvalidOperationException(owner + " is in no room.");
        }
        PhotonNetwork.NetworkObject created = PhotonNetwork.NewNetworkObject(room, owner.ID, prefabName, position, rotation,
            PhotonNetwork.CountViewsOrThrow(prefabName), data);
        Post(() =>
        {
            if (owner.ServerRoom != room)
            {
                return;
            }
            room.Instantiations.Add(created);
            if (room == PhotonNetwork.room)
            {
                PhotonNetwork.Spawn(created);
            }
        });
        return created.InstantiationId;
    }

    /// <summary>The server drops the local client's connection: OnConnectionFail(cause), OnLeftRoom if in one, OnDisconnectedFromPhoton.</summary>
    public static void Disconnect(DisconnectCause cause)
    {
        Post(() => PhotonNetwork.Drop(cause));
    }

    internal static Room FindRoom(string roomName)
    {
        return RoomList.FirstOrDefault(r => r.Name == roomName);
    }

    /// <summary>A new room (a name is made up when none is given), or null when the name is taken.</summary>
    internal static Room NewRoom(string roomName, RoomOptions options)
    {
        if (roomName != null && FindRoom(roomName) != null)
        {
            return null;
        }
        var room = new Room(roomName ?? Guid.NewGuid().ToString(), options);
        RoomList.Add(room);
        return room;
    }

    /// <summary>A player leaves a room; an empty room closes. The local client hears of another's leaving.</summary>
    internal static void Leave(Room room, PhotonPlayer player)
    {
        if (room == null || !room.Players.Contains(player))
        {
            return;
        }
        bool masterSwitched = room.RemovePlayer(player);
        if (room.PlayerCount == 0)
        {
            RoomList.Remove(room);
        }
        if (player.IsLocal)
        {
            return;
        }
        player.ServerRoom = null;
        if (room == PhotonNetwork.room)
        {
            PhotonNetwork.RemotePlayerLeft(player, masterSwitched);
        }
    }

    internal static void Record(SentMessage message)
    {
        s_sent.Add(message);
    }

    internal static void StoreSerialized(int viewId, object[] data)
    {
        s_serialized[viewId] = data;
    }

    /// <summary>Runs on a later frame (from the hidden handler's Update).</summary>
    internal static void Post(Action action)
    {
        if (s_handler == null)
        {
            s_handler = new GameObject("PhotonMono");
            s_handler.hideFlags = HideFlags.HideInHierarchy;
            s_handler.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(s_handler);
        }
        s_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    private static void Tick()
    {
        int frame = Time.frameCount;
        int i = 0;
        while (i < s_pending.Count && !PhotonNetwork.IsLoadingLevel)
        {
            if (s_pending[i].Key >= frame)
            {
                i++;
                continue;
            }
            Action action = s_pending[i].Value;
            s_pending.RemoveAt(i);
            action();
        }
        if (Time.time >= s_nextSerialize || Time.time + SerializeInterval < s_nextSerialize)
        {
            s_nextSerialize = Time.time + SerializeInterval;
            PhotonNetwork.RunViewUpdate();
        }
    }

    private static void CheckRemote(PhotonPlayer player)
    {
        if (player == null || player.IsLocal)
        {
            throw new ArgumentException("Only a player added by PhotonServer.AddPlayer can do this.");
        }
    }
}
