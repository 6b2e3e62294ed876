/*
 * Pauses an activity for a fixed interval and then hands control to the module connected as
 * OnDelayEnded. InternalRun is called with the state manager's current interaction. The TIMER step
 * starts a wait of the constructor's interval through the timer factory, and the SUCCESS step
 * finishes the module along that connection. Any other interaction value falls to the default
 * case.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.UI;

namespace SelvoVel.FluentReader
{
    class DelayTimerModule : BaseMultiStateActivityModule
    {
        #region Interactions
        /// <summary>
        /// The values are the interaction indexes the state manager reports, so the number on each
        /// member decides which step runs at that index.
        /// </summary>
        private enum INTERACTION
        {
            TIMER = 0,
            SUCCESS = 1
        }
        #endregion

        #region Public Fields
    
        public IActivityModule OnDelayEnded
        {
            get
            {
                return this.Connections["OnDelayEnded"];
            }
            set
            {
                this.Connections["OnDelayEnded"] = value;
            }
        }
        #endregion

        #region Private Fields
        // Activity timer to determine the duration of the delay
        private IActivityTimerFactory _activityTimerFactory;

        /// <summary>
        /// Length of the delay, fixed at construction and passed unchanged to WaitForDelay; no unit
        /// conversion happens in this class.
        /// </summary>
        private int _interval;
        #endregion

        #region Constructors and Destructors
        public DelayTimerModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar, 
            IActivityTimerFactory activityTimerFactory, int interval)
            : base(stateManager, audioManager,timeoutManager, navbar)
        {
            _activityTimerFactory = activityTimerFactory;
            _interval = interval;
        }
        #endregion

        #region Overridden Methods
        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.TIMER:
                    {

                        // Use the timer factory to create the timer
                        WaitForDelay(this._interval, this._activityTimerFactory);

                        break;
                    }
                case INTERACTION.SUCCESS:
                    {
                        // Fire the success connection 
                        this.FinishModule(this.OnDelayEnded);

                        break;
                    }
                default:
                    {
                        // Go to the next interaction
                        this._stateManager.RepeatInteraction();
                        break;
                    }
            }

        }
        #endregion
    }
}
