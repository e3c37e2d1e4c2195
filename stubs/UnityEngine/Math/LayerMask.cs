// Stand-in for UnityEngine's LayerMask (the members the game's scripts call).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bit mask of the 32 layers. The layer table holds Unity's built-in names at 0..5; any other
    /// name asked for takes the next free slot from 8 upward, so names stay stable within a run.
    /// In JSON a mask is an int, {"value": int}, or an array of layer names.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(LayerMaskJsonConverter))]
    public struct LayerMask
    {
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly string[] s_Layers = new string[32];
        private static readonly object s_Lock = new object();

        private int m_Mask;

        static LayerMask()
        {
            Array.Copy(s_Names, s_Layers, s_Names.Length);
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer's index; an unknown name is given the next free slot from 8. -1 for an empty name or a full table.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Lock)
            {
                int index = Array.IndexOf(s_Layers, layerName);
                if (index >= 0)
                {
                    return index;
                }
                // Unity's NameToLayer never adds a name: a layer the project does not define gives
                // -1 there, whereas this loop claims the first empty slot from 8 to 31.
                for (int i = 8; i < 32; i++)
                {
                    if (string.IsNullOrEmpty(s_Layers[i]))
                    {
                        s_Layers[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return "";
            }
            lock (s_Lock)
            {
                return s_Layers[layer] ?? "";
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                // NameToLayer here registers unknown names, so every non-empty name sets a bit
                // while free slots last; in Unity an undefined name gives -1 and adds no bit.
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public override string ToString()
        {
            return m_Mask.ToString();
        }
    }

    internal sealed class LayerMaskJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(LayerMask) || objectType == typeof(LayerMask?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            switch (token.Type)
            {
                case JTokenType.Null:
                    return objectType == typeof(LayerMask) ? (object)new LayerMask() : null;
                case JTokenType.Integer:
                    return (LayerMask)token.Value<int>();
                case JTokenType.Array:
                    var names = new List<string>();
                    foreach (JToken name in token)
                    {
                        names.Add(name.Value<string>());
                    }
                    return (LayerMask)LayerMask.GetMask(names.ToArray());
                case JTokenType.Object:
                    JToken bits = token["value"] ?? token["m_Bits"];
                    return (LayerMask)(bits == null ? 0 : bits.Value<int>());
                default:
                    throw new JsonSerializationException("A LayerMask is an int, an array of layer names or {\"value\": int}, not " + token.Type + ".");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((LayerMask)value).value);
        }
    }
}
