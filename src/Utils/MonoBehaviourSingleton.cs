using UnityEngine;

namespace Utils
{
    /// <summary>
    /// A scene singleton: the instance registers itself in Awake and is cleared when destroyed.
    /// </summary>
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        public static bool IsInstantiated
        {
            get { return _instance != null; }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }

    /// <summary>
    /// A singleton kept across scene loads; a later duplicate destroys itself.
    /// </summary>
    public class PersistentMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour
    {
        protected override void Awake()
        {
            if (IsInstantiated && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// A plain-class singleton created on first use.
    /// </summary>
    public class SelfInstantiatingSingleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
