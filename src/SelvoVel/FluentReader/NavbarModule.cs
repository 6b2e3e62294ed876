/*
 * Adjusts the navigation bar as one step of an activity. It enables one list of buttons, disables
 * another, then either turns on user input or hides the bar, and finally moves on through the
 * OnNavbarDone connection. Each call to InternalRun handles only the step that matches the state
 * manager's current interaction, so the enum numbering sets the order in which these changes are
 * applied.
 */
using ValneRex.Manager;
using ValneRex.UI;
using ValneRex.Enum;

namespace SelvoVel.FluentReader
{
    class NavbarModule : BaseMultiStateActivityModule
    {
        #region Interactions
        private enum INTERACTION
        {
            SHOW = 0,
            DISABLE = 1,
            ENABLE = 2,
            SUCCESS = 3
        }
        #endregion

        #region Public Fields
        public bool ShowNavbar { get; set; }

        /// <summary>
        /// Either list may stay null, which is the constructor's value, and its step then does
        /// nothing; an empty array has the same effect.
        /// </summary>
        public NavBarButton[] ButtonsToEnable { get; set; }
        public NavBarButton[] ButtonsToDisable { get; set; }
        #region Connections
        public IActivityModule OnNavbarDone
        {
            get
            {
                return this.Connections["OnNavbarDone"];
            }
            set
            {
                this.Connections["OnNavbarDone"] = value;
            }
        }
        #endregion
        #endregion

        #region Private Fields
        /// <summary>
        /// This is the same navbar instance that is passed to the base constructor, kept here so
        /// the steps can call it directly.
        /// </summary>
        private INavBar _navbar;
        #endregion

        #region Constructors and Destructors
        public NavbarModule(IStateManager stateManager, IAudioManager audioManager,ITimeOutManager timeoutManager, INavBar navbar)
            : base(stateManager, audioManager,timeoutManager, navbar)
        {
            ButtonsToEnable = null;
            ButtonsToDisable = null;
            _navbar = navbar;
        }
        #endregion

        #region Overridden Methods

        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.SHOW:
                    {
                        // Enable the buttons
                        if (this.ButtonsToEnable != null)
                        {
                            foreach (NavBarButton button in this.ButtonsToEnable)
                                this._navbar.EnableButton(button, false);

                        }
                        break;
                    }
                // Because this step follows SHOW, a button listed in both arrays ends up disabled:
                // if both lists hold the same button, it is enabled at index 0 and disabled again
                // at index 1.
                case INTERACTION.DISABLE:
                    {
                        // Disable the buttons
                        if (this.ButtonsToDisable != null)
                        {
                            foreach (NavBarButton button in this.ButtonsToDisable)
                                this._navbar.DisableButton(button, true);
                        }
                        break;
                    }
                case INTERACTION.ENABLE:
                    {

                        // When ShowNavbar is false the bar is hidden instead, and EnableUserInput
                        // is not called in this step.
                        if (this.ShowNavbar)
                        {
                            EnableUserInput();
                        }
                        else
                        {
                            this._navbar.LegacyHide(false);
                        }
                       
                        break;
                    }
                case INTERACTION.SUCCESS:
                    {
                        this.FinishModule(this.OnNavbarDone);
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
