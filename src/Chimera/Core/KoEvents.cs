using System;
using System.Collections.Generic;

namespace Chimera.Core
{
    /// <summary>
    /// Marks an object that listens to KoEvents. A listener that is a destroyed Unity object is dropped.
    /// </summary>
    public interface IEventListener
    {
    }

    /// <summary>
    /// The framework's event bus: events are named by strings and carry their parameters by position
    /// (DispatchEvent) or by name (DispatchEventWithNamedParameters).
    /// </summary>
    public static class KoEvents
    {
        private struct Registration
        {
            public string eventName;
            public IEventListener listener;
            public Action<EventParamsInfo> callback;
        }

        private static readonly List<Registration> _registrations = new List<Registration>();

        public static void RegisterEventListener(string eventName, IEventListener listener, Action<EventParamsInfo> callback)
        {
            _registrations.Add(new Registration { eventName = eventName, listener = listener, callback = callback });
        }

        public static void RegisterEventListener(string eventName, IEventListener listener, Action callback)
        {
            RegisterEventListener(eventName, listener, epi => callback());
        }

        public static void DispatchEvent(string eventName, params object[] parameters)
        {
            Dispatch(new EventParamsInfo(eventName, null, parameters));
        }

        /// <summary>
        /// The parameters come in pairs: a name, then its value.
        /// </summary>
        public static void DispatchEventWithNamedParameters(string eventName, params object[] namesAndValues)
        {
            var names = new string[namesAndValues.Length / 2];
            var values = new object[namesAndValues.Length / 2];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = (string)namesAndValues[i * 2];
                values[i] = namesAndValues[i * 2 + 1];
            }
            Dispatch(new EventParamsInfo(eventName, names, values));
        }

        private static void Dispatch(EventParamsInfo info)
        {
            _registrations.RemoveAll(r => r.listener is UnityEngine.Object && (UnityEngine.Object)r.listener == null);
            foreach (Registration registration in _registrations.ToArray())
            {
                if (registration.eventName == info.eventName)
                {
                    registration.callback(info);
                }
            }
        }
    }

    public class EventParamsInfo
    {
        private readonly string[] _names;
        private readonly object[] _values;

        internal EventParamsInfo(string eventName, string[] names, object[] values)
        {
            this.eventName = eventName;
            _names = names;
            _values = values ?? new object[0];
        }

        public string eventName { get; private set; }

        /// <summary>
        /// The value at this position, or defaultValue when there is none or it is not a T.
        /// </summary>
        public T GetParameter<T>(int index, T defaultValue = default(T))
        {
            return index >= 0 && index < _values.Length && _values[index] is T value ? value : defaultValue;
        }

        /// <summary>
        /// The value with this name, or defaultValue when there is none or it is not a T.
        /// </summary>
        public T GetParameter<T>(string name, T defaultValue = default(T))
        {
            int index = _names == null ? -1 : Array.IndexOf(_names, name);
            return GetParameter(index, defaultValue);
        }
    }
}
