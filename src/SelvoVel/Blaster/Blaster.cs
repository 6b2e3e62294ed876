/*
 * Runs a timed sight-word shooting game as a chain of numbered states, each a switch on
 * StateManager.Interaction. Setup builds the interface and timers, the intro lets the player press
 * one of four ships, the next state arms that ship, a review reads each target word aloud, play
 * lasts 90 seconds, and the wrap-up sorts words into mastered and unmastered rows. During play,
 * repeating timers spawn word asteroids, spawn decorative asteroids and replay the target word,
 * while presses on word asteroids update streak, difficulty, speed and score. Asteroids come from
 * fixed pools flagged through Vars["InUse"]. Hit or fallen ones collect in _offscreenAsteroids
 * until the play loop's cleanup returns them, and _targets gathers the shots and hits that the
 * wrap-up turns into percentages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.Blaster
{
    /// <summary>
    /// Activity whose [State] methods are chosen by index; protected members and virtual hooks let
    /// a subclass replace narration, timer creation and scoring while this class keeps the game
    /// flow.
    /// </summary>
    [ProductFeature(Product.CerebralWorkout)]
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    [ActivitySequenceName("PracticeSightWords")]
    public class Blaster : Activity
    {
        #region Constants
        /// <summary>
        /// State indices used with StateManager.GoToState; setup may jump from 1 straight to 5 when
        /// SkipIntro is set.
        /// </summary>
        protected const int GameSetupStateIndex = 1;
        protected const int GameIntroStateIndex = 2;
        protected const int CopilotChoiceStateIndex = 3;
        protected const int SightWordReviewStateIndex = 4;
        protected const int GameLoopStateIndex = 5;
        protected const int WrapUpStateIndex = 6;
        /// <summary>
        /// Interaction number the play state parks on; any other interaction number in that state
        /// is sent back here, so the state keeps repeating its offscreen cleanup for the rest of
        /// the game.
        /// </summary>
        protected const int GameLoopInteractionIndex = 100;

        /// <summary>
        /// Fraction of hits over shots a target word needs in the wrap-up to be listed as mastered;
        /// 4 of 5 (0.8) passes, 3 of 4 (0.75) does not.
        /// </summary>
        private const double PassingThreshold = 0.8;
        private const double DefaultAmbientSpawnDelayInSeconds = 1.5;
        /// <summary>
        /// Initial word spawn interval, 2000 ms once multiplied; ChangeSpeed later nudges the
        /// interval by one per press.
        /// </summary>
        private const int TargetSpawnDelayMaximumInSeconds = 2;
        /// <summary>
        /// Length of play; the non-repeating game timer fires once after 90000 ms and ends the
        /// game.
        /// </summary>
        private const int GameTimeInSeconds = 90;
        protected const int RepeatTargetWordDelayInSeconds = 5;
        /// <summary>
        /// Correct hits in a row needed to raise word difficulty by one level; a wrong press resets
        /// the streak.
        /// </summary>
        private const int ConsecutiveCorrectToAdvance = 7;
        private const int BackgroundAnimationMaxTime = 25000;
        /// <summary>
        /// Bounds in milliseconds for a word asteroid's fall time; ChangeSpeed keeps
        /// _animationTimeInMillis from 5000 to 10000.
        /// </summary>
        private const int AsteroidAnimationMinTime = 5000;
        private const int AsteroidAnimationMaxTime = 10000;
        /// <summary>
        /// One second, used both as the review state's opening pause and as the step by which
        /// ChangeSpeed shortens or lengthens the fall time.
        /// </summary>
        private const int CopilotMoveTime = 1 * 1000;
        /// <summary>
        /// Draw order: interface frame 20 below the score meter 30 below copilots 40; the rocket is
        /// set to 10 in play.
        /// </summary>
        private const int InterfaceZIndex = 20;
        private const int ScoreZIndex = 30;
        private const int CopilotZIndex = 40;
        /// <summary>
        /// Fixed pool sizes; when every asteroid in a pool is in use, spawn requests are skipped
        /// rather than creating more.
        /// </summary>
        private const int MediumAsteroidPoolSize = 20;
        private const int LargeAsteroidPoolSize = 20;
        private const int AmbientAsteroidPoolSize = 20;
        /// <summary>
        /// Per-ship Y that VehicleChoicePress slides the chosen ship to, passed to each Ship as its
        /// end Y.
        /// </summary>
        private const double AmethystYEnd = 527;
        private const double AquaTigerYEnd = 518;
        private const double FireyTitanYEnd = 501;
        private const double LadyFireflyYEnd = 518;
        #endregion Constants

        /// <summary>
        /// Protected read-only views of private state, so a subclass can inspect game progress
        /// without writing it.
        /// </summary>
        protected List<Ship> Test_VehicleChoices { get { return _vehicleChoices; } }
        protected Ship Test_ChosenVehicle { get { return _chosenVehicle; } }
        protected string Test_CurrentTarget { get { return _currentTarget; } }
        protected List<IGraphic> Test_Words { get { return _words; } }
        protected List<IGraphic> Test_Bullets { get { return _bullets; } }
        protected Dictionary<int, IGraphic> Test_CopilotChoices { get { return _copilotChoices; } }
        protected IGraphic Test_ChosenCopilot { get { return _chosenCopilot; } }
        protected int Test_ConsecutiveCorrectToAdvance { get { return ConsecutiveCorrectToAdvance; } }
        protected int Test_ConsecutiveCorrect { get { return _consecutiveCorrect; } }
        protected WordDifficultyType Test_CurrentDifficultyLevel { get { return _currentDifficultyLevel; } }
        protected IActivityTimer Test_TargetSpawnTimer { get { return _targetSpawnTimer; } }
        protected IRectangleSprite Test_ScoreMeter { get { return _scoreMeter; } }

        /// <summary>
        /// Narration per target word, keyed by the word; filled once in the intro and read whenever
        /// the current target is announced.
        /// </summary>
        protected readonly Dictionary<string, IAudio> _targetAudios = new Dictionary<string, IAudio>();

        /// <summary>
        /// Top-left of the shared secondary frame, used for the vehicle, copilot and word-mastery
        /// frames.
        /// </summary>
        protected static readonly Point SelectionFrameLocation = new Point(83, 142);

        /// <summary>
        /// Center X and top Y of the review word column; its X is also where the chosen ship slides
        /// to.
        /// </summary>
        private static readonly Point TargetWordIntroLocation = new Point(400, 100);

        /// <summary>
        /// Registration points for copilot icons 1 to 10, indexed by copilot number minus one in
        /// InitializeCopilots.
        /// </summary>
        private static readonly Point[] CopilotRegPoints = new[]
        {
            new Point(-20, -23),
            new Point(-20, -20),
            new Point(-23, -29),
            new Point(-23, -23),
            new Point(-26, -22),
            new Point(-25, -19),
            new Point(-22, -23),
            new Point(-23, -24),
            new Point(-23, -23),
            new Point(-27, -26)
        };

        private static readonly Point CopilotLocation = new Point(685, 225);
        private static readonly Point AmethystLocation = new Point(226, 310);
        private static readonly Point AquaTigerLocation = new Point(334, 301);
        private static readonly Point FireyTitanLocation = new Point(451, 285);
        private static readonly Point LadyFireflyLocation = new Point(576, 300);
        /// <summary>
        /// Laser muzzle offsets per ship; each becomes one bullet's start location, so a ship with
        /// two offsets fires two bullets.
        /// </summary>
        private static readonly Point AmethystLaser1Location = new Point(10, -9);
        private static readonly Point AquaTigerLaser1Location = new Point(3, -9);
        private static readonly Point AquaTigerLaser2Location = new Point(34, -9);
        private static readonly Point LadyFireflyLaser1Location = new Point(11, 25);
        private static readonly Point LadyFireflyLaser2Location = new Point(58, 25);
        private static readonly Point FireyTitanLaser1Location = new Point(48, -6);

        protected ValneRex.Sprites.IAudio _instruct1;
        protected ValneRex.Sprites.IAudio _instruct8;
        protected ValneRex.Sprites.IAudio _instruct15;
        protected ValneRex.Sprites.IAudio _click;
        protected ValneRex.Sprites.IAudio _letsgo;
        protected ValneRex.Sprites.IAudio _instruct3;
        protected ValneRex.Sprites.IAudio _instruct5;
        protected ValneRex.Sprites.IAudio _instruct6;
        protected ValneRex.Sprites.IAudio _instruct10;
        protected ValneRex.Sprites.IAudio _instruct11;
        protected ValneRex.Sprites.IAudio _instruct13;
        protected ValneRex.Sprites.IAudio _instruct14;

        protected BlasterDataProvider _dataProvider;
        /// <summary>
        /// Current difficulty's distractors keyed by target word; replaced on every difficulty
        /// change.
        /// </summary>
        protected readonly Dictionary<string, List<string>> _wordSets = new Dictionary<string, List<string>>();
        /// <summary>
        /// Words tracked for the whole game with their shot and hit counts; filled only on the
        /// first word load.
        /// </summary>
        protected readonly List<Target> _targets = new List<Target>();
        private List<WordAndDistractors> _wordAndDistractorsList;
        private IAnimation _gameOverAnimation;
        protected int _score;
        protected IRectangleSprite _scoreMeter;
        private int _consecutiveCorrect;
        /// <summary>
        /// Set by a wrong press and cleared by the next correct one, so UpdateNumCorrect is only
        /// reported for a target hit with no miss since the last correct press.
        /// </summary>
        private bool _lastClickWrong;
        protected string _currentTarget;
        private WordDifficultyType _currentDifficultyLevel = WordDifficultyType.Easy;
        private readonly IDateTime _dateTime;
        protected int _targetWordIntroIndex;
        protected List<IText> _targetWordTexts;
        /// <summary>
        /// Asteroid the ship is flying toward; VehicleOnMoveCompleted shoots it when the ship's
        /// move ends.
        /// </summary>
        private IGraphic _targetAsteroid;
        private IActivityTimer _targetSpawnTimer;
        private IActivityTimer _ambientSpawnTimer;
        private IActivityTimer _gameTimeTimer;
        protected IActivityTimer _repeatTargetWordTimer;
        private ScrollingBackground _background;
        private IGraphic _interface;
        protected IGraphic _wordMasteryFrame;
        protected IGraphic _wordMasteryDivider;
        protected IGraphic _greenBackground;
        protected IGraphic _redBackground;
        private IGraphic _copilotSelectionFrame;
        private Dictionary<int, IGraphic> _copilotChoices;
        private IGraphic _chosenCopilot;
        private IGraphic _vehicleSelectionFrame;
        private List<Ship> _vehicleChoices;
        private Ship _chosenVehicle;
        private IParticleSystem _rocketFlame;
        private IAudio _backgroundMusic;
        private IAudio _powerUpSfx;
        private IAudio _explosionSoundSmall;
        private IAudio _explosionSoundMedium;
        private IAudio _explosionSoundLarge;
        private IAudio _incorrectSfx;
        private IAudio _takeOff;
        private IParticleSystem _explosion;

        /// <summary>
        /// Ambient spawn delay in seconds, kept from 1 to 1.5 by UpdateAmbientSpawnTimer.
        /// </summary>
        private double _ambientDelayInSeconds = DefaultAmbientSpawnDelayInSeconds;
        /// <summary>
        /// Time the current target last spawned or changed; starts at construction time from
        /// DateTime.Now, while later updates read the injected clock.
        /// </summary>
        private DateTime _lastCorrectTargetSpawnTime = DateTime.Now;

        /// <summary>
        /// X and width of the most recently spawned word asteroid, used by SpawnWord to push the
        /// next one sideways.
        /// </summary>
        private readonly AsteroidInfo _lastAsteroid = new AsteroidInfo();
        private readonly List<IGraphic> _mediumWordAsteroidPool = new List<IGraphic>();
        private readonly List<IGraphic> _largeWordAsteroidPool = new List<IGraphic>();
        private readonly List<IGraphic> _ambientAsteroidPool = new List<IGraphic>();

        /// <summary>
        /// Wrap-up text items for words at or above PassingThreshold and for those below it.
        /// </summary>
        protected readonly List<IText> _masteredTargetWords = new List<IText>();
        protected readonly List<IText> _unmasteredTargetWords = new List<IText>();
        /// <summary>
        /// Passed to LayoutWords only as fresh copies through ToList, so nothing LayoutWords places
        /// is stored in these.
        /// </summary>
        protected List<IText> _masteredTargetWords1 = new List<IText>();
        protected List<IText> _masteredTargetWords2 = new List<IText>();
        protected List<IText> _unmasteredTargetWords1 = new List<IText>();
        protected List<IText> _unmasteredTargetWords2 = new List<IText>();
        /// <summary>
        /// Milliseconds the current target may go without spawning before
        /// EnsureCorrectTargetGetsSeen forces it.
        /// </summary>
        protected double MaxTimeBeforeNextWord = 3000;
        /// <summary>
        /// Word asteroids currently falling; the game timer hides each of them and cleanup removes
        /// recycled ones.
        /// </summary>
        private readonly List<IGraphic> _words = new List<IGraphic>();
        /// <summary>
        /// Bullets for the chosen ship, one per laser location, created in the copilot state.
        /// </summary>
        private readonly List<IGraphic> _bullets = new List<IGraphic>();
        /// <summary>
        /// Asteroids that finished a move or were shot, waiting for CleanupOffscreenAsteroids to
        /// return them to their pool.
        /// </summary>
        private readonly List<IGraphic> _offscreenAsteroids = new List<IGraphic>();

        /// <summary>
        /// Current fall time of word asteroids, starting at the slowest value of 10000 ms.
        /// </summary>
        protected int _animationTimeInMillis = AsteroidAnimationMaxTime;

        public Blaster(ActivityDependencies dependencies, IDateTime dateTime) : base(dependencies) { _dateTime = dateTime; }

        protected override void Init()
        {
            // Loads the Easy words before any state runs, which also fills _targets; the intro
            // reads _targets to load one audio per word, so this must come first.
            _dataProvider = new BlasterDataProvider(DynamicDataProvider);
            GetWordsForDifficultyLevel(WordDifficultyType.Easy);
        }

        #region States

        /// <summary>
        /// Loads the click narration, builds and shows the interface, creates all four timers
        /// without starting them, then chooses the next state.
        /// </summary>
        [State(GameSetupStateIndex)]
        public void GameSetupState()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Initialization
                    _click = InitializeAudio("Jordan_click", AudioType.Narration);
                    break;
                case (1):
                    // Validation
                    break;
                case (2):
                    // Run
                    InitializeInterface();
                    break;
                case (3):
                    // Prepare
                    PrepareInterface();
                    // The game timer is created non-repeating and the spawn timers repeating; none
                    // start until the play state's first interaction.
                    _gameTimeTimer = InitializeActivityTimer(GameTimeInSeconds * 1000, GameTimeTimerEventHandler, false);
                    CreateRepeatTargetWordTimer();
                    _targetSpawnTimer = InitializeActivityTimer(TargetSpawnDelayMaximumInSeconds * 1000, WordSpawnTimerEventHandler, true);
                    _ambientSpawnTimer = InitializeActivityTimer((int)(_ambientDelayInSeconds * 1000), AmbientObjectSpawnTimerEventHandler, true);
                    break;
                case (4):
                    // Save
                    break;
                case (5):
                    // Transition
                    if (bool.Parse(GetActivitySpecific("SkipIntro", "false")))
                    {
                        StateManager.GoToState(GameLoopStateIndex);
                    }
                    else
                    {
                        StateManager.GoToState(GameIntroStateIndex);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads narration, effects, one audio per target and the four ships, shows the ships after
        /// the first instruction, then waits for a ship press, which VehicleChoicePress turns into
        /// the move to the copilot state.
        /// </summary>
        [State(GameIntroStateIndex)]
        public void GameIntro()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Initialization
                    InitializeIntroNarrationAudios();
                    _powerUpSfx = InitializeAudio("PowerUpSFX", AudioType.Effect);
                    _incorrectSfx = InitializeAudio("PSW_IncorrectSfx", AudioType.Effect);
                    _explosionSoundSmall = InitializeAudio("PSW_ExplosionSmall", AudioType.Effect);
                    _explosionSoundMedium = InitializeAudio("PSW_ExplosionMedium", AudioType.Effect);
                    _explosionSoundLarge = InitializeAudio("PSW_ExplosionLarge", AudioType.Effect);
                    // Dictionary.Add throws on a repeated key; keys are distinct here because
                    // _targets is built from dictionary keys.
                    for (int i = 0; i < _targets.Count; i++)
                    {
                        _targetAudios.Add(_targets[i].Word, InitializeAudio(_targets[i].Word, AudioType.Narration));
                    }
                    InitializeVehicles();
                    break;
                case (1):
                    // Prepare
                    PrepareVehicles();
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case (2):
                    // Respond
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_instruct3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Arms the chosen ship: builds its bullets, slides the other ships and the selection frame
        /// down to y 1000, places the bullets, then advances to the next state.
        /// </summary>
        [State(CopilotChoiceStateIndex)]
        public void PickCopilot()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Respond
                    NavBar.DisableButton(NavBarButton.Listen, true);
                    NavBar.LegacyShow(false, true);
					int i = 0;
                    // One hidden bullet per laser location, attached to the rocket so it moves
                    // with it.
                    for (; i < _chosenVehicle.LaserLocations.Count; i++)
					{
                        IGraphic bullet = InitializeGraphic(_chosenVehicle.LaserName, _chosenVehicle.Rocket);
                        bullet.Visible = false;
                        _bullets.Add(bullet);
                    }
                    foreach (Ship vehicle in _vehicleChoices.Where(vehicle => vehicle != _chosenVehicle))
                    {
                        vehicle.Rocket.SlideTo(new Point(vehicle.Rocket.X, 1000));
                    }
                    // Waits only on the frame's slide; the other ships slide at the same time.
                    StateManager.WaitFor(_vehicleSelectionFrame.SlideTo(new Point(_vehicleSelectionFrame.X, 1000)));
                    break;
                case (1):
                    // Update
                    for (int j = 0; j < _chosenVehicle.LaserLocations.Count; j++)
                    {
                        _bullets[j].Location = _chosenVehicle.LaserLocations[j];
                    }
                    break;
                case (2):
                    // Transition
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Waits for the copilot slide, then for each target word shows it, plays its audio while
        /// highlighted, unhighlights it and pauses 500 ms; interactions 3 to 6 repeat until every
        /// word has been read. It then clears the review and selection graphics, wires the ship's
        /// move-completed shot, and fills and prepares the asteroid pools before play.
        /// </summary>
        [State(SightWordReviewStateIndex)]
        public void ReviewSightWords()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Prepare
                    StateManager.WaitFor(Delay(CopilotMoveTime));
                    break;
                case (1):
                    // Update
                    break;
                case (2):
                    // Prepare
                    StateManager.WaitFor(AudioManager.Play(_instruct5));
                    _targetWordIntroIndex = 0;
                    _targetWordTexts = new List<IText>();
                    break;
                case (3):
                    // Update
                    IText text = InitializeText(_targets[_targetWordIntroIndex].Word, 40);
                    text.SetColor(Colors.White);
                    text.Width = 400;
                    text.TextAlignment = TextAlignment.Center;
                    // Words stack down a 400-wide centered column: index 0 at (200, 100), index 2
                    // at (200, 200).
                    text.Location = new Point(TargetWordIntroLocation.X - (text.Width / 2), TargetWordIntroLocation.Y + (50 * _targetWordIntroIndex));
                    text.Visible = true;
                    _targetWordTexts.Add(text);
                    break;
                case (4):
                    // Respond
                    IAudio targetAudio = _targetAudios[_targets[_targetWordIntroIndex].Word];
                    StateManager.WaitFor(AudioManager.Play(targetAudio));
                    _targetWordTexts[_targetWordIntroIndex].Highlight();
                    break;
				case (5):
                    // Update
                    _targetWordTexts[_targetWordIntroIndex].Unhighlight();
					StateManager.WaitFor(Delay(500));
                    break;
                case (6):
                    // Update
                    if (++_targetWordIntroIndex < _targets.Count)
                    {
                        StateManager.GoToInteraction(3);
                    }
                    break;
                case (7):
                    // Prepare
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case (8):
                    // Cleanup
                    foreach (var targetWordText in _targetWordTexts)
                    {
                        targetWordText.Visible = false;
                        targetWordText.Dispose();
                    }
                    foreach (var vehicleChoice in _vehicleChoices)
                    {
                        if (vehicleChoice != _chosenVehicle)
                        {
                            vehicleChoice.Rocket.Dispose();
                        }
                    }
                    _vehicleSelectionFrame.Dispose();
                    // From here, every end of a rocket move shoots _targetAsteroid; the wrap-up
                    // swaps this handler before the final take-off.
                    _chosenVehicle.Rocket.MoveCompleted += VehicleOnMoveCompleted;
                    // Pools must exist before PrepareAsteroids in the next interaction resizes
                    // them and attaches their handlers and text.
                    InitializeAmbientAsteroidPool();
                    InitializeWordAsteroidPool();
                    break;
                case (9):
                    // Top
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    PrepareAsteroids();
                    break;
                case (10):
                    StateManager.GoToState(GameLoopStateIndex);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets up the flame, explosion, bullet draw order and score meter, picks the first target
        /// and starts three timers; then starts the background, announces the target, starts the
        /// repeat timer and parks on GameLoopInteractionIndex.
        /// </summary>
        [State(GameLoopStateIndex)]
        public void GameLoopState()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    AudioManager.PlaySfx(_backgroundMusic, 0.5f, true);
                    _chosenVehicle.Rocket.ZIndex = 10;
                    // Flame sits at the rocket's horizontal center, three quarters down, behind it
                    // with ZIndex -1.
                    _rocketFlame = InitializeParticleSystem("Torch(Green)", _chosenVehicle.Rocket);
                    _rocketFlame.Location = new Point(_chosenVehicle.Rocket.Width / 2, _chosenVehicle.Rocket.Height * 3 / 4);
                    _rocketFlame.ZIndex = -1;
                    _explosion = Factory.ParticleSystemFactory.Create("Explosion");
                    foreach (IGraphic bullet in _bullets)
					{
						// Bullets draw just below the rocket, at 9.
						bullet.ZIndex = _chosenVehicle.Rocket.ZIndex - 1;
					}
                    // The meter grows upward from y 563; its height starts at 0 and UpdateScore
                    // adds 10 per point.
                    _scoreMeter = Factory.RectangleFactory.Create();
                    _scoreMeter.Width = 18;
                    _scoreMeter.Height = 0;
                    _scoreMeter.Location = new Point(22, 563);
                    _scoreMeter.Visible = true;
                    _scoreMeter.SetColor(new Color(120, 255, 73));
                    _scoreMeter.ZIndex = ScoreZIndex;
                    // _currentTarget is still null here, so any word satisfies
                    // GetRandomTargetWord's first draw.
                    _currentTarget = GetRandomTargetWord(_currentTarget);
                    _targetSpawnTimer.Start();
                    _ambientSpawnTimer.Start();
                    _gameTimeTimer.Start();
                    break;
                case (1):
                    _background.StartAnimation(BackgroundAnimationMaxTime);
                    EnableUserInput(20000, true);
                    break;
                case (2):
                    AudioManager.Play(_targetAudios[_currentTarget]);
                    SetClickInstruction();
                    NavBar.EnableButton(NavBarButton.Listen, false);
                    NavBar.LegacyShow(false, false);
                    _repeatTargetWordTimer.Start();
                    // From here play is driven by timer events and asteroid presses; the state
                    // itself only runs the cleanup step.
                    StateManager.GoToInteraction(GameLoopInteractionIndex);
                    break;
                case (GameLoopInteractionIndex):
                    CleanupOffscreenAsteroids();
                    break;
                default:
                    StateManager.GoToInteraction(GameLoopInteractionIndex);
                    break;
            }
        }

        /// <summary>
        /// Reached from the game timer: loads the closing audio and frame, flies the ship off the
        /// top, sorts words by hit ratio into green and red areas, plays the game-over animation,
        /// offers printing if enabled, then prompts to continue and enables input with a 15000 ms
        /// timeout.
        /// </summary>
        [State(WrapUpStateIndex)]
        public void WrapUpState()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Initialization
                    InitializeWrapUpStateAudios();
                    _takeOff = InitializeAudio("TakeOffSFX", AudioType.Effect);
                    _letsgo = InitializeAudio("PSW_letsgo_jordan", AudioType.Narration);
                    // The LetsGo button flashes only while this narration plays.
                    _letsgo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    _letsgo.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
                    _gameOverAnimation = InitializeAnimation("AsteroidGameOver");
                    _wordMasteryFrame = InitializeGraphic("B_secondary_frame");
                    // Divider and both color backgrounds are attached to the mastery frame.
                    _wordMasteryDivider = InitializeGraphic("B_secondary_frame_divider", _wordMasteryFrame);
                    _greenBackground = InitializeGraphic("B_secondary_frame_green", _wordMasteryFrame);
                    _redBackground = InitializeGraphic("B_secondary_frame_red", _wordMasteryFrame);
                    InitializePrintingAudios();
                    break;
                case (1):
                    // Picks one of two closing narrations through the switch below.
                    int instructionIndex = RandomFactory.Next(10, 11);
                    switch (instructionIndex)
                    {
                        case 10:
                            StateManager.WaitFor(AudioManager.Play(_instruct10));
                            break;
                        case 11:
                            StateManager.WaitFor(AudioManager.Play(_instruct11));
                            break;
                    }
                    break;
                case (2):
                    _rocketFlame.Play();
                    // Moves the rocket to y -300, above the visible area, over 3000 ms.
                    _chosenVehicle.Rocket.MoveTo(new Point(_chosenVehicle.Rocket.Location.X, -300), 3000);
                    // Swapping the handler here stops the take-off move from shooting at
                    // _targetAsteroid; its end disposes the rocket and flame instead.
                    _chosenVehicle.Rocket.MoveCompleted -= VehicleOnMoveCompleted;
                    _chosenVehicle.Rocket.MoveCompleted += VehicleEndGameOnMoveCompleted;
                    StateManager.WaitFor(AudioManager.PlaySfx(_takeOff, 0.5f));
                    break;
                case (3):
                    _wordMasteryFrame.Location = SelectionFrameLocation;
                    _wordMasteryDivider.Location = new Point(14, 150);
                    _greenBackground.Location = new Point(18, 19);
                    _redBackground.Location = new Point(18, 163);
                    break;
                case (4):
                    foreach (Target t in _targets)
                    {
                        // Casts before dividing so the ratio is fractional: 4 hits of 5 shots
                        // gives 0.8 and passes. A word never shot gives 0/0, which is NaN in
                        // double arithmetic and fails the >= test, so it counts as unmastered.
                        double percentCorrect = (double)t.HitsOnWord / t.ShotsAtWord;
                        LoggingManager.InfoFormat("Shots taken on '{0}': {1}", t.Word, t.ShotsAtWord);
                        LoggingManager.InfoFormat("Percent correct on '{0}': {1:P1}", t.Word, percentCorrect);
                        if (percentCorrect >= PassingThreshold)
                        {
                            _masteredTargetWords.Add(InitializeText(t.Word, _wordMasteryFrame));
                        }
                        else
                        {
                            _unmasteredTargetWords.Add(InitializeText(t.Word, _wordMasteryFrame));
                        }
                    }
                    break;
                case (5):
                    foreach (IText text in _masteredTargetWords)
                    {
                        text.SetColor(Colors.White);
                        text.FontSize = 35;
                    }
                    // Narrates and lays out only when at least one word passed.
                    if (_masteredTargetWords.Count > 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct13));
                        LayoutWords(_masteredTargetWords.Cast<ISprite>().ToList(), _masteredTargetWords1.Cast<ISprite>().ToList(),
                            _masteredTargetWords2.Cast<ISprite>().ToList(),
                            _greenBackground.Location.Y + 10,
                            _greenBackground.Y + _greenBackground.Height / 2 - _masteredTargetWords[0].Height / 2);
                    }
                    break;
                case (6):
                    foreach (IText text in _unmasteredTargetWords)
                    {
                        text.SetColor(Colors.White);
                        text.FontSize = 40;
                    }
                    if (_unmasteredTargetWords.Count > 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct14));
                        LayoutWords(_unmasteredTargetWords.Cast<ISprite>().ToList(), _unmasteredTargetWords1.Cast<ISprite>().ToList(),
                            _unmasteredTargetWords2.Cast<ISprite>().ToList(),
                            _redBackground.Location.Y + 10,
                            _redBackground.Y + _redBackground.Height / 2 - _unmasteredTargetWords[0].Height / 2);
                    }
                    break;
                case (7):
                    _gameOverAnimation.Location = new Point(288, 53);
                    _gameOverAnimation.Play(true);
                    break;
                case (8):
                    // The printing narration flashes Actions only while it plays; without printing
                    // the state goes straight on to the LetsGo prompt.
                    if (IsPrintingEnabled)
                    {
                        NavBar.EnableButton(NavBarButton.Actions, false);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));
                        NavBar.LegacyShow(false, false);
                    }
                    break;
                case (9):
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsgo));
                    break;
                case (10):
                    TimeOutManager.Start(15000);
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion States

        /// <summary>
        /// Places up to two rows of words across the mastery frame's width. With three or fewer
        /// words it uses one row at halfwayPoint; with more it puts three words in a row at yIndex
        /// and the rest in a row one word height plus 15 below. For 5 words, the first pass takes
        /// words 0 to 2, leaving 2, and the second pass places words 3 and 4 on the lower row.
        /// </summary>
        protected void LayoutWords(List<ISprite> words, List<ISprite> wordList1, List<ISprite> wordList2, double yIndex, double halfwayPoint)
        {
            // The list arguments are only null-checked; rows are new lists made by GetRange, so
            // the caller's lists are not filled.
            if (wordList1 == null) throw new ArgumentNullException("wordList1");
            if (wordList2 == null) throw new ArgumentNullException("wordList2");
            int numberOfItemsToDistribute = words.Count;
            int offset = 0;
            if (numberOfItemsToDistribute > 3)
            {
                // At most two passes, i = 1 and 2, stopping early once every word is placed.
                for (int i = 1; i < 3 && numberOfItemsToDistribute != 0; i++)
                {
                    if (numberOfItemsToDistribute > 3)
                    {
                        wordList1 = words.GetRange(offset, 3);
                        offset += 3;
                        numberOfItemsToDistribute -= 3;
                        wordList1.EvenlyDistribute(new Point(0, yIndex), new Point(_wordMasteryFrame.Width, yIndex));
                    }
                    else
                    {
                        // The lower row starts one word height plus 15 below the upper one.
                        yIndex += words[0].Height + 15;
                        wordList2 = words.GetRange(offset, numberOfItemsToDistribute);
                        numberOfItemsToDistribute = 0;
                        wordList2.EvenlyDistribute(new Point(0, yIndex), new Point(_wordMasteryFrame.Width, yIndex));
                    }
                }
            }
            else
            {
                yIndex = halfwayPoint;
                wordList2 = words.GetRange(offset, numberOfItemsToDistribute);
                wordList2.EvenlyDistribute(new Point(0, yIndex), new Point(_wordMasteryFrame.Width, yIndex));
            }
        }

        #region Callbacks

        /// <summary>
        /// Raised at the end of every rocket move once the review wired it: the ship has reached
        /// its spot beside the asteroid, so the flame stops and the shot fires.
        /// </summary>
        private void VehicleOnMoveCompleted(object sender, EventArgs eventArgs)
        {
            _rocketFlame.Stop();
            ShootAsteroid(_targetAsteroid);
        }

        /// <summary>
        /// Final take-off: disposes the flame and the rocket and cuts the take-off sound.
        /// </summary>
        private void VehicleEndGameOnMoveCompleted(object sender, EventArgs eventArgs)
        {
            _rocketFlame.Stop();
            _rocketFlame.Dispose();
            _chosenVehicle.Rocket.Dispose();
            _takeOff.Stop();
        }

        /// <summary>
        /// Every target-spawn tick draws the target or a distractor, records the time when it drew
        /// the target, and lets EnsureCorrectTargetGetsSeen decide what actually spawns.
        /// </summary>
        private void WordSpawnTimerEventHandler(object sender, ActivityTimerEventArgs args)
        {
            string word = GetCurrentTargetOrDistractorForTarget();
            if (word == _currentTarget)
            {
                _lastCorrectTargetSpawnTime = _dateTime.Now;
            }
            EnsureCorrectTargetGetsSeen(word);
        }

        /// <summary>
        /// Each tick spawns a random number of decorative asteroids, capped at 3 or at the number
        /// of small asteroid images, whichever is lower, each with a fall time drawn between 2000
        /// and 10000 ms.
        /// </summary>
        private void AmbientObjectSpawnTimerEventHandler(object sender, ActivityTimerEventArgs args)
        {
            // Nudges the ambient delay by a random amount first; UpdateAmbientSpawnTimer ignores
            // changes that would leave the 1 to 1.5 second range.
            UpdateAmbientSpawnTimer(RandomFactory.Next(-500, 500));
            int locationOfNumberOfShips = MediaSet.Graphics.Count(graphicRecord => graphicRecord.Key.Contains("B_Asteroid_Small_"));
            if (locationOfNumberOfShips > 3) locationOfNumberOfShips = 3;
            var maxNumberOfAmbientObjects = RandomFactory.Next(1, locationOfNumberOfShips);
			for (var i = 0; i < maxNumberOfAmbientObjects; i++)
	        {
                SpawnAmbientAsteroid(RandomFactory.Next(2000, AsteroidAnimationMaxTime));
	        }
        }

        /// <summary>
        /// Repeat timer tick: replays the current target word, every 5000 ms unless
        /// PlayNextTargetAudio restarts the timer.
        /// </summary>
        protected void RepeatTargetWordTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            AudioManager.Play(_targetAudios[_currentTarget]);
        }

        /// <summary>
        /// Runs once after 90 s: stops and disposes all four timers, turns the ship back to
        /// rotation 0, hides and stops each falling word asteroid with its explosion sound,
        /// disables the rocket and switches to the wrap-up. Input is disabled first so presses stop
        /// before the teardown.
        /// </summary>
        private void GameTimeTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            UserInput.Disable();
            _targetSpawnTimer.Stop();
            _targetSpawnTimer.Dispose();
            _repeatTargetWordTimer.Stop();
            _repeatTargetWordTimer.Dispose();
            _gameTimeTimer.Stop();
            _gameTimeTimer.Dispose();
            _ambientSpawnTimer.Stop();
            _ambientSpawnTimer.Dispose();
            _chosenVehicle.Rocket.RotateTo(0, 500, EaseType.Linear, 0, Axis.Z);
            foreach (IGraphic word in _words)
            {
                word.Visible = false;
                word.StopMovement();
                PlayExplosionSound((AsteroidSizeType)word.Vars["Size"]);
            }
            _chosenVehicle.Rocket.Disable();
            StateManager.GoToState(WrapUpStateIndex);
        }

        /// <summary>
        /// Finds the ship whose rocket is the sender; Single throws unless exactly one ship
        /// matches. Only the chosen ship's press handler is removed before the state change.
        /// </summary>
        private void VehicleChoicePress(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAudio();
            Ship chosenVehicle = _vehicleChoices.Single(ship => ship.Rocket == sender);
            _chosenVehicle = chosenVehicle;
            _chosenVehicle.Rocket.Pressed -= VehicleChoicePress;
            // Slides to x 400 and the ship's own end Y.
            _chosenVehicle.Rocket.SlideTo(new Point(TargetWordIntroLocation.X, _chosenVehicle.ShipYLocationEnd));
            StateManager.GoToState(CopilotChoiceStateIndex);
        }

        /// <summary>
        /// The pressed frame is found among the remaining choices, disabled and slid to
        /// CopilotLocation over 1000 ms, and input is disabled before the review state, whose first
        /// step waits the same 1000 ms.
        /// </summary>
        private void CopilotChoicePress(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAudio();
            IGraphic chosenCopilot = _copilotChoices.Values.Single(copilotCreature => copilotCreature == sender);
            _chosenCopilot = chosenCopilot;
            _chosenCopilot.Pressed -= CopilotChoicePress;
            _chosenCopilot.Disable();
            _chosenCopilot.SlideTo(CopilotLocation, 1000);
            DisableUserInput(true);
            StateManager.GoToState(SightWordReviewStateIndex);
        }

        /// <summary>
        /// Any pooled asteroid whose move finishes, such as one reaching y 600, is queued for
        /// recycling by the play loop's cleanup.
        /// </summary>
        private void AsteroidMoveCompleted(object sender, EventArgs e)
        {
            var asteroid = (IGraphic)sender;
            _offscreenAsteroids.Add(asteroid);
        }

        /// <summary>
        /// The repeat timer uses 5000 ms, the value of AsteroidAnimationMinTime, and repeats.
        /// </summary>
        protected virtual void CreateRepeatTargetWordTimer() { _repeatTargetWordTimer = InitializeActivityTimer(AsteroidAnimationMinTime, RepeatTargetWordTimerEventHandler, true); }

        /// <summary>
        /// Handles a press on a word asteroid. Each press counts as a shot at the current target,
        /// whichever word was pressed. A correct press speeds the game up, flies to and shoots the
        /// asteroid, counts a hit, advances the streak and possibly the difficulty, and picks a new
        /// target; a wrong press slows things down, clears the streak and grays the asteroid.
        /// </summary>
        protected virtual void AsteroidPressed(object sender, PressEventArgs e)
        {
            var targetAsteroid = sender as IGraphic;
            // Grayed asteroids were already pressed wrongly and ignore further presses until
            // cleanup ungrays them.
            if (targetAsteroid.IsGrayed) return;

            // Disabled before the check, so the same asteroid cannot be pressed twice whether the
            // press was right or wrong.
            targetAsteroid.Disable();
            // Single throws if the current target is missing from _targets or appears in it twice.
            Target targetBeingShot = _targets.Single(t => t.Word == _currentTarget);
            targetBeingShot.ShotsAtWord++;

            // The word lives in the asteroid's first child, the text added in PrepareAsteroids and
            // set in SpawnWord.
            string targetText = (((IText)targetAsteroid.Children[0]).GetText());
            if (targetText == _currentTarget)
            {
                ChangeSpeed(5);
                _targetAsteroid = targetAsteroid;
                MoveShipAndFireOnAsteroid(targetAsteroid);
                UpdateNumPossible(_currentTarget);
                if (!_lastClickWrong)
                {
                    UpdateNumCorrect(_currentTarget);
                }
                _lastClickWrong = false;
                targetBeingShot.HitsOnWord++;

                _consecutiveCorrect += 1;

                // Difficulty stops rising at Hard, where the streak keeps growing without reset.
                // Example: the seventh correct press in a row at Easy resets the count to 0 and
                // loads the Medium words.
                if (_consecutiveCorrect >= ConsecutiveCorrectToAdvance && _currentDifficultyLevel != WordDifficultyType.Hard)
                {
                    _consecutiveCorrect = 0;
                    AudioManager.PlaySfx(_powerUpSfx, 0.75f);
                    _currentDifficultyLevel = GetNextDifficultyLevel(_currentDifficultyLevel);
                    GetWordsForDifficultyLevel(_currentDifficultyLevel);
                    SetBackground(_currentDifficultyLevel);
                }
                // The new target always differs from the last one when there are at least two
                // targets.
                _currentTarget = GetRandomTargetWord(_currentTarget);
                // Resetting the spawn clock gives the new target the full MaxTimeBeforeNextWord
                // before a forced spawn.
                _lastCorrectTargetSpawnTime = _dateTime.Now;
                PlayNextTargetAudio();
                SetClickInstruction();
                IncreaseScore();
            }
            else
            {
                _lastClickWrong = true;
                ChangeSpeed(-5);
                _consecutiveCorrect = 0;
                AudioManager.PlaySfx(_incorrectSfx, 0.5f);
                targetAsteroid.Gray();
            }
        }

        /// <summary>
        /// Announces the new target and restarts the repeat timer, so the next automatic replay
        /// comes a full interval later.
        /// </summary>
        protected virtual void PlayNextTargetAudio() { AudioManager.Play(_targetAudios[_currentTarget]); _repeatTargetWordTimer.Restart(); }

        /// <summary>
        /// Virtual so a subclass can supply other narration; the fields set here are played in the
        /// intro and review states.
        /// </summary>
        protected virtual void InitializeIntroNarrationAudios()
        {
            _instruct1 = InitializeAudio("PSW_1_jordan", AudioType.Narration);
            _instruct3 = InitializeAudio("PSW_3_jordan", AudioType.Narration);
            _instruct5 = InitializeAudio("PSW_5_jordan", AudioType.Narration);
            _instruct6 = InitializeAudio("PSW_6_jordan", AudioType.Narration);
            _instruct8 = InitializeAudio("PSW_8_jordan", AudioType.Narration);
        }

        protected virtual void InitializeWrapUpStateAudios()
        {
            _instruct10 = InitializeAudio("PSW_10_jordan", AudioType.Narration);
            _instruct11 = InitializeAudio("PSW_11_jordan", AudioType.Narration);
            _instruct13 = InitializeAudio("PSW_13_jordan", AudioType.Narration);
            _instruct14 = InitializeAudio("PSW_14_jordan", AudioType.Narration);
        }

        protected virtual void InitializePrintingAudios()
        {
            _instruct15 = InitializeAudio("PSW_15_jordan", AudioType.Narration);
            _instruct15.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Actions);
            _instruct15.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.Actions);
        }

        /// <summary>
        /// Registers the click narration followed by the current target word as the last
        /// instruction; called whenever the target changes.
        /// </summary>
        protected virtual void SetClickInstruction() { AudioManager.SetLastInstruction(new AudioSequence(_click, _targetAudios[_currentTarget])); }

        /// <summary>
        /// Empty hooks: UpdateNumPossible runs on every correct press, UpdateNumCorrect only when
        /// no wrong press came since the previous correct one.
        /// </summary>
        protected virtual void UpdateNumPossible(string targetWord)
        {
        }

        protected virtual void UpdateNumCorrect(string targetWord)
        {
        }

        #endregion Callbacks

        #region Bullets, Shooting, and Movement

        /// <summary>
        /// Fires only when every bullet is hidden, so a new volley waits for the last one to
        /// finish. Each bullet flies to y -50 in 100 ms and, when done, returns to its laser
        /// location and hides.
        /// </summary>
        private void FireAmmunition()
        {
            if (_bullets.TrueForAll(x => !x.Visible))
            {
                AudioManager.PlaySfx(_chosenVehicle.LaserAudio, 0.5f);
                for (int i = 0; i < _bullets.Count; i++)
				{
                    _bullets[i].Visible = true;
                    _bullets[i].MoveTo(new Point(_bullets[i].Location.X, -50), 100);
					// Copies i because the for-loop variable is shared across iterations; the
					// lambda would otherwise see its final value, one past the last index.
					int index = i;
					_bullets[i].MoveCompleted += (o, args) => {_bullets[index].Location = _chosenVehicle.LaserLocations[index]; _bullets[index].Visible = false;};
                }
            }
        }

        /// <summary>
        /// Aims at the asteroid's center, fires, and removes the asteroid at once; the explosion
        /// does not wait for the bullets.
        /// </summary>
        private void ShootAsteroid(IGraphic target)
        {
            Point asteroidCenter = new Point(target.Location.X + (target.Width / 2), target.Location.Y + (target.Height / 2));
            RotateShipToFaceTarget(asteroidCenter);
            FireAmmunition();
            ExplodeTarget(target);
        }

        /// <summary>
        /// If the ship's location is within 30 px of the asteroid's top-left, it shoots at once.
        /// Otherwise it flies for 500 ms to a spot 15 px outside the asteroid's nearer corner, and
        /// VehicleOnMoveCompleted shoots on arrival.
        /// </summary>
        private void MoveShipAndFireOnAsteroid(IGraphic target)
        {
            Point asteroidStartLocation = target.Location;
            RotateShipToFaceTarget(new Point(asteroidStartLocation.X + (target.Width / 2), asteroidStartLocation.Y + (target.Height / 2)));
            double distanceFromAsteroid = _chosenVehicle.Rocket.Location.DistanceFrom(asteroidStartLocation);
            if (distanceFromAsteroid > 30)
            {
                _rocketFlame.Play();
                // How far the asteroid falls during the 500 ms move, at 600 px per fall time: at
                // 10000 ms that is 30 px, at 5000 ms 60 px.
                double movementDistance = MovementDistanceForAsteroids(500);
                //Determine which side of the asteroid the ship should move to.
                Point topMiddleOfAsteroid = new Point(asteroidStartLocation.X + (target.Width / 2), asteroidStartLocation.Y);
                Point bottomMiddleOfAsteroid = new Point(asteroidStartLocation.X + (target.Width / 2), asteroidStartLocation.Y + target.Height);
                Point rightMiddleOfAsteroid = new Point(asteroidStartLocation.X + target.Width, asteroidStartLocation.Y + (target.Height / 2));
                Point leftMiddleOfAsteroid = new Point(asteroidStartLocation.X, asteroidStartLocation.Y + (target.Height / 2));
                double topDistanceFromAsteroid = _chosenVehicle.Rocket.Location.DistanceFrom(topMiddleOfAsteroid);
                double bottomDistanceFromAsteroid = _chosenVehicle.Rocket.Location.DistanceFrom(bottomMiddleOfAsteroid);
                double rightDistanceFromAsteroid = _chosenVehicle.Rocket.Location.DistanceFrom(rightMiddleOfAsteroid);
                double leftDistanceFromAsteroid = _chosenVehicle.Rocket.Location.DistanceFrom(leftMiddleOfAsteroid);
                // Picks the nearer of the left and right edge midpoints and the nearer of the top
                // and bottom ones, combined as flags into one corner.
                Side sidesAsteroidIsOn = leftDistanceFromAsteroid < rightDistanceFromAsteroid ? Side.Left : Side.Right;
                sidesAsteroidIsOn |= topDistanceFromAsteroid < bottomDistanceFromAsteroid ? Side.Top : Side.Bottom;
                double leftX = asteroidStartLocation.X - 15;
                double rightX = asteroidStartLocation.X + target.Width + 15;
                double topY = asteroidStartLocation.Y - 15;
                // Only the lower corners add the fall distance, placing the ship where the
                // asteroid's bottom will be when the move ends.
                double bottomY = asteroidStartLocation.Y + target.Height + 15 + movementDistance;
                Point movementLocation;
                switch (sidesAsteroidIsOn)
                {
                    case Side.Left | Side.Top:
                        movementLocation = new Point(leftX, topY);
                        break;
                    case Side.Left | Side.Bottom:
                        movementLocation = new Point(leftX, bottomY);
                        break;
                    case Side.Right | Side.Top:
                        movementLocation = new Point(rightX, topY);
                        break;
                    case Side.Right | Side.Bottom:
                        movementLocation = new Point(rightX, bottomY);
                        break;
                    default:
                        throw new NotSupportedException("Must have two sides specified");
                }
                _chosenVehicle.Rocket.MoveTo(movementLocation, 500);
            }
            else
            {
                ShootAsteroid(target);
            }
        }

        private double MovementDistanceForAsteroids(int time) { return 600*((double) time/_animationTimeInMillis); }

        #endregion Bullets, Shooting, and Movement

        #region Target Words

        /// <summary>
        /// Draws until the word differs from lastTargetWord; with fewer than two targets it keeps
        /// the first draw, since a different word may not exist.
        /// </summary>
        private string GetRandomTargetWord(string lastTargetWord = null)
        {
            string newTargetWord = lastTargetWord;
            while (newTargetWord == lastTargetWord)
            {
                newTargetWord = _targets[RandomFactory.Next(0, _targets.Count)].Word;
                if (_targets.Count < 2) break;
            }
            return newTargetWord;
        }

        /// <summary>
        /// If the current target has not spawned for MaxTimeBeforeNextWord (3000 ms), it spawns the
        /// target in place of word; the clock resets only when that spawn succeeds, so a full pool
        /// keeps forcing the target on later ticks. Start X is random from 50 to 515 and Y is -100,
        /// above the screen.
        /// </summary>
        protected virtual void EnsureCorrectTargetGetsSeen(string word)
        {
            double millisecondsBeforeNextWord = (_dateTime.Now - _lastCorrectTargetSpawnTime).TotalMilliseconds;
            if (millisecondsBeforeNextWord >= MaxTimeBeforeNextWord)
            {
                var spawnWordResult = SpawnWord(_currentTarget, new Point(RandomFactory.Next(50, 515), -100), _animationTimeInMillis);
                if (spawnWordResult)
                {
                    _lastCorrectTargetSpawnTime = _dateTime.Now;
                }
            }
            else
            {
                SpawnWord(word, new Point(RandomFactory.Next(50, 515), -100), _animationTimeInMillis);
            }
        }

        /// <summary>
        /// Index 0 means the target itself and any other index n means distractor n-1; with 3
        /// distractors, a draw of 2 returns the second distractor.
        /// </summary>
        protected virtual string GetCurrentTargetOrDistractorForTarget()
        {
            int numberOfWords = _wordSets[_currentTarget].Count;
            int whichWord = RandomFactory.Next(0, numberOfWords+1);
            switch (whichWord)
            {
                case 0:
                    return _currentTarget;
                default:
                    return _wordSets[_currentTarget][whichWord-1];
            }
        }

        #endregion Target Words

        #region Interface

        private ScrollingBackground InitializeBackground(string scrollingBackgroundName, string staticBackgroundName = null) { return new ScrollingBackground(this, scrollingBackgroundName, staticBackgroundName); }

        /// <summary>
        /// Creates the scrolling star background, the interface frame and the music;
        /// PrepareInterface shows them in setup's next interaction.
        /// </summary>
        protected virtual void InitializeInterface()
        {
            _background = InitializeBackground("stars", "B_space_background_gray");
            _interface = InitializeGraphic("interface_frame");
            _backgroundMusic = InitializeAudio("PSW_AstroidBackgroundMusic", AudioType.Effect);
        }

        private void PrepareInterface()
        {
            // Easy starts with Aqua, the same color SetBackground uses for Easy.
            _background.SetStaticBackgroundColor(Colors.Aqua);
            _background.Visible = true;
            _interface.Visible = true;
            _interface.Location = new Point(0, 0);
            _interface.ZIndex = InterfaceZIndex;
        }

        /// <summary>
        /// Four ships, each with its image, start location, end Y, bullet image name, laser offsets
        /// and laser sound.
        /// </summary>
        private void InitializeVehicles()
        {
            _vehicleSelectionFrame = InitializeGraphic("B_secondary_frame");
            _vehicleChoices = new List<Ship>
            {
                new Ship(InitializeGraphic("Amethyst"), AmethystLocation, AmethystYEnd, "Amethyst_blast", new List<Point> { AmethystLaser1Location },
                    InitializeAudio("PSW_LaserStandard", AudioType.Effect)),
                new Ship(InitializeGraphic("AquaTiger"), AquaTigerLocation, AquaTigerYEnd, "AquaTiger_blast", new List<Point> { AquaTigerLaser1Location, AquaTigerLaser2Location },
                    InitializeAudio("PSW_LaserCrackle", AudioType.Effect)),
                new Ship(InitializeGraphic("FireyTitan"), FireyTitanLocation, FireyTitanYEnd, "FireyTitan_blast", new List<Point> { FireyTitanLaser1Location },
                    InitializeAudio("PSW_LaserModulated", AudioType.Effect)),
                new Ship(InitializeGraphic("LadyFirefly"), LadyFireflyLocation, LadyFireflyYEnd, "LadyFirefly_blast", new List<Point> { LadyFireflyLaser1Location, LadyFireflyLaser2Location },
                    InitializeAudio("PSW_LaserRapid", AudioType.Effect))
            };
        }

        /// <summary>
        /// Puts the frame and ships in place, sets each ship's registration point to its center so
        /// later rotations pivot there, and wires VehicleChoicePress.
        /// </summary>
        protected void PrepareVehicles()
        {
            _vehicleSelectionFrame.Location = SelectionFrameLocation;
            for (int i = 0; i < _vehicleChoices.Count; i++)
            {
                _vehicleChoices[i].Rocket.Location = _vehicleChoices[i].ShipLocationStart;
				_vehicleChoices[i].Rocket.RegPoint = new Point(_vehicleChoices[i].Rocket.Width/2, _vehicleChoices[i].Rocket.Height/2);
                _vehicleChoices[i].Rocket.Pressed += VehicleChoicePress;
                _vehicleChoices[i].Rocket.Vars["index"] = i;
                _vehicleChoices[i].Rocket.Enable();
            }
        }

        /// <summary>
        /// Creates one frame with an icon for each B_copilot_ image, numbered from 1 and keyed by
        /// that number.
        /// </summary>
        private void InitializeCopilots()
        {
            _copilotSelectionFrame = InitializeGraphic("B_secondary_frame");
            int numberOfCopilots = MediaSet.Graphics.Count(graphicRecord => graphicRecord.Key.Contains("B_copilot_"));
            _copilotChoices = new Dictionary<int, IGraphic>();
            for (int i = 1; i < numberOfCopilots+1; i++)
            {
                var copilotFrame = InitializeGraphic("B_copilotFrame");
                var icon = InitializeGraphic(String.Format("B_copilot_{0}", i), copilotFrame);
                icon.RegPoint = CopilotRegPoints[i - 1];
                _copilotChoices[i] = copilotFrame;
            }
        }

        /// <summary>
        /// Removes two distinct random copilots, then lays out the rest four per row, 15 px apart,
        /// 55 px inside the selection frame. Example: the sixth remaining choice, i = 5, goes to
        /// row 1, column 1, at x offset width plus 15.
        /// </summary>
        private void PrepareCopilots()
        {
            _copilotSelectionFrame.Location = SelectionFrameLocation;
            int point = RandomFactory.Next(1, _copilotChoices.Count);
            int point2;
            do
            {
                point2 = RandomFactory.Next(1, _copilotChoices.Count);
            } while (point2 == point);
            _copilotChoices[point].Dispose();
            _copilotChoices.Remove(point);
            _copilotChoices[point2].Dispose();
            _copilotChoices.Remove(point2);
            var graphicsList = _copilotChoices.Values.ToList();
            double verticalLocation = 0;
            for (int i = 0; i < graphicsList.Count; i++)
            {
                if (i != 0 && i % 4 == 0)
                {
                    verticalLocation += graphicsList[0].Height + 15;
                }
                double horizontalLocation = (graphicsList[0].Width) * (i % 4) + (15 * (i % 4));
                graphicsList[i].Location = new Point(SelectionFrameLocation.X + 55 + horizontalLocation, SelectionFrameLocation.Y + verticalLocation + 55);
                graphicsList[i].ZIndex = CopilotZIndex;
                graphicsList[i].Pressed += CopilotChoicePress;
                graphicsList[i].Vars["index"] = i;
                graphicsList[i].Enable();
            }
        }

        private void InitializeAmbientAsteroidPool()
        {
            int graphicLocationOfNumberOfAsteroids = MediaSet.Graphics.Count(graphicRecord => graphicRecord.Key.Contains("B_Asteroid_Small_"));
            InitializeAsteroids("B_Asteroid_Small_", AsteroidSizeType.Small, graphicLocationOfNumberOfAsteroids, AmbientAsteroidPoolSize, _ambientAsteroidPool);
        }

        /// <summary>
        /// The medium and large pools cycle through the B_Asteroid_Medium_ and B_Asteroid_Big_
        /// image counts.
        /// </summary>
        private void InitializeWordAsteroidPool()
        {
            int graphicLocationOfNumberOfAsteroids = MediaSet.Graphics.Count(graphicRecord => graphicRecord.Key.Contains("B_Asteroid_Medium_"));
            InitializeAsteroids("B_Asteroid_Medium_", AsteroidSizeType.Medium, graphicLocationOfNumberOfAsteroids, MediumAsteroidPoolSize, _mediumWordAsteroidPool);
            graphicLocationOfNumberOfAsteroids = MediaSet.Graphics.Count(graphicRecord => graphicRecord.Key.Contains("B_Asteroid_Big_"));
            InitializeAsteroids("B_Asteroid_Big_", AsteroidSizeType.Large, graphicLocationOfNumberOfAsteroids, LargeAsteroidPoolSize, _largeWordAsteroidPool);
        }

        /// <summary>
        /// Cycles through asset numbers 1 to total: with 4 images and a pool of 20, assets go 1, 2,
        /// 3, 4, 1 and so on. Each starts free and records its size for the explosion sound.
        /// </summary>
        private void InitializeAsteroids(string asteroidBaseName, AsteroidSizeType asteroidSizeType, int total, int poolCount, List<IGraphic> asteroidList)
        {
            for (int i = 0; i < poolCount; i++)
            {
                int assetNumber = i % total;
                assetNumber++; // Because the numbering is 1,2,3,4 not 0,1,2,3
                IGraphic secondaryAsteroid = InitializeGraphic(String.Format("{0}{1}", asteroidBaseName, assetNumber));
                secondaryAsteroid.Vars["InUse"] = false;
                secondaryAsteroid.Vars["Size"] = asteroidSizeType;
                asteroidList.Add(secondaryAsteroid);
            }
        }

        /// <summary>
        /// Resizes each pool and subscribes recycling; word pools also get the press handler and an
        /// empty text child that SpawnWord fills. Ambient asteroids get no text, which is how
        /// CleanupOffscreenAsteroids tells them apart.
        /// </summary>
        protected void PrepareAsteroids()
        {
            foreach (IGraphic asteroid in _ambientAsteroidPool)
			{
                var graphic = asteroid;
		        graphic.Resize(1.4);
                graphic.MoveCompleted += AsteroidMoveCompleted;
            }
             foreach (IGraphic asteroid in _mediumWordAsteroidPool)
			{
                var graphic = asteroid;
				// Scale factor 1.5.
				graphic.Resize(DefaultAmbientSpawnDelayInSeconds);
                graphic.MoveCompleted += AsteroidMoveCompleted;
				graphic.Pressed += AsteroidPressed; 
				graphic.Enable();
                InitializeText("", graphic);
			}

            foreach (IGraphic asteroid in _largeWordAsteroidPool)
			{
                var graphic = asteroid;
				graphic.Resize(1.3);
                graphic.MoveCompleted += AsteroidMoveCompleted;
				graphic.Pressed += AsteroidPressed; 
				graphic.Enable();
                InitializeText("", graphic);
			}
        }

        /// <summary>
        /// Returns false, spawning nothing, when text is empty, the pool has no free asteroid or
        /// the asteroid lacks its text child. Otherwise it places the asteroid, centers the word in
        /// it, adds it to _words and drops it to y 600 over the given time.
        /// </summary>
        protected bool SpawnWord(string text, Point startPosition, int animationTimeInMillis = AsteroidAnimationMaxTime)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Words of up to three letters map to Medium and longer ones to Large.
                var magnitude = text.Length <= 3 ? AsteroidSizeType.Medium : AsteroidSizeType.Large;
                IGraphic word = GetAvailableWordAsteroidFromPool(magnitude);
                if (word != null)
                {
                    var asteroidText = word.Children[0] as IText;
					if (asteroidText != null)
					{
                        // Overlap test against the last spawned asteroid's span. Example: last at
                        // x 200 with width 100; a new start at 250 overlaps and moves to 300. If
                        // the shift passes 515, the right edge of the spawn range, a random x from
                        // 15 to the last x minus its width is used instead.
                        if ((startPosition.X < (_lastAsteroid._locationX + _lastAsteroid._size)) && ((_lastAsteroid._locationX) < (startPosition.X + word.Width)))
                        {
                            startPosition.X = (_lastAsteroid._locationX + _lastAsteroid._size);
                            if (startPosition.X > 515)
                                startPosition.X = RandomFactory.Next(15, (int)(_lastAsteroid._locationX - _lastAsteroid._size));
                        }
                        _lastAsteroid._locationX = startPosition.X;
                        _lastAsteroid._size = word.Width;
                        word.Location = startPosition;
                        word.Vars["AnimationTime"] = animationTimeInMillis;

                        asteroidText.SetText(text);
                        // Centers the text: half the asteroid size minus half the text size.
                        asteroidText.Location = new Point(word.Width / 2, word.Height / 2) - new Point(asteroidText.Width / 2, asteroidText.Height / 2);
                        asteroidText.SetColor(Colors.White);

                        _words.Add(word);
                        word.MoveTo(new Point(word.Location.X, 600), animationTimeInMillis);
                        return true;
                    }
                }
            }
            return false;
        }

        private void SpawnAmbientAsteroid(int animationTimeInMillis = AsteroidAnimationMaxTime)
        {
            IGraphic asteroid = GetAvailableAmbientAsteroidFromPool();
            if (asteroid != null)
            {
                asteroid.Location = new Point(RandomFactory.Next(0, 800), 0);
                asteroid.MoveTo(new Point(RandomFactory.Next(0, 800), 600), animationTimeInMillis);
            }
        }

        /// <summary>
        /// Takes a free asteroid from the large pool.
        /// </summary>
        private IGraphic GetAvailableWordAsteroidFromPool(AsteroidSizeType targetMagnitude)
        {
            return GetAvailableAsteroidFromPool(_largeWordAsteroidPool);
        }

        /// <summary>
        /// Picks a random free asteroid and marks it in use; returns null when all are in use.
        /// Cleanup clears the flag again.
        /// </summary>
        private IGraphic GetAvailableAsteroidFromPool(List<IGraphic> pool)
        {
            var listOfAvailableAsteroids = pool.FindAll(x => !(bool)x.Vars["InUse"]);
            IGraphic availableAsteroid = null;
            if (listOfAvailableAsteroids.Count > 0)
            {
                availableAsteroid = listOfAvailableAsteroids[RandomFactory.Next(0, listOfAvailableAsteroids.Count)];
                if (availableAsteroid != null)
                {
                    availableAsteroid.Vars["InUse"] = true;
                }
            }
            return availableAsteroid;
        }

        /// <summary>
        /// Same selection over the ambient pool.
        /// </summary>
        private IGraphic GetAvailableAmbientAsteroidFromPool()
        {
            var listOfAvailableAsteroids = _ambientAsteroidPool.FindAll(x => !(bool)x.Vars["InUse"]);
            IGraphic availableAsteroid = null;
            if (listOfAvailableAsteroids.Count > 0)
            {
                availableAsteroid = listOfAvailableAsteroids[RandomFactory.Next(0, listOfAvailableAsteroids.Count)];
                if (availableAsteroid != null)
                {
                    availableAsteroid.Vars["InUse"] = true;
                }
            }
            return availableAsteroid;
        }

        /// <summary>
        /// Easy goes to Medium and Medium to Hard; Hard stays Hard and any other value gives Easy.
        /// </summary>
        private WordDifficultyType GetNextDifficultyLevel(WordDifficultyType currentDifficultyType)
        {
            switch (currentDifficultyType)
            {
                case WordDifficultyType.Easy:
                    return WordDifficultyType.Medium;
                case WordDifficultyType.Medium:
                    return WordDifficultyType.Hard;
                case WordDifficultyType.Hard:
                    return  WordDifficultyType.Hard;
            }
            return WordDifficultyType.Easy;
        }

        /// <summary>
        /// Replaces _wordSets with the level's word-to-distractors map; a repeated word keeps its
        /// last distractor list. _targets is filled only when empty, so the target words stay those
        /// of the first load, the Easy set from Init, for the whole game.
        /// </summary>
        protected void GetWordsForDifficultyLevel(WordDifficultyType difficultyLevel)
        {
            if (_wordAndDistractorsList != null) _wordAndDistractorsList.Clear();
            if (_wordSets != null) _wordSets.Clear();
            _wordAndDistractorsList = _dataProvider.GetData(DataSet, difficultyLevel);
            foreach (WordAndDistractors wordAndDistractors in _wordAndDistractorsList)
            {
                _wordSets[wordAndDistractors.Word] = wordAndDistractors.Distractors;
            }
            if(_targets.Count == 0)
            {
                foreach(KeyValuePair<string,List<string>> pair in _wordSets)
                {
                    _targets.Add(new Target(pair.Key));
                }
            }
        }

        private void SetBackground(WordDifficultyType difficultyLevel)
		{
			if (difficultyLevel == WordDifficultyType.Easy)
			{
                _background.SetStaticBackgroundColor(Colors.Aqua);
			}
		    else if (difficultyLevel == WordDifficultyType.Medium)
		    {
                _background.SetStaticBackgroundColor(Colors.GreenYellow);
		    }
		    else if (difficultyLevel == WordDifficultyType.Hard)
		    {
		        _background.SetStaticBackgroundColor(Colors.DeepPink);
		    }
		}

        /// <summary>
        /// Run by the play loop. Returns every queued asteroid to its pool: ungrays, enables and
        /// shows it and clears InUse. Word asteroids, which carry the text child, are also parked
        /// at (-10000, -10000), get their text shown again and leave _words.
        /// </summary>
        private void CleanupOffscreenAsteroids()
        {
            foreach (IGraphic offscreenAsteroid in _offscreenAsteroids)
			{
                offscreenAsteroid.Ungray();
                offscreenAsteroid.Enable();
                if (offscreenAsteroid.Children.Count > 0)
                {
                    offscreenAsteroid.Location = new Point(-10000, -10000);
                    offscreenAsteroid.Children[0].Visible = true;
                    _words.Remove(offscreenAsteroid);
                }
                offscreenAsteroid.Vars["InUse"] = false;
                offscreenAsteroid.Visible = true;
			}
            // Cleared after the loop, never inside it, because changing a list while a foreach
            // enumerates it throws.
            _offscreenAsteroids.Clear();
        }

        /// <summary>
        /// Only the sign of percentage is read. A correct press (positive) adds 1 to the spawn
        /// interval and shortens the fall by 1000 ms down to 5000; a wrong one subtracts 1 and
        /// lengthens it up to 10000. Example: 6000 becomes 5000, and 5000 stays 5000.
        /// </summary>
        private void ChangeSpeed(double percentage)
        {
            if (percentage > 0)
            {
                _targetSpawnTimer.Interval += 1;
                _animationTimeInMillis = _animationTimeInMillis - CopilotMoveTime >= AsteroidAnimationMinTime
                    ? _animationTimeInMillis - CopilotMoveTime
                    : AsteroidAnimationMinTime;
            }
            else
            {
                _targetSpawnTimer.Interval -= 1;
                _animationTimeInMillis = _animationTimeInMillis + CopilotMoveTime <= AsteroidAnimationMaxTime
                    ? _animationTimeInMillis + CopilotMoveTime
                    : AsteroidAnimationMaxTime;
            }
        }

        /// <summary>
        /// Converts both points to Cartesian coordinates, takes the angle of the difference vector
        /// and converts it to the rocket's rotation convention before rotating.
        /// </summary>
        private void RotateShipToFaceTarget(Point point)
        {
            Point shipLocationInCartesian = _chosenVehicle.Rocket.Location.ConvertILCoordinatesToCartesian();
            Point targetLocationInCartesian = point.ConvertILCoordinatesToCartesian();
            LoggingManager.DebugFormat("Previous ship angle: {0}", _chosenVehicle.Rocket.Rotation);
            LoggingManager.DebugFormat("Previous ship cartesian position X: {0}, Y: {1}", shipLocationInCartesian.X, shipLocationInCartesian.Y);
            LoggingManager.DebugFormat("Target asteroid position X: {0}, Y: {1}", targetLocationInCartesian.X, targetLocationInCartesian.Y);
            var deltaX = targetLocationInCartesian.X - shipLocationInCartesian.X;
            var deltaY = targetLocationInCartesian.Y - shipLocationInCartesian.Y;
            LoggingManager.DebugFormat("deltaX: {0}, deltaY: {1}", deltaX, deltaY);
            var angleToTarget = Translator.ComputeAngleOnCartesianPlane(deltaX, deltaY);
            LoggingManager.DebugFormat("New ship cartesian afngle: {0}", angleToTarget);
            var convertedAngle = Translator.ConvertCartesianAngleToUnityAngle(angleToTarget);
            LoggingManager.DebugFormat("New ship angle: {0}", convertedAngle);
            _chosenVehicle.Rocket.Rotate(convertedAngle, false);
        }

        /// <summary>
        /// Removes the asteroid at once, hidden, stopped and queued for recycling, with the
        /// explosion at its center and a sound matching its Size.
        /// </summary>
        private void ExplodeTarget(IGraphic target)
        {
            target.Visible = false;
            target.StopAllTweens();
            target.StopMovement();
            _offscreenAsteroids.Add(target);

            _explosion.Location = target.Location + new Point(target.Width / 2, target.Height / 2);
            PlayExplosionSound((AsteroidSizeType)target.Vars["Size"]);
            _explosion.Play();
        }

        /// <summary>
        /// Large and Medium get their own sounds; every other size, Small included, plays the small
        /// sound.
        /// </summary>
        private void PlayExplosionSound(AsteroidSizeType explosionSize)
        {
            if (explosionSize == AsteroidSizeType.Large)
            {
                AudioManager.PlaySfx(_explosionSoundLarge, 0.5f);
            }
            else if (explosionSize == AsteroidSizeType.Medium )
            {
                AudioManager.PlaySfx(_explosionSoundMedium, 0.5f);
            }
            else
            {
                AudioManager.PlaySfx(_explosionSoundSmall, 0.5f);
            }
        }

        /// <summary>
        /// Accepts a change only if the new delay stays from 1 to 1.5 seconds inclusive; otherwise
        /// the delay and the timer interval stay unchanged.
        /// </summary>
        private void UpdateAmbientSpawnTimer(double change)
        {
            if (_ambientDelayInSeconds + change <= DefaultAmbientSpawnDelayInSeconds && _ambientDelayInSeconds + change >= 1)
            {
                _ambientDelayInSeconds += change;
                _ambientSpawnTimer.Interval = (int)((_ambientDelayInSeconds + change) * 1000);
            }
        }

        #endregion Interface

        #region Scoring

        private void IncreaseScore()
        {
            _score++;
            UpdateScore();
        }

        /// <summary>
        /// Grows the meter 10 px per point and moves its top up 10, so its bottom stays at y 563.
        /// Score 0 and scores above 21 change nothing. Example: at score 20 the meter is 200 high
        /// at y 363; score 21 would reach 210, so it is capped at 203 with its top at 359.
        /// </summary>
        protected virtual void UpdateScore()
        {
            LoggingManager.DebugFormat("Score: {0}", _score);
            if (_score == 0 || _score > 21) return;
            _scoreMeter.Height += 10;
            if (_scoreMeter.Height >= 203)
            {
                _scoreMeter.Height = 203;
                _scoreMeter.Location = new Point(22, 359);
            }
            else _scoreMeter.Location = _scoreMeter.Location.AddY(-10);
        }

        #endregion

        /// <summary>
        /// Holder for the last word asteroid's x and width; one instance is reused for every spawn.
        /// </summary>
        private class AsteroidInfo
        {
            public double _locationX;
            public double _size;
        }
    }
}
