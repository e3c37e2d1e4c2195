// Stand-in for Steamworks.NET's Callback<T>: handlers for Steam's callbacks, delivered by SteamAPI.RunCallbacks as Steam does.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> s_registered = new List<Callback<T>>();
        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            s_registered.Add(callback);
            return callback;
        }

        public void Unregister()
        {
            s_registered.Remove(this);
        }

        /// <summary>Queues the callback for every handler of T; it arrives at the next SteamAPI.RunCallbacks.</summary>
        internal static void Post(T param)
        {
            SteamAPI.Pending.Add(() =>
            {
                foreach (Callback<T> callback in s_registered.ToArray())
                {
                    callback._func(param);
                }
            });
        }
    }
}
