using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Primitives;

namespace Uniject.Impl
{
    /// <summary>
    /// Runs enqueued actions from the game loop once their delay, in seconds of game time, has
    /// passed.
    /// </summary>
    public class UnityDelayHandler : ComponentBase, IDelayHandler
    {
        private readonly ITime _time;
        private readonly List<KeyValuePair<float, Action>> _pending = new List<KeyValuePair<float, Action>>();
        private float _now;

        public UnityDelayHandler(GameObjectBase gameObject, ITime time)
            : base(gameObject)
        {
            _time = time;
            gameObject.Name = "DelayHandler";
        }

        public bool WaitingOnDelay
        {
            get { return _pending.Count > 0; }
        }

        public void EnqueueAction(Action action, float delaySeconds)
        {
            _pending.Add(new KeyValuePair<float, Action>(_now + delaySeconds, action));
        }

        /// <summary>
        /// Each due action is taken off the queue before it runs, so it may enqueue again.
        /// </summary>
        protected override void Update()
        {
            _now += _time.DeltaTime;

            foreach (var due in _pending.Where(x => x.Key <= _now).ToList())
            {
                _pending.Remove(due);
                due.Value();
            }
        }

        /// <summary>
        /// Drops the actions still waiting.
        /// </summary>
        public override void Dispose()
        {
            _pending.Clear();
            base.Dispose();
        }
    }
}
