/*
 * Runs module loads as coroutines on one loader object that survives scene loads. Load queues a
 * module into _pending, and one LoadPending coroutine at a time, guarded by _isLoading, takes the
 * lowest priority and starts RunLoad for it. _modulesLoading counts the loads started but not yet
 * ended. Modules that implement ILoadableModuleWithSettings can hold the queue back before or
 * after they start, and each load's LoadModuleContext is kept in _contexts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Chimera.Core
{
    /// <summary>
    /// Loads the modules from the lowest priority up. It is made when the first GameObject module is
    /// enabled, and then constructs every plain-object module (each KoNonBehaviourSingletonModule class
    /// that supports this platform) to load with it; a GameObject module enabled later is loaded then.
    /// When nothing is left to load, "loader|LOADING_COMPLETE" is dispatched.
    /// </summary>
    public class KoModuleLoader : MonoBehaviour
    {
        public const string EVENT_LOADING_COMPLETE = "loader|LOADING_COMPLETE";

        private class PendingModule
        {
            public object module;
            public int priority;
            public Func<LoadModuleContext, IEnumerator> load;
        }

        private static KoModuleLoader _instance;
        /// <summary>
        /// The plain-object modules of the last loader; a new loader (a new run of the engine) ends them.
        /// </summary>
        private static readonly List<KoNonBehaviourModule> _plainModules = new List<KoNonBehaviourModule>();

        private readonly List<PendingModule> _pending = new List<PendingModule>();
        private readonly List<LoadModuleContext> _contexts = new List<LoadModuleContext>();
        private bool _isLoading;
        private int _modulesLoading;

        public static KoModuleLoader instance
        {
            get
            {
                if (_instance == null)
                {
                    // AddComponent runs Awake at once, and Awake sets _instance, so the getter
                    // returns the new loader. Awake has also queued the plain-object modules
                    // before the caller adds its own module.
                    new GameObject("KoModuleLoader").AddComponent<KoModuleLoader>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The loads so far, in the order they started.
        /// </summary>
        public IList<LoadModuleContext> loadedModules
        {
            get { return _contexts.AsReadOnly(); }
        }

        internal static void Load(object module, int priority, Func<LoadModuleContext, IEnumerator> load)
        {
            KoModuleLoader loader = instance;
            loader._pending.Add(new PendingModule { module = module, priority = priority, load = load });
            // StartCoroutine runs LoadPending up to its first yield before it returns, which sets
            // _isLoading. A second call during loading therefore only adds to the queue that the
            // running coroutine reads.
            if (!loader._isLoading)
            {
                loader.StartCoroutine(loader.LoadPending());
            }
        }

        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            _plainModules.ToList().ForEach(module => module.Dispose());
            _plainModules.Clear();
            string platform = KoProjectSettings.GetCurrentPlatform(true);
            foreach (Type type in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(KoModuleLoader).Assembly).Assemblies.SelectMany(LoadableTypes).Where(IsPlainModuleClass))
            {
                var platforms = type.GetCustomAttribute<KoModuleSupportedPlatformsAttribute>();
                // Without the attribute a module loads on every platform. With it, the name must
                // match exactly, such as "Editor" in the editor, and an attribute given no names
                // never matches.
                if (platforms == null || platforms.platforms.Contains(platform))
                {
                    // This is the closed singleton type for the found class, so GetOrConstruct
                    // uses that class's own static slot and returns an instance that already
                    // exists.
                    Type singleton = typeof(KoNonBehaviourSingletonModule<>).MakeGenericType(type);
                    var module = (KoNonBehaviourModule)singleton.GetMethod("GetOrConstruct").Invoke(null, null);
                    var priority = type.GetCustomAttribute<KoModulePriorityAttribute>();
                    _plainModules.Add(module);
                    _pending.Add(new PendingModule { module = module, priority = priority != null ? priority.priority : 0, load = module.LoadModule });
                }
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load are null in this array and are dropped, so the rest of
                // the assembly is still searched.
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsPlainModuleClass(Type type)
        {
            // A class that derives from a module class, rather than directly from the generic
            // base, is not matched.
            return type.IsClass && !type.IsAbstract && type.BaseType != null && type.BaseType.IsGenericType
                && type.BaseType.GetGenericTypeDefinition() == typeof(KoNonBehaviourSingletonModule<>);
        }

        private IEnumerator LoadPending()
        {
            _isLoading = true;
            // The loop also keeps running while loads are still in progress with nothing queued. A
            // module queued by a running load, or a GameObject module enabled later, is picked up
            // before the complete event.
            while (_pending.Count > 0 || _modulesLoading > 0)
            {
                if (_pending.Count == 0)
                {
                    yield return null;
                    continue;
                }

                // OrderBy is stable, so equal priorities keep their queue order; KoSaveSystem at
                // -10000 goes before modules at 0. The module is chosen before the wait below, so
                // one queued during the wait does not overtake it.
                PendingModule next = _pending.OrderBy(p => p.priority).First();
                _pending.Remove(next);
                var settings = next.module as ILoadableModuleWithSettings;

                while (settings != null && settings.waitForNoModulesBeforeStarting && _modulesLoading > 0)
                {
                    yield return null;
                }

                var context = new LoadModuleContext(next.module);
                _contexts.Add(context);
                _modulesLoading++;
                StartCoroutine(RunLoad(next, context));

                while (settings != null && settings.blockNewModulesUntilDone && !context.isDone)
                {
                    yield return null;
                }
            }
            _isLoading = false;
            KoEvents.DispatchEvent(EVENT_LOADING_COMPLETE);
        }

        /// <summary>
        /// Runs the module's LoadModule; an exception ends the load as unsuccessful.
        /// </summary>
        private IEnumerator RunLoad(PendingModule pending, LoadModuleContext context)
        {
            IEnumerator routine = pending.load(context);
            while (true)
            {
                object current;
                try
                {
                    // A yield cannot sit inside a try that has a catch, so only MoveNext and
                    // Current are guarded, and the value is yielded after the try.
                    if (!routine.MoveNext())
                    {
                        break;
                    }
                    current = routine.Current;
                }
                catch (Exception e)
                {
                    KoLogger.LogException(e);
                    context.isSuccessful = false;
                    break;
                }
                yield return current;
            }

            context.isDone = true;
            _modulesLoading--;
            // isSuccessful starts false, so a module that ends without setting it is also logged
            // as failed.
            if (!context.isSuccessful)
            {
                KoLogger.LogError("Loader", "The module " + ModuleName(pending.module) + " failed to load");
            }
        }

        private static string ModuleName(object module)
        {
            var name = module.GetType().GetCustomAttribute<KoModuleNameAttribute>();
            return name != null ? name.name : module.GetType().Name;
        }
    }
}
