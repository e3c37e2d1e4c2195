/*
 * Socket.IO event names the client sends or listens for, grouped by feature; each string must
 * match the server's event name exactly.
 */
namespace Constants
{
    public static class API
    {
        /// <summary>
        /// Socket.IO events of the API server: the reconnect ones are the socket's own.
        /// </summary>
        public static class EventNames
        {
            public const string Reconnect = "reconnect";
            public const string Reconnecting = "reconnecting";
            public const string ReconnectAttempt = "reconnect_attempt";
            public const string ReconnectFailed = "reconnect_failed";
            public const string LoggedIn = "LoggedIn";
            public const string LoginSession = "LoginSession";
        }
    }
}

namespace Constants.Matchmaking
{
    /// <summary>
    /// Matchmaking event names, kept in their own namespace apart from the API server's events.
    /// </summary>
    public static class EventNames
    {
        public const string EnterMatchmaking = "EnterMatchmaking";
        public const string LeaveMatchmaking = "LeaveMatchmaking";
        public const string JoinMatch = "JoinMatch";
    }
}
