// Stand-in for BestHTTP's Socket.IO SocketOptions (connection and reconnection settings).
using System;

namespace BestHTTP.SocketIO
{
    public sealed class SocketOptions
    {
        public bool Reconnection { get; set; } = true;
        public int ReconnectionAttempts { get; set; } = int.MaxValue;
        /// <summary>Wait before the first retry; each later retry waits one more step, up to ReconnectionDelayMax.</summary>
        public TimeSpan ReconnectionDelay { get; set; } = TimeSpan.FromSeconds(1);
        public TimeSpan ReconnectionDelayMax { get; set; } = TimeSpan.FromSeconds(5);
        /// <summary>When set, the SocketManager opens its connection as it is made.</summary>
        public bool AutoConnect { get; set; } = true;
    }
}
