/*
 * Runs a three-state activity that plays an intro video, then a commercial video, then a replay
 * prompt that can loop back to the commercial. The three states share the audio, video and curtain
 * fields, which Intro_State loads at step 0, and each state advances one step per value of
 * StateManager.Interaction. _timesThroough counts visits to Replay and chooses which prompt is
 * spoken and which button is set up. The audio start and stop handlers flash nav-bar buttons while
 * their matching prompts play.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PhonicsCommercials
{
    [ActivityVisibility(ReleaseLevel.LearningCore, ReleaseVisibility.Visible)]
    [ProductFeature(Product.Engage)]
    public class PhonicsCommercials : Activity
    {
        /// <summary>
        /// State identifiers used both by the State attributes and by StateManager.GoToState.
        /// </summary>
        protected const int Introduction = 1;
        protected const int Commerical = 2;
        protected const int Replay = 3;

        IVideo _intro;
        IVideo _commercial;
        IGraphic _curtains;

        IAudio _playAgain;
        IAudio _letsGo;
        IAudio _letsGoCut;

        /// <summary>
        /// Counts entries into Replay_State and selects the prompt for each pass; it is never
        /// reset, so later passes keep the final prompt.
        /// </summary>
        int _timesThroough;

        public PhonicsCommercials(ActivityDependencies dependencies) : base(dependencies) { }

        /// <summary>
        /// Exposes the prompt to derived classes; it stays null until Intro_State runs step 0.
        /// </summary>
        protected IAudio PlayAgain
        {
            get
            {
                return _playAgain;
            }
        }

        protected IVideo Intro
        {
            get
            {
                return _intro;
            }
        }

        [State(Introduction)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // All three prompts are loaded here once, so Replay can use them on every
                    // later pass.
                    _letsGo = InitializeAudio("lets_go", AudioType.Instruct, AudioRequirement.Mandatory, true);
                    _letsGoCut = InitializeAudio("lets_go_cut", AudioType.Instruct, AudioRequirement.Mandatory, true);
                    _playAgain = InitializeAudio("see_again", AudioType.Instruct, AudioRequirement.Mandatory, true);

                    _intro = InitializeVideo("intro_jingle", null, true);
                    _curtains = InitializeGraphic("curtains");
                    break;
                case 1:
                    _intro.Location = new Point(0, 0);
                    StateManager.WaitFor(_intro.Play());
                    break;
                case 2:
                    // The curtains go behind other content (ZIndex -1) before the intro is
                    // released and control moves on.
                    _curtains.Location = Point.Origin;
                    _curtains.ZIndex = -1;
                    _intro.Dispose();
                    StateManager.GoToState(Commerical);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Commerical)]
        public void Commercial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    // The video is created only on the first visit, so returning here from Replay
                    // or the Play Again button reuses the same instance.
                    if (_commercial == null)
                    {
                        _commercial = InitializeVideo("CommercialVideo", null, true);
                    }

                    break;
                case 1:
                    _commercial.Location = new Point(0, 0);
                    break;
                case 2:
                    _commercial.Visible = true;
                    // The state waits for playback to finish before step 3 moves on to Replay.
                    StateManager.WaitFor(_commercial.Play());
                    break;
                case 3:
                    StateManager.GoToState(Replay);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Replay)]
        public void Replay_State()
        {
            switch(StateManager.Interaction) {

                case 0:
					AudioSequence sequence;

                    // Pass 0 speaks "see_again", pass 1 speaks "see_again" then "lets_go", and
                    // pass 2 and later speak only "lets_go_cut" and disable Play Again.
                    switch (_timesThroough)
                    {
                        case 0:
                            NavBar.EnableButton(NavBarButton.PlayAgain, false);
                            sequence = new AudioSequence(_playAgain);
                            break;
                        case 1:
                            NavBar.EnableButton(NavBarButton.LetsGo, false);
                            sequence = new AudioSequence(_playAgain, _letsGo);
                            break;
                        default:
                            NavBar.DisableButton(NavBarButton.PlayAgain, true);
                            sequence = new AudioSequence(_letsGoCut);
                            break;
                    }

                    // The increment comes after the switch, so the count selects the prompt for
                    // the current pass.
                    _timesThroough++;

                    NavBar.LegacyShow(false, false);

                    StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
                    break;

                case 1:

                    EnableUserInput(15000, false);
                    break;

                default:

                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The Play Again button flashes while "see_again" plays and the Lets Go button flashes
            // during either "lets_go" prompt, so the cue follows the spoken prompt.
            if (e.AudioRecord.Name == "see_again")
            {
                NavBar.StartFlashing(NavBarButton.PlayAgain);
            }
            if (e.AudioRecord.Name == "lets_go" || e.AudioRecord.Name == "lets_go_cut")
            {
                NavBar.StartFlashing(NavBarButton.LetsGo);
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors the start handler, so each button stops flashing when its own prompt ends.
            if (e.AudioRecord.Name == "see_again")
            {
                NavBar.StopFlashing(NavBarButton.PlayAgain);
            }
            if (e.AudioRecord.Name == "lets_go" || e.AudioRecord.Name == "lets_go_cut")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
        }

        public override void OnPlayAgainButton()
        {
            // Current prompt audio is stopped before jumping back, so it does not play over the
            // commercial.
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(Commerical);
        }
    }
}
