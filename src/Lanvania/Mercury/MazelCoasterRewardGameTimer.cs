/*
 * Extends the default reward timer with two more timers, at 40 and 50 seconds, that blink and then
 * disable the play button. It also keeps booster messages quiet while the coaster is riding. Pause
 * and Unpause are passed on to both added timers as well as to the base ones.
 */
using QuaviTix;
using Zenject;
using ValneRex;
using QuaviTix.Extensions;
using SelvoVel;

namespace Lanvania.Mercury
{
    public class MazelCoasterRewardGameTimer : DefaultRewardGameTimer
    {
        const float WARN_RIDE_COASTER_BUTTON_SECONDS = 40;
        const float LOCK_RIDE_COASTER_BUTTON_SECONDS = 50;

        ITrackManager _trackManager;
        INavMenuControl _playButton;
        ITimer _warnRideCoasterButtonTimer;
        ITimer _lockRideCoasterButtonTimer;


        public MazelCoasterRewardGameTimer(ITimerFactory timerFactory, BoosterMessages boosterMessages, [Inject("LetsGo")]INavMenuControl letsGoButton, IPauseableManager pauseableManager, ITrackManager trackManager, [Inject("Play")]INavMenuControl playButton)
            : base(timerFactory, boosterMessages, letsGoButton, pauseableManager)
        {
            _trackManager = trackManager;
            _playButton = playButton;
            // _timerFactory and _boosterMessages come from the base class, which received the
            // factory and messages in the base constructor call.
            _warnRideCoasterButtonTimer = _timerFactory.Create(WarnRideCoasterButtonTimerComplete, WARN_RIDE_COASTER_BUTTON_SECONDS);
            _lockRideCoasterButtonTimer = _timerFactory.Create(LockRideCoasterButtonTimerComplete, LOCK_RIDE_COASTER_BUTTON_SECONDS);
        }

        public override void Pause()
        {
            base.Pause();
            _warnRideCoasterButtonTimer.Pause();
            _lockRideCoasterButtonTimer.Pause();
        }

        public override void Unpause()
        {
            base.Unpause();
            _warnRideCoasterButtonTimer.Unpause();
            _lockRideCoasterButtonTimer.Unpause();
        }

        private void WarnRideCoasterButtonTimerComplete()
        {
            // While riding, both added timers do nothing when they fire, and nothing repeats the
            // action later.
            if (_trackManager.IsPlaying) return;
            _playButton.Blink();
            ((MazelCoasterBoosterMessages)_boosterMessages).TimeToRideExpiring();
        }

        private void LockRideCoasterButtonTimerComplete()
        {
            if (_trackManager.IsPlaying) return;
            _playButton.DisableControl(true);
        }

        protected override void WarningTimerComplete()
        {
            // The warning and out-of-time events are raised even while riding; only the messages
            // are skipped.
            if (!_trackManager.IsPlaying)
                _boosterMessages.TimeToGo();

            RaiseWarning();
        }

        protected override void OutOfTimeTimerComplete()
        {
            RaiseOutOfTime();

            if (!_trackManager.IsPlaying)
                _boosterMessages.ClickLetsGo();
        }
    }
}
