// Stand-in for UnityEngine's Animator: the parameters the scripts set, held by name.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores any parameter name without a controller, where Unity warns when its controller lacks
    /// the parameter.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return _parameters.TryGetValue(name, out object value) && value is bool b && b;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return _parameters.TryGetValue(name, out object value) && value is float f ? f : 0f;
        }
    }
}
