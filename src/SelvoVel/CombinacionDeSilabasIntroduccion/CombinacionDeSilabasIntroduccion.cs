/*
 * Runs a syllable-combining train minigame as a state machine: each [State] method switches on
 * StateManager.Interaction, and its default branch repeats the current interaction. The flow goes
 * SplashScreen to Introduction (only when PlayIntro is true) or straight to PracticeTutorial.
 * Introduction lets the child drag blue and red cars onto matching slots, and
 * EngageCarOnPressEnded moves to Transition once every car is placed. PracticeTutorial
 * demonstrates the first word; then PracticeTransition and Practice alternate once per dataset
 * word until EndOfActivity. The counters _numTrainsFormed (which word) and _numPracticeCarsPlaced
 * (which car) are shared by states and press handlers, and ResetCarsAndSyllables must rebuild the
 * per-word sprites and audio before SetPracticeCars positions them.
 */
namespace SelvoVel.CombinacionDeSilabasIntroduccion
{
    using System;
    using System.Collections.Generic;
    using QuaviTix;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using ValneRex.Static;

    /// <summary>
    /// Introduction to the CombinacionDeSilabas application (the minigame where you combine different syllables to make a word). Will display two engines, one with blue targets and one with red targets. There will be several cars that must be placed in targets based on their colors. After all cars are put in place, they will leave. After this, they will introduce a new train of a different color and different targets, where the syllables in the cars form the target word.
    /// </summary>
    [ProductFeature(Product.FraccionesEspanolPilot)]
    [ActivityVisibility(ReleaseLevel.Internal)]
    public class CombinacionDeSilabasIntroduccion : Activity
    {
        ////Interations Order
        protected const int SplashScreen = 0x1;
        /// <summary>
        /// State ids used by the [State] attributes and by GoToState. Practice and
        /// PracticeTransition alternate, one round per dataset word after the tutorial.
        /// </summary>
        protected const int Introduction = 0x2;
        protected const int Transition = 0x3;
        protected const int PracticeTutorial = 0x4;
        protected const int Practice = 0x5;
        protected const int PracticeTransition = 0x6;
        protected const int EndOfActivity = 0x7;

        ////Constants
        protected const int NumBlueEngageCars = 0x3;
        /// <summary>
        /// Blue cars fill _engageCars indices 0 to 2 and red cars 3 and 4. That order matches
        /// _initialEngageCarPoints and _engageTargetPoints, and it is why red target slots are
        /// reached with an offset of 3.
        /// </summary>
        protected const int NumRedEngageCars = 0x2;
        /// <summary>
        /// Target hit areas are 150 by 150 squares whose top-left corner is the target point. A car
        /// counts as placed when the center of its screen rect falls inside one.
        /// </summary>
        private const int TargetRectangleWidth = 0x96;
        private const int TargetRectangleHeight = 0x96;
        private const int FontSize = 0x46;
        /// <summary>
        /// A pressed or demonstrated car is raised to 5, above the resting value of 3, so it draws
        /// over the other cars while it moves.
        /// </summary>
        private const int SelectedZIndex = 0x5;
        private const int InitialZIndex = 0x3;

        ////Audios
        private IAudio _instruct1;
        private IAudio _instruct1B;
        private IAudio _instruct1TimeOut;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct5TimeOut;
        private IAudio _endOfActivityAudio;
        private IAudio _letsGo;
        private IAudio _targetWordAudio;
        private IAudio _splashScreenAudio;
        private IAudio _trainClick;
        private IAudio _doorOpen;
        private IAudio _doorClose;
        private IAudio _popUp;
        private IAudio _trainLeave;
        /// <summary>
        /// Sequence of the elongated syllable audios for the current word, played while the cars
        /// join into one train in PracticeTransition.
        /// </summary>
        private AudioSequence _targetWordAudioLong;
        /// <summary>
        /// Holds one elongated audio per syllable. Index i matches _syllableTexts[i] and
        /// _practiceCars[i], which lets the audio event handlers find the text to highlight. The
        /// list is recreated for each word.
        /// </summary>
        private List<IAudio> _syllableAudiosLong;

        ////Text
        private List<IText> _syllableTexts;

        ////Other
        private readonly List<IButtonSprite> _engageCars;
        /// <summary>
        /// Replaced with a new list by ResetCarsAndSyllables for every word. Its count equals the
        /// word's NumSyllables.
        /// </summary>
        private List<IButtonSprite> _practiceCars;
        private readonly List<IRectangleSprite> _engageRedTargets;
        private readonly List<IRectangleSprite> _engageBlueTargets;
        private List<IRectangleSprite> _practiceTargets;
        /// <summary>
        /// Scratch field overwritten by each inside-target check. It holds only the rectangle
        /// tested last.
        /// </summary>
        private IRectangleSprite _target;

        ////Ints
        private int _engageCarsInRightLocation;
        /// <summary>
        /// Also selects the next red slot: the value n picks _engageRedTargets[n] and point index n
        /// + 3. Red cars therefore fill slots in a fixed order, whichever red car is dropped.
        /// </summary>
        private int _redEngageCarsInRightLocation;
        private int _blueEngageCarsInRightLocation;
        /// <summary>
        /// Index of the car and syllable currently being handled in PracticeTutorial, Practice and
        /// CarOnPressEnded. It is reset to 0 between phases.
        /// </summary>
        private int _numPracticeCarsPlaced;
        /// <summary>
        /// Index into DatasetData.Words for the word whose train is being built. It rises by one
        /// each time a train leaves in PracticeTransition.
        /// </summary>
        private int _numTrainsFormed;

        ////Graphics
        private IGraphic _background;
        private IGraphic _railsTop;
        private IGraphic _railsMiddle;
        private IGraphic _railsBottom;
        private IGraphic _targetWordGraphic;
        private IGraphic _station;
        private IGraphic _blueEngine;
        private IGraphic _redEngine;
        private IGraphic _rightStationDoor;
        private IGraphic _leftStationDoor;
        private IGraphic _practiceEngine;
        private IGraphic _longTrain;
        private IGraphic _iconBackground;
        private IGraphic _splashScreen;

        ////Sprites
        private IText _targetWord;

