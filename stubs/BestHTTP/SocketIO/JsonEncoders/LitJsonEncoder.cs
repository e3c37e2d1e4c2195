// Stand-in for BestHTTP's LitJsonEncoder: Socket.IO payloads through LitJson (objects decode to Dictionary<string, object>, arrays to List<object>).
using System.Collections.Generic;
using LitJson;

namespace BestHTTP.SocketIO.JsonEncoders
{
    public sealed class LitJsonEncoder : IJsonEncoder
    {
        public List<object> Decode(string json)
        {
            object value = ToPlain(JsonMapper.ToObject(json));
            return value as List<object> ?? new List<object> { value };
        }

        public string Encode(List<object> obj)
        {
            var writer = new JsonWriter();
            JsonMapper.ToJson(obj, writer);
            return writer.ToString();
        }

        private static object ToPlain(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            if (data.IsObject)
            {
                var dictionary = new Dictionary<string, object>();
                foreach (string key in data.Keys)
                {
                    dictionary[key] = ToPlain(data[key]);
                }
                return dictionary;
            }
            if (data.IsArray)
            {
                var list = new List<object>();
                for (int i = 0; i < data.Count; i++)
                {
                    list.Add(ToPlain(data[i]));
                }
                return list;
            }
            if (data.IsString)
            {
                return (string)data;
            }
            if (data.IsBoolean)
            {
                return (bool)data;
            }
            if (data.IsInt)
            {
                return (int)data;
            }
            if (data.IsLong)
            {
                return (long)data;
            }
            return data.IsDouble ? (object)(double)data : null;
        }
    }
}
