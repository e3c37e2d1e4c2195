// Stand-in for BestHTTP's Socket.IO Packet and SocketIOEventTypes (the packet kinds the API connection uses).
namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes
    {
        Connect = 0,
        Disconnect = 1,
        Event = 2,
        Error = 4
    }

    public sealed class Packet
    {
        internal Packet(SocketIOEventTypes type, string eventName, string payload)
        {
            SocketIOEvent = type;
            EventName = eventName;
            Payload = payload;
        }

        public SocketIOEventTypes SocketIOEvent { get; private set; }
        public string EventName { get; private set; }
        /// <summary>The packet's JSON text as it came over the wire.</summary>
        public string Payload { get; private set; }
    }
}
