// DeltaDNA SDK file from the first commit, moved beside the DeltaDNA stand-in that implements it.
using System.Collections.Generic;


namespace DeltaDNA
{
    // Structure of a game event.
    public interface IGameEvent
    {
        /// <summary>
        /// Current name for this event
        /// </summary>
        string Name {get;}

        /// <summary>
        /// Keys are strings and values are untyped objects, so any parameter type compiles.
        /// </summary>
        void AddParam(string key, object value);

        Dictionary<string, object> AsDictionary();

        bool ContainsKey(string key);
    }
}
