namespace Utils
{
    /// <summary>
    /// A scene singleton that receives Photon's callbacks: the instance registers itself in Awake
    /// and is cleared when destroyed.
    /// </summary>
    public class PunBehaviourSingleton<T> : Photon.PunBehaviour where T : Photon.PunBehaviour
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
}
