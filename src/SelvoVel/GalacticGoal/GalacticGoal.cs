/*
 * Runs a reading activity as a numbered state machine in two phases. For each sentence, the player
 * throws a ball at one of three goals labelled with candidate words to fill a blank, then types
 * the target word letter by letter. After the fourth sentence, a timed goal-scoring match against
 * a computer opponent follows. Each State method is one sequence of steps keyed by
 * StateManager.Interaction, while timer callbacks and input handlers detect collisions and key
 * presses and jump between states. Correct answers add seconds to a shared clock that becomes the
 * match length.
 */
using System;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.GalacticGoal
{
    [ProductFeature(Product.Reader)]
    [ActivityVisibility(ReleaseLevel.LevelTwo, ReleaseVisibility.Visible)]
    public class GalacticGoal : Activity
    {
        #region Consts

        /// <summary>
        /// State ids given to the State attributes and to StateManager.GoToState, which selects a
        /// state by this number, so each id must stay unique.
        /// </summary>
        protected const int INTRODUCTION_STATE = 1;
        protected const int SENTENCE_STATE = 2;
        protected const int ADD_TIME_STATE = 3;
        protected const int CORRECT_WORD_STATE = 4;
        protected const int INCORRECT_WORD_STATE = 5;
        protected const int FORCE_CORRECT_WORD_STATE = 6;
        protected const int SPELLING_STATE = 7;
        protected const int CHECK_SPELLING_STATE = 8;
        protected const int GAME_STATE = 9;
        protected const int FINALE_STATE = 10;
        protected const int CORRECT_SPELLING_STATE = 11;
        protected const int INCORRECT_SPELLING_STATE = 12;
        protected const int TUTORIAL_DESKTOP_STATE = 13;
        protected const int SECOND_INCORRECT_WORD_STATE = 14;
        protected const int TUTORIAL_TABLET_STATE = 15;
        protected const int GAME_SCORED_GOAL_STATE = 16;

        /// <summary>
        /// ADD_MORE_SECONDS_INTERACTION is the AddTime_State case that adds one second, so jumping
        /// back to it repeats that step. TUTORIAL_PLAYER_DEFEND_INTERACTION is the tablet tutorial
        /// step that waits for a defence, and HitBoxPressed compares against it too.
        /// </summary>
        protected const int ADD_MORE_SECONDS_INTERACTION = 2;
        protected const int TUTORIAL_PLAYER_DEFEND_INTERACTION = 7;
        /// <summary>
        /// Game_State handles cases 0 through 6 itself, so interaction 7 falls into its default
        /// branch, the loop that runs until the clock is out. GameScoredGoal_State returns here so
        /// the setup cases are not run again.
        /// </summary>
        protected const int GAME_LOOP_INTERACTION = 7;

        private const string CLOZE = "_____";
        /// <summary>
        /// Every move duration is computed as 10 × distance / PLAYER_SPEED. A 120-pixel move
        /// therefore passes 10 × 120 / 6 = 200 as the MoveTo duration.
        /// </summary>
        private const float PLAYER_SPEED = 6f; // pixels / millisecond
        /// <summary>
        /// Both goal arrays and every goal loop use this count. The lane logic in the key and throw
        /// handlers indexes goals 0, 1 and 2 directly, so it relies on exactly three.
        /// </summary>
        private const int NUMBER_OF_GOALS = 3;
        private const int INTRO_TIMER_MILLISECONDS = 10;
        /// <summary>
        /// Period of the collision-polling timers. On each tick the ball is tested against goals,
        /// and in the match against both players.
        /// </summary>
        private const int GAME_TIMER_MILLISECONDS = 10;
        /// <summary>
        /// SecondEvent runs at this period and takes one second off the clock per tick.
        /// </summary>
        private const int COUNTDOWN_TIMER_MILLISECONDS = 1000;
        private const int OPPONENT_MOVEMENT_TIMER_MILLISECONDS = 200;
        /// <summary>
        /// The clock starts at 0:20, and each pass through AddTime_State adds five seconds. Four
        /// questions with up to two bonuses each (word and spelling) give at most 20 + 8 × 5 = 60
        /// seconds, which the carry in AddTime_State shows as 1:00.
        /// </summary>
        private const int INITIAL_GAME_SECONDS = 20;
        private const int SECONDS_TO_ADD = 5;
        private const int PROGRESS_DOTS_Y = 575;
        private const int SMALL_LETTER_FONTSIZE = 28;
        /// <summary>
        /// When SystemMemorySize is above 0 and below LOW_MEMORY_THRESHOLD, the opponent reuses the
        /// red team animations, hue-shifted by this value and flipped, instead of loading the blue
        /// team set.
        /// </summary>
        private const int LOW_MEMORY_HUE_SHIFT_VALUE = 155;
        private const int LOW_MEMORY_THRESHOLD = 800;

        protected const KeyCode UP_KEY = KeyCode.UP_ARROW;
        protected const KeyCode DOWN_KEY = KeyCode.DOWN_ARROW;
        protected const KeyCode THROW_KEY = KeyCode.SPACE;

        /// <summary>
        /// Sprites parked at this point stay alive but out of view. The ball, the keyboard and idle
        /// animation frames are moved here instead of being disposed.
        /// </summary>
        private readonly Point OFFSCREEN = SpriteConstants.OffscreenLocation;
        private readonly Point KEYBOARD_LOC = new Point(50.0, 155.0);
        private readonly Point MINUTES_LOC = new Point(54.0, 21.0);
        private readonly Point SECONDS_LOC = new Point(93.0, 21.0);
        private readonly Point PLAYER_SCORE_LOC = new Point(362.0, 24.0);
        private readonly Point OPPONENT_SCORE_LOC = new Point(440.0, 24.0);
        /// <summary>
        /// The ball locations are relative to the container the ball is parented to while someone
        /// holds it, not to the screen.
        /// </summary>
        private readonly Point PLAYER_BALL_LOC = new Point(100.0, 70.0);
        private readonly Point OPPONENT_BALL_LOC = new Point(40.0, 36.0);
        private readonly Point PLAYER_ANIM_REGPOINT = new Point(80.0, 20.0);
        private readonly Point OPPONENT_ANIM_REGPOINT = new Point(20.0, 20.0);
        /// <summary>
        /// IsMatch succeeds when any character of the input is a lowercase letter or a space.
        /// Uppercase letters, digits and arrow keys therefore never reach CHECK_SPELLING_STATE.
        /// </summary>
        private readonly Regex ALPHABET_AND_SPACE = new Regex("[a-z ]");

        #endregion

        #region Data Fields

        private readonly GalacticGoalDatasetData _data;
        private IParticleSystem _starSystem;
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;
        /// <summary>
        /// Non-null while the ball travels under a MoveTo. The ball's MoveCompleted handler and
        /// goal detection in GameTimerHandler clear it. Throw, tap and end-of-game checks read it
        /// to tell whether a shot is in flight.
        /// </summary>
        private WaitEvent _ballMovingEvent;
        /// <summary>
        /// Holds the opponent's current MoveTo and is cleared in OpponentMoveCompleted.
        /// OpponentMovementHandler starts no new move while it is set.
        /// </summary>
        private WaitEvent _opponentMoving;
        private Player _player;
        private Player _opponent;
        private IGraphicalCounter _secondsRemaining;
        private IGraphicalCounter _minutesRemaining;
        private IGraphicalCounter _playerScoreCounter;
        private IGraphicalCounter _opponentScoreCounter;
        private IActivityTimer _tutorialTimer;
        private IActivityTimer _sentenceTimer;
        private IActivityTimer _backgroundTimer;
        private IActivityTimer _opponentTimer;
        private IActivityTimer _secondEventTimer;
        /// <summary>
        /// _playerGoals holds the three answer goals in the sentence phase and is reused in the
        /// match for the goals the player shoots at. _opponentGoals is created only in Game_State
        /// and is null before then.
        /// </summary>
        private Goal[] _opponentGoals;
        private Goal[] _playerGoals;
        private SpellingWord _spellWordCloze;
        private IKeyboardSprite _keyboardSprite;
        private IRectangleSprite _hitbox;
        private IText _clozeSentenceText;
        private AudioSequence _sentenceInstructionSequence;
        private IVideo _introVid;
        private IVideo _feedbackVideo;
        /// <summary>
        /// True while the player holds or is shooting the ball. HandleBallPossession flips it after
        /// each goal, and the opponent logic and the forced-throw logic branch on it.
        /// </summary>
        private bool _playersTurn;
        private bool _playerScored;
        private bool _opponentScored;
        /// <summary>
        /// Makes sure _sentenceTimer is started only once, on the first sentence; later sentences
        /// resume it instead.
        /// </summary>
        private bool _introTimerStarted;
        private bool _earnedTimeBefore;
        private bool _playedTutorial;
        private bool _upButtonPressed;
        private bool _downButtonPressed;
        private bool _shootButtonPressed;
        /// <summary>
        /// Sentence_State runs once per question, and this flag limits the throw-handler
        /// subscriptions to one. Without it, every question would add another handler and a single
        /// throw would launch the ball several times.
        /// </summary>
        private bool _playerMoveCompletedEventHandlerAdded;
        private bool _displayingInterfaceItems;
        private bool _scoredIncorrect;
        private bool _correctLetterPressed;
        private bool _keyboardInitialized;
        private bool _sfxInitialized;
        private bool _tutorialPlayerDefended;
        private bool _tutorialPlayerThrewBall;
        /// <summary>
        /// Set in the tablet tutorial after the first shot, so that any landed ball goes to the
        /// opponent until the player has defended.
        /// </summary>
        private bool _alwaysOpponentTurn;
        private bool _playerMoved;
        private bool _opponentMovedDown;
        private bool _playerBlockedBall;
        private bool _forcedToThrow;
        private char _lastLetterEntered;
        /// <summary>
        /// Divides the ball's flight time after an opponent block. It grows by 0.2 per block up to
        /// 2 and is reset to 1 when possession changes.
        /// </summary>
        private float _opponentBlockBallSpeed;
        /// <summary>
        /// Index of the current sentence and spelling item; both data lists are read at this index.
        /// Progress dots use 2 × index for the word and 2 × index + 1 for the spelling. Reaching 4
        /// ends the question phase.
        /// </summary>
        private int _questionIndex;
        /// <summary>
        /// Counts the opponent's completed moves while it is the opponent's turn;
        /// OpponentMoveCompleted throws once the count reaches a threshold.
        /// </summary>
        private int _opponentBallCounter;
        private int _timeAddedSoFar;
        /// <summary>
        /// Saved by GoToAddTimeState, and by Game_State before the tablet tutorial. Both detours
        /// resume at _lastInteraction + 1.
        /// </summary>
        private int _lastState;
        private int _lastInteraction;
        /// <summary>
        /// Wrong goals hit for the current sentence. A value of 1 leads to INCORRECT_WORD_STATE and
        /// 2 to SECOND_INCORRECT_WORD_STATE; the value also picks Correct or Close for the word's
        /// progress dot.
        /// </summary>
        private int _numIncorrect;
        private int _currentWordIndex;
        private int _numberOfLettersCorrect;
        /// <summary>
        /// Seconds the player has held the ball on their own turn, counted by SecondEvent. Once it
        /// is above 9, GameTimerHandler forces a throw.
        /// </summary>
        private int _playerHoldingBallSeconds;

        #endregion

        #region IAnimations

        private IAnimation _spacemanMovingAnimation;
        private IAnimation _spacemanMovingWithBallAnimation;
        private IAnimation _spacemanThrowBallAnimation1;
        private IAnimation _spacemanThrowBallAnimation2;
        private IAnimation _spacemanBlockAnimation1;
        private IAnimation _spacemanBlockAnimation2;
        private IAnimation _opponentMovingAnimation;
        private IAnimation _opponentMovingWithBallAnimation;
        private IAnimation _opponentThrowBallAnimation1;
        private IAnimation _opponentThrowBallAnimation2;
        private IAnimation _opponentBlockAnimation1;
        private IAnimation _opponentBlockAnimation2;

        #endregion

        #region IGraphics

        private IGraphic _background;
        private IGraphic _starField;
        private IGraphic _ball;
        private IGraphic _sentenceBox;
        private IGraphic _timerBox;
        private IGraphic _redScoreboard;
        private IGraphic _blueScoreboard;
        private IGraphic _timerColon;
        private IGraphic _clickedGoal;
        private IGraphic _selectedGoal;
        private IGraphic _endingScreen;
        private IGraphic _upButtonGraphic;
        private IGraphic _upArrowGraphic;
        private IGraphic _downButtonGraphic;
        private IGraphic _downArrowGraphic;
        private IGraphic _leftButtonGraphic;
        private IGraphic _leftArrowGraphic;
        private IGraphic _rightButtonGraphic;
        private IGraphic _rightArrowGraphic;

        #endregion

        #region Audio

        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct8;
        private IAudio _instruct13;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct21;
        private IAudio _instruct22;
        private IAudio _instruct23;
        private IAudio _instruct24;
        private IAudio _instruct25;
        private IAudio _backgroundAudio;
        private IAudio _sentenceAudio;
        private IAudio _niceJobAudio;
        private IAudio _correctWordAudio;
        private IAudio _correctSentenceAudio;
        private IAudio _wordAlertAudio;
        private IAudio _wordAudio;
        private IAudio _niceTryAudio;
        private IAudio _tryAnotherWordAudio;
        private IAudio _endingAudio;
        private IAudio _endingSfx;
        private IAudio _clickLetsGoAudio;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _crowdCheerSfx;
        private IAudio _crowdBooSfx;
        private IAudio _timeAddedSfx;
        private IAudio _throwSfx;
        private IAudio _blockSfx;
        private IAudio _goalScoreSfx;
        private IAudio _whistleStartSfx;
        private IAudio _gameOverAudio;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the graphic of the first goal flagged IsCorrect, checking goal 0 and then goal
        /// 1, and otherwise falls back to goal 2. After the shuffle in Sentence_State, the correct
        /// goal can be at any index.
        /// </summary>
        protected IGraphic CorrectGoal
        {
            get
            {
                return _playerGoals[0].IsCorrect ? _playerGoals[0].GoalGraphic : _playerGoals[1].IsCorrect ? 
                    _playerGoals[1].GoalGraphic : _playerGoals[2].GoalGraphic;
            }
        }
        /// <summary>
        /// Returns goal 1 if goal 0 is correct, otherwise goal 0. Example: with the correct goal at
        /// index 1, this gives goal 0.
        /// </summary>
        protected IGraphic Distractor1Goal => _playerGoals[0].IsCorrect ? _playerGoals[1].GoalGraphic : _playerGoals[0].GoalGraphic;
        /// <summary>
        /// Returns goal 2 when the correct goal is at 0 or 1, and goal 1 when it is at 2. With
        /// exactly one correct goal, this and Distractor1Goal name different goals; for example,
        /// correct at 1 gives goals 0 and 2.
        /// </summary>
        protected IGraphic Distractor2Goal
        {
            get
            {
                return _playerGoals[0].IsCorrect ? _playerGoals[2].GoalGraphic : _playerGoals[1].IsCorrect ? 
                    _playerGoals[2].GoalGraphic : _playerGoals[1].GoalGraphic;
            }
        }
        /// <summary>
        /// Goal0 to Goal2 expose the opponent's goals and OGoal0 to OGoal2 the player's goals. The
        /// opponent ones can only be read after Game_State has created _opponentGoals.
        /// </summary>
        protected IGraphic Goal0 => _opponentGoals[0].GoalGraphic;
        protected IGraphic Goal1 => _opponentGoals[1].GoalGraphic;
        protected IGraphic Goal2 => _opponentGoals[2].GoalGraphic;
        protected IGraphic OGoal0 => _playerGoals[0].GoalGraphic;
        protected IGraphic OGoal1 => _playerGoals[1].GoalGraphic;
        protected IGraphic OGoal2 => _playerGoals[2].GoalGraphic;

        /// <summary>
        /// Target word of the current sentence; CheckSpelling_State compares typed characters
        /// against this same string, position by position.
        /// </summary>
        protected string CorrectWord => _data.Sentences[_questionIndex].TargetWord;
        protected IRectangleSprite GamePlayer => _player.Container;
        protected IGraphic Ball => _ball;
        protected bool HaveBall => _player.HasBall;
        protected IRectangleSprite Defender => _opponent.Container;
        protected IKeyboardSprite Keyboard => _keyboardSprite;

        /// <summary>
        /// Passes the base value through unchanged. The activity branches on it throughout,
        /// choosing between tap handling and keyboard handling.
        /// </summary>
        public override bool IsTouchScreen => base.IsTouchScreen;

        #endregion

        /// <summary>
        /// Loads the dataset once; every state then reads sentences and spelling blanks from _data
        /// at _questionIndex.
        /// </summary>
        public GalacticGoal(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;

            var dataProvider = new GalacticGoalDataProvider(DynamicDataProvider);
            _data = dataProvider.GetDatasetData(DataSet);
        }

        #region States

        #region Introduction State

        /// <summary>
        /// Loads the shared assets, plays the intro video, lays out the scene, and branches to the
        /// desktop tutorial or the first sentence. Each case is one interaction, and
        /// StateManager.WaitFor holds back the next case until what it is given finishes.
        /// </summary>
        [State(INTRODUCTION_STATE)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Creates the three answer goals and the 10 ms collision timer for sentences.
                    // The timer is created here but not started until Sentence_State.
                    _playerGoals = new Goal[NUMBER_OF_GOALS];

                    _sentenceTimer = InitializeActivityTimer(
                        INTRO_TIMER_MILLISECONDS, SentenceTimerHandler, true);

                    _playersTurn = true;

                    // Loaded only for first-time users. Sentence_State queues it under the same
                    // condition.
                    if (IsFirstTimeEver) 
                        _instruct1 = InitializeAudio("GG_1_mel", AudioType.Instructional);

                    _instruct2 = InitializeAudio("GG_2_mel", AudioType.Instructional);
                    _instruct3 = InitializeAudio("GG_3_mel", AudioType.Instructional);
                    _niceJobAudio = InitializeAudio("GG_12_mel", AudioType.Instructional);
                    _instruct24 = InitializeAudio("GG_24_mel", AudioType.Instructional);

                    _crowdCheerSfx = InitializeAudio("crowdCheering", AudioType.SFX);
                    _crowdBooSfx = InitializeAudio("crowdBoo", AudioType.SFX);
                    _timeAddedSfx = InitializeAudio("setClock", AudioType.SFX);
                    _throwSfx = InitializeAudio("pass", AudioType.SFX);
                    _blockSfx = InitializeAudio("shotBlock", AudioType.SFX);
                    _goalScoreSfx = InitializeAudio("goalScore", AudioType.SFX);

                    _background = InitializeGraphic("background");
                    _starField = InitializeGraphic("starField");

                    _timerBox = InitializeGraphic("timerBox");
                    _timerBox.HighlightSprite = InitializeGraphic("timerBox_hi", _timerBox);

                    _sentenceBox = InitializeGraphic("sentenceBox");
                    _sentenceBox.HighlightSprite = InitializeGraphic("sentenceBoxHi", _sentenceBox);

                    _spacemanMovingAnimation = InitializeAnimation("redTeamMoving");
                    _spacemanMovingWithBallAnimation = InitializeAnimation("redTeamMovingBall");
                    _spacemanThrowBallAnimation1 = InitializeAnimation("redTeamPass1");
                    _spacemanThrowBallAnimation2 = InitializeAnimation("redTeamPass2");
                    _spacemanBlockAnimation1 = InitializeAnimation("redTeamBlock1");
                    _spacemanBlockAnimation2 = InitializeAnimation("redTeamPass2");

                    _timerColon = InitializeGraphic("time_colon");

                    // The clock is two counters drawn from the "time" digit set: minutes starting
                    // at 0, and seconds starting at INITIAL_GAME_SECONDS.
                    _minutesRemaining = InitializeGraphicalCounter("time", MINUTES_LOC, 0, SECOND_INCORRECT_WORD_STATE, 2);
                    _secondsRemaining = InitializeGraphicalCounter("time", SECONDS_LOC, INITIAL_GAME_SECONDS, SECOND_INCORRECT_WORD_STATE, 2);

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        var goal = InitializeGraphic("wordGoal");
                        _playerGoals[i] = new Goal
                        {
                            GoalGraphic = goal,
                            GoalHighlight = InitializeGraphic("word_goal_hi", goal),
                            Phrase = InitializeText("")
                        };
                    }

                    // Two dots per question, one for the word choice and one for the spelling, so
                    // the count is sentences plus spelling items. The download must finish before
                    // Initialize runs in case 4.
                    _progressDots = _progressDotsFactory.Create(_data.Sentences.Count + _data.SpellingGameBlanks.Count, 5);
                    StateManager.WaitFor(_progressDots.Download());

                    _introVid = InitializeVideo("IntroVideoSimple");
                    break;

                // Cases 1 to 3 size the intro video to the full 800×600 screen, wait for it to
                // play to the end, and then dispose it.
                case 1:
                    _introVid.Location = Point.Origin;
                    _introVid.Resize(800, 600, true, false, false);
                    break;

                case 2:
                    StateManager.WaitFor(_introVid.Play());
                    break;

                case 3:
                    _introVid.Dispose();
                    _introVid = null;
                    break;

                case 4:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);

                    // All six player animations share one registration point, so switching
                    // animations inside the container keeps the figure in the same place.
                    _spacemanMovingAnimation.RegPoint = PLAYER_ANIM_REGPOINT;
                    _spacemanMovingWithBallAnimation.RegPoint = PLAYER_ANIM_REGPOINT;
                    _spacemanThrowBallAnimation1.RegPoint = PLAYER_ANIM_REGPOINT;
                    _spacemanThrowBallAnimation2.RegPoint = PLAYER_ANIM_REGPOINT;
                    _spacemanBlockAnimation1.RegPoint = PLAYER_ANIM_REGPOINT;
                    _spacemanBlockAnimation2.RegPoint = PLAYER_ANIM_REGPOINT;

                    // Player puts the animations into a 25×120 container. The container, not the
                    // animation, is what moves and what collisions are tested against.
                    _player = new Player(this, _spacemanMovingAnimation, _spacemanMovingWithBallAnimation, _spacemanThrowBallAnimation1,
                        _spacemanThrowBallAnimation2, _spacemanBlockAnimation1, _spacemanBlockAnimation2);
                    // The ball is created as a child of the player's container, so the player
                    // starts out holding it.
                    _ball = InitializeGraphic("ball", _player.Container);

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].GoalGraphic.HighlightSprite = _playerGoals[i].GoalHighlight;
                        _playerGoals[i].GoalHighlight.Location = Point.Origin;
                        _playerGoals[i].GoalHighlight.Visible = false;

                        _playerGoals[i].Phrase.FontSize = 20;
                        _playerGoals[i].Phrase.FontFamily = FontFamily.Arial;
                        _playerGoals[i].Phrase.TextAlignment = TextAlignment.Center;
                        _playerGoals[i].Phrase.VerticalContentAlignment = VerticalContentAlignment.Center;
                        _playerGoals[i].Phrase.Visible = false;
                        _playerGoals[i].Phrase.ZIndex = TUTORIAL_TABLET_STATE;
                    }

                    _background.ZIndex = -3;
                    _background.Location = Point.Origin;

                    _starField.ZIndex = -2;
                    _starField.RegPoint = new Point(-5.0, 2.0);
                    _starField.Location = Point.Origin;

                    _starSystem = InitializeParticleSystem("Stars");
                    _backgroundAudio = InitializeAudio("background", AudioType.SFX);
                    _starSystem.Location = new Point(500.0, 300.0);
                    _starSystem.ZIndex = -1;

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                        _playerGoals[i].ZIndex = SECOND_INCORRECT_WORD_STATE;

                    _player.ZIndex = 10;
                    _player.Location = new Point(150.0, 318.0);

                    _ball.RegPoint = new Point(15.0, 15.0);
                    _ball.Visible = false;
                    // Clears the in-flight marker whenever a ball move finishes. This lets the
                    // collision handlers return the ball and lets the next throw start.
                    _ball.MoveCompleted += (s, e) =>
                    {
                        _ballMovingEvent = null;
                    };

                    _timerBox.Location = new Point(16.0, 12.0);
                    _timerBox.Visible = false;
                    _timerBox.HighlightSprite.RegPoint = new Point(3.0, 6.0);
                    _timerBox.HighlightSprite.Location = Point.Origin;
                    _timerColon.HighlightEffect = new FillEffect { FillColor = Colors.White };
                    _timerColon.Location = new Point(53.0, 19.5);
                    _timerColon.Visible = false;
                    _minutesRemaining.SetHighlightEffect(new FillEffect { FillColor = Colors.White });
                    _secondsRemaining.SetHighlightEffect(new FillEffect { FillColor = Colors.White });
                    _timerColon.ZIndex = 25;
                    _minutesRemaining.ZIndex = 25;
                    _secondsRemaining.ZIndex = 25;

                    _sentenceBox.HighlightSprite.RegPoint = new Point(7.0, 0.0);
                    _sentenceBox.Location = new Point(124.0, 0.0);
                    _sentenceBox.Visible = false;
                    // The three goals stack in one column at x 526, at y 111, 278 and 444.
                    // Sentence_State sets these again after shuffling, so the position follows the
                    // new order.
                    _playerGoals[0].Location = new Point(526.0, 111.0);
                    _playerGoals[1].Location = new Point(526.0, 278.0);
                    _playerGoals[2].Location = new Point(526.0, 444.0);

                    _questionIndex = 0;
                    // Tapping the sentence box replays the current sentence; _sentenceAudio is
                    // reloaded for every question, so the newest sentence is heard.
                    _sentenceBox.Pressed += (s, e) =>
                        AudioManager.Play(_sentenceAudio);
                    break;

                case 5:
                    AudioManager.PlaySfx(_backgroundAudio, 0.4f, true, false);
                    // Only a first-time desktop user gets the keyboard tutorial. Touch users get
                    // their tutorial later, from Game_State.
                    StateManager.GoToState(IsTouchScreen == false && IsFirstTimeEver == true ? TUTORIAL_DESKTOP_STATE : SENTENCE_STATE);
                    break;

                default:
                    // Interactions past the last case repeat without doing anything, so the state
                    // idles until a handler moves elsewhere.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// On touch screens, arriving at a tapped goal starts the throw animation. The ball is
        /// launched later, when ThrowCompleted fires between the two halves of the throw.
        /// </summary>
        private void PlayerMoveCompleted(object sender, EventArgs args)
        {
            _player.ThrowBall();
        }

        #endregion

        #region States for Tutorial on Desktop

        /// <summary>
        /// Teaches up, down and throw on desktop. Each step flashes a control and plays an
        /// instruction, then repeats a waiting case until TutorialKeyPressed sets the flag for that
        /// step.
        /// </summary>
        [State(TUTORIAL_DESKTOP_STATE)]
        public void TutorialDesktop_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Its handler returns a landed practice ball to the player so another throw is
                    // possible.
                    _tutorialTimer = InitializeActivityTimer(INTRO_TIMER_MILLISECONDS, TutorialDesktopTimerHandler, true);

                    _keyboardSprite = InitializeKeyboard("keyboard_tutorial", "keyboard_button", "keyboard_button_hi",
                        "keyboard_button_hi", "keyboard_spacebar", "keyboard_spacebar_hi", "keyboard_spacebar_hi");
                    _upButtonGraphic = InitializeGraphic("keyboard_button", _keyboardSprite);
                    _upButtonGraphic.HighlightSprite = InitializeGraphic("keyboard_button_hi", _upButtonGraphic);
                    _upArrowGraphic = InitializeGraphic("keyboard_arrow_up", _upButtonGraphic);

                    _downButtonGraphic = InitializeGraphic("keyboard_button", _keyboardSprite);
                    _downButtonGraphic.HighlightSprite = InitializeGraphic("keyboard_button_hi", _downButtonGraphic);
                    _downArrowGraphic = InitializeGraphic("keyboard_arrow_down", _downButtonGraphic);

                    _leftButtonGraphic = InitializeGraphic("keyboard_button", _keyboardSprite);
                    _leftButtonGraphic.HighlightSprite = InitializeGraphic("keyboard_button_hi", _leftButtonGraphic);
                    _leftArrowGraphic = InitializeGraphic("keyboard_arrow_left", _leftButtonGraphic);
                    _rightButtonGraphic = InitializeGraphic("keyboard_button", _keyboardSprite);
                    _rightButtonGraphic.HighlightSprite = InitializeGraphic("keyboard_button_hi", _rightButtonGraphic);
                    _rightArrowGraphic = InitializeGraphic("keyboard_arrow_right", _rightButtonGraphic);

                    _instruct21 = InitializeAudio("GG_21_mel", AudioType.Instructional);
                    _instruct22 = InitializeAudio("GG_22_mel", AudioType.Instructional);
                    _instruct23 = InitializeAudio("GG_23_mel", AudioType.Instructional);
                    _instruct25 = InitializeAudio("GG_25_mel", AudioType.Instructional);
                    break;

                case 1:
                    // The tutorial keyboard and the four arrow buttons are shrunk to 30% at half
                    // opacity, near the top of the screen.
                    _keyboardSprite.LayoutKeys(new Point(0.0, -7.0), 41.0, 10.0, 63.0, 59.0, SMALL_LETTER_FONTSIZE);
                    _upButtonGraphic.Opacity = 0.5;
                    _upButtonGraphic.Location = new Point(635.0, 128.0);
                    _upArrowGraphic.Location = Point.Origin;
                    _upButtonGraphic.ZIndex = 5;
                    _upButtonGraphic.Resize(0.3, true);
                    // Resize(0.3) is followed by scaling the location by 0.3 as well, because the
                    // button sits inside the keyboard. For the up button, (635, 128) becomes
                    // (190.5, 38.4).
                    _upButtonGraphic.Location = _upButtonGraphic.Location.Scale(0.3);
                    _downButtonGraphic.Opacity = 0.5;
                    _downButtonGraphic.Location = new Point(635.0, 187.0);
                    _downArrowGraphic.Location = Point.Origin;
                    _downButtonGraphic.ZIndex = 5;
                    _downButtonGraphic.Resize(0.3, true);
                    _downButtonGraphic.Location = _downButtonGraphic.Location.Scale(0.3);
                    _leftButtonGraphic.Opacity = 0.5;
                    _leftButtonGraphic.Location = new Point(580.0, 187.0);
                    _leftArrowGraphic.Location = Point.Origin;
                    _leftButtonGraphic.ZIndex = 5;
                    _leftButtonGraphic.Resize(0.3, true);
                    _leftButtonGraphic.Location = _leftButtonGraphic.Location.Scale(0.3);
                    _rightButtonGraphic.Opacity = 0.5;
                    _rightButtonGraphic.Location = new Point(690.0, 187.0);
                    _rightArrowGraphic.Location = Point.Origin;
                    _rightButtonGraphic.ZIndex = 5;
                    _rightButtonGraphic.Resize(0.3, true);
                    _rightButtonGraphic.Location = _rightButtonGraphic.Location.Scale(0.3);
                    _keyboardSprite.KeyPressed += TutorialKeyPressed;
                    _keyboardSprite.Scale(0.3);
                    _keyboardSprite.Opacity = 0.5;
                    _keyboardSprite.ZIndex = 5;
                    // Centres the scaled keyboard horizontally on the 800-pixel-wide screen, 20
                    // pixels from the top.
                    _keyboardSprite.Location = new Point(400.0 - _keyboardSprite.Width / 2.0, 20.0);
                    _keyboardSprite.Visible = true;
                    _keyboardSprite.Disable();
                    _keyboardInitialized = true;
                    // The player starts without the ball, so the up and down steps practise
                    // movement only.
                    _player.HasBall = false;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22));
                    _upButtonGraphic.StartFlashing();
                    break;

                case 4:
                    _keyboardSprite.Enable();
                    _keyboardSprite.DisableButtons();
                    _tutorialTimer.Start();
                    _upButtonPressed = false;
                    break;

                case 5:
                    // Repeats until TutorialKeyPressed sets _upButtonPressed; cases 8 and 11 wait
                    // the same way for down and space.
                    if (!_upButtonPressed)
                        StateManager.RepeatInteraction();
                    break;

                case 6:
                    _keyboardSprite.Disable();
                    _upButtonGraphic.StopFlashing();
                    _downButtonGraphic.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
                    break;

                case 7:
                    _keyboardSprite.Enable();
                    _keyboardSprite.DisableButtons();
                    _downButtonPressed = false;
                    break;

                case 8:
                    if (!_downButtonPressed)
                        StateManager.RepeatInteraction();
                    break;

                case 9:
                    // Giving the ball switches the player to the carrying animation, ready for the
                    // throw step.
                    _player.HasBall = true;
                    // This subscription stays for the rest of the activity. That is why
                    // Sentence_State skips adding HandlePlayerThrowBall once _playedTutorial is
                    // set, which keeps it to one launch per throw.
                    _player.ThrowCompleted += HandlePlayerThrowBall;
                    _keyboardSprite.Disable();
                    _downButtonGraphic.StopFlashing();
                    _keyboardSprite.GetKeyButton(KeyCode.SPACE).StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct24));
                    break;

                case 10:
                    _keyboardSprite.Enable();
                    _keyboardSprite.DisableButtons();
                    _shootButtonPressed = false;
                    break;

                case 11:
                    if (!_shootButtonPressed)
                        StateManager.RepeatInteraction();
                    break;

                case 12:
                    _keyboardSprite.GetKeyButton(KeyCode.SPACE).StopFlashing();
                    _keyboardSprite.Disable();
                    break;

                case 13:
                    // Waits until both halves of the throw animation have finished before the
                    // closing instruction.
                    if (_player.IsThrowingBall())
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;

                case 14:
                    _tutorialTimer.Stop();
                    _playedTutorial = true;
                    // Only the tutorial key handler is removed. Sentence_State attaches
                    // PlayerMovementKeyPressed for the real game.
                    _keyboardSprite.KeyPressed -= TutorialKeyPressed;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct25));
                    break;

                case 15:
                    // The keyboard moves offscreen but stays enabled; Sentence_State relies on it
                    // for the movement keys.
                    _keyboardSprite.Location = OFFSCREEN;
                    _keyboardSprite.Enable();

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].GoalGraphic.Unhighlight();
                    }

                    StateManager.GoToState(SENTENCE_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets the flag each tutorial step waits for, then runs the real movement or throw
        /// handler, so practice behaves exactly as the game does.
        /// </summary>
        private void TutorialKeyPressed(object sender, InputArgs args)
        {
            switch (args.LastInput)
            {
                case KeyCode.UP_ARROW:
                    _upButtonPressed = true;
                    HandleUpKeyPress();
                    break;

                case KeyCode.DOWN_ARROW:
                    _downButtonPressed = true;
                    HandleDownKeyPress();
                    break;

                case KeyCode.SPACE:
                    // Space is ignored until an arrow key has been pressed, which keeps the throw
                    // step after the movement steps.
                    if (!(_upButtonPressed || _downButtonPressed))
                        break;
                    HandleThrowBallKeyPress();
                    break;
            }
        }

        #endregion

        #region States for Regular Game Flow

        /// <summary>
        /// Sets up one question: it shows the three candidate phrases in shuffled order, plays the
        /// sentence audio, and starts or resumes the collision timer. The answer is judged in
        /// SentenceTimerHandler when the ball touches a goal.
        /// </summary>
        [State(SENTENCE_STATE)]
        public void Sentence_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // ShowSpaceMan removes the graying that wrong answers on the previous question
                    // left on the goals.
                    ShowSpaceMan();

                    if (!_displayingInterfaceItems)
                    {
                        _timerBox.Visible = true;
                        _timerColon.Visible = true;
                        _minutesRemaining.Visible = true;
                        _secondsRemaining.Visible = true;
                        _sentenceBox.Visible = true;
                        _displayingInterfaceItems = true;
                    }

                    // The touch chain runs: tap a goal, the player walks (WordGoalPressed), the
                    // walk finishes, ThrowBall starts, and ThrowCompleted makes
                    // HandlePlayerThrowBallAtGoal launch the ball at the tapped goal.
                    if (IsTouchScreen == true && _playerMoveCompletedEventHandlerAdded == false)
                    {
                        _player.Container.MoveCompleted += PlayerMoveCompleted;
                        _player.ThrowCompleted += HandlePlayerThrowBallAtGoal;
                        _playerMoveCompletedEventHandlerAdded = true;
                    }

                    // Desktop users who skipped the tutorial get the throw handler here; tutorial
                    // users already have it.
                    if (IsTouchScreen == false && _playedTutorial == false && _playerMoveCompletedEventHandlerAdded == false)
                    {
                        _player.ThrowCompleted += HandlePlayerThrowBall;
                        _playerMoveCompletedEventHandlerAdded = true;
                    }

                    _sentenceBox.Enable();
                    _sentenceBox.Visible = true;

                    // A new text child of the sentence box is created for each question to hold
                    // the sentence with its blank.
                    _clozeSentenceText = InitializeText("", _sentenceBox);
                    _clozeSentenceText.FontSize = 20;
                    _clozeSentenceText.FontFamily = FontFamily.Arial;
                    _clozeSentenceText.TextAlignment = TextAlignment.Center;
                    _clozeSentenceText.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _clozeSentenceText.Width = 526.0;
                    _clozeSentenceText.Height = 67.0;
                    _clozeSentenceText.Location = new Point(20.0, 8.0);

                    _clozeSentenceText.SetText(_data.Sentences[_questionIndex].ClozeSentence.Replace("_", CLOZE));

                    _sentenceBox.Enable();

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].GoalGraphic.Visible = true;
                        _playerGoals[i].Phrase.Width = _playerGoals[i].GoalGraphic.Width;
                        _playerGoals[i].Phrase.Height = _playerGoals[i].GoalGraphic.Height;
                        _playerGoals[i].Phrase.Visible = true;

                        if (IsTouchScreen == true)
                        {
                            _playerGoals[i].GoalGraphic.Pressed += WordGoalPressed;
                            _playerGoals[i].GoalGraphic.Enable();
                        }
                    }

                    // The correct phrase is placed in slot 0 and flagged before shuffling, so from
                    // then on IsCorrect, not position, identifies the answer.
                    _playerGoals[0].Phrase.SetText(_data.Sentences[_questionIndex].Correct);
                    _playerGoals[1].Phrase.SetText(_data.Sentences[_questionIndex].Distractor1);
                    _playerGoals[2].Phrase.SetText(_data.Sentences[_questionIndex].Distractor2);

                    _playerGoals[0].IsCorrect = true;
                    _playerGoals[1].IsCorrect = false;
                    _playerGoals[2].IsCorrect = false;

                    // The shuffle reorders whole Goal objects, each with its graphic, phrase and
                    // flag. The locations set next put the reordered goals at the three fixed
                    // heights.
                    _playerGoals.Shuffle(RandomFactory);

                    _playerGoals[0].Location = new Point(526.0, 111.0);
                    _playerGoals[1].Location = new Point(526.0, 278.0);
                    _playerGoals[2].Location = new Point(526.0, 444.0);

                    _sentenceAudio = InitializeAudio(_data.Sentences[_questionIndex].ClozeSentenceAudio, AudioType.Instructional);
                    
                    NavBar.LegacyShow(false, false);

                    if (!_sfxInitialized)
                    {
                        _correctSfx = InitializeAudio("correct", AudioType.SFX);
                        _incorrectSfx = InitializeAudio("incorrect", AudioType.SFX);
                        _sfxInitialized = true;
                    }

                    // The full keyboard is created only if the desktop tutorial did not already
                    // make one; its layout runs once, in case 1.
                    if (!_keyboardInitialized)
                    {
                        _keyboardSprite = InitializeKeyboard("keyboard", "keyboard_button", "keyboard_button_hi",
                            "keyboard_button_hi", "keyboard_spacebar", "keyboard_spacebar_hi", "keyboard_spacebar_hi");
                    }

                    // Resets the wrong-answer count that chooses the progress dot status and which
                    // incorrect state follows.
                    _numIncorrect = 0;
                    _sentenceInstructionSequence = InitializeAudioSequence();
                    break;

                case 1:
                    // First-time users hear the welcome and goal instructions before the first
                    // sentence, plus the tap instruction on touch screens. Every other case queues
                    // only the sentence.
                    if (IsFirstTimeEver == true)
                    {
                        if (_questionIndex == 0)
                        {
                            _sentenceInstructionSequence.Audios.Add(_instruct1);
                            _sentenceInstructionSequence.Audios.Add(_instruct2);
                            _sentenceInstructionSequence.Audios.Add(_sentenceAudio);

                            if (IsTouchScreen == true)
                            {
                                _sentenceInstructionSequence.Audios.Add(_instruct3);
                            }
                        }
                        else
                        {
                            _sentenceInstructionSequence.Audios.Add(_sentenceAudio);
                        }
                    }
                    else
                    {
                        _sentenceInstructionSequence.Audios.Add(_sentenceAudio);
                    }

                    if (!_keyboardInitialized)
                    {
                        _keyboardSprite.LayoutKeys(new Point(0.0, -7.0), 41.0, 10.0, 63.0, 59.0, SMALL_LETTER_FONTSIZE);
                        _keyboardSprite.ZIndex = 5;
                        _keyboardSprite.Location = OFFSCREEN;
                        _keyboardSprite.Visible = true;
                        _keyboardSprite.Enable();
                        _keyboardInitialized = true;
                    }
                    break;

                case 2:
                    // This is not waited on, so the player can act while the sequence is still
                    // playing. On desktop, the last-instruction replay also adds the throw hint.
                    AudioManager.PlayInstruction(_sentenceInstructionSequence);

                    if (IsTouchScreen == true)
                    {
                        AudioManager.SetLastInstruction(_instruct2);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(new AudioSequence(_instruct24, _instruct2));
                    }
                    break;

                case 3:
                    GiveBallBackToPlayer();
                    break;

                case 4:
                    // Started on the first question, and resumed on later ones after the
                    // word-result states paused it.
                    if (!_introTimerStarted)
                    {
                        _sentenceTimer.Start();
                        _introTimerStarted = true;
                    }
                    else if (!_sentenceTimer.IsPlaying)
                    {
                        _sentenceTimer.Resume();
                    }
                    break;

                case 5:
                    // Movement keys are attached for each question and removed in
                    // CorrectWord_State or ForceCorrect_State, so only one subscription is active
                    // at a time.
                    if (IsTouchScreen == false)
                    {
                        _keyboardSprite.KeyPressed += PlayerMovementKeyPressed;
                        _keyboardSprite.Enable();
                    }

                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Ignores taps while a ball is in flight, on the opponent's turn, or mid-throw. The walk
        /// targets 40 pixels below the tapped goal's top. Its duration comes from the distance
        /// between the player's centre and the tap: for 150 pixels, 10 × 150 / 6 = 250.
        /// </summary>
        private void WordGoalPressed(object s, PressEventArgs e)
        {
            if (_ballMovingEvent != null || !_playersTurn ||
                _player.IsThrowingBall())
            {
                return;
            }

            _clickedGoal = s as IGraphic;
            _player.Container.MoveTo(new Point(_player.Container.X, _clickedGoal.Y + 40), 10 * (float)Math.Abs(_player.Container.Y + (_player.Container.Height / 2.0) - e.Point.Y) / PLAYER_SPEED, EaseType.None);

            // All goals are disabled after a choice, so one tap gives one throw. The incorrect
            // states enable the ungrayed goals again.
            for (int i = 0; i < NUMBER_OF_GOALS; i++)
            {
                _playerGoals[i].GoalGraphic.Disable();
            }
        }

        /// <summary>
        /// Adds SECONDS_TO_ADD seconds to the clock one second at a time, each with a sound. It
        /// then returns to the interaction after the one that called GoToAddTimeState.
        /// </summary>
        [State(ADD_TIME_STATE)]
        public void AddTime_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _timeAddedSoFar = 0;

                    if (_instruct4 == null)
                    {
                        _instruct4 = InitializeAudio("GG_4_mel", AudioType.Instructional);
                    }
                    break;

                case 1:
                    // The explanation of earned time plays only the first time time is earned.
                    if (!_earnedTimeBefore)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct4));
                        _earnedTimeBefore = true;
                    }
                    _timerBox.Highlight();
                    _timerColon.Highlight();
                    _minutesRemaining.Highlight();
                    _secondsRemaining.Highlight();
                    break;

                case 2:
                    // Seconds carry into minutes at 60, so 0:59 plus one becomes 1:00.
                    _secondsRemaining.Number += 1;
                    if (_secondsRemaining.Number >= 60)
                    {
                        _secondsRemaining.Number = 0;
                        _minutesRemaining.Number += 1;
                    }
                    StateManager.WaitFor(AudioManager.Play(_timeAddedSfx));
                    _timeAddedSoFar++;
                    // Reapplies the white fill and highlight so the digits that just changed show
                    // highlighted.
                    _minutesRemaining.SetHighlightEffect(new FillEffect { FillColor = Colors.White });
                    _secondsRemaining.SetHighlightEffect(new FillEffect { FillColor = Colors.White });
                    _minutesRemaining.Highlight();
                    _secondsRemaining.Highlight();
                    break;

                case 3:
                    // Loops back to the add-one-second case until five seconds have been added;
                    // _timeAddedSoFar was reset in case 0.
                    if (_timeAddedSoFar < SECONDS_TO_ADD)
                    {
                        StateManager.GoToInteraction(ADD_MORE_SECONDS_INTERACTION);
                    }
                    break;

                case 4:
                    _timerBox.Unhighlight();
                    _timerColon.Unhighlight();
                    _minutesRemaining.Unhighlight();
                    _secondsRemaining.Unhighlight();
                    // Example: when called from CorrectWord_State case 4, this resumes
                    // CorrectWord_State at case 5.
                    StateManager.GoToState(_lastState, _lastInteraction + 1);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reached when the ball first hits the correct goal with no earlier miss. It scores the
        /// dot, shows the full sentence with the answer in bold, adds time, and moves on to
        /// spelling.
        /// </summary>
        [State(CORRECT_WORD_STATE)]
        public void CorrectWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _ball.Location = OFFSCREEN;
                    _ball.Visible = false;
                    DisableUserInput();

                    if (!IsTouchScreen)
                        _keyboardSprite.Disable();

                    // Pausing the sentence timer stops collision checks while feedback plays, so
                    // the same hit is not judged again.
                    _sentenceTimer.Pause();
                    _instruct4 = InitializeAudio("GG_4_mel", AudioType.Instructional);
                    _correctSentenceAudio = InitializeAudio(_data.Sentences[_questionIndex].FullSentenceAudio, AudioType.Instructional);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_correctSfx));

                    // Dot 2 × index records the word choice; for example, question index 1 uses
                    // dot 2.
                    if (_numIncorrect == 0) _progressDots.SetStatus(ProgressStatus.Correct, _questionIndex * 2);
                    else if (_numIncorrect == 1) _progressDots.SetStatus(ProgressStatus.Close, _questionIndex * 2);

                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_crowdCheerSfx));
                    break;

                case 3:
                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].Unhighlight();
                    }

                    _clozeSentenceText.SetText(_data.Sentences[_questionIndex].FullSentence);

                    // Passes the position of the first underscore in the blank sentence, so that
                    // when the phrase occurs more than once, the occurrence bolded is chosen
                    // relative to where the blank was.
                    var wordBlankStart = _data.Sentences[_questionIndex].ClozeSentence.IndexOf("_", StringComparison.Ordinal);
                    var instanceOfWord = _data.Sentences[_questionIndex].FullSentence.WholeWordInstanceNum(_data.Sentences[_questionIndex].Correct, wordBlankStart);
                    _clozeSentenceText.BoldText(_data.Sentences[_questionIndex].Correct, instanceOfWord, whiteBoldText: true, wholeWordOnly: true);
                    StateManager.WaitFor(AudioManager.Play(_correctSentenceAudio));
                    break;

                case 4:
                    // Detours through AddTime_State, which comes back to case 5.
                    GoToAddTimeState();
                    break;

                case 5:
                    if (!IsTouchScreen)
                        _keyboardSprite.KeyPressed -= PlayerMovementKeyPressed;

                    StateManager.GoToState(SPELLING_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Records the caller's state and interaction so that AddTime_State resumes right after
        /// them. It must therefore be called from inside a state case.
        /// </summary>
        private void GoToAddTimeState()
        {
            _lastState = StateManager.State;
            _lastInteraction = StateManager.Interaction;
            StateManager.GoToState(ADD_TIME_STATE);
        }

        /// <summary>
        /// Handles the first wrong goal, which SentenceTimerHandler has already grayed. It marks
        /// the dot Wrong, plays the boo and a reminder video, then gives the ball back with the
        /// remaining goals enabled.
        /// </summary>
        [State(INCORRECT_WORD_STATE)]
        public void IncorrectWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _ball.Location = OFFSCREEN;
                    _ball.Visible = false;
                    DisableUserInput();
                    if (!IsTouchScreen)
                        _keyboardSprite.Disable();
                    _sentenceTimer.Pause();
                    _feedbackVideo = InitializeVideo(_data.Sentences[_questionIndex].ReminderVideo);
                    _wordAlertAudio = InitializeAudio("GG_16_mel", AudioType.Instructional);
                    _correctSentenceAudio = InitializeAudio(_data.Sentences[_questionIndex].FullSentenceAudio, AudioType.Instructional);

                    for (var i = 0; i < NUMBER_OF_GOALS; ++i)
                        _playerGoals[i].Unhighlight();

                    // Sends the eventual correct hit to ForceCorrect_State, which skips the time
                    // bonus; Spelling_State clears the flag.
                    _scoredIncorrect = true;
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    _progressDots.SetStatus(ProgressStatus.Wrong, _questionIndex * 2);
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_crowdBooSfx));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_wordAlertAudio));
                    break;

                case 4:
                    // Stops all audio, including the looping background, before the video; case 9
                    // starts the background again.
                    AudioManager.InterruptAllAudio();
                    break;

                case 5:
                    _feedbackVideo.ZIndex = 100;
                    _feedbackVideo.Resize(800, 600);
                    _feedbackVideo.Location = Point.Origin;
                    StateManager.WaitFor(_feedbackVideo.Play());
                    break;

                case 6:
                    _feedbackVideo.Dispose();
                    _feedbackVideo = null;
                    break;

                case 7:
                    // The grayed wrong goal stays disabled, and only the other goals accept taps.
                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        if (!_playerGoals[i].GoalGraphic.IsGrayed)
                        {
                            _playerGoals[i].GoalGraphic.Enable();
                        }
                    }
                    break;

                case 8:
                    GiveBallBackToPlayer();
                    break;

                case 9:
                    AudioManager.SetLastInstruction(_instruct2);
                    _sentenceTimer.Resume();

                    if (IsTouchScreen == false)
                    {
                        _keyboardSprite.Enable();
                    }

                    EnableUserInput(15000);
                    AudioManager.PlaySfx(_backgroundAudio, 0.4f, true, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles the second wrong goal. It announces the target word while
        /// AudioManager_AudioStarted flashes the correct goal, then returns the ball. Only the
        /// correct goal is left ungrayed.
        /// </summary>
        [State(SECOND_INCORRECT_WORD_STATE)]
        public void SecondIncorrectWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    if (!IsTouchScreen)
                        _keyboardSprite.Disable();

                    _sentenceTimer.Pause();
                    _instruct15 = InitializeAudio("GG_15_mel", AudioType.Instructional);
                    _correctWordAudio = InitializeAudio(_data.Sentences[_questionIndex].TargetWordAudio, AudioType.Instructional);

                    for (var i = 0; i < NUMBER_OF_GOALS; ++i)
                        _playerGoals[i].Unhighlight();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_crowdBooSfx));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_correctWordAudio, _instruct15)));
                    break;

                case 4:
                    GiveBallBackToPlayer();

                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        if (!_playerGoals[i].GoalGraphic.IsGrayed)
                        {
                            _playerGoals[i].GoalGraphic.Enable();
                        }
                    }
                    AudioManager.SetLastInstruction(_instruct2);
                    _sentenceTimer.Resume();

                    if (!IsTouchScreen)
                        _keyboardSprite.Enable();

                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a correct hit after an earlier miss. It follows CorrectWord_State without the
        /// time bonus and uses the _correctSentenceAudio loaded in IncorrectWord_State.
        /// </summary>
        [State(FORCE_CORRECT_WORD_STATE)]
        public void ForceCorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _sentenceTimer.Pause();
                    if (!IsTouchScreen)
                        _keyboardSprite.Disable();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_correctSfx));

                    if (_numIncorrect == 0) _progressDots.SetStatus(ProgressStatus.Correct, _questionIndex * 2);
                    else if (_numIncorrect == 1) _progressDots.SetStatus(ProgressStatus.Close, _questionIndex * 2);

                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_crowdCheerSfx));
                    break;

                case 3:
                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].Unhighlight();
                    }

                    _clozeSentenceText.SetText(_data.Sentences[_questionIndex].FullSentence);

                    var wordBlankStart = _data.Sentences[_questionIndex].ClozeSentence.IndexOf("_", StringComparison.Ordinal);
                    var instanceOfWord = _data.Sentences[_questionIndex].FullSentence.WholeWordInstanceNum(_data.Sentences[_questionIndex].Correct, wordBlankStart);
                    _clozeSentenceText.BoldText(_data.Sentences[_questionIndex].Correct, instanceOfWord, whiteBoldText: true, wholeWordOnly: true);
                    StateManager.WaitFor(AudioManager.Play(_correctSentenceAudio));
                    break;

                case 4:
                    if (!IsTouchScreen)
                        _keyboardSprite.KeyPressed -= PlayerMovementKeyPressed;

                    StateManager.GoToState(SPELLING_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Switches to spelling. It hides the player and goals, builds a SpellingWord from the
        /// blank pattern, shows the keyboard on touch screens and flashes the first underscore.
        /// Each accepted key goes through KeyPressed into CheckSpelling_State.
        /// </summary>
        [State(SPELLING_STATE)]
        public void Spelling_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _ball.Location = OFFSCREEN;
                    _ball.Visible = false;
                    DisableUserInput();
                    _sentenceBox.Disable();
                    _scoredIncorrect = false;
                    _clozeSentenceText.Visible = false;
                    _instruct5 = InitializeAudio("GG_5_mel", AudioType.Instructional);
                    _wordAudio = InitializeAudio(_data.Sentences[_questionIndex].TargetWordAudio, AudioType.Instructional);
                    // Built from SpellingGameBlanks at the same index as the sentence, so both
                    // lists need an entry for every question.
                    _spellWordCloze = new SpellingWord(this, _data.SpellingGameBlanks[_questionIndex]);
                    _currentWordIndex = 0;
                    _numberOfLettersCorrect = 0;
                    HideSpaceMan();
                    // Both handlers are removed again in GoToNextQuestion.
                    _keyboardSprite.KeyPressBegan += KeyPressBegan;
                    _keyboardSprite.KeyPressed += KeyPressed;
                    break;

                case 1:
                    _spellWordCloze.SetupWord();
                    // Centres the word on a point 282.5 pixels right of the sentence box's left
                    // edge. Width uses the current scale, and ScaleWordClozeToFitBox rescales and
                    // re-centres long words.
                    _spellWordCloze.Location = new Point(_sentenceBox.ScreenX + 282.5 -
                        _spellWordCloze.Width / 2, 5.0);
                    ScaleWordClozeToFitBox();
                    _keyboardSprite.Scale(1.0);
                    _keyboardSprite.Opacity = 1.0;
                    _keyboardSprite.ZIndex = 20;

                    // On desktop the keyboard is enabled but kept offscreen; on touch screens it
                    // appears at KEYBOARD_LOC.
                    if (!IsTouchScreen)
                    {
                        _keyboardSprite.Location = OFFSCREEN;
                    }
                    else
                    {
                        _keyboardSprite.Location = KEYBOARD_LOC;
                    }
                    _keyboardSprite.Visible = true;
                    _keyboardSprite.Enable();
                    _spellWordCloze.Visible = true;
                    break;

                case 2:
                    AudioManager.PlayInstruction(new AudioSequence(_instruct5, _wordAudio));
                    break;

                case 3:
                    _spellWordCloze.Letters[_currentWordIndex].Underscore.StartFlashing();
                    break;

                case 4:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Cuts off any instruction still playing as soon as a key goes down.
        /// </summary>
        private void KeyPressBegan(object sender, InputArgs args)
        {
            AudioManager.InterruptAudio();
        }

        /// <summary>
        /// Clears the correct-letter flag before CheckSpelling_State runs. It stores the character
        /// and enters that state only for input the regex accepts.
        /// </summary>
        private void KeyPressed(object sender, InputArgs args)
        {
            _correctLetterPressed = false;

            if (ALPHABET_AND_SPACE.IsMatch(args.InputText))
            {
                _lastLetterEntered = args.LastInputChar;
                StateManager.GoToState(CHECK_SPELLING_STATE);
            }
        }

        /// <summary>
        /// Shows every goal and phrase and removes the graying left by wrong answers. Game_State
        /// also calls it, when the phrases are null.
        /// </summary>
        private void ShowSpaceMan()
        {
            for(int i = 0; i < NUMBER_OF_GOALS; ++i)
            {
                _playerGoals[i].GoalGraphic.Visible = true;
                if (_playerGoals[i].Phrase != null)
                {
                    if (_playerGoals[i].Phrase.IsGrayed)
                        _playerGoals[i].Phrase.Ungray();
                    _playerGoals[i].Phrase.Visible = true;
                }
                if (_playerGoals[i].GoalGraphic.IsGrayed)
                    _playerGoals[i].GoalGraphic.Ungray();
                _player.Container.Visible = true;
            }
        }

        /// <summary>
        /// Hides the player and goals for the spelling screen; ShowSpaceMan brings them back for
        /// the next sentence.
        /// </summary>
        private void HideSpaceMan()
        {
            _player.Container.Visible = false;

            for (int i = 0; i < NUMBER_OF_GOALS; ++i)
            {
                _playerGoals[i].GoalGraphic.Visible = false;
                if (_playerGoals[i].Phrase != null)
                {
                    _playerGoals[i].Phrase.Visible = false;
                }
            }
        }

        private void DisableSpaceMan()
        {
            _player.Container.Disable();
        }

        /// <summary>
        /// Words over 10 characters shrink by 10 / length and shift. For 13 characters: offset 3,
        /// scale 10/13 ≈ 0.77, x moved right by 3 and y set to 5 + 3 × 3 = 14. Scale must run
        /// before Location, because Width reads the new scale.
        /// </summary>
        private void ScaleWordClozeToFitBox()
        {
            if (_data.SpellingGameBlanks[_questionIndex].Length > 10)
            {
                int offset = _data.SpellingGameBlanks[_questionIndex].Length - 10;
                _spellWordCloze.Scale(10.0/(double)_data.SpellingGameBlanks[_questionIndex].Length);
                _spellWordCloze.Location = new Point(_sentenceBox.ScreenX + 282.5 -
                    _spellWordCloze.Width / 2 + offset, 5.0 + (3 * offset));
            }
        }

        /// <summary>
        /// Judges one typed character against the target word at _currentWordIndex. A right letter
        /// is written in black and counted. A wrong one shows in orange and is then replaced by the
        /// right letter, so each position gets one attempt. Once all positions are filled, the
        /// result state is chosen.
        /// </summary>
        [State(CHECK_SPELLING_STATE)]
        public void CheckSpelling_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _numIncorrect = 0;

                    if (NotFinishedSpellingWord())
                    {
                        _spellWordCloze.Letters[_currentWordIndex].Underscore.StopFlashing();

                        // Example with "cat": typing c at index 0 writes c in black and moves to
                        // index 1.
                        if (_lastLetterEntered == _data.Sentences[_questionIndex].TargetWord[_currentWordIndex])
                        {
                            AudioManager.PlaySfx(_correctSfx, 0.5f);
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetText(_lastLetterEntered + "");
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetColor(Colors.Black);
                            _currentWordIndex++;
                            _numberOfLettersCorrect++;
                            _correctLetterPressed = true;
                        }
                        else
                        {
                            // The keyboard is disabled while the error sound plays, so a second
                            // key cannot land on the same position; case 2 enables it again.
                            _keyboardSprite.Disable();
                            StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetText(_lastLetterEntered + "");
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetColor(Colors.Orange);
                        }
                    }
                    break;

                // After a wrong key, the right letter is filled in and the index advances without
                // counting it. With "cat", typing x at index 1 shows x in orange and then a in
                // black.
                case 1:
                    if (NotFinishedSpellingWord())
                    {
                        if (!_correctLetterPressed)
                        {
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetText(_data.Sentences[_questionIndex].TargetWord[_currentWordIndex] + "");
                            _spellWordCloze.Letters[_currentWordIndex].ClozeLetter.SetColor(Colors.Black);
                            _currentWordIndex++;
                        }
                    }
                    break;

                case 2:
                    _keyboardSprite.Enable();

                    if (NotFinishedSpellingWord())
                    {
                        _spellWordCloze.Letters[_currentWordIndex].Underscore.StartFlashing();
                    }
                    break;

                // Once every position is filled, an all-correct word goes to CorrectSpelling_State
                // and anything else to IncorrectSpelling_State. For "cat" typed c, x, t, that is 2
                // of 3, so incorrect. While letters remain, the state idles in its default case
                // until the next key enters it again.
                case 3:
                    if (_currentWordIndex == _data.Sentences[_questionIndex].TargetWord.Length)
                    {
                        StateManager.GoToState(_numberOfLettersCorrect ==
                            _data.Sentences[_questionIndex].TargetWord.Length ? CORRECT_SPELLING_STATE : INCORRECT_SPELLING_STATE);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// True while positions remain to be filled; it guards every index into Letters.
        /// </summary>
        private bool NotFinishedSpellingWord()
        {
            return _currentWordIndex < _spellWordCloze.Letters.Length;
        }

        /// <summary>
        /// Marks the spelling dot (2 × index + 1), praises, adds five seconds through
        /// AddTime_State, which returns to case 3, and then moves on.
        /// </summary>
        [State(CORRECT_SPELLING_STATE)]
        public void CorrectSpelling_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_numIncorrect == 0) _progressDots.SetStatus(ProgressStatus.Correct, (_questionIndex * 2) + 1);
                    else if (_numIncorrect == 1) _progressDots.SetStatus(ProgressStatus.Close, (_questionIndex * 2) + 1);

                    _keyboardSprite.Disable();
                    StateManager.WaitFor(AudioManager.Play(_crowdCheerSfx));
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_wordAudio, _niceJobAudio)));
                    break;

                case 2:
                    GoToAddTimeState();
                    break;

                case 3:
                    GoToNextQuestion();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Advances to the next question and takes down the spelling screen. After index 3, that is
        /// four questions, the match begins; otherwise the next sentence is shown.
        /// </summary>
        private void GoToNextQuestion()
        {
            _questionIndex++;
            _spellWordCloze.Dispose();
            _spellWordCloze = null;
            _keyboardSprite.KeyPressBegan -= KeyPressBegan;
            _keyboardSprite.KeyPressed -= KeyPressed;
            _keyboardSprite.Visible = false;
            _keyboardSprite.Disable();

            StateManager.GoToState(_questionIndex > 3 ? GAME_STATE : SENTENCE_STATE);
        }

        /// <summary>
        /// Marks the spelling dot Wrong and moves on without a retry. The closing line differs on
        /// the last question, index 3.
        /// </summary>
        [State(INCORRECT_SPELLING_STATE)]
        public void IncorrectSpelling_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _tryAnotherWordAudio = InitializeAudio("GG_19_mel", AudioType.Instructional);
                    _niceTryAudio = InitializeAudio("GG_20_mel", AudioType.Instructional);
                    _progressDots.SetStatus(ProgressStatus.Wrong, (_questionIndex * 2) + 1);
                    _keyboardSprite.Disable();
                    break;

                case 1:
                    StateManager.WaitFor(Delay(250));
                    break;

                case 2:
                    StateManager.WaitFor(_questionIndex == 3 ?
                        AudioManager.Play(_niceTryAudio) : AudioManager.Play(_tryAnotherWordAudio));
                    break;

                case 3:
                    GoToNextQuestion();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Tablet tutorial for the match, entered from Game_State case 3 on first use. The player
        /// shoots, the ball goes to the opponent, and then the player must tap to move and defend
        /// before returning to Game_State.
        /// </summary>
        [State(TUTORIAL_TABLET_STATE)]
        public void TutorialTablet_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _tutorialTimer = InitializeActivityTimer(INTRO_TIMER_MILLISECONDS, TutorialTabletTimerHandler, true);
                    _instruct8 = InitializeAudio("GG_8_mel", AudioType.Instructional);
                    _instruct14 = InitializeAudio("GG_14_mel", AudioType.Instructional);
                    _instruct21 = InitializeAudio("GG_21_mel", AudioType.Instructional);
                    _instruct25 = InitializeAudio("GG_25_mel", AudioType.Instructional);
                    break;

                case 1:
                    _playersTurn = true;
                    GiveBallBackToPlayer();
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
                    break;

                case 3:
                    _tutorialTimer.Start();
                    // The opponent timer is started here, which is why Game_State resumes it
                    // instead of starting it on this path.
                    _opponentTimer.Start();
                    EnableUserInput(15000);

                    if (IsTouchScreen == true)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8));
                    }
                    break;

                case 4:
                    // Waits until a shot has landed (TutorialTabletTimerHandler sets the flag) and
                    // the ball has stopped.
                    if (!_tutorialPlayerThrewBall || _ballMovingEvent != null)
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;

                case 5:
                    for (int i = 0; i < NUMBER_OF_GOALS; i++)
                    {
                        _playerGoals[i].GoalGraphic.Unhighlight();
                    }
                    _tutorialTimer.Pause();
                    DisableUserInput();

                    if (IsTouchScreen == true)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
                    }
                    break;

                case 6:
                    _tutorialTimer.Resume();
                    EnableUserInput(15000);
                    // From here on, every landed ball goes to the opponent until the player
                    // defends.
                    _alwaysOpponentTurn = true;
                    break;

                case TUTORIAL_PLAYER_DEFEND_INTERACTION:
                    // Waits for a tap made at or after this interaction (HitBoxPressed sets the
                    // flag), a ball at rest, and the opponent no longer holding the ball.
                    if (!_tutorialPlayerDefended || _ballMovingEvent != null || _opponent.HasBall)
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;

                // If the opponent still has the ball, it throws, and the turn, hold counter and
                // forced-throw flag pass to the player.
                case 8:
                    if (_opponent.HasBall)
                    {
                        _opponent.HasBall = false;
                        _opponent.ThrowBall();
                        _playersTurn = true;
                        _playerHoldingBallSeconds = 0;
                        _forcedToThrow = false;
                    }
                    break;

                case 9:
                    _opponentTimer.Pause();
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct25));
                    break;

                case 10:
                    _tutorialTimer.Stop();
                    // Returns to Game_State at the interaction after the one that entered the
                    // tutorial.
                    StateManager.GoToState(_lastState, _lastInteraction + 1);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State for Game

        /// <summary>
        /// Turns the question screen into the match. It disposes the sentence UI and builds the
        /// opponent, its goals, the scoreboards and three timers, then loops until the clock
        /// reaches 0:00. The time on the clock is whatever the questions earned.
        /// </summary>
        [State(GAME_STATE)]
        public void Game_State()
        {
            switch (StateManager.Interaction)
            {
                // The sentence UI is disposed. The Goal objects in _playerGoals are kept and given
                // new graphics below.
                case 0:
                    DisableUserInput();
                    _sentenceTimer.Stop();
                    _sentenceBox.Dispose();
                    _playerGoals[0].Phrase.Dispose();
                    _playerGoals[1].Phrase.Dispose();
                    _playerGoals[2].Phrase.Dispose();
                    _playerGoals[0].GoalGraphic.Dispose();
                    _playerGoals[1].GoalGraphic.Dispose();
                    _playerGoals[2].GoalGraphic.Dispose();
                    _playerGoals[0].GoalHighlight.Dispose();
                    _playerGoals[1].GoalHighlight.Dispose();
                    _playerGoals[2].GoalHighlight.Dispose();
                    _opponentBlockBallSpeed = 1f;

                    // On low memory, the red team frames are reused, tinted through their
                    // highlight effect here and flipped in case 1, instead of loading the blue
                    // team.
                    if (Application.SystemMemorySize > 0 && Application.SystemMemorySize < LOW_MEMORY_THRESHOLD)
                    {
                        _opponentMovingAnimation = InitializeAnimation("redTeamMoving");
                        _opponentMovingWithBallAnimation = InitializeAnimation("redTeamMovingBall");
                        _opponentThrowBallAnimation1 = InitializeAnimation("redTeamPass1");
                        _opponentThrowBallAnimation2 = InitializeAnimation("redTeamPass2");
                        _opponentBlockAnimation1 = InitializeAnimation("redTeamBlock1");
                        _opponentBlockAnimation2 = InitializeAnimation("redTeamPass2");

                        _opponentMovingAnimation.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };
                        _opponentMovingWithBallAnimation.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };
                        _opponentThrowBallAnimation1.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };
                        _opponentThrowBallAnimation2.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };
                        _opponentBlockAnimation1.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };
                        _opponentBlockAnimation2.HighlightEffect = new HSVEffect { HueShift = LOW_MEMORY_HUE_SHIFT_VALUE };

                        _opponentMovingAnimation.Highlight();
                        _opponentMovingWithBallAnimation.Highlight();
                        _opponentThrowBallAnimation1.Highlight();
                        _opponentThrowBallAnimation2.Highlight();
                        _opponentBlockAnimation1.Highlight();
                        _opponentBlockAnimation2.Highlight();
                    }
                    else
                    {
                        _opponentMovingAnimation = InitializeAnimation("blueTeamMoving");
                        _opponentMovingWithBallAnimation = InitializeAnimation("blueTeamMovingBall");
                        _opponentThrowBallAnimation1 = InitializeAnimation("blueTeamPass1");
                        _opponentThrowBallAnimation2 = InitializeAnimation("blueTeamPass2");
                        _opponentBlockAnimation1 = InitializeAnimation("blueTeamBlock1");
                        _opponentBlockAnimation2 = InitializeAnimation("blueTeamPass2");
                    }

                    _keyboardSprite.Location = OFFSCREEN;
                    _keyboardSprite.Visible = true;
                    _keyboardSprite.KeyPressed += PlayerMovementKeyPressed;
                    _hitbox = InitializeRectangleSprite();
                    _hitbox.Width = 680.0;
                    _hitbox.Height = 500.0;
                    _opponentGoals = new Goal[NUMBER_OF_GOALS];

                    _opponentTimer = InitializeActivityTimer(OPPONENT_MOVEMENT_TIMER_MILLISECONDS, OpponentMovementHandler, true);
                    _backgroundTimer = InitializeActivityTimer(GAME_TIMER_MILLISECONDS, GameTimerHandler, true);

                    // The player's goals (good_goal) sit on the right at x 700 and the opponent's
                    // (bad_goal) on the left at x 16. The player scores by hitting the right-hand
                    // column.
                    for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                    {
                        var badGoal = InitializeGraphic("bad_goal");
                        var goodGoal = InitializeGraphic("good_goal");
                        _playerGoals[i].GoalGraphic = goodGoal;
                        _playerGoals[i].GoalHighlight = InitializeGraphic("good_goal_hi", goodGoal);
                        _playerGoals[i].GoalGraphic.HighlightSprite = _playerGoals[i].GoalHighlight;
                        _opponentGoals[i] = new Goal
                        {
                            GoalGraphic = badGoal,
                            GoalHighlight = InitializeGraphic("bad_goal_hi", badGoal),
                            Phrase = null
                        };
                        _opponentGoals[i].ZIndex = 8;

                        _opponentGoals[i].GoalGraphic.HighlightSprite = _opponentGoals[i].GoalHighlight;
                        _opponentGoals[i].GoalHighlight.Location = Point.Origin;
                        _opponentGoals[i].GoalHighlight.Visible = false;

                        _playerGoals[i].ZIndex = 8;
                        _playerGoals[i].GoalHighlight.Location = Point.Origin;
                        _playerGoals[i].GoalHighlight.Visible = false;

                        if (IsTouchScreen == true)
                        {
                            _playerGoals[i].GoalGraphic.Pressed += PlayerGoalPressed;
                            _playerGoals[i].GoalGraphic.Enable();
                        }

                        // Phrase is cleared so the Goal.Location setter no longer moves the
                        // disposed text.
                        _playerGoals[i].Phrase = null;
                    }

                    _redScoreboard = InitializeGraphic("redScoreboard");
                    _blueScoreboard = InitializeGraphic("blueScoreboard");

                    _playerScoreCounter = InitializeGraphicalCounter("good_score", PLAYER_SCORE_LOC, 0, SECOND_INCORRECT_WORD_STATE, 0);
                    _playerScoreCounter.ZIndex = 25;
                    _opponentScoreCounter = InitializeGraphicalCounter("bad_score", OPPONENT_SCORE_LOC, 0, SECOND_INCORRECT_WORD_STATE, 0);
                    _opponentScoreCounter.ZIndex = 25;

                    _whistleStartSfx = InitializeAudio("whistleStart", AudioType.SFX);
                    _gameOverAudio = InitializeAudio("gameOver", AudioType.SFX);
                    _instruct13 = InitializeAudio("GG_13_mel", AudioType.Instructional);

                    // Ticks once per second to run down the clock and count how long the player
                    // holds the ball.
                    _secondEventTimer = InitializeActivityTimer(COUNTDOWN_TIMER_MILLISECONDS, SecondEvent, true);
                    break;

                case 1:
                    _opponentMovingAnimation.RegPoint = OPPONENT_ANIM_REGPOINT;
                    _opponentMovingWithBallAnimation.RegPoint = OPPONENT_ANIM_REGPOINT;
                    _opponentThrowBallAnimation1.RegPoint = OPPONENT_ANIM_REGPOINT;
                    _opponentThrowBallAnimation2.RegPoint = OPPONENT_ANIM_REGPOINT;
                    _opponentBlockAnimation1.RegPoint = OPPONENT_ANIM_REGPOINT;
                    _opponentBlockAnimation2.RegPoint = OPPONENT_ANIM_REGPOINT;

                    if (Application.SystemMemorySize > 0 && Application.SystemMemorySize < LOW_MEMORY_THRESHOLD)
                    {
                        _opponentMovingAnimation.FlipHorizontally();
                        _opponentMovingWithBallAnimation.FlipHorizontally();
                        _opponentThrowBallAnimation1.FlipHorizontally();
                        _opponentThrowBallAnimation2.FlipHorizontally();
                        _opponentBlockAnimation1.FlipHorizontally();
                        _opponentBlockAnimation2.FlipHorizontally();
                    }

                    _opponent = new Player(this, _opponentMovingAnimation, _opponentMovingWithBallAnimation, _opponentThrowBallAnimation1,
                        _opponentThrowBallAnimation2, _opponentBlockAnimation1, _opponentBlockAnimation2);
                    _redScoreboard.Location = new Point(300.0, 21.0);
                    _blueScoreboard.Location = new Point(401.0, 21.0);
                    _opponent.ZIndex = 10;
                    _opponent.Location = new Point(630.0, 355.0);
                    _hitbox.ZIndex = 25;
                    _hitbox.Location = new Point(16.0, 98.0);
                    // The hitbox shares its top-left corner with the opponent goals and covers 680
                    // × 500 of the field; taps inside it move the player.
                    _opponentGoals[0].Location = new Point(16.0, 98.0);
                    _opponentGoals[1].Location = new Point(16.0, 265.0);
                    _opponentGoals[2].Location = new Point(16.0, 431.0);
                    _playerGoals[0].Location = new Point(700.0, 98.0);
                    _playerGoals[1].Location = new Point(700.0, 265.0);
                    _playerGoals[2].Location = new Point(700.0, 431.0);

                    if (IsTouchScreen == true)
                    {
                        _hitbox.Pressed += HitBoxPressed;
                        _hitbox.Enable();
                    }

                    // In the match, touch throws come from the one-shot handler in
                    // PlayerGoalPressed instead of this permanent one.
                    _player.Container.MoveCompleted -= PlayerMoveCompleted;
                    _player.BlockCompleted += HandlePlayerBlockBall;
                    _opponent.Container.MoveCompleted += OpponentMoveCompleted;
                    _opponent.ThrowCompleted += HandleOpponentThrowBall;
                    _opponent.BlockCompleted += HandleOpponentBlockBall;
                    ShowSpaceMan();
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13));
                    break;

                case 3:
                    // First-time touch users detour through the tablet tutorial, which resumes at
                    // case 4.
                    if (IsFirstTimeEver && IsTouchScreen)
                    {
                        _lastState = StateManager.State;
                        _lastInteraction = StateManager.Interaction;
                        StateManager.GoToState(TUTORIAL_TABLET_STATE);
                    }
                    break;

                case 4:
                    GiveBallBackToPlayer();
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.Play(_whistleStartSfx));
                    break;

                case 6:
                    if (!IsTouchScreen)
                        _keyboardSprite.Enable();

                    _playersTurn = true;
                    _playerScoreCounter.Visible = true;
                    _opponentScoreCounter.Visible = true;

                    // On the tutorial path the opponent timer was already started and then paused,
                    // so it is resumed here.
                    if (IsFirstTimeEver && IsTouchScreen)
                    {
                        _opponentTimer.Resume();
                    }
                    else
                    {
                        _opponentTimer.Start();
                    }

                    _backgroundTimer.Start();
                    _secondEventTimer.Start();
                    UserInput.Enable();
                    NavBar.LegacyHide(false);
                    TimeOutManager.Stop();
                    break;

                default:
                    // The match ends only when the clock reads 0:00 and no ball is moving, so a
                    // shot in flight at the buzzer still counts.
                    if (_secondsRemaining.Number <= 0 && _minutesRemaining.Number <= 0 && _ballMovingEvent == null)
                    {
                        FinishGame();
                    }
                    else
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Disables input while the scored goal lights up, then cheers or boos, swaps possession,
        /// updates the score and returns to the game loop.
        /// </summary>
        [State(GAME_SCORED_GOAL_STATE)]
        public void GameScoredGoal_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    _selectedGoal.Highlight();
                    // Detaches the ball from any holder before parking it offscreen.
                    _ball.ChangeParentTo(null, false);
                    _ball.Location = OFFSCREEN;
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_goalScoreSfx, 1f, false, false));
                    break;

                case 2:
                    UserInput.Enable();
                    // The crowd sound reads _playerScored here, before HandleScoreboardUpdate
                    // clears it.
                    AudioManager.PlaySfx(_playerScored ? _crowdCheerSfx : _crowdBooSfx, 1f, false, false);
                    UnhighlightAllGoals();
                    HandleBallPossession();
                    HandleScoreboardUpdate();
                    break;

                case 3:
                    StateManager.GoToState(GAME_STATE, GAME_LOOP_INTERACTION);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A tap anywhere in the field is clamped to y 185–530 and the player's centre is moved to
        /// it. Example: with the container at 300, height 120 and a tap at 480, the target top is
        /// 420 and the duration is 10 × 120 / 6 = 200.
        /// </summary>
        private void HitBoxPressed(object s, PressEventArgs e)
        {
            if (e.Point.Y > 530.0)
            {
                e.Point = new Point(e.Point.X, 530d);
            }
            else if (e.Point.Y < 185.0)
            {
                e.Point = new Point(e.Point.X, 185d);
            }

            // A tap counts as a defence in the tablet tutorial only from the defend step onward.
            if (StateManager.State == TUTORIAL_TABLET_STATE &&
                StateManager.Interaction >= TUTORIAL_PLAYER_DEFEND_INTERACTION)
            {
                _tutorialPlayerDefended = true;
            }

            _player.Container.StopMovement();
            _player.Container.MoveTo(new Point(_player.Container.X, e.Point.Y - _player.Container.Height / 2), 10 * (float)Math.Abs(_player.Container.Y + (_player.Container.Height / 2) - e.Point.Y) / PLAYER_SPEED, EaseType.None);
        }

        /// <summary>
        /// Tapping a goal in the match walks the player to it. If the player holds the ball, a
        /// one-shot handler throws on arrival; _playerMoved stops repeated taps from stacking that
        /// handler.
        /// </summary>
        private void PlayerGoalPressed(object s, PressEventArgs e)
        {
            _clickedGoal = s as IGraphic;
            _player.Container.StopMovement();
            _player.Container.MoveTo(new Point(_player.Container.X, _clickedGoal.Y + 40), 10 * (float)Math.Abs(_player.Container.Y + (_player.Container.Height / 2) - e.Point.Y) / PLAYER_SPEED, EaseType.None);

            if (_player.HasBall && !_playerMoved)
            {
                _playerMoved = true;
                _player.Container.MoveCompleted += PlayerThrowAfterMoveCompleted;
            }
        }

        /// <summary>
        /// Runs once per tap: it clears the flag, throws, and unsubscribes itself.
        /// </summary>
        private void PlayerThrowAfterMoveCompleted(object sender, EventArgs args)
        {
            _playerMoved = false;
            _player.ThrowBall();
            _player.Container.MoveCompleted -= PlayerThrowAfterMoveCompleted;
        }

        /// <summary>
        /// Key mapping for the sentence phase and the match: the arrows step between goal lanes and
        /// space throws.
        /// </summary>
        private void PlayerMovementKeyPressed(object sender, InputArgs args)
        {
            switch (args.LastInput)
            {
                case KeyCode.UP_ARROW:
                    HandleUpKeyPress();
                    break;

                case KeyCode.DOWN_ARROW:
                    HandleDownKeyPress();
                    break;

                case KeyCode.SPACE:
                    HandleThrowBallKeyPress();
                    break;
            }
        }

        /// <summary>
        /// Ignored while a ball flies, on the player's turn, mid-throw, or at 0:00. Otherwise it
        /// counts moves and throws once the count reaches 3, or a draw from 0 to 3 when the player
        /// leads. Example: not trailing, the opponent throws on the third move; trailing with a
        /// draw of 0 or 1, on the first.
        /// </summary>
        private void OpponentMoveCompleted(object sender, EventArgs args)
        {
            _opponentMoving = null;
            if (_ballMovingEvent != null ||
                _playersTurn || _opponent.IsThrowingBall() ||
                    (_secondsRemaining.Number <= 0 && _minutesRemaining.Number <= 0))
            {
                return;
            }

            _opponentBallCounter++;
            var random = 3;

            if (_playerScoreCounter != null && _opponentScoreCounter != null &&
                _playerScoreCounter.Number > _opponentScoreCounter.Number)
            {
                random = RandomFactory.Next(4);
            }

            if (_opponentBallCounter >= random)
            {
                _opponent.ThrowBall();
                _opponentBallCounter = 0;
            }
        }

        /// <summary>
        /// Waits two seconds, then picks the win, lose or tie screen and audio from the scores. It
        /// shows the result above everything, then shows the nav bar and flashes its forward button
        /// while the closing instruction plays.
        /// </summary>
        [State(FINALE_STATE)]
        public void Finale_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 1:
                    if (_playerScoreCounter.Number > _opponentScoreCounter.Number)
                    {
                        _endingScreen = InitializeGraphic("youWin");
                        _endingAudio = InitializeAudio("GG_10_mel", AudioType.Instructional);
                        _endingSfx = _crowdCheerSfx;
                    }
                    else if (_opponentScoreCounter.Number > _playerScoreCounter.Number)
                    {
                        _endingScreen = InitializeGraphic("youLose");
                        _endingAudio = InitializeAudio("GG_11_mel", AudioType.Instructional);
                        _endingSfx = _crowdBooSfx;
                    }
                    else
                    {
                        _endingSfx = InitializeAudio("crowdSigh", AudioType.SFX);
                        _endingScreen = InitializeGraphic("youTie");
                        _endingAudio = InitializeAudio("GG_17_mel", AudioType.Instructional);
                    }
                    _clickLetsGoAudio = InitializeAudio("GG_18_mel", AudioType.Instructional);
                    break;

                case 2:
                    AudioManager.InterruptAllAudio();
                    break;

                case 3:
                    _endingScreen.ZIndex = 100;
                    _endingScreen.Location = Point.Origin;
                    if (_endingSfx != null)
                    {
                        AudioManager.PlaySfx(_endingSfx, 1.5f, false, false);
                    }
                    StateManager.WaitFor(AudioManager.Play(_endingAudio));
                    break;

                case 4:
                    NavBar.EnableButton(NavBarButton.Forward, false);
                    NavBar.LegacyShow(false, false);
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGoAudio));
                    break;

                case 6:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Each second it counts the player's holding time, then takes a second off the clock,
        /// borrowing a minute when the seconds are at zero (1:00 becomes 0:59). At 0:00 it stops
        /// itself and plays the game-over sound.
        /// </summary>
        private void SecondEvent(object sender, ActivityTimerEventArgs e)
        {
            _playerHoldingBallSeconds += _playersTurn && _player.HasBall ? 1 : 0;

            if (_secondsRemaining.Number > 0)
            {
                _secondsRemaining.Number--;
            }
            else if (_minutesRemaining.Number > 0)
            {
                _minutesRemaining.Number--;
                _secondsRemaining.Number = 59;
            }

            if (_secondsRemaining.Number <= 0 && _minutesRemaining.Number <= 0)
            {
                _secondEventTimer.Stop();
                AudioManager.PlaySfx(_gameOverAudio);
            }
        }

        /// <summary>
        /// Runs every 200 ms while the opponent is idle and picks its next target height. When the
        /// player leads, the opponent tracks the ball or the goal a blocked ball heads for, mirrors
        /// the player on the player's turn, or alternates between the player goals. Otherwise it
        /// moves to a random opponent-goal height over a fixed 700.
        /// </summary>
        private void OpponentMovementHandler(object sender, ActivityTimerEventArgs e)
        {
            if (_opponent.IsThrowingBall() || _opponentMoving != null)
                return;

            if (_playerScoreCounter != null && _opponentScoreCounter != null &&
                _playerScoreCounter.Number > _opponentScoreCounter.Number)
            {
                double destinationY;

                if (_playerScoreCounter.Number - _opponentScoreCounter.Number > 0)
                {
                    if (_ballMovingEvent != null)
                    {
                        if (_playerBlockedBall && _selectedGoal != null)
                        {
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _selectedGoal.Y + 40), 10 * (float)Math.Abs(_opponent.Container.Y - _selectedGoal.Y + 40) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                        }
                        else
                        {
                            // Aims 40 pixels above the ball, clamped to 185–530, the same band
                            // that player taps use.
                            destinationY = _ball.Y - 40;
                            if (destinationY > 530.0)
                                destinationY = 530.0;
                            else if (destinationY < 185.0)
                                destinationY = 185.0;
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, destinationY), 10 * (float)Math.Abs(_opponent.Container.Y - destinationY) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                        }
                    }
                    else if (_ballMovingEvent == null && _playersTurn)
                    {
                        _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _player.Container.Y), 10 * (float)Math.Abs(_player.Container.Y - _opponent.Container.Y) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                    }
                    else if (_ballMovingEvent == null && !_playersTurn)
                    {
                        // Alternates on each call between the bottom player goal and the top one.
                        if (!_opponentMovedDown)
                        {
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _playerGoals[2].GoalGraphic.Y + 40), 10 * (float)Math.Abs(_opponent.Container.Y - _playerGoals[2].GoalGraphic.Y + 40) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                            _opponentMovedDown = true;
                        }
                        else
                        {
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _playerGoals[0].GoalGraphic.Y + 40), 10 * (float)Math.Abs(_opponent.Container.Y - _playerGoals[0].GoalGraphic.Y + 40) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                            _opponentMovedDown = false;
                        }
                    }
                }
                else
                {
                    destinationY = _ball.Y - 40;
                    if (destinationY > 530.0)
                        destinationY = 530.0;
                    else if (destinationY < 185.0)
                        destinationY = 185.0;

                    switch (RandomFactory.Next(3))
                    {
                        case 0:
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, destinationY), 10 * (float)Math.Abs(_opponent.Container.Y - destinationY) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                            break;

                        case 1:
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _opponentGoals[1].GoalGraphic.Y + 40), 700f, (EaseType)TUTORIAL_TABLET_STATE);
                            break;

                        case 2:
                            _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, destinationY), 10 * (float)Math.Abs(_opponent.Container.Y - destinationY) / PLAYER_SPEED, (EaseType)TUTORIAL_TABLET_STATE);
                            break;
                    }
                }
            }
            else
            {
                switch (RandomFactory.Next(3))
                {
                    case 0:
                        _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _opponentGoals[0].GoalGraphic.Y + 40), 700f, (EaseType)TUTORIAL_TABLET_STATE);
                        break;
                    case 1:
                        _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _opponentGoals[1].GoalGraphic.Y + 40), 700f, (EaseType)TUTORIAL_TABLET_STATE);
                        break;
                    case 2:
                        _opponentMoving = _opponent.Container.MoveTo(new Point(_opponent.Container.X, _opponentGoals[2].GoalGraphic.Y + 40), 700f, (EaseType)TUTORIAL_TABLET_STATE);
                        break;
                }
            }
        }

        /// <summary>
        /// Desktop tutorial tick. It highlights an ungrayed goal while the ball overlaps it. Once
        /// the ball has stopped on a goal, it hands the ball back to the player for another
        /// practice throw.
        /// </summary>
        private void TutorialDesktopTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            for (int i = 0; i < NUMBER_OF_GOALS; ++i)
            {
                if (_ball.IsCollidingWith(_playerGoals[i].GoalGraphic) && !_playerGoals[i].GoalGraphic.IsGrayed)
                {
                    if (!_playerGoals[i].GoalGraphic.IsHighlighted)
                    {
                        _playerGoals[i].Highlight();
                    }
                }
                else
                {
                    if (_playerGoals[i].GoalGraphic.IsHighlighted)
                    {
                        _playerGoals[i].Unhighlight();
                    }
                }

                if (_ballMovingEvent == null)
                {
                    if (_ball.IsCollidingWith(_playerGoals[i].GoalGraphic))
                    {
                        _ball.ZIndex = -1;
                        _ball.ChangeParentTo(_player.Container, true);
                        _ball.Location = PLAYER_BALL_LOC;
                        _ball.Visible = false;
                        _player.HasBall = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Tablet tutorial tick: when a stopped ball sits on any goal, it records that a shot
        /// happened and hands the ball over. The ball goes to the opponent while it is the player's
        /// turn or _alwaysOpponentTurn is set and the player has not defended; otherwise it goes to
        /// the player.
        /// </summary>
        private void TutorialTabletTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            if (_ballMovingEvent == null)
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    if (_ball.IsCollidingWith(_playerGoals[i].GoalGraphic))
                    {
                        _tutorialPlayerThrewBall = true;

                        _ball.ZIndex = -1;
                        if ((_playersTurn || _alwaysOpponentTurn) && !_tutorialPlayerDefended)
                        {
                            _ball.ChangeParentTo(_opponent.Container, true);
                            _ball.Location = OPPONENT_BALL_LOC;
                            _ball.Visible = false;
                            _playersTurn = false;
                            _opponent.HasBall = true;
                        }
                        else
                        {
                            _ball.ChangeParentTo(_player.Container, true);
                            _ball.Location = PLAYER_BALL_LOC;
                            _ball.Visible = false;
                            _playersTurn = true;
                            _player.HasBall = true;
                        }
                        return;
                    }

                    // This branch does not set _tutorialPlayerThrewBall, so only a ball landing on
                    // a player goal completes the first tutorial step.
                    if (_ball.IsCollidingWith(_opponentGoals[i].GoalGraphic))
                    {
                        _ball.ZIndex = -1;
                        if ((_playersTurn || _alwaysOpponentTurn) && !_tutorialPlayerDefended)
                        {
                            _ball.ChangeParentTo(_opponent.Container, true);
                            _ball.Location = OPPONENT_BALL_LOC;
                            _ball.Visible = false;
                            _playersTurn = false;
                            _opponent.HasBall = true;
                        }
                        else
                        {
                            _ball.ChangeParentTo(_player.Container, true);
                            _ball.Location = PLAYER_BALL_LOC;
                            _ball.Visible = false;
                            _playersTurn = true;
                            _player.HasBall = true;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Judges the sentence answer on each 10 ms tick from which goal the ball overlaps. The
        /// correct goal leads to CorrectWord_State, or ForceCorrect_State after an earlier miss. A
        /// wrong, ungrayed goal is grayed and disabled and leads to an incorrect state chosen by
        /// miss count. A stopped ball on a grayed goal is given back.
        /// </summary>
        private void SentenceTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            for (int i = 0; i < NUMBER_OF_GOALS; ++i)
            {
                if (_ball.IsCollidingWith(_playerGoals[i].GoalGraphic))
                {
                    // Highlights the correct goal before the state change, so it stays lit during
                    // the feedback.
                    if (_playerGoals[i].IsCorrect)
                    {
                        _playerGoals[i].Highlight();
                    }

                    if (!_playerGoals[i].GoalGraphic.IsGrayed)
                    {
                        if (_playerGoals[i].IsCorrect)
                            StateManager.GoToState(_scoredIncorrect ? FORCE_CORRECT_WORD_STATE : CORRECT_WORD_STATE);
                        else
                        {
                            _numIncorrect += 1;
                            _playerGoals[i].Unhighlight();
                            _playerGoals[i].GoalGraphic.Disable();
                            _playerGoals[i].GoalGraphic.Gray();
                            _playerGoals[i].Phrase.Gray();
                            // The first miss goes to the reminder video and the second to the
                            // correct-word announcement.
                            StateManager.GoToState(_numIncorrect == 1 ? INCORRECT_WORD_STATE : SECOND_INCORRECT_WORD_STATE);
                        }

                        return;
                    }
                    
                    if (_ballMovingEvent == null)
                    {
                        GiveBallBackToPlayer();
                    }
                }
            }
        }

        /// <summary>
        /// Match tick every 10 ms. It forces a throw after ten held seconds, makes a side block
        /// when a moving ball overlaps its body within its vertical span, and starts
        /// GameScoredGoal_State when the ball reaches a goal.
        /// </summary>
        private void GameTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            if (_playerHoldingBallSeconds > 9 && _playersTurn && _player.HasBall && _ballMovingEvent == null)
            {
                if (IsTouchScreen)
                {
                    if (!_forcedToThrow)
                    {
                        // On touch screens, a forced throw is a fake tap on a random player goal
                        // at its screen corner, which runs PlayerGoalPressed and its throw on
                        // arrival. _forcedToThrow prevents repeats until possession resets it.
                        _clickedGoal = _playerGoals[RandomFactory.Next(3)].GoalGraphic;
                        _clickedGoal.FirePressed(_clickedGoal, new PressEventArgs { Point = new Point(_clickedGoal.ScreenX, _clickedGoal.ScreenY) });
                        _forcedToThrow = true;
                    }

                }
                else
                {
                    if (!_forcedToThrow)
                    {
                        HandleThrowBallKeyPress();
                        _forcedToThrow = true;
                    }
                }
            }

            // Player.Block ignores calls while a block is under way, so this can run on every tick
            // of an overlap without restarting it.
            if (_ballMovingEvent != null && _ball.IsCollidingWith(_opponent.Container) &&
                _ball.Y >= _opponent.Container.Y && _ball.Y <= _opponent.Container.Y + _opponent.Container.Height)
            {
                _opponent.Block();
            }
            else if (_ballMovingEvent != null && _ball.IsCollidingWith(_player.Container) &&
                _ball.Y >= _player.Container.Y && _ball.Y <= _player.Container.Y + _player.Container.Height)
            {
                _player.Block();
            }

            // Stopping the ball and clearing _ballMovingEvent makes the goal count even if the
            // move had not finished, and the return allows only one goal per tick.
            for (int i = 0; i < NUMBER_OF_GOALS; ++i)
            {
                if (_ball.IsCollidingWith(_playerGoals[i].GoalGraphic))
                {
                    _ball.StopMovement();
                    _ballMovingEvent = null;
                    _selectedGoal = _playerGoals[i].GoalGraphic;
                    _playerScored = true;
                    StateManager.GoToState(GAME_SCORED_GOAL_STATE);
                    return;
                }

                if (_ball.IsCollidingWith(_opponentGoals[i].GoalGraphic))
                {
                    _ball.StopMovement();
                    _ballMovingEvent = null;
                    _selectedGoal = _opponentGoals[i].GoalGraphic;
                    _opponentScored = true;
                    StateManager.GoToState(GAME_SCORED_GOAL_STATE);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps visuals in step with the narration: when one of the listed audios starts, its
        /// matching highlight or flashing turns on, and AudioManager_AudioStopped turns it off.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, ValneRex.Sprites.AudioEventArgs e)
        {
            if (e.Audio.Equals(_instruct1))
            {
                _timerBox.Highlight();
                _timerColon.Highlight();
                _minutesRemaining.Highlight();
                _secondsRemaining.Highlight();
            }
            else if (e.Audio.Equals(_instruct3) || e.Audio.Equals(_instruct8))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    _playerGoals[i].GoalGraphic.StartFlashing();
                }
            }
            else if (e.Audio.Equals(_sentenceAudio) || e.Audio.Equals(_correctSentenceAudio))
            {
                _sentenceBox.Highlight();
            }
            else if (e.Audio.Equals(_correctWordAudio))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    if (_playerGoals[i].IsCorrect)
                    {
                        _playerGoals[i].GoalGraphic.StartFlashing();
                    }
                }
            }
            else if (e.Audio.Equals(_instruct14))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    _opponentGoals[i].GoalGraphic.StartFlashing();
                }
            }
            else if (e.Audio.Equals(_clickLetsGoAudio))
            {
                NavBar.StartFlashing(NavBarButton.Forward);
            }
        }

        /// <summary>
        /// Mirror of AudioManager_AudioStarted; each branch undoes what the matching branch there
        /// started, so no highlight or flashing is left on after its audio.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, ValneRex.Sprites.AudioEventArgs e)
        {
            if (e.Audio.Equals(_instruct1))
            {
                _timerBox.Unhighlight();
                _timerColon.Unhighlight();
                _minutesRemaining.Unhighlight();
                _secondsRemaining.Unhighlight();
            }
            else if (e.Audio.Equals(_instruct3) || e.Audio.Equals(_instruct8))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    _playerGoals[i].GoalGraphic.StopFlashing();
                }
            }
            else if (e.Audio.Equals(_sentenceAudio) || e.Audio.Equals(_correctSentenceAudio))
            {
                _sentenceBox.Unhighlight();
            }
            else if (e.Audio.Equals(_correctWordAudio))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    if (_playerGoals[i].IsCorrect)
                    {
                        _playerGoals[i].GoalGraphic.StopFlashing();
                    }
                }
            }
            else if (e.Audio.Equals(_instruct14))
            {
                for (int i = 0; i < NUMBER_OF_GOALS; ++i)
                {
                    _opponentGoals[i].GoalGraphic.StopFlashing();
                }
            }
            else if (e.Audio.Equals(_clickLetsGoAudio))
            {
                NavBar.StopFlashing(NavBarButton.Forward);
            }
        }

        /// <summary>
        /// Parents the ball to the player at PLAYER_BALL_LOC and hides it. Setting HasBall switches
        /// the player to the carrying animation.
        /// </summary>
        private void GiveBallBackToPlayer()
        {
            _ball.ZIndex = -1;
            _ball.ChangeParentTo(_player.Container, true);
            _ball.Location = PLAYER_BALL_LOC;
            _ball.Visible = false;
            _player.HasBall = true;
        }

        /// <summary>
        /// Moves up one lane based on the player's y. With match goals at 98, 265 and 431: from 471
        /// (past 456) go to 305; from 305 (past 290) go to 138; from 138, stay at 138. Duration is
        /// 10 × |dy| / 6.
        /// </summary>
        private void HandleUpKeyPress()
        {
            _player.Container.StopMovement();
            var destinationY = _playerGoals[2].GoalGraphic.Y + 25 < _player.Container.Y ? _playerGoals[1].GoalGraphic.Y + 40 :
                _playerGoals[1].GoalGraphic.Y + 25 < _player.Container.Y ? _playerGoals[0].GoalGraphic.Y + 40 :
                _playerGoals[0].GoalGraphic.Y + 40;

            _player.Container.MoveTo(new Point(_player.Container.X, destinationY), 10 * (float)Math.Abs(_player.Container.Y - destinationY) / PLAYER_SPEED, EaseType.None);
        }

        /// <summary>
        /// Moves down one lane using the same goal heights: from 138 (under 158) go to 305; from
        /// 305 (under 325) go to 471; otherwise go to 471.
        /// </summary>
        private void HandleDownKeyPress()
        {
            _player.Container.StopMovement();
            var destinationY = _playerGoals[0].GoalGraphic.Y + 60 > _player.Container.Y ? _playerGoals[1].GoalGraphic.Y + 40 :
                _playerGoals[1].GoalGraphic.Y + 60 > _player.Container.Y ? _playerGoals[2].GoalGraphic.Y + 40 :
                _playerGoals[2].GoalGraphic.Y + 40;

            _player.Container.MoveTo(new Point(_player.Container.X, destinationY), 10 * (float)Math.Abs(_player.Container.Y - destinationY) / PLAYER_SPEED, EaseType.None);
        }

        /// <summary>
        /// Refuses to throw when the player lacks the ball, a ball is flying, a throw is under way,
        /// or the lane the throw would use holds a grayed goal. The keyboard stays disabled until
        /// HandlePlayerThrowBall enables it again.
        /// </summary>
        private void HandleThrowBallKeyPress()
        {
            var player = _player.Container;
            if ((!_player.HasBall) || (_ballMovingEvent != null) ||
                _player.IsThrowingBall())
            {
                return;
            }
            // The release height is 20.8% down the 120-pixel container, about 25 pixels. From y
            // 305 that gives 330, the middle lane (200–400); from 138 it gives 163, the top lane;
            // from 471 it gives 496, the bottom lane.
            var nextThrowY = player.Y + (player.Height * .208);
            if (nextThrowY <= 200 && _playerGoals[0].GoalGraphic.IsGrayed)
            {
                return;
            }
            if (nextThrowY >= 400 && _playerGoals[2].GoalGraphic.IsGrayed)
            {
                return;
            }
            if (nextThrowY > 200 && nextThrowY < 400 &&
                _playerGoals[1].GoalGraphic.IsGrayed)
            {
                return;
            }

            _player.ThrowBall();

            _keyboardSprite.Disable();
        }

        /// <summary>
        /// Desktop throw, run at ThrowCompleted. It frees the ball, places it 17 pixels right of
        /// the container at release height, and sends it at the goal of its lane, using the same
        /// 200/400 thresholds as HandleThrowBallKeyPress.
        /// </summary>
        private void HandlePlayerThrowBall(object sender, EventArgs args)
        {
            AudioManager.PlaySfx(_throwSfx, 0.5f);
            _tutorialPlayerThrewBall = true;

            _shootButtonPressed = true;
            _player.HasBall = false;
            _ball.ChangeParentTo(null, false);
            _ball.ZIndex = 13;
            _ball.Location = new Point(_player.Container.X + (_player.Container.Width) + 17,
                _player.Container.Y + (_player.Container.Height * .208));
            _ball.Visible = true;

            if (_ball.Y <= 200)
            {
                MoveBallTowardGoal(_playerGoals[0].GoalGraphic, _playerGoals[0].GoalGraphic.X + (_playerGoals[0].GoalGraphic.Width / 2), 1f);
            }
            else if (_ball.Y >= 400)
            {
                MoveBallTowardGoal(_playerGoals[2].GoalGraphic, _playerGoals[2].GoalGraphic.X + (_playerGoals[2].GoalGraphic.Width / 2), 1f);
            }
            else
            {
                MoveBallTowardGoal(_playerGoals[1].GoalGraphic, _playerGoals[1].GoalGraphic.X + _playerGoals[1].GoalGraphic.Width / 2, 1f);
            }

            _keyboardSprite.Enable();
        }

        /// <summary>
        /// Touch throw: the same launch as HandlePlayerThrowBall, but aimed at the tapped goal. The
        /// player goals share one column, so goal 0's centre gives the target x.
        /// </summary>
        private void HandlePlayerThrowBallAtGoal(object sender, EventArgs args)
        {
            AudioManager.PlaySfx(_throwSfx, 0.5f);
            _player.HasBall = false;
            _ball.ChangeParentTo(null, false);
            _ball.ZIndex = 13;
            _ball.Location = new Point(_player.Container.X + (_player.Container.Width) + 17,
                _player.Container.Y + (_player.Container.Height * .208));
            _ball.Visible = true;
            MoveBallTowardGoal(_clickedGoal, _playerGoals[0].GoalGraphic.X + (_playerGoals[0].GoalGraphic.Width / 2), 1f);
        }

        /// <summary>
        /// Opponent throw: launches from 32 pixels left of the opponent and flies level at its
        /// release height to the opponent goal column, with a duration of 2.3 per pixel.
        /// </summary>
        private void HandleOpponentThrowBall(object sender, EventArgs args)
        {
            AudioManager.PlaySfx(_throwSfx, 0.5f);
            _opponent.HasBall = false;
            _ball.ChangeParentTo(null, false);
            _ball.ZIndex = 13;
            _ball.Location = new Point(_opponent.Container.X - 32,
                _opponent.Container.Y + (_opponent.Container.Height * .208));
            _ball.Visible = true;
            var distance = (new Point(_ball.ScreenX, _ball.ScreenY).DistanceFrom(
                new Point(_opponentGoals[0].GoalGraphic.X + _opponentGoals[0].GoalGraphic.Height / 2, _ball.ScreenY)));
            _ballMovingEvent = _ball.MoveTo(
                new Point(_opponentGoals[0].GoalGraphic.X + _opponentGoals[0].GoalGraphic.Width / 2, _ball.Y), (float)distance * 2.3f, EaseType.None);
        }

        /// <summary>
        /// The player's block puts the ball just right of the player. When the seconds counter
        /// reads zero or less, or in the tablet tutorial, the ball flies off the top and the game
        /// ends on arrival. Otherwise the ball goes into a player goal by where it struck: y under
        /// 336 gives goal 0 and over 384 gives goal 2 for a container at 300 with height 120, else
        /// goal 1.
        /// </summary>
        private void HandlePlayerBlockBall(object sender, EventArgs args)
        {
            AudioManager.Play(_blockSfx);

            _ball.StopMovement();
            _ball.Location = new Point(_player.Container.X + (_player.Container.Width) + 17, _ball.Y);

            if (_secondsRemaining.Number <= 0 || StateManager.State == TUTORIAL_TABLET_STATE)
            {
                _ballMovingEvent = _ball.MoveTo(new Point(400, -500), PLAYER_SPEED * 300, EaseType.None);
                _ball.MoveCompleted += (s, e) => FinishGame();
            }
            else
            {
                var randomGoal = 1;
                if (_ball.Y < (_player.Container.ScreenY + (_player.Container.Height * .3)))
                {
                    randomGoal = 0;
                }
                else if (_ball.Y > (_player.Container.ScreenY + (_player.Container.Height * .7)))
                {
                    randomGoal = 2;
                }
                _playerBlockedBall = true;
                MoveBallTowardGoal(_playerGoals[randomGoal].GoalGraphic, _playerGoals[0].GoalGraphic.X + (_playerGoals[0].GoalGraphic.Width / 2), 1f);
            }
        }

        /// <summary>
        /// Each opponent block speeds the next flight by 0.2, capped at 2 (1, 1.2, … up to 2 after
        /// five blocks), and sends the ball at a random opponent goal. When the seconds counter
        /// reads zero or less, the ball flies off the top instead.
        /// </summary>
        private void HandleOpponentBlockBall(object sender, EventArgs args)
        {
            AudioManager.Play(_blockSfx);
            _opponentBlockBallSpeed += 0.2f;

            if (_opponentBlockBallSpeed > 2f)
                _opponentBlockBallSpeed = 2f;

            _ball.StopMovement();
            _ball.Location = new Point(_opponent.Container.X - 17, _ball.Y);

            if (_secondsRemaining.Number <= 0)
            {
                _ballMovingEvent = _ball.MoveTo(new Point(400, -500), PLAYER_SPEED * 300, EaseType.None);
                _ball.MoveCompleted += (s, e) => FinishGame();
            }
            else
            {
                var randomGoal = RandomFactory.Next(3);

                MoveBallTowardGoal(_opponentGoals[randomGoal].GoalGraphic, _opponentGoals[0].GoalGraphic.X + (_opponentGoals[0].GoalGraphic.Width / 2), _opponentBlockBallSpeed);
            }
        }

        /// <summary>
        /// Aims along the line from the ball to the goal's centre and extends it to x =
        /// towardXCoordinate. Atan2 takes dx first, so tan(theta) = dx/dy. Example: ball (300,
        /// 200), goal centre (750, 150), target x 750 gives y = 200 + 450 / −9 = 150, distance ≈
        /// 452.8 and duration ≈ 1041 at speed 1.
        /// </summary>
        private void MoveBallTowardGoal(IGraphic goal, double towardXCoordinate, float ballSpeed)
        {
            _selectedGoal = goal;
            var theta = Math.Atan2(goal.ScreenX + (goal.Width / 2) - _ball.ScreenX,
                goal.ScreenY + (goal.Height / 2) - _ball.ScreenY);
            var yValueInLine = _ball.ScreenY + (((towardXCoordinate - _ball.ScreenX) / Math.Tan(theta)));

            var distance = new Point(_ball.ScreenX, _ball.ScreenY).DistanceFrom(new Point(towardXCoordinate, yValueInLine));
            _ballMovingEvent = _ball.MoveTo(
                new Point(towardXCoordinate, yValueInLine), ((float)distance * 2.3f / ballSpeed), EaseType.None);
        }

        /// <summary>
        /// After a goal, the side whose turn it was loses the ball. On the player's turn the ball
        /// goes to the opponent; otherwise it goes to the player, whose hold counter and
        /// forced-throw flag reset. Block state and flight speed reset either way.
        /// </summary>
        private void HandleBallPossession()
        {
            _ball.ZIndex = -1;
            if (_playersTurn)
            {
                _ball.ChangeParentTo(_opponent.Container, true);
                _ball.Location = OPPONENT_BALL_LOC;
                _ball.Visible = false;
                _playersTurn = false;
                _opponent.HasBall = true;
            }
            else
            {
                _ball.ChangeParentTo(_player.Container, true);
                _ball.Location = PLAYER_BALL_LOC;
                _ball.Visible = false;
                _playersTurn = true;
                _player.HasBall = true;
                _playerHoldingBallSeconds = 0;
                _forcedToThrow = false;
            }
            _playerBlockedBall = false;
            _selectedGoal = null;
            _opponentBlockBallSpeed = 1f;
        }

        /// <summary>
        /// Adds the point and clears both flags. The opponent counter shifts right as it gains
        /// digits: log10(10) × 16 = 16 pixels at 10, about 20.8 at 20.
        /// </summary>
        private void HandleScoreboardUpdate()
        {
            if (_playerScored)
            {
                _playerScoreCounter.Number += 1;
            }
            else if (_opponentScored)
            {
                _opponentScoreCounter.Number += 1;

                if (_opponentScoreCounter.Number > 9)
                {
                    _opponentScoreCounter.Location = new Point(
                        OPPONENT_SCORE_LOC.X + (Math.Log10(_opponentScoreCounter.Number) * 16.0),
                        OPPONENT_SCORE_LOC.Y);
                }
            }

            _playerScored = false;
            _opponentScored = false;
        }

        /// <summary>
        /// Stops the match timers and input, then runs the finale. It is called from the game loop,
        /// or when a ball sent off the top after a block arrives.
        /// </summary>
        private void FinishGame()
        {
            _backgroundTimer.Stop();
            _opponentTimer.Stop();
            _keyboardSprite.Disable();
            DisableSpaceMan();
            StateManager.GoToState(FINALE_STATE);
        }

        private void UnhighlightAllGoals()
        {
            for (int i = 0; i < NUMBER_OF_GOALS; i++)
            {
                _playerGoals[i].GoalGraphic.Unhighlight();
                _opponentGoals[i].GoalGraphic.Unhighlight();
            }
        }

        /// <summary>
        /// Disposes only the timers that were created; which ones exist depends on how far the
        /// activity got, since the match timers are made only in Game_State.
        /// </summary>
        public override void Dispose()
        {
            if (_tutorialTimer != null)
                _tutorialTimer.Dispose();
            if (_sentenceTimer != null)
                _sentenceTimer.Dispose();
            if (_backgroundTimer != null)
                _backgroundTimer.Dispose();
            if (_opponentTimer != null)
                _opponentTimer.Dispose();
            if (_secondEventTimer != null)
                _secondEventTimer.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// One figure on the field: a 25×120 container holding six animations, one shown at the
        /// origin and the rest parked offscreen. Throws and blocks are two-part animations whose
        /// completion events start the next part and notify the activity.
        /// </summary>
        private class Player
        {
            private bool _hasBall = false;
            private bool _isBlocking = false;

            public IRectangleSprite Container { get; private set; }

            /// <summary>
            /// Setting true switches to the carrying animation. Setting false leaves the animation
            /// as it is; the throw animation handles the change back.
            /// </summary>
            public bool HasBall
            {
                get { return _hasBall; }
                set
                {
                    _hasBall = value;

                    if (_hasBall)
                        PlayHasBallAnimation();
                }
            }

            /// <summary>
            /// Starts the throw only if the figure holds the ball; the activity learns the release
            /// point from ThrowCompleted.
            /// </summary>
            public void ThrowBall()
            {
                PlayThrowAnimation();
            }

            /// <summary>
            /// Ignored while a block is in progress, since _isBlocking stays set until the second
            /// block animation completes.
            /// </summary>
            public void Block()
            {
                if (!_isBlocking)
                {
                    PlayBlockAnimation();
                }
            }

            #region Animations

            private readonly IAnimation _moving;
            private readonly IAnimation _movingWithBall;
            private readonly IAnimation _passBall1;
            private readonly IAnimation _passBall2;
            private readonly IAnimation _block1;
            private readonly IAnimation _block2;

            #endregion

            #region Events

            private EventHandler<EventArgs> _throwCompleted;
            private EventHandler<EventArgs> _blockCompleted;

            public event EventHandler<EventArgs> ThrowCompleted
            {
                add { _throwCompleted += value; }
                remove { _throwCompleted -= value; }
            }

            public event EventHandler<EventArgs> BlockCompleted
            {
                add { _blockCompleted += value; }
                remove { _blockCompleted -= value; }
            }

            #endregion

            public Point Location
            {
                set { Container.Location = value; }
            }

            public int ZIndex
            {
                set { Container.ZIndex = value; }
            }

            /// <summary>
            /// Moves every animation into the new container, and only the moving loop plays at
            /// first. The completion handlers chain pass 1, pass 2, moving, and block 1, block 2,
            /// moving.
            /// </summary>
            public Player(Activity activity, IAnimation moving, IAnimation movingWithBall,
                IAnimation passBall1, IAnimation passBall2, IAnimation block1, IAnimation block2)
            {
                Container = activity.InitializeRectangleSprite();
                Container.Width = 25.0;
                Container.Height = 120.0;
                _moving = moving;
                _movingWithBall = movingWithBall;
                _passBall1 = passBall1;
                _passBall2 = passBall2;
                _block1 = block1;
                _block2 = block2;
                _moving.ChangeParentTo(Container, false);
                _movingWithBall.ChangeParentTo(Container, false);
                _passBall1.ChangeParentTo(Container, false);
                _passBall2.ChangeParentTo(Container, false);
                _block1.ChangeParentTo(Container, false);
                _block2.ChangeParentTo(Container, false);
                _moving.Location = Point.Origin;
                _movingWithBall.Location = SpriteConstants.OffscreenLocation;
                _passBall1.Location = SpriteConstants.OffscreenLocation;
                _passBall2.Location = SpriteConstants.OffscreenLocation;
                _moving.Loop = true;
                _moving.Play(true);
                _movingWithBall.Loop = true;
                _passBall1.Completed += PlaySecondThrow;
                _passBall2.Completed += PlayMovingAfterThrow;
                _block1.Completed += PlaySecondBlock;
                _block2.Completed += PlayMovingAfterBlock;
            }

            /// <summary>
            /// True through both halves of the throw; handlers use it to refuse taps and new throws
            /// mid-throw.
            /// </summary>
            public bool IsThrowingBall()
            {
                return _passBall1.IsPlaying || _passBall2.IsPlaying;
            }

            private void PlayHasBallAnimation()
            {
                _moving.Stop();
                _moving.Location = SpriteConstants.OffscreenLocation;
                _movingWithBall.Seek(1, true);
                _movingWithBall.Location = Point.Origin;
                _movingWithBall.Play(true);
            }

            private void PlayThrowAnimation()
            {
                if (HasBall)
                {
                    _movingWithBall.Stop();
                    _movingWithBall.Location = SpriteConstants.OffscreenLocation;
                    _passBall1.Seek(1, true);
                    _passBall1.Location = Point.Origin;
                    _passBall1.Play(true);
                }
            }

            private void PlayBlockAnimation()
            {
                _isBlocking = true;
                _moving.Stop();
                _moving.Location = SpriteConstants.OffscreenLocation;
                _block1.Seek(1, true);
                _block1.Location = Point.Origin;
                // BlockCompleted is raised at the start of the block, before the animation plays,
                // so the activity's deflection runs immediately.
                _blockCompleted.RaiseEvent<EventArgs>(this, new EventArgs());
                _block1.Play(true);
            }

            private void PlaySecondThrow(object sender, EventArgs args)
            {
                // This is the release point: ThrowCompleted fires when the first half of the throw
                // ends, before the second half plays.
                _throwCompleted.RaiseEvent<EventArgs>(this, new EventArgs());
                _passBall1.Location = SpriteConstants.OffscreenLocation;
                _passBall2.Seek(1, true);
                _passBall2.Location = Point.Origin;
                _passBall2.Play(true);
            }

            private void PlaySecondBlock(object sender, EventArgs args)
            {
                _block1.Location = SpriteConstants.OffscreenLocation;
                _block2.Seek(1, true);
                _block2.Location = Point.Origin;
                _block2.Play(true);
            }

            private void PlayMovingAfterThrow(object sender, EventArgs args)
            {
                _passBall2.Location = SpriteConstants.OffscreenLocation;
                _moving.Seek(1, true);
                _moving.Location = Point.Origin;
                _moving.Play(true);
            }

            private void PlayMovingAfterBlock(object sender, EventArgs args)
            {
                _isBlocking = false;
                _block2.Location = SpriteConstants.OffscreenLocation;
                _moving.Seek(1, true);
                _moving.Location = Point.Origin;
                _moving.Play(true);
            }
        }

        /// <summary>
        /// Keeps a goal graphic, its highlight, an optional phrase and the correctness flag
        /// together, so shuffling moves them as one.
        /// </summary>
        private class Goal
        {
            public IGraphic GoalGraphic { get; set; }
            public IGraphic GoalHighlight { get; set; }
            public IText Phrase { get; set; }
            public bool IsCorrect { get; set; }

            /// <summary>
            /// Moves the phrase with the graphic when there is one; in the match Phrase is null and
            /// only the graphic moves.
            /// </summary>
            public Point Location
            {
                set
                {
                    GoalGraphic.Location = value;
                    if (Phrase != null)
                    {
                        Phrase.Location = value;
                    }
                }
            }

            public int ZIndex { set { GoalGraphic.ZIndex = value; } }

            public void Highlight()
            {
                GoalGraphic.Highlight();
            }

            public void Unhighlight()
            {
                GoalGraphic.Unhighlight();
            }
        }

        /// <summary>
        /// Spelling display with one text and one underscore per character of the blank pattern.
        /// Letters are laid out left to right 50 scaled pixels apart, with each underscore 54
        /// scaled pixels below its letter.
        /// </summary>
        private class SpellingWord
        {
            private const int UnderscoreOffsetFromLetter = 54;
            private const int OffsetToNextUnderscore = 50;
            private double _scale = 1.0;

            public SpellingLetter[] Letters { get; private set; }
            public Point Location { set { SetLocation(value); } }

            public bool Visible
            {
                set
                {
                    for (int i = 0; i < Letters.Length; i++)
                    {
                        Letters[i].ClozeLetter.Visible = value;
                        Letters[i].Underscore.Visible = value;
                    }
                }
            }

            public double Width { get { return CalculateWidth(); } }

            public SpellingWord(Activity activity, string cloze)
            {
                Letters = new SpellingLetter[cloze.Length];

                for (int i = 0; i < cloze.Length; ++i)
                {
                    // An underscore in the pattern becomes a blank space; every other character is
                    // shown as given.
                    var letter = cloze[i] == '_' ? " " : "" + cloze[i];
                    var underscore = activity.InitializeGraphic("underscore");
                    underscore.Visible = false;
                    var text = activity.InitializeText(letter);
                    text.Visible = false;
                    Letters[i] = new SpellingLetter { ClozeLetter = text, Underscore = underscore };
                }
            }

            public void SetupWord()
            {
                for (int i = 0; i < Letters.Length; i++)
                {
                    Letters[i].ClozeLetter.SetColor(Colors.LightGray);
                    Letters[i].ClozeLetter.TextAlignment = TextAlignment.Center;
                    Letters[i].ClozeLetter.FontSize = 48;
                    Letters[i].ClozeLetter.Width = 50.0;
                    Letters[i].Underscore.HighlightEffect = new FillEffect { FillColor = Colors.Yellow };
                }
            }

            /// <summary>
            /// Applies the scale to every letter and underscore and stores it, so Location and
            /// Width set afterwards use the scaled spacing.
            /// </summary>
            public void Scale(double scalar)
            {
                Letters[0].Underscore.Resize(scalar, true);
                Letters[0].ClozeLetter.Scale = scalar;
                for (int i = 1; i < Letters.Length; i++)
                {
                    Letters[i].Underscore.Resize(scalar, true);
                    Letters[i].ClozeLetter.Scale = scalar;
                }

                _scale = scalar;
            }

            /// <summary>
            /// The null checks let it run on a partly built word; Letters is cleared afterwards.
            /// </summary>
            public void Dispose()
            {
                if (Letters != null)
                {
                    for (int i = 0; i < Letters.Length; i++)
                    {
                        if (Letters[i].ClozeLetter != null)
                        {
                            Letters[i].ClozeLetter.Dispose();
                        }

                        if (Letters[i].Underscore != null)
                        {
                            Letters[i].Underscore.Dispose();
                        }
                    }

                    Letters = null;
                }
            }

            /// <summary>
            /// Letter i goes at x + i × 50 × scale. At scale 0.77 the letters sit at x, x + 38.5
            /// and x + 77, with the underscores 41.6 lower.
            /// </summary>
            private void SetLocation(Point value)
            {
                double offset = 0.0;
                for (int i = 0; i < Letters.Length; i++)
                {
                    Letters[i].Underscore.Location = new Point(value.X + offset, value.Y + (UnderscoreOffsetFromLetter * _scale));
                    Letters[i].ClozeLetter.Location = new Point(value.X + offset, value.Y);
                    offset += OffsetToNextUnderscore * _scale;
                }
            }

            /// <summary>
            /// The spacing from the first letter to the last, plus the last underscore's natural
            /// width. For 5 letters at scale 1, that is 4 × 50 = 200 plus that width.
            /// </summary>
            private double CalculateWidth()
            {
                double width = 0.0;
                for (int i = 0; i < Letters.Length - 1; i++)
                {
                    width += OffsetToNextUnderscore * _scale;
                }

                return width + Letters[Letters.Length - 1].Underscore.NaturalWidth;
            }
        }

        /// <summary>
        /// A letter's text and its underscore; reading Letters[i] gives access to the same two
        /// sprites each time.
        /// </summary>
        private struct SpellingLetter
        {
            public IText ClozeLetter { get; set; }
            public IGraphic Underscore { get; set; }
        }
    }
}
