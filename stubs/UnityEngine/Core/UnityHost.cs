// The stand-in's frame driver (the host's side of the engine): runs frames in Unity's order and owns the
// lifecycle calls, the destroy queue and scene builders. Tests and the example drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each frame advances time by FrameStep and starts newly awoken behaviours. It then runs
    /// FixedUpdate and the FixedStep hook once per due fixed step, followed by Update, per-frame
    /// coroutines, LateUpdate, end-of-frame coroutines, due destroys and queued scene loads, and a
    /// quit if one was requested. Lifecycle messages are looked up by name through reflection.
    /// </summary>
    public static class UnityHost
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Coroutine> AllCoroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /// <summary>Runs once a fixed step, after FixedUpdate (the physics stand-in hooks in here).</summary>
        public static event Action FixedStep;
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static string s_persistentDataPath;

        internal static bool QuitAtEndOfFrame;

        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameStep { get; set; } = 0.05f;

        /// <summary>Where PlayerPrefs and saved files live; the UNITY_PERSISTENT_DATA_PATH variable sets the default.</summary>
        public static string PersistentDataPath
        {
            get
            {
                return s_persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SnailsGame");
            }
            set
            {
                s_persistentDataPath = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>Registers what the host builds when a scene of this name loads (scenes themselves are not written).</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            SceneBuilders[sceneName] = build;
        }

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            StartPending();
            while (Time.NextFixedStep())
            {
                ForEachBehaviour("FixedUpdate");
                FixedStep?.Invoke();
            }
            ForEachBehaviour("Update");
            RunCoroutines(false);
            ForEachBehaviour("LateUpdate");
            // End-of-frame coroutines run straight after LateUpdate, since no rendering step comes
            // between them here.
            RunCoroutines(true);
            ProcessDestroys();
            SceneManager.ProcessPendingLoads();
            if (QuitAtEndOfFrame)
            {
                QuitAtEndOfFrame = false;
                ForEachBehaviour("OnApplicationQuit");
                foreach (GameObject root in SceneObjects.Where(g => g.transform.parent == null).ToArray())
                {
                    if (!Object.IsNull(root))
                    {
                        DestroyNow(root);
                    }
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds; false when the cap is reached first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        /// <summary>Clears the world: every object, coroutine, scene, timer and cached asset, as at a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects.ToArray())
            {
                go._destroyed = true;
                go.Components.ForEach(c => c._destroyed = true);
            }
            SceneObjects.Clear();
            AllCoroutines.Clear();
            s_pendingDestroys.Clear();
            SceneBuilders.Clear();
            QuitAtEndOfFrame = false;
            FixedStep = null;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Unload();
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return SceneObjects.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Components.ToArray()).OfType<MonoBehaviour>();
        }

        private static void StartPending()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                MonoBehaviour[] pending = LiveBehaviours().Where(b => b.Awoken && !b.Started && b.isActiveAndEnabled && !b._destroyed).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (MonoBehaviour behaviour in pending.Where(b => !b.Started && b.isActiveAndEnabled && !b._destroyed))
                {
                    behaviour.Started = true;
                    CallMessage(behaviour, "Start");
                }
            }
        }

        private static void ForEachBehaviour(string message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours().Where(b => b.Started && FindMethod(b.GetType(), message) != null).ToArray())
            {
                if (behaviour.isActiveAndEnabled && !behaviour._destroyed)
                {
                    CallMessage(behaviour, message);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in AllCoroutines.ToArray())
            {
                if (!coroutine.IsDone && coroutine.IsReady(endOfFrame))
                {
                    coroutine.Step();
                }
            }
        }

        internal static void Activate(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour._destroyed)
            {
                return;
            }
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                CallMessage(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour._destroyed)
            {
                CallMessage(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            behaviour.StopAllCoroutines();
            if (behaviour.Awoken && behaviour.enabled)
            {
                CallMessage(behaviour, "OnDisable");
            }
        }

        internal static void ApplyActivation(List<GameObject> before, GameObject root)
        {
            List<GameObject> after = root.SubtreeActive();
            foreach (GameObject go in before.Where(g => !after.Contains(g)))
            {
                go.Components.ToArray().ToList().ForEach(Deactivate);
            }
            foreach (GameObject go in after.Where(g => !before.Contains(g)))
            {
                foreach (Component component in go.Components.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        Activate(component);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mono = behaviour as MonoBehaviour;
            if (mono == null || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabled)
            {
                Activate(mono);
            }
            else if (mono.Awoken)
            {
                CallMessage(mono, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> pending in s_pendingDestroys.Where(p => p.Value <= Time.time).ToArray())
            {
                s_pendingDestroys.Remove(pending);
                if (!Object.IsNull(pending.Key))
                {
                    DestroyNow(pending.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                Transform[] subtree = go.transform.Subtree().ToArray();
                foreach (Transform t in subtree)
                {
                    bool wasActive = t.gameObject.activeInHierarchy;
                    foreach (Component component in t.gameObject.Components.ToArray())
                    {
                        DestroyComponent(component, wasActive);
                    }
                }
                go.transform.DetachChildrenList();
                foreach (Transform t in subtree)
                {
                    t.gameObject._destroyed = true;
                    SceneObjects.Remove(t.gameObject);
                }
            }
            else if (obj is Component component)
            {
                // Destroying a Transform silently does nothing here, while Unity logs an error.
                if (!(component is Transform))
                {
                    DestroyComponent(component, component.gameObject.activeInHierarchy);
                    component.gameObject.Components.Remove(component);
                }
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component component, bool wasActive)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (wasActive)
                {
                    Deactivate(behaviour);
                }
                behaviour.StopAllCoroutines();
                if (behaviour.Awoken)
                {
                    CallMessage(behaviour, "OnDestroy");
                }
            }
            component._destroyed = true;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                s_methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a message method by name, as Unity does (any visibility, no or one argument). False when there is none.</summary>
        internal static bool CallMessage(object target, string name, object value = null)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            object result = Call(target, method, value);
            // Any message whose method returns an IEnumerator is started as a coroutine here,
            // Update included, while Unity rejects an Update written as a coroutine.
            if (result is IEnumerator routine && target is MonoBehaviour behaviour && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.StartCoroutine(routine);
            }
            return true;
        }

        internal static object InvokeMethod(object target, string name, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            return method == null ? null : Call(target, method, value);
        }

        private static object Call(object target, MethodInfo method, object value)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
