// Stand-in for the game's API server (its Socket.IO service): an in-process server that the SocketManager stand-in talks to in JSON text.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO.Server
{
    /// <summary>
    /// Answers the events the game emits: "LoginSession" {SessionTicket} → "LoggedIn"; chat "Subscribe" {channels,
    /// messagesToReceive, player} → "Subscribed" {channel, success, players} (+ "PublicMessages" history),
    /// "Unsubscribe" {channels}, "PublishMessage" {channel, message} → "PublicMessages" {channel, messages} to every
    /// subscriber, "SendPrivateMessage" {channel: player, message} → "PrivateMessage" {channel, message}, with
    /// "PlayerJoinedChannel"/"PlayerLeftChannel" {channel, player}; "EnterMatchmaking" {r} → "JoinMatch" {r: room,
    /// c: create, s, e}, "LeaveMatchmaking". Anything but the login needs a logged-in connection.
    /// </summary>
    public static class ApiServer
    {
        public const int MatchSize = 8;
        private const int HistorySize = 100;
        private static readonly List<Connection> s_connections = new List<Connection>();
        private static readonly List<ReceivedEvent> s_received = new List<ReceivedEvent>();
        private static readonly Dictionary<string, List<JToken>> s_history = new Dictionary<string, List<JToken>>();
        private static readonly Dictionary<string, List<Connection>> s_matchRooms = new Dictionary<string, List<Connection>>();
        private static string s_openMatchRoom;
        private static int s_matchRoomCount;
        private static int s_nextConnectionId;

        /// <summary>While set, connection attempts are refused (the client gets an error and retries).</summary>
        public static bool RefuseConnections { get; set; }

        /// <summary>Every event the server has received, in order.</summary>
        public static IReadOnlyList<ReceivedEvent> Received
        {
            get { return s_received; }
        }

        /// <summary>A fresh server: no connections, channels, matches or records; open SocketManagers are closed without events.</summary>
        public static void Reset()
        {
            foreach (SocketManager manager in SocketManager.Live.ToArray())
            {
                manager.Detach();
            }
            s_connections.Clear();
            s_received.Clear();
            s_history.Clear();
            s_matchRooms.Clear();
            s_openMatchRoom = null;
            s_matchRoomCount = 0;
            s_nextConnectionId = 0;
            RefuseConnections = false;
        }

        /// <summary>Sends an event to every connected client (delivered on their next frame).</summary>
        public static void Emit(string eventName, params object[] args)
        {
            JToken[] tokens = (args ?? new object[0]).Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a)).ToArray();
            foreach (Connection connection in s_connections.ToArray())
            {
                Send(connection, eventName, tokens);
            }
        }

        /// <summary>Publishes a chat message on a channel as another user would: kept in its history and relayed to every subscriber.</summary>
        public static void PublishMessage(string channel, object message)
        {
            Publish(channel, JToken.FromObject(message));
        }

        /// <summary>Cuts every open connection, as a server restart or network loss would; clients reconnect by their options.</summary>
        public static void DropConnections()
        {
            foreach (Connection connection in s_connections.ToArray())
            {
                Disconnect(connection);
            }
        }

        internal static Connection Connect(out string error)
        {
            if (RefuseConnections)
            {
                error = "Connection refused by the API server.";
                return null;
            }
            error = null;
            var connection = new Connection(++s_nextConnectionId);
            s_connections.Add(connection);
            connection.Inbox.Enqueue(SocketManager.MessagePrefix + (int)SocketIOEventTypes.Connect);
            return connection;
        }

        /// <summary>Takes one packet of wire text from a client ("42[name, args...]" or "41").</summary>
        internal static void Receive(Connection connection, string text)
        {
            if (connection.Closed)
            {
                return;
            }
            var type = (SocketIOEventTypes)(text[1] - '0');
            if (type == SocketIOEventTypes.Disconnect)
            {
                Disconnect(connection);
                return;
            }
            JArray items = JArray.Parse(text.Substring(2));
            var eventName = (string)items[0];
            items.RemoveAt(0);
            s_received.Add(new ReceivedEvent(connection.Id, connection.PlayerId, eventName, items));
            JObject body = items.FirstOrDefault() as JObject ?? new JObject();
            if (eventName == "LoginSession")
            {
                Login(connection, (string)body["SessionTicket"]);
                return;
            }
            if (connection.PlayerId == null)
            {
                SendError(connection, "Not logged in: send LoginSession first.");
                return;
            }
            switch (eventName)
            {
                case "Subscribe":
                    Subscribe(connection, Names(body["channels"]), (int?)body["messagesToReceive"] ?? 0, (string)body["player"]);
                    break;
                case "Unsubscribe":
                    Names(body["channels"]).ForEach(channel => Leave(connection, channel));
                    break;
                case "PublishMessage":
                    var channel = (string)body["channel"];
                    if (connection.Channels.Contains(channel))
                    {
                        Publish(channel, body["message"]);
                    }
                    else
                    {
                        SendError(connection, "Not subscribed to channel " + channel + ".");
                    }
                    break;
                case "SendPrivateMessage":
                    SendPrivate(connection, (string)body["channel"], body["message"]);
                    break;
                case "EnterMatchmaking":
                    EnterMatchmaking(connection, (bool?)body["r"] ?? false);
                    break;
                case "LeaveMatchmaking":
                    LeaveMatch(connection);
                    break;
            }
        }

        private static void Login(Connection connection, string ticket)
        {
            if (string.IsNullOrEmpty(ticket))
            {
                SendError(connection, "Invalid session ticket.");
                return;
            }
            // A PlayFab session ticket starts with the player's PlayFab id.
            connection.PlayerId = ticket.Split('-')[0];
            connection.PlayerName = connection.PlayerName ?? connection.PlayerId;
            Send(connection, "LoggedIn");
        }

        private static void Subscribe(Connection connection, List<string> channels, int messagesToReceive, string player)
        {
            if (!string.IsNullOrEmpty(player))
            {
                connection.PlayerName = player;
            }
            foreach (string channel in channels)
            {
                if (string.IsNullOrEmpty(channel))
                {
                    Send(connection, "Subscribed", new JObject { ["channel"] = channel, ["success"] = false });
                    continue;
                }
                if (!connection.Channels.Contains(channel))
                {
                    foreach (Connection other in Subscribers(channel))
                    {
                        Send(other, "PlayerJoinedChannel", new JObject { ["channel"] = channel, ["player"] = connection.PlayerName });
                    }
                    connection.Channels.Add(channel);
                }
                var players = new JArray(Subscribers(channel).Select(c => c.PlayerName).Distinct());
                Send(connection, "Subscribed", new JObject { ["channel"] = channel, ["success"] = true, ["players"] = players });
                List<JToken> history = s_history.TryGetValue(channel, out List<JToken> kept) ? kept : new List<JToken>();
                if (messagesToReceive > 0 && history.Count > 0)
                {
                    var messages = new JArray(history.Skip(Math.Max(0, history.Count - messagesToReceive)));
                    Send(connection, "PublicMessages", new JObject { ["channel"] = channel, ["messages"] = messages });
                }
            }
        }

        private static void Leave(Connection connection, string channel)
        {
            if (connection.Channels.Remove(channel))
            {
                foreach (Connection other in Subscribers(channel))
                {
                    Send(other, "PlayerLeftChannel", new JObject { ["channel"] = channel, ["player"] = connection.PlayerName });
                }
            }
        }

        private static void Publish(string channel, JToken message)
        {
            if (!s_history.TryGetValue(channel, out List<JToken> history))
            {
                s_history[channel] = history = new List<JToken>();
            }
            history.Add(message);
            if (history.Count > HistorySize)
            {
                history.RemoveAt(0);
            }
            foreach (Connection subscriber in Subscribers(channel))
            {
                Send(subscriber, "PublicMessages", new JObject { ["channel"] = channel, ["messages"] = new JArray(message) });
            }
        }

        /// <summary>Delivers to the named player (chat name or PlayFab id) and, as Photon Chat does, back to the sender.</summary>
        private static void SendPrivate(Connection sender, string target, JToken message)
        {
            List<Connection> targets = s_connections.Where(c => c.PlayerId != null && (c.PlayerName == target || c.PlayerId == target)).ToList();
            if (targets.Count == 0)
            {
                SendError(sender, "Player " + target + " is not online.");
                return;
            }
            foreach (Connection connection in targets.Union(new[] { sender }))
            {
                Send(connection, "PrivateMessage", new JObject { ["channel"] = target, ["message"] = message });
            }
        }

        /// <summary>
        /// Fills one match room at a time, up to MatchSize: its first player creates it (c), the others join it. A retry
        /// (r, the Photon join failed) gets the same room once more with c set (join or create); a second retry moves on.
        /// </summary>
        private static void EnterMatchmaking(Connection connection, bool retry)
        {
            string failedRoom = connection.MatchRoom;
            bool create;
            if (retry && failedRoom != null && !connection.RetriedMatchRoom)
            {
                connection.RetriedMatchRoom = true;
                create = true;
            }
            else
            {
                LeaveMatch(connection);
                if (s_openMatchRoom == null || s_openMatchRoom == failedRoom || s_matchRooms[s_openMatchRoom].Count >= MatchSize)
                {
                    if (s_openMatchRoom != null && s_matchRooms[s_openMatchRoom].Count == 0)
                    {
                        s_matchRooms.Remove(s_openMatchRoom);
                    }
                    s_openMatchRoom = "Match" + ++s_matchRoomCount + Guid.NewGuid().ToString().ToUpperInvariant();
                    s_matchRooms[s_openMatchRoom] = new List<Connection>();
                }
                create = retry || s_matchRooms[s_openMatchRoom].Count == 0;
                s_matchRooms[s_openMatchRoom].Add(connection);
                connection.MatchRoom = s_openMatchRoom;
            }
            Send(connection, "JoinMatch", new JObject { ["r"] = connection.MatchRoom, ["c"] = create, ["s"] = true, ["e"] = null });
        }

        private static void LeaveMatch(Connection connection)
        {
            string room = connection.MatchRoom;
            connection.MatchRoom = null;
            connection.RetriedMatchRoom = false;
            if (room != null && s_matchRooms.TryGetValue(room, out List<Connection> members) && members.Remove(connection) && members.Count == 0 && room != s_openMatchRoom)
            {
                s_matchRooms.Remove(room);
            }
        }

        private static void Disconnect(Connection connection)
        {
            connection.Channels.ToList().ForEach(channel => Leave(connection, channel));
            LeaveMatch(connection);
            s_connections.Remove(connection);
            connection.Closed = true;
        }

        private static IEnumerable<Connection> Subscribers(string channel)
        {
            return s_connections.Where(c => c.Channels.Contains(channel)).ToArray();
        }

        private static List<string> Names(JToken token)
        {
            return token == null ? new List<string>() : token.Type == JTokenType.Array ? token.Values<string>().ToList() : new List<string> { (string)token };
        }

        private static void Send(Connection connection, string eventName, params JToken[] args)
        {
            var items = new JArray(eventName);
            foreach (JToken arg in args)
            {
                items.Add(arg);
            }
            connection.Inbox.Enqueue(SocketManager.MessagePrefix + (int)SocketIOEventTypes.Event + items.ToString(Formatting.None));
        }

        private static void SendError(Connection connection, string message)
        {
            connection.Inbox.Enqueue(SocketManager.MessagePrefix + (int)SocketIOEventTypes.Error + JsonConvert.SerializeObject(message));
        }

        /// <summary>One client's connection as the server holds it; Inbox is what the client reads on its next frame.</summary>
        internal sealed class Connection
        {
            internal readonly int Id;
            internal readonly Queue<string> Inbox = new Queue<string>();
            internal readonly List<string> Channels = new List<string>();
            internal bool Closed;
            internal string PlayerId;
            internal string PlayerName;
            internal string MatchRoom;
            internal bool RetriedMatchRoom;

            internal Connection(int id)
            {
                Id = id;
            }
        }
    }

    /// <summary>An event as the API server received it: the client's connection id, its logged-in player and the decoded arguments.</summary>
    public sealed class ReceivedEvent
    {
        internal ReceivedEvent(int connectionId, string playerId, string eventName, JArray args)
        {
            ConnectionId = connectionId;
            PlayerId = playerId;
            EventName = eventName;
            Args = args;
        }

        public int ConnectionId { get; private set; }
        public string PlayerId { get; private set; }
        public string EventName { get; private set; }
        public JArray Args { get; private set; }
    }
}
