/*
 * Watches for inactivity. Each time the activity timer fires, TimedOut is raised with a running
 * count, and any input restarts the timer and resets that count. Audio sequences pause the timer
 * while they play and resume it when they stop. The class also owns an 800 by 600 teacher time-out
 * screen, shown by ShowTeacherTimeOutScreen; a press on it hides the screen, resumes the pause
 * manager, raises TimeOutScreenClicked and restarts the timer. Start must run once before input or
 * Restart have any effect.
 */
namespace SelvoVel
{
	using System;
	using System.Collections.Generic;
	using Assets.Source;
	using Interface.Enum;
	using Interface.Event;
	using Interface.Factory;
	using Interface.Manager;
    using Interface.UI;
    using Interface.Media;
	using Interface.Sprites;
	using QuaviTix.Extensions;
	using Interface.Framework;

    public class TimeOutManager : IDisposable, ValneRex.Manager.ITimeOutManager, ISpritesUsed
    {
		private const int ZINDEX = 1901;

		private IActivityTimer _timer;
		private bool _isStarted;
		private bool _hasStartBeenCalled;
		/// <summary>
		/// Counts firings since the last Start, Stop or Restart, and is sent as Times, so the first
		/// firing reports 1 and the second reports 2.
		/// </summary>
		private int _timedOutTimes;
		protected IRectangleSprite TeacherTimeOutScreen;
		protected IGraphic TeacherTimeOutScreenL1;

		private readonly IAudioManager _audioManager;
		private readonly INavBar _navBar;
		private readonly IPauseManager _pauseManager;
	    private readonly Uniject.IInputController _inputController; 

        public TimeOutManager(IAudioManager audioManager, IMediaSet mediaSetGlobal, IFactory factory, INavBar navBar, IPauseManager pauseManager, ProductConfigurator productConfigurator, Uniject.IInputController inputController)
        {
            _audioManager = audioManager;
            _navBar = navBar;
            _pauseManager = pauseManager;
            _inputController = inputController;

            _inputController.InputBegan += RestartTimeoutManager;
            _inputController.InputPressMoved += RestartTimeoutManager;
            _inputController.InputEnded += RestartTimeoutManager;

			_timedOutTimes = 0;
			_isStarted = false;
			_hasStartBeenCalled = false;

			// This 15000 ms interval is replaced by whatever interval Start is given.
			_timer = factory.ActivityTimerFactory.Create( 15000, OnActivityTimerHandler, true);
            _timer.Name = "TimeoutManager";

            TeacherTimeOutScreen = factory.RectangleFactory.Create();
            TeacherTimeOutScreen.SpriteController.Name = "TimeOutScreen";
			TeacherTimeOutScreen.Location = new QuaviTix.Point(0, 0);
			TeacherTimeOutScreen.ZIndex = ZINDEX;

			// The Espanol product uses its own sprite; every other product uses the level 1
			// sprite.
			var spriteName = productConfigurator.ProductFeature == Product.Espanol ? "Esp_TimeOut" : "TimeOut_Level1";
			TeacherTimeOutScreenL1 = factory.GraphicFactory.Create( mediaSetGlobal, spriteName, TeacherTimeOutScreen);
            TeacherTimeOutScreenL1.Visible = false;
			TeacherTimeOutScreenL1.Location = new QuaviTix.Point(0,0);
			TeacherTimeOutScreenL1.Resize(800, 600);
			// Only the inner graphic takes presses, and it starts hidden.
			TeacherTimeOutScreenL1.PressBegan += TeacherTimeOutScreenClicked;
			TeacherTimeOutScreen.ElementVisible = false;

			audioManager.AudioSequenceStarted += AudioManagerAudioSequenceStarted;
			audioManager.AudioSequenceStopped += AudioManagerAudioSequenceStopped;

		    TeacherTimeOutScreen.SetLayer(SpriteConstants.UILayer);
        }

        public event EventHandler TimeOutScreenClicked;

        // OUR EVENTS
        public event EventHandler<TimedOutEventArgs> TimedOut;

        /// <summary>
        /// Every begin, move and end of input restarts the countdown; the null check skips this
        /// once Dispose has cleared the timer.
        /// </summary>
        private void RestartTimeoutManager(object sender, Uniject.InputControllerEventArgs inputControllerEventArgs)
        {
            if (_timer != null)
            {
                Restart();
            }
        }

