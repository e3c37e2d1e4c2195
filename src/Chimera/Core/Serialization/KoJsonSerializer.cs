/*
 * Wraps Json.NET behind IJsonSerializer, and all three methods share one settings object, so every
 * call uses the same contract resolver and converters. The resolver maps the Chimera attributes
 * onto Json.NET's property settings. The untyped-value converter turns JSON read into an
 * object-typed target into plain values or tokens, and wraps arrays as the Chimera JArray.
 */
using System;
using System.Reflection;
using Chimera.Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using MemberSerialization = Newtonsoft.Json.MemberSerialization;

namespace Chimera.Core.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize(object value);
        T Deserialize<T>(string json);
        object Deserialize(string json, Type type);
    }

    /// <summary>
    /// JSON through Json.NET, with the maker's own pieces: HashedStrings as plain strings, the
    /// Chimera JsonIgnore and JsonProperty attributes, and arrays read into an untyped value as a
    /// Chimera JArray.
    /// </summary>
    public class KoJsonSerializer : IJsonSerializer
    {
        /// <summary>
        /// Built once per serializer instance and reused by every call, both when writing and when
        /// reading.
        /// </summary>
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new ChimeraContractResolver(),
            Converters = { new HashedStringConverter(), new UntypedValueConverter() }
        };

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        public object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, _settings);
        }

        private class ChimeraContractResolver : DefaultContractResolver
        {
            protected override global::Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    // Ignored drops the member both when writing and when reading.
                    property.Ignored = true;
                }
                if (member.IsDefined(typeof(JsonPropertyAttribute), true))
                {
                    // Forces Json.NET to set the member on read where it would otherwise skip it,
                    // such as a property with a non-public setter.
                    property.Writable = true;
                }
                return property;
            }
        }

        private class UntypedValueConverter : global::Newtonsoft.Json.JsonConverter
        {
            /// <summary>
            /// Returning false leaves writing to Json.NET's default handling, so WriteJson is never
            /// reached.
            /// </summary>
            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                // Only members or items declared as object come here; typed targets deserialize as
                // usual.
                return objectType == typeof(object);
            }

            public override object ReadJson(global::Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, global::Newtonsoft.Json.JsonSerializer serializer)
            {
                // Reads the whole current value, of whatever kind, including any nested content.
                JToken token = JToken.ReadFrom(reader);
                if (token is global::Newtonsoft.Json.Linq.JArray array)
                {
                    return new Chimera.Newtonsoft.Json.Linq.JArray(array);
                }
                // Scalars come back as their plain value (5 as a long, "a" as a string, null as
                // null); objects stay JObject tokens.
                return token is JValue value ? value.Value : token;
            }

            public override void WriteJson(global::Newtonsoft.Json.JsonWriter writer, object value, global::Newtonsoft.Json.JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
