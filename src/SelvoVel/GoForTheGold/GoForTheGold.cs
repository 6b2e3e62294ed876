/*
 * Runs a vocabulary activity as a state machine of numbered states, each a switch on
 * StateManager.Interaction whose steps wait on media with WaitFor or jump with GoToState. After an
 * intro video, each word set becomes a three-choice question: a cloze video, each word's audio and
 * a checkmark to confirm, with branches for wrong answers and vocabulary videos. Once every word
 * set is answered, a timed maze follows, where the chosen kid, steered by a touch drag or the
 * arrow keys, collects gold bags, avoids monsters, grey trap pixels and dark wall pixels, and uses
 * portal pairs. When the countdown reaches zero, GameOver counts this run's gold onto the saved
 * cumulative pile, and FinishActivity saves the score, the chosen kid and per-word mastery. The
 * fields carry state between these states and the touch, keyboard, timer and audio event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex;
using System.Globalization;

namespace SelvoVel.GoForTheGold
{
    /// <summary>
    /// Each state method's cases are steps run in order. A step that calls StateManager.WaitFor
    /// holds until that media finishes, and the default case repeats the current step, so a state
    /// idles on its last step until an event handler or a timer calls GoToState.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Card101, ReleaseVisibility.Visible)]
    [ProductFeature(Product.Vocabulary)]
    public class GoForTheGold : Activity
    {
        #region ConstantKeys
        /// <summary>
        /// Keys for the per-activity saved strings, written together in FinishActivity.
        /// </summary>
        private const string CumulativeScoreKey = "CumulativeScore";
        private const string KidSelectedKey = "SelectedKid";
        #endregion
        #region Fields

        /// <summary>
        /// Bounds for PointIsInRange: touch targets and arrow-key steps must fall strictly inside
        /// this rectangle.
        /// </summary>
        private const int ScreenWidth = 800, ScreenHeight = 600;
        /// <summary>
        /// Passed to GFGKid and to each GFGMonster as their movement speed. It is separate from
        /// _speed, the per-frame arrow-key step.
        /// </summary>
        private const float Speed = 125;
        /// <summary>
        /// Radius in pixels around each portal point; IsInPortal matches when the centre of the
        /// kid's bottom collision area is closer than this.
        /// </summary>
        private const int PortalTolerance = 24;
        /// <summary>
        /// How many sparkle animations GameOver creates over the gold pile.
        /// </summary>
        private const int NumberOfSparkles = 3;
        private const int MaxCumulativeGold = 8000;

        /// <summary>
        /// State ids used with [State] and GoToState. Several also serve as _instructions keys
        /// (Death = 15 holds VG2_15, SelectCharacter = 10 is read for VG2_10, FinishActivity = 18
        /// holds VG2_18, GameLoop = 13 holds VG2_13), so renumbering a state changes which audio
        /// those lookups find.
        /// </summary>
        protected const int IntroVideo = 1,
                            InitializeQuestions = 2,
                            Questions = 3,
                            Incorrect = 4,
                            SecondIncorrect = 5,
                            VideoQuestion = 6,
                            ReplayCloze = 7,
                            Correct = 8,
                            CharacterSelectionDecision = 9,
                            SelectCharacter = 10,
                            FinishSelectCharacter = 11,
                            InitializeCharacter = 12,
                            GameLoop = 13,
                            Portal = 14,
                            Death = 15,
                            GameOver = 16,
                            MapTransition = 17,
                            FinishActivity = 18;

        private const int VideoHeight = 371;
        private const int VideoWidth = 562;

        /// <summary>
        /// Supplies the word sets for the data set, the array of map numbers, and the teleports and
        /// monster names for each map.
        /// </summary>
        private readonly GoForTheGoldDataProvider _dataProvider;
        /// <summary>
        /// Set after a teleport, because the kid lands on the partner portal and would otherwise be
        /// sent straight back. GameLoop clears it once the kid's bottom area is outside every
        /// portal radius.
        /// </summary>
        private bool _wasInPortal;
        /// <summary>
        /// True while a drag that began on the kid is in progress; only then do PressMoved events
        /// move the target.
        /// </summary>
        private bool _followingFinger;
        /// <summary>
        /// Written by IsInPortal together with _isCollidingWithLocation1: the pair touched, and
        /// whether it was Location1 (true), Location2 (false) or none (null). Portal_State reads
        /// .Value, so it relies on the IsInPortal call that sent it there having returned true.
        /// </summary>
        private TeleportPair _currentPortalPair;
        private bool? _isCollidingWithLocation1;
        private readonly ITime _time;
        private readonly IProgressDotsFactory _progressDotsFactory;
        /// <summary>
        /// Created in IntroVideo with one dot per word set; the question states set each dot's
        /// status at index _numQuestionsAnswered.
        /// </summary>
        private IProgressDots _progressDots;
        private List<TeleportPair> _teleports;
        /// <summary>
        /// Monsters for the current map; InitMonstersForMap disposes and rebuilds them whenever the
        /// map changes.
        /// </summary>
        private readonly List<GFGMonster> _monstersOnMap;
        /// <summary>
        /// Instruction audio keyed by number. Entries are added in StartInit, InitializeQuestions,
        /// GameLoop and GameOver, and Dictionary.Add throws if the same key is added twice.
        /// </summary>
        private Dictionary<int, IAudio> _instructions = null;
        /// <summary>
        /// Praise clips; Correct plays one at random.
        /// </summary>
        private List<IAudio> _scoreAudio = null;
        private IVideo _introVid;
        /// <summary>
        /// _map is the visible map image, and _path is the matching path image that is sampled
        /// pixel by pixel for walls and traps. _nextMap is only set during MapTransition.
        /// </summary>
        private IGraphic _map, _nextMap, _path;
        /// <summary>
        /// A map number taken from _dataProvider.Maps (a value, not an index). It builds the map,
        /// path, teleport and monster lookups.
        /// </summary>
        private int _currentMap;
        private readonly List<GoForTheGoldWordSet> _wordSets;
        private IAudio _diePoofsfx, _goldIncreasesfx, _incorrectsfx, _correctsfx;
        private IAudio _slideOffsfx, _slideOnsfx, _timeaddsfx, _bgMusicChannel;
        private IAudio _introVidAudio;
        private IAudio _letsGo;
        private readonly Point _zeroZero = new Point(0, 0);
        private readonly Point _zeroTen = new Point(0, 10);
        /// <summary>
        /// Spawn point used after character setup, death and each map change.
        /// </summary>
        private readonly Point _playerStartPoint = new Point(35, 125);
        private IGraphic _kidChoiceScreen;
        private List<IGraphic> _kidHighlights;
        /// <summary>
        /// Chosen kid, 1 to 6, and 0 while nothing is picked. It is saved in FinishActivity and
        /// reused the next time if the saved value is 1 to 6.
        /// </summary>
        private int _kidId;
        private GFGKid _kid;
        /// <summary>
        /// Top-left positions of the six highlights on the selection panel, 120 px apart; index t
        /// holds kid t + 1.
        /// </summary>
        private readonly List<Point> _kidLocations = new List<Point> { new Point(50, 45), new Point(170, 45), new Point(290, 45), new Point(410, 45), new Point(530, 45), new Point(650, 45) };
        /// <summary>
        /// Path pixels of exactly this colour are traps (IsInTrap).
        /// </summary>
        private readonly Color _grey = new Color(153, 153, 153);
        private IGraphic _scoreboard;
        /// <summary>
        /// Incremented on each map change and each death; read through the test_ properties.
        /// </summary>
        private int _mapChangeCount = 0, _characterDeathCount = 0;
        /// <summary>
        /// Fires every second into TimerEvent, which counts _timerCounter down.
        /// </summary>
        private IActivityTimer _gameTimeRemainingTimer;
        /// <summary>
        /// _previousScore is the saved cumulative score. _numQuestionsAnswered indexes _wordSets
        /// and only advances in Correct.
        /// </summary>
        private int _previousScore, _numQuestionsAnswered;
        /// <summary>
        /// Reference point from which StartRandomSparkles places sparkles.
        /// </summary>
        private Point _tipOfGoldPileTriangle = new Point(445, 96);
        /// <summary>
        /// Where the gold particle emitter is moved when the pile starts to rise.
        /// </summary>
        private readonly Point _goldEmissionPoint = new Point(453, 75);
        /// <summary>
        /// Saved score plus this run's score; AddGoldToThePile counts the display up to it.
        /// </summary>
        private int _totalScore;
        /// <summary>
        /// Ten bags for the current map, or null until InitializeAndScatterGold runs. It is set
        /// back to null on a map change so new bags get scattered. Each bag's Vars["Collected"]
        /// records whether it was picked up.
        /// </summary>
        private IGraphic[] _gold;
        /// <summary>
        /// _timerCounter shows the seconds left. _scoreCounter shows the gold collected, 10 per
        /// bag, and GameOver later reuses it to count up the total.
        /// </summary>
        private IGraphicalCounter _timerCounter, _scoreCounter;
        /// <summary>
        /// Bags collected across all maps in this run; each multiple of ten triggers a map change.
        /// </summary>
        private int _collectedGold = 0;
        private IGraphic _gameOverBackground, _goldPile;
        private List<IAnimation> _sparkles;

        private IAudio _rewardAudio;
        /// <summary>
        /// Ticks every 300 ms in GameOver to count the score display up toward _totalScore.
        /// </summary>
        private IActivityTimer _goldTicker;
        private IParticleSystem _goldPileSystem;
        /// <summary>
        /// Null when no keyboard factory is supplied; each keyboard use checks for null first.
        /// </summary>
        private IGameKeyboardComponent _keyboard;

        /// <summary>
        /// Where the kid walks to. OffscreenLocation is the "no target" sentinel: GameLoop pauses
        /// the kid while it holds, and PausePlayer restores it.
        /// </summary>
        private Point _targetPoint = SpriteConstants.OffscreenLocation;
        /// <summary>
        /// Held arrow keys; KeyPressed keeps up/down and left/right mutually exclusive.
        /// </summary>
        private bool _upPressed = false, _downPressed = false, _leftPressed = false, _rightPressed = false;
        /// <summary>
        /// Pixels added per axis on each GameLoop frame while an arrow key is held.
        /// </summary>
        private int _speed = 5;
        // Minigame fields

        /// <summary>
        /// attempts become 1 after a first failed attempt, then 2 after a correct answer. If 0 after reset, likely unanswered.
        /// </summary>
        private int _attempts;

        /// <summary>
        /// Top-left corner for every question video (cloze, answer and vocabulary).
        /// </summary>
        private readonly Point _videoLocation = new Point(119, 24);
        private IGraphic _background;
        /// <summary>
        /// Becomes true after the first wrong answer of the activity and is never cleared, so
        /// instruction 9 plays only once per activity.
        /// </summary>
        private bool _firstWrongAnswer = false;
        /// <summary>
        /// The word button pressed last; CheckmarkOnPressed and VideoQuestion act on it.
        /// </summary>
        private GFGVideoButton _selectedButton;
        private readonly Point _timerLocation = new Point(20, 530);
        private readonly Dictionary<string, bool> _masteryData;
        /// <summary>
        /// Three answer slots, 260 px apart; after the shuffle, button i goes to slot i.
        /// </summary>
        private readonly Point[] _buttonLocs = { new Point(15, 445), new Point(275, 445), new Point(535, 445) };
        /// <summary>
        /// Set by Incorrect and cleared at the start of each question; DoScoring stores its
        /// negation as that word's mastery.
        /// </summary>
        private bool _answeredIncorrectly;
        /// <summary>
        /// Target word of the current word set; it prefixes the names of the cloze video, the
        /// answer video and the sentence audio.
        /// </summary>
        private string _correctWord;
        private IButtonSprite _checkmark;
        private IAudio _sentence;
        private List<GFGVideoButton> _wordButtons;
        /// <summary>
        /// _cloze plays the question, _clozeAnswer the completed sentence after a correct answer,
        /// and _currentVideo a chosen word's vocabulary video.
        /// </summary>
        private IVideo _cloze, _clozeAnswer, _currentVideo;
        /// <summary>
        /// Box the timer counter is parented to during questions; it flashes just before the game
        /// starts.
        /// </summary>
        private IGraphic _timerBox;
        /// <summary>
        /// True while Correct is adding bonus seconds one at a time.
        /// </summary>
        private bool _tickTimer;
        /// <summary>
        /// Replay icon centred over the cloze video; pressing it goes to ReplayCloze.
        /// </summary>
        private IGraphic _playVideoAgain;
        #endregion
        /// <summary>
        /// Go for the Gold Constructor
        /// </summary>
        /// <param name="dependencies"></param>
        /// <param name="time"></param>
        /// <param name="progressDotsFactory"></param>
        /// <param name="gameKeyboardComponentFactory"></param>
        public GoForTheGold(ActivityDependencies dependencies, ITime time, IProgressDotsFactory progressDotsFactory, IGameKeyboardComponentFactory gameKeyboardComponentFactory = null) : base(dependencies)
        {
            _time = time;
            _progressDotsFactory = progressDotsFactory;
            // The word sets for the current DataSet fix how many questions run and how many
            // progress dots appear.
            _dataProvider = new GoForTheGoldDataProvider(DynamicDataProvider);
            _wordSets = _dataProvider.GetDatasetData(DataSet).WordSets;
            _masteryData = new Dictionary<string, bool>();
            // The starting map is a random entry of Maps.
            _currentMap = _dataProvider.Maps[RandomFactory.Next(0, _dataProvider.Maps.Length)];
            _monstersOnMap = new List<GFGMonster>();

            // The keyboard is optional; without a factory, only touch moves the kid.
            SetupKeyboard(gameKeyboardComponentFactory);
        }

        #region State_Machine

        /// <summary>
        /// Video Intro State
        /// </summary>
        [State(IntroVideo)]
        public void IntroVideo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Data sets ending in 1 (for example 21) get the full intro with a separate
                    // soundtrack. Others (for example 22) get the quick intro and no extra audio,
                    // so _introVidAudio stays null.
                    if (DataSet % 10 == 1)
                    {
                        _introVid = InitializeVideo("IntroVideo");
                        _introVidAudio = InitializeAudio("IntroVideoAudio", AudioType.Sfx, AudioRequirement.Optional, waitForDownload:true);
                    }
                    else
                        _introVid = InitializeVideo("IntroVideoQuick");

                    _bgMusicChannel = InitializeAudio("BackgroundMusic", AudioType.Sfx, AudioRequirement.Optional, waitForDownload:true);
                    // Loading starts here so it runs while the intro plays; InitMonstersForMap
                    // also registers WaitFor calls on this step.
                    StartInit();
                    break;
                case 1:
                    _introVid.Width = 800;
                    _introVid.Height = 600;
                    _introVid.Location = _zeroZero;
                    // The video and, when present, its soundtrack are both waited on before the
                    // next step.
                    StateManager.WaitFor(_introVid.Play());
                    if (_introVidAudio != null)
                        StateManager.WaitFor(AudioManager.PlaySfx(_introVidAudio, 0.5f, false));
                    break;
                case 2:
                    // The intro media is freed once played; it is not used again.
                    if (_introVidAudio != null) _introVidAudio.Dispose();
                    _introVid.Dispose();
                    break;
                case 3:
                    // One dot per word set.
                    _progressDots = _progressDotsFactory.Create(_wordSets.Count, 5);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 4:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(570);
                    //Set the next button to be DISABLED:
                    NavBar.LegacyShow(false, false);
                    // All questions come before the maze game.
                    StateManager.GoToState(InitializeQuestions);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }




        /// <summary>
        /// Sets a new map in place.
        /// </summary>
        [State(MapTransition)]
        public void MapTransition_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:  // Setup next map one level lower z index
                    _nextMap = InitializeGraphic("map" + _currentMap);
                    _nextMap.Location = new Point(0, 0);
                    _nextMap.Opacity = 0;
                    _nextMap.Visible = true;
                    // Placed just under the scoreboard so the HUD stays in front while the maps
                    // cross-fade.
                    _nextMap.ZIndex = _scoreboard.ZIndex - 1;
                    _kid.PlayTwirlOutAnimation(_kid.Location);
                    break;
                case 1:
                    // The old map fades out while the kid twirls back to the start point over 1000
                    // ms.
                    StateManager.WaitFor(_map.FadeTo(500, 0));

                    _kid.MoveTwirlTo(1000, _playerStartPoint);

                    break;
                case 2:
                    StateManager.WaitFor(_nextMap.FadeIn(500));
                    break;
                case 3:
                    _kid.StopTwirl(_playerStartPoint);
                    _kid.Location = _playerStartPoint;
                    // PausePlayer resets the target, so the kid stands still until new input
                    // arrives.
                    PausePlayer();

                    _map.Dispose();
                    _map = _nextMap;
                    _nextMap = null;
                    _gold = null; //clear in anticipation of the new map creating new gold
                    // The old path is freed here and the new one loaded in the next step. IsInTrap
                    // and CanMoveToLoc read _path, so they must not run in between; GameLoop is
                    // only entered afterwards.
                    _path.Dispose();
                    break;
                case 4:
                    // Monsters are created for _currentMap, which GoToMap already set. GameLoop's
                    // first steps then finish and reset them and scatter fresh gold, because _gold
                    // was set to null.
                    InitMonstersForMap();
                    _path = InitializeGraphic("mapPath" + _currentMap, null, true);
                    break;
                case 5:
                    StateManager.GoToState(GameLoop);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the game map and scoreboard, then either reuses the saved character or asks for a new one.
        /// </summary>
        [State(CharacterSelectionDecision)]
        public void IntroToGameMechanics_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Background music loops from here on.
                    AudioManager.PlaySfx(_bgMusicChannel, 0.45f, true, true);
                    _map.Location = _zeroZero;
                    _map.Visible = true;
                    _scoreboard.Location = _zeroTen;
                    _scoreCounter.Visible = true;
                    // A saved kid id from 1 to 6 skips the chooser; the default -1, 0 or any other
                    // number goes to SelectCharacter.
                    if (int.TryParse(GetActivitySpecific(KidSelectedKey, "-1"), out int value))
                    {
                        if (value > 0 && value < 7)
                        {
                            _kidId = value;
                            StateManager.GoToState(InitializeCharacter);
                        }
                        else
                        {
                            StateManager.GoToState((SelectCharacter));
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Asks students to select the character of their choice.
        /// </summary>
        [State(SelectCharacter)]
        public void SelectCharacter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _kidChoiceScreen = InitializeGraphic("KidChoice");

                    break;
                case 1:
                    _kidHighlights = new List<IGraphic>();
                    // Set to 0 until a highlight is pressed.
                    _kidId = 0;
                    for (int t = 0; t < 6; t++)
                    {
                        // Each highlight is created with the panel as its parent argument, starts
                        // invisible (opacity 0), and carries its kid number in Vars["ID"] for
                        // KidGraphicOnPressed.
                        var kidsHighlight = InitializeGraphic("kid" + (t + 1) + "hi", _kidChoiceScreen, true);
                        kidsHighlight.Opacity = 0;
                        kidsHighlight.Location = _kidLocations[t];
                        kidsHighlight.Vars["ID"] = t + 1;
                        kidsHighlight.Pressed += KidGraphicOnPressed;
                        _kidHighlights.Add(kidsHighlight);
                    }

                    break;
                case 2:
                    // The panel starts off the left edge and slides to x = 1 over 1500 ms while
                    // the instruction plays.
                    _kidChoiceScreen.Location = new Point(-800, 200);
                    AudioManager.PlayInstruction(_instructions[1]);
                    AudioManager.PlaySfx(_slideOnsfx, 0.5f);
                    StateManager.WaitFor(_kidChoiceScreen.SlideTo(new Point(1, 200), 1500, 0));
                    // The highlights are enabled by this handler once the slide ends.
                    _kidChoiceScreen.MoveCompleted += OnKidChoiceScreenOnMoveCompleted;
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads the kid number stored on the pressed highlight, then disposes and unhooks all six
        /// highlights so no second pick is taken, and hands over to FinishSelectCharacter.
        /// </summary>
        private void KidGraphicOnPressed(object s, PressEventArgs e)
        {
            _kidId = (int)((IGraphic)s).Vars["ID"];

            foreach (var i in _kidHighlights)
            {
                i.Dispose();
                i.Pressed -= KidGraphicOnPressed;
            }

            StateManager.GoToState(FinishSelectCharacter);
        }

        private void OnKidChoiceScreenOnMoveCompleted(object sender, EventArgs e)
        {
            // The fixed count of six matches the loop that created the highlights.
            for (int i = 0; i <= 5; i++)
            {
                _kidHighlights[i].Enable();
            }
            EnableUserInput(15000, false);
            // Unsubscribes itself so the later slide-off in FinishSelectCharacter does not
            // re-enable the disposed highlights.
            _kidChoiceScreen.MoveCompleted -= OnKidChoiceScreenOnMoveCompleted;


        }

        /// <summary>
        /// Following finishing with character selection this waits long enough for the character selection GUI to pan offscreen
        /// </summary>
        [State(FinishSelectCharacter)]
        public void FinishSelectCharacter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stops the timeout before the panel slides off to x = 801.
                    TimeOutManager.Stop();
                    AudioManager.PlaySfx(_slideOffsfx, 0.5f);

                    break;
                case 1:
                    StateManager.WaitFor(_kidChoiceScreen.SlideTo(new Point(801, 200), 1500, 0));
                    break;
                case 2:
                    StateManager.GoToState(InitializeCharacter);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Creates and intializes the animations for the kid
        /// </summary>
        [State(InitializeCharacter)]
        public void InitializeCharacter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The kid is built from the chosen id. Initialize is awaited here and
                    // FinishInitialization completes the setup on the next step.
                    _kid = new GFGKid(_kidId, Speed, MediaSet, Factory.AnimationFactory, _time);
                    StateManager.WaitFor(_kid.Initialize());
                    break;
                case 1:
                    _kid.FinishInitialization();
                    break;
                case 2:
                    // Created here but only started in GameLoop.
                    _gameTimeRemainingTimer = InitializeActivityTimer(1000, TimerEvent);
                    break;
                case 3:
                    // Players on their first-ever run hear instructions 21 and then 3; for others
                    // the pair is only stored as the last instruction.
                    if (IsFirstTimeEver)
                        AudioManager.PlayInstruction(new AudioSequence(_instructions[21], _instructions[3]));
                    else AudioManager.SetLastInstruction(new AudioSequence(_instructions[21], _instructions[3]));
                    break;
                case 4:
                    TimeOutManager.Start(15000);
                    _kid.Location = _playerStartPoint;
                    if (_keyboard != null)
                    {
                        _keyboard.Enable();
                    }

                    break;
                case 5:
                    StateManager.GoToState(GameLoop);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The game loop, basically the first minigame. Moves monsters, the kid, checks what is happening. Has Portal and death as seperate subroutines.
        /// </summary>
        [State(GameLoop)]
        public void GameLoop_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Step 0 runs on every full entry to GameLoop (start, map change, death), so
                    // the instruction is added only the first time.
                    if (!_instructions.ContainsKey(5))
                    {
                        _instructions.Add(5, InitializeAudio("VG2_5", AudioType.Activity, AudioRequirement.Optional));
                    }
                    break;
                case 1:
                    // Completes the monsters whose Initialize was awaited in InitMonstersForMap,
                    // then resets each one. After a death this puts the existing monsters back.
                    FinalizeMonsterForMap();
                    ResetMonsters();
                    break;
                case 2:
                    // Gold is only scattered when _gold is null, that is on the first entry or
                    // after a map change; after a death the existing bags stay.
                    InitializeAndScatterGold();
                    ResetTeleports();
                    _wasInPortal = false;
                    _map.Visible = true;
                    _map.Location = _zeroZero;
                    break;
                case 3:
                    // Portal re-enters at this step, skipping the monster reset and the gold
                    // setup.
                    if (_bgMusicChannel.IsPaused) _bgMusicChannel.Resume();
                    _gameTimeRemainingTimer.Start();
                    if (_gameTimeRemainingTimer.IsPaused)
                    { _gameTimeRemainingTimer.Resume(); }

                    _kid.ShowOnScreen();
                    break;
                case 4:
                    EnableUserInput(15000);
                    break;
                case 5:
                    // Step 5 is the per-frame loop. It repeats itself until a death, a portal, a
                    // map change or GameOver (from TimerEvent) changes the state.
                    MoveMonsters();

                    // Nothing moves the kid while the target is the offscreen sentinel; a drag or
                    // a key press sets a real target.
                    if (_targetPoint != SpriteConstants.OffscreenLocation)
                    {
                        // Arrow key control, sets up target point which the player moves toward later.
                        if (_upPressed || _downPressed || _leftPressed || _rightPressed)
                        {
                            // Key steering recomputes the target from the kid's current position
                            // each frame. Once every key is released, the last target stays and
                            // the kid stops there.
                            _targetPoint = CalculateNewPointFromKeys(_kid.Location);
                        }

                        // Player movement
                        _kid.Move(_targetPoint, CanMoveToLoc);

                        // Check to make sure they're out of the portal if they've just left one
                        var isInPortal = IsInPortal(_kid.GetBottomCollisionArea());
                        if (_wasInPortal)
                            if (!isInPortal) _wasInPortal = false;

                        // Gold collection check
                        int goldHit;
                        // A hit bag is hidden and marked collected, so HitAGold and
                        // FindClosestGoldBag skip it; each bag is worth 10 points.
                        if ((goldHit = HitAGold()) != -1)
                        {
                            _gold[goldHit].Visible = false;
                            _gold[goldHit].Vars["Collected"] = true;
                            AudioManager.PlaySfx(_goldIncreasesfx, 0.5f);
                            _scoreCounter.Number += 10;
                            _collectedGold++;
                            // _collectedGold counts across maps, so every tenth bag (10, 20, 30…)
                            // ends the current map; with ten bags per map, that is when the map is
                            // cleared.
                            if (_collectedGold % 10 == 0)
                            {
                                int newMap;
                                // Draws random map numbers until one differs from the current map;
                                // Maps must hold at least two distinct values or this loop does
                                // not end.
                                do
                                {
                                    newMap = RandomFactory.Next(0, _dataProvider.Maps.Length);
                                }
                                while (_dataProvider.Maps[newMap] == _currentMap);
                                GoToMap(_dataProvider.Maps[newMap]);
                                // Leaves the step so no trap, portal or monster check runs after
                                // the map change is requested.
                                break;
                            }
                        }


                        //Check for a trap, if so send to Death State
                        if (IsInTrap(_kid.GetBottomCollisionArea()))
                        {
                            _characterDeathCount++;
                            StateManager.GoToState(Death);
                            break;
                        }

                        // Check if in a portal, if so, send to Portal State
                        if (IsInPortal(_kid.GetBottomCollisionArea()) && !_wasInPortal)
                        {
                            StateManager.GoToState(Portal);
                            break;
                        }
                    }
                    else
                    {
                        // Keeps the kid paused while there is no target.
                        PausePlayer();
                    }

                    // Check if a monster has hit the player, if so, send to Death State
                    if (IsHittingAMonster())
                    {
                        _characterDeathCount++;
                        StateManager.GoToState(Death);
                    }
                    else StateManager.RepeatInteraction();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Used by GameOver to freeze every monster.
        /// </summary>
        private void PauseMonsters()
        {
            foreach (GFGMonster monster in _monstersOnMap)
            {
                monster.Pause();
            }
        }

        /// <summary>
        /// Death State/Subroutine
        /// </summary>
        [State(Death)]
        public void Death_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hides the kid and waits for the poof animation before the respawn.
                    _kid.Pause();
                    _kid.Hide();
                    StateManager.WaitFor(_kid.PlayPoof());
                    AudioManager.PlaySfx(_diePoofsfx, 0.5f);
                    break;
                case 1:
                    _kid.HidePoof();
                    // Returns to GameLoop from step 0. The kid goes back to the start point with
                    // no target and any finger drag is dropped, but collected gold and the score
                    // are kept.
                    StateManager.GoToState(GameLoop);
                    _kid.Reset(_playerStartPoint);
                    PausePlayer();
                    _followingFinger = false;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }





        /// <summary>
        /// Twirls the kid into the portal, repositioning him on the other side.
        /// </summary>
        [State(Portal)]
        public void Portal_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Twirls out at the end the kid touched and stops at the partner end;
                    // _isCollidingWithLocation1 was set by the IsInPortal call that chose this
                    // state.
                    StateManager.WaitFor(_kid.PlayTwirlOutAnimation(_isCollidingWithLocation1.Value ? _currentPortalPair.Location1 : _currentPortalPair.Location2));
                    break;
                case 1:
                    _kid.StopTwirl(_isCollidingWithLocation1.Value ? _currentPortalPair.Location2 : _currentPortalPair.Location1);
                    PausePlayer();
                    _followingFinger = false;
                    // Resumes GameLoop at step 3, skipping the monster reset and gold setup;
                    // _wasInPortal keeps the partner portal, where the kid now stands, from firing
                    // at once.
                    StateManager.GoToState(GameLoop, 3);
                    _wasInPortal = true;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// GameOver state displays GameOver screen.
        /// </summary>
        [State(GameOver)]
        public void GameOver_State()
        {
            switch (StateManager.Interaction)
            {

                case 0:
                    // Input, keyboard, kid and monsters are all frozen before the end sequence.
                    DisableUserInput(true);
                    TakeDownKeyboard();
                    PausePlayer();
                    PauseMonsters();
                    // Instruction keys reuse state ids: Death (15) gets VG2_15 here, and
                    // MapTransition (17) and GameLoop (13) get theirs in later steps.
                    _instructions.Add(Death, InitializeAudio("VG2_15", AudioType.Activity, AudioRequirement.Optional));
                    _letsGo = InitializeAudio("letsgo", AudioType.Activity, AudioRequirement.Optional);

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[Death]));
                    _gameTimeRemainingTimer.Stop();

                    break;
                case 2:
                    _timerBox.Visible = false;
                    _scoreboard.Visible = false;
                    _scoreCounter.Visible = false;
                    _timerCounter.Visible = false;
                    // _gold can be null here if time runs out during a map transition, after the
                    // old bags were cleared.
                    if (_gold != null)
                    {
                        foreach (var gold in _gold)
                        {
                            gold.Visible = false;
                        }
                    }
                    _kid.Hide();
                    foreach (GFGMonster gfgMonster in _monstersOnMap)
                    {
                        gfgMonster.Hide();
                    }

                    _bgMusicChannel.Pause();
                    _instructions.Add(MapTransition, InitializeAudio("VG2_17", AudioType.Activity, AudioRequirement.Optional));
                    break;
                case 3:
                    // If word sets remain unanswered, the instruction repeats and play returns to
                    // Questions instead of the gold tally.
                    if (_numQuestionsAnswered < _wordSets.Count)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[Death]));
                    break;
                case 4:
                    if (_numQuestionsAnswered < _wordSets.Count)
                        StateManager.GoToState(Questions);
                    break;
                case 5:
                    // Loads the end screen, the gold pile and NumberOfSparkles sparkles; the
                    // sparkles start at (400, 850) until their first Completed event moves them.
                    _gameOverBackground = InitializeGraphic("EndOfGame");
                    _goldPile = InitializeGraphic("goldPile");
                    _sparkles = new List<IAnimation>(NumberOfSparkles);
                    for (int i = 0; i < NumberOfSparkles; i++)
                    {
                        var animation = InitializeAnimation("sparkleAnim", _goldPile);
                        animation.Location = new Point(400, 850);
                        _sparkles.Add(animation);
                    }

                    _instructions.Add(GameLoop, InitializeAudio("VG2_13", AudioType.Activity, AudioRequirement.Optional));
                    _rewardAudio = InitializeAudio("reward_" + RandomFactory.Next(1, 8), AudioType.Activity, AudioRequirement.Optional);
                    break;
                case 6:
                    _gameOverBackground.Location = _zeroZero;
                    _goldPile.Visible = true;
                    _gameOverBackground.ZIndex = _map.ZIndex;

                    // A saved cumulative score above 10000 is treated as 0.
                    _previousScore = Convert.ToInt32(GetActivitySpecific(CumulativeScoreKey, "0"));
                    if (_previousScore > 10000) _previousScore = 0;
                    _totalScore = _previousScore + _scoreCounter.Number;

                    // The pile height scales with the saved score out of 8000: its top sits at y =
                    // 410 - 410 * previous / 8000, so 0 gives y = 410 and 4000 gives y = 205.
                    _goldPile.Location = new Point(0, 410 - 410 * (_previousScore / 8000.0));

                    StateManager.WaitFor(AudioManager.Play(_rewardAudio));
                    break;
                case 7:
                    _goldPileSystem = InitializeParticleSystem("GoldPile", _goldPile);
                    _goldPileSystem.Location = SpriteConstants.OffscreenLocation;
                    // The score counter moves in front of the pile and restarts from 0 to count up
                    // to the total.
                    _scoreCounter.ZIndex = _goldPile.ZIndex + 50;
                    _scoreCounter.Location = new Point(480, _scoreCounter.Location.Y);
                    _scoreCounter.Number = 0;
                    _scoreCounter.Visible = true;

                    StateManager.WaitFor(AudioManager.Play(_instructions[GameLoop]));

                    StartRandomSparkles();

                    // Created here and started in step 9.
                    _goldTicker = InitializeActivityTimer(300, AddGoldToThePile);
                    break;
                case 8:
                    _goldPileSystem.Location = _goldEmissionPoint;

                    // The pile rises over 3000 ms to y = 390 - 390 * total / 8000; for example, a
                    // total of 4300 ends near y = 180.4.
                    _goldPile.MoveTo(new Point(0, 390 - 390 * (_totalScore / 8000.0)), 3000);
                    break;
                case 9:
                    // Counting now goes on in AddGoldToThePile, which moves the state on to
                    // FinishActivity when the counter reaches the total.
                    _goldTicker.Start();
                    _goldPileSystem.Play();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void AddGoldToThePile(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // On each tick, a total above 50000 has _previousScore subtracted from it.
            if (_totalScore > 50000)
            {
                _totalScore -= _previousScore;
            }

            // Reaching the total ends the count: the ticker and emitter stop, the emitter is
            // disposed and FinishActivity begins. A total of 0 ends on the first tick.
            if (_scoreCounter.Number == _totalScore)
            {
                _goldTicker.Stop();
                _goldPileSystem.Stop();
                _goldPileSystem.Visible = false;
                _goldPileSystem.Dispose();
                StateManager.GoToState(FinishActivity);
            }
            else
            {
                AudioManager.PlaySfx(_correctsfx, 0.8f);
                // The step is a fifteenth of the total, so the count takes about 15 ticks (4.5 s
                // at 300 ms). Totals under 15 step by 3, and the last step is clamped. Example: a
                // total of 300 steps by 20; a total of 10 goes 3, 6, 9, 10.
                var iterator = _totalScore / 15;
                iterator = iterator == 0 ? 3 : iterator;
                var nextValue = _scoreCounter.Number + iterator;
                if (nextValue > _totalScore) { nextValue = _totalScore; }
                _scoreCounter.Number = nextValue;
            }
        }

        [State(FinishActivity)]
        public void Finish_State()
        {
            switch (StateManager.Interaction)
            {

                case 0:
                    // These values are read back on the next run: the score in GameOver and the
                    // kid id in CharacterSelectionDecision.
                    var savedData = new Dictionary<string, string>(2)
                    {
                        {CumulativeScoreKey, $"{_totalScore}"},
                        {KidSelectedKey, _kidId.ToString(CultureInfo.InvariantCulture)}
                    };
                    SetSavedData(savedData);
                    // Per-word mastery collected by DoScoring.
                    SetMasteryScoresData(_masteryData);
                    break;
                case 1:
                    // Both timers are stopped and disposed before the activity hands back control.
                    CleanupActivityTimers();

                    break;
                case 2:
                    //Sets the Let's Go button to be ENABLED:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 3:
                    // The Let's Go button starts flashing as soon as its audio begins.
                    _letsGo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Either timer may never have been created, so each is null-checked; a playing timer is
        /// stopped before it is disposed.
        /// </summary>
        private void CleanupActivityTimers()
        {
            if (_gameTimeRemainingTimer != null)
            {
                if (_gameTimeRemainingTimer.IsPlaying) { _gameTimeRemainingTimer.Stop(); }
                _gameTimeRemainingTimer.Dispose();
            }

            if (_goldTicker != null)
            {
                if (_goldTicker.IsPlaying) { _goldTicker.Stop(); }
                _goldTicker.Dispose();
            }
        }
        private void TimerEvent(object sender, ActivityTimerEventArgs e)
        {
            // Counts the visible seconds down once per tick.
            if (_timerCounter.Number > 0)
            {
                _timerCounter.Number -= 1;
            }
            else if (!StateManager.IsWaiting) //If we are waiting for move-on and the timer hits zero, the timer is stuck at zero.  Make this the Gameover Screen
            {
                StateManager.GoToState(GameOver);
            }
        }
        #endregion

        #region Touch control
        public override void PressBegan(Point pressPoint, ISprite sprite)
        {
            // Don't register touches until the game state has come about
            if (StateManager.State != GameLoop) return;
            // A drag starts only when the press lands on the kid.
            if (_kid.InRange(pressPoint)) _followingFinger = true;
        }

        public override void PressEnded(Point pressPoint, ISprite sprite)
        {
            // Don't register touches until the game state has come about
            if (StateManager.State != GameLoop) return;
            // Lifting the finger stops the kid where it stands by targeting its current location.
            _followingFinger = false;
            _targetPoint = _kid.Location;
        }

        public override void PressMoved(Point pressPoint, ISprite sprite)
        {
            // Don't register touches until the game state has come about
            if (StateManager.State != GameLoop) return;
            // During a drag the target follows the finger, ignoring points on or outside the
            // screen edges.
            if (_followingFinger)
            {
                if (PointIsInRange(pressPoint)) _targetPoint = pressPoint;
            }
        }

        /// <summary>
        /// The bounds are strict: a point must lie strictly inside (0, 0) to (800, 600).
        /// </summary>
        private bool PointIsInRange(Point testPoint)
        {
            return testPoint.X > 0 && testPoint.X < ScreenWidth && testPoint.Y > 0 && testPoint.Y < ScreenHeight;
        }
        #endregion
        #region User Methods

        /// <summary>
        /// Each sparkle plays at half speed; every time it completes, it jumps to a random spot
        /// below _tipOfGoldPileTriangle and plays again.
        /// </summary>
        private void StartRandomSparkles()
        {
            foreach (var sparkleAnim in _sparkles)
            {
                sparkleAnim.SpeedRatio = .5;
                sparkleAnim.Completed += (sender, args) =>
                {
                    var animation = (IAnimation)sender;
                    // The downward offset is a random fraction of the pile's on-screen height plus
                    // the tip's y. The sideways offset is a random fraction of that, to either
                    // side, so sparkles fill a cone that widens one pixel sideways per pixel down.
                    // Example: with the pile top at 200 the range is 496; r = 0.5 gives 248 down
                    // and up to 248 either side of x = 445.
                    int height = (int)(((600 - _goldPile.ScreenRect.Top) + _tipOfGoldPileTriangle.Y) * RandomFactory.NextDouble());
                    int widthMultiple = (int)(height * RandomFactory.NextDouble());
                    int width;
                    if (RandomFactory.Next(2) == 0)
                    {
                        width = (int)(_tipOfGoldPileTriangle.X + widthMultiple);
                    }
                    else
                    {
                        width = (int)(_tipOfGoldPileTriangle.X - widthMultiple);
                    }
                    var newLocation = new Point(width, height + _tipOfGoldPileTriangle.Y);
                    LoggingManager.Debug("Sparkle at: " + newLocation);
                    animation.Location = newLocation;
                    animation.Stop();
                    animation.Play(true);
                };
                sparkleAnim.Play(true);
            }
        }

        /// <summary>
        /// Returns the index of the first visible bag that overlaps the kid's bounding rectangle,
        /// or -1. The fixed count of 10 matches the array built in InitializeAndScatterGold, and a
        /// null array gives -1.
        /// </summary>
        private int HitAGold()
        {
            for (int i = 0; i < 10; i++)
            {
                if (_gold != null)
                {
                    if (_gold[i].Visible)
                    {
                        if (_gold[i].IsCollidingWith(_kid.GetBoundingRectangle())) return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the kid's full bounding rectangle, while traps and portals use only the bottom
        /// collision area.
        /// </summary>
        private bool IsHittingAMonster()
        {
            foreach (GFGMonster monster in _monstersOnMap)
            {
                if (monster.CollidingWith(_kid.GetBoundingRectangle()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks Location1 and then Location2 of each pair against the rect's centre, and stores
        /// the first match for Portal_State; with no match it sets _isCollidingWithLocation1 to
        /// null. Example: a centre 20 px from Location2 is inside the 24 px tolerance and sets it
        /// to false.
        /// </summary>
        private bool IsInPortal(Rect rect)
        {
            if (_teleports == null) return false;
            foreach (var t in _teleports)
            {
                var tmp = t.Location1;
                if (tmp.DistanceFrom(rect.Center) < PortalTolerance)
                {
                    _isCollidingWithLocation1 = true;
                    _currentPortalPair = t;
                    return true;
                }
                tmp = t.Location2;
                if (tmp.DistanceFrom(rect.Center) < PortalTolerance)
                {
                    _isCollidingWithLocation1 = false;
                    _currentPortalPair = t;
                    return true;
                }
            }
            _isCollidingWithLocation1 = null;
            return false;
        }

        /// <summary>
        /// A rect is in a trap when any of its four corners reads exactly the grey colour on the
        /// path image.
        /// </summary>
        private bool IsInTrap(Rect rect)
        {
            return (_path.GetPixel(rect.TopLeft) == _grey ||
                _path.GetPixel(rect.TopRight) == _grey ||
                _path.GetPixel(rect.BottomLeft) == _grey ||
                _path.GetPixel(rect.BottomRight) == _grey);
        }

        /// <summary>
        /// A pixel counts as wall when red, green and blue are each under 50 and alpha is over 205;
        /// a null pixel is not wall. Example: (40, 40, 40, 255) is wall, (40, 40, 60, 255) is not.
        /// </summary>
        private bool IsColorBlack(Color? c)
        {
            if (c.HasValue)
                if (c.Value.R < 50 && c.Value.G < 50 && c.Value.B < 50 && c.Value.A > 205)
                    return true;
            return false;
        }

        /// <summary>
        /// Allows the rect when none of its four corners is a wall pixel. The same test is given to
        /// GFGKid.Move and to each GFGMonster.
        /// </summary>
        private bool CanMoveToLoc(Rect rect)
        {
            return !(IsColorBlack(_path.GetPixel(rect.TopLeft)) ||
                IsColorBlack(_path.GetPixel(rect.TopRight)) ||
                IsColorBlack(_path.GetPixel(rect.BottomLeft)) ||
                IsColorBlack(_path.GetPixel(rect.BottomRight)));
        }

        private void ResetMonsters()
        {
            foreach (GFGMonster monster in _monstersOnMap)
            {
                monster.Reset();
            }
        }

        /// <summary>
        /// Replaces the teleport list with the pairs for _currentMap.
        /// </summary>
        private void ResetTeleports()
        {
            if (_teleports != null)
            {
                _teleports.Clear();
            }
            _teleports = _dataProvider.GetTeleportForMap(_currentMap);
        }

        /// <summary>
        /// Setting the target back to the sentinel is what stops GameLoop from moving the kid
        /// again.
        /// </summary>
        private void PausePlayer()
        {
            _targetPoint = SpriteConstants.OffscreenLocation;
            _kid.Pause();
        }

        /// <summary>
        /// Each monster is given the kid's position and the bag nearest the kid.
        /// </summary>
        private void MoveMonsters()
        {
            foreach (GFGMonster monster in _monstersOnMap)
            {
                monster.Move(_kid.Location, FindClosestGoldBag());
            }
        }

        /// <summary>
        /// Scans the uncollected bags for the one nearest the kid, starting from a 1000 px cutoff,
        /// and returns (0, 0) if none is nearer. It needs _gold to be set, which GameLoop does in
        /// step 2 before step 5 calls this.
        /// </summary>
        private Point FindClosestGoldBag()
        {
            var point = new Point(0, 0);
            double smallest = 1000;

            foreach (IGraphic g in _gold)
            {
                if (!(bool) g.Vars["Collected"])
                {
                    if (g.Location.DistanceFrom(_kid.Location) < smallest)
                    {
                        smallest = g.Location.DistanceFrom(_kid.Location);
                        point = g.Location;
                    }
                }
            }

            return point;
        }

        private void InitializeAndScatterGold()
        {
            if (_gold == null)
            {
                //Scatter 10 Gold Bags
                _gold = new IGraphic[10];
                for (int i = 0; i < 10; i++)
                {
                    _gold[i] = InitializeGraphic("goldBagGraphic");
                    _gold[i].Visible = false;
                    _gold[i].Visible = true;
                    _gold[i].Vars["Collected"] = false;
                    bool goodLoc = false;
                    while (!goodLoc)
                    {
                        // Picks random points inside a 75 px margin and keeps the first one whose
                        // test strip (26 x 8 px, starting 8 px right of and 50 px below the bag's
                        // top-left) touches neither a trap nor a wall pixel; it retries with no
                        // limit until one passes.
                        Point tstPoint = new Point(RandomFactory.Next(75, 725), RandomFactory.Next(75, 525));
						var rect = new Rect(tstPoint.X+8, tstPoint.Y+50, 26, 8);
						if (!IsInTrap(rect) && CanMoveToLoc(rect))
                        {
							_gold[i].Location = tstPoint;
							goodLoc = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once from IntroVideo step 0. It loads the instructions, the first map and its
        /// path, the sound effects and the scoreboard, then starts the first map's monsters.
        /// </summary>
        private void StartInit()
        {
            InitInstructsRewardsAndScoreAudios();
            InitMapsAndPaths();
            InitSFX();
            InitScoreboard();
            InitMonstersForMap(); // Starts the init process for the first level's monsters
        }

        /// <summary>
        /// The timer counter created here is later reparented into the question timer box.
        /// </summary>
        private void InitScoreboard()
        {
            _scoreboard = InitializeGraphic("scoreboard");
            _timerCounter = InitializeGraphicalCounter("time", new Point(360, 527), 30, 20, 2, false);
            _scoreCounter = InitializeGraphicalCounter("score", new Point(620, 532), 0, 32, 3, false);
        }

        private void InitSFX()
        {
            _diePoofsfx = InitializeAudio("DiePoofSFX", AudioType.Sfx, AudioRequirement.Optional);
            _goldIncreasesfx = InitializeAudio("GoldIncreaseSFX", AudioType.Sfx, AudioRequirement.Optional);
            _incorrectsfx = InitializeAudio("incorrect_sfx", AudioType.Sfx, AudioRequirement.Optional);
            _correctsfx = InitializeAudio("correct_sfx", AudioType.Sfx, AudioRequirement.Optional);
            _timeaddsfx = InitializeAudio("pointCounter_sfx", AudioType.Sfx, AudioRequirement.Optional);
            _slideOffsfx = InitializeAudio("SlideOffSFX", AudioType.Sfx, AudioRequirement.Optional);
            _slideOnsfx = InitializeAudio("SlideOnSFX", AudioType.Sfx, AudioRequirement.Optional);
        }

        /// <summary>
        /// Loads the map and path images for _currentMap only when no map exists yet; later maps
        /// are loaded by MapTransition.
        /// </summary>
        private void InitMapsAndPaths()
        {
            if (_map == null)
            {
                _map = InitializeGraphic("map" + _currentMap);
                _path = InitializeGraphic("mapPath" + _currentMap, null, true);
            }
        }

        /// <summary>
        /// Sets the new map number before switching, so MapTransition loads its images and monsters
        /// and GameLoop its teleports.
        /// </summary>
        private void GoToMap(int mapNumber)
        {
            _currentMap = mapNumber;
            _mapChangeCount++;
            StateManager.GoToState(MapTransition);
        }

        /// <summary>
        /// Creates the instruction dictionary, so it must run before any later state adds keys to
        /// it.
        /// </summary>
        private void InitInstructsRewardsAndScoreAudios()
        {
            // Instructions
            _instructions = new Dictionary<int, IAudio>();
            _instructions.Add(IntroVideo, InitializeAudio("VG2_1", AudioType.Activity, AudioRequirement.Optional));
            _instructions.Add(3, InitializeAudio("VG2_3", AudioType.Activity, AudioRequirement.Optional));
            _instructions.Add(4, InitializeAudio("VG2_4", AudioType.Activity, AudioRequirement.Optional));

            // Score audio
            _scoreAudio = new List<IAudio>();
            // Seven praise clips, correct_1 to correct_7.
            for (int i = 1; i <= 7; i++)
            {
                _scoreAudio.Add(InitializeAudio("correct_" + i, AudioType.Activity, AudioRequirement.Optional));
            }
        }
        /// <summary>
        /// Disposes the previous map's monsters, then creates one for each name the data provider
        /// lists for _currentMap. Each Initialize is awaited on the caller's current step, and
        /// FinishInitialization runs later in GameLoop step 1.
        /// </summary>
        private void InitMonstersForMap()
        {
            // clean up monster from last round if needed
            if (_monstersOnMap.Count > 0)
            {
                foreach (GFGMonster gfgMonster in _monstersOnMap)
                {

                    gfgMonster.Dispose();
                }
                _monstersOnMap.Clear();
            }

            // Setup the new little monsters
            foreach (var monsterName in _dataProvider.GetMonstersForMap(_currentMap))
            {
                var gfgMonster = new GFGMonster(monsterName, Speed, MediaSet, Factory.AnimationFactory, RandomFactory, _time, CanMoveToLoc);
                StateManager.WaitFor(gfgMonster.Initialize());
                _monstersOnMap.Add(gfgMonster);
            }
        }

        private void FinalizeMonsterForMap()
        {
            foreach (GFGMonster gfgMonster in _monstersOnMap)
            {
                gfgMonster.FinishInitialization();
            }
        }
        #endregion Initializations
        #region Keyboard

        private void SetupKeyboard(IGameKeyboardComponentFactory gameKeyboardComponentFactory)
        {
            if (gameKeyboardComponentFactory != null)
            {
                _keyboard = gameKeyboardComponentFactory.Create();
                _keyboard.KeyDown += KeyPressed;
                _keyboard.KeyUp += KeyPressedEnded;
			}
        }

        /// <summary>
        /// Called at GameOver; disables the keyboard and unhooks both handlers so keys no longer
        /// move the kid.
        /// </summary>
        private void TakeDownKeyboard()
        {
            if (_keyboard != null)
            {
                _keyboard.Disable();
                _keyboard.KeyDown -= KeyPressed;
                _keyboard.KeyUp -= KeyPressedEnded;
            }
        }

        /// <summary>
        /// On the first key after a pause, the target becomes the kid's own position, so GameLoop
        /// stops seeing the sentinel and starts applying key steps. The vertical and horizontal
        /// axes are handled separately, so one key of each can be held for diagonal motion, while
        /// the opposite key on an axis replaces the earlier one.
        /// </summary>
        private void KeyPressed(object sender, InputArgs args)
        {
			var lastInput = args.LastInput;
            if (_targetPoint == SpriteConstants.OffscreenLocation)
            {
                _targetPoint = _kid.Location;
            }
            if (lastInput == KeyCode.UP)
            {
                _upPressed = true;
                _downPressed = false;
            }
            else if (lastInput == KeyCode.DOWN)
            {
                _upPressed = false;
                _downPressed = true;
            }
            if (lastInput == KeyCode.LEFT)
            {
                _leftPressed = true;
                _rightPressed = false;
            }
            else if (lastInput == KeyCode.RIGHT)
            {
                _leftPressed = false;
                _rightPressed = true;
            }
        }

        /// <summary>
        /// Clears only the flag of the released key; the target is left alone, so the kid finishes
        /// its last step.
        /// </summary>
        private void KeyPressedEnded(object sender, InputArgs args)
        {
			var lastInput = args.LastInput;
            if (lastInput == KeyCode.UP)
            {
                _upPressed = false;
            }
            else if (lastInput == KeyCode.DOWN)
            {
                _downPressed = false;
            }
            if (lastInput == KeyCode.LEFT)
            {
                _leftPressed = false;
            }
            else if (lastInput == KeyCode.RIGHT)
            {
                _rightPressed = false;
            }
        }

        /// <summary>
        /// Adds _speed for each held direction and rejects the whole move if it would leave the
        /// screen. Example: at (100, 3) with up and right held, (105, -2) is out of range, so the
        /// kid stays at (100, 3) for that frame rather than sliding right.
        /// </summary>
        private Point CalculateNewPointFromKeys(Point currentPoint)
        {
            var updatedPoint = currentPoint;
            if (_upPressed)
            {
                updatedPoint = updatedPoint.AddY(-_speed);
            }
            if (_downPressed)
            {
                updatedPoint = updatedPoint.AddY(_speed);
            }
            if (_leftPressed)
            {
                updatedPoint = updatedPoint.AddX(-_speed);
            }
            if (_rightPressed)
            {
                updatedPoint = updatedPoint.AddX(_speed);
            }

            if (!PointIsInRange(updatedPoint)) return currentPoint;

            return updatedPoint;
        }
        #endregion Keyboard

        #region MiniGame

        #region TestVars
        /// <summary>
        /// Read-only views of private state for subclasses.
        /// </summary>
        protected List<IGraphic> test_kidHighlights => _kidHighlights;
        protected IGraphicalCounter test_timerCounter => _timerCounter;
        protected IGraphic[] test_gold => _gold;
        protected int test_currentMap => _currentMap;
        protected GFGKid test_kid => _kid;
        protected int test_collectedGold => _collectedGold;
        protected int test_mapChangeCount => _mapChangeCount;
        protected int test_characterDeathCount => _characterDeathCount;

        protected bool test_answeredIncorrectly => _answeredIncorrectly;
        protected string test_correctWord => _correctWord;
        protected IButtonSprite test_checkmark => _checkmark;
        protected List<GFGVideoButton> test_wordButtons => _wordButtons;
        protected IVideo test_cloze => _cloze;
        protected IGraphic test_playVideoAgain => _playVideoAgain;
        #endregion
        #region Wordmedia
        /// <summary>
        /// Initializes the media for the words used in the current question.
        /// </summary>
        private void InitWordMedia()
        {
            // Button 0 always gets the target word (flagged true) and buttons 1 and 2 the
            // distractors; Questions shuffles the buttons next, so the correct slot varies. The
            // index is kept below _wordSets.Count by the check in Correct.
            var wordset = _wordSets[_numQuestionsAnswered];
            _correctWord = wordset.T;
            _sentence = InitializeAudio(_correctWord + "_sentence", AudioType.Activity, AudioRequirement.Optional);
            StateManager.WaitFor(_wordButtons[0].SetWord(wordset.T, true));
            StateManager.WaitFor(_wordButtons[1].SetWord(wordset.D1, false));
            StateManager.WaitFor(_wordButtons[2].SetWord(wordset.D2, false));

        }
        #endregion Wordmedia
        #region MissionIntro
        /// <summary>
        /// Initializes the question audio and word media, adds events to the not-active components of the game etc.
        /// Runs right before main loop questions actually begin
        /// </summary>
        [State(InitializeQuestions)]
        public void InitializeQuestions_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The instructions for the question phase, plus 21 used in
                    // InitializeCharacter, are loaded once here; only IntroVideo leads to this
                    // state.
                    _instructions.Add(7, InitializeAudio("VG2_7", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(8, InitializeAudio("VG2_8", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(9, InitializeAudio("VG2_9", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(10, InitializeAudio("VG2_10", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(11, InitializeAudio("VG2_11", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(FinishActivity, InitializeAudio("VG2_18", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(20, InitializeAudio("VG2_20", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(21, InitializeAudio("VG2_21", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(23, InitializeAudio("VG2_23", AudioType.Activity, AudioRequirement.Optional));
                    _instructions.Add(24, InitializeAudio("VG2_24", AudioType.Activity, AudioRequirement.Optional));
                    _background = InitializeGraphic("goldQuestBG");
                    // Three identical buttons are created once and reused for every question; only
                    // their words change.
                    _wordButtons = new List<GFGVideoButton>
                    {
                        new GFGVideoButton("WordBox", "WordBox_Hi", "WordBox_Dim", "PlayButton", "PlayButton_Hi", MediaSet, Factory.ButtonFactory, Factory.TextFactory, Factory.AudioFactory),
                        new GFGVideoButton("WordBox", "WordBox_Hi", "WordBox_Dim", "PlayButton", "PlayButton_Hi", MediaSet, Factory.ButtonFactory, Factory.TextFactory, Factory.AudioFactory),
                        new GFGVideoButton("WordBox", "WordBox_Hi", "WordBox_Dim", "PlayButton", "PlayButton_Hi", MediaSet, Factory.ButtonFactory, Factory.TextFactory, Factory.AudioFactory)
                    };
                    foreach (GFGVideoButton button in _wordButtons)
                    {
                        StateManager.WaitFor(button.Initialize());
                    }
                    _checkmark = InitializeButtonSprite("DecisionButtonEnabled", "DecisionButtonHighlighted", "DecisionButtonHighlighted");
                    _checkmark.Location = new Point(377, 520);
                    // The checkmark starts disabled and grey; pressing a word enables it.
                    _checkmark.Pressed += CheckmarkOnPressed;
                    _checkmark.Disable();
                    _checkmark.Gray();

                    _timerBox = InitializeGraphic("TimerBox");
                    _timerBox.Location = _timerLocation;
                    // The timer counter is reparented into the timer box and placed at (95, 10)
                    // inside it on the next step.
                    _timerCounter.SetParent(_timerBox);
                    _timerCounter.Visible = true;
                    _timerCounter.Resize(.5);
                    _playVideoAgain = InitializeGraphic("play_button");
                    break;
                case 1:
                    _timerCounter.Location = new Point(95, 10);
                    _checkmark.Resize(46, 46);
                    StateManager.GoToState(Questions);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Questions

        /// <summary>
        /// Main loop for questions goes here.
        /// </summary>
        [State(Questions)]
        public void Questions_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cleared for each question, so the recorded mastery reflects only this word.
                    _answeredIncorrectly = false;
                    break;
                case 1:
                    _scoreboard.Visible = false;
                    InitWordMedia();
                    // Attempts restart at 0 for each question.
                    _attempts = 0;
                    foreach (var button in _wordButtons)
                    {
                        button.Unhighlight();
                    }
                    _cloze = InitializeVideo(_correctWord + "_cloze");
                    break;
                case 2:
                    break;



                // shuffling done in a hopefully more readable way.
                case 3:
                    // The shuffle reorders the list itself, so afterwards _wordButtons[i] is the
                    // button in slot i; later steps read the list by position.
                    _wordButtons.Shuffle(RandomFactory);
                    _cloze.Location = _videoLocation;
                    _cloze.Width = 562;
                    _cloze.Height = 371;
                    _cloze.ZIndex = _background.ZIndex - 1;
                    // Pressing the video replays it through ReplayCloze.
                    _cloze.Pressed += ReplayBtnPressed;
                    _cloze.Enable();
                    for (int i = 0; i < 3; i++)
                    {
                        _wordButtons[i].Location = _buttonLocs[i];
                        _wordButtons[i].ZIndex = _background.ZIndex + 1;
                        _wordButtons[i].Index = i;
                        // Unhooking before hooking keeps the reused buttons from gathering
                        // duplicate handlers across questions.
                        _wordButtons[i].Pressed -= ButtonOnPressed;
                        _wordButtons[i].Pressed += ButtonOnPressed;
                        _wordButtons[i].Enable();
                    }
                    _background.Location = _zeroZero;
                    _background.Visible = true;
                    break;

                case 4:
                    DisableUserInput(true);
                    // On a first-ever run, the first question gets VG2_18, stored under
                    // FinishActivity's id.
                    if (_numQuestionsAnswered == 0 && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[FinishActivity], false));
                    }
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[23]));
                    break;

                // Plays each word of the three-choice word question, waiting for the current choice to finish before highlighting the next.
                case 6:
                    _wordButtons[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordButtons[0].IAudio));
                    break;
                case 7:
                    _wordButtons[0].Unhighlight();
                    _wordButtons[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordButtons[1].IAudio));
                    break;
                case 8:
                    _wordButtons[1].Unhighlight();
                    _wordButtons[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordButtons[2].IAudio));
                    break;
                case 9:
                    _wordButtons[2].Unhighlight();
                    StateManager.WaitFor(_cloze.Play());
                    break;

                // Prompts the child to select a word
                case 10:
                    // Instruction 24 is started without waiting, so step 11 runs while it plays.
                    AudioManager.PlayInstruction(_instructions[24]);
                    break;
                // Plays audio and then enables user input and waits 15 seconds before repeating
                case 11:
                    if (_numQuestionsAnswered == 0 && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[8]));
                    }
                    _playVideoAgain.Visible = true;
                    _playVideoAgain.ZIndex = _cloze.ZIndex + 1;
                    // The replay icon is centred on the video's on-screen centre.
                    _playVideoAgain.Location = _cloze.ScreenRect.Center;
                    _playVideoAgain.CenterRegPoint(false);
                    _playVideoAgain.Pressed += ReplayBtnPressed;
                    _playVideoAgain.Enable();
                    break;
                case 12:
                    // From here the state idles on its default step until a word, checkmark or
                    // replay press changes the state.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wrong answer state
        /// </summary>
        [State(Incorrect)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _answeredIncorrectly = true;

                    // Marks this question's dot incorrect; a later correct answer can mark it
                    // repaired.
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _numQuestionsAnswered);
                    break;
                case 1:
                    DisableUserInput(true);
                    StateManager.WaitFor(AudioManager.Play(_incorrectsfx));
                    break;
                case 2:
                    break;
                case 3:
                    foreach (var button in _wordButtons)
                    {
                        button.Unhighlight();
                    }
                    break;
                case 4:
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[7]));
                    break;
                case 6:
                    // Instruction 9 plays only for the first wrong answer of the activity; while
                    // VG2_9 plays, AudioManager_AudioStarted highlights the cloze video.
                    if (!_firstWrongAnswer)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[9]));
                    }
                    break;
                case 7:
                    if (!_firstWrongAnswer)
                    {
                        _firstWrongAnswer = true;
                    }
                    // Input is enabled again for a second try; CheckmarkOnPressed has already set
                    // _attempts to 1.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Wrong answer a 2nd time
        /// </summary>
        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                case 1:
                    DisableUserInput(true);
                    StateManager.WaitFor(AudioManager.Play(_incorrectsfx));
                    break;
                case 2:
                    // SelectCharacter's id (10) is used as the key, so this plays VG2_10, during
                    // which the audio events highlight every button's play control.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[SelectCharacter]));
                    break;
                case 3:
                    EnableUserInput(15000);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Correct answer, also where the scoring happens.
        /// </summary>
        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Mastery for this word is recorded before anything else.
                    DoScoring();
                    break;
                case 1:
                    _playVideoAgain.Visible = false;
                    DisableUserInput(true);
                    // A first-try answer marks the dot correct and a second-try answer marks it
                    // repaired; later tries leave the status that Incorrect set.
                    if (_attempts == 0)
                    {
                        _progressDots.SetStatus(ProgressStatus.Correct, _numQuestionsAnswered);
                    }
                    else if (_attempts == 1)
                    {
                        _progressDots.SetStatus(ProgressStatus.Repaired, _numQuestionsAnswered);
                    }


                    StateManager.WaitFor(AudioManager.Play(_scoreAudio[RandomFactory.Next(0, _scoreAudio.Count)]));
                    break;
                case 2:
                    // Plays the correct button's word; the break leaves only the foreach.
                    foreach (var button in _wordButtons)
                    {
                        if (button.IsCorrectAnswer)
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(button.IAudio));
                            break;
                        }
                    }
                    break;
                // Cloze videos
                case 3:
                    // The question video is freed and replaced by this word's answer video.
                    _cloze.Dispose();
                    break;
                case 4:
                    _clozeAnswer = InitializeVideo(_correctWord + "_cloze_b");
                    break;
                case 5:
                    _clozeAnswer.Location = _videoLocation;
                    _clozeAnswer.Width = 562;
                    _clozeAnswer.Height = 371;
                    _clozeAnswer.ZIndex = _background.ZIndex - 1;
                    StateManager.WaitFor(_clozeAnswer.Play());
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_sentence));
                    break;

                // Bonus Seconds new timer UI elements
                case 7:
                    // A first-try answer adds bonus seconds: the counter rises by 1 every 150 ms,
                    // looping through step 8, until it reaches a multiple of 5. Example: 30 goes
                    // to 35 (5 seconds), 32 goes to 35 (3 seconds).
                    if (_attempts == 0 && !_tickTimer)
                    {
                        _progressDots.SetStatus(ProgressStatus.Correct, _numQuestionsAnswered);
                        AudioManager.PlaySfx(_timeaddsfx, 0.5f);
                        _tickTimer = true;
                    }
                    if (_tickTimer)
                    {
                        _timerCounter.Number += 1;
                        if (_timerCounter.Number % 5 == 0)
                        {
                            _tickTimer = false;
                        }
                        else
                            StateManager.WaitFor(Delay(150));
                    }

                    break;
                case 8:
                    // Loops back to step 7 while ticking.
                    if (_tickTimer)
                    {
                        StateManager.GoToInteraction(7);
                    }
                    break;
                case 9:
                    CleanupLastQuestion();
                    _scoreboard.Visible = true;
                    _numQuestionsAnswered += 1;
                    // With word sets left, the next question starts; after the last one the state
                    // goes on to the game intro.
                    if (_numQuestionsAnswered < _wordSets.Count)
                    {
                        StateManager.GoToState(Questions);
                    }

                    break;
                case 10:
                    _timerBox.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[20]));
                    break;
                case 11:
                    _timerBox.StopFlashing();
                    CleanupBeforeGoingToGame();
                    // With the question UI freed, the maze begins with the character decision.
                    StateManager.GoToState(CharacterSelectionDecision);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Video Question for when they don't get it right
        /// </summary>
        [State(VideoQuestion)]
        public void VideoQuestion_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The question video may already be gone after an earlier vocabulary view;
                    // ReplayCloze rebuilds it when needed.
                    if (!_cloze.IsDisposed)
                    {
                        _cloze.Pressed -= ReplayBtnPressed;
                        _cloze.Dispose();
                    }

                    AudioManager.InterruptAudio();
                    DisableUserInput(true);
                    _playVideoAgain.Visible = false;
                    // The video name is the selected word with spaces turned into underscores,
                    // plus _vocab; for example, "give up" loads "give_up_vocab".
                    _currentVideo = InitializeVideo(_selectedButton.Word.Replace(" ", "_") + "_vocab");
                    break;
                case 1:
                    _currentVideo.Visible = true;
                    _currentVideo.Width = 562;
                    _currentVideo.Height = 371;
                    _currentVideo.ZIndex = _background.ZIndex - 1;
                    _currentVideo.Location = _videoLocation;
                    break;
                case 2:
                    StateManager.WaitFor(_currentVideo.Play());
                    break;
                case 3:
                    _currentVideo.Dispose();
                    break;
                case 4:
                    _playVideoAgain.Visible = true;
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Allows students to replay videos by getting it right or hitting the video replay button.
        /// </summary>
        [State(ReplayCloze)]
        public void ReplayCloze_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // An existing video skips straight to the replay steps; a disposed one, after
                    // a vocabulary video, is rebuilt in steps 1 to 3 first.
                    if (!_cloze.IsDisposed) StateManager.GoToInteraction(10);
                    break;
                case 1:
                    _cloze = InitializeVideo(_correctWord + "_cloze");
                    break;
                case 2:
                    _cloze.Location = _videoLocation;
                    _cloze.Width = 562;
                    _cloze.Height = 371;
                    _cloze.ZIndex = _background.ZIndex - 1;
                    // Allows player to press on the video to repeat it.
                    _cloze.Pressed += ReplayBtnPressed;
                    _cloze.Enable();
                    break;
                case 3:
                    StateManager.GoToInteraction(10);
                    break;
                case 10:
                    AudioManager.InterruptAudio();
                    _playVideoAgain.Visible = false;
                    break;
                case 11:
                    DisableUserInput(true);
                    // The video is stopped before playing it again.
                    _cloze.Stop();
                    StateManager.WaitFor(_cloze.Play());
                    break;
                case 12:
                    _playVideoAgain.Visible = true;
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shared by the cloze video and the replay icon.
        /// </summary>
        private void ReplayBtnPressed(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(ReplayCloze);
        }

        private void DoScoring()
        {
            // This does the scoring for each question.
            var word = _wordSets[_numQuestionsAnswered].T;
            // Inflected target words are mapped to a base form, so mastery is keyed by that form.
            // Each word set's mapped form must be distinct, because Dictionary.Add throws on a
            // duplicate key.
            switch (word)
            {
                case "estimates":
                case "estimated":
                    word = "estimate";
                    break;
                case "works":
                    word = "work";
                    break;
                case "smells":
                    word = "smell";
                    break;
                case "italicized":
                    word = "italicize";
                    break;
                case "published":
                    word = "publish";
                    break;
            }
            _masteryData.Add(word, !_answeredIncorrectly);
        }
        /// <summary>
        /// Disposes the answer video and hides the video buttons.
        /// </summary>
        private void CleanupLastQuestion()
        {
            _clozeAnswer.Dispose();
            foreach (var videoButton in _wordButtons)
            {
                videoButton.HideVideoButton();
            }
        }

        /// <summary>
        /// Event Handler on press for the checkmark button to move to the later parts of the mission loop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pressEventArgs"></param>
        private void CheckmarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // A correct choice goes straight to Correct; a wrong one dims the chosen button.
            if (_selectedButton.IsCorrectAnswer)
            {
                StateManager.GoToState(Correct);
            }
            else
            {
                _selectedButton.Dim();
                // On the first miss, every button's video control is shown and the state goes to
                // Incorrect; later misses go to SecondIncorrect. _attempts is incremented after
                // the state is chosen, so the first miss leaves it at 1.
                if (_attempts == 0)
                {
                    foreach (GFGVideoButton button in _wordButtons)
                    {
                        button.ShowVideoButton();
                    }
                    StateManager.GoToState(Incorrect);
                }
                else
                {
                    StateManager.GoToState(SecondIncorrect);
                }
                _attempts += 1;
            }
            // Whatever the outcome, the checkmark goes back to disabled and grey until another
            // word is pressed.
            _checkmark.StopFlashing();
            _checkmark.Disable();
            _checkmark.Gray();
        }

        /// <summary>
        /// Button responsible for handling events when the word buttons are pressed. 
        /// Terminology clash here, the word buttons act as entirely seperate video buttons
        /// and the idea of "word" applies to their nested button inside them with a seperate event handler.
        /// "Plays" the PlayButton, the buttons actual video is only played on correct selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ButtonOnPressed(object sender, GFGVideoButtonArgs eventArgs)
        {
            var gfgVideoButton = (GFGVideoButton)sender;
            _selectedButton = gfgVideoButton;
            // A word press selects that button and arms the checkmark; any other FireEvent, from
            // the play control, opens that word's vocabulary video.
            if (eventArgs.FireEvent == FireEvent.WordButton)
            {
                foreach (var button in _wordButtons)
                {
                    button.Unhighlight();
                }
                _selectedButton.Highlight();
                _checkmark.Enable();
                _checkmark.Ungray();
                _checkmark.StartFlashing();
                AudioManager.Play(_selectedButton.IAudio);
            }
            else
            {
                StateManager.GoToState(VideoQuestion);
            }
        }

        /// <summary>
        /// Frees the question-only media once all questions are answered; _timerBox and
        /// _timerCounter are kept because GameOver still uses them.
        /// </summary>
        private void CleanupBeforeGoingToGame()
        {
            _background.Visible = false;
            _background.Dispose();
            foreach (GFGVideoButton button in _wordButtons)
            {
                button.Pressed -= ButtonOnPressed;
                button.Dispose();
            }
            _sentence.Dispose();
            _progressDots.Dispose();

            _checkmark.Pressed -= CheckmarkOnPressed;
            _checkmark.Dispose();
        }



        #endregion MiniGame

        #endregion State_Machine

        #region AudioHighlighting Events

        /// <summary>
        /// Highlights follow the instruction audio by record name: VG2_9 highlights the cloze
        /// video, VG2_10 each play control and VG2_11 the correct button; AudioManager_AudioStopped
        /// reverses each one.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "VG2_9") // Where you hit the button
            {
                _cloze.Highlight();
            }
            else if (e.AudioRecord.Name == "VG2_10")
            {
                foreach (GFGVideoButton button in _wordButtons)
                {
                    button.HighlightPlay();
                }
            }
            else if (e.AudioRecord.Name == "VG2_11")
            {
                foreach (GFGVideoButton button in _wordButtons)
                {
                    if (button.IsCorrectAnswer)
                    {
                        button.Highlight();
                    }
                }
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "VG2_9") // Where you hit the button
            {
                _cloze.Unhighlight();
            }
            else if (e.AudioRecord.Name == "VG2_10")
            {
                foreach (GFGVideoButton button in _wordButtons)
                {
                    button.UnHighlightPlay();
                }
            }
            else if (e.AudioRecord.Name == "VG2_11")
            {
                foreach (GFGVideoButton button in _wordButtons)
                {
                    if (button.IsCorrectAnswer)
                    {
                        button.Unhighlight();
                    }
                }
            }
        }
        #endregion

    }
}
