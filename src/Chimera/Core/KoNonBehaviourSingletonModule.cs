using System;
using System.Collections;
using UnityEngine;

namespace Chimera.Core
{
    /// <summary>
    /// A module that is a plain object: the loader finds it by its class and KoModule attributes,
    /// constructs it and loads it; its coroutines run on the loader.
    /// </summary>
    public abstract class KoNonBehaviourModule : IDisposable
    {
        public abstract IEnumerator LoadModule(LoadModuleContext context);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return KoModuleLoader.instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Ends the module: it leaves the framework's registries and its singleton slot.
        /// </summary>
        public virtual void Dispose()
        {
            KoAssetLoader.assetLoaders.Remove(this as IAssetLoader);
            KoAssetLoader.jsonDataLoaders.Remove(this as IJsonDataLoader);
        }
    }

    public abstract class KoNonBehaviourSingletonModule<T> : KoNonBehaviourModule where T : KoNonBehaviourSingletonModule<T>, new()
    {
        private static T _instance;

        public static bool exists
        {
            get { return _instance != null; }
        }

        public static T instance
        {
            get { return _instance; }
        }

        public static T GetOrConstruct()
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
