// Stand-in for the DeltaDNA SDK's GameEvent: a named event with parameters (products become their dictionary form).
using System.Collections.Generic;

namespace DeltaDNA
{
    public class GameEvent<T> : IGameEvent where T : GameEvent<T>
    {
        private readonly Dictionary<string, object> _params = new Dictionary<string, object>();

        public GameEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public T AddParam(string key, object value)
        {
            _params[key] = value is Product product ? product.AsDictionary() : value;
            return (T)this;
        }

        void IGameEvent.AddParam(string key, object value)
        {
            AddParam(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _params.ContainsKey(key);
        }

        /// <summary>{"eventName": name, "eventParams": {parameters}}, a copy.</summary>
        public Dictionary<string, object> AsDictionary()
        {
            return new Dictionary<string, object>
            {
                { "eventName", Name },
                { "eventParams", new Dictionary<string, object>(_params) }
            };
        }
    }

    public class GameEvent : GameEvent<GameEvent>
    {
        public GameEvent(string name) : base(name)
        {
        }
    }
}
