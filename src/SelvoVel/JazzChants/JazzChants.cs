/*
 * Runs a chant-video activity as a state machine: each State method branches on
 * StateManager.Interaction, doing one step per interaction number, and the default branches call
 * RepeatInteraction. In normal mode, Setup builds the screen, plays an overview video and starts
 * the chant download in the background. It then wires the play button to jump to PlayChant, which
 * waits for the download, plays the chant and counts the play. AgainOrLetsGo then offers a replay
 * or, after the third play, only the Lets Go prompt. DownloadMedia reads the "Mode" setting, and
 * standalone mode trims the media set to the chant and the lets-go audio, so Setup jumps straight
 * to StandAlone.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using QuaviTix;
using SelvoVel;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;


namespace SelvoVel.JazzChants
{
    [ProductFeature(Product.Lordarex)]
    [ActivityVisibility(ReleaseLevel.Internal, ReleaseVisibility.All)]
    public class JazzChants : Activity
    {

        /// <summary>
        /// Setup's State attribute uses the literal 1 rather than this constant, so the two must
        /// stay equal.
        /// </summary>
        private const int Setup_State = 1;
        private const int PlayChant_State = 2;
        private const int PlayAgainOrLetsGo_State = 3;
        private const int StandaloneMode_State = 10;
        /// <summary>
        /// This is the slider's only position; it is set once in Setup and never moved.
        /// </summary>
        private static readonly Point SLIDER_TOP_LOCATION = new Point(220,475);
        private static readonly Point PLAY_LOCATION = new Point(309, 453);
        private static readonly Point LISTEN_AGAIN_LOCATION = new Point(299, 488);
        private static readonly Point RECORD_LOCATION = new Point(299, 537);
        /// <summary>
        /// The overview, title screen and chant all get a RegPoint at their own centre, so this
        /// point is where their centres land.
        /// </summary>
        private static readonly Point CHANT_LOCATION = new Point(408, 259);
        /// <summary>
        /// Used only in standalone mode, where the chant's x is 800 / 2 = 400.
        /// </summary>
        private const int SCREEN_WIDTH = 800;
        private const int SCREEN_HEIGHT = 600;
        /// <summary>
        /// This is the box the chant is fitted into; Setup resizes the title screen with the same
        /// 516 by 324 literals so the two line up.
        /// </summary>
        private const int CHANT_MAX_WIDTH = 516;
        private const int CHANT_MAX_HEIGHT = 324;
        /// <summary>
        /// In standalone mode, this video and the KEY_LETSGO audio are the only media left in the
        /// set.
        /// </summary>
        private const string KEY_CHANT = "Chant";
        private const string KEY_LETSGO = "JC_4";

        private IVideo _overview;
        private IVideo _chant;
        /// <summary>
        /// Returned by the chant download started in Setup, and waited on by PlayChant before the
        /// chant is resized or played.
        /// </summary>
        private DownloadWaitEvent _chantWait;

        private IGraphic _titleScreen;

        private IGraphic _background;
        private IButtonSprite _play;
        private IButtonSprite _slider;
        private IButtonSprite _listenAgain;
        private IButtonSprite _record;

        //Audio throughout the activity
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;

        /// <summary>
        /// Set in DownloadMedia, which runs before Setup reads it in its first interaction.
        /// </summary>
        private bool _isStandalone;

        /// <summary>
        /// Counts completed chant playbacks; AgainOrLetsGo uses it to offer replays until it
        /// reaches 3.
        /// </summary>
        private int _timesPlayed;
        

        #region States and Constructor

        public JazzChants(ActivityDependencies dependencies) :
            base(dependencies)
        {
        }




        //[OVERRIDE] as in activity override as the name implies
        protected override void DownloadMedia()
        {
            // When no "Mode" setting is given, this defaults to "Normal". The lowercase comparison
            // means "Standalone" or "STANDALONE" also select standalone mode.
            string mode = GetActivitySpecific("Mode", "Normal");
            _isStandalone = (mode.ToLower() == "standalone");
            if (_isStandalone)
            {
                //Remove all graphics
                for (int iter = MediaSet.Graphics.Count - 1; iter >= 0; iter--)
                {
                    // The loop walks from the last index down, so removing the key at the current
                    // position never shifts the positions still to be visited.
                    string key = MediaSet.Graphics.Keys.ElementAt(iter);
                    MediaSet.Graphics.Remove(key);
                }
                //Remove all animations
                for (int iter = MediaSet.Animations.Count - 1; iter >= 0; iter--)
                {
                    string key = MediaSet.Animations.Keys.ElementAt(iter);
                    MediaSet.Animations.Remove(key);
                }
                //Remove all audio except for the let's go audio
                for (int iter = MediaSet.Audios.Count - 1; iter >= 0; iter--)
                {
                    // Audio keys are objects compared by their Name, whereas the graphic and video
                    // keys are plain strings.
                    var key = MediaSet.Audios.Keys.ElementAt(iter);
                    if (key.Name != KEY_LETSGO)
                    {
                        MediaSet.Audios.Remove(key);
                    }
                }
                //Remove all videos but the main chant
                for (int iter = MediaSet.Videos.Count - 1; iter >= 0; iter--)
                {
                    string key = MediaSet.Videos.Keys.ElementAt(iter);
                    if (key != KEY_CHANT)
                    {
                        MediaSet.Videos.Remove(key);
                    }
                }

            }
            //Continue as usual
            base.DownloadMedia();
        }

        #endregion

        #region Functionality

        // -Initializes graphics
        // -level 2 sprites play button + animations should be loaded in the beginning to provide quick feedback
        // -Default button animations installed
        [State(1)]
        public void Setup()
        {
            // Interaction 0 only picks the mode; the screen is built from interaction 1 onward, so
            // standalone mode never touches the graphics it removed.
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_isStandalone)
                        StateManager.GoToState(StandaloneMode_State);
                    break;


                case 1:
                    //Initialize video overview that will shaow that the chant will be played 
                    _background = InitializeGraphic("background");
                    // Only the play button gets highlight and depressed images; the other three
                    // are dim placeholders that stay grayed.
                    _play = InitializeButtonSprite("playbutton", "playbutton_hi", "playdepressed", _background);
                    _slider = InitializeButtonSprite("slider_dim", null, null, _background);
                    _listenAgain = InitializeButtonSprite("listenagain_dim", null, null, _background);
                    _record = InitializeButtonSprite("recordbutton_dim", null, null, _background);
                    _overview = InitializeVideo("Overview");
                    break;


                case 2:
                    //position everything
                    _background.Location = new Point(0, 0);
                    _play.Location = PLAY_LOCATION;
                    _slider.Location = SLIDER_TOP_LOCATION;
                    _listenAgain.Location = LISTEN_AGAIN_LOCATION;
                    _record.Location = RECORD_LOCATION;
                    //gray out as default
                    _listenAgain.Gray();
                    _record.Gray();
                    _slider.Gray();

                    // Kept hidden until interaction 4, after the RegPoint has been centred, so it
                    // never shows at a wrong offset.
                    _overview.Visible = false;
                    _overview.Location = CHANT_LOCATION;
                    break;


                case 3:
                    //Position Chant Overview Instruction Video regpoint and video
                    _overview.RegPoint =new Point(_overview.Width / 2, _overview.Height / 2);
                    break;


                case 4:
                    _overview.Visible = true;
                    // The title screen and the first instruction are loaded while the overview
                    // plays; the next interaction comes only after playback ends.
                    StateManager.WaitFor(_overview.Play());
                    //Load Titlescreen to be displayed after video
                    _titleScreen = InitializeGraphic("TitleScreen");
                    //Cue Up Audio
                    _instruct1 = InitializeAudio("JC_1", AudioType.Voiceover, AudioRequirement.Required);
                    // The play button flashes only while the first instruction is speaking.
                    _instruct1.Started += clickPlayAudioStarted;
                    _instruct1.Stopped += clickPlayAudioStopped;
                    break;


                case 5:
                    // This is safe because interaction 4 waited for the overview to finish
                    // playing.
                    _overview.Dispose();
                    break;


                case 6:
                    //aggresively load the chant
                    _chant = Factory.VideoFactory.Create(AudioManager, MediaSet, KEY_CHANT);
                    _chantWait = _chant.Download();
                    //resize and reposition title screen
                    _titleScreen.Resize(516, 324, true, true);
                    _titleScreen.RegPoint = new Point(_titleScreen.Width / 2, _titleScreen.Height / 2);
                    _titleScreen.Location = CHANT_LOCATION;

                    //activate button animations such that when tapping on play it plays chant
                    _play.Enable();

                    _play.PressBegan += (object s, PressEventArgs e) => _play.Highlight();
                    _play.PressEnded += (object s, PressEventArgs e) => _play.Unhighlight();
                    // Cuts off any speaking instruction and disables both the button and user
                    // input before changing state, so a second press cannot start the chant twice.
                    // This handler stays attached, so later replays from AgainOrLetsGo also come
                    // through here.
                    _play.Pressed += (object s, PressEventArgs e) =>
                    {
                        AudioManager.InterruptAllAudio();
                        _play.ShowDepressed();
                        _play.StopFlashing();
                        _play.Disable();
                        DisableUserInput(true);
                        StateManager.GoToState(PlayChant_State);
                    };

                    //Play the instructions in the hint box or not
                    if (IsFirstTimeEver)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
                    else
                        AudioManager.PlayInstruction(_instruct1,false);

                    break;

                case 7:
                    EnableUserInput(15000, false);
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }



        [State(PlayChant_State)]
        public void PlayChant()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Hide title and wait for the chant to finish downloading
                    _titleScreen.Visible = false;
                    // The download may already be complete, having started in Setup's interaction
                    // 6.
                    StateManager.WaitFor(_chantWait);
                    break;


                case 1:
                    // The chant is fitted into the 516 by 324 box, and its centre is then placed
                    // on CHANT_LOCATION.
                    _chant.Resize(CHANT_MAX_WIDTH, CHANT_MAX_HEIGHT, true);
                    _chant.RegPoint = new Point(_chant.Width / 2, _chant.Height / 2);
                    _chant.Location = CHANT_LOCATION;
                    _chant.Visible = true;
                    break;


                case 2:
                    StateManager.WaitFor(_chant.Play());
                    break;


                // Reached after the chant finishes playing. The count is raised here, so it counts
                // full playbacks, and the title screen returns in the chant's place.
                case 3:
                    _play.ShowNormal();
                    _chant.Visible = false;
                    _titleScreen.Visible = true;
                    _timesPlayed++;
                    StateManager.GoToState(PlayAgainOrLetsGo_State);
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }



        [State(PlayAgainOrLetsGo_State)]
        public void AgainOrLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Lets Go is available after every playback, whether or not a replay is still
                    // offered.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    // After plays 1 and 2, the activity offers a replay with JC_2 followed by
                    // JC_3. After play 3, only the lets-go audio is used and the chant is
                    // disposed, because it will not be played again.
                    if (_timesPlayed < 3)
                    {
                        _instruct2 = InitializeAudio("JC_2", AudioType.Voiceover, AudioRequirement.Required);
                        _instruct3 = InitializeAudio("JC_3", AudioType.Voiceover, AudioRequirement.Required);
                        _instruct2.Started += clickPlayAudioStarted;
                        _instruct2.Stopped += clickPlayAudioStopped;
                        _instruct3.Started += clickLetsGoAudioStarted;
                        _instruct3.Stopped += clickLetsGoAudioStopped;
                    }
                    else
                    {
                        _instruct4 = InitializeAudio(KEY_LETSGO, AudioType.Voiceover, AudioRequirement.Required);
                        _instruct4.Started += clickLetsGoAudioStarted;
                        _instruct4.Stopped += clickLetsGoAudioStopped;
                        _chant.Dispose();
                    }
                    break;


                case 1:
                    if (_timesPlayed < 3)
                    {
                        // In the sequence, JC_2 makes the play button flash and JC_3 makes the
                        // Lets Go button flash, through the Started and Stopped handlers attached
                        // above.
                        var seq = new AudioSequence(new IAudio[] { _instruct2, _instruct3 });
                        AudioManager.PlayInstruction(seq, false);
                    }
                    else
                    {
                        AudioManager.PlayInstruction(_instruct4, false);
                    }
                    break;


                case 2:
                    if (_timesPlayed < 3)
                    {
                        _play.Enable();
                        // The play button was disabled by its Pressed handler, so re-enabling it
                        // here is what allows a replay.
                        _play.StartFlashing();
                    }
                    else
                    {
                        // After the third play, the button is grayed so the chant cannot be
                        // started again.
                        _play.Gray();
                    }
                  
                    EnableUserInput(15000, false);
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        [State(StandaloneMode_State)]
        public void StandAlone()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Make sure Chant is downloaded
                    _chant = InitializeVideo(KEY_CHANT);
                    break;

                case 1:
                    //Reposition and play always
                    _chant.Visible = false;
                    // This places the chant at (400, 300), the screen centre, while it is still
                    // hidden.
                    _chant.Location = new Point(SCREEN_WIDTH / 2, 300);
                    break;

                case 2:
                    //Play the chant
                    _chant.RegPoint = new Point(_chant.NaturalWidth / 2, _chant.NaturalHeight / 2);
                    _chant.Visible = true;
                    StateManager.WaitFor(_chant.Play());
                    break;

                case 3:
                    //Tell them to move on
                    _instruct4 = InitializeAudio(KEY_LETSGO, AudioType.Voiceover, AudioRequirement.Required);
                    break;


                case 4:
                    // The flashing handlers are attached before the audio is passed to
                    // WaitForInstruction, so the Lets Go button can flash with it.
                    _instruct4.Started += clickLetsGoAudioStarted;
                    _instruct4.Stopped += clickLetsGoAudioStopped;
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;


                case 5:
                    EnableUserInput(15000, false);
                    WaitForInstruction(_instruct4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }



        /// <summary>
        /// Shared by the JC_1 and JC_2 instructions, so the play button stops flashing when either
        /// one ends.
        /// </summary>
        private void clickPlayAudioStopped(object sender, AudioEventArgs e)
        {
            _play.StopFlashing();
        }

        private void clickPlayAudioStarted(object sender, AudioEventArgs e)
        {
            _play.StartFlashing();
        }

        /// <summary>
        /// Shared by the JC_3 and KEY_LETSGO instructions.
        /// </summary>
        private void clickLetsGoAudioStopped(object sender, AudioEventArgs e)
        {
            NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        private void clickLetsGoAudioStarted(object sender, AudioEventArgs e)
        {
             NavBar.StartFlashing(NavBarButton.LetsGo);
        }

        #region Debugging
        //to check if picture is properly being updated
        protected IButtonSprite test_play
        {
            // These accessors let subclasses read the private play button and chant video.
            get { return _play; }
        }

        protected IVideo test_chant
        {
            get { return _chant; }
        }
        #endregion
    }
}
