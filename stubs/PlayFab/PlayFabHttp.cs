// Stand-in for the PlayFab SDK's PlayFabHttp: the hidden DontDestroyOnLoad object that hands answers back on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab.Internal
{
    public class PlayFabHttp : MonoBehaviour
    {
        private static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
        private static PlayFabHttp _instance;
        private static int _generation;

        /// <summary>Runs the work in the Update of the first frame after this one.</summary>
        internal static void Enqueue(Action work)
        {
            // Nothing goes over the network here: the work runs inside the game process on a later
            // frame, where the SDK sends an HTTP request and runs the callback when the answer
            // arrives.
            _pending.Add(new KeyValuePair<int, Action>(Time.frameCount, work));
            if (_instance == null)
            {
                var go = new GameObject("PlayFabHttp");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PlayFabHttp>();
            }
        }

        internal static void Clear()
        {
            _pending.Clear();
            _generation++;
        }

        private void Update()
        {
            int generation = _generation;
            foreach (KeyValuePair<int, Action> call in _pending.ToArray())
            {
                if (call.Key == Time.frameCount)
                {
                    continue;
                }
                if (generation != _generation)
                {
                    return;
                }
                _pending.Remove(call);
                try
                {
                    call.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
