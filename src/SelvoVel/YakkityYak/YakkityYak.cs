/*
 * Runs a five-question sound-matching game as a state machine with a parachute finale. Each
 * [State] method switches on StateManager.Interaction, and the default case calls
 * RepeatInteraction. The run goes from INTRO to SETUP, then to the tutorial on a first-ever run,
 * then to BEGIN_GAME. NEW_QUESTION then loops over a shuffled order of five words. BoxPressed
 * routes each answer to CORRECT, FIRST_INCORRECT or SECOND_INCORRECT, and a correct first try adds
 * a YAK_CLIMBS step. After the fifth word, PARACHUTE_SETUP, PARACHUTING and LAND let the player
 * steer the yak by touch or tilt to collect stars, and END saves the high score and mastery
 * results. The states share the question index, the wrong-click count, the star total, the climb
 * level and the replay flag.
 */
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SelvoVel.YakkityYak
{
    /// <summary>
    /// Each state handler below is bound through [State(...)] to one of the int constants, and
    /// StateManager.GoToState switches between them by that value.
    /// </summary>
    [ProductFeature(Product.Bridge)]
    [ActivityVisibility(ReleaseLevel.Beta2, ReleaseVisibility.Toys)]
    public class YakkityYak : Activity
    {
        //states
        protected const int INTRO = 1;
        protected const int SETUP = 2;
        protected const int TUTORIAL_PART1 = 3;
        protected const int TUTORIAL_PART2 = 4;
        protected const int BEGIN_GAME = 5;
        protected const int NEW_QUESTION = 6;
        protected const int CORRECT = 7;
        protected const int YAK_CLIMBS = 8;
        protected const int FIRST_INCORRECT = 9;
        /// <summary>
        /// The value 10 is also passed to StateManager.GoToInteraction inside TutorialPart2 and
        /// CorrectAnswer. There it lands on their case 10, the box cleanup step, not on the
        /// SecondIncorrect state.
        /// </summary>
        protected const int SECOND_INCORRECT = 10;
        protected const int PARACHUTE_SETUP = 11;
        protected const int PARACHUTING = 12;
        protected const int LAND = 13;
        protected const int END = 14;
        //reward stars
        private const int REWARD_STARS = 15;
        /// <summary>
        /// PARACHUTE_SETUP places the reward stars at y = REWARD_STAR_Y_MIN +
        /// RandomFactory.Next(550), which is 350 to 899. Each star must be at least
        /// REWARD_STAR_DISTANCE_MIN pixels from every star placed before it.
        /// </summary>
        private const int REWARD_STAR_Y_MIN = 350;
        private const int REWARD_STAR_Y_MAX = 900;
        private const int REWARD_STAR_DISTANCE_MIN = 100;
        //lists
        private List<List<Point>> _ptsStar;
        private List<int> _backgroundScroll;
        private List<Point> _ptsVideoFrame;
        private List<int> _targetSoundsList;
        private List<string> _targetSkills;
        private List<Point> _boxLocations;
        private List<Point> _openBoxLocations;
        private List<Point> _closedBoxLocations;
        //yakObject
        private YakObject _yak;
        //accelerometer
        private readonly IAccelerometerController _accelerometerController;
        //sprites
        private List<IAnimation> _rewardStars;
        //audio
        private IAudio _instruct1;
        /// <summary>
        /// Most clips are loaded in the state that first plays them, so some exist only on certain
        /// paths. FTP_1 to FTP_14 load only on the first-ever run, while _instruct16, _instruct25
        /// and _instruct26 load only when it is not the first run. The states that play them check
        /// the same IsFirstTimeEver condition.
        /// </summary>
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _sun;
        private IAudio _sss;
        private IAudio _uuu;
        private IAudio _nnn;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8a;
        private IAudio _instruct8b;
        private IAudio _instruct8c;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct12;
        private IAudio _instruct13;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _instruct18a;
        private IAudio _instruct18b;
        private IAudio _instruct19;
        private IAudio _instruct21;
        private IAudio _instruct22;
        private IAudio _instruct23;
        private IAudio _instruct24;
        private IAudio _instruct25;
        private IAudio _instruct26;
        private IAudio _instruct28;
        private IAudio _instruct29;
        private IAudio _instruct32;
        private IAudio _sfxPicAppears;
        private IAudio _sfxCollectStars;
        private IAudio _sfxCorrect;
        private IAudio _sfxIncorrect;
        private IAudio _sfxStarsZoom;
        private IAudio _sfxJump;
        private IAudio _sfxLand;
        /// <summary>
        /// These clips are reloaded for every question in NEW_QUESTION or FIRST_INCORRECT, and
        /// their file names are built from the current question number and target box number.
        /// </summary>
        private IAudio _targetWord;
        private IAudio _targetSound;
        private IAudio _targetWordBlend;
        //graphics
        private IGraphic _backgroundClimb;
        private IGraphic _backgroundWords;
        private IGraphic _yourScore;
        private IGraphic _yourScoreStar;
        private IGraphic _yourScoreEquals;
        private IGraphic _highScore;
        private IGraphic _highScoreStar;
        private IGraphic _highScoreEquals;
        private IGraphic _tabletTilt;
        private IGraphic _cornerScoreEquals;
        private IGraphic _iconBackground;
        private IGraphic _iconBackgroundHL;
        private IGraphic _icon;
        private IGraphic _videoFrame;        
        private IAnimation _landingYak;
        private IAnimation _jumpingYak;
        private IAnimation _cornerScoreStar;
        private IParticleSystem _sparkles;
        /// <summary>
        /// Holds the first character of the current target skill, or "s" in the tutorial. OpenBox
        /// draws it above the opened box.
        /// </summary>
        private string _targetSoundStr;
        private IText _targetSoundText;
        private IGraphicalCounter _yourScoreCounter;
        private IGraphicalCounter _highScoreCounter;
        private IGraphicalCounter _cornerScoreCounter;
        private IVideo _mouthVideo;
        //booleans
        private bool _secondTimeThrough;
        //lists
        private List<IGraphic> _boxes;
        private List<IAnimation> _correctStars;
        private List<int> _questionOrder;
        //other ints
        protected List<IGraphic> test_boxes { get { return _boxes; } }
        /// <summary>
        /// These read-only properties expose private game state to derived classes.
        /// </summary>
        protected IGraphic test_icon { get { return _icon; } }
        protected int test_targetSoundNum { get { return _targetSoundNum; } }
        protected int test_currentYakLevel { get { return _currentYakLevel; } }
        protected IGraphicalCounter test_cornerScoreCounter { get { return _cornerScoreCounter; } }
        protected IAnimation test_parachutingYak { get { return _parachutingYak; } }
        protected int test_questionIterator { get {return _questionIterator;} }

        /// <summary>
        /// BeginGame sets this to -1, and NewQuestion increments it before use, so it runs from 0
        /// to 4 as an index into _questionOrder. A value of 4 or more means all five words have
        /// been asked.
        /// </summary>
        private int _questionIterator;
        /// <summary>
        /// This is the 1-based box number of the correct answer. BoxPressed compares it with each
        /// box's Vars["BoxNumber"], and it also selects clip names and
        /// _ptsVideoFrame[_targetSoundNum - 1].
        /// </summary>
        private int _targetSoundNum;
        /// <summary>
        /// This counts the climbs earned this play, one per word answered correctly on the first
        /// try, so it stays between 0 and 5. It indexes _backgroundScroll before it is incremented,
        /// selects the FTP_22_ clip, and when 0 the parachute sequence is skipped.
        /// </summary>
        private int _currentYakLevel;
        /// <summary>
        /// Only CloseBox increments this, and NewQuestion, BeginGame and Setup reset it. OpenBox,
        /// BoxPressed and CorrectAnswer read it to choose stars, the next state and the booster
        /// colour.
        /// </summary>
        private int _incorrectClicks;
        /// <summary>
        /// OpenBox sets this to 5 after no wrong clicks, 3 after one, and 0 otherwise.
        /// </summary>
        private int _starsEarnedThisWord;
        /// <summary>
        /// This is the index of the next reward star to fly to the corner during the
        /// star-collecting interactions of TutorialPart2 and CorrectAnswer.
        /// </summary>
        private int _starIterator;
        /// <summary>
        /// This is the score for the current play. It grows by one per star that reaches the corner
        /// in CorrectAnswer and per star caught while parachuting, and BeginGame and
        /// OnPlayAgainButton reset it.
        /// </summary>
        private int _totalStarsEarned;
        /// <summary>
        /// This starts from the saved "HighScore" value, and UpdateHighScore only ever raises it.
        /// </summary>
        private int _highScoreNumber;

        //parachutey stuffs
        private double _yakDeltaY;
        private int _yakDeltaX;
        /// <summary>
        /// _horizontalMove is the x step applied on the next repeat. Touch sets it while _yakHeld
        /// is true, and otherwise tilt sets it.
        /// </summary>
        private double _bgDeltaY;
        private int _horizontalMove;
        private bool _yakHeld;
        private bool _yakIsParachuting;
        private IAnimation _parachutingYak;
        private IAnimation _parachuteLaunch;
        private IAnimation _parachuteLanding;
        private IAnimation _dancingYak;
        private IAudio _paraLaunchSfx;
        private IAudio _paraLandSfx;
        /// <summary>
        /// Maps each asked skill to whether it was answered right on the first try. Dictionary.Add
        /// throws on a repeated key, and each word adds its key at most once: YakClimbs adds true,
        /// or FirstIncorrect case 3 adds false on the first wrong click. OnPlayAgainButton replaces
        /// the dictionary before a new play.
        /// </summary>
        private Dictionary<string, bool> _masteredScoreList = new Dictionary<string, bool>();

        //IDynamicData
        private YakkityYakDataProvider _dataProvider;

        /// <summary>
        /// The accelerometer is kept for HandleParachutingYak. The data provider wraps the
        /// framework's dynamic data and supplies all layout and question lists through DataInit.
        /// </summary>
        public YakkityYak(ActivityDependencies dependencies, IAccelerometerController accelerometerController)
            : base(dependencies)
        {
            _accelerometerController = accelerometerController;
            // The saved value defaults to "0". Convert.ToInt32 throws a FormatException if the
            // stored text is not a number.
            _highScoreNumber = Convert.ToInt32(GetActivitySpecific("HighScore", "0"));
            _dataProvider = new YakkityYakDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// On a returning run, media whose Priority lies in one of two open ranges is dropped
        /// before the base class downloads the rest of the set.
        /// </summary>
        protected override void DownloadMedia()
        {
            
            if (!IsFirstTimeEver)
            {
                for (int i = 0; i < MediaSet.Audios.Count; i++)
                {
                    int priority = MediaSet.Audios.ElementAt(i).Value.Priority;
                    // && binds tighter than ||, so an entry is dropped when 1002 < p < 1099 or
                    // 2003 < p < 2099. For example, 1003 and 2050 are dropped, while 1002, 1099
                    // and 2003 are kept.
                    if (priority > 1002 && priority < 1099 || priority > 2003 && priority < 2099)
                    {
                        MediaSet.Audios.Remove(MediaSet.Audios.Keys.ElementAt(i));
                        // After a removal, stepping i back re-reads the same position, because
                        // ElementAt now counts one entry fewer.
                        i--;
                    }
                }
                for (int i = 0; i < MediaSet.Graphics.Count; i++)
                {
                    int priority = MediaSet.Graphics.ElementAt(i).Value.Priority;
                    if (priority > 1002 && priority < 1099 || priority > 2003 && priority < 2099)
                    {
                        MediaSet.Graphics.Remove(MediaSet.Graphics.Keys.ElementAt(i));
                        i--;
                    }
                }
            }

            base.DownloadMedia();
        }

        [State(INTRO)]
        public void Intro()
        {
            // Case 0 must run first: DataInit fills the layout lists that PlaceSprites in SETUP
            // reads later.
            switch (StateManager.Interaction)
            {
                case 0:
                    DataInit();
                    _secondTimeThrough = false;            
                    _backgroundClimb = InitializeGraphic("background_main");
                    _backgroundWords = InitializeGraphic("background_second");
                    _landingYak = InitializeAnimation("landing_yak");
                    _jumpingYak = InitializeAnimation("jumping_yak_higher");
                    _sfxJump = InitializeAudio("SFX_jumpingYak", AudioType.SFX);
                    _sfxLand = InitializeAudio("SFX_landingYak", AudioType.SFX);
                    _sfxPicAppears = InitializeAudio("SFX_picAppears", AudioType.SFX);
                    _sfxCorrect = InitializeAudio("SFX_correct", AudioType.SFX);
                    _sfxStarsZoom = InitializeAudio("SFX_starsZoom", AudioType.SFX);
                    break;
                case 1:
                    _backgroundClimb.Location = new Point(0, -600);
                    _backgroundClimb.Visible = false;
                    _backgroundWords.Location = new Point(0, 0);
                    _backgroundWords.Visible = false;
                    // The yak animations are scaled to 61 percent, with the multiply done before
                    // the divide. A width of 300 becomes 300 * 61 / 100 = 183.
                    _landingYak.Resize(_landingYak.Width * 61/100, _landingYak.Height * 61/100);
                    _jumpingYak.Resize(_jumpingYak.Width * 61 / 100, _jumpingYak.Height * 61 / 100);
                    // A returning player skips the walk-in and narration, leaving both backgrounds
                    // hidden. PlaceSprites in SETUP makes the word background visible.
                    if (!IsFirstTimeEver)
                        StateManager.GoToState(SETUP);
                    else
                    {
                        _instruct1 = InitializeAudio("FTP_1", AudioType.INSTRUCTION);
                        _instruct2 = InitializeAudio("FTP_2", AudioType.INSTRUCTION);
                        _instruct3 = InitializeAudio("FTP_3", AudioType.INSTRUCTION);
                        _instruct4 = InitializeAudio("FTP_4", AudioType.INSTRUCTION);
                    }
                    break;
                case 2:
                    _backgroundClimb.Visible = true;
                    _landingYak.FlipHorizontally();
                    _landingYak.Location = new Point(-400, 250);
                    // The yak slides from x = -400 to x = 3 over 1000 ms. The jump sound is
                    // started without waiting, so it plays during the slide.
                    StateManager.WaitFor(_landingYak.MoveTo(new Point(3, 250), 1000, EaseType.NONE));
                    AudioManager.PlaySfx(_sfxJump);
                    break;
                case 3:
                    StateManager.WaitFor(_landingYak.Play());
                    AudioManager.Play(_sfxLand);
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;
                case 7:
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;
                case 8:
                    _backgroundClimb.Visible = false;
                    _landingYak.Visible = false;
                    _backgroundWords.Visible = true;
                    // The first-run intro ends by swapping the climbing background for the word
                    // background before SETUP.
                    StateManager.GoToState(SETUP);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SETUP)]
        public void Setup()
        {
            // InitializeSprites must come before PlaceSprites, because the second positions
            // objects the first creates, using lists loaded by DataInit.
            switch (StateManager.Interaction)
            {
                case 0:
                    InitializeSprites();
                    break;
                case 1:
                    PlaceSprites();
                    break;
                case 2:
                    _incorrectClicks = 0;
                    _starIterator = 0;
                    // The corner star starts looping here but stays hidden until ShowCornerScore
                    // makes it visible.
                    _cornerScoreStar.Loop = true;
                    _cornerScoreStar.Play();
                    if (!IsFirstTimeEver)
                        StateManager.GoToState(BEGIN_GAME);
                    else
                        StateManager.GoToState(TUTORIAL_PART1);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TUTORIAL_PART1)]
        public void Tutorial()
        {
            // The tutorial uses box 1 as the answer and reuses the _sfxCorrect and star flow of
            // the real game. Pressing that box is the only way on to TUTORIAL_PART2.
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct5 = InitializeAudio("FTP_5", AudioType.INSTRUCTION);
                    _instruct6 = InitializeAudio("FTP_6", AudioType.INSTRUCTION);
                    _instruct7 = InitializeAudio("FTP_7", AudioType.INSTRUCTION);
                    _instruct8a = InitializeAudio("FTP_8a", AudioType.INSTRUCTION);
                    _instruct8b = InitializeAudio("FTP_8b", AudioType.INSTRUCTION);
                    _instruct8c = InitializeAudio("FTP_8c", AudioType.INSTRUCTION);
                    _instruct9 = InitializeAudio("FTP_9", AudioType.INSTRUCTION);
                    _instruct10 = InitializeAudio("FTP_10", AudioType.INSTRUCTION);
                    _instruct11 = InitializeAudio("FTP_11", AudioType.INSTRUCTION);
                    _instruct12 = InitializeAudio("FTP_12", AudioType.INSTRUCTION);
                    _instruct13 = InitializeAudio("FTP_13", AudioType.INSTRUCTION);
                    _instruct14 = InitializeAudio("FTP_14", AudioType.INSTRUCTION);
                    _icon = InitializeGraphic("sunPic");
                    _sun = InitializeAudio("sun", AudioType.INSTRUCTION);
                    _sss = InitializeAudio("sss", AudioType.INSTRUCTION);
                    _uuu = InitializeAudio("uuu", AudioType.INSTRUCTION);
                    _nnn = InitializeAudio("nnn", AudioType.INSTRUCTION);
                    // While the word clip plays, the picture backdrop stays highlighted, and the
                    // highlight clears when the clip stops.
                    _sun.Started += (s, e) => _iconBackground.Highlight();
                    _sun.Stopped += (s, e) => _iconBackground.Unhighlight();
                    _targetSoundNum = 1;
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct5));
                    break;
                case 2:
                    _iconBackground.Visible = true;
                    _icon.Location = new Point(403, 194);
                    // Setting the registration point to the picture's centre makes (403, 194) the
                    // centre of the picture, not its corner. NewQuestion repeats this layout.
                    _icon.RegPoint = new Point(_icon.Width / 2, _icon.Height / 2);
                    _icon.Visible = true;
                    ShowCornerScore();
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxPicAppears));
                    break;
                case 3:
                    _iconBackground.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_sun));
                    break;
                case 4:
                    _iconBackground.Unhighlight();
                    foreach (IGraphic box in _boxes)
                    {
                        box.Visible = true;
                    }
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 5:
                    _boxes[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_sss));
                    break;
                case 6:
                    _boxes[0].Unhighlight();
                    _boxes[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_uuu));
                    break;
                case 7:
                    _boxes[1].Unhighlight();
                    _boxes[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_nnn));
                    break;
                case 8:
                    _boxes[2].Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;
                case 9:
                    _boxes[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct8a));
                    break;
                case 10:
                    _boxes[0].Unhighlight();
                    _boxes[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct8b));
                    break;
                case 11:
                    _boxes[1].Unhighlight();
                    _boxes[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct8c));
                    break;
                case 12:
                    _boxes[2].Unhighlight();
                    _iconBackground.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct9));
                    break;
                case 13:
                    // OpenBox reads this text when the first box is pressed, so it must be set
                    // before the box is enabled.
                    _targetSoundStr = "s";
                    _iconBackground.Unhighlight();
                    _boxes[0].Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
                    // The first box moves straight to TUTORIAL_PART2, and pressing the picture
                    // replays the word clip.
                    _boxes[0].Pressed += (s, e) =>
                    {
                        StateManager.GoToState(TUTORIAL_PART2);
                    };
                    _icon.Pressed += (s, e) =>
                    {
                        AudioManager.Play(_sun);
                    };
                    break;
                case 14:
                    _boxes[0].Enable();
                    _icon.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TUTORIAL_PART2)]
        public void TutorialPart2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _boxes[0].Unhighlight();
                    _boxes[0].Disable();
                    _icon.Disable();
                    OpenBox(_boxes[0]);
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxCorrect));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct11));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct12));
                    break;
                case 3:
                    _icon.Dispose();
                    _iconBackground.Visible = false;
                    break;
                case 4:
                    // If the current star is visible, it is sent to the corner star and the index
                    // advances. Otherwise, with no more stars to send, the last sent star is
                    // counted, hidden, and interaction 10 follows.
                    if (_correctStars[_starIterator].Visible)
                    {
                            StateManager.WaitFor(_correctStars[_starIterator].MoveTo(_cornerScoreStar.Location, 500, EaseType.NONE));
                            AudioManager.PlaySfx(_sfxStarsZoom);
                        _starIterator++;
                    }
                    else
                    {
                        _cornerScoreCounter.Number += 1;
                        _correctStars[_starIterator - 1].Stop();
                        _correctStars[_starIterator - 1].Visible = false;
                        StateManager.GoToInteraction(SECOND_INCORRECT);
                    }
                    break;
                case 5:
                    _cornerScoreCounter.Number += 1;
                    _correctStars[_starIterator - 1].Stop();
                    _correctStars[_starIterator - 1].Visible = false;
                    // With five stars the loop sends star 0, counts it, returns to 4, and so on
                    // until _starIterator reaches 5, then jumps to 10. Because of this check, case
                    // 4 never indexes past the fifth star.
                    if (_starIterator > 4)
                        StateManager.GoToInteraction(SECOND_INCORRECT);
                    else
                        StateManager.GoToInteraction(4);
                    break;
                // Interaction 10 is reached only through GoToInteraction(SECOND_INCORRECT). It
                // closes the box again and removes the letter text that OpenBox created.
                case 10:
                    ResetBox(_boxes[0]);
                    _targetSoundText.Dispose();
                    break;
                case 11:
                    StateManager.WaitFor(AudioManager.Play(_instruct13));
                    break;
                case 12:
                    StateManager.WaitFor(AudioManager.Play(_instruct14));
                    break;
                case 13:
                    foreach (IGraphic box in _boxes)
                        box.Visible = false;
                    // The corner counter shown during the tutorial is cleared, and tutorial stars
                    // never reach _totalStarsEarned.
                    _cornerScoreCounter.Number = 0;
                    StateManager.GoToState(BEGIN_GAME);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(BEGIN_GAME)]
        public void BeginGame()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct15 = InitializeAudio("FTP_15", AudioType.INSTRUCTION);
                    // _instruct16 is loaded only for returning players, and case 2 plays it under
                    // the same condition.
                    if (!IsFirstTimeEver)
                        _instruct16 = InitializeAudio("FTP_16", AudioType.INSTRUCTION);
                    _instruct17 = InitializeAudio("FTP_17", AudioType.INSTRUCTION);
                    _instruct18a = InitializeAudio("FTP_18a", AudioType.INSTRUCTION);
                    _instruct18b = InitializeAudio("FTP_18b", AudioType.INSTRUCTION);
                    _incorrectClicks = 0;
                    // The yak object is built once and reused. On a replay it is reinitialized,
                    // and the word background is shown again because OnPlayAgainButton hid the
                    // climbing one.
                    if (_yak == null)
                        _yak = new YakObject(AudioManager, _landingYak, _jumpingYak, _sfxLand, _sfxJump, _backgroundClimb);
                    if (_secondTimeThrough)
                    {
                        _backgroundWords.Visible = true;                                   
                        _yak.Reinitialize();
                    }

                    _totalStarsEarned = 0;
                    _cornerScoreStar.Visible = false;
                    _cornerScoreEquals.Visible = false;
                    _cornerScoreCounter.Visible = false;
                    // The score counters must finish downloading before case 1 shows them.
                    StateManager.WaitFor(_yourScoreCounter.Download());
                    StateManager.WaitFor(_highScoreCounter.Download());
                    break;
                case 1:
                    ShowYourScore();
                    ShowHighScore();
                    StateManager.WaitFor(AudioManager.Play(_instruct15));
                    break;
                case 2:
                    if (!IsFirstTimeEver)
                    {
                        StartFlashingHighScore();
                        StateManager.WaitFor(AudioManager.Play(_instruct16));
                    }
                    break;
                case 3:
                    StopFlashingHighScore();
                    _highScore.Visible = false;
                    _highScoreCounter.Visible = false;
                    _yourScore.Visible = false;
                    _yourScoreCounter.Visible = false;
                    // The five word numbers are shuffled for each play. Starting the iterator at
                    // -1 lets NewQuestion's pre-increment pick index 0 first.
                    _questionOrder = new List<int>() { 1, 2, 3, 4, 5 };
                    _questionOrder.Shuffle(RandomFactory);
                    _questionIterator = -1;
                    // BoxPressed is added only on the first play. A replay re-enters this state
                    // with the same box objects, so adding it again would fire it twice per press.
                    if (!_secondTimeThrough)
                    {
                        foreach (IGraphic box in _boxes)
                        {
                            box.Pressed += BoxPressed;
                        }
                    }
                    break;
                case 4:
                    StateManager.GoToState(NEW_QUESTION);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(NEW_QUESTION)]
        public void NewQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Every question starts with all three boxes closed, visible and enabled, and
                    // with the wrong-click count at zero. The previous picture is disposed first.
                    foreach (IGraphic box in _boxes)
                    {
                        ResetBox(box);
                    }
                    ShowCornerScore();
                    _incorrectClicks = 0;
                    if (_icon != null)
                        _icon.Dispose();
                    // After the fifth word, _questionIterator is 4, so the game moves to the
                    // parachute sequence instead of loading a sixth question.
                    if (_questionIterator >= 4)
                        StateManager.GoToState(PARACHUTE_SETUP);
                    else
                    {
                        // The compound assignment yields the incremented value. With order [3, 1,
                        // 5, 2, 4] and iterator -1, it loads "wordPic3" and leaves the iterator at
                        // 0.
                        _icon = InitializeGraphic("wordPic" + _questionOrder[_questionIterator += 1]);
                        _icon.Pressed += IconPressed;
                        // For word 3, the answer box is _targetSoundsList[2] and the displayed
                        // letter is the first character of _targetSkills[2]. Substring(0, 1)
                        // throws if that skill string is empty.
                        _targetSoundNum = _targetSoundsList[_questionOrder[_questionIterator] - 1];
                        _targetSoundStr = _targetSkills[_questionOrder[_questionIterator] - 1].Substring(0, 1);
                        _targetWord = InitializeAudio("word" + _questionOrder[_questionIterator], AudioType.INSTRUCTION);
                        _targetWord.Started += TargetWordStarted;
                        _targetWord.Stopped += TargetWordStopped;
                        _targetSound = InitializeAudio("wordSnd" + _questionOrder[_questionIterator] + "." + _targetSoundNum, AudioType.INSTRUCTION);
                    }
                    break;
                case 1:
                    _iconBackground.Visible = true;
                    _icon.Location = new Point(403, 194);
                    _icon.RegPoint = new Point(_icon.Width / 2, _icon.Height / 2);
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxPicAppears));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct17));
                    break;
                case 3:
                    // The prompt plays the two instruction halves around the target sound and then
                    // the word, and stays in the PlayInstruction queue that BoxPressed can
                    // interrupt.
                    var question = new AudioSequence(new[] { _instruct18a, _targetSound, _instruct18b, _targetWord });
                    StateManager.WaitFor(AudioManager.PlayInstruction(question));
                    break;
                case 4:
                    // From here, input waits for a box press, which BoxPressed turns into a state
                    // change.
                    _icon.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CORRECT)]
        public void CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Next(3) + 1 picks one of three praise clips, numbered 1 to 3.
                    _instruct23 = InitializeAudio("FTP_23_" + (RandomFactory.Next(3) + 1), AudioType.INSTRUCTION);
                    _instruct19 = InitializeAudio("FTP_19_" + _targetSoundNum, AudioType.INSTRUCTION);
                    DisableUserInput();
                    _starIterator = 0;
                    // Booster bits are awarded only on the first play. CORRECT is reached only
                    // with fewer than two wrong clicks, so yellow means exactly one wrong click
                    // before the right box.
                    if (!_secondTimeThrough)
                    {
                        if (_incorrectClicks == 0)
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        }
                        else if (_incorrectClicks > 0)
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                        }
                    }
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxCorrect));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct23));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_targetSound));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct19));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_targetWord));
                    break;
                case 5:
                    _icon.Dispose();
                    _iconBackground.Visible = false;
                    break;
                case 6:
                    // Same flight loop as the tutorial. With three stars, after the third one case
                    // 8 returns here, star index 3 is not visible, and the else branch jumps to
                    // 10. With five stars, case 8 jumps at index 5 before this line.
                    if (_correctStars[_starIterator].Visible)
                    {
                        StateManager.WaitFor(_correctStars[_starIterator].MoveTo(_cornerScoreStar.Location, 500, EaseType.NONE));
                        AudioManager.PlaySfx(_sfxStarsZoom);
                        _starIterator++;
                    }
                    else
                    {
                        _correctStars[_starIterator - 1].Stop();
                        _correctStars[_starIterator - 1].Visible = false;
                        StateManager.GoToInteraction(SECOND_INCORRECT);
                    }
                    break;
                case 7:
                    // The corner counter and _totalStarsEarned rise together, one per star, so
                    // ShowCornerScore later shows the same number.
                    _cornerScoreCounter.Number += 1;
                    _totalStarsEarned += 1;
                    _correctStars[_starIterator - 1].Stop();
                    _correctStars[_starIterator - 1].Visible = false;
                    break;
                case 8:
                    if (_starIterator > 4)
                        StateManager.GoToInteraction(SECOND_INCORRECT);
                    else
                        StateManager.GoToInteraction(6);
                    break;
                // Interaction 10 is reached only through the jump from case 6 or case 8. It hides
                // all boxes and disposes the letter text OpenBox created.
                case 10:
                    foreach (IGraphic box in _boxes)
                    {
                        ResetBox(box);
                        box.Visible = false;
                    }
                    _targetSoundText.Dispose();
                    break;
                case 11:
                    // Only a first-try answer earns a climb. Otherwise the game moves to the next
                    // word, or to the parachute after the fifth word.
                    if (_incorrectClicks == 0)
                        StateManager.GoToState(YAK_CLIMBS);
                    else
                    {
                        if (_questionIterator < 4)
                            StateManager.GoToState(NEW_QUESTION);
                        else
                            StateManager.GoToState(PARACHUTE_SETUP);
                        
                    }
                    break;                    
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(YAK_CLIMBS)]
        public void YakClimbs()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A first-try answer is recorded as mastered. This is the only place a true
                    // entry is added.
                    _masteredScoreList.Add(_targetSkills[_questionOrder[_questionIterator] - 1], true);
                    _backgroundWords.Visible = false;
                    // The background scrolls from -600 toward -600 + _backgroundScroll[level] over
                    // 1200 ms without waiting, alongside the awaited yak jump. At most five climbs
                    // happen, so at most the first five scroll values are used.
                    int y = -600 + _backgroundScroll[_currentYakLevel];
                    _backgroundClimb.MoveTo(new Point(_backgroundClimb.Location.X, y), 1200, EaseType.NONE);
                    _backgroundClimb.Visible = true;
                    StateManager.WaitFor(_yak.JumpYak());
                    // The level is incremented after the scroll target is read, so level 0 uses
                    // the first scroll value.
                    _currentYakLevel += 1;
                    break;
                case 1:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    if (_questionIterator < 4)
                    {                        
                        _backgroundWords.Visible = true;
                        _backgroundClimb.Visible = false;
                        StateManager.GoToState(NEW_QUESTION);
                    }
                    else
                    {
                        StateManager.GoToState(PARACHUTE_SETUP);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FIRST_INCORRECT)]
        public void FirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _sfxIncorrect = InitializeAudio("SFX_incorrect", AudioType.SFX);
                    _instruct21 = InitializeAudio("FTP_21", AudioType.INSTRUCTION);
                    // The blended word clip highlights the picture backdrop while it plays, like
                    // the plain word clip.
                    _targetWordBlend = InitializeAudio("wordBlend" + _questionOrder[_questionIterator], AudioType.INSTRUCTION);
                    _targetWordBlend.Started += TargetWordStarted;
                    _targetWordBlend.Stopped += TargetWordStopped;
                    DisableUserInput();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxIncorrect));
                    break;
                case 2:
                    // A second wrong click leaves for SECOND_INCORRECT here, so case 3 adds the
                    // skill's false entry only once, on the first wrong click.
                    if (_incorrectClicks > 1)
                        StateManager.GoToState(SECOND_INCORRECT);
                    break;
                case 3:
                    _masteredScoreList.Add(_targetSkills[_questionOrder[_questionIterator] - 1], false);
                    StateManager.WaitFor(AudioManager.Play(_instruct21));
                    break;
                case 4:
                    // The replayed prompt ends with the blended word instead of the plain word.
                    var question = new AudioSequence(new[] { _instruct18a, _targetSound, _instruct18b, _targetWordBlend });
                    StateManager.WaitFor(AudioManager.PlayInstruction(question));
                    break;
                case 5:
                    // The wrongly chosen box stays closed and disabled, as CloseBox left it, so
                    // only the other two boxes can still be pressed.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SECOND_INCORRECT)]
        public void SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // This path loads _instruct19 and _instruct10 itself because it can be reached
                    // without CorrectAnswer or the tutorial having loaded them.
                    if (!_secondTimeThrough)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                    }
                    _mouthVideo = InitializeVideo("wordVidSnd" + _questionOrder[_questionIterator] + "." + _targetSoundNum);
                    _videoFrame = InitializeGraphic("video_mouth_sized");
                    _instruct19 = InitializeAudio("FTP_19_" + _targetSoundNum, AudioType.INSTRUCTION);
                    _instruct10 = InitializeAudio("FTP_10", AudioType.INSTRUCTION);
                    break;
                case 1:
                    // The frame is placed per answer box. The video's centre registration point
                    // (104, 92), half of its 208 by 184 size, puts its centre on the frame's
                    // centre.
                    _videoFrame.Location = _ptsVideoFrame[_targetSoundNum - 1];
                    _mouthVideo.Location = new Point(_videoFrame.Location.X + _videoFrame.Width / 2, _videoFrame.Location.Y + _videoFrame.Height / 2);
                    _mouthVideo.Resize(208, 184);
                    _mouthVideo.RegPoint = new Point(104, 92);
                    break;
                case 2:
                    StateManager.WaitFor(_mouthVideo.Play());
                    break;
                case 3:
                    _videoFrame.Dispose();
                    _mouthVideo.Dispose();
                    break;
                case 4:
                    var question = new AudioSequence(new[] { _targetSound, _instruct19, _targetWord });
                    StateManager.WaitFor(AudioManager.Play(question));
                    break;
                case 5:
                    // After two wrong boxes, the correct box is highlighted. Pressing it leads
                    // BoxPressed straight to NEW_QUESTION with no stars or climb, since
                    // _incorrectClicks is then 2.
                    _boxes[_targetSoundNum - 1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct10));
                    break;
                case 6:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PARACHUTE_SETUP)]
        public void Parachute()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The parachute assets are loaded only when the yak climbed at least once.
                    // With no climbs, END follows directly.
                    UserInput.Disable();
                    foreach (IGraphic box in _boxes)
                    {
                        ResetBox(box);
                        box.Visible = false;
                    }
                    _iconBackground.Visible = false;
                    _backgroundWords.Visible = false;
                    _backgroundClimb.Visible = true;
                    if (_currentYakLevel == 0)
                    {
                        StateManager.GoToState(END);
                    }
                    else
                    {
                        _instruct22 = InitializeAudio("FTP_22_" + _currentYakLevel, AudioType.INSTRUCTION);
                        _instruct24 = InitializeAudio("FTP_24", AudioType.INSTRUCTION);
                        _parachutingYak = InitializeAnimation("parachuting_yak", _backgroundClimb);
                        _parachuteLaunch = InitializeAnimation("parachute_launch", _backgroundClimb);
                        _parachuteLanding = InitializeAnimation("parachute_landing", _backgroundClimb);
                        _dancingYak = InitializeAnimation("dancing_yak", _backgroundClimb);
                        _paraLaunchSfx = InitializeAudio("SFX_parachuteLaunch", AudioType.SFX);
                        _paraLandSfx = InitializeAudio("SFX_parachuteLanding", AudioType.SFX);
                        _tabletTilt = InitializeGraphic("TabletTilt");
                        _rewardStars = new List<IAnimation>();
                        // Each of the REWARD_STARS stars is a separate spinning animation,
                        // positioned in the next interaction.
                        for (int i = 0; i < REWARD_STARS; i++)
                        {
                            var reward = InitializeAnimation("spinning_star", _backgroundClimb);
                            _rewardStars.Add(reward);
                        }
                    }
                    break;
                case 1:
                    var generator = new Random();

                    // Star positions are chosen by rejection sampling. A candidate x in 50 to 749
                    // and y in 350 to 899 is retried until it is at least 100 pixels from every
                    // earlier star. The first star is accepted at once.
                    for (var i = 0; i < REWARD_STARS; i++)
                    {
                        bool farEnough = true;                        
                        do
                        {
                            var x = 50 + generator.Next(700);
                            var y = REWARD_STAR_Y_MIN + RandomFactory.Next(550);
                            // For example, with an earlier star at (100, 400), a candidate at
                            // (160, 480) is 100 away and is kept, while (160, 470) is about 92
                            // away and is retried.
                            for (int j = 0; j <= i - 1; j++)
                            {
                                
                                var distance = Math.Sqrt(Math.Abs((x - _rewardStars[j].X) * (x - _rewardStars[j].X) + (y - _rewardStars[j].Y) * (y - _rewardStars[j].Y)));
                                farEnough = distance >= REWARD_STAR_DISTANCE_MIN;
                                if (!farEnough)
                                    break;
                            }
                            // The star is moved on every attempt, so the accepted position is the
                            // last candidate tried.
                            _rewardStars[i].Location = new Point(x, y);
                        } while (!farEnough);

                        _rewardStars[i].Resize(48, 48);
                        _rewardStars[i].Loop = true;
                        _rewardStars[i].Visible = false;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct22));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct24));
                    // The tilt hint is shown only on touch screens and is drawn above everything
                    // else. Case 5 hides it again after the delay.
                    if (IsTouchScreen)
                    {
                        _tabletTilt.Location = new Point(187, 87);
                        _tabletTilt.ZIndex = 999;
                    }
                    else
                    {
                        _tabletTilt.Visible = false;
                    }
                    break;                
                case 4:
                    StateManager.WaitFor(Delay(750));
                    break;
                case 5:
                    _tabletTilt.Visible = false;
                    // First-time players skip the score dashboard in cases 6 to 8 and go straight
                    // to the launch setup.
                    if (IsFirstTimeEver)
                        StateManager.GoToInteraction(9);
                    else
                    {
                        _instruct25 = InitializeAudio("FTP_25", AudioType.INSTRUCTION);
                        _instruct26 = InitializeAudio("FTP_26", AudioType.INSTRUCTION);
                    }
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct25));

                    _cornerScoreStar.Visible = false;
                    _cornerScoreCounter.Visible = false;
                    ShowYourScore();
                    ShowHighScore();
                    StartFlashingHighScore();
                    break;
                case 7:
                    StateManager.WaitFor(AudioManager.Play(_instruct26));
                    break;
                case 8:
                    StopFlashingHighScore();
                    break;
                case 9:
                    // The yak object takes over the parachute animations and sounds before
                    // PrepareToLaunch and Launch use them.
                    _yak.SetUpParachutingAnimations(_parachutingYak, _parachuteLaunch, _parachuteLanding, _dancingYak, _paraLaunchSfx, _paraLandSfx);
                    ShowCornerScore();
                    _highScore.Visible = false;
                    _highScoreCounter.Visible = false;
                    _yourScore.Visible = false;
                    _yourScoreCounter.Visible = false;
                    _sfxCollectStars = InitializeAudio("SFX_collectStars", AudioType.SFX);
                    break;
                case 10:
                    _yak.PrepareToLaunch();
                    StateManager.WaitFor(AudioManager.PlaySfx(_sfxCorrect));
                    // All reward stars appear and spin just before launch.
                    foreach (IAnimation star in _rewardStars)
                    {
                        star.Visible = true;
                        star.Play();
                    }
                    break;
                case 11:
                    StateManager.WaitFor(_yak.Launch());
                    _yakDeltaY = 1.5;
                    _yakDeltaX = 4;
                    // airtime is the number of repeats the yak needs to fall to y = 800 at 1.5 per
                    // repeat. From y = 200 that is 600 / 1.5 = 400. With the background at -300,
                    // _bgDeltaY = 300 / 400 = 0.75, so it reaches -600 on the same repeat.
                    var airtime = (800 - _parachutingYak.Y) / _yakDeltaY;                    
                    _bgDeltaY = (600 + _backgroundClimb.Y) / airtime;
                    break;
                case 12:
                    StateManager.GoToState(PARACHUTING);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PARACHUTING)]
        public void Parachuting()
        {
            switch (StateManager.Interaction)
            {
                // Case 0 arms steering and input. Every later repeat moves the yak one step, and
                // the state ends once the yak's y reaches 800.
                case 0:
                    _yakHeld = false;
                    _yakIsParachuting = true;
                    _parachutingYak.Visible = true;
                    _parachutingYak.Loop = true;
                    _parachutingYak.Play();
                    _parachutingYak.Enable();
                    UserInput.Enable();
                    break;
                default:
                    HandleParachutingYak();
                    if (_parachutingYak.Location.Y >= 800)
                        StateManager.GoToState(LAND);
                    else
                        StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// While parachuting, a press steers the yak toward the touch. The base handler still runs
        /// for every press.
        /// </summary>
        public override void PressBegan(Point pressPoint, ISprite sprite)
        {
            if (_yakIsParachuting)
            {
                _yakHeld = true;
                PressMoveYak(pressPoint);
            }
            base.PressBegan(pressPoint, sprite);
        }

        public override void PressMoved(Point pressPoint, ISprite sprite)
        {
            if (_yakIsParachuting)
            {
                PressMoveYak(pressPoint);
            }
            base.PressMoved(pressPoint, sprite);
        }

        /// <summary>
        /// Releasing the press hands steering back to tilt on the next repeat.
        /// </summary>
        public override void PressEnded(Point pressPoint, ISprite sprite)
        {
            if (_yakIsParachuting)
            {
                _yakHeld = false;
            }
            base.PressEnded(pressPoint, sprite);
        }

        /// <summary>
        /// The step direction comes from which side of the yak's horizontal centre the press lies.
        /// With x = 300 and width 100 the centre is 350, so a press at 400 gives +_yakDeltaX per
        /// repeat.
        /// </summary>
        private void PressMoveYak(Point pressPoint)
        {
            var center = _parachutingYak.Location.X + (_parachutingYak.Width / 2);
            if (pressPoint.X > center)
            {
                _horizontalMove = _yakDeltaX;
            }
            else if (pressPoint.X < center)
            {
                _horizontalMove = -1 * _yakDeltaX;
            }
            else
            {
                _horizontalMove = 0;
            }
        }

        private void HandleParachutingYak()
        {
            
            // The background moves up by _bgDeltaY per repeat until its y is at or below -600, so
            // it can pass -600 by less than one step.
            if (_backgroundClimb.Location.Y > -600)
                _backgroundClimb.Location = new Point(0, _backgroundClimb.Location.Y - _bgDeltaY);
            // Without a held press, the move is cleared so tilt alone decides it. A held press
            // overrides tilt entirely.
            if (!_yakHeld)
                _horizontalMove = 0;

            var accelerometerHorizontalMove = _accelerometerController.AccelerometerInputX;
            // Readings within ±0.05 count as level. Beyond that, tilt gives a fixed ±_yakDeltaX
            // step whatever its size.
            if (!_yakHeld && (accelerometerHorizontalMove > 0.05 || accelerometerHorizontalMove < -0.05))
            {
                if (accelerometerHorizontalMove < -0.05)
                    _horizontalMove -= _yakDeltaX;
                else if (accelerometerHorizontalMove > 0.05)
                    _horizontalMove += _yakDeltaX;
            }

            // The yak moves on both axes in one assignment, and the star check below uses its new
            // screen position.
            _parachutingYak.Location = new Point(_parachutingYak.Location.X + _horizontalMove, _parachutingYak.Location.Y + _yakDeltaY);
            // Stars are tested against a 90 by 175 rectangle offset (83, 243) from the yak's
            // screen position, not against the whole sprite.
            var x = _parachutingYak.ScreenX + 83;
            var y = _parachutingYak.ScreenY + 243;
            foreach (IAnimation star in _rewardStars)
            {
                if (star.IsCollidingWith(new Rect(x, y, 90, 175)))
                {
                    // A collected star is hidden but keeps overlapping the yak. This visibility
                    // check is what stops it from scoring again on the next repeat.
                    if (star.Visible)
                    {
                        AudioManager.Play(_sfxCollectStars);
                        _totalStarsEarned++;
                        ShowCornerScore();
                        star.Visible = false;
                    }
                }
            }
        }

        [State(LAND)]
        public void Land()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clearing the flag stops the press overrides from steering during and after
                    // the landing.
                    _yakIsParachuting = false;
                    UserInput.Disable();
                    StateManager.WaitFor(_yak.ParachuteLand());
                    break;
                case 1:
                    // The reward stars are disposed after landing. Dance is started without
                    // waiting before END begins.
                    _rewardStars.ForEach(star => star.Dispose());
                    _yak.Dance();
                    break;
                case 2:
                    StateManager.GoToState(END);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(END)]
        public void EndState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct28 = InitializeAudio("FTP_28", AudioType.INSTRUCTION);
                    // The play-again and let's-go prompts and their highlight handlers are set up
                    // only on the first play. Later plays reuse the same clip objects, so their
                    // handlers are not added twice.
                    if (!_secondTimeThrough)
                    {
                        NavBar.EnableButton(NavBarButton.PlayAgain, false);
                        _instruct29 = InitializeAudio("FTP_29", AudioType.INSTRUCTION);
                        _instruct29.Started += Instruct29Started;
                        _instruct29.Stopped += Instruct29Stopped;
                        _instruct32 = InitializeAudio("FTP_32", AudioType.INSTRUCTION);
                        _instruct32.Started += ClickLetsGoAudioStarted;
                        _instruct32.Stopped += ClickLetsGoAudioStopped;
                    }
                    // Results are saved in this order: mastery first, then the high score is
                    // raised if beaten and stored as a string under "HighScore".
                    SetMasteryScoresData(_masteredScoreList);
                    UpdateHighScore();
                    var savedData = new Dictionary<string, string> { { "HighScore", _highScoreNumber + "" } };
                    SetSavedData(savedData);
                    break;
                case 1:
                    _cornerScoreStar.Visible = false;
                    _cornerScoreEquals.Visible = false;
                    _cornerScoreCounter.Visible = false;
                    ShowYourScore();
                    ShowHighScore();
                    StartFlashingYourScore();
                    StartFlashingHighScore();
                    StateManager.WaitFor(AudioManager.Play(_instruct28));
                    break;
                case 2:
                    StopFlashingYourScore();
                    StopFlashingHighScore();
                    NavBar.EnableButton(NavBarButton.ReadingFrenzyPath, false);
                    EnableUserInput(15000, false);
                    break;
                case 3:
                    // The first play asks about playing again and then prompts to move on. Replays
                    // play only the move-on prompt.
                    var instructions = !_secondTimeThrough
                        ? new AudioSequence(new[] {_instruct29, _instruct32}) : new AudioSequence(new[] {_instruct32});
                    AudioManager.PlayInstruction(instructions);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The path button is highlighted while the move-on prompt plays.
        /// </summary>
        private void ClickLetsGoAudioStarted(object sender, AudioEventArgs e)
        {
            NavBar.Highlight(NavBarButton.ReadingFrenzyPath);
        }

        private void ClickLetsGoAudioStopped(object sender, AudioEventArgs e)
        {
            NavBar.Unhighlight(NavBarButton.ReadingFrenzyPath);
        }

        private void Instruct29Stopped(object sender, AudioEventArgs e)
        {
            NavBar.Unhighlight(NavBarButton.PlayAgain);
        }

        /// <summary>
        /// The play-again button is highlighted while its prompt plays.
        /// </summary>
        private void Instruct29Started(object sender, AudioEventArgs e)
        {
            NavBar.Highlight(NavBarButton.PlayAgain);
        }

        /// <summary>
        /// Pressing the picture replays the current word. TargetWordStarted and TargetWordStopped
        /// highlight the backdrop during it.
        /// </summary>
        private void IconPressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(_targetWord);
        }

        private void TargetWordStarted(object sender, AudioEventArgs e)
        {
            _iconBackground.Highlight();
        }

        private void TargetWordStopped(object sender, AudioEventArgs e)
        {
            _iconBackground.Unhighlight();
        }

        /// <summary>
        /// This handles every box press in the real game. Any prompt still playing is cut off
        /// first, so the state change is not delayed by narration.
        /// </summary>
        private void BoxPressed(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAudioSequence();
            var box = sender as IGraphic;
            // BoxNumber is the 1-based value set in PlaceSprites, so box index 0 matches
            // _targetSoundNum 1.
            if ((int)box.Vars["BoxNumber"] == _targetSoundNum)
            {
                // The box opens and stars are earned only with fewer than two wrong clicks. After
                // two, the right box just moves on to the next word.
                if (_incorrectClicks < 2)
                {
                    OpenBox(box);
                    StateManager.GoToState(CORRECT);
                }
                else
                {
                    //prevents a final-hardware-only bug where, after clicking on the third box, an option is still available
                    DisableUserInput();
                    StateManager.GoToState(NEW_QUESTION);
                }
                
            }
            else
            {
                // CloseBox raises _incorrectClicks before FIRST_INCORRECT reads it to decide
                // between the first and second wrong-answer paths.
                CloseBox(box);
                StateManager.GoToState(FIRST_INCORRECT);
            }
        }

        /// <summary>
        /// A replay keeps the loaded sprites and subscriptions but resets score, climb level,
        /// mastery and the climbing background. BEGIN_GAME then reads _secondTimeThrough to adjust
        /// its setup.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            base.OnPlayAgainButton();
            DisableUserInput();
            _secondTimeThrough = true;
            _totalStarsEarned = 0;
            _currentYakLevel = 0;
            _backgroundClimb.Location = new Point(0, -600);
            _backgroundClimb.Visible = false;
            NavBar.DisableButton(NavBarButton.PlayAgain, true);
            NavBar.DisableButton(NavBarButton.ReadingFrenzyPath, true);
            // A fresh dictionary lets the replay add the same skill keys again without
            // Dictionary.Add throwing.
            _masteredScoreList = new Dictionary<string, bool>();
            StateManager.GoToState(BEGIN_GAME);
        }

        //data
        private void DataInit()
        {
            // All layout positions and the per-question answer boxes and skills come from the data
            // provider. Answers and skills are selected by the current DataSet.
            _boxLocations = _dataProvider.GetBoxLocations();
            _openBoxLocations = _dataProvider.GetOpenBoxLocations();
            _closedBoxLocations = _dataProvider.GetClosedBoxLocations();
            _ptsStar = _dataProvider.GetStarLocations();
            _backgroundScroll = _dataProvider.GetBackgroundScrollYValues();
            _ptsVideoFrame = _dataProvider.GetVideoFrameLocations();
            _targetSoundsList = _dataProvider.GetTargetSoundsForDataset(DataSet);
            _targetSkills = _dataProvider.GetTargetSkillsForDataset(DataSet);
        }

        //sprites
        private void InitializeSprites()
        {
            //Dashboard & transition screen
            _yourScore = InitializeGraphic("your_score");
            _yourScoreStar = InitializeGraphic("star_big", _yourScore);
            _yourScoreEquals = InitializeGraphic("big_equals", _yourScore);
            _yourScoreCounter = InitializeGraphicalCounter("big_", new Point(522, 229), 0, 43, 0, true);
            _yourScoreCounter.Visible = false;

            _highScore = InitializeGraphic("high_score");
            _highScoreStar = InitializeGraphic("star_big", _highScore);
            _highScoreEquals = InitializeGraphic("big_equals", _highScore);
            _highScoreCounter = InitializeGraphicalCounter("big_", new Point(522, 460), _highScoreNumber, 43, 0, true);
            _highScoreCounter.Visible = false;

            _cornerScoreStar = InitializeAnimation("spinning_star");
            _cornerScoreEquals = InitializeGraphic("big_equals", _cornerScoreStar);
            _cornerScoreCounter = InitializeGraphicalCounter("big_", new Point(173, 40), 0, 28, 0, true, true);
            _cornerScoreCounter.Visible = false;
            _cornerScoreStar.Visible = false;

            //Target & related audio/visual assets
            _iconBackground = InitializeGraphic("icon_backdrop");
            _iconBackgroundHL = InitializeGraphic("icon_highlight");
            _iconBackground.HighlightSprite = _iconBackgroundHL;

            // Each box is the ajar graphic with a highlight child. Its open and closed versions
            // are separate graphics kept in Vars, which OpenBox, CloseBox and ResetBox toggle.
            _boxes = new List<IGraphic>();
            for (var i = 0; i < 3; i++)
            {
                _boxes.Add(InitializeGraphic("box_ajar"));
                _boxes[i].HighlightSprite = InitializeGraphic("box_ajar_highlight", _boxes[i]);
                _boxes[i].Vars["OpenBox"] = InitializeGraphic("box_open");
                _boxes[i].Vars["ClosedBox"] = InitializeGraphic("box_closed");
            }

            //other targety stuff
            _sparkles = InitializeParticleSystem("Sparkles");
            _sparkles.ZIndex = 100;
            //reward stars
            _correctStars = new List<IAnimation>();
            // Five stars are created, matching the most that OpenBox can award for one word.
            for (var i = 0; i < 5; i++)
            {
                var star = InitializeAnimation("spinning_star");
                _correctStars.Add(star);
            }
        }

        /// <summary>
        /// All dashboard and box graphics start hidden here, and later states reveal them.
        /// </summary>
        private void PlaceSprites()
        {
            _backgroundWords.Visible = true;
            
            //Dashboard & transition screen
            _yourScore.Visible = false;
            _yourScore.Location = new Point(235, 127);
            _yourScoreStar.Location = new Point(34, 87);
            _yourScoreEquals.Location = new Point(149, 117);
            _yourScoreCounter.Number = 0;

            _highScore.Visible = false;
            _highScore.Location = new Point(289, 374);
            _highScoreStar.Location = new Point(-20, 68);
            _highScoreEquals.Location = new Point(95, 103);
            _highScoreCounter.Number = 0;

            _cornerScoreStar.Location = new Point(19, 32);
            _cornerScoreStar.Resize(0.65, true);
            _cornerScoreEquals.Location = new Point(63, 18);
            _cornerScoreCounter.Resize(0.65);
            _cornerScoreCounter.Number = 0;

            //Target & related audio/visual assets
            for (var i = 0; i < 3; i++)
            {
                _boxes[i].Location = _boxLocations[i];
                _boxes[i].HighlightSprite.Location = new Point(-1, -31);
                _boxes[i].Visible = false;
                ((IGraphic)_boxes[i].Vars["OpenBox"]).Location = _openBoxLocations[i];
                ((IGraphic)_boxes[i].Vars["OpenBox"]).Visible = false;
                ((IGraphic)_boxes[i].Vars["ClosedBox"]).Location = _closedBoxLocations[i];
                ((IGraphic)_boxes[i].Vars["ClosedBox"]).Visible = false;
                // Boxes are numbered 1 to 3 so they can be compared directly with _targetSoundNum.
                _boxes[i].Vars["BoxNumber"] = i + 1;
            }

            _iconBackground.Location = new Point(0, 0);
            _iconBackground.Visible = false;
            for (var i = 0; i < 5; i++)
            {
                _correctStars[i].Loop = true;
                _correctStars[i].Visible = false;
                _correctStars[i].ZIndex = 99;
            }
        }

        /// <summary>
        /// Opening a box shows the open graphic, the target letter 180 pixels above the box,
        /// sparkles, and the earned stars at that box's star points. The letter text stays until
        /// the cleanup step of CorrectAnswer or TutorialPart2 disposes it.
        /// </summary>
        private void OpenBox(IGraphic box)
        {
            box.Visible = false;
            ((IGraphic)box.Vars["OpenBox"]).Visible = true;
            _targetSoundText = InitializeText(_targetSoundStr);
            _targetSoundText.TextAlignment = TextAlignment.Center;
            _targetSoundText.Width = box.Width;
            _targetSoundText.Height = 100;
            _targetSoundText.FontSize = 72;
            _targetSoundText.SetColor(255, 33, 0, 255);
            _targetSoundText.Visible = true;
            _targetSoundText.Location = new Point(box.X, box.Y - 180);
            _targetSoundText.ZIndex = 999;

            // One wrong click before the right box cuts the reward from five stars to three. The
            // zero case is unreachable from BoxPressed, which opens a box only with fewer than two
            // wrong clicks.
            switch (_incorrectClicks)
            {
                case 0:
                    _starsEarnedThisWord = 5;
                    break;
                case 1:
                    _starsEarnedThisWord = 3;
                    break;
                default:
                    _starsEarnedThisWord = 0;
                    break;
            }
            var temp = _boxes.IndexOf(box);
            // The box's index selects both its sparkle position, offset (117, 176) from the open
            // box, and its list of star points.
            _sparkles.Location = _openBoxLocations[temp] + new Point(117, 176);
            _sparkles.Play();
            for (var i = 0; i < _starsEarnedThisWord; i++)
            {                
                _correctStars[i].Visible = true;
                _correctStars[i].Resize(48, 48);
                _correctStars[i].Location = _ptsStar[temp][i];
                _correctStars[i].Play();
            }
        }

        /// <summary>
        /// ResetBox returns a box to the ajar, enabled state and hides and disables both its open
        /// and closed versions.
        /// </summary>
        private void ResetBox(IGraphic box)
        {
            box.Unhighlight();
            box.Visible = true;
            box.Enable();
            var closeBox = (IGraphic)box.Vars["ClosedBox"];
            closeBox.Visible = false;
            closeBox.Disable();
            var openBox = (IGraphic)box.Vars["OpenBox"];
            openBox.Visible = false;
            openBox.Disable();
        }

        /// <summary>
        /// A wrong box is replaced by its closed version, and both stay disabled so the same wrong
        /// box cannot be pressed again in this question.
        /// </summary>
        private void CloseBox(IGraphic box)
        {
            _incorrectClicks += 1;
            box.Visible = false;
            box.Disable();
            var closeBox = (IGraphic)box.Vars["ClosedBox"];
            closeBox.Visible = true;
            closeBox.Disable();
        }

        /// <summary>
        /// The corner counter is always reset from _totalStarsEarned here, so it catches up after
        /// stars are collected while parachuting.
        /// </summary>
        private void ShowCornerScore()
        {
            _cornerScoreCounter.Number = _totalStarsEarned;
            _cornerScoreEquals.Visible = true;
            _cornerScoreStar.Visible = true;
            _cornerScoreStar.Play();
            _cornerScoreCounter.Visible = true;
        }

        private void ShowYourScore()
        {
            _yourScoreCounter.Number = _totalStarsEarned;
            _yourScore.Visible = true;
            _yourScoreCounter.Visible = true;
        }

        /// <summary>
        /// UpdateHighScore only raises the high score. A lower or equal play total leaves the saved
        /// value unchanged.
        /// </summary>
        private void UpdateHighScore()
        {
            if (_totalStarsEarned > _highScoreNumber)
                _highScoreNumber = _totalStarsEarned;
        }

        private void ShowHighScore()
        {
            _highScoreCounter.Number = _highScoreNumber;
            _highScore.Visible = true;
            _highScoreCounter.Visible = true;
        }

        /// <summary>
        /// The high score panel, star, equals sign and counter flash and stop together.
        /// </summary>
        private void StopFlashingHighScore()
        {
            _highScore.StopFlashing();
            _highScoreStar.StopFlashing();
            _highScoreEquals.StopFlashing();
            _highScoreCounter.FlashHighlightStop();
        }

        private void StartFlashingHighScore()
        {
            _highScore.StartFlashing();
            _highScoreStar.StartFlashing();
            _highScoreEquals.StartFlashing();
            _highScoreCounter.FlashHighlight();
        }

        private void StopFlashingYourScore()
        {
            _yourScore.StopFlashing();
            _yourScoreCounter.FlashHighlightStop();
            _yourScoreStar.StopFlashing();
            _yourScoreEquals.StopFlashing();
        }

        private void StartFlashingYourScore()
        {
            _yourScore.StartFlashing();
            _yourScoreCounter.FlashHighlight();
            _yourScoreStar.StartFlashing();
            _yourScoreEquals.StartFlashing();
        }
    }
}
