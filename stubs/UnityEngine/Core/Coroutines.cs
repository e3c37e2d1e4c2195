// Stand-in for UnityEngine's Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal string MethodName;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _waitFrame;
        private float _wakeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            _stack.Push(routine);
            UnityHost.AllCoroutines.Add(this);
        }

        internal bool IsDone { get; private set; }

        internal void Stop()
        {
            IsDone = true;
            _stack.Clear();
            Owner.Coroutines.Remove(this);
            UnityHost.AllCoroutines.Remove(this);
        }

        internal bool IsReady(bool endOfFrame)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= _wakeTime - 0.0001f;
                case WaitForSecondsRealtime _:
                    return !endOfFrame && Time.realtimeSinceStartup >= _wakeTime - 0.0001f;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                case Coroutine other:
                    return !endOfFrame && other.IsDone;
                default:
                    return !endOfFrame && Time.frameCount > _waitFrame;
            }
        }

        internal void Step()
        {
            while (!IsDone)
            {
                if (_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (IsDone)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.IsDone)
                {
                    continue;
                }
                _wait = current;
                _waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    _wakeTime = Time.time + seconds.Seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    _wakeTime = Time.realtimeSinceStartup + realtime.waitTime;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// This type has no case of its own in Coroutine.IsReady, so, like yielding null, it resumes on
    /// a later frame here, not after the next physics step as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Derives from YieldInstruction here, while Unity's WaitForSecondsRealtime is a
    /// CustomYieldInstruction. This stub's coroutines wait on it through their own
    /// realtimeSinceStartup check, not through keepWaiting.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            _isDone = true;
            completed?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
