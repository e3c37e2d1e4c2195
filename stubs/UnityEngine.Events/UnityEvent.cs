// Stand-in for UnityEngine.Events' UnityEventBase, UnityEvent and UnityEvent<T0> (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so a clone made by Instantiate starts without them.
        [NonSerialized]
        private List<Delegate> _calls;

        private List<Delegate> Calls
        {
            get { return _calls ?? (_calls = new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        /// <summary>
        /// The listeners as they stand when Invoke starts; as in Unity, a listener whose target is a
        /// destroyed UnityEngine.Object is skipped.
        /// </summary>
        protected List<T> PrepareInvoke<T>() where T : Delegate
        {
            var result = new List<T>();
            foreach (Delegate call in Calls)
            {
                if (call.Target is UnityEngine.Object target && target == null)
                {
                    continue;
                }
                result.Add((T)call);
            }
            return result;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in PrepareInvoke<UnityAction>())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in PrepareInvoke<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }
}
