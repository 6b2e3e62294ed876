/*
 * Runs a five-state rhyme activity that shows three icons one at a time in a single wooden frame,
 * then side by side in three frames, then as rollover sprites placed on a scene that the student
 * must press. Each state method switches on StateManager.Interaction. A case either waits on audio
 * or a delay, or jumps with GoToInteraction or GoToState. A case that does neither lets the next
 * interaction run. _timesThrough is the index shared across states into the icon, rollover and
 * audio lists, and _passPrefix picks which pass's assets are loaded. OnMoveOnButton advances the
 * pass and restarts at State 1, which reloads every asset under the new prefix.
 */
namespace SelvoVel.IntroductionToRhyme
{
    #region Using
    using QuaviTix;
    using QuaviTix.Effects;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using ValneRex.Static;
    using System.Collections.Generic;
    using System.Linq;
    #endregion Using

    /// <summary>
    /// A Lanvania Activity
    /// </summary>
    [ProductFeature(Product.Lia)]
    [ActivityVisibility(ReleaseLevel.Pilots, ReleaseVisibility.All)]
    public class IntroductionToRhyme : Activity
    {
        #region Constants

        /// <summary>
        /// State 1 places the single frame at this point, and State 2 centres each icon on that
        /// frame.
        /// </summary>
        private const int SINGLE_FRAME_X = 300;
        private const int SINGLE_FRAME_Y = 99;
        /// <summary>
        /// Left edge and top of the first of the three frames in State 3; each later frame sits 230
        /// to the right, giving x = 65, 295 and 525.
        /// </summary>
        private const int MULTI_FRAME_X = 65;
        private const int MULTI_FRAME_Y = 99;
        /// <summary>
        /// Asset-name prefixes for the three passes; OnMoveOnButton steps through them in the order
        /// l1, l2.1, l2.2.
        /// </summary>
        private const string PRE_L1 = "l1";
        private const string PRE_L21 = "l2.1";
        private const string PRE_L22 = "l2.2";

        #endregion Constants

        #region Fields

        /// <summary>
        /// These values equal the [State(n)] numbers of State2_OneFrame through
        /// State5_ClickRollovers, but the GoToState calls below pass literal numbers.
        /// </summary>
        private const int OneFrame = 2;
        private const int ThreeFrames = 3;
        private const int Rollovers = 4;
        private const int ClickRollovers = 5;

        /// <summary>
        /// Local List of IGraphics for the three separate objects
        /// that will enter the scene in State One 
        /// </summary>
        private List<IGraphic> _sIcons = null;
        /// <summary>
        /// Local List of IGraphics for the three rollover objects
        /// </summary>
        private List<IGraphic> _sRollovers = null;
        /// <summary>
        /// Local List of IGraphics for the three boxes used in State 2
        /// </summary>
        private List<IGraphic> _sThreeBox = null;
        /// <summary>
        /// The local fill background IGraphic for the Activity
        /// </summary>
        private IGraphic _sBackground = null;
        /// <summary>
        /// The local scene IGraphic used in State Four
        /// </summary>
        private IGraphic _sSceneBackground = null;
        /// <summary>
        /// The local IGraphic used for the one box first added 
        /// to the screen in State 2
        /// </summary>
        private IGraphic _sOneBox = null;
        /// <summary>
        /// The local IGraphic used on loading the Activity
        /// </summary>
        private IGraphic _splashScreen = null;
        /// <summary>
        /// List of IAudio audio clips
        /// </summary>
        private List<IAudio> _audios = null;
        /// <summary>
        /// The local IAudio audio which got clicked at the
        /// start of State Five
        /// </summary>
        private IAudio _clickedAudio = null;
        /// <summary>
        /// The local IAudio background audio
        /// </summary>
        private IAudio _bgMusic = null;
        /// <summary>
        /// The local IAudio remix of 'Bloop'
        /// </summary>
        private IAudio _bloop = null;
        /// <summary>
        /// The local IAudio introductory instructional audio
        /// </summary>
        private IAudio _instruct1 = null;
        /// <summary>
        /// The local IAudio first icon instructional audio
        /// </summary>
        private IAudio _instruct2 = null;
        /// <summary>
        /// The local IAudio multiple icons instructional audio
        /// </summary>
        private IAudio _instruct4 = null;
        /// <summary>
        /// The local IAudio instructional audio which plays after description
        /// clips have played in State Four or State Five
        /// </summary>
        private IAudio _instruct6 = null;
        /// <summary>
        /// The local IAudio instructional audio from State Five
        /// </summary>
        private IAudio _instruct7 = null;
        /// <summary>
        /// The local IAudio instructional audio from State Five
        /// </summary>
        private IAudio _instruct8 = null;
        /// <summary>
        /// The local IAudio instructional audio from State Five
        /// </summary>
        private IAudio _instruct9 = null;
        /// <summary>
        /// The local IAudio sequence of instructional audios from State 3
        /// </summary>
        private AudioSequence _instruct10 = null;
        /// <summary>
        /// The local IAudio instructional audio from State Four
        /// </summary>
        private IAudio _instruct11 = null;

