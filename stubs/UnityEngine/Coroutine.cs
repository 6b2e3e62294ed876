// Stand-in for Unity 5's UnityEngine.Coroutine: a running coroutine; steps its IEnumerator (and nested ones) and knows what it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal bool _done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingFor;
        private float _resumeTime;
        private int _lastStepFrame = -1;

        internal Coroutine(IEnumerator routine, string methodName)
        {
            _routine = routine;
            _methodName = methodName;
            _stack.Push(routine);
        }

        /// <summary>
        /// True while what it last yielded holds it: a WaitForSeconds not yet over, a nested
        /// coroutine or an operation not yet done; or when it has already run this frame.
        /// </summary>
        internal bool IsWaiting
        {
            get
            {
                if (_done || _lastStepFrame == Time.frameCount)
                {
                    return true;
                }
                if (_waitingFor is WaitForSeconds)
                {
                    return Time.time < _resumeTime;
                }
                if (_waitingFor is Coroutine)
                {
                    return !((Coroutine)_waitingFor)._done;
                }
                if (_waitingFor is AsyncOperation)
                {
                    return !((AsyncOperation)_waitingFor).isDone;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator runs nested in it.
        /// </summary>
        internal void Step()
        {
            _lastStepFrame = Time.frameCount;
            while (_stack.Count > 0 && !_done)
            {
                bool moved;
                try
                {
                    moved = _stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    break;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                _waitingFor = _stack.Peek().Current;
                if (_waitingFor is IEnumerator)
                {
                    _stack.Push((IEnumerator)_waitingFor);
                    continue;
                }
                if (_waitingFor is WaitForSeconds)
                {
                    _resumeTime = Time.time + ((WaitForSeconds)_waitingFor)._seconds;
                }
                return;
            }
            _done = true;
        }
    }
}