        //// Colors
        private int _prevColor;
        
        ////Clicks
        private double _clickOffsetX;
        private double _clickOffsetY;

        ////Positions and Points
        private readonly Point[] _initialEngageCarPoints = new[]
            {
                new Point(30, 18),
                new Point(330, 18),
                new Point(630, 18),
                new Point(180, 18),
                new Point(480, 18)
            };
        /// <summary>
        /// Snap points: indices 0 to 2 are the blue slots on the lower row (y 391) and 3 to 4 are
        /// the red slots on the upper row (y 203). Each also gives the top-left corner of its hit
        /// rectangle.
        /// </summary>
        private readonly Point[] _engageTargetPoints = new[]
            {
                new Point(285, 391),
                new Point(418, 391),
                new Point(551, 391),
                new Point(285, 203),
                new Point(418, 203)
            };
        /// <summary>
        /// Resting point of practice car i before it is dragged; a car that misses its slot returns
        /// here.
        /// </summary>
        protected Point[] PracticeInitialPoints = new[]
            {
                new Point(199, 173),
                new Point(399, 173),
                new Point(594, 173)
            };
        /// <summary>
        /// Slot for syllable i. It is both where a placed practice car snaps and the corner of its
        /// hit rectangle.
        /// </summary>
        protected Point[] PracticeTargetPoints = new[]
            {
                new Point(307, 361),
                new Point(473, 361),
                new Point(639, 361),
            };
        /// <summary>
        /// Engines and cars are first placed 150 px below these points and then bounce up to them,
        /// which gives the entrance animation.
        /// </summary>
        private readonly Point _engageRedEnginePoint = new Point(50, 192);
        private readonly Point _engageBlueEnginePoint = new Point(50, 380);
        protected Point PracticeEnginePoint = new Point(15, 351);
        /// <summary>
        /// Final point of the joined train. It shares the y of the practice slots, so it lines up
        /// with the cars' row.
        /// </summary>
        protected Point LongTrainPoint = new Point(308, 361);
        private readonly Point _iconLocation = new Point(307, 8);

        ////Dataset Data
        protected CombinacionDeSilabasIntroduccionDatasetData DatasetData;
        /// <summary>
        /// When true, ResetCarsAndSyllables adds third and fourth syllable texts and audio for
        /// every word and uses the two-syllable long train graphic, whatever NumSyllables says.
        /// </summary>
        protected bool SonidoDataset = false;

        ////Activity Specific Variables
        private bool _introTutorial = true;
        ////Unit Testing Getters
        protected List<IButtonSprite> test_practiceCars { get { return _practiceCars; } }
        protected List<IButtonSprite> test_engageCars { get { return _engageCars; } }
        protected IGraphic test_blueEngine { get { return _blueEngine; } }
        protected IGraphic test_redEngine { get { return _redEngine; } }
        protected int test_redEngageCarsInRightLocation { get { return _redEngageCarsInRightLocation; } }
        protected int test_blueEngageCarsInRightLocation { get { return _blueEngageCarsInRightLocation; } }
        protected int test_numPracticeCarsPlaced { get { return _numPracticeCarsPlaced; } }
        protected List<IRectangleSprite> test_engageRedTargets { get { return _engageRedTargets; } }
        protected List<IRectangleSprite> test_engageBlueTargets { get { return _engageBlueTargets; } }
        protected List<IRectangleSprite> test_practiceTargets { get { return _practiceTargets; } }

        //override this method to set the DatasetData variable to the set of stimuli used.
        protected virtual void InitializeDatasetData()
        {
            // Runs from the constructor, so an override executes before any subclass constructor
            // body. It should rely only on values already available then, such as
            // DynamicDataProvider and DataSet.
            DatasetData = new CombinacionDeSilabasIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        //the activity's constructor
        public CombinacionDeSilabasIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The dataset is loaded before any state runs, because ResetCarsAndSyllables and the
            // practice states index DatasetData.Words.
            InitializeDatasetData();
            _engageCars = new List<IButtonSprite>();
            _engageBlueTargets = new List<IRectangleSprite>();
            _engageRedTargets = new List<IRectangleSprite>();
        }