        /// <summary>
        /// Pausing while audio plays keeps narration time from counting as inactivity.
        /// </summary>
        private void AudioManagerAudioSequenceStarted(object sender, AudioSequenceEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Pause();
            }
        }

        private void AudioManagerAudioSequenceStopped(object sender, AudioSequenceEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Resume();
            }
        }

		protected void TeacherTimeOutScreenClicked(object sender, PressEventArgs e)
		{
			TeacherTimeOutScreen.Visible = false;
			TeacherTimeOutScreenL1.Visible = false;
			TeacherTimeOutScreenL1.Disable();

			// The pause manager is resumed before the event is raised and before the timer
			// restarts.
			_pauseManager.Resume();
            TimeOutScreenClicked.RaiseEvent( this, new EventArgs() );
			Restart();
		}

		/// <summary>
		/// Unlike Restart, this also shows the navigation bar and sets the interval, and it sets
		/// the flag that lets Restart work from then on.
		/// </summary>
		public void Start(int timeOutIntervalMs = 15000)
		{
			_navBar.LegacyShow(false, true);
			_hasStartBeenCalled = true;
			_isStarted = true;
			_timedOutTimes = 0;
			_timer.Interval = timeOutIntervalMs;
			_timer.Start();
		}

		/// <summary>
		/// The teacher time-out screen belongs to the period and goes with it, so it does not outlast
		/// the activity that timed out.
		/// </summary>
		public void Stop()
		{
			_isStarted = false;
			_timedOutTimes = 0;
            _timer.Stop();
			TeacherTimeOutScreen.Visible = false;
			TeacherTimeOutScreenL1.Visible = false;
			TeacherTimeOutScreenL1.Disable();
		}

	    public void Resume()
	    {
	        _timer.Resume();
	    }

        /// <summary>
        /// Does nothing until Start has been called once. That flag is never cleared, even by Stop,
        /// so input after Stop restarts the timer and marks the manager started again.
        /// </summary>
        public virtual void Restart()
		{
			if (_hasStartBeenCalled)
			{
				_isStarted = true;
				_timedOutTimes = 0;
				_timer.Restart();
			}
		}

		public bool IsStarted()
		{
			return _isStarted;
		}

        public bool IsPaused()
        {
            return _timer.IsPaused;
        }

		public void ChangeInterval(int timeOutIntervalMs)
		{
			_timer.Interval = timeOutIntervalMs;
		}

        /// <summary>
        /// Brings the next firing forward to the current time, and only when the timer is playing.
        /// </summary>
        public void FakeTimeOut()
        {
            if (_timer.IsPlaying)
            {
                _timer.NextFire = DateTime.Now;
            }
        }

		/// <summary>
		/// The count is incremented before raising, so the first firing since a reset carries 1.
		/// </summary>
		protected void OnActivityTimerHandler( object sender, ActivityTimerEventArgs e )
		{
            _timedOutTimes++;
            TimedOut.RaiseEvent(this, new TimedOutEventArgs {Times = _timedOutTimes});
		}

		/// <summary>
		/// Only the graphic is listed for download; the container rectangle is not.
		/// </summary>
		public List<IDownloadable> GetSpritesUsed()
		{
			return new List<IDownloadable>{TeacherTimeOutScreenL1};
		}

        public virtual void ShowTeacherTimeOutScreen(ContentLevel contentLevel)
        {
            switch (contentLevel)
            {
                default:
                    TeacherTimeOutScreenL1.Visible = true;
                    TeacherTimeOutScreenL1.Enable();
                    break;
            }
            TeacherTimeOutScreenL1.Visible = true;
            TeacherTimeOutScreenL1.Enable();
			TeacherTimeOutScreen.Visible = true;
        }

        /// <summary>
        /// Unsubscribing stops input and audio events from reaching a disposed manager, and nulling
        /// the timer makes the handlers' null checks skip any later calls.
        /// </summary>
        public void Dispose()
        {
            _inputController.InputBegan -= RestartTimeoutManager;
            _inputController.InputPressMoved -= RestartTimeoutManager;
            _inputController.InputEnded -= RestartTimeoutManager;

			_audioManager.AudioSequenceStarted -= AudioManagerAudioSequenceStarted;
			_audioManager.AudioSequenceStopped -= AudioManagerAudioSequenceStopped;
			TeacherTimeOutScreenL1.Dispose();
			TeacherTimeOutScreenL1 = null;
			TeacherTimeOutScreen.Dispose();
			TeacherTimeOutScreen = null;
            _timer.Dispose();
            _timer = null;
        }
	}
}
