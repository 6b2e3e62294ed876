/*
 * Drives a full-screen overlay that can be the loading screen, the end-of-session screen or the
 * museum loading screen, and tracks whether one is up. The constructor stores its collaborators
 * and shows the loading screen at once. SetOverlayScreen hands off to a private show method, which
 * calls Hide first when a different type is visible. The two loading types draw through the
 * loading screen and refresh progress on each controller tick, while end-of-session uses the
 * controller's own overlay. Each type turns the UI camera off and Hide turns it back on. Show lets
 * the reward interceptor replace the requested type with the museum screen.
 */
using ValneRex;
using ValneRex.Framework;
using Uniject.Impl;
using System;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// The overlay screen. Allow the game to show a loading screen at certain times.
    /// </summary>
    public class OverlayScreen
    {
        private readonly IOverlayScreenController _overlayController;
        private readonly ProductConfigurator _configurator;
        /// <summary>
        /// This is the last type shown. Show with no argument reuses it, and each show method
        /// compares against it to decide whether to Hide first.
        /// </summary>
        private OverlayScreenType _currentOverlayScreenType;

        private IRewardInterceptor _rewardInterceptor;
        private ILoadingScreen _loadingScreen;
        private IProgress _loadingProgress;
        private ICameras _cameras;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayScreen"/> class.
        /// </summary>
        /// <param name="overlayController">The overlay controller.</param>
        /// <param name="configurator">The configurator.</param>
        public OverlayScreen(IOverlayScreenController overlayController,
            ProductConfigurator configurator,
            IRewardInterceptor rewardInterceptor,
            ILoadingScreen loadingScreen,
            IProgress loadingProgress,
            ICameras cameras)
        {
            _overlayController = overlayController;
            _configurator = configurator;
            _rewardInterceptor = rewardInterceptor;
            _loadingScreen = loadingScreen;
            _loadingProgress = loadingProgress;
            _cameras = cameras;

            // The loading screen is set up first, and then Show runs SetOverlayScreen again. If
            // rewards are due, that second call hides the loading screen and switches to the
            // museum screen. Otherwise it re-shows the loading screen without a Hide, because the
            // type already matches.
            SetOverlayScreen(OverlayScreenType.LoadingScreen);
            Show();
        }

        /// <summary>
        /// True from any show method until Hide. This is separate from the controller's Visible,
        /// which stays false for both loading types.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
        }


        public void SetOverlayScreen(OverlayScreenType screenType)
        {
            switch (screenType)
            {
                case OverlayScreenType.LoadingScreen:
                    ShowLoadingScreen();
                    break;
                case OverlayScreenType.EndOfSessionScreen:
                    ShowEndOfSession();
                    break;
                case OverlayScreenType.LanvaniaMuseumLoadingScreen:
                    ShowLanvaniaMuseumLoadingScreen();
                    break;
            }

            // The UI camera is turned off for every type, even one matching no case above, after
            // the Hide of a switch from another type; only Hide turns it back on.
            _cameras.CameraUI.Enabled = false;
        }

        private void ShowLoadingScreen()
        {
            // A repeat of the same type while visible skips Hide and simply shows the screen
            // again.
            if (_visible && _currentOverlayScreenType != OverlayScreenType.LoadingScreen)
            {
                Hide();
            }

            _currentOverlayScreenType = OverlayScreenType.LoadingScreen;

            _loadingScreen.Show(_configurator.LoadingScreenType);
            _overlayController.UpdateTick -= LoadingScreenTick; // Remove first incase it was already added
            // From now on, each controller tick runs LoadingScreenTick to copy progress into the
            // loading screen.
            _overlayController.UpdateTick += LoadingScreenTick;
            // The controller's overlay is kept hidden for loading screens; only the end-of-session
            // screen draws through it.
            _overlayController.Visible = false;
            _visible = true;
            _currentOverlayScreenType = OverlayScreenType.LoadingScreen;
        }

        private void ShowEndOfSession()
        {
            if (_visible && _currentOverlayScreenType != OverlayScreenType.EndOfSessionScreen)
            {
                Hide();
            }

            _currentOverlayScreenType = OverlayScreenType.EndOfSessionScreen;
            // This screen shows a configured material with no progress tick. Any tick left by a
            // loading screen was removed by Hide, either just above or earlier.
            _overlayController.SetOverlayScreen(_configurator.EndOfSessionMaterialPath);
            _overlayController.Visible = true;
            _visible = true;
            _currentOverlayScreenType = OverlayScreenType.EndOfSessionScreen;
        }

        private void ShowLanvaniaMuseumLoadingScreen()
        {
            if (_visible && _currentOverlayScreenType != OverlayScreenType.LanvaniaMuseumLoadingScreen)
            {
                Hide();
            }

            _currentOverlayScreenType = OverlayScreenType.LanvaniaMuseumLoadingScreen;

            // The selected reward picks the museum loading art, for example Tap shows
            // GoingToMuseumTapReward. Any other selection falls back to the configured loading
            // type.
            switch (_rewardInterceptor.SelectedReward())
            {
                case RewardSelection.Shake:
                    _loadingScreen.Show(LoadingScreenType.GoingToMuseumShakeReward);
                    break;
                case RewardSelection.Tap:
                    _loadingScreen.Show(LoadingScreenType.GoingToMuseumTapReward);
                    break;
                case RewardSelection.Stack:
                    _loadingScreen.Show(LoadingScreenType.GoingToMuseumStackReward);
                    break;
                default:
                    _loadingScreen.Show(_configurator.LoadingScreenType);
                    break;
            }
        
            _overlayController.UpdateTick -= LoadingScreenTick; // Remove first incase it was already added
            _overlayController.UpdateTick += LoadingScreenTick;
            _overlayController.Visible = false;
            _visible = true;
            _currentOverlayScreenType = OverlayScreenType.LanvaniaMuseumLoadingScreen;
        }

        private bool _visible;

        /// <summary>
        /// Instantly update the screen and show the specified text.
        /// Doesn't require a tick to update and it doesn't check to see if it changed.
        /// </summary>
        public void SetLoadingScreenText(string text)
        {
            _loadingScreen.LoadingText = text;
        }

        /// <summary>
        /// Show the overlay screen.
        /// </summary>
        public void Show(OverlayScreenType? overlayScreenType = null)
        {
            // Rewards take priority: when the interceptor says it is time, the requested type is
            // ignored. With no argument, the last type is shown again, so after Hide of an
            // end-of-session screen, Show() brings that screen back.
            if (_rewardInterceptor.TimeForRewards())
                SetOverlayScreen(OverlayScreenType.LanvaniaMuseumLoadingScreen);
            else
                SetOverlayScreen(overlayScreenType.HasValue ? overlayScreenType.Value : _currentOverlayScreenType);
        }

        public void ShowDelayed(int msToWait)
        {
            // A delayed show always brings up a plain loading screen, whatever was showing before.
            _delayOverlayType = OverlayScreenType.LoadingScreen;
            // Show runs once the controller raises WaitTimeReached after msToWait milliseconds.
            _overlayController.WaitTimeReached += ShowDelayed;
            _overlayController.Wait(msToWait);
        }

        public void Hide()
        {
            // StopWaiting pairs with the Wait that ShowDelayed starts.
            _overlayController.StopWaiting();
            _loadingScreen.Hide();
            _overlayController.UpdateTick -= LoadingScreenTick;
            _overlayController.Visible = false;
            _visible = false;
            // This is the only place the UI camera is re-enabled, undoing what SetOverlayScreen
            // does.
            _cameras.CameraUI.Enabled = true;
        }

        protected void LoadingScreenTick()
        {
            // The percent done and the current task name, translated by the configurator, are
            // pushed into the loading screen on every tick while it is subscribed.
            _loadingScreen.Progress = _loadingProgress.PercentDone;
            _loadingScreen.Status = _configurator.Translate(_loadingProgress.CurrentTask);
        }

        private OverlayScreenType _delayOverlayType;

        /// <summary>
        /// This is the WaitTimeReached handler that ShowDelayed attaches; callers use the public
        /// overload that takes an int.
        /// </summary>
        private void ShowDelayed(object sender, EventArgs eventArgs)
        {
            Show(_delayOverlayType);
        }
    }
}
