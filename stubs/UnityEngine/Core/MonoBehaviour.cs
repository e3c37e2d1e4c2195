// Stand-in for UnityEngine's MonoBehaviour: coroutines and Invoke; the lifecycle calls come from UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private readonly List<KeyValuePair<string, Coroutine>> _invokes = new List<KeyValuePair<string, Coroutine>>();

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = UnityHost.InvokeMethod(this, methodName, value) as IEnumerator;
            Coroutine coroutine = StartCoroutine(routine);
            if (coroutine != null)
            {
                coroutine.MethodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in Coroutines.Where(c => c.Routine == routine).ToArray())
            {
                coroutine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in Coroutines.Where(c => c.MethodName == methodName).ToArray())
            {
                coroutine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, -1f);
        }

        /// <summary>
        /// A zero repeat rate repeats every frame and a negative one runs once, unlike Unity, which
        /// throws on a rate that is not positive. Invokes also run as coroutines here, so
        /// StopAllCoroutines cancels them, unlike Unity.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Coroutine coroutine = StartCoroutine(InvokeRoutine(methodName, time, repeatRate));
            if (coroutine != null && !coroutine.IsDone)
            {
                _invokes.Add(new KeyValuePair<string, Coroutine>(methodName, coroutine));
            }
        }

        private IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                UnityHost.InvokeMethod(this, methodName, null);
                if (repeatRate >= 0f)
                {
                    yield return new WaitForSeconds(repeatRate);
                }
            }
            while (repeatRate >= 0f);
            _invokes.RemoveAll(p => p.Value.IsDone || p.Value.Routine == null);
        }

        public void CancelInvoke()
        {
            foreach (KeyValuePair<string, Coroutine> pair in _invokes.ToArray())
            {
                pair.Value.Stop();
            }
            _invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            foreach (KeyValuePair<string, Coroutine> pair in _invokes.Where(p => p.Key == methodName).ToArray())
            {
                pair.Value.Stop();
                _invokes.Remove(pair);
            }
        }

        public bool IsInvoking(string methodName)
        {
            return _invokes.Any(p => p.Key == methodName && !p.Value.IsDone);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
