/*
 * Runs a congratulations activity as two states driven by the state manager's interaction counter.
 * Certificate loads the video and audio on its first interaction. It then plays the video and the
 * congratulations narration. With printing enabled it flashes the printer button and plays an
 * instruction; otherwise it goes straight to Finish. Pressing the printer button is the other
 * route to Finish. Finish relies on the "letsgo" audio that Certificate loaded, so Certificate
 * must run first.
 */
using System;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.CongratulationsScreen
{
    using AudioType = Interface.Enum.AudioType;

    [ActivityVisibility(ReleaseLevel.Unpublished, ReleaseVisibility.Internal)]
    [ProductFeature(Product.All)]
    public class CongratulationsScreen : Activity
    {
        #region Constructor

        public CongratulationsScreen(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        #endregion

        #region State Logic

        protected const int Certificate = 1;
        protected const int Finish = 2;

        /// <summary>
        /// These media fields are set in Certificate and read later, including in Finish.
        /// </summary>
        private IVideo _congratsVideo;
        private IAudio _congratulations;
        private IAudio _letsGo;
        private IAudio _instruct1;

        [State(Certificate)]
        public void Certificate_State()
        {
            switch (StateManager.Interaction)
            {
                // The instruction audio is only loaded when printing is enabled, matching the only
                // place it is played.
                case FirstInteraction:
                    _congratsVideo = InitializeVideo("congrats_screenAnim", null, true);
                    _congratulations = InitializeAudio("Congratulations", AudioType.Narration, AudioRequirement.Required, true);
                    _letsGo = InitializeAudio("letsgo", AudioType.Dialog, AudioRequirement.Required, true);

                    if (IsPrintingEnabled)
                    {
                        _instruct1 = InitializeAudio("Instruct1", AudioType.Narration, AudioRequirement.Required, true);
                    }
                    break;

                case 1:
                    _congratsVideo.Location = new Point(0, 0);
                    // Each numbered case handles one interaction step, and WaitFor ties the step
                    // to the playback it starts.
                    StateManager.WaitFor(_congratsVideo.Play());
                    break;

                case 2:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_congratulations, false));
                    break;

                case 3:
                    if (IsPrintingEnabled)
                    {
                        NavBar.EnableButton(NavBarButton.PrinterButton, false);
                        NavBar.StartFlashing(NavBarButton.PrinterButton);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
                    }
                    else
                    {
                        // Without printing there is nothing to wait for, so the user skips the
                        // printer prompt entirely.
                        StateManager.GoToState(Finish);
                    }
                    break;

                case 4:
                    EnableUserInput(15000, false);
                    break;

                default:
                    // Interaction numbers past the last case repeat the current interaction
                    // instead of running a new step.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Finish)]
        public void Finish_State()
        {
            switch (StateManager.Interaction)
            {
                case FirstInteraction:
                    // Disable homebutton
                    NavBar.EnableButton(NavBarButton.HomeButton, false);
                    break;

                case 1:
                    // The handler is attached before case 2 plays the audio, so the home button
                    // starts flashing when the clip begins.
                    _letsGo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.HomeButton);
                    break;

                case 2:
                    AudioManager.PlayInstruction(_letsGo, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion State Logic

        #region Event Handlers
        public override void OnPrinterButton()
        {
            NavBar.StopFlashing(NavBarButton.PrinterButton);
            // The flashing stops before the base printer handling runs, and only afterwards does
            // the activity move on to Finish.
            base.OnPrinterButton();
            StateManager.GoToState(Finish);
        }
        #endregion Event Handlers
    }
}
