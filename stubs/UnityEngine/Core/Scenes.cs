// Stand-in for UnityEngine.SceneManagement: a scene holds what the host's builder for its name makes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene loads wait in a queue until the host handles them at the end of a frame. A Single load
    /// first destroys every root outside DontDestroyOnLoad, then the builder registered for the
    /// name runs.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int Handle;

        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public bool isLoaded
        {
            get { return Handle != 0; }
        }

        public bool IsValid()
        {
            return Handle != 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            int handle = Handle;
            return UnityHost.SceneObjects.Where(g => g.transform.parent == null && g.SceneOf.Handle == handle).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.Handle == b.Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.Handle != b.Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.Handle == Handle;
        }

        public override int GetHashCode()
        {
            return Handle;
        }
    }

    public static class SceneManager
    {
        private class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
        private static int s_nextHandle = 2;
        private static Scene s_active = new Scene { Handle = 1, name = "", buildIndex = 0 };

        internal static readonly Scene DontDestroyOnLoadScene = new Scene { Handle = -1, name = "DontDestroyOnLoad", buildIndex = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            s_pending.Add(new PendingLoad { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            s_pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = operation });
            return operation;
        }

        internal static void ProcessPendingLoads()
        {
            foreach (PendingLoad load in s_pending.ToArray())
            {
                if (load.Operation != null && !load.Operation.allowSceneActivation)
                {
                    load.Operation.progress = 0.9f;
                    continue;
                }
                s_pending.Remove(load);
                Load(load.Name, load.Mode);
                load.Operation?.Complete();
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Scene old = s_active;
                foreach (GameObject root in UnityHost.SceneObjects.Where(g => g.transform.parent == null && g.SceneOf.Handle != DontDestroyOnLoadScene.Handle).ToArray())
                {
                    UnityHost.DestroyNow(root);
                }
                sceneUnloaded?.Invoke(old);
            }
            // buildIndex here counts loads from 1 (Handle 2 gives 1), not the build settings
            // order. Even an Additive load becomes the active scene, which Unity does not do.
            s_active = new Scene { Handle = s_nextHandle++, name = sceneName, buildIndex = s_nextHandle - 2 };
            Time.LevelLoaded();
            // A name with no registered builder still loads, as an empty scene, where Unity logs
            // an error and loads nothing.
            if (UnityHost.SceneBuilders.TryGetValue(sceneName, out Action build))
            {
                build();
            }
            sceneLoaded?.Invoke(s_active, mode);
        }

        internal static void Reset()
        {
            s_pending.Clear();
            s_active = new Scene { Handle = 1, name = "", buildIndex = 0 };
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
