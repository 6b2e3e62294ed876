/*
 * Runs a sing-along as three numbered states, each a method whose switch on
 * StateManager.Interaction performs one step per interaction; WaitFor holds progress until played
 * media ends, and any interaction past the last case repeats. Introduction plays one of two intro
 * videos, then waits for a press on the wall screen; PlayVideo plays the movie full screen, then
 * shows a small still of it over the background; RepeatOrLetsGo offers play again and next.
 * Standalone mode, read in Init, skips the introduction. The audio handlers tie button highlights
 * and wall screen flashing to narration clips by name.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.SingAndChant
{
    [ProductFeature(Product.BsP)]
    [ActivityVisibility(ReleaseLevel.R3, ReleaseVisibility.Hidden)]
    public class SingAndChant : Activity
    {
        #region Constants

        //State IDs
        private const int IntroductionState = 1;
        /// <summary>
        /// These numbers bind the State-attributed methods and are the targets passed to GoToState.
        /// </summary>
        private const int PlayVideoState = 2;
        private const int RepeatOrLetsGoState = 3;

        #endregion

        #region Variables

        private IGraphic _gBackground;

        /// <summary>
        /// Raised only by OnPlayAgainButton; at 0 PlayVideo creates and sizes the movie media, and
        /// from 2 on the play button is no longer offered.
        /// </summary>
        private int _timesPlayed;

        /// <summary>
        /// Chosen in Introduction interaction 0 and used to create the video in interaction 1.
        /// </summary>
        private string _sMikeIntro;
        private IVideo _vMikeIntro;
        private IGraphic _gWallscreen;
        private IVideo _vMovie;
        private IGraphic _gMovieStill;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;

        private bool _bStandAloneMode;

        private int _baseLayer;
        private int _wallScreenLayer;
        private int _videoLayer;
        private int _stillLayer;

        #endregion

        #region PublicProperties

        /// <summary>
        /// Protected accessors exposing the wall screen and movie to subclasses.
        /// </summary>
        protected IGraphic Test_gWallscreen
        {
            get { return _gWallscreen; }
        }

        protected IVideo Test_vMovie
        {
            get { return _vMovie; }
        }

        #endregion

        #region Constructor

        public SingAndChant(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        #endregion

        #region Methods

        protected override void Init()
        {
            // Only the exact value "Standalone" turns this on; a missing setting falls back to
            // "Normal".
            _bStandAloneMode = GetActivitySpecific("Mode", "Normal") == "Standalone";

            // Layer order makes the movie (30) draw over the still (20), the still over the wall
            // screen (10), and those over the background (1) and intro video (2).
            _baseLayer = 1;
            _wallScreenLayer = 10;
            _stillLayer = 20;
            _videoLayer = 30;
        }

        #region States
        [State(IntroductionState)]
        public void Introduction()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    // Standalone mode jumps straight to the movie; otherwise a RandomFactory
                    // result of 1 picks mike_dialog_2 and any other result picks mike_dialog_9.
                    if (_bStandAloneMode)
                    {
                        StateManager.GoToState(PlayVideoState);
                    }
                    else
                    {
                        //Mike does Intro or Intro2
                        _sMikeIntro = RandomFactory.Next(2) == 1 ? "mike_dialog_2" : "mike_dialog_9";                        
                    }

                    break;
                case 1:
                    _gBackground = InitializeGraphic("karaoke_screen");

                    _instruct2 = InitializeAudio("instruct2_nar", waitForDownload: true);

                    _vMikeIntro = InitializeVideo(_sMikeIntro);

                    _gWallscreen = InitializeGraphic("wall_screen");
                    // Disabling the wall screen first keeps further presses from firing the jump
                    // again, and restarting the timeout counts the press as input.
                    _gWallscreen.Pressed += (s, e) =>
                                            {
                                                _gWallscreen.Disable();
                                                TimeOutManager.Restart();
                                                StateManager.GoToState(PlayVideoState);
                                            };
                    break;
                case 2:
                    _gBackground.ZIndex = _baseLayer;
                    _gBackground.Location = new Point(0, 0);

                    _vMikeIntro.ZIndex = _baseLayer + 1;
                    _vMikeIntro.Location = new Point(0, 0);

                    break;
                case 3:
                    StateManager.WaitFor(_vMikeIntro.Play());
                    break;
                case 4:
                    // The intro video plays once per run, so it is released as soon as it ends.
                    _vMikeIntro.Dispose();
                    _vMikeIntro = null;

                    _gWallscreen.ZIndex = _wallScreenLayer;
                    _gWallscreen.Location = new Point(505, 27);

                    _gWallscreen.Enable();
                    AudioManager.PlayInstruction(_instruct2);
                    EnableUserInput(30*500); //restart if no input after 15 seconds
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayVideoState)]
        public void PlayVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Movie media is created only on the first pass; replays reuse the same
                    // objects.
                    if (_timesPlayed == 0)
                    {
                        _vMovie = InitializeVideo("movie");
                        _instruct3 = InitializeAudio("instruct3_overview_nar");
                        _gMovieStill = InitializeGraphic("movie_still");
                    }
                    break;
                case 1:            
                    _gMovieStill.Width = 800;
                    _gMovieStill.Height = 600;         
                    _gMovieStill.ZIndex = _stillLayer;

                    // In normal mode the background and wall screen are hidden and the full-screen
                    // still stays up until the overview narration finishes; standalone mode skips
                    // the narration.
                    if (!_bStandAloneMode)
                    {
                        SetUpForStandaloneMode();
                        _gMovieStill.Location = new Point(0, 0);                        
                        StateManager.WaitFor(AudioManager.Play(_instruct3));
                    }
                    break;
                case 2:
                    _gMovieStill.Visible = false;
                    _vMovie.Visible = true;
                    // Position and size are set only on the first pass and persist across replays.
                    if (_timesPlayed == 0)
                    {
                        _vMovie.ZIndex = _videoLayer;
                        _vMovie.Location = new Point(0, 0);
                        _vMovie.Resize(800, 600);
                    }
                    break;
                case 3:
                    StateManager.WaitFor(_vMovie.Play());
                    break;
                case 4:
                    _vMovie.Visible = false;
                    // Standalone mode ends through LetsGo; normal mode restores the background and
                    // shrinks the still to a 175x150 box spanning x 535 to 710 and y 75 to 225.
                    if (_bStandAloneMode)
                    {
                        LetsGo();
                    }
                    else
                    {
                        _gBackground.Visible = true;
                        _gMovieStill.ZIndex = _stillLayer;
                        _gMovieStill.Location = new Point(535, 75);
                        _gMovieStill.Resize(175, 150);
                        _gMovieStill.Visible = true;
                    }
                    break;
                case 5:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RepeatOrLetsGoState)]
        public void RepeatOrLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct4 = InitializeAudio("instruct4_nar");
                    _instruct5 = InitializeAudio("instruct5_nar");
                    break;
                case 1:
                    // Plays instruct4 then instruct5; once _timesPlayed reaches 2, the play button
                    // is disabled and instruct4 is removed, so only instruct5 plays.
                    AudioSequence sequence = InitializeAudioSequence(_instruct4, _instruct5);

                    if (_timesPlayed < 2)
                    {
                        NavBar.EnableButton(NavBarButton.PlayButton);
                    }
                    else
                    {
                        NavBar.DisableButton(NavBarButton.PlayButton);
                        sequence.Audios.RemoveAt(0);
                    }

                    NavBar.EnableButton(NavBarButton.NextStepButton);
                    
                    NavBar.LegacyShow();

                    AudioManager.PlayInstruction(sequence);
                    break;
                case 2:
                    // 30 * 500 is the same 15-second idle limit used after the introduction.
                    EnableUserInput(30 * 500);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void SetUpForStandaloneMode()
        {
            DisableUserInput();
            _gBackground.Visible = false;
            _gWallscreen.Visible = false;
        }
        #endregion

        #region Events

        /// <summary>
        /// Undoes the highlight or flashing that AudioStarted began for the same clip name;
        /// "letsgo" is handled like instruct5_nar, and other names are ignored.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "instruct4_nar":
                    NavBar.Unhighlight(NavBarButton.PlayButton);
                    break;
                case "letsgo":
                case "instruct5_nar":
                    NavBar.Unhighlight(NavBarButton.NextStepButton);
                    break;
                case "instruct2_nar":
                    _gWallscreen.StopFlashing();
                    break;
            }
        }

        /// <summary>
        /// Highlights the button a narration refers to while it plays, and flashes the wall screen
        /// during instruct2_nar.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "instruct4_nar":
                    NavBar.Highlight(NavBarButton.PlayButton);
                    break;
                case "letsgo":
                case "instruct5_nar":
                    NavBar.Highlight(NavBarButton.NextStepButton);
                    break;
                case "instruct2_nar":
                    _gWallscreen.StartFlashing();                
                    break;
            }
        }

        /// <summary>
        /// The count rises before the jump, so PlayVideo sees a nonzero value and reuses the
        /// existing movie media instead of recreating it.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            _timesPlayed++;
            _gBackground.Visible = false;
            DisableUserInput();
            StateManager.GoToState(PlayVideoState);
            base.OnPlayAgainButton();
        }
        #endregion

        #endregion
    }
}
