// Stand-in for BestHTTP's Socket.IO IJsonEncoder: turns a packet's argument list into JSON text and back.
using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
    public interface IJsonEncoder
    {
        List<object> Decode(string json);

        string Encode(List<object> obj);
    }
}
