using System;

namespace Chimera.Newtonsoft.Json
{
    /// <summary>
    /// The maker's vendored Json.NET converter: a subclass works on the Chimera reader and writer, and
    /// the Newtonsoft.Json package calls it through the overrides below.
    /// </summary>
    public abstract class JsonConverter : global::Newtonsoft.Json.JsonConverter
    {
        public abstract void WriteJson(JsonWriter writer, object value, JsonSerializer serializer);

        public abstract object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);

        public sealed override void WriteJson(global::Newtonsoft.Json.JsonWriter writer, object value, global::Newtonsoft.Json.JsonSerializer serializer)
        {
            WriteJson(new JsonWriter(writer), value, new JsonSerializer());
        }

        public sealed override object ReadJson(global::Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, global::Newtonsoft.Json.JsonSerializer serializer)
        {
            return ReadJson(new JsonReader(reader), objectType, existingValue, new JsonSerializer());
        }
    }
}
