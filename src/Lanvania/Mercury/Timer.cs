/*
 * Counts ticks from the ticker toward an interval and invokes the callback once the count reaches
 * it, within 0.00001. A one-shot timer then unregisters from the ticker, and a repeating one
 * restarts from zero, dropping any overshoot. Construction registers the timer with both the
 * ticker and the pauseable manager.
 */
using System;

namespace Lanvania.Mercury
{
	public class Timer : IDisposable, IPauseable, ITimer
	{
		private ITimerTicker _timerTicker;
		private Action _timerCallback;
		private bool _paused;
		private bool _pauseable;
		private bool _repeat;

		private float _timeInterval;
		private float _timer;

		public Timer(ITimerTicker timerTicker, IPauseableManager pauseableManager, Action timerCallback, float timeInterval, bool repeat = false, bool pauseable = true)
		{
			_timerTicker = timerTicker;
			_repeat = repeat;
			_timerCallback = timerCallback;
			_pauseable = pauseable;
			_timeInterval = timeInterval;
			_timerTicker.RegisterTimer(this);
			pauseableManager.Register(this);
		}

		/// <summary>
		/// Shortens the interval. A paused timer still checks the interval, so at 75 of 90 seconds,
		/// subtracting 20 fires the timer on the next tick.
		/// </summary>
		public void SubtractTime(float time)
		{
			_timeInterval -= time;
		}

		public void Tick(float unscaledDeltaTime)
		{
			if (!_paused) _timer += unscaledDeltaTime;

			if (_timer > _timeInterval || Math.Abs(_timer - _timeInterval) < 0.00001f)
			{
				_timerCallback.Invoke();
				if (!_repeat)
				{
					Dispose();
				}
				else
				{
					_timer = 0.0f;
				}
			}
		}

		public float TimeRemaining()
		{
			return _timeInterval - _timer;
		}
		
		public void TogglePauseableState()
		{
			_pauseable = !_pauseable;
		}

		#region IDisposable implementation

		public void Dispose()
		{
			_timerTicker.UnregisterTimer(this);
		}

		#endregion

		#region IPauseable implementation

		public void Pause()
		{
			if (_pauseable)
				_paused = true;
		}

		public void Unpause()
		{
			_paused = false;
		}

		#endregion
	}
}