        /// <summary>
        /// The variable used to track the array indices
        /// throughout the various rollover states
        /// </summary>
        private int _timesThrough = 0;
        /// <summary>
        /// The prefixes for loading either the L1
        /// (Field of Animals) or L2 (Playground) rolovers and their
        /// respective instructional and description audio
        /// </summary>
        private string _passPrefix;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Returns the same list object as _sRollovers, not a copy, so a subclass sees sprites
        /// added, disposed or cleared by this class.
        /// </summary>
        protected List<IGraphic> test_sRollovers
        {
            get
            {
                return _sRollovers;
            }
        }

        #endregion Properties

        #region Ctors

        /// <summary>
        /// Only forwards the dependencies to Activity; every asset is created later, in State 1
        /// interaction 0.
        /// </summary>
        public IntroductionToRhyme(ActivityDependencies dependencies)
            : base(dependencies) { }
        #endregion Ctors

        #region Protected Methods

        /// <summary>
        /// Resets the shared index and chooses the first pass: any student whose L1 is not English
        /// starts on the l1 assets, and an English-L1 student starts directly on l2.1 and never
        /// sees the l1 pass.
        /// </summary>
        protected override void Init()
        {
            // Initializes the shared _timesThrough variable
            // to track indeces across the various States
            _timesThrough = 0;

            // Initializes the _passPrefix variable which will be used to 
            // load the sprites and audio of the current pass
            if (Student.L1 != Language.English)
                _passPrefix = PRE_L1;
            else
                _passPrefix = PRE_L21;
        }
        #endregion Protected Methods

        #region States

