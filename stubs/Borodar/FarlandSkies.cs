// Stand-in for the Borodar Farland Skies Low Poly asset: the day-night skybox cycle singleton and its time of day.
using UnityEngine;

namespace Borodar.FarlandSkies.Core.Helpers
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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
    }
}

namespace Borodar.FarlandSkies.LowPoly
{
    /// <summary>The sky's time of day, 0 to 100 over a day.</summary>
    public class SkyboxDayNightCycle : Core.Helpers.Singleton<SkyboxDayNightCycle>
    {
        [SerializeField]
        private float _timeOfDay = 50f;

        public float TimeOfDay
        {
            get { return _timeOfDay; }
            set { _timeOfDay = value; }
        }
    }
}
