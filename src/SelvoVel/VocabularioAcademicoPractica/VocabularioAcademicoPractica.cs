/*
 * Runs a lane game where the player moves a blob between three horizontal lanes to catch the
 * flying icon that matches a spoken word, while two distractor icons fly past. Control passes
 * through [State] methods, each stepped through its cases in order of StateManager.Interaction:
 * setup and intro, a tutorial or reminder, then a PlayGame/AttemptFinished loop for each word and
 * WordSetFinished after it. After the words come a review of weakly scored words or a bonus round,
 * then the outro. Shared counters (_currSet, _currInSet, _currStar, _corrects, _currLevel) carry
 * progress between states. Keyboard arrows or taps on a lane drive the blob, and the right arrow
 * speeds up scrolling.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System.Linq;
using ValneRex.Manager;
using ValneRex.Attributes;
using ValneRex.Media;

namespace SelvoVel.VocabularioAcademicoPractica
{
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Visible)]
    [ProductFeature(Product.Espanol)]
    public class VocabularioAcademicoPractica : Activity 
    {
        /// <summary>
        /// Each constant is the id of the [State] method tagged with it. The flow runs SETUP,
        /// INTRO, then TUTORIAL or REMINDER, then PLAY_GAME and ATTEMPT_FINISHED once per attempt,
        /// WORD_SET_FINISHED after each word, then the review states or BONUS_START, and OUTRO
        /// last.
        /// </summary>
        protected const int STATE_SETUP = 1;
        protected const int STATE_INTRO = 2;
        protected const int STATE_TUTORIAL = 3;
        protected const int STATE_REMINDER = 4;
        protected const int STATE_PLAY_GAME = 5;
        protected const int STATE_ATTEMPT_FINISHED = 6;
        protected const int STATE_WORD_SET_FINISHED = 7;
        protected const int STATE_REVIEW_START = 8;
        protected const int STATE_REVIEW_WORD = 9;
        protected const int STATE_REVIEW_WORD_FINISHED = 10;
        protected const int STATE_BONUS_START = 11;
        protected const int STATE_OUTRO = 12;

        /// <summary>
        /// Selects the round rules. Normal gives up to three attempts per word and is the only
        /// level that updates _scores. Review gives two attempts per weak word. Bonus gives one
        /// attempt on each of four random words.
        /// </summary>
        public enum GameLevel { Normal, Review, Bonus }
        /// <summary>
        /// The input the tutorial is waiting for; it stays None until the first section starts.
        /// </summary>
        private enum TutorialInput { None, MoveUp, MoveDown, MoveFast }

        /// <summary>
        /// Draw layers from lowest to highest: background, scrolling background, flying icons,
        /// sparkle and transform effects, blob, interface, then video. Star marks also use Z_VIDEO
        /// so they sit above their star box.
        /// </summary>
        private const int Z_BG = 1;
        private const int Z_SCROLLBG = 2;
        private const int Z_FLYING_OBJECTS = 3;
        private const int Z_EFFECTS = 4;
        private const int Z_BLOB = 5;
        private const int Z_INTERFACE = 6;
        private const int Z_VIDEO = 7;
        /// <summary>
        /// Horizontal speeds shared by the scrolling background and the flying icons; negative
        /// values move content to the left. Touch screens use a fixed -200, and keyboard play
        /// switches between -150 and -300 while the right arrow is held.
        /// </summary>
        private const int TABLET_SCROLL_TIME = -200;
        private const int NORM_SCROLL_TIME = -150;
        private const int FAST_SCROLL_TIME = -300;
        /// <summary>
        /// Update interval handed to FlyingObjectManager for moving the icons.
        /// </summary>
        private const int UPDATE_INTERVAL = 30;
        private const int BLOB_MOVE_TIME = 300;
        /// <summary>
        /// Together these stagger icon start positions: MAX_ICON_SCATTERING /
        /// ICON_SCATTERING_INTERVAL gives 12 steps of 25 pixels.
        /// </summary>
        private const int MAX_ICON_SCATTERING = 300;
        private const int ICON_SCATTERING_INTERVAL = 25;
        /// <summary>
        /// An icon counts as gone once its X is below -ICON_WIDTH, which is fully past the left
        /// edge; PlayGame treats that as a miss.
        /// </summary>
        private const int ICON_WIDTH = 110;
        /// <summary>
        /// The blob stays at this X; only its lane (Y) ever changes.
        /// </summary>
        private const int BLOB_X_LOCATION = 100;
        /// <summary>
        /// Each word reserves three star marks. When the first two attempts are both correct, the
        /// third mark is skipped rather than used.
        /// </summary>
        private const int ATTEMPTS_PER_WORD = 3;
        /// <summary>
        /// Four distractors are loaded per word, and two of them are picked at random for each
        /// attempt. The value also sizes the four feedback slots.
        /// </summary>
        private const int NUM_DISTRACTORS = 4;
        /// <summary>
        /// Blob colors are numbered 1 to 5 in asset names; the bonus round plays NUM_BLOB_COLORS -
        /// 1 = 4 words.
        /// </summary>
        private const int NUM_BLOB_COLORS = 5;
        /// <summary>
        /// Index 0 is the plain blob and index 1 the patterned one, matching InitBlob(patterned).
        /// Order matters: GetBlob passes the four expressions by position, and InitBlob checks only
        /// the first to decide whether a type and color are already cached.
        /// </summary>
        private readonly string[] BLOB_TYPES = { "blob", "blobPatterned" };
        private readonly string[] BLOB_EXPRESSIONS = { "hop", "blink", "correct", "incorrect" };

        private VocabularioAcademicoPracticaDatasetData _data;
        private readonly VocabularioAcademicoPracticaDataProvider _dataProvider;

        private readonly IGameKeyboardComponent _gameKeyboard;
        private IAudioSyncHighlighter _audioSync;
        private readonly IAudioSyncHighlighterFactory _audioSyncFactory;
        private readonly ITime _time;
        /// <summary>
        /// Three lanes 150 pixels tall, with lane 0 at the top. The blob and icons rest on a lane's
        /// bottom edge, at y = 205, 364 or 523.
        /// </summary>
        private readonly Rect[] _laneRects = { new Rect(0, 55, 800, 150), new Rect(0, 214, 800, 150), new Rect(0, 373, 800, 150) };
        /// <summary>
        /// Five candidate places for star groups along the top edge. GetStarBox picks among them
        /// according to how many groups the current star background holds.
        /// </summary>
        private readonly Rect[] _starRects = { new Rect(72, 0, 170, 44), new Rect(153, 0, 170, 44), new Rect(315, 0, 170, 44), new Rect(477, 0, 170, 44), new Rect(557, 0, 170, 44) };
        private readonly Rect ICON_AREA = new Rect(17, 8, 115, 115);

        /// <summary>
        /// Targets for the three stars of a finished word, enlarged to 0.8 while feedback plays;
        /// their small positions are saved in _starLocs.
        /// </summary>
        private readonly Point[] _bigStarLocs = { new Point(200, 195), new Point(350, 195), new Point(500, 195) };
        /// <summary>
        /// Normal display scale of a star mark; stars shrink back to it after the feedback
        /// enlargement.
        /// </summary>
        private double STAR_SCALE = 0.18;
        /// <summary>
        /// Parking spot right of the 800-pixel-wide screen, where icons wait while they are out of
        /// play.
        /// </summary>
        private readonly Point OFFSCREEN_LOC = new Point(1000, 0);

        // state
        private GameLevel _currLevel = GameLevel.Normal;
        /// <summary>
        /// Lane of the blob, starting in the middle lane; the key handlers keep it within 0 to 2.
        /// </summary>
        private int _currLane = 1;
        /// <summary>
        /// Index into _starMarks of the mark the next attempt reveals. ArrangeStarMarks resets it
        /// to 0 whenever a round begins.
        /// </summary>
        private int _currStar = 0;
        /// <summary>
        /// Index into _data.Data, and into the parallel _flyingTargets and _wordAudios, of the word
        /// in play.
        /// </summary>
        private int _currSet = 0;
        /// <summary>
        /// Number of attempts finished on the current word. During an attempt it is also the slot
        /// in _corrects that gets set.
        /// </summary>
        private int _currInSet = 0;
        /// <summary>
        /// Position within _reviewWords during the review and bonus rounds.
        /// </summary>
        private int _currReviewWord = 0;
        private int _currBlobType = 0;
        /// <summary>
        /// The starting blob is plain (type 0) with color 1, which is why _usedColors begins with
        /// 1.
        /// </summary>
        private int _currBlobColor = 1;
        private TutorialInput _currTutorialSection = TutorialInput.None;
        /// <summary>
        /// 0 keeps the blob, 1 gives a new plain color, and 2 gives a new patterned blob.
        /// </summary>
        private int _rewardLevel = 0;

        // graphics
        private IVideo _introVid;
        private ScrollingBackground _scrollBg;
        private IGraphic _bg;
        private IGraphic _reviewScreen;
        private IAnimation _reviewBlob;
        private AnimatedBlob _blob;
        private IGraphic _tutorialUp;
        private IGraphic _tutorialDown;
        private IGraphic _tutorialRight;
        private IGraphic _reviewIcon;

        /// <summary>
        /// Three marks per word, created once in Setup and reused for the review and bonus rounds.
        /// </summary>
        private List<ISprite> _starMarks;
        /// <summary>
        /// One star-box background for each group count from 1 to 3, created on first use by
        /// InitStarBg and indexed by _currStarBg.
        /// </summary>
        private ISprite[] _starBgs;
        /// <summary>
        /// Blob animations keyed as type_color_expression, so a look that was earned once is not
        /// loaded again.
        /// </summary>
        private Dictionary<string, IAnimation> _blobs;
        private IText _wordTxt, _defTxt;
        private IAnimation _sparkleAnim, _transformAnim;

        //audio
        private IAudio _ins1_ayudaBlob, _ins2_ahoraMueve, _ins3_repasar, _ins4_vamosAVer, _ins5_bonus;
        private IAudio _letsGo;
        private IAudio _tutorial1, _tutorial2, _tutorial3;
        private IAudio _sfxCorrect, _sfxIncorrect, _sfxBounce, _bgMusic;
        /// <summary>
        /// One-item sequence holding the keyboard or the tap instruction, chosen by KeyboardMode.
        /// </summary>
        private AudioSequence _reminderInstruct;
        /// <summary>
        /// Spoken word for each entry in data order, so _wordAudios[i] belongs to _data.Data[i];
        /// review reuses these clips.
        /// </summary>
        private readonly List<IAudio> _wordAudios;
        /// <summary>
        /// Four slots, one per feedback branch of WordSetFinished, each filled the first time its
        /// branch runs.
        /// </summary>
        private readonly IAudio[] _feedbackAudios = new IAudio[NUM_DISTRACTORS];
        private IAudio _currFeedback;
        /// <summary>
        /// Correct or incorrect sound picked by the last attempt and played in AttemptFinished.
        /// </summary>
        private IAudio _currSfx;
        private IAudio _correctSfx, _incorrectSfx;
        private IAudio _reviewWordAudio, _reviewDefAudio;

        // misc
        private readonly Point[] _starLocs = new Point[ATTEMPTS_PER_WORD]; // this saves the small star locations so they can be put back after a reward
        private bool[] _corrects;   // store of corrects for a set, to determine which stars get faded
        private int _currStarBg = 0;    // for tracking the number and locations of stars to use
        private Point _blobOffset; // offset between blob origin and graphic

        /// <summary>
        /// One target icon per word, in data order.
        /// </summary>
        private readonly List<VAP_FlyingObject> _flyingTargets;
        /// <summary>
        /// Four distractors per word in data order: word i owns indices 4i to 4i+3.
        /// </summary>
        private readonly List<VAP_FlyingObject> _flyingDistractors;
        /// <summary>
        /// Moves every registered icon at one shared velocity; PlayGame polls it for collisions.
        /// </summary>
        private readonly FlyingObjectManager _flyingObjectManager;

        /// <summary>
        /// Keyboard control applies only when a keyboard component exists and the device is not a
        /// touch screen.
        /// </summary>
        private bool KeyboardMode { get { return _gameKeyboard != null && !IsTouchScreen; } }

        /// <summary>
        /// Tablet play always returns -200. Keyboard play returns -300 while the right arrow is
        /// held and -150 otherwise.
        /// </summary>
        protected virtual int CurrentSpeed { get { return KeyboardMode ? (_spedUp ? FAST_SCROLL_TIME : NORM_SCROLL_TIME) : TABLET_SCROLL_TIME; } }

        // tutorial
        private bool _tutorialWaiting;
        /// <summary>
        /// Set while the right arrow is held; it changes speed only in keyboard mode.
        /// </summary>
        private bool _spedUp;
        /// <summary>
        /// Last movement wait returned by MoveBlobToLane. The tutorial waits on it so that the next
        /// section starts only after the blob lands.
        /// </summary>
        private WaitEvent _blobMoveWaitEvent;

        // scoring
        private Dictionary<string, short[]> _scores;
        /// <summary>
        /// Data indices. In review it holds each word scored below 2 corrects; in the bonus round
        /// it holds four random picks, which may repeat.
        /// </summary>
        private readonly List<int> _reviewWords = new List<int>();
        /// <summary>
        /// Plain colors already given to the player, seeded with 1, the starting color.
        /// </summary>
        private readonly List<int> _usedColors = new List<int> { 1 };
        /// <summary>
        /// Patterned colors already given; empty until the first patterned reward.
        /// </summary>
        private readonly List<int> _usedPatterns = new List<int>();

        public VocabularioAcademicoPractica(ActivityDependencies dependencies, ITime time, IAudioSyncHighlighterFactory audioSyncFactory,
          IGameKeyboardComponentFactory keyboardFactory=null) : base(dependencies) 
        {
            // Only the provider is built here; Init loads the dataset once DataSet is known.
            _dataProvider = new VocabularioAcademicoPracticaDataProvider(DynamicDataProvider);
            _audioSyncFactory = audioSyncFactory;
            _flyingTargets = new List<VAP_FlyingObject>();
            _flyingDistractors = new List<VAP_FlyingObject>();
            // The manager shares the activity's timer factory and pause manager and ticks every
            // UPDATE_INTERVAL.
            _flyingObjectManager = new FlyingObjectManager(time, Factory.ActivityTimerFactory, PauseManager, UPDATE_INTERVAL);
            _wordAudios = new List<IAudio>();

            _time = time;

            // The keyboard is optional; without it KeyboardMode is false and only taps move the
            // blob. The handlers subscribed here are removed in LetsGo.
            if (keyboardFactory != null)
            {
                _gameKeyboard = keyboardFactory.Create();
                _gameKeyboard.KeyDown += KeyboardOnKeyDown;
                _gameKeyboard.KeyUp += KeyboardOnKeyUp;
            }
        }

        /// <summary>
        /// Loads the dataset for DataSet and creates the blob cache, which Setup's InitBlob call
        /// needs before it can run.
        /// </summary>
        protected override void Init()
        {
            _data = _dataProvider.GetDatasetData(DataSet);
            _blobs = new Dictionary<string, IAnimation>();
        }

        [State(STATE_SETUP)]
        public void Setup()
        {
            // Case 0 creates the media, case 1 places it, case 2 starts motion, and case 3 moves
            // on to the intro.
            switch (StateManager.Interaction)
            {
                case 0:
                    _introVid = InitializeVideo("introVid");
                    // Cycles three backgrounds by dataset: DataSet 1 gives bg_1, 3 gives bg_3, and
                    // 4 wraps to bg_1.
                    string bgName = "bg_" + ((DataSet - 1) % 3 + 1);
                    _bg = InitializeGraphic(bgName);
                    _sfxBounce = InitializeAudio("sfxBounce", audioType: AudioType.Sfx);
                    _sfxCorrect = InitializeAudio("sfxCorrect", audioType: AudioType.Sfx);
                    _sfxIncorrect = InitializeAudio("sfxIncorrect", audioType: AudioType.Sfx);
                    _bgMusic = InitializeAudio("bgMusic", audioType: AudioType.Sfx);

                    // blob setup
                    InitBlob(_currBlobType, _currBlobColor);

                    // Two copies of the background feed the scrolling layer at the current speed,
                    // with the static _bg of the same image underneath.
                    _scrollBg = new ScrollingBackground(_time, Factory.ActivityTimerFactory, PauseManager,
                        InitializeGraphic(bgName), InitializeGraphic(bgName))
                    {
                        Speed = CurrentSpeed,
                        Visible = true,
                        ZIndex = Z_SCROLLBG
                    };

                    // star setup
                    _starMarks = new List<ISprite>();
                    // Star marks for every word are made up front, so 4 words give 12 marks.
                    int numStars = _data.Data.Count * ATTEMPTS_PER_WORD;
                    for (int i = 0; i < numStars; i++)
                    {
                        _starMarks.Add(InitializeGraphic("starMark"));
                    }
                    _starBgs = new ISprite[ATTEMPTS_PER_WORD];
                    // InitStarBg uses numSets - 1 as an index into a three-slot array, so the word
                    // count must be from 1 to 3 here.
                    InitStarBg(_data.Data.Count);
                    _corrects = new bool[ATTEMPTS_PER_WORD];

                    _correctSfx = InitializeAudio("correctSfx", audioType: AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);

                    // Builds the icons and word audio and registers each icon's download waits
                    // with this interaction.
                    InitFlyingObjects();

                    // One [corrects, attempts] pair per skill name; words that share a SkillName
                    // share one entry.
                    _scores = new Dictionary<string, short[]>();
                    foreach (VocabularioAcademicoPracticaData word in _data.Data)
                    {
                        _scores[word.SkillName] = new short[2];
                    }
                    break;
                case 1:
                    // shrink the star marks to their display size
                    foreach (ISprite star in _starMarks) star.Resize(STAR_SCALE);

                    _introVid.Location = Point.Origin;
                    _introVid.Visible = true;
                    _introVid.ZIndex = Z_VIDEO;

                    // reset every flying object
                    foreach (VAP_FlyingObject obj in _flyingTargets.Concat(_flyingDistractors)) obj.ResizeAndPosition();

                    _bg.Location = Point.Origin;
                    _bg.ZIndex = Z_BG;
                    _bg.Visible = true;

                    // star setup
                    ArrangeStarMarks();

                    // blob setup
                    _blob = GetBlob(_currBlobType, _currBlobColor);
                    // Offset from the blob's origin to its bottom centre; a 120x100 blob, for
                    // example, gives (60, 100).
                    _blobOffset = new Point(_blob.Base.Width / 2, _blob.Base.Height);

                    // Lane 1's bottom-left is (0, 364). With X forced to 100 and the offset
                    // subtracted, the blob's bottom centre lands at (100, 364).
                    Point loc = _laneRects[_currLane].BottomLeft;
                    loc.X = BLOB_X_LOCATION;
                    loc -= _blobOffset;

                    _blob.Base.Location = loc;
                    _blob.Base.ZIndex = Z_BLOB;
                    _blob.Base.Visible = true;

                    break;
                case 2:
                    // Scrolling starts here, before the intro video plays over it.
                    _scrollBg.Start();
                    _blob.Visible = true;
                    break;
                case 3:
                    StateManager.GoToState(STATE_INTRO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_INTRO)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _ins1_ayudaBlob = InitializeAudio("instruct2");
                    _ins2_ahoraMueve = InitializeAudio("instruct8");
                    // When this instruction stops, Instruction2Stopped disposes it and nulls the
                    // field, so PlayGame plays it only the first time it is entered.
                    _ins2_ahoraMueve.Stopped += Instruction2Stopped;
                    _sparkleAnim = InitializeAnimation("sparkle_anim");
                    break;
                case 1:
                    _sparkleAnim.ZIndex = Z_EFFECTS;
                    // The intro step does not advance until the video finishes.
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 2:
                    _introVid.Dispose();
                    // Input, the blob animation and the background music start once the video is
                    // gone, while the first instruction plays.
                    EnableAllInput();
                    _blob.Start();
                    WaitForAudio(_ins1_ayudaBlob);
                    AudioManager.PlaySfx(_bgMusic, 1f, true);
                    break;
                case 3:
                    // First-time players get the interactive tutorial; everyone else hears a
                    // one-line reminder.
                    StateManager.GoToState(IsFirstTimeEver ? STATE_TUTORIAL : STATE_REMINDER);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_REMINDER)]
        public void Reminder()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _reminderInstruct = new AudioSequence(new[]
                    {
                        KeyboardMode ? InitializeAudio("instruct7") : InitializeAudio("instruct6")
                    });

                    // The keyboard reminder shows arrows with no highlight sprites; the tablet
                    // reminder shows tap hints.
                    if (KeyboardMode)
                        InitKeyboardGraphics(false);
                    else
                        InitTabletGraphics();

                    break;
                case 1:
                    if (KeyboardMode) SetUpKeyboardGraphics();
                    else SetUpTabletGraphics();

                    break;
                case 2:
                    WaitForAudio(_reminderInstruct);
                    break;
                case 3:
                    // The hints are dropped before play starts. _tutorialRight is created only by
                    // InitKeyboardGraphics.
                    _tutorialUp.SafeDispose();
                    _tutorialDown.SafeDispose();
                    _tutorialRight.SafeDispose();
                    StateManager.GoToState(STATE_PLAY_GAME);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_TUTORIAL)]
        public void Tutorial()
        {
            // Three sections (up in cases 1 to 3, down in 4 to 6, fast in 7 and 8) each start,
            // play an instruction and wait for the matching input. Touch screens have only the
            // first section; their null _tutorial2 and _tutorial3 let cases 4 to 8 pass straight
            // through.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Blocks WaitForTutorialInput until CheckTutorialInput sees the input of the
                    // current section.
                    _tutorialWaiting = true;
                    if (KeyboardMode)
                    {
                        _tutorial1 = InitializeAudio("instruct3");
                        _tutorial2 = InitializeAudio("instruct4");
                        _tutorial3 = InitializeAudio("instruct5");
                        InitKeyboardGraphics(true);
                    }
                    else
                    {
                        _tutorial1 = InitializeAudio("instruct6");
                        _tutorial2 = null;
                        _tutorial3 = null;
                        InitTabletGraphics();
                    }
                    break;
                case 1:
                    if (KeyboardMode)
                    {
                        SetUpKeyboardGraphics();
                        // Sets the same anchor on all three highlight sprites so each highlight
                        // lines up with its arrow.
                        _tutorialDown.HighlightSprite.RegPoint = new Point(4, 11);
                        _tutorialUp.HighlightSprite.RegPoint = new Point(4, 11);
                        _tutorialRight.HighlightSprite.RegPoint = new Point(4, 11);
                        _tutorialUp.Highlight();
                    }
                    else
                    {
                        SetUpTabletGraphics();
                    }
                    // The section starts before its instruction plays, so input given during the
                    // instruction already counts.
                    StartTutorialSection(TutorialInput.MoveUp);
                    WaitForInstruction(_tutorial1);
                    // The timeout manager gets 15000 here, is restarted at each later section and
                    // is stopped in case 10.
                    TimeOutManager.Start(15000);
                    break;
                case 2:
                    // Repeats this step until the expected input arrives.
                    WaitForTutorialInput();
                    break;
                case 3:
                    _tutorialUp.Unhighlight();
                    // Waits for the blob to finish sliding into its new lane before the next
                    // section begins.
                    StateManager.WaitFor(_blobMoveWaitEvent);
                    break;
                case 4:
                    if (KeyboardMode) _tutorialDown.Highlight();
                    else
                    {
                        // On touch screens both tap hints are hidden once the single section is
                        // done.
                        _tutorialUp.Visible = false;
                        _tutorialDown.Visible = false;
                    }
                    if (_tutorial2 != null)
                    {
                        StartTutorialSection(TutorialInput.MoveDown);
                        WaitForInstruction(_tutorial2);
                        TimeOutManager.Restart();
                    }
                    break;
                case 5:
                    if (_tutorial2 != null)
                    {
                        WaitForTutorialInput();
                    }
                    break;
                case 6:
                    if (_tutorial2 != null)
                    {
                        _tutorialDown.Unhighlight();
                        StateManager.WaitFor(_blobMoveWaitEvent);
                    }
                    break;
                case 7:
                    if (KeyboardMode) _tutorialRight.Highlight();
                    if (_tutorial3 != null)
                    {
                        StartTutorialSection(TutorialInput.MoveFast);
                        WaitForInstruction(_tutorial3);
                        TimeOutManager.Restart();
                    }
                    break;
                case 8:
                    if (_tutorial3 != null)
                    {
                        WaitForTutorialInput();
                    }
                    break;
                case 9:
                    break;
                case 10:
                    // The timeout stops and the hints are disposed before play begins.
                    TimeOutManager.Stop();
                    _tutorialUp.SafeDispose();
                    _tutorialDown.SafeDispose();
                    _tutorialRight.SafeDispose();
					StateManager.GoToState(STATE_PLAY_GAME);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_PLAY_GAME)]
        public void PlayGame()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The field is non-null only on the first entry; Instruction2Stopped clears it
                    // afterwards.
                    if (_ins2_ahoraMueve != null)
                    {
                        WaitForAudio(_ins2_ahoraMueve);
                    }
                    break;
                case 1:
                    // Each pass through case 1 launches one attempt and speaks the target word.
                    SetUpWordAttempt();
                    WaitForInstruction(_wordAudios[_currSet]);
                    break;
                case 2:
                    // Polled repeatedly. The first icon overlapping the blob's collider decides
                    // the attempt, whether it is the target or a distractor.
                    IFlyingObject collided = _flyingObjectManager.AllFlyingObjects.FirstOrDefault(f => f.IsCollidingWith(_blob.Collider));

                    // An attempt ends on a hit, or when every moving icon is past X < -110, which
                    // counts as a miss.
                    if (collided != null || _flyingObjectManager.EnabledFlyingObjects.All(f => f.Location.X < -ICON_WIDTH))
                    {
                        // Places the sparkle relative to the icon that was hit; a miss falls back
                        // to the origin, and the sparkle is not used then.
                        Point loc = collided != null ? collided.Location + new Point(-84, -91) : Point.Origin;
                        // All moving icons are stopped and parked offscreen so that none can be
                        // hit again during feedback.
                        foreach (IFlyingObject f in _flyingObjectManager.EnabledFlyingObjects)
                        {
                            f.MovementEnabled = false;
                            f.Location = OFFSCREEN_LOC;
                        }
                        // A miss scores the same as catching a distractor.
                        if (collided == null || !collided.Correct)
                        {
                            IncorrectObject();
                            _blob.PlayIncorrect();
                        }
                        else
                        {
                            CorrectObject();
                            _sparkleAnim.Location = loc;
                            _sparkleAnim.Play();
                            _blob.PlayCorrect();
                        }

                        // Two corrects in a row re-spread the two lit marks across the word's box
                        // and skip the spare third mark. For word 0, _currStar is 1 here, so marks
                        // 0 and 1 spread out and _currStar ends at 3, the first mark of word 1.
                        if (_currLevel == GameLevel.Normal && _corrects[0] && _corrects[1])
                        {
                            PlaceStarsInBox(_starMarks.Skip(_currStar - 1).Take(2), GetStarBox(_currSet));
                            _currStar++;
                        }
                        _currStar++;
                        StateManager.GoToState(STATE_ATTEMPT_FINISHED);
                    }
                    // While nothing has ended the attempt, this keeps case 2 polling.
                    StateManager.RepeatInteraction();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_ATTEMPT_FINISHED)]
        public void AttemptFinished()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The count rises before routing, so case 1 sees the attempts finished so far.
                    _currInSet++;
                    // Waits for the result sound at half volume and a one-second pause.
                    StateManager.WaitFor(AudioManager.PlaySfx(_currSfx, 0.5f));
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    // Bonus words end after one attempt and review words after two. Normal words
                    // end after two corrects in the first two attempts or after three attempts:
                    // wrong then right leads to a third attempt.
                    if (_currLevel == GameLevel.Bonus)
                    {
                        StateManager.GoToState(STATE_REVIEW_WORD_FINISHED);
                    }
                    else if (_currLevel == GameLevel.Review && _currInSet > 1)
                    {
                        StateManager.GoToState(STATE_REVIEW_WORD_FINISHED);
                    }
                    else if (_corrects[0] && _corrects[1])
                    {
                        StateManager.GoToState(STATE_WORD_SET_FINISHED);
                    }
                    else if (_currInSet > 2)
                    {
                        StateManager.GoToState(STATE_WORD_SET_FINISHED);
                    }
                    else
                    {
                        StateManager.GoToState(STATE_PLAY_GAME);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_WORD_SET_FINISHED)]
        public void WordSetFinished()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any word with fewer than two corrects is queued for the review round.
                    if (_scores[_data.Data[_currSet].SkillName][0] < 2)
                    {
                        _reviewWords.Add(_currSet);
                    }
                    // Feedback by score. 0 or 1 corrects gives no reward, two corrects over three
                    // attempts gives a new plain color, and two corrects in two attempts, the else
                    // branch, gives a patterned blob.
                    if (_scores[_data.Data[_currSet].SkillName][0] == 0)
                    {
                        _currFeedback = _feedbackAudios[0] ?? (_feedbackAudios[0] = InitializeAudio("instruct9", audioType: AudioType.Dialog));
                        _rewardLevel = 0;
                    }
                    else if (_scores[_data.Data[_currSet].SkillName][0] == 1)
                    {
                        _currFeedback = _feedbackAudios[1] ?? (_feedbackAudios[1] = InitializeAudio("instruct10", audioType: AudioType.Dialog));
                        _rewardLevel = 0;
                    }
                    else if (_scores[_data.Data[_currSet].SkillName][0] == 2 && _scores[_data.Data[_currSet].SkillName][1] == 3)
                    {
                        _currFeedback = _feedbackAudios[2] ?? (_feedbackAudios[2] = InitializeAudio("instruct11", audioType: AudioType.Dialog));
                        InitBlob(patterned: false);
                        _rewardLevel = 1;
                    }
                    else
                    {
                        _currFeedback = _feedbackAudios[3] ?? (_feedbackAudios[3] = InitializeAudio("instruct12", audioType: AudioType.Dialog));
                        InitBlob(patterned: true);
                        _rewardLevel = 2;
                    }
                    // The transform animation is loaded only once, the first time a reward is
                    // earned.
                    if (_rewardLevel > 0 && _transformAnim == null)
                    {
                        _transformAnim = InitializeAnimation("transform_anim");
                    }
                    break;
                case 1:
                    DisableAllInput();

                    // move stars to big positions
                    List<ISprite> stars = _starMarks.Skip(_currSet * ATTEMPTS_PER_WORD).Take(ATTEMPTS_PER_WORD).ToList();
                    // Word set N owns marks 3N to 3N+2. Their small positions are saved so that
                    // case 2 can put them back.
                    for (int i = 0; i < ATTEMPTS_PER_WORD; i++)
                    {
                        ISprite star = stars[i];
                        _starLocs[i] = star.Location;
                        StateManager.WaitFor(star.ResizeTo(0.8, 1000));
                        StateManager.WaitFor(star.MoveTo(_bigStarLocs[i], 1000));
                    }
                    WaitForAudio(_currFeedback);
                    if (_rewardLevel > 0)
                    {
                        _transformAnim.ZIndex = Z_EFFECTS;
                        // Centres the transform effect on the blob's origin before TransformBlob
                        // swaps in the new look.
                        _transformAnim.Location = _blob.Base.Location + new Point(-58, -66);
                        _transformAnim.Visible = true;
                        _transformAnim.Play();
                        TransformBlob();
                    }
                    break;
                case 2:
                    // Input comes back while the stars shrink and return to their saved places.
                    EnableAllInput();
                    stars = _starMarks.Skip(_currSet * ATTEMPTS_PER_WORD).Take(ATTEMPTS_PER_WORD).ToList();
                    for (int i = 0; i < ATTEMPTS_PER_WORD; i++)
                    {
                        ISprite star = stars[i];
                        StateManager.WaitFor(star.ResizeTo(STAR_SCALE, 1000));
                        StateManager.WaitFor(star.MoveTo(_starLocs[i], 1000));
                    }
                    break;
                case 3:
                    // Moves to the next word with fresh attempt counters.
                    _currSet++;
                    _currInSet = 0;
                    _corrects = new bool[ATTEMPTS_PER_WORD];

                    // With words left, play continues. Otherwise this case ends, and case 4 starts
                    // review if any word scored below 2, else the bonus round.
                    if (_currSet < _flyingTargets.Count)
                    {
                        StateManager.GoToState(STATE_PLAY_GAME);
                    }
                    break;
                case 4:
                    StateManager.GoToState(_reviewWords.Any() ? STATE_REVIEW_START : STATE_BONUS_START);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_REVIEW_START)]
        public void ReviewStart()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Matches the blob the player now wears; a plain color 1 blob loads
                    // blob_1_review.
                    _reviewBlob = InitializeAnimation(BLOB_TYPES[_currBlobType] + "_" + _currBlobColor + "_review");
                    _currLevel = GameLevel.Review;
                    DisableAllInput();
                    // Resets any held right-arrow speed, since keyboard input is disabled just
                    // before.
                    SlowDown();
                    // Chooses the singular or plural instruction by the number of review words.
                    _ins3_repasar = InitializeAudio((_reviewWords.Count > 1 ? "instruct14" : "instruct13"));
                    _ins4_vamosAVer = InitializeAudio("instruct15", audioType: AudioType.Dialog);
                    _reviewScreen = InitializeGraphic("reviewScreen");
                    // Prepares a star background with one group per review word; ReviewWord shows
                    // it when play resumes.
                    InitStarBg(_reviewWords.Count);
                    foreach (ISprite star in _starMarks) star.Visible = false;
                    break;
                case 1:
                    _reviewBlob.ZIndex = Z_VIDEO;
                    _reviewBlob.Location = Point.Origin;
                    // The blob is muted for the review screen, and ReviewWord restores volume 1
                    // when play resumes.
                    _blob.SfxVolume = 0;
                    break;
                case 2:
                    _blob.Visible = false;
                    _scrollBg.Pause();
                    _reviewScreen.Visible = true;
                    _reviewScreen.ZIndex = Z_INTERFACE;
                    // Centres the review screen horizontally: a 600-wide screen lands at x = 100.
                    _reviewScreen.Location = new Point((800 - _reviewScreen.Width) / 2, 60);
                    _wordTxt = InitializeText("", 360, 40, new Point(225, 70), fontSize: 24);
                    _wordTxt.ZIndex = Z_INTERFACE;
                    _wordTxt.TextAlignment = TextAlignment.Center;
                    _wordTxt.SetHighlightColor(Colors.Orange);
                    _defTxt = InitializeText("", 650, 100, new Point(85, 415), fontSize: 24);
                    _defTxt.ZIndex = Z_INTERFACE;
                    _defTxt.TextAlignment = TextAlignment.Center;
                    _defTxt.SetHighlightColor(Colors.Orange);
                    WaitForAudio(_ins3_repasar);
                    _reviewBlob.Play();
                    break;
                case 3:
                    StateManager.GoToState(STATE_REVIEW_WORD);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_REVIEW_WORD)]
        public void ReviewWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Post-increment reads the current review word and advances, so case 5 knows
                    // whether more remain.
                    int word = _reviewWords[_currReviewWord++];
                    _wordTxt.SetText(_data.Data[word].TargetWord);
                    _defTxt.SetText(_data.Data[word].Definition);
                    // Drops the previous word's icon before loading this one.
                    _reviewIcon.SafeDispose();
                    _reviewIcon = InitializeGraphic(GetIconName(_data.Data[word].TargetWord));
                    // Reuses the word clip loaded in InitFlyingObjects; only the definition clip
                    // is loaded here.
                    _reviewWordAudio = _wordAudios[word];
                    _reviewDefAudio = InitializeAudio(GetDefinitionAudioName(_data.Data[word].TargetWord), audioType: AudioType.Dialog);
                    break;
                case 1:
                    _reviewIcon.Resize(280, 280, true, true, false);
                    _reviewIcon.Location = new Point(260, 125);
                    _reviewIcon.ZIndex = Z_INTERFACE;
                    _reviewIcon.Visible = true;

                    // A new highlighter is built per word, tying the definition audio to _defTxt.
                    _audioSync = _audioSyncFactory.Create(_reviewDefAudio, _defTxt);
                    _audioSync.Enable();

                    break;
                case 2:
                    _wordTxt.Highlight();
                    WaitForAudio(_reviewWordAudio);
                    break;
                case 3:
                    _wordTxt.Unhighlight();
                    WaitForAudio(_reviewDefAudio);
                    break;
                case 4:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 5:
                    // Loops back while words remain; otherwise case 6 plays the closing line.
                    if (_currReviewWord < _reviewWords.Count)
                    {
                        StateManager.GoToState(STATE_REVIEW_WORD);
                    }
                    break;
                case 6:
                    _reviewBlob.Play(false);
                    WaitForAudio(_ins4_vamosAVer);
                    break;
                case 7:
                    // Restores the play field and removes the review screen before review play
                    // starts.
                    _blob.Visible = true;
                    _blob.SfxVolume = 1;
                    _scrollBg.Resume();
                    _wordTxt.Dispose();
                    _defTxt.Dispose();
                    _reviewScreen.Dispose();
                    _reviewIcon.Dispose();
                    _reviewBlob.Dispose();
                    // Review play starts at the first review word; ReviewWordFinished steps
                    // through the rest.
                    _currReviewWord = 0;
                    _currSet = _reviewWords[_currReviewWord];
                    EnableAllInput();
                    // At Review level this lays out two marks per review word.
                    ArrangeStarMarks();
                    StateManager.GoToState(STATE_PLAY_GAME);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_REVIEW_WORD_FINISHED)]
        public void ReviewWordFinished()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Pre-increment moves to the next word. After the last one this case ends and
                    // case 1 goes to the outro.
                    if (++_currReviewWord < _reviewWords.Count)
                    {
                        _currSet = _reviewWords[_currReviewWord];
                        _currInSet = 0;
                        _corrects = new bool[ATTEMPTS_PER_WORD];
                        StateManager.GoToState(STATE_PLAY_GAME);
                    }
                    break;
                case 1:
                    StateManager.GoToState(STATE_OUTRO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_BONUS_START)]
        public void StartBonusRound()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _ins5_bonus = InitializeAudio("instruct16", audioType: AudioType.Dialog);

                    // Review counters are reused for the bonus words.
                    _currLevel = GameLevel.Bonus;
                    _currReviewWord = 0;
                    _reviewWords.Clear();
                    // Four random word indices; the same word can come up more than once.
                    for (int i = 0; i < NUM_BLOB_COLORS - 1; i++)
                    {
                        _reviewWords.Add(RandomFactory.Next(_data.Data.Count));
                    }
                    _currSet = _reviewWords[_currReviewWord];
                    // One star box holding four marks, one per bonus word.
                    InitStarBg(1);
                    ArrangeStarMarks();
                    break;
                case 1:
                    WaitForAudio(_ins5_bonus);
                    break;
                case 2:
                    EnableAllInput();
                    StateManager.GoToState(STATE_PLAY_GAME);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_OUTRO)]
        public void Outro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reports the [corrects, attempts] pairs gathered in Normal play.
                    SetPercentageScoresData(_scores);
                    DisableAllInput();
                    // The outro video reuses the _introVid field.
                    _introVid = InitializeVideo("outroVid");
                    _letsGo = InitializeAudio("instruct18", audioType: AudioType.Dialog);
                    // The LetsGo button stays highlighted while this line plays; the handlers are
                    // removed in LetsGo.
                    _letsGo.Started += LetsGoStarted;
                    _letsGo.Stopped += LetsGoStopped;
                    break;
                case 1:
                    _introVid.Location = Point.Origin;
                    _introVid.ZIndex = Z_VIDEO;
                    _introVid.Visible = true;
                    // The blob is removed and all audio stopped before the outro video plays.
                    _blob.SafeDispose();
                    AudioManager.InterruptAllAudio();
                    break;
                case 2:
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 3:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    EnableUserInput(15000, false);
                    break;
                case 4:
                    AudioManager.PlayInstruction(_letsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void Instruction2Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            // Unhooks the handler before disposing, then nulls the field so that PlayGame skips
            // this instruction later.
            if (_ins2_ahoraMueve != null) _ins2_ahoraMueve.Stopped -= Instruction2Stopped;
            _ins2_ahoraMueve.SafeDispose();
            _ins2_ahoraMueve = null;
        }

        // for instruction 18
        private void LetsGoStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Unhighlight(NavBarButton.LetsGo);
        }

        private void LetsGoStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Highlight(NavBarButton.LetsGo);
        }

        /// <summary>
        /// On touch screens, tapping inside any lane moves the blob there. Every tap reports
        /// MoveUp, which is the only tablet tutorial section. The base handler always runs.
        /// </summary>
        public override void PressBegan(Point pressPoint, ISprite sprite)
        {
            if (!KeyboardMode)
            {
                for (int i = 0; i < _laneRects.Length; i++)
                {
                    if (!_laneRects[i].Contains(pressPoint)) continue;
                    MoveBlobToLane(i);
                    CheckTutorialInput(TutorialInput.MoveUp);
                    break;
                }
            }

            base.PressBegan(pressPoint, sprite);
        }

        /// <summary>
        /// Up and down are ignored at the top and bottom lanes. Holding right switches to fast
        /// speed until the key is released.
        /// </summary>
        private void KeyboardOnKeyDown(object sender, InputArgs inputArgs)
        {
            switch (inputArgs.LastInput)
            {
                case KeyCode.KeyUp:
                    if (_currLane == 0) return;
                    MoveBlobToLane(_currLane - 1);
                    CheckTutorialInput(TutorialInput.MoveUp);
                    break;
                case KeyCode.KeyDown:
                    if (_currLane == _laneRects.Length - 1) return;
                    MoveBlobToLane(_currLane + 1);
                    CheckTutorialInput(TutorialInput.MoveDown);
                    break;
                case KeyCode.KeyRight:
                    SpeedUp();
                    CheckTutorialInput(TutorialInput.MoveFast);
                    break;
            }
        }
        /// <summary>
        /// Releasing the right arrow drops back to normal speed.
        /// </summary>
        private void KeyboardOnKeyUp(object sender, InputArgs inputArgs)
        {
            KeyCode code = inputArgs.LastInput;
            switch (code)
            {
                case KeyCode.KeyRight:
                    SlowDown();
                    break;
            }
        }
        /// <summary>
        /// Releases the blob, scroller, icon manager and the event handlers added in the
        /// constructor and in Outro, then hands off to the base.
        /// </summary>
        public override void LetsGo()
        {
            _blob.SafeDispose();
            _scrollBg.SafeDispose();
            _flyingObjectManager.Dispose();
            if (_gameKeyboard != null)
            {
                _gameKeyboard.KeyDown -= KeyboardOnKeyDown;
                _gameKeyboard.KeyUp -= KeyboardOnKeyUp;
            }
            _letsGo.Started -= LetsGoStarted;
            _letsGo.Stopped -= LetsGoStopped;
            base.LetsGo();
        }

        /// <summary>
        /// Per word, adds one target, four distractors and the word audio, all in data order. Word
        /// i therefore sits at _flyingTargets[i], _flyingDistractors[4i..4i+3] and _wordAudios[i].
        /// </summary>
        private void InitFlyingObjects()
        {
            foreach (VocabularioAcademicoPracticaData d in _data.Data)
            {
                _flyingTargets.Add(new VAP_FlyingObject(Factory.GraphicFactory, MediaSet, GetIconName(d.TargetWord), "iconBg")
                { Correct = true, IconArea = ICON_AREA });

                _flyingDistractors.Add(new VAP_FlyingObject(Factory.GraphicFactory, MediaSet, GetIconName(d.Distractor1), "iconBg")
                { Correct = false, IconArea = ICON_AREA });
                _flyingDistractors.Add(new VAP_FlyingObject(Factory.GraphicFactory, MediaSet, GetIconName(d.Distractor2), "iconBg")
                { Correct = false, IconArea = ICON_AREA });
                _flyingDistractors.Add(new VAP_FlyingObject(Factory.GraphicFactory, MediaSet, GetIconName(d.Distractor3), "iconBg")
                { Correct = false, IconArea = ICON_AREA });
                _flyingDistractors.Add(new VAP_FlyingObject(Factory.GraphicFactory, MediaSet, GetIconName(d.Distractor4), "iconBg")
                { Correct = false, IconArea = ICON_AREA });

                _wordAudios.Add(InitializeAudio(GetWordAudioName(d.TargetWord), audioType: AudioType.Dialog));
            }

            // Every icon starts visible but parked offscreen and is registered with the manager.
            foreach (VAP_FlyingObject f in _flyingTargets.Concat(_flyingDistractors))
            {
                f.ZIndex = Z_FLYING_OBJECTS;
                f.Visible = true;
                f.Location = OFFSCREEN_LOC;
                f.IconBG.Enable();
                _flyingObjectManager.AddFlyingObject(f);
                // Each download wait goes to StateManager.WaitFor, so Setup does not advance until
                // the icons load.
                foreach (DownloadWaitEvent waitEvent in f.Download())
                    StateManager.WaitFor(waitEvent);
            }
        }

        /// <summary>
        /// Puts the tap hints at x = 150, vertically centred on the top and bottom lanes.
        /// </summary>
        private void SetUpTabletGraphics()
        {
            _tutorialUp.ZIndex = Z_INTERFACE;
            _tutorialDown.ZIndex = Z_INTERFACE;
            _tutorialUp.CenterRegPoint(false, true);
            _tutorialDown.CenterRegPoint(false, true);
            _tutorialUp.Location = new Point(150, _laneRects[0].Center.Y);
            _tutorialDown.Location = new Point(150, _laneRects[2].Center.Y);

            _tutorialUp.Visible = true;
            _tutorialDown.Visible = true;
        }

        /// <summary>
        /// Stacks the arrows around the middle lane's centre (y = 289): up sits half its height
        /// plus 10 above, down the same amount below, and right sits one arrow width plus 10
        /// further along.
        /// </summary>
        private void SetUpKeyboardGraphics()
        {
            _tutorialUp.ZIndex = Z_INTERFACE;
            _tutorialDown.ZIndex = Z_INTERFACE;
            _tutorialRight.ZIndex = Z_INTERFACE;
            _tutorialUp.CenterRegPoint(false, true);
            _tutorialDown.CenterRegPoint(false, true);
            _tutorialRight.CenterRegPoint(false, true);
            _tutorialUp.Location = new Point(200, _laneRects[1].Center.Y - _tutorialUp.Height / 2 - 10);
            _tutorialDown.Location = new Point(200, _laneRects[1].Center.Y + _tutorialUp.Height / 2 + 10);
            _tutorialRight.Location = new Point(200 + _tutorialRight.Width + 10, _laneRects[1].Center.Y);

            _tutorialDown.Visible = true;
            _tutorialRight.Visible = true;
            _tutorialUp.Visible = true;
        }

        private void InitTabletGraphics()
        {
            _tutorialUp = InitializeGraphic("tabletTap");
            _tutorialDown = InitializeGraphic("tabletTap");
        }

        /// <summary>
        /// Highlight sprites are loaded only for the tutorial, which is the only place that
        /// highlights the arrows.
        /// </summary>
        private void InitKeyboardGraphics(bool tutorial)
        {
            _tutorialUp = InitializeGraphic("upArrow");
            _tutorialDown = InitializeGraphic("downArrow");
            _tutorialRight = InitializeGraphic("rightArrow");
            if (tutorial)
            {
                _tutorialUp.HighlightSprite = InitializeGraphic("upArrow_hi");
                _tutorialDown.HighlightSprite = InitializeGraphic("downArrow_hi");
                _tutorialRight.HighlightSprite = InitializeGraphic("rightArrow_hi");
            }
        }

        /// <summary>
        /// Asset names come from the word with spaces turned into underscores and lowercased: "Big
        /// Word" gives icon_big_word. The two helpers below apply the same rule.
        /// </summary>
        private string GetIconName(string s)
        {
            return "icon_" + s.Replace(' ', '_').ToLower();
        }

        private string GetWordAudioName(string s)
        {
            return "word_" + s.Replace(' ', '_').ToLower();
        }

        private string GetDefinitionAudioName(string s)
        {
            return "def_" + s.Replace(' ', '_').ToLower();
        }

        /// <summary>
        /// Shuffles three lanes and the four decoys, then sends the target and two random decoys of
        /// the current word into different lanes.
        /// </summary>
        private void SetUpWordAttempt()
        {
            var laneList = new List<int> { 0, 1, 2 };
            var decoyList = new List<int> { 0, 1, 2, 3 };

            laneList.Shuffle(RandomFactory);
            decoyList.Shuffle(RandomFactory);

            VAP_FlyingObject target = _flyingTargets[_currSet];
            // Distractor slots for the current word: word 2 with decoy pick 3 uses index 2*4+3 =
            // 11.
            VAP_FlyingObject distractor1 = _flyingDistractors[_currSet * NUM_DISTRACTORS + decoyList[0]];
            VAP_FlyingObject distractor2 = _flyingDistractors[_currSet * NUM_DISTRACTORS + decoyList[1]];

            target.MovementEnabled = true;
            distractor1.MovementEnabled = true;
            distractor2.MovementEnabled = true;

            MoveFlyingObjectToLane(target, laneList[0]);
            MoveFlyingObjectToLane(distractor1, laneList[1]);
            MoveFlyingObjectToLane(distractor2, laneList[2]);

            // The icons move at the current speed so they keep pace with the background.
            _flyingObjectManager.Velocity = new Point(CurrentSpeed, 0);
            _flyingObjectManager.Start();
        }

        /// <summary>
        /// Records the blob type and color, then loads the four expression animations unless that
        /// combination is already cached, e.g. blobPatterned_3_blink.
        /// </summary>
        private void InitBlob(int type, int color)
        {
            _currBlobType = type;
            _currBlobColor = color;

            string name = BLOB_TYPES[type] + "_" + color + "_" + BLOB_EXPRESSIONS[0];
            // The first expression stands for all four, since they are always loaded together.
            if (_blobs.ContainsKey(name)) return;

            foreach (string expr in BLOB_EXPRESSIONS)
            {
                name = BLOB_TYPES[type] + "_" + color + "_" + expr;
                _blobs[name] = InitializeAnimation(name);
            }
        }

        /// <summary>
        /// Chooses an unused color for a plain or patterned blob. With plain colors {1, 4} used,
        /// the choice is among 2, 3 and 5, and the pick is then marked used.
        /// </summary>
        private void InitBlob(bool patterned)
        {
            int type = patterned ? 1 : 0;

            List<int> allColors = patterned ? _usedPatterns : _usedColors;
            List<int> openColors = new List<int>();

            for (int i = 1; i <= NUM_BLOB_COLORS; i++) openColors.Add(i);
            foreach (int c in allColors) openColors.Remove(c);

            int color = openColors[RandomFactory.Next(openColors.Count)];
            allColors.Add(color);
            InitBlob(type, color);
        }

        /// <summary>
        /// Builds a new blob from the cached animations. InitBlob must have loaded this type and
        /// color first, or the dictionary lookup throws.
        /// </summary>
        private AnimatedBlob GetBlob(int type, int color)
        {
            return new AnimatedBlob(AudioManager, Factory.RectangleFactory,
                _blobs[BLOB_TYPES[type] + "_" + color + "_" + BLOB_EXPRESSIONS[0]],
                _blobs[BLOB_TYPES[type] + "_" + color + "_" + BLOB_EXPRESSIONS[1]],
                _blobs[BLOB_TYPES[type] + "_" + color + "_" + BLOB_EXPRESSIONS[2]],
                _blobs[BLOB_TYPES[type] + "_" + color + "_" + BLOB_EXPRESSIONS[3]],
                _sfxBounce, _sfxCorrect, _sfxIncorrect);
        }

        /// <summary>
        /// Review uses two marks per word, bonus one group of four, and normal play three per word.
        /// Each group starts at i * stickerLength in _starMarks.
        /// </summary>
        private void ArrangeStarMarks()
        {
            // evenly distribute the marks in groups, one group per section
            _currStar = 0;
            int stickerLength = ATTEMPTS_PER_WORD;
            int numStickers = _data.Data.Count;
            if (_currLevel == GameLevel.Review)
            {
                stickerLength = ATTEMPTS_PER_WORD - 1;
                numStickers = _reviewWords.Count;
            }
            else if (_currLevel == GameLevel.Bonus)
            {
                stickerLength = ATTEMPTS_PER_WORD + 1;
                numStickers = 1;
            }
            // Shows the background chosen by the last InitStarBg call at the top-left.
            _starBgs[_currStarBg].Visible = true;
            _starBgs[_currStarBg].ZIndex = Z_INTERFACE;
            _starBgs[_currStarBg].Location = Point.Origin;
            for (int i = 0; i < numStickers; i++)
            {
                PlaceStarsInBox(_starMarks.Skip(i * stickerLength).Take(stickerLength), GetStarBox(i));
            }

            // All marks start hidden at full opacity; CorrectObject and IncorrectObject reveal
            // them one at a time.
            foreach (ISprite s in _starMarks)
            {
                s.Visible = false;
                s.Opacity = 1;
                s.ZIndex = Z_VIDEO;
            }
        }

        /// <summary>
        /// One group takes the middle box (2). Two groups take boxes 1 and 3. Three groups take
        /// boxes 0, 2 and 4.
        /// </summary>
        private Rect GetStarBox(int set)
        {
            if (_currStarBg == 0 || (_currStarBg == 2 && set == 1)) return _starRects[2];
            else if (_currStarBg == 1) return set == 0 ? _starRects[1] : _starRects[3];
            else return set == 0 ? _starRects[0] : _starRects[4];
        }

        /// <summary>
        /// Hides the current background, then selects and loads on first use the one for numSets
        /// groups. numSets must be from 1 to 3.
        /// </summary>
        private void InitStarBg(int numSets)
        {
            // handle removing the old graphic
            if (_starBgs[_currStarBg] != null) _starBgs[_currStarBg].Visible = false;
            _currStarBg = numSets - 1;
            _starBgs[_currStarBg] = _starBgs[_currStarBg] ?? InitializeGraphic("starBg_" + numSets);
        }

        private void PlaceStarsInBox(IEnumerable<ISprite> stars, Rect box)
        {
            // Centres the marks vertically in the 44-high box; 20-high marks, for example, sit 12
            // pixels down.
            double offsetY = (box.Height - _starMarks.First().Height) / 2;
            stars.EvenlyDistribute(new Point(box.X, box.Y + offsetY), new Point(box.X + box.Width, box.Y + offsetY));
        }

        /// <summary>
        /// Sends the blob to a lane with its bottom centre at x = 100 on that lane's bottom edge.
        /// Requests are ignored while a move is running.
        /// </summary>
        private void MoveBlobToLane(int lane)
        {
            if (_blob.IsMoving) return;
            // Moves upward use EaseOutQuad and moves downward use EaseInQuad.
            EaseType direction = lane < _currLane ? EaseType.EaseOutQuad : EaseType.EaseInQuad;

            _currLane = lane;
            Point loc = _laneRects[lane].BottomLeft;
            loc.X = BLOB_X_LOCATION;
            loc -= _blobOffset;

			// MoveTo is called once for each expression with the same target; the tutorial waits
			// on the last returned event.
			for (int i=0; i<BLOB_EXPRESSIONS.Length; i++)
                _blobMoveWaitEvent = _blob.MoveTo(loc, BLOB_MOVE_TIME, direction);
        }

        /// <summary>
        /// Starts the icon right of the screen, past its own width plus a random stagger in
        /// 25-pixel steps, with its bottom on the lane's bottom edge.
        /// </summary>
        private void MoveFlyingObjectToLane(VAP_FlyingObject f, int lane)
        {
            Point loc = _laneRects[lane].BottomLeft;
            loc.X = 800 + f.IconBG.Width + RandomFactory.Next(MAX_ICON_SCATTERING / ICON_SCATTERING_INTERVAL) * ICON_SCATTERING_INTERVAL;
            loc.Y -= f.IconBG.Height;
            f.Location = loc;
        }

        /// <summary>
        /// Both the background and the icons change speed together, so they stay in step.
        /// </summary>
        private void SpeedUp()
        {
            _spedUp = true;
            _scrollBg.Speed = CurrentSpeed;
            _flyingObjectManager.X_Velocity = CurrentSpeed;
        }
        private void SlowDown()
        {
            _spedUp = false;
            _scrollBg.Speed = CurrentSpeed;
            _flyingObjectManager.X_Velocity = CurrentSpeed;
        }

        /// <summary>
        /// In Normal play this adds to both corrects and attempts. In every level it lights the
        /// next mark fully and records the hit for the current attempt.
        /// </summary>
        private void CorrectObject()
        {
            if (_currLevel == GameLevel.Normal)
            {
                _scores[_data.Data[_currSet].SkillName][0]++;
                _scores[_data.Data[_currSet].SkillName][1]++;
            }
            _starMarks[_currStar].Visible = true;
            _corrects[_currInSet] = true;
            _currSfx = _correctSfx;
        }

        /// <summary>
        /// In Normal play only attempts go up. The mark is shown at 40% opacity to show the miss.
        /// </summary>
        private void IncorrectObject()
        {
            if (_currLevel == GameLevel.Normal)
            {
                _scores[_data.Data[_currSet].SkillName][1]++;
            }
            ISprite star = _starMarks[_currStar];
            star.Opacity = 0.4;
            star.Visible = true;
            _currSfx = _incorrectSfx;
        }

        /// <summary>
        /// Swaps in a blob for the newly chosen type and color at the old one's position and layer.
        /// It resumes from the old blob's frame and plays the correct reaction before the old blob
        /// is disposed.
        /// </summary>
        private void TransformBlob()
        {
            AnimatedBlob old = _blob;
            _blob = GetBlob(_currBlobType, _currBlobColor);
            _blob.Base.Location = old.Base.Location;
            _blob.Base.ZIndex = old.Base.ZIndex;
            _blob.Visible = true;
            _blob.Start(old.CurrentFrame);
            _blob.PlayCorrect();
            old.SafeDispose();
        }

        /// <summary>
        /// Matching input clears the wait; any other input sets it again.
        /// </summary>
        private void CheckTutorialInput(TutorialInput input)
        {
            _tutorialWaiting = input != _currTutorialSection;
        }

        /// <summary>
        /// Turning input on also stops the timeout manager.
        /// </summary>
        private void EnableAllInput()
        {
            if (KeyboardMode)
            {
                _gameKeyboard.Enable();
            }
            EnableUserInput();
            TimeOutManager.Stop();
        }

        private void DisableAllInput()
        {
            if (KeyboardMode)
            {
                _gameKeyboard.Disable();
                // Resets speed, since no key-up event can arrive while the keyboard is disabled.
                SlowDown();
            }
            DisableUserInput(true);
        }

        /// <summary>
        /// Keeps the current tutorial step repeating until the expected input arrives.
        /// </summary>
        private void WaitForTutorialInput()
        {
            if (_tutorialWaiting) StateManager.RepeatInteraction();
        }

        private void StartTutorialSection(TutorialInput input)
        {
            _currTutorialSection = input;
            _tutorialWaiting = true;
        }

        /// <summary>
        /// Read-only protected accessors that let derived classes inspect internal state.
        /// </summary>
        protected FlyingObjectManager test_flyingObjectManager { get { return _flyingObjectManager; } }
        protected Rect[] test_laneRects { get { return _laneRects; } }
        protected int test_currLane { get { return _currLane; } }
        protected int test_currStar { get { return _currStar; } }
        protected int test_currInSet { get { return _currInSet; } }
        protected int test_currSet { get { return _currSet; } }
        protected int test_currReviewWord { get { return _currReviewWord; } }
        protected List<ISprite> test_starMarks { get { return _starMarks; } }
        protected List<int> test_reviewWords { get { return _reviewWords; } }
        protected GameLevel test_currLevel { get { return _currLevel; } }
        /// <summary>
        /// The four methods below build synthetic key events and pass them straight to the key
        /// handlers, bypassing the keyboard component.
        /// </summary>
        protected void FakeKeyboardUp()
        {
            InputArgs inputArgs = new InputArgs("", KeyCode.KeyUp);
            KeyboardOnKeyDown(null, inputArgs);
        }
        protected void FakeKeyboardDown()
        {
            InputArgs inputArgs = new InputArgs("", KeyCode.KeyDown);
            KeyboardOnKeyDown(null, inputArgs);
        }
        protected void FakeKeyboardRightPress()
        {
            InputArgs inputArgs = new InputArgs("", KeyCode.KeyRight);
            KeyboardOnKeyDown(null, inputArgs);
        }
        protected void FakeKeyboardRightRelease()
        {
            InputArgs inputArgs = new InputArgs("", KeyCode.KeyRight);
            KeyboardOnKeyUp(null, inputArgs);
        }
    }
}