        /// <summary>
        /// Loads every asset the later states share, starts the background music and the first
        /// instruction, then places the single frame and hands over to State 2. OnMoveOnButton
        /// returns here, so interaction 0 runs again on each pass and reloads all assets with the
        /// new _passPrefix.
        /// </summary>
        [State(1)]
        public void State1_Introduction()
        {
            switch (StateManager.Interaction)
            {
                #region Case 0
                case 0: // Load sprites
                    // Input stays disabled through States 1 to 4; the first EnableUserInput call
                    // is in State 5 interaction 1.
                    DisableUserInput();
                    /***Audio Loading***/
                    _bgMusic = InitializeAudio("bgMusic", AudioType.SoundEffect);
                    _bloop = InitializeAudio("bloop", AudioType.SoundEffect);
                    _instruct1 = InitializeAudio("Instruct1", AudioType.Instruction);
                    _instruct2 = InitializeAudio("Instruct2", AudioType.Instruction);
                    
                    //Background Pitch/Roll scene
                    _sBackground = InitializeGraphic("background");
                    
                    //Splash Image that shows at start
                    _splashScreen = InitializeGraphic("ITR_title");

                    // The frames the icons are shown in
                    _sOneBox = InitializeGraphic("WoodFrame");
                    // Three separate WoodFrame graphics are created because each IGraphic has a
                    // single Location, and State 3 shows all three frames at once.
                    _sThreeBox = new List<IGraphic>()
                    {
                        InitializeGraphic("WoodFrame"),
                        InitializeGraphic("WoodFrame"),
                        InitializeGraphic("WoodFrame"),
                    };

                    // Sprite loading for the scene
                    _sSceneBackground = InitializeGraphic(_passPrefix +"SceneBg");

                    /*** SPRITES AND AUDIO ***/
                    // Load the Sprites of the three animals
                    _sIcons = new List<IGraphic>()
                    {
                        InitializeGraphic(_passPrefix + "icon1"),
                        InitializeGraphic(_passPrefix + "icon2"),
                        InitializeGraphic(_passPrefix + "icon3")
                    };

                    // Rollovers are the animals entering the scene
                    _sRollovers = new List<IGraphic>()
                    {
                        InitializeGraphic(_passPrefix + "ro1", null, true),
                        InitializeGraphic(_passPrefix + "ro2", null, true),
                        InitializeGraphic(_passPrefix + "ro3", null, true)
                    };

                    // Load the audios for when the sprites enter the scene
                    _audios = new List<IAudio>()
                    {
                        InitializeAudio(_passPrefix + "audio1",
                            _passPrefix == PRE_L1 ?
                            AudioType.VoiceOver : AudioType.Description),
                        InitializeAudio(_passPrefix + "audio2",
                            _passPrefix == PRE_L1 ?
                            AudioType.VoiceOver : AudioType.Description),
                        InitializeAudio(_passPrefix + "audio3",
                            _passPrefix == PRE_L1 ?
                            AudioType.VoiceOver : AudioType.Description),
                        InitializeAudio(_passPrefix + "audioEnding",
                            _passPrefix == PRE_L1 ?
                            AudioType.VoiceOver : AudioType.Description)
                    };

                    // Only indexes 0 to 2 are attached, one per rollover; the fourth clip,
                    // audioEnding at index 3, is never attached to a sprite. The Pressed handler
                    // in State 5 reads this "IAudio" entry back to know which clip to play.
                    for (int i = 0; i < _sRollovers.Count; i++)
                    {
                        // Attach the respective sound effect each
                        // sprite
                        _sRollovers[i].Vars["IAudio"] = _audios[i];
                    }
                    break;
                #endregion Case 0
                #region Case 1
                // CASE ONE: Start the BG audio clip
                case 1:
                    // Shrink the icons for this language
                    if (Student.L1 == Language.Nepali)
                    {
                        // For a Nepali-L1 student each icon is resized with a factor of 0.5 before
                        // any icon is shown.
                        foreach (var icon in _sIcons)
                            icon.ResizeTo(0.5, 0, EaseType.Linear, 0, true);
                    }
                    _sBackground.Location = new Point(0, 0);
                    // The music is started without waiting, and the interaction waits only on
                    // _instruct1. AudioManager_AudioStarted shows the splash screen while
                    // _instruct1 plays, and AudioManager_AudioStopped disposes it.
                    AudioManager.PlaySfx(_bgMusic, 1f, true, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                #endregion Case 1
                #region Case 2
                // CASE TWO: Place the first box and move on to State 2
                case 2: 
                    // Once the frame is placed the state changes at once; State 2 reads this
                    // location and the frame's size to centre each icon.
                    _sOneBox.Location = new Point(SINGLE_FRAME_X, SINGLE_FRAME_Y);
                    StateManager.GoToState(2);
                    break;
                #endregion Case 2
                #region Default
                default: // Repeat interaction
                    StateManager.RepeatInteraction();
                    break;
                #endregion Default
            }
        }

        /// <summary>
        /// Shows each of the three icons in turn in the single frame: place it with a bloop, play
        /// its clip, pause, hide it, and repeat through interactions 0 to 3 until _timesThrough
        /// reaches 3.
        /// </summary>
        [State(2)]
        public void State2_OneFrame()
        {
            switch (StateManager.Interaction)
            {
                #region Case 0
                case 0:
                    #region Animation
                    // The location assigned next is the frame's centre, not its corner. With the
                    // frame at (300, 99), a frame 200 wide and 150 high would give (400, 174).
                    _sIcons[_timesThrough].CenterRegPoint(false, true);
                    _sIcons[_timesThrough].Location = new Point(
                            _sOneBox.Location.X + _sOneBox.Width / 2,
                            _sOneBox.Location.Y + _sOneBox.Height / 2);
                    #endregion Animation

                    // Waiting on the bloop keeps the icon's own clip in interaction 1 from
                    // overlapping it.
                    StateManager.WaitFor(AudioManager.Play(_bloop));
                    break;
                #endregion Case 0
                #region Case 1
                case 1: // Sprite producing sound
                    // _timesThrough indexes _sIcons and _audios in step, so icon N plays clip N.
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 1
                #region Case 2
                case 2: // Silent delay between noise and restart of the
                        // cycle
                    StateManager.WaitFor(Delay(2000));
                    break;
                #endregion Case 2
                #region Case 3
                // The icon is moved off screen rather than disposed, because State 3 places the
                // same three icon graphics again.
                case 3: // Erase current Icon
                    _sIcons[_timesThrough].Location =
                        SpriteConstants.OffscreenLocation;

                    // Restarts the cycle with the next Icon copy
                    _timesThrough++;
                    // The index goes back to 0 before leaving, because State 3 walks the icons
                    // again starting from index 0.
                    if (_timesThrough >= 3)
                    {
                        // Jumps to next state
                        _timesThrough = 0;
                        StateManager.GoToState(3);
                    }
                    else
                        StateManager.GoToInteraction(0);

                    break;
                #endregion Case 3
                #region Default
                default: // Repeat interaction
                    StateManager.RepeatInteraction();
                    break;
                #endregion Default
            }

        }

        /// <summary>
        /// Replaces the single frame with three frames and fills them one icon at a time with
        /// bloop, clip and pause, then plays the instruction sequence, the ending clip and
        /// Instruct4 before moving to State 4.
        /// </summary>
        [State(3)]
        public void State3_ThreeFrames()
        {
            switch (StateManager.Interaction)
            {
                #region Case 0
                case 0: // Load audio clips for the three frames
                    _instruct4 = InitializeAudio("Instruct4", AudioType.Instruction);
                    // Instruct10 and Instruct10b are wrapped in one AudioSequence so that
                    // interaction 6 can wait on both with a single call.
                    _instruct10 = InitializeAudioSequence(
                        InitializeAudio("Instruct10", AudioType.Instruction, AudioRequirement.Prerequisite),
                        InitializeAudio("Instruct10b", AudioType.Instruction, AudioRequirement.Prerequisite));
                    break;
                #endregion Case 0
                #region Case 1
                case 1: // Load Boxes and Animals at scene
                    // The single frame is only hidden here; it is disposed later in State 4
                    // interaction 1.
                    _sOneBox.Visible = false;
                    for (int i = 0; i < _sThreeBox.Count; i++)
                    {
                        // For i = 0, 1 and 2 this gives (65, 99), (295, 99) and (525, 99).
                        _sThreeBox[i].Location = new Point(
                            MULTI_FRAME_X + (i * 230),
                            MULTI_FRAME_Y);
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    break;
                #endregion Case 1
                #region Case 2
                case 2: // Position Icons in each Box
                    // The width and height of _sOneBox stand in for the three frames, since all
                    // four are loaded from the same WoodFrame graphic. For _timesThrough = 2 the
                    // icon's centre is x = 65 + 460 + Width / 2 = 525 + Width / 2, the middle of
                    // the third frame.
                    _sIcons[_timesThrough].Location = new Point(
                        MULTI_FRAME_X + (_timesThrough * 230) + _sOneBox.Width / 2,
                        MULTI_FRAME_Y + _sOneBox.Height / 2);
                    StateManager.WaitFor(AudioManager.Play(_bloop));
                    break;
                #endregion Case 2
                #region Case 3
                case 3: // Play Icon Audio
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 3
                #region Case 4
                case 4: // Silent delay between noise and restart of the BOX
                        // Sprites
                    StateManager.WaitFor(Delay(1000));
                    break;
                #endregion Case 4
                #region Case 5
                // When the loop ends no jump is made, so interaction 6 runs next with
                // _timesThrough left at 3.
                case 5: // Repeat loop 3 times; move to next case
                    _timesThrough++;
                    if (_timesThrough < 3)
                    {
                        StateManager.GoToInteraction(2);
                    }
                    break;
                #endregion Case 5
                #region Case 6
                case 6: // Play the instruction sequence for the three frames
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
                    break;
                #endregion Case 6
                #region Case 7
                // _timesThrough is 3 here after the loop, so this plays _audios[3], the
                // audioEnding clip.
                case 7:
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 7
                #region Case 8
                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    break;
                #endregion Case 8
                #region Case 9
                // Move to next state
                case 9:
                    // _timesThrough is still 3 when the state changes; State 4 interaction 1
                    // resets it before it is used as an index.
                    StateManager.GoToState(4);
                    break;
                #endregion Case 9
                #region Default
                default: // Repeat interaction
                    StateManager.RepeatInteraction();
                    break;
                #endregion Default
            }
        }

        /// <summary>
        /// Clears the frames and icons, shows the pass's scene with the three rollovers at
        /// positions chosen by GetRolloverLocations, and highlights each rollover in turn while its
        /// clip plays. It then plays Instruct11, the ending clip and Instruct6.
        /// </summary>
        [State(4)]
        public void State4_Rollovers()
        {
            switch (StateManager.Interaction)
            {
                #region Case 0
                case 0: // Load Audio (Setup)
                    _instruct6 = InitializeAudio("Instruct6", AudioType.Instruction);
                    _instruct11 = InitializeAudio("Instruct11", AudioType.Instruction);
                    break;
                #endregion Case 0
                #region Case 1
                case 1: // Clear the frames and place Rollovers on stage
                    // The frames, icons and fill background are disposed, not hidden, because
                    // nothing after this point uses them. On a new pass State 1 interaction 0
                    // creates them again.
                    _sBackground.Dispose();
                    _sOneBox.Dispose();
                    foreach (var box in _sThreeBox)
                        box.Dispose();
                    foreach (var icon in _sIcons)
                        icon.Dispose();
                    _sIcons.Clear();

                    // The pass's scene background replaces the disposed fill background at the
                    // top-left of the screen.
                    _sSceneBackground.Location = Point.Origin;

                    // Position the IGraphics in their respective locations
                    Point[] _rolloverLocations = GetRolloverLocations();

                    // Enter the scene as they enter
                    for (int i = 0; i < _sRollovers.Count; i++)
                    {
                        // The location array is indexed in step with _sRollovers, so every branch
                        // of GetRolloverLocations supplies three points, one for ro1, ro2 and ro3.
                        _sRollovers[i].Location = _rolloverLocations[i];
                        // Each rollover gets a tint effect with RGB (26, 64, 255); the Highlight
                        // calls in interaction 2 and in State 5's press handlers use this effect.
                        _sRollovers[i].HighlightEffect = new TintEffect()
                        {
                            TintColor = new Color(26, 64, 255)
                        };
                    }
                    // The index is reset here because State 3 left it at 3.
                    _timesThrough = 0;
                    break;
                #endregion Case 1
                #region Case 2: Play Desc. Audio
                // The rollover stays highlighted while its clip plays and through the pause in
                // interaction 3, until interaction 4 removes the highlight.
                case 2:
                    // Highlights the next Rollover
                    _sRollovers[_timesThrough].Highlight();
                    // Loops when triggered until each desc audio has played
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 2
                #region Case 3: Pause between rollovers
                case 3: // Silent delay between noise and restart of the
                    // cycle
                    StateManager.WaitFor(
                        Delay(500));
                    break;
                #endregion Case 3
                #region Case 4: Unhighlight and Restart IAudio loop
                // Interactions 2 to 4 cycle for indexes 0, 1 and 2. After the third rollover,
                // _timesThrough is 3 and control falls through to interaction 5.
                case 4:
                    // Unhighlihgt the object
                    _sRollovers[_timesThrough].Unhighlight();

                    // Restarts the cycle with the next Rollover
                    _timesThrough++;
                    if (_timesThrough < 3)
                    {
                        StateManager.GoToInteraction(2);
                    }
                    break;
                #endregion Case 4
                #region Case 5: Play Instruct11
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
                    break;
                #endregion Case 5
                #region Case 6: Play the ending audio
                // With _timesThrough at 3, this plays the audioEnding clip.
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 6
                #region Case 7: Play Instruct6
                case 7:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                #endregion Case 7
                #region Case 8
                case 8:
                    // _timesThrough is not reset here, so State 5 starts with it still at 3.
                    StateManager.GoToState(5);
                    break;
                #endregion Case 8
                #region Default
                default: // Repeat interaction
                    StateManager.RepeatInteraction();
                    break;
                #endregion Default
            }
        }

        /// <summary>
        /// Lets the student press each rollover to hear its clip and loops until all three have
        /// been pressed at least once. It then replays the last pressed clip with Instruct11, plays
        /// the ending clip and Instruct6, and turns on the navigation button that leads to the next
        /// pass.
        /// </summary>
        [State(5)]
        public void State5_ClickRollovers()
        {
            switch (StateManager.Interaction)
            {
                #region Case 0
                case 0: // Load all IAudio for this state
                    _instruct7 = InitializeAudio("Instruct7", AudioType.Instruction);
                    _instruct8 = InitializeAudio("Instruct8", AudioType.Instruction);
                    _instruct9 = InitializeAudio("Instruct9", AudioType.Instruction);
                    // These handlers highlight the floating menu button only while _instruct9
                    // plays. A new _instruct9 is created each time this state is entered, so the
                    // handlers are attached to the current clip.
                    _instruct9.Started += new AudioEventHandler(_instruct9_Started);
                    _instruct9.Stopped += new AudioEventHandler(_instruct9_Stopped);
                    break;
                #endregion Case 0
                #region Case 1
                case 1: // Prepare each sprite to play its audio when pressed

                    foreach (IGraphic sprite in _sRollovers)
                    {
                        IGraphic icon = sprite;

                        // Every rollover starts unpressed; interaction 4 advances only when all
                        // three flags are true.
                        icon.Vars["Clicked"] = false;
                        // Enable the rollover listener to highlight the
                        // rollover when pressed
                        icon.Enable();
                        // PressBegan and PressEnded give a highlight that lasts only while the
                        // sprite is held. A sender that is not an IGraphic is ignored.
                        icon.PressBegan += (sender, args) =>
                        {
                            // Highlights the sprite when clicked
                            var mySprite = sender as IGraphic;
                            if (mySprite == null) return;
                            mySprite.Highlight();
                        };
                        icon.PressEnded += (sender, args) =>
                        {
                            // Unhighlights the sprite when clicked
                            var mySprite = sender as IGraphic;
                            if (mySprite == null) return;
                            mySprite.Unhighlight();
                        };
                        // Pressing the same rollover again only sets its flag to true again, so
                        // repeats never count twice toward the three needed.
                        icon.Pressed += (sender, args) =>
                        {

                            // Marks the sprite as clicked, plays its
                            // audio and moves on to check whether all
                            // sprites have been clicked
                            var mySprite = sender as IGraphic;
                            if (mySprite == null) return;
                            mySprite.Vars["Clicked"] = true;
                            // This reads the clip attached in State 1 interaction 0. _clickedAudio
                            // keeps only the most recent press, which interaction 5 replays.
                            _clickedAudio = (IAudio)mySprite.Vars["IAudio"];
                            // The clip is started without waiting, and the jump to interaction 3
                            // takes control out of the idle loop at interaction 2.
                            AudioManager.Play(_clickedAudio);
                            StateManager.GoToInteraction(3);
                        };
                    }

                    // Instruct7 is not waited on, so the state moves straight into its idle loop.
                    // AudioManager_AudioStarted makes the rollovers flash while Instruct7 plays,
                    // and AudioManager_AudioStopped stops the flashing.
                    AudioManager.PlayInstruction(_instruct7);
                    EnableUserInput(15000);
                    break;

                #endregion Case 1
                #region Case 2
                // Repeating itself keeps the state idle at this interaction until a Pressed
                // handler jumps to interaction 3, or until a check in interaction 4 sends control
                // back here.
                case 2: // Fake case which allows us to return to this same
                        // state
                    StateManager.RepeatInteraction();
                    break;
                #endregion Case 2
                #region Case 3
                // This case does nothing, so control passes straight on to the check in
                // interaction 4.
                case 3:
                    break;
                #endregion Case 3
                #region Case 4
                case 4: // STOP when all 3 clicked
                    // If any rollover is still unpressed, control returns to the idle loop. Once
                    // all three are pressed, input is disabled and interaction 5 runs next.
                    if (!_sRollovers.All(rollover => (bool)rollover.Vars["Clicked"]))
                        StateManager.GoToInteraction(2);
                    else
                    {
                        DisableUserInput();
                    }
                    break;
                #endregion Case 4
                #region Case 5
                case 5: // Disable all three sprite listeners
                    foreach (IGraphic sprite in _sRollovers)
                    {
                        IGraphic icon = sprite;
                        // Disabling the sprites stops further presses from jumping to interaction
                        // 3 while the closing audio plays.
                        icon.Disable();
                    }
                    // On the last pass, L2.2, the floating menu button is the way forward. On the
                    // other passes the Move On button is. The matching button is driven in case 8.
                    if (_passPrefix == PRE_L22)
                        NavBar.EnableButton(NavBarButton.FloatingMenuButton, false);
                    else
                        NavBar.EnableButton(NavBarButton.MoveOn, false);

                    NavBar.LegacyShow(false, false);
                    
                    // Play the sound of the clicked audio, and then return
                    // for Instruct11
                    AudioSequence sequence =
                        InitializeAudioSequence(_clickedAudio, _instruct11);
                    // The sequence replays the clip of the rollover pressed last, the one that
                    // completed the set, followed by Instruct11, and the interaction waits for
                    // both to finish.
                    StateManager.WaitFor(AudioManager.Play(sequence));
                    AudioManager.SetLastInstruction(_instruct11);
                    break;

                #endregion Case 5
                #region Case 6: Play Desc. Audio
                // _timesThrough is still 3 from State 4, so this plays the audioEnding clip again.
                case 6:
                    // Loops when triggered until each desc audio has played
                    StateManager.WaitFor(AudioManager.Play(_audios[_timesThrough]));
                    break;
                #endregion Case 6
                #region Case 7: Play Instruct6
                case 7:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                #endregion Case 7
                #region Case 8
                case 8:
                    // Input is re-enabled so the navigation button turned on in interaction 5 can
                    // be pressed.
                    EnableUserInput(15000);
                    // Instruct9 highlights the floating menu button through its own Started and
                    // Stopped handlers. Instruct8 highlights the Move On button through
                    // AudioManager_AudioStarted and AudioManager_AudioStopped.
                    if (_passPrefix == PRE_L22)
                        AudioManager.PlayInstruction(_instruct9);
                    else
                        AudioManager.PlayInstruction(_instruct8);
                    break;
                #endregion Case 8
                #region Default
                // After interaction 8 every later interaction lands here and repeats, so the state
                // idles until OnMoveOnButton sends it back to State 1.
                default: // Repeat interaction
                    StateManager.RepeatInteraction();
                    break;
                #endregion Default
            }
        }
        #endregion States

        #region Private Methods

        /// <summary>
        /// Returns an array of Point positions for the the sprites
        /// in State 4
        /// </summary>
        /// <returns></returns>
        private Point[] GetRolloverLocations()
        {
            // Picks the three scene positions for ro1 to ro3. The l1 pass chooses first by the
            // student's L1 and then by DataSet. The l2.1 and l2.2 passes choose by DataSet only,
            // since their scenes do not depend on the student's language.
            Point[] _rolloverLocations = null;

            #region L1
            // Only l1 positions depend on the language, because only l1 assets are loaded for a
            // non-English L1.
            if (_passPrefix == PRE_L1)
            {
                switch (Student.L1)
                {
                    // For example, a Farsi student on DataSet 2 gets ro1 at (115, 245), ro2 at
                    // (450, 400) and ro3 at (352, 144).
                    case Language.Farsi:
                        switch (DataSet)
                        {
                            case 1:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(400, 12), new Point(37, 185), new Point(361, 286)
                                };
                                break;
                            case 2:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(115, 245), new Point(450, 400), new Point(352, 144)
                                };
                                break;
                            case 3:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(28, 179), new Point(462, 445), new Point(114, 555)
                                };
                                break;
                            case 4:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(0, 73), new Point(622, 226), new Point(570, 239)
                                };
                                break;
                            case 5:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(374, 24), new Point(344, 163), new Point(65, 278)
                                };
                                break;
                        }
                        break;

