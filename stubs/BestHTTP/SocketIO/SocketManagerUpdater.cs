// Stand-in for BestHTTP's hidden update object: a DontDestroyOnLoad behaviour that drives every open SocketManager once a frame.
using UnityEngine;

namespace BestHTTP.SocketIO
{
    internal sealed class SocketManagerUpdater : MonoBehaviour
    {
        private static SocketManagerUpdater s_instance;

        internal static void Ensure()
        {
            if (s_instance == null)
            {
                var go = new GameObject("BestHTTP.SocketIO Updater");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<SocketManagerUpdater>();
            }
        }

        private void Update()
        {
            SocketManager.UpdateAll();
        }
    }
}
