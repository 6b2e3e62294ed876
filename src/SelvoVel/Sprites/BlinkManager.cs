using System.Collections.Generic;
using System.Linq;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Blinks every registered item: one shared timer toggles each item's blink state every
    /// BLINK_INTERVAL_MS (500 ms). An item that stops blinking is left in its off state, shown.
    /// </summary>
    public class BlinkManager : IBlinkManager
    {
        public const int BLINK_INTERVAL_MS = 500;

        private readonly HashSet<IBlinkable> _blinkables;
        private IActivityTimer _timer;

        public BlinkManager(IActivityTimerFactory activityTimerFactory)
        {
            _blinkables = new HashSet<IBlinkable>();
            _timer = activityTimerFactory.Create(BLINK_INTERVAL_MS, OnActivityTimerHandler, true);
        }

        public void StartBlinking(IBlinkable blinkable)
        {
            _blinkables.Add(blinkable);
            _timer.Start();
        }

        public void StopBlinking(IBlinkable blinkable)
        {
            if (blinkable.BlinkAction != null)
            {
                blinkable.SetBlinkOff();
            }
            _blinkables.Remove(blinkable);

            if (_blinkables.Count == 0)
            {
                _timer.Stop();
            }
        }

        private void OnActivityTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            foreach (var blinkable in _blinkables.ToList())
            {
                if (blinkable.BlinkAction != null)
                {
                    blinkable.ToggleBlinkState();
                }
            }
        }

        /// <summary>
        /// Drops the items without turning their blink off.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            _blinkables.Clear();
        }
    }
}