                    case Language.Korean:
                        switch (DataSet)
                        {
                            case 1:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(208, 461), new Point(193, 130), new Point(364, 39)
                                };
                                break;
                            case 2:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(71, 292), new Point(18, 0), new Point(356, 98)
                                };
                                break;
                            case 3:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(466, 296), new Point(91, 67), new Point(492, 138)
                                };
                                break;
                            case 4:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(229, 58), new Point(0, 387), new Point(280, 75)
                                };
                                break;
                            case 5:
                                _rolloverLocations = new Point[]
                                {
                                   new Point(477, 276), new Point(170, 28), new Point(43, 328)
                                };
                                break;
                        }
                        break;

                    case Language.Portuguese:
                        switch (DataSet)
                        {
                            case 1:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 2:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 3:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(183, 378), new Point(0, 190), new Point(238, 57)
                                };
                                break;
                            case 4:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 5:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                        }
                        break;

                    case Language.Spanish:
                        switch (DataSet)
                        {
                            case 1:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(1, 10), new Point(131, 62), new Point(73, 130)
                                };
                                break;
                            case 2:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(17, 11), new Point(136, 144), new Point(561, 63)
                                };
                                break;
                            case 3:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 243), new Point(592, 3), new Point(383, 154)
                                };
                                break;
                            case 4:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(96, 22), new Point(9, 156), new Point(310, 0)
                                };
                                break;
                            case 5:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(145, 30), new Point(554, 281), new Point(142, 21)
                                };
                                break;
                        }
                        break;

                    case Language.Igala:
                        switch (DataSet)
                        {
                            case 1:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(421, 239), new Point(464, 14), new Point(136, 229)
                                };
                                break;
                            case 2:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 3:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 4:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                            case 5:
                                _rolloverLocations = new Point[3]
                                {
                                   new Point(0, 0), new Point(0, 0), new Point(0, 0)
                                };
                                break;
                        }
                        break;

                    // Any L1 without its own case here gets three points at the origin, whatever
                    // the DataSet.
                    default:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(0, 0),
                            new Point(0, 0),
                            new Point(0, 0),
                        };
                        break;
                }
            }
            #endregion L1
            #region L21
            else if (_passPrefix == PRE_L21)
            {
                // The l2.1 scene positions depend only on DataSet, values 1 to 5.
                switch (DataSet)
                {
                    case 1:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(286, 119), new Point(132, 17),
                            new Point(90, 475),
                        };
                        break;
                    case 2:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(258, 352), new Point(198, 18),
                            new Point(305, 344),
                        };
                        break;
                    case 3:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(104, 33), new Point(255, 266),
                            new Point(105, 218),
                        };
                        break;
                    case 4:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(112, 194), new Point(189, 124),
                            new Point(0, 0),
                        };
                        break;
                    case 5:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(68, 274), new Point(215, 33),
                            new Point(331, 275),
                        };
                        break;
                }
            }
            #endregion L21
            #region L22
            else if (_passPrefix == PRE_L22)
            {
                // The l2.2 scene positions also depend only on DataSet, values 1 to 5.
                switch (DataSet)
                {
                    case 1:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(182, 86), new Point(210, 180),
                            new Point(56, 10)
                        };
                        break;
                    case 2:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(154, 74), new Point(181, 401),
                            new Point(0, 237)
                        };
                        break;
                    case 3:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(84, 84), new Point(362, 76),
                            new Point(0, 0)
                        };
                        break;
                    case 4:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(398, 96), new Point(584, 233),
                            new Point(185, 65)
                        };
                        break;
                    case 5:
                        _rolloverLocations = new Point[3]
                        {
                            new Point(274, 205), new Point(203, 122),
                                new Point(408, 0)
                        };
                        break;
                }
            }
            #endregion L22

            // The caller in State 4 indexes this array once per rollover.
            return _rolloverLocations;
        }

        /// <summary>
        /// Tears down the current pass's scene and audio, steps _passPrefix forward, and restarts
        /// at State 1, where interaction 0 reloads every asset under the new prefix.
        /// </summary>
        public override void OnMoveOnButton()
        {
            // Remove all sprites and stop audio, disable User Navigation
            // Used for Move On (Repeat) Button
            foreach (var sprite in _sRollovers)
                sprite.Dispose();
            _sRollovers.Clear();
            _sSceneBackground.Dispose();
            // Audio is interrupted before the state change so the old pass's clips do not play
            // over the new pass's intro.
            AudioManager.InterruptAudio();
            NavBar.DisableButton(NavBarButton.MoveOn, true);
            DisableUserInput(true);
            _timesThrough = 0;

            // l1 moves to l2.1 and l2.1 moves to l2.2. Any other value, which is l2.2, stays
            // unchanged, so pressing again on the last pass replays l2.2.
            switch (_passPrefix)
            {
                case PRE_L1:
                    _passPrefix = PRE_L21;
                    break;
                case PRE_L21:
                    _passPrefix = PRE_L22;
                    break;
                default:
                    break;
            }
            // The jump to State 1 is queued before the base handler runs.
            StateManager.GoToState(1);

            base.OnMoveOnButton();
        }

        /// <summary>
        /// Shows the splash screen while _instruct1 plays, makes the rollovers flash while
        /// Instruct7 plays, and highlights the Move On button while Instruct8 plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // _instruct1 is matched by reference, so only the clip loaded in the current pass's
            // State 1 triggers this. Instruct7 and Instruct8 are matched by record name instead.
            if (e.Audio == _instruct1)
            {
                if (_splashScreen != null)
                {
                    // The splash screen is placed over the scene at the origin with ZIndex 50.
                    _splashScreen.Location = Point.Origin;
                    _splashScreen.Visible = true;
                    _splashScreen.ZIndex = 50;
                }
            }

            // The rollovers flash only while Instruct7 plays, which prompts the student to press
            // them. AudioManager_AudioStopped stops the flashing.
            if (e.AudioRecord.Name == "Instruct7")
            {
                foreach (IGraphic rollover in _sRollovers)
                    rollover.StartFlashing();
            }

            if (e.AudioRecord.Name == "Instruct8")
            {
                NavBar.Highlight(NavBarButton.MoveOn);
            }
        }

        /// <summary>
        /// Undoes each effect that AudioManager_AudioStarted applied when the matching clip stops.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _instruct1)
            {
                if (_splashScreen != null)
                {
                    // Setting the field to null after disposal makes a later replay of _instruct1
                    // skip the splash until State 1 loads it again on the next pass.
                    _splashScreen.Dispose();
                    _splashScreen = null;
                }
            }
            // Each rollover in _sRollovers stops flashing.
            if (e.AudioRecord.Name == "Instruct7")
            {
                foreach (IGraphic sprite in _sRollovers)
                    sprite.StopFlashing();
            }
            if (e.AudioRecord.Name == "Instruct8")
            {
                NavBar.Unhighlight(NavBarButton.MoveOn);
            }
        }

        /// <summary>
        /// Removes the floating menu highlight that _instruct9_Started set once Instruct9 stops.
        /// </summary>
        void _instruct9_Stopped(object sender, AudioEventArgs e)
        {
            NavBar.Unhighlight(NavBarButton.FloatingMenuButton);
        }

        /// <summary>
        /// Highlights the floating menu button, the way forward on the l2.2 pass, while Instruct9
        /// plays.
        /// </summary>
        void _instruct9_Started(object sender, AudioEventArgs e)
        {
            NavBar.Highlight(NavBarButton.FloatingMenuButton);
        }

        #endregion Private Methods

    }
}