        #region States
        /// <summary>
        /// Interaction 0 loads the splash screen and the backgrounds shared by later states.
        /// Interaction 1 loads the sound effects and waits for the splash audio, and interaction 2
        /// picks the next state.
        /// </summary>
        [State(SplashScreen)]
        public void SplashScreen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _splashScreenAudio = InitializeAudio("splashScreenAudio", AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                    _splashScreen = InitializeGraphic("splashScreen", null, false, true);
                    _splashScreen.Location = Point.Origin;
                    _background = InitializeGraphic("background", null, false, true);
                    _railsMiddle = InitializeGraphic("rails_middle", null, false, true);
                    _railsBottom = InitializeGraphic("rails_bottom", null, false, true);

                    // The top rails exist only on the intro path. Introduction and the PlayIntro
                    // branch of PracticeTutorial are the only places that use _railsTop.
                    if (PlayIntro())
                    {
                        _railsTop = InitializeGraphic("rails_top", null, false, true);
                    }

                    break;
                case 1:
                    _popUp = InitializeAudio("popUp_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _doorClose = InitializeAudio("doorClose_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _doorOpen = InitializeAudio("doorOpen_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _trainClick = InitializeAudio("trainClick_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    _trainLeave = InitializeAudio("trainDepart_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    StateManager.WaitFor(AudioManager.Play(_splashScreenAudio));
                    break;
                case 2:
                    // With PlayIntro false the car-sorting introduction is skipped entirely, and
                    // PracticeTutorial positions the backgrounds itself.
                    StateManager.GoToState(PlayIntro() ? Introduction : PracticeTutorial);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows two engines and five colored cars, waits for the child to drag each car onto the
        /// next free slot of its color, and can run a one-car demo at interaction 10.
        /// </summary>
        [State(Introduction)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _redEngine = InitializeGraphic("introEngine_red", null, false, true);
                    _blueEngine = InitializeGraphic("introEngine_blue", null, false, true);
                    // Layering: the top rails sit at 1, the red engine at 1 and the blue engine at
                    // 2, so the red engine on the upper track draws under the middle and bottom
                    // rails.
                    _background.Location = Point.Origin;
                    _railsMiddle.Location = Point.Origin;
                    _railsBottom.Location = Point.Origin;
                    _railsTop.Location = Point.Origin;
                    _railsTop.ZIndex = 1;
                    _railsMiddle.ZIndex = 2;
                    _railsBottom.ZIndex = 3;
                    _redEngine.ZIndex = 1;
                    _blueEngine.ZIndex = 2;
                    // The splash is no longer shown once the introduction begins.
                    _splashScreen.Dispose();
                    _splashScreenAudio.Dispose();
                    break;
                case 1:
                    _instruct1 = InitializeAudio("instruct1", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct1B = InitializeAudio("instruct1b", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct1TimeOut = InitializeAudio("instruct1TimeOut", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    // Blue cars are created first so they take _engageCars indices 0 to 2,
                    // matching the blue slots in _engageTargetPoints.
                    for (var i = 0; i < NumBlueEngageCars; i++)
                    {
                        _engageCars.Add(InitializeButtonSprite("introCar_blue", "introCar_blue_hi", "introCar_blue_hi", null, true));
                        // This rectangle serves as the hit area for blue slot i in
                        // IsEngageCarInsideTarget.
                        var TargetRectangle = InitializeRectangleSprite(new Rect(_engageTargetPoints[i].X, _engageTargetPoints[i].Y, TargetRectangleWidth, TargetRectangleHeight), null);
                        _engageBlueTargets.Add(TargetRectangle);
                    }

                    for (var j = 0; j < NumRedEngageCars; j++)
                    {
                        _engageCars.Add(InitializeButtonSprite("introCar_red", "introCar_red_hi", "introCar_red_hi", null, true));
                        // The offset of 3 skips the blue slots: red car j = 0 gets point index 3
                        // (285, 203), and j = 1 gets index 4 (418, 203).
                        var TargetRectangle = InitializeRectangleSprite(new Rect(_engageTargetPoints[j + 3].X, _engageTargetPoints[j + 3].Y, TargetRectangleWidth, TargetRectangleHeight), null);
                        _engageRedTargets.Add(TargetRectangle);
                    }

                    break;
                case 2:
                    // Engines and cars start 150 px below their resting points, so the MoveTo
                    // calls in interactions 3 and 4 bounce them up into view.
                    _blueEngine.Location = new Point(_engageBlueEnginePoint.X, _engageBlueEnginePoint.Y + 150);
                    _redEngine.Location = new Point(_engageRedEnginePoint.X, _engageRedEnginePoint.Y + 150);
                    for (var i = 0; i < _engageCars.Count; i++)
                    {
                        _engageCars[i].Location = new Point(_initialEngageCarPoints[i].X, _initialEngageCarPoints[i].Y + 150);
                    }
                    break;
                case 3:
                    // Both engines move for the same 750 ms, so waiting only on the blue engine
                    // covers the red one.
                    _redEngine.MoveTo(_engageRedEnginePoint, 750, EaseType.Bounce);
                    StateManager.WaitFor(_blueEngine.MoveTo(_engageBlueEnginePoint, 750, EaseType.Bounce));
                    AudioManager.PlaySfx(_popUp, .5f);
                    break;
                case 4: 
                    foreach (var engageCar in _engageCars)
                    {
                        // IndexOf maps each car back to its own start point; for example, the
                        // first red car at index 3 rises to (180, 18).
                        StateManager.WaitFor(engageCar.MoveTo(_initialEngageCarPoints[_engageCars.IndexOf(engageCar)], 750, EaseType.Bounce));
                    }
                    AudioManager.PlaySfx(_popUp, .5f);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 6:
                    foreach (var engageCar in _engageCars)
                    {
                        engageCar.ZIndex = InitialZIndex;
                        engageCar.Enable();
                        // Dropping is handled in PressEnded, while movement comes from the
                        // sprite's own Dragging. The handlers are attached only here, once.
                        engageCar.PressBegan += EngageCarOnPressBegan;
                        engageCar.PressEnded += EngageCarOnPressEnded;
                        engageCar.Dragging.IsEnabled = true;
                    }
                    // Input opens at the same moment instruct1b starts, so a press can interrupt
                    // it. _instruct1TimeOut is registered as the last instruction with
                    // AudioManager.
                    EnableUserInput(15000);
                    AudioManager.Play(_instruct1B);
                    AudioManager.SetLastInstruction(_instruct1TimeOut);
                    break;
                // Reached only from AudioManager_AudioStopped when instruct1b ends before any car
                // was pressed. It moves car 2, the last blue car, to blue slot 0 and counts it as
                // placed. After this demo the blue counter is 1, so the next blue drop must land
                // on slot 1 at (418, 391).
                case 10:
                    UserInput.Disable();
                    _engageCars[2].ZIndex = InitialZIndex;
                    StateManager.WaitFor(_engageCars[2].MoveTo(_engageTargetPoints[0], 750, EaseType.Linear));

                    _blueEngageCarsInRightLocation++;
                    _engageCarsInRightLocation++;
                    break;
                case 11:
                    // The demo car is disabled so it cannot be dragged out of its slot.
                    // Interactions from 12 on just repeat until the press handler changes state.
                    _engageCars[2].Disable();
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays two instructions, slides the engage cars and both engines 1000 px left over 2 s,
        /// then disposes the cars and continues to PracticeTutorial.
        /// </summary>
        [State(Transition)]
        public void Transition_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _instruct2 = InitializeAudio("instruct2", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _instruct3 = InitializeAudio("instruct3", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;
                case 3:
                    foreach (var car in _engageCars)
                    {
                        // The cars are not awaited; they move for the same 2000 ms as the engines,
                        // so waiting on the blue engine covers them.
                        car.MoveTo(new Point(car.Location.X - 1000, car.Location.Y), 2000, EaseType.Linear);
                    }

                    AudioManager.PlaySfx(_trainLeave, .5f);
                    _redEngine.MoveTo(new Point(_engageRedEnginePoint.X - 1000, _engageRedEnginePoint.Y), 2000, EaseType.Linear);
                    StateManager.WaitFor(_blueEngine.MoveTo(new Point(_engageBlueEnginePoint.X - 1000, _engageBlueEnginePoint.Y), 2000, EaseType.Linear));
                    break;
                case 4:
                    // These fields are reused later: PracticeTutorial stores syllable audio in
                    // _instruct1, and instruct2b goes into _instruct2 when the intro is skipped.
                    _instruct1.Dispose();
                    _instruct2.Dispose();
                    _instruct3.Dispose();
                    foreach (var car in _engageCars)
                    {
                        car.Dispose();
                    }
                    // The list is emptied after disposal so it no longer holds the disposed
                    // sprites.
                    _engageCars.Clear();
                    StateManager.GoToState(PracticeTutorial);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Narrated demo on the first word: it builds the train, speaks each syllable with its text
        /// highlighted (loop over interactions 5 to 7), plays instruct4, then moves each car to its
        /// slot while its elongated syllable plays (loop over 9 and 10) before PracticeTransition.
        /// </summary>
        [State(PracticeTutorial)]
        public void PracticeTutorial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Without the intro, the shared backgrounds were never positioned, so this
                    // does it here and loads the shorter instruct2b.
                    if (!PlayIntro())
                    {
                        _background.Location = Point.Origin;
                        _railsMiddle.Location = Point.Origin;
                        _railsBottom.Location = Point.Origin;
                        _railsMiddle.ZIndex = 2;
                        _railsBottom.ZIndex = 3;
                        _instruct2 = InitializeAudio("instruct2b", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }

                    //GRAPHICS
                    _iconBackground = InitializeGraphic("iconBackground", null, false, true);
                    _leftStationDoor = InitializeGraphic("station_door_left", null, false, true);
                    _rightStationDoor = InitializeGraphic("station_door_right", null, false, true);
                    _station = InitializeGraphic("station", null, false, true);
                    _station.Location = Point.Origin;
                    _leftStationDoor.Location = Point.Origin;
                    _rightStationDoor.Location = Point.Origin;

                    //ZINDEX
                    _station.ZIndex = 1;
                    _leftStationDoor.ZIndex = 1;
                    _rightStationDoor.ZIndex = 1;

                    // Builds the cars, texts and audio for DatasetData.Words[_numTrainsFormed].
                    // Interactions 1 and 2 read what it creates, so it must run here in
                    // interaction 0.
                    ResetCarsAndSyllables();

                    //OPACITY
                    _leftStationDoor.Opacity = 0;
                    _rightStationDoor.Opacity = 0;
                    _station.Opacity = 0;
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    break;
                case 1:
                    // _instruct1 now holds the first syllable's audio; interaction 6 swaps in the
                    // next syllable's audio after each one is spoken.
                    _instruct1 = InitializeAudio(DatasetData.Words[_numTrainsFormed].FirstSyllable, AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                    _leftStationDoor.FadeIn(500);
                    _rightStationDoor.FadeIn(500);
                    StateManager.WaitFor(_station.FadeIn(500));
                    _splashScreen.Dispose();
                    _splashScreenAudio.Dispose();
                    break;
                case 2:
                    // On the intro path the top rails are removed here; otherwise the shorter
                    // instruction plays instead.
                    if (PlayIntro())
                    {
                        _railsTop.Dispose();
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct2));
                    }

                    _iconBackground.Location = _iconLocation;

                    // These handlers highlight and unhighlight the syllable text at the same index
                    // as whichever elongated audio starts or stops.
                    foreach (var audio in _syllableAudiosLong)
                    {
                        audio.Started += SyllableAudiosOnStarted;
                        audio.Stopped += SyllableAudiosOnStopped;
                    }
                    // Cars are placed 150 px low with their syllable texts attached, ready to
                    // bounce up in interaction 3.
                    SetPracticeCars();
                    break;
                case 3:
                    //PRACTICE CARS
                    for (var i = 0; i < _practiceCars.Count; i++)
                    {
                        _practiceCars[i].MoveTo(PracticeInitialPoints[i], 750, EaseType.Bounce);
                    }

                    StateManager.WaitFor(_practiceEngine.MoveTo(PracticeEnginePoint, 750, EaseType.Bounce));
                    AudioManager.PlaySfx(_popUp, .5f);
                    break;
                case 4:
                    // Raises the first car above the others before its syllable is spoken.
                    _practiceCars[_numPracticeCarsPlaced].ZIndex = SelectedZIndex;
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    // The highlight stays on until interaction 6 removes it.
                    _syllableTexts[_numPracticeCarsPlaced].HighlightAllText();
                    break;
                case 6:
                    _syllableTexts[_numPracticeCarsPlaced].UnHighlightAllText();
                    // Picks the next syllable audio from the new count. For a three-syllable word,
                    // count 1 loads SecondSyllable and count 2 loads ThirdSyllable. At count 3 the
                    // count equals NumSyllables, nothing loads, and interaction 7 resets the
                    // counter.
                    _numPracticeCarsPlaced++;
                    if (_numPracticeCarsPlaced < DatasetData.Words[_numTrainsFormed].NumSyllables)
                    {
                        if (_numPracticeCarsPlaced == 1)
                        {
                            _instruct1 = InitializeAudio(DatasetData.Words[_numTrainsFormed].SecondSyllable, AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                        }
                        else if (_numPracticeCarsPlaced == 2)
                        {
                            _instruct1 = InitializeAudio(DatasetData.Words[_numTrainsFormed].ThirdSyllable, AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                        }
                        else if (_numPracticeCarsPlaced == 3)
                        {
                            _instruct1 = InitializeAudio(DatasetData.Words[_numTrainsFormed].FourthSyllable, AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                        }
                    }
                    break;
                case 7:
                    if (_numPracticeCarsPlaced < DatasetData.Words[_numTrainsFormed].NumSyllables)
                    {
                        // Goes back to speak the next syllable.
                        StateManager.GoToInteraction(5);
                    }
                    else
                    {
                        // Resets so the placement loop in interactions 9 and 10 starts again from
                        // car 0.
                        _numPracticeCarsPlaced = 0;
                    }
                    break;
                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    break;
                case 9:
                    // The car's travel time equals the audio's TotalTime in seconds times 1000, so
                    // a 1.2 s elongated syllable moves the car for 1200 ms and it reaches the slot
                    // as the sound ends.
                    StateManager.WaitFor(AudioManager.Play(_syllableAudiosLong[_numPracticeCarsPlaced]));
                    _practiceCars[_numPracticeCarsPlaced].MoveTo(PracticeTargetPoints[_numPracticeCarsPlaced], _syllableAudiosLong[_numPracticeCarsPlaced].TotalTime * 1000, EaseType.Linear);
                    // The counter is raised after the current index has been used; interaction 10
                    // then checks it against NumSyllables.
                    _numPracticeCarsPlaced++;
                    break;
                case 10:
                    AudioManager.PlaySfx(_trainClick, .5f);
                    if (_numPracticeCarsPlaced < DatasetData.Words[_numTrainsFormed].NumSyllables)
                    {
                        _practiceCars[_numPracticeCarsPlaced].ZIndex = SelectedZIndex;
                        // Raises the next car and returns to interaction 9 to move it.
                        StateManager.GoToInteraction(9);
                    }
                    else
                    {
                        _numPracticeCarsPlaced = 0;
                    }
                    break;
                case 11:
                    // _numTrainsFormed is still 0 here, so the demo word becomes the first train
                    // formed.
                    StateManager.GoToState(PracticeTransition);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// One user-driven round: close the doors, build the train for the current word, choose the
        /// instruction from the train count, and let the child drag cars in order, starting with
        /// car 0.
        /// </summary>
        [State(Practice)]
        public void Practice_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The doors return to the origin; PracticeTransition had slid them 200 px
                    // outward.
                    _leftStationDoor.MoveTo(Point.Origin, 750, EaseType.Linear);
                    _rightStationDoor.MoveTo(Point.Origin, 750, EaseType.Linear);
                    StateManager.WaitFor(Delay(250));
                    break;
                case 1:
                    AudioManager.PlaySfx(_doorClose, .5f);
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // The previous word's image is disposed here, after the doors close, because
                    // ResetCarsAndSyllables replaces _targetWordGraphic with a new one.
                    _targetWordGraphic.Dispose();
                    ResetCarsAndSyllables();
                    // Chooses the instruction by train count: at count 1 (the first round after
                    // the demo) instruct5 with a timeout prompt, at 2 instruct6, and at 3 or more
                    // instruct7.
                    if (_numTrainsFormed <= 1)
                    {
                        _instruct5 = InitializeAudio("instruct5", AudioType.Instruction, AudioRequirement.Mandatory, true);
                        _instruct5TimeOut = InitializeAudio("instruct5TimeOut", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }
                    else if (_numTrainsFormed == 2)
                    {
                        _instruct5 = InitializeAudio("instruct6", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }
                    else
                    {
                        _instruct5 = InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    }
                    break;
                case 3:
                    SetPracticeCars();
                    break;
                case 4:
                    for (var i = 0; i < _practiceCars.Count; i++)
                    {
                        _practiceCars[i].MoveTo(PracticeInitialPoints[i], 750, EaseType.Bounce);
                    }

                    StateManager.WaitFor(_practiceEngine.MoveTo(PracticeEnginePoint, 750, EaseType.Bounce));
                    AudioManager.PlaySfx(_popUp, .5f);
                    break;
                case 5:
                    // The instruction is not awaited, so car 0 becomes usable while it plays. From
                    // the third round on, the instruction itself is registered as the last
                    // instruction.
                    AudioManager.Play(_instruct5);
                    if (_numTrainsFormed <= 1)
                    {
                        AudioManager.SetLastInstruction(_instruct5TimeOut);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instruct5);
                    }
                    foreach (var practiceCar in _practiceCars)
                    {
                        practiceCar.ZIndex = 2;
                        // The highlight was parented to its car in ResetCarsAndSyllables, so this
                        // offset is relative to the car.
                        practiceCar.ButtonHighlight.Location = new Point(-5, -6);
                    }
                    // Only car 0 is enabled. CarOnPressEnded enables each following car after a
                    // correct drop, which enforces left-to-right order.
                    _practiceCars[0].Enable();
                    break;
                case 6:
                    HighlightableHelperMethods.StartFlashing(_practiceCars[0]);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Joins the placed cars into one train: it readies the long train with the word text,
        /// plays the elongated syllables, drops the cars and raises the long train, speaks the
        /// word, shows its image, opens the doors, drives the train off, disposes the word's
        /// sprites and moves to the next word or the end.
        /// </summary>
        [State(PracticeTransition)]
        public void PracticeTransition_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The long train starts 150 px below LongTrainPoint, the same offset the cars
                    // move to in interaction 2.
                    _longTrain.Location = new Point(LongTrainPoint.X, LongTrainPoint.Y + 150); //this needs to be lower because of the streets
                    _longTrain.ZIndex = 2;
                    // The word text is parented to the long train so it moves with it, centered
                    // and raised 15 px like the syllable texts in SetPracticeCars.
                    _targetWord.ChangeParentTo(_longTrain);
                    _targetWord.CenterOnParent();
                    _targetWord.Y -= 15;

                    StateManager.WaitFor(Delay(500));
                    break;
                case 1:
                    //PRACTICE CARS get ready
                    foreach (var car in _practiceCars)
                    {
                        var practiceCar = car;
                        practiceCar.ZIndex = 2;
                    }
                    StateManager.WaitFor(AudioManager.Play(_targetWordAudioLong));
                    break;
                case 2:
                    for (var i = 0; i < _practiceCars.Count; i++)
                    {
                        // Each car is awaited in turn and drops 150 px below its slot while the
                        // long train takes its place in interaction 3.
                        StateManager.WaitFor(_practiceCars[i].MoveTo(new Point(PracticeTargetPoints[i].X, PracticeTargetPoints[i].Y + 150), 750, EaseType.Linear)); //this needs to be lower because of the streets
                    }
                    break;
                case 3:
                    _longTrain.MoveTo(LongTrainPoint, 750, EaseType.Bounce);
                    AudioManager.PlaySfx(_popUp, .5f);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // TargetWordAudioOnStarted and TargetWordAudioOnStopped highlight the word
                    // text while this audio plays.
                    StateManager.WaitFor(AudioManager.Play(_targetWordAudio));
                    break;
                case 5:
                    // The image was placed at _iconLocation by SetPracticeCars. The doors slide
                    // 200 px outward from wherever they are.
                    _targetWordGraphic.Visible = true;
                    _leftStationDoor.MoveTo(new Point(_leftStationDoor.X - 200, _leftStationDoor.Y), 750, EaseType.Linear);
                    AudioManager.PlaySfx(_doorOpen, .5f);
                    _rightStationDoor.MoveTo(new Point(_rightStationDoor.X + 200, _rightStationDoor.Y), 750, EaseType.Linear);
                   
                    StateManager.WaitFor(Delay(1500));

                    break;
                case 6:
                    AudioManager.PlaySfx(_trainLeave, .5f);
                    _practiceEngine.MoveTo(new Point(_practiceEngine.X - 1000, _practiceEngine.Y), 2000, EaseType.Linear);
                    // The engine and the long train move 1000 px left over the same 2000 ms, so
                    // waiting on the long train covers both.
                    StateManager.WaitFor(_longTrain.MoveTo(new Point(_longTrain.X - 1000, _longTrain.Y), 2000, EaseType.Linear));
                    break;
                case 7:
                    foreach (var car in _practiceCars)
                    {
                        var practiceCar = car;
                        // All per-word sprites are freed except _targetWordGraphic, which stays on
                        // screen until Practice closes the doors.
                        practiceCar.Dispose();
                    }
                    foreach (var text in _syllableTexts)
                    {
                        text.Dispose();
                    }
                    foreach (var rect in _practiceTargets)
                    {
                        rect.Dispose();
                    }
                    _longTrain.Dispose();
                    _practiceEngine.Dispose();
                    // With four words, the demo leaves the counter at 1, which leads to Practice;
                    // after the third practice round it reaches 4 and the activity goes to
                    // EndOfActivity.
                    _numTrainsFormed++;
                    break;
                case 8:
                    if (_numTrainsFormed < DatasetData.Words.Count)
                    {
                        StateManager.GoToState(Practice);
                    }
                    else
                    {
                        StateManager.GoToState(EndOfActivity);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Closes the doors, plays the closing praise, then shows the navigation bar with its
        /// NavigateTo button enabled and plays letsGo. AudioManager_AudioStarted makes that button
        /// flash while letsGo plays.
        /// </summary>
        [State(EndOfActivity)]
        public void EndOfActivity_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _endOfActivityAudio = InitializeAudio("perfecto", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _letsGo = InitializeAudio("letsGo", AudioType.Vocabulary, AudioRequirement.Mandatory, true);
                    _leftStationDoor.MoveTo(Point.Origin, 750, EaseType.Linear);
                    StateManager.WaitFor(_rightStationDoor.MoveTo(Point.Origin, 750, EaseType.Linear));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_endOfActivityAudio));
                    break;
                case 2:
                    NavBar.EnableButton(NavBarButton.NavigateTo, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_letsGo);
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Press
        private void EngageCarOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
               // _introTutorial is cleared before the audio is interrupted, so any Stopped event
               // for instruct1b that the interruption raises does not start the demo.
               _introTutorial = false;
              AudioManager.InterruptAllAudio();
            var sprite = sender as IButtonSprite;
            if (sprite != null) sprite.ZIndex = SelectedZIndex;
        }

        /// <summary>
        /// Finds the released car's index. If the car's center lies in the next free slot of its
        /// color, it snaps there and stays disabled; otherwise it returns to its start point and is
        /// enabled again. Color comes from MediaName containing "red".
        /// </summary>
        private void EngageCarOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            IButtonSprite sprite = null;

            var spriteIndex = -1;

            for (var i = 0; i < _engageCars.Count; i++)
            {
                if (_engageCars[i] == sender)
                {
                    spriteIndex = i;
                    sprite = _engageCars[i];
                }
            }

            // Presses from anything other than an engage car are ignored.
            if (sprite == null) return;
            
            sprite.Disable();

            if (IsEngageCarInsideTarget(sprite))
            {
                if (sprite.MediaName.Contains("red"))
                {
                    // The slot is chosen by the counter, not by where the car was dropped; for
                    // example, the second red car snaps to point index 1 + 3 = 4, at (418, 203).
                    sprite.MoveTo(_engageTargetPoints[_redEngageCarsInRightLocation + 3], 250, EaseType.Linear);
                    _redEngageCarsInRightLocation++;
                    sprite.ZIndex = InitialZIndex;
                    AudioManager.PlaySfx(_trainClick, .5f);

                }
                else
                {
                    sprite.MoveTo(_engageTargetPoints[_blueEngageCarsInRightLocation], 250, EaseType.Linear);
                    _blueEngageCarsInRightLocation++;
                    sprite.ZIndex = InitialZIndex;
                    AudioManager.PlaySfx(_trainClick, .5f);

                }
                _engageCarsInRightLocation++;
                // All five cars, including the one placed by the demo, must be in place before the
                // state changes.
                if (_engageCarsInRightLocation == _engageCars.Count)
                {
                    StateManager.GoToState(Transition);
                }
            }
            else
            {
                sprite.MoveTo(_initialEngageCarPoints[spriteIndex], 250, EaseType.Linear);
                sprite.Enable();
                sprite.ZIndex = InitialZIndex;
            }
        }
       
        /// <summary>
        /// Moves the pressed practice car with the pointer, keeping the grab offset. A press at
        /// (250, 200) on a car at (199, 173) gives an offset of (51, 27), so a pointer at (400,
        /// 300) puts the car at (349, 273).
        /// </summary>
        private void CarOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            foreach (var car in _practiceCars)
            {
                if (car != sender)
                {
                    continue;
                }

                car.Location = new Point(pressEventArgs.Point.X - _clickOffsetX, pressEventArgs.Point.Y - _clickOffsetY);
            }
        }

        /// <summary>
        /// Works on _practiceCars[_numPracticeCarsPlaced] rather than the sender; Practice and this
        /// handler keep only that car enabled. A hit snaps the car exactly to its slot and enables
        /// the next car, or leaves for PracticeTransition after the last one. A miss sends the car
        /// back and flashes it again.
        /// </summary>
        private void CarOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAudio();
            _syllableTexts[_numPracticeCarsPlaced].UnHighlightAllText();
            _practiceCars[_numPracticeCarsPlaced].Disable();
            _practiceCars[_numPracticeCarsPlaced].Dragging.IsEnabled = false;
            _practiceCars[_numPracticeCarsPlaced].ZIndex = InitialZIndex;
            if (IsPracticeCarInsideTarget(_practiceCars[_numPracticeCarsPlaced]))
            {
                _practiceCars[_numPracticeCarsPlaced].Location = PracticeTargetPoints[_numPracticeCarsPlaced];
                AudioManager.PlaySfx(_trainClick, .5f);
                _numPracticeCarsPlaced++;
                if (_numPracticeCarsPlaced < _practiceCars.Count)
                {
                    _practiceCars[_numPracticeCarsPlaced].Enable();
                    HighlightableHelperMethods.StartFlashing(_practiceCars[_numPracticeCarsPlaced]);
                }
                else
                {
                    StateManager.GoToState(PracticeTransition);
                }
            }
            else
            {
                _practiceCars[_numPracticeCarsPlaced].MoveTo(PracticeInitialPoints[_numPracticeCarsPlaced], 250, EaseType.Linear);
                _practiceCars[_numPracticeCarsPlaced].Enable();
                HighlightableHelperMethods.StartFlashing(_practiceCars[_numPracticeCarsPlaced]);
            }
        }

        /// <summary>
        /// Finds the pressed car's index, turns on dragging, records the grab offset, plays its
        /// elongated syllable, highlights its text, raises it and stops its flashing.
        /// </summary>
        private void CarOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            for (var i = 0; i < _practiceCars.Count; i++)
            {
                if (_practiceCars[i] != sender)
                {
                    continue;
                }

                _practiceCars[i].Dragging.IsEnabled = true;
                _clickOffsetX = pressEventArgs.Point.X - _practiceCars[i].X;
                _clickOffsetY = pressEventArgs.Point.Y - _practiceCars[i].Y;
                AudioManager.Play(_syllableAudiosLong[i]);
                _syllableTexts[i].HighlightAllText();
                _practiceCars[i].ZIndex = SelectedZIndex;
                HighlightableHelperMethods.StopFlashing(_practiceCars[i]);
                break;
            }
        }
       
        /// <summary>
        /// Matches the audio against the syllable list by reference; index i highlights
        /// _syllableTexts[i]. Audio not in the list is ignored.
        /// </summary>
        private void SyllableAudiosOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            for (var i = 0; i < _syllableAudiosLong.Count; i++)
            {
                if (audioEventArgs.Audio == _syllableAudiosLong[i])
                {
                    _syllableTexts[i].HighlightAllText();
                    return;
                }
            }
        }
        
        /// <summary>
        /// Same index matching as the Started handler, removing the highlight when the syllable
        /// ends.
        /// </summary>
        private void SyllableAudiosOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            for (var i = 0; i < _syllableAudiosLong.Count; i++)
            {
                if (audioEventArgs.Audio == _syllableAudiosLong[i])
                {
                    _syllableTexts[i].UnHighlightAllText();
                    return;
                }
            }
        }

        private void TargetWordAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _targetWord.UnHighlightAllText();
        }

        private void TargetWordAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _targetWord.HighlightAllText();
        }
        #endregion
        #region Audio
        /// <summary>
        /// The NavigateTo button flashes only while the letsGo audio plays; the Stopped handler
        /// turns it off.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StartFlashing(NavBarButton.NavigateTo);
                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StopFlashing(NavBarButton.NavigateTo);
                    break;
                // When instruct1b ends and no engage car has been pressed, control jumps to
                // Introduction interaction 10, which places one blue car as a demo.
                case "instruct1b":
                    if (_introTutorial)
                    {
                        StateManager.GoToState(Introduction, 10);
                    }
                    break;
            }
        }
        #endregion
        #region Misc
        //override this method to set what to do when going through for the first time, vs multiple times. In the case of combinarSilabas, this is introducing the activity.
        public virtual bool PlayIntro()
        {
            // The intro plays while TimesThrough is at most 4; for example, a value of 4 plays it
            // and 5 goes straight to PracticeTutorial.
            return TimesThrough <= 4;
        }

        /// <summary>
        /// Positions the image, the engine and each car 150 px below their resting points and
        /// attaches syllable text i to car i, centered and raised 15 px. It reads sprites created
        /// by ResetCarsAndSyllables, so it must run after it.
        /// </summary>
        private void SetPracticeCars()
        {
            _targetWordGraphic.Location = _iconLocation;
            _practiceEngine.Location = new Point(PracticeEnginePoint.X, PracticeEnginePoint.Y + 150); //this needs to be lower because of the rails
            _practiceEngine.ZIndex = 2;
            for (var i = 0; i < _practiceCars.Count; i++)
            {
                _syllableTexts[i].ChangeParentTo(_practiceCars[i]);
                _syllableTexts[i].CenterOnParent();
                _syllableTexts[i].Y -= 15;
                _practiceCars[i].Location = new Point(PracticeInitialPoints[i].X, PracticeInitialPoints[i].Y + 150); //this needs to be lower because of the rails
            }
        }

        /// <summary>
        /// Rebuilds everything for DatasetData.Words[_numTrainsFormed]: a train color, one car and
        /// target per syllable, syllable texts and elongated audio, the joined-train graphic and
        /// sequence, and the word text, audio and image. It also resets _numPracticeCarsPlaced to
        /// 0.
        /// </summary>
        private void ResetCarsAndSyllables()
        {
            _numPracticeCarsPlaced = 0;
            _syllableTexts = new List<IText>();
            _syllableAudiosLong = new List<IAudio>();
            _practiceCars = new List<IButtonSprite>();
            _practiceTargets = new List<IRectangleSprite>();
            var rand = RandomFactory.Next(1, 5);

            // Keeps the color off the previous one: with a previous 2 and a draw of 2 it becomes
            // 3, and with a previous 4 and a draw of 4 it wraps to 1.
            if (rand == _prevColor && rand < 4)
            {
                rand++;
            }
            else if (rand == _prevColor)
            {
                rand = 1;
            }

            _prevColor = rand;

            // One car and one hit rectangle per syllable: a three-syllable word gets cars 0 to 2
            // and targets at PracticeTargetPoints 0 to 2.
            for (var i = 1; i <= DatasetData.Words[_numTrainsFormed].NumSyllables; i++)
            {
                var practiceCar = InitializeButtonSprite(GetColorOfTrain(rand) + "Car", null, GetColorOfTrain(rand) + "Car", null, true);
                // _prevColor already equals rand here, so the highlight matches the car's color.
                practiceCar.ButtonHighlight = InitializeGraphic((GetColorOfTrain(_prevColor) + "Car_hi"), null, false, true);
                practiceCar.ButtonHighlight.ChangeParentTo(practiceCar);
                practiceCar.ButtonHighlight.Visible = false;
                practiceCar.PressBegan += CarOnPressBegan;
                practiceCar.PressEnded += CarOnPressEnded;
                practiceCar.PressMoved += CarOnPressMoved;
                _practiceCars.Add(practiceCar);
                var TargetRectangle = InitializeRectangleSprite(new Rect(PracticeTargetPoints[i - 1].X, PracticeTargetPoints[i - 1].Y, TargetRectangleWidth, TargetRectangleHeight), null);
                _practiceTargets.Add(TargetRectangle);
            }

            //Add the text and audio for the first and second syllables
            _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].FirstSyllable, FontSize));
            _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].SecondSyllable, FontSize));
            _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].FirstSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
            _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].SecondSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));

            // if necessary, add the audio for the final 3 or 4 syllables, and define the target word as needed
            if (SonidoDataset)
            {
                _longTrain = InitializeGraphic((GetColorOfTrain(rand) + "Car_2syl"), null, false, true);
                _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].ThirdSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
                _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].FourthSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
                _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].ThirdSyllable, FontSize));
                _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].FourthSyllable, FontSize));
                _targetWordAudioLong = InitializeAudioSequence(_syllableAudiosLong[0], _syllableAudiosLong[1], _syllableAudiosLong[2], _syllableAudiosLong[3]);            }
            else
            {
                if (DatasetData.Words[_numTrainsFormed].NumSyllables == 2)
                {
                    _longTrain = InitializeGraphic((GetColorOfTrain(rand) + "Car_2syl"), null, false, true);
                    _targetWordAudioLong = InitializeAudioSequence(_syllableAudiosLong[0], _syllableAudiosLong[1]);
                }
                else if (DatasetData.Words[_numTrainsFormed].NumSyllables == 3)
                {
                    _longTrain = InitializeGraphic((GetColorOfTrain(rand) + "Car_3syl"), null, false, true);
                    _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].ThirdSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
                    _targetWordAudioLong = InitializeAudioSequence(_syllableAudiosLong[0], _syllableAudiosLong[1], _syllableAudiosLong[2]);
                    _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].ThirdSyllable, FontSize));
                }
                else if (DatasetData.Words[_numTrainsFormed].NumSyllables == 4)
                {
                    _longTrain = InitializeGraphic((GetColorOfTrain(rand) + "Car_4syl"), null, false, true);
                    _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].ThirdSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
                    _syllableAudiosLong.Add(InitializeAudio(DatasetData.Words[_numTrainsFormed].FourthSyllableAudioElong, AudioType.Vocabulary, AudioRequirement.Mandatory, true));
                    _targetWordAudioLong = InitializeAudioSequence(_syllableAudiosLong[0], _syllableAudiosLong[1], _syllableAudiosLong[2], _syllableAudiosLong[3]);
                    _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].ThirdSyllable, FontSize));
                    _syllableTexts.Add(InitializeText(DatasetData.Words[_numTrainsFormed].FourthSyllable, FontSize));
                }
            }
            
            
            // A new word text, audio and image are created for each word, and the highlight
            // handlers are attached to the new audio.
            _targetWord = InitializeText(DatasetData.Words[_numTrainsFormed].Word, FontSize);
            _targetWordAudio = InitializeAudio(DatasetData.Words[_numTrainsFormed].Word, AudioType.Vocabulary, AudioRequirement.Mandatory, true);
            _targetWordAudio.Started += TargetWordAudioOnStarted;
            _targetWordAudio.Stopped += TargetWordAudioOnStopped;
            _targetWordGraphic = InitializeGraphic(DatasetData.Words[_numTrainsFormed].Graphic, null, false, true);
            // The image stays hidden until the doors open in PracticeTransition interaction 5.
            _targetWordGraphic.Visible = false;

            _practiceEngine = InitializeGraphic((GetColorOfTrain(rand) + "Train"), null, false, true);
        }

        private bool IsEngageCarInsideTarget(ISprite car)
        {
            // Only the next unfilled slot of the car's color is tested. Blue slot 0 covers (285,
            // 391) to (435, 541), so a car centered at (360, 466) counts as inside.
            _target = (car.MediaName.Contains("red")) ?_engageRedTargets[_redEngageCarsInRightLocation] : _engageBlueTargets[_blueEngageCarsInRightLocation];
            var targetRect = _target.ScreenRect;
            return targetRect.Contains(car.ScreenRect.Center);
        }

        private bool IsPracticeCarInsideTarget(ISprite car)
        {
            // Tests the slot at the current placement index, the only slot the enabled car may
            // use.
            _target = _practiceTargets[_numPracticeCarsPlaced];
            var targetRect = _target.ScreenRect;
            return targetRect.Contains(car.ScreenRect.Center);
        }

        private string GetColorOfTrain(int rand)
        {
            // Maps color codes 1 to 4 to media name prefixes; code 3, for example, gives
            // "greenCar", "greenCar_hi", "greenCar_3syl" and "greenTrain". Any other code returns
            // null.
            switch (rand)
            {
                case 1:
                    return "red";
                case 2:
                    return "blue";
                case 3:
                    return "green";
                case 4:
                    return "purple";
            }
            return null;
        }
        #endregion
    }
}
