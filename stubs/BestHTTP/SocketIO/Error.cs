// Stand-in for BestHTTP's Socket.IO Error and SocketIOErrors (the argument of the "error" event).
namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors
    {
        Internal = 4,
        User = 5,
        Custom = 6
    }

    public sealed class Error
    {
        public Error(SocketIOErrors code, string msg)
        {
            Code = code;
            Message = msg;
        }

        public SocketIOErrors Code { get; private set; }
        public string Message { get; private set; }
    }
}
