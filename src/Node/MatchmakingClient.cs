/*
 * Drives matchmaking over the shared socket connection. Entering sends an enter request; the
 * server answers with a join-match event naming a room; the client then joins, or
 * joins-or-creates, that room through the Photon connection manager. While a join is pending it
 * listens for Photon's joined and join-failed events. A failed join re-enters matchmaking as a
 * retry, and a reconnect does the same if a join was still pending.
 */
using Constants.Matchmaking;
using System;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using Snails;
using SocketIoEntities;
using UnityEngine;

namespace Node {
    public class MatchmakingClient {
        private bool _joining;
        private static float _matchingTimer = 0;
        public static MatchmakingClient Instance { get; private set; }

        public static void Init()
        {
            if(Instance == null)
                Instance = new MatchmakingClient();            
        }

        /// <summary>
        /// Sends a leave request only if an instance exists; Instance itself stays set afterwards.
        /// </summary>
        public static void UnInit()
        {
            if (Instance != null)
            {
                Instance._manager.SendEvent(EventNames.LeaveMatchmaking, new LeaveMatchmakingRequest());
            }
        }

        public MatchmakingClient()
        {
            _Init();
            // Subscribed for the lifetime of the instance, so every reconnect checks whether a
            // join was pending.
            APIConnectionManager.Instance.Reconnected += OnReconnected;
        }

        APIConnectionManager _manager { get { return APIConnectionManager.Instance; } }
        
        void _Init()
        {
            // Registered once per instance, so join-match events are handled even when no join is
            // pending.
            _manager.On(EventNames.JoinMatch, OnJoinMatch);
        }
        
        void OnReconnected()
        {
            if (_joining)
            {
                EnterMatchmaking(true);
            }
        }

        public void EnterMatchmaking(bool retry)
        {
            // Only a first entry subscribes here. On a retry, OnJoinMatch subscribes again when a
            // room is assigned.
            if (!retry)
            {
                ListenToRoomJoin();
            }

            // The r flag tells the server whether this is a retry.
            _manager.SendEvent(EventNames.EnterMatchmaking, new JoinMatchmakingRequest() { r = retry});
        }

        public void LeaveMatchmaking()
        {
            UnlistenToRoomJoin();
            _manager.SendEvent(EventNames.LeaveMatchmaking, new LeaveMatchmakingRequest());
        }

        void OnJoinMatch(Socket socket, Packet packet, object[] args)
        {
            ListenToRoomJoin();
            
            // The first event argument holds the response; its short fields r and c give the room
            // name and create flag.
            var result = APIConnectionManager.ConvertTo<JoinMatchResponse>(args[0]);

            // When shouldCreate is true, the room is joined or created with generated options;
            // otherwise a plain join is attempted.
            if (result.shouldCreate)
            {
                var options = MatchMakingManager.GenerateMatchRoomOptions(result.roomName,false);
                PhotonConnectionManager.Instance.JoinOrCreateRoom(result.roomName, options);
            } else
            {
                PhotonConnectionManager.Instance.JoinRoom(result.roomName);
            }
        }

        void OnJoinRoomFailed()
        {
            // Unsubscribes before retrying, which clears _joining; listeners return when the next
            // join-match event arrives.
            UnlistenToRoomJoin();
            
            // rejoin match making
            EnterMatchmaking(true);
        }

        void OnJoinedRoom(Room room)
        {
            UnlistenToRoomJoin();
        }

        private void ListenToRoomJoin()
        {
            // Removing first keeps one subscription when both the first entry and the assigned
            // match listen.
            UnlistenToRoomJoin();
            PhotonConnectionManager.Instance.PhotonJoinRoomFailed += OnJoinRoomFailed;
            PhotonConnectionManager.Instance.JoinedRoom += OnJoinedRoom;
            _joining = true;
        }

        private void UnlistenToRoomJoin()
        {
            PhotonConnectionManager.Instance.PhotonJoinRoomFailed -= OnJoinRoomFailed;
            PhotonConnectionManager.Instance.JoinedRoom -= OnJoinedRoom;
            _joining = false;
        }
    }

    [Serializable]
    public struct JoinMatchResponse
    {
        public string r;
        /// <summary>
        /// Readable aliases over the short serialized fields r and c.
        /// </summary>
        public string roomName { get { return r; } }
        public bool c;
        public bool shouldCreate { get { return c; } }
        public bool s;
        public string e;
    }
}
