// Stand-in for Photon Chat's ChatClient, IChatClientListener and ChatState, against an in-process chat server shared by every ChatClient.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Only the states this stub passes through; Photon Chat's own ChatState also has name-server
    /// and authentication states, which this stub never enters.
    /// </summary>
    public enum ChatState
    {
        Uninitialized,
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        Disconnecting,
        Disconnected
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);

        void OnDisconnected();

        void OnConnected();

        void OnChatStateChange(ChatState state);

        void OnGetMessages(string channelName, string[] senders, object[] messages);

        void OnPrivateMessage(string sender, object message, string channelName);

        void OnSubscribed(string[] channels, bool[] results);

        void OnUnsubscribed(string[] channels);

        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class AuthenticationValues
    {
        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }

    public class ChatClient
    {
        private const int HistoryLength = 100;
        /// <summary>
        /// The whole chat server is these static collections inside this process, shared by every
        /// ChatClient and emptied by ResetServer, whereas Photon Chat's client reaches Photon's
        /// chat servers over the network.
        /// </summary>
        private static readonly List<ChatClient> s_online = new List<ChatClient>();
        private static readonly Dictionary<string, List<KeyValuePair<string, object>>> s_channels = new Dictionary<string, List<KeyValuePair<string, object>>>();
        private readonly IChatClientListener _listener;
        private readonly HashSet<string> _subscribed = new HashSet<string>();
        private readonly List<KeyValuePair<int, Action>> _inbox = new List<KeyValuePair<int, Action>>();

        public ChatClient(IChatClientListener listener)
        {
            _listener = listener;
        }

        public ChatState State { get; private set; }

        public string UserId { get; private set; }

        public bool CanChat
        {
            get { return State == ChatState.ConnectedToFrontEnd; }
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                _listener.DebugReturn(DebugLevel.WARNING, "Connect() called while not disconnected. State: " + State);
                return false;
            }
            if (authValues == null || string.IsNullOrEmpty(authValues.UserId))
            {
                _listener.DebugReturn(DebugLevel.ERROR, "Connect failed: no UserId specified in authentication values.");
                return false;
            }
            UserId = authValues.UserId;
            SetState(ChatState.ConnectingToFrontEnd);
            // The connection completes on a later frame with no network or authentication step,
            // whereas Photon Chat's client first goes through the name server before reaching the
            // front end.
            Deliver(() =>
            {
                if (State != ChatState.ConnectingToFrontEnd)
                {
                    return;
                }
                s_online.Add(this);
                State = ChatState.ConnectedToFrontEnd;
                _listener.OnChatStateChange(State);
                _listener.OnConnected();
            });
            return true;
        }

        /// <summary>Calls the listener for everything the server sent before this frame; call it every frame.</summary>
        public void Service()
        {
            int frame = Time.frameCount;
            for (int i = 0; i < _inbox.Count;)
            {
                if (_inbox[i].Key >= frame)
                {
                    i++;
                    continue;
                }
                Action action = _inbox[i].Value;
                _inbox.RemoveAt(i);
                action();
            }
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting)
            {
                return;
            }
            s_online.Remove(this);
            _subscribed.Clear();
            SetState(ChatState.Disconnecting);
            Deliver(() =>
            {
                State = ChatState.Disconnected;
                _listener.OnChatStateChange(State);
                _listener.OnDisconnected();
            });
        }

        /// <summary>Subscribes; the listener gets OnSubscribed, then up to messagesFromHistory earlier messages per channel (-1: all kept).</summary>
        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CheckCanChat("Subscribe") || channels == null || channels.Length == 0)
            {
                return false;
            }
            var history = new Dictionary<string, KeyValuePair<string, object>[]>();
            foreach (string channel in channels)
            {
                _subscribed.Add(channel);
                List<KeyValuePair<string, object>> kept = Channel(channel);
                int count = messagesFromHistory < 0 ? kept.Count : Math.Min(messagesFromHistory, kept.Count);
                history[channel] = kept.Skip(kept.Count - count).ToArray();
            }
            Deliver(() =>
            {
                // Every channel is reported as subscribed, whatever its name; in Photon Chat these
                // results come from the server's answer.
                _listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
                foreach (KeyValuePair<string, KeyValuePair<string, object>[]> pair in history.Where(h => h.Value.Length > 0))
                {
                    _listener.OnGetMessages(pair.Key, pair.Value.Select(m => m.Key).ToArray(), pair.Value.Select(m => m.Value).ToArray());
                }
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CheckCanChat("Unsubscribe") || channels == null)
            {
                return false;
            }
            _subscribed.ExceptWith(channels);
            Deliver(() => _listener.OnUnsubscribed(channels));
            return true;
        }

        /// <summary>Sends the message to everyone subscribed to the channel (the sender too); a registered type goes through its serializer.</summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!CheckCanChat("PublishMessage"))
            {
                return false;
            }
            if (!_subscribed.Contains(channelName))
            {
                _listener.DebugReturn(DebugLevel.ERROR, "PublishMessage failed: not subscribed to channel " + channelName);
                return false;
            }
            List<KeyValuePair<string, object>> kept = Channel(channelName);
            kept.Add(new KeyValuePair<string, object>(UserId, message));
            if (kept.Count > HistoryLength)
            {
                kept.RemoveAt(0);
            }
            string sender = UserId;
            foreach (ChatClient client in s_online.Where(c => c._subscribed.Contains(channelName)).ToArray())
            {
                object received = PhotonPeer.OverTheWire(message);
                client.Deliver(() => client._listener.OnGetMessages(channelName, new[] { sender }, new[] { received }));
            }
            return true;
        }

        /// <summary>Sends the message to the clients of that user id and back to the sender, on the channel "sender:target".</summary>
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CheckCanChat("SendPrivateMessage") || string.IsNullOrEmpty(target))
            {
                return false;
            }
            string sender = UserId;
            string channelName = sender + ":" + target;
            foreach (ChatClient client in s_online.Where(c => c.UserId == target || c == this).ToArray())
            {
                object received = PhotonPeer.OverTheWire(message);
                client.Deliver(() => client._listener.OnPrivateMessage(sender, received, channelName));
            }
            return true;
        }

        internal static void ResetServer()
        {
            s_online.Clear();
            s_channels.Clear();
        }

        private static List<KeyValuePair<string, object>> Channel(string name)
        {
            List<KeyValuePair<string, object>> kept;
            if (!s_channels.TryGetValue(name, out kept))
            {
                kept = new List<KeyValuePair<string, object>>();
                s_channels[name] = kept;
            }
            return kept;
        }

        private bool CheckCanChat(string operation)
        {
            if (CanChat)
            {
                return true;
            }
            _listener.DebugReturn(DebugLevel.ERROR, operation + " called while not connected to front end server.");
            return false;
        }

        private void SetState(ChatState state)
        {
            State = state;
            Deliver(() => _listener.OnChatStateChange(state));
        }

        private void Deliver(Action action)
        {
            // Each callback is stamped with the current frame, so Service runs it no earlier than
            // the next frame; in Photon Chat, callbacks wait on replies from the server instead.
            _inbox.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }
    }
}
