/*
 * Handles the coaster's play/stop and camera buttons, charging 100 Booster Bits through a confirm
 * menu before each ride. A toggle while riding stops the ride at once. While idle, the player
 * needs enough bits and the menu opens; its Yes removes the bits and raises PlayButtonPressed.
 * After the reward timer's warning, the next toggle shows a too-late message instead. A forced
 * Lets Go is held back until the current ride completes.
 */
using QuaviTix;
using QuaviTix.Extensions;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class MazelCoasterNavMenuController : MonoBehaviour, ICameraTrigger, IPlayTrigger
    {
        const int PAY_TO_RIDE_PRICE = 100;
        private bool _waitingToFinish;
        private bool _ridingLocked;
        private bool _tooLateMessageDisplayed;

        [Inject]
        private IStudentData _studentData = null;

        [Inject]
        private ITrackManager _trackManager = null;

        [Inject]
        private IRewardGameTimer _rewardGameTimer = null;

        [Inject("PayToRide")]
        IConfirmMenu _confirmMenu = null;

        [Inject]
        ILetsGoButton _letsGoButton = null;

        [Inject]
        MazelCoasterBoosterMessages _booster = null;

        public uNavMenuButton StoreButton;

        public event System.Action PlayButtonPressed;
        public event System.Action StopButtonPressed;
        public event System.Action CameraButtonPressed;


        public void Start()
        {
            _trackManager.CompletedRiding += CompletedRiding;
            // Once set, _ridingLocked stays true.
            _rewardGameTimer.Warning += () => { _ridingLocked = true; };
            _rewardGameTimer.ForceLetsGo += ForceLetsGo;

            _confirmMenu.YesPressed += PayToRideYesPressed;
            _confirmMenu.NoPressed += () => { StoreButton.EnableControl(); };
        }


        public void TogglePlaying()
        {
            // Only the first press after the lock is turned away; _tooLateMessageDisplayed lets
            // later presses reach the checks below.
            if (_ridingLocked && !_tooLateMessageDisplayed)
            {
                _booster.TooLateToRide();
                _tooLateMessageDisplayed = true;
                return;
            }

            // Off the ride, below 100 bits, a message is shown and no menu opens.
            if (!_trackManager.IsPlaying && _studentData.BoosterBits < PAY_TO_RIDE_PRICE)
            {
                _booster.NotEnoughMoneyToRide();
                return;
            }

            if (_trackManager.IsPlaying)
            {
                StopButtonPressed.RaiseAction();
                StoreButton.EnableControl();
            }
            else
            {
                _confirmMenu.ShowMenu("It costs " + PAY_TO_RIDE_PRICE + " Booster Bits to ride.", "Ok", "Cancel");
                // The store button stays disabled while the menu is open; the No handler
                // subscribed in Start re-enables it.
                StoreButton.DisableControl(false);
            }
        }

        private void PayToRideYesPressed()
        {
            _studentData.RemoveBoosterBits(PAY_TO_RIDE_PRICE);
            PlayButtonPressed.RaiseAction();
        }

        private void CompletedRiding()
        {
            if (_waitingToFinish)
                _letsGoButton.ForceLetsGo();
        }


        public void ToggleCamera()
        {
            CameraButtonPressed.RaiseAction();
        }


        /// <summary>
        /// If a ride is running, _waitingToFinish makes CompletedRiding press Lets Go when the ride
        /// ends.
        /// </summary>
        void ForceLetsGo()
        {
            if (_trackManager.IsPlaying)
                _waitingToFinish = true;
            else
                _letsGoButton.ForceLetsGo();
        }
    }
}
