/*
 * Runs a four-state activity. A title screen and intro video lead to a hub where a screen graphic
 * and a camera graphic start a watch step or a practice step, and each step returns to the hub.
 * Inside each state method, StateManager.Interaction picks the current step. WaitFor holds a step
 * until its audio or video ends, and the default case calls RepeatInteraction once the listed
 * steps run out. The counter _timesThrough is shared by every state and ResetScene; it picks the
 * hub's instruction and whether the camera is placed. The audio start and stop handlers make a
 * graphic flash while a clip naming it plays.
 */
using ValneRex.Event;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Static;
using ValneRex.Media;
using ValneRex.Framework;

namespace SelvoVel.LetsTalk
{
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Dev, ReleaseVisibility.None)]
    public class LetsTalk : Activity
    {
        /// <summary>
        /// State ids that link each [State] method to the GoToState calls made by the other states
        /// and the press handlers.
        /// </summary>
        protected const int Intro_State = 1;
        protected const int Choose_State = 2;
        protected const int Watch_State = 3;
        protected const int Practice_State = 4;

        private IGraphic _camera;
        private IGraphic _background;
        private IGraphic _screen;

        /// <summary>
        /// Gives derived classes read-only access to the hub screen graphic, which is otherwise
        /// private.
        /// </summary>
        protected IGraphic Test_Screen
        {
            get { return _screen; }
        }

        /// <summary>
        /// Gives derived classes read-only access to the hub camera graphic.
        /// </summary>
        protected IGraphic Test_Camera
        {
            get { return _camera; }
        }

        private IGraphic _introGraphic;
        private IVideo _mikeIntro;
        private IVideo _movieIntro;
        private IVideo _scene1;
        private IVideo _scene2;

        /// <summary>
        /// Gives derived classes read-only access to each scene video; each is only set while its
        /// state runs.
        /// </summary>
        protected IVideo Test_Scene1
        {
            get { return _scene1; }
        }

        protected IVideo Test_Scene2
        {
            get { return _scene2; }
        }

        private IAudio _instruct3;
        private IAudio _introMusic;

        private AudioSequence _instruct2;
        private AudioSequence _instruct4;
        private AudioSequence _instruct5;
        private AudioSequence _instruct7;
        private AudioSequence _instruct11;
        /// <summary>
        /// Init sets this to 1. Watch raises it only from 1 to 2, and Practice adds one every time.
        /// So watch, practice, practice gives 1→2→3→4, and a fourth hub visit plays the final
        /// instruction.
        /// </summary>
        private int _timesThrough;
        /// <summary>
        /// Set on the first Practice entry. After that, the hub stops re-enabling the screen
        /// graphic.
        /// </summary>
        private bool _clickedCamera;

        public LetsTalk(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override void Init()
        {
            // Starts at 1 so the first hub visit takes the _instruct3 branch of ChooseWhatToDo.
            _timesThrough = 1;
        }

        [State(Intro_State)]
        public void Introduction()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Title assets are loaded in a step of their own, before case 1 places and
                    // shows them.
                    _introGraphic = InitializeGraphic("TitleScreen");
                    _introMusic = InitializeAudio("IntroMusic", AudioType.Effect);
                    break;
                case 1:
                    _introGraphic.Location = new Point(0, 0);
                    // Waiting on the music keeps the title up until the clip ends, so case 2 does
                    // not dispose it early.
                    StateManager.WaitFor(AudioManager.Play(_introMusic, false));
                    break;
                case 2:
                    // The title is dropped, then the hub graphics and every instruction clip are
                    // created once here. ChooseWhatToDo and Practice reuse them on every later
                    // pass.
                    _introGraphic.Dispose();
                    _background = InitializeGraphic("background");
                    _camera = InitializeGraphic("camera");
                    _screen = InitializeGraphic("screen");
                    _mikeIntro = InitializeVideo("MikeIntro");

                    _instruct2 = InitializeAudioSequence(
                            InitializeAudio("Instruct2", AudioType.Instruction, AudioRequirement.Replayable),
                            InitializeAudio("Instruct2a", AudioType.Instruction),
                            InitializeAudio("Instruct2b", AudioType.Instruction, AudioRequirement.Additional),
                            InitializeAudio("Instruct2c", AudioType.Instruction, AudioRequirement.Additional),
                            InitializeAudio("Instruct2Post", AudioType.Instruction, AudioRequirement.Replayable)
                        );
                    _instruct3 = InitializeAudio("Instruct3", AudioType.Instruction);
                    _instruct4 = InitializeAudioSequence(
                            InitializeAudio("Instruct4a", AudioType.Instruction),
                            InitializeAudio("Instruct4b", AudioType.Instruction)
                        );
                    // This sequence reuses the Instruct2a to Instruct2c clips between its own
                    // opening and closing clips.
                    _instruct5 = InitializeAudioSequence(
                            InitializeAudio("Instruct5", AudioType.Instruction, AudioRequirement.Replayable),
                            InitializeAudio("Instruct2a", AudioType.Instruction),
                            InitializeAudio("Instruct2b", AudioType.Instruction, AudioRequirement.Additional),
                            InitializeAudio("Instruct2c", AudioType.Instruction, AudioRequirement.Additional),
                            InitializeAudio("Instruct5b", AudioType.Instruction, AudioRequirement.Replayable)
                        );
                    // Instruct10_letsgo inside this sequence is one of the names that starts the
                    // Show button flash in AudioManager_AudioStarted.
                    _instruct7 = InitializeAudioSequence(
                            InitializeAudio("Instruct7", AudioType.Instruction, AudioRequirement.Replayable),
                            InitializeAudio("Instruct10_letsgo", AudioType.Instruction),
                            InitializeAudio("Instruct7b", AudioType.Instruction, AudioRequirement.Replayable)
                        );
                    _instruct11 = InitializeAudioSequence(
                            InitializeAudio("Instruct11", AudioType.Instruction, AudioRequirement.Replayable),
                            InitializeAudio("Instruct11b", AudioType.Instruction, AudioRequirement.Replayable)
                        );
                    break;
                case 3:
                    _mikeIntro.Location = new Point(0, 0);
                    StateManager.WaitFor(_mikeIntro.Play());
                    break;
                case 4:
                    // The video is moved offscreen before it is disposed, and the hub layout is
                    // then drawn in its place.
                    _mikeIntro.Location = SpriteConstants.OffscreenLocation;
                    _mikeIntro.Dispose();
                    _background.Location = new Point(0, 0);
                    // Only the screen gets a hub position here. The camera is first positioned by
                    // ResetScene once _timesThrough is above 1.
                    _screen.Location = new Point(625, 147);
                    _screen.RegPoint = new Point(119, 120);
                    // These handlers are attached once. Every later press, on any pass, jumps
                    // straight to Practice or Watch.
                    _camera.Pressed += (s, e) => StateManager.GoToState(Practice_State);
                    _screen.Pressed += (s, e) => StateManager.GoToState(Watch_State);
                    // The hub's first instruction must finish before case 5 hands over to
                    // ChooseWhatToDo.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));
                    break;
                case 5:
                    StateManager.GoToState(Choose_State);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Choose_State)]
        public void ChooseWhatToDo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off while the prompt plays. _timesThrough picks the prompt: 1
                    // plays _instruct3 (screen flashes), 2 plays _instruct4 (screen then camera
                    // flash), 3 plays _instruct7 with the Show button enabled, and 4 or more hides
                    // both graphics and plays _instruct11.
                    UserInput.Disable();
                    if (_timesThrough < 2)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3, false));
                    }
                    else if (_timesThrough < 3)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4, false));
                    }
                    else if (_timesThrough < 4)
                    {
                        NavBar.EnableButton(NavBarButton.Show, false);
                        NavBar.LegacyShow(false, false);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7, false));
                    }
                    else
                    {

                        _screen.Location = SpriteConstants.OffscreenLocation;
                        _camera.Location = SpriteConstants.OffscreenLocation;
                        NavBar.EnableButton(NavBarButton.Show, false);
                        NavBar.LegacyShow(false, false);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11, false));
                    }
                    break;
                case 1:
                    // ResetScene disables the screen after the first watch. It comes back here
                    // only until the camera has been pressed, so after a practice it stays
                    // disabled.
                    if (!_clickedCamera)
                {
                        _screen.Enable();
                    }
                    _camera.Enable();
                    // Input is re-enabled only after case 0's prompt has finished.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Watch_State)]
        public void Watch()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is turned off and the intro movie is loaded a step before it is shown.
                    DisableUserInput();
                    _movieIntro = InitializeVideo("Movie_intro");
                    break;
                case 1:
                    // A press can arrive while a hub prompt is still speaking, so all audio is
                    // cut. The hub graphics are then hidden so the movie plays alone.
                    AudioManager.InterruptAllAudio();
                    _background.Location = SpriteConstants.OffscreenLocation;
                    _screen.Location = SpriteConstants.OffscreenLocation;
                    _camera.Location = SpriteConstants.OffscreenLocation;

                    _movieIntro.Location = new Point(40, 60);
                    _movieIntro.Stop();
                    StateManager.WaitFor(_movieIntro.Play());
                    break;
                case 2:
                    _movieIntro.Dispose();
                    _scene1 = InitializeVideo("Scene1");
                    break;
                case 3:
                    _scene1.Location = new Point(40, 60);
                    _scene1.Stop();
                    StateManager.WaitFor(_scene1.Play());
                    break;
                case 4:
                    // Only the first watch moves the counter on. Watching again at 2 leaves it at
                    // 2, and the hub replays _instruct4 instead of skipping ahead.
                    if (_timesThrough < 2)
                        _timesThrough++;
                    // The hub layout is restored before switching, so ChooseWhatToDo starts with
                    // its graphics in place.
                    ResetScene();
                    _scene1.Dispose();
                    StateManager.GoToState(Choose_State);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Practice_State)]
        public void Practice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Audio is cut and the camera marked as used before anything else, so the
                    // hub's next visit stops re-enabling the screen.
                    AudioManager.InterruptAllAudio();
                    _clickedCamera = true;
                    DisableUserInput();
                    _scene2 = InitializeVideo("Scene2");
                    break;
                case 1:
                    _background.Location = SpriteConstants.OffscreenLocation;
                    _screen.Location = SpriteConstants.OffscreenLocation;
                    _camera.Location = SpriteConstants.OffscreenLocation;
                    // Scene2 is placed now but played only at case 3, after the practice
                    // instruction in case 2 has finished.
                    _scene2.Location = new Point(25, 50);
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));
                    break;
                case 3:
                    StateManager.WaitFor(_scene2.Play());
                    break;
                case 4:
                    // Unlike Watch, every practice advances the counter. This walks the hub
                    // through _instruct7 and then _instruct11.
                    _timesThrough++;
                    ResetScene();
                    _scene2.Dispose();
                    StateManager.GoToState(Choose_State);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Puts the hub back after a watch or practice. Once _timesThrough is above 1, it also
        /// places the camera and disables the screen, which ChooseWhatToDo case 1 may re-enable.
        /// </summary>
        private void ResetScene()
        {
            _background.Location = new Point(0, 0);
            _screen.Location = new Point(625, 147);
            _screen.RegPoint = new Point(119, 120);

            if (_timesThrough > 1)
            {
                _camera.Location = new Point(673, 455);
                _camera.RegPoint = new Point(127, 144);
                _screen.Disable();
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Clips are matched by name, so any instruction not listed here plays without flashing
            // a graphic.
            if (e.AudioRecord.Name == "Instruct3" || e.AudioRecord.Name == "Instruct4a")
            {
                _screen.StartFlashing();
            }

            if (e.AudioRecord.Name == "Instruct4b" || e.AudioRecord.Name == "Instruct7")
            {
                _camera.StartFlashing();
            }

            if (e.AudioRecord.Name == "Instruct10_letsgo" || e.AudioRecord.Name == "Instruct11")
            {
                NavBar.StartFlashing(NavBarButton.Show);
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Each check mirrors one in AudioManager_AudioStarted, so each flash lasts exactly as
            // long as its clip.
            if (e.AudioRecord.Name == "Instruct3" || e.AudioRecord.Name == "Instruct4a")
            {
                _screen.StopFlashing();
            }

            if (e.AudioRecord.Name == "Instruct4b" || e.AudioRecord.Name == "Instruct7")
            {
                _camera.StopFlashing();
            }

            if (e.AudioRecord.Name == "Instruct10_letsgo" || e.AudioRecord.Name == "Instruct11")
            {
                NavBar.StopFlashing(NavBarButton.Show);
            }
        }
    }
}
