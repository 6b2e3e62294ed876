/*
 * Creates timers that all share one TimerTicker component, made on a new GameObject the first time
 * a timer is requested.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public class TimerFactory : ITimerFactory
    {
        protected IPauseableManager _pauseableManager;
        
        protected ITimerTicker _timerTicker;
        
        public TimerFactory(IPauseableManager pauseableManager)
        {
            _pauseableManager = pauseableManager;
        }

        public ITimer Create(Action action, float timeInterval, bool repeat=false, bool pauseable=true)
        {
            // Lazy initialization.
            if (_timerTicker == null)
            {
                var go = new GameObject("TimerTicker");
                _timerTicker = go.AddComponent<TimerTicker>();
            }
            
            // Every timer gets the pause manager. By default a timer runs once and can be paused.
            return new Timer(_timerTicker, _pauseableManager, action, timeInterval, repeat, pauseable);
        }
    }
}
