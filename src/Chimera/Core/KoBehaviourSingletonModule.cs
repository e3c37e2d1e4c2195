using System.Collections;
using UnityEngine;

namespace Chimera.Core
{
    /// <summary>
    /// A module that lives on a GameObject: the loader loads it when it is first enabled.
    /// </summary>
    public abstract class KoBehaviourModule : MonoBehaviour
    {
        private bool _loadRequested;

        public virtual int loadPriority
        {
            get { return 0; }
        }

        public abstract IEnumerator LoadModule(LoadModuleContext context);

        protected virtual void OnEnable()
        {
            if (!_loadRequested)
            {
                _loadRequested = true;
                KoModuleLoader.Load(this, loadPriority, LoadModule);
            }
        }
    }

    /// <summary>
    /// The one instance of a GameObject module, kept across scene loads; a later copy destroys itself.
    /// </summary>
    public abstract class KoBehaviourSingletonModule<T> : KoBehaviourModule where T : KoBehaviourSingletonModule<T>
    {
        private static T _instance;

        public static bool Exists
        {
            get { return _instance != null; }
        }

        public static T Get
        {
            get { return _instance; }
        }

        protected virtual void Awake()
        {
            if (Exists && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }

        protected override void OnEnable()
        {
            if (_instance == this)
            {
                base.OnEnable();
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
