// Stand-in for Photon's ExitGames.Client.Photon basics: Hashtable, PhotonPeer.RegisterType and DebugLevel.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", this.Select(p => "(" + p.Key?.GetType().Name + ")" + p.Key + "=(" + p.Value?.GetType().Name + ")" + p.Value)) + "}";
        }

        /// <summary>A copy holding only the string keys, as custom properties are sent.</summary>
        internal static Hashtable StringKeys(Hashtable source)
        {
            var copy = new Hashtable();
            if (source != null)
            {
                foreach (KeyValuePair<object, object> pair in source.Where(p => p.Key is string))
                {
                    copy[pair.Key] = pair.Value;
                }
            }
            return copy;
        }

        /// <summary>Merges the changes in; a null value removes its key.</summary>
        internal void MergeChanges(Hashtable changes)
        {
            foreach (KeyValuePair<object, object> pair in changes)
            {
                if (pair.Value == null)
                {
                    Remove(pair.Key);
                }
                else
                {
                    base[pair.Key] = pair.Value;
                }
            }
        }
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        private static readonly Dictionary<Type, KeyValuePair<SerializeMethod, DeserializeMethod>> s_types = new Dictionary<Type, KeyValuePair<SerializeMethod, DeserializeMethod>>();
        private static readonly HashSet<byte> s_codes = new HashSet<byte>();

        /// <summary>False when the type or the code is already registered.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (customType == null || serializeMethod == null || constructor == null || s_types.ContainsKey(customType) || !s_codes.Add(code))
            {
                return false;
            }
            s_types[customType] = new KeyValuePair<SerializeMethod, DeserializeMethod>(serializeMethod, constructor);
            return true;
        }

        /// <summary>What a receiver gets for a value of a registered type: its serialized bytes read back.</summary>
        internal static object OverTheWire(object value)
        {
            KeyValuePair<SerializeMethod, DeserializeMethod> methods;
            if (value != null && s_types.TryGetValue(value.GetType(), out methods))
            {
                return methods.Value(methods.Key(value));
            }
            return value;
        }
    }
}
