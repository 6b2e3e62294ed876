using System.Collections.Generic;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Ticks every registered timer once a frame with the unscaled frame time, so the timers run
    /// on while Time.timeScale is 0.
    /// </summary>
    public class TimerTicker : MonoBehaviour, ITimerTicker
    {
        private readonly List<ITimer> _timers = new List<ITimer>();

        public void RegisterTimer(ITimer timer)
        {
            _timers.Add(timer);
        }

        public void UnregisterTimer(ITimer timer)
        {
            _timers.Remove(timer);
        }

        public void Update()
        {
            // A copy, since a timer may unregister itself when it fires.
            foreach (var timer in _timers.ToArray())
            {
                timer.Tick(Time.unscaledDeltaTime);
            }
        }
    }
}
