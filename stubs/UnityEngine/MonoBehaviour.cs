// Stand-in for Unity 5's UnityEngine.MonoBehaviour: a script component; gets Unity's messages by name (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) and runs coroutines and invokes.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private bool _awoken;
        private bool _onEnableSent;
        internal bool _started;
        internal List<Coroutine> _coroutines = new List<Coroutine>();
        internal List<PendingInvoke> _invokes = new List<PendingInvoke>();

        /// <summary>
        /// A copy made by Instantiate starts with no messages sent, coroutines or invokes.
        /// </summary>
        internal override void ResetClone()
        {
            _awoken = false;
            _onEnableSent = false;
            _started = false;
            _coroutines = new List<Coroutine>();
            _invokes = new List<PendingInvoke>();
        }

        /// <summary>
        /// The object became active (or this was enabled): Awake once, then OnEnable if enabled.
        /// </summary>
        internal void Activate()
        {
            if (!_awoken)
            {
                _awoken = true;
                Messages.Send(this, "Awake", null);
            }
            if (enabled && !_onEnableSent && !_destroyed)
            {
                _onEnableSent = true;
                Messages.Send(this, "OnEnable", null);
            }
        }

        internal void Disable()
        {
            if (_onEnableSent)
            {
                _onEnableSent = false;
                Messages.Send(this, "OnDisable", null);
            }
        }

        internal void SendDestroy()
        {
            Disable();
            if (_awoken)
            {
                Messages.Send(this, "OnDestroy", null);
            }
            StopAllCoroutines();
            _invokes.Clear();
        }

        /// <summary>
        /// Sends Start (as a coroutine when it returns one).
        /// </summary>
        internal void SendStart()
        {
            _started = true;
            object routine;
            Messages.TryCall(this, "Start", null, out routine);
            if (routine is IEnumerator)
            {
                StartCoroutine((IEnumerator)routine);
            }
        }

        /// <summary>
        /// Runs the next step of each coroutine that is not waiting, then the invokes that are due.
        /// </summary>
        internal void RunCoroutinesAndInvokes()
        {
            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine.IsWaiting)
                {
                    coroutine.Step();
                }
            }
            _coroutines.RemoveAll(x => x._done);
            foreach (var invoke in _invokes.ToArray())
            {
                if (invoke.Due > Time.time || !_invokes.Contains(invoke))
                {
                    continue;
                }
                if (invoke.RepeatRate > 0f)
                {
                    invoke.Due += invoke.RepeatRate;
                }
                else
                {
                    _invokes.Remove(invoke);
                }
                Messages.Send(this, invoke.MethodName, null);
            }
        }

        /// <summary>
        /// Starts a coroutine; it runs at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutine((IEnumerator)Messages.Call(this, methodName, value), methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine(routine, methodName);
            _coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in _coroutines)
            {
                coroutine._done |= coroutine._routine == routine;
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var coroutine in _coroutines)
            {
                coroutine._done |= coroutine._methodName == methodName;
            }
        }

        internal void StopAllCoroutines()
        {
            foreach (var coroutine in _coroutines)
            {
                coroutine._done = true;
            }
            _coroutines.Clear();
        }

        /// <summary>
        /// Calls the named method after time seconds, then every repeatRate seconds of game time.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            _invokes.Add(new PendingInvoke { MethodName = methodName, Due = Time.time + time, RepeatRate = repeatRate });
        }

        public bool IsInvoking(string methodName)
        {
            return _invokes.Exists(x => x.MethodName == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            _invokes.RemoveAll(x => x.MethodName == methodName);
        }
    }
}
