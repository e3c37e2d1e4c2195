/*
 * Turns the API connection manager's socket events into typed chat events and keeps a player list
 * for each subscribed channel. Subscribe only sends a request. A channel's list is created when
 * the server's Subscribed reply succeeds, is then updated by join and leave events, and is dropped
 * on Unsubscribe or when the connection goes down. LoggedIn follows the connection state and gates
 * private messages, while the channel map gates public ones.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using Constants.Chat;
using SocketIoEntities;

namespace Node
{
    /// <summary>
    /// Chat on the API server's socket. The server relays a channel's messages to every subscriber,
    /// the sender included. Subscriptions end with the connection, so after a reconnect the channels
    /// must be subscribed again once Connected is raised.
    /// </summary>
    public class ChatClient : IChatClient
    {
        /// <summary>
        /// The shared connection; its Connected and Disconnected events drive LoggedIn and the
        /// channel map.
        /// </summary>
        private readonly APIConnectionManager _manager;
        /// <summary>
        /// A key exists only from a successful Subscribed reply until Unsubscribe or a disconnect,
        /// so the keys also serve as the set of subscriptions that PublishMessage checks.
        /// </summary>
        private readonly Dictionary<string, List<string>> _playersByChannel = new Dictionary<string, List<string>>();

        public event Action Connected;
        public event Action Disconnected;
        public event Action<string, bool> SubscribedToChannel;
        public event Action<ChatMessage[]> ReceivedPublicMessages;
        public event Action<ChatMessage> ReceivedPrivateMessage;
        public event Action<string, string> PlayerJoinedChannel;
        public event Action<string, string> PlayerLeftChannel;

        /// <summary>
        /// Every handler is registered here, so server events that arrive before any Subscribe call
        /// are already handled.
        /// </summary>
        public ChatClient(APIConnectionManager manager)
        {
            _manager = manager;
            _manager.Connected += OnConnected;
            _manager.Disconnected += OnDisconnected;
            _manager.On(EventNames.Subscribed, OnSubscribed);
            _manager.On(EventNames.PublicMessages, OnPublicMessages);
            _manager.On(EventNames.PrivateMessage, OnPrivateMessage);
            _manager.On(EventNames.PlayerJoinedChannel, OnPlayerJoinedChannel);
            _manager.On(EventNames.PlayerLeftChannel, OnPlayerLeftChannel);
        }

        /// <summary>
        /// This is a live view of the map's keys, so enumerating it while a reply, Unsubscribe or a
        /// disconnect changes the map throws.
        /// </summary>
        public IEnumerable<string> SubscribedChannels
        {
            get { return _playersByChannel.Keys; }
        }

        /// <summary>
        /// True from the session's login until the connection drops.
        /// </summary>
        public bool LoggedIn { get; private set; }

        /// <summary>
        /// Joins under the current user's gamer tag.
        /// </summary>
        public void Subscribe(string[] channels, int messagesToReceive)
        {
            // Nothing is stored yet; a channel counts as subscribed only once OnSubscribed
            // receives a success reply for it.
            _manager.SendEvent(EventNames.Subscribe, new SubscribeRequest
            {
                channels = channels,
                messagesToReceive = messagesToReceive,
                player = UserManager.CurrentUser.GamerTag
            });
        }

        public void Unsubscribe(string[] channels)
        {
            foreach (string channel in channels)
            {
                // Local removal happens at once, before the server answers, so PublishMessage
                // refuses these channels immediately; removing a channel that is not subscribed
                // does nothing.
                _playersByChannel.Remove(channel);
            }
            _manager.SendEvent(EventNames.Unsubscribe, new UnsubscribeRequest { channels = channels });
        }

        /// <summary>
        /// False when the channel is not subscribed: the server would refuse it.
        /// </summary>
        public bool PublishMessage(string channel, ChatMessage message)
        {
            if (!_playersByChannel.ContainsKey(channel))
            {
                return false;
            }
            _manager.SendEvent(EventNames.PublishMessage, new ChannelMessage { channel = channel, message = message });
            return true;
        }

        /// <summary>
        /// Sends to the player named by channel (chat name or PlayFab id); false while logged out.
        /// </summary>
        public bool SendPrivateMessage(string channel, ChatMessage message)
        {
            if (!LoggedIn)
            {
                return false;
            }
            _manager.SendEvent(EventNames.SendPrivateMessage, new ChannelMessage { channel = channel, message = message });
            return true;
        }

        public IList<string> PlayersInChannel(string channel)
        {
            List<string> players;
            // A subscribed channel returns its live list, so callers see later joins and leaves;
            // an unknown channel gets a fresh empty list that is not stored.
            return _playersByChannel.TryGetValue(channel, out players) ? players : new List<string>();
        }

        private void OnConnected()
        {
            // LoggedIn is set from the connection event itself, not from a separate login reply.
            LoggedIn = true;
            if (Connected != null)
            {
                Connected();
            }
        }

        private void OnDisconnected()
        {
            LoggedIn = false;
            // Clearing the map drops every subscription at once, so PublishMessage and
            // PlayersInChannel treat all channels as unsubscribed until they are subscribed again.
            _playersByChannel.Clear();
            if (Disconnected != null)
            {
                Disconnected();
            }
        }

        private void OnSubscribed(Socket socket, Packet packet, params object[] args)
        {
            // args[0] carries the payload, and ConvertTo maps it onto the typed response.
            SubscribedResponse response = APIConnectionManager.ConvertTo<SubscribedResponse>(args[0]);
            if (response.success)
            {
                // Assignment replaces any earlier list, so a repeated reply for a channel resets
                // it; a null player list becomes empty so that later joins can be added to it.
                _playersByChannel[response.channel] = response.players ?? new List<string>();
            }
            if (SubscribedToChannel != null)
            {
                // This is raised for refusals too, with success false, so listeners can report a
                // channel that was not joined.
                SubscribedToChannel(response.channel, response.success);
            }
        }

        private void OnPublicMessages(Socket socket, Packet packet, params object[] args)
        {
            ChannelMessages response = APIConnectionManager.ConvertTo<ChannelMessages>(args[0]);
            if (ReceivedPublicMessages != null)
            {
                ReceivedPublicMessages(response.messages);
            }
        }

        private void OnPrivateMessage(Socket socket, Packet packet, params object[] args)
        {
            ChannelMessage response = APIConnectionManager.ConvertTo<ChannelMessage>(args[0]);
            if (ReceivedPrivateMessage != null)
            {
                ReceivedPrivateMessage(response.message);
            }
        }

        private void OnPlayerJoinedChannel(Socket socket, Packet packet, params object[] args)
        {
            ChannelPlayer response = APIConnectionManager.ConvertTo<ChannelPlayer>(args[0]);
            List<string> players;
            // A join on a channel missing from the map changes no list but is still raised; the
            // Contains check stops a player already in the subscribed list from being added twice.
            if (_playersByChannel.TryGetValue(response.channel, out players) && !players.Contains(response.player))
            {
                players.Add(response.player);
            }
            if (PlayerJoinedChannel != null)
            {
                PlayerJoinedChannel(response.channel, response.player);
            }
        }

        private void OnPlayerLeftChannel(Socket socket, Packet packet, params object[] args)
        {
            ChannelPlayer response = APIConnectionManager.ConvertTo<ChannelPlayer>(args[0]);
            List<string> players;
            if (_playersByChannel.TryGetValue(response.channel, out players))
            {
                // List.Remove takes out the first match and does nothing when the name is absent.
                players.Remove(response.player);
            }
            if (PlayerLeftChannel != null)
            {
                PlayerLeftChannel(response.channel, response.player);
            }
        }
    }
}
