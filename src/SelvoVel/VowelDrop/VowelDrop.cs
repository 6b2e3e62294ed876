/*
 * Runs a timed vowel-review game as a chain of numbered states: an intro video, a plane flying in
 * with pictures or words in its windows, one narrated step per item, then a drop phase where
 * falling items must be clicked while two tall backgrounds leapfrog upward. The constructor loads
 * the dataset and builds the falling-items component; Initialize_State then creates media and
 * wires component events. Correct clicks advance a progress meter by about one second each and
 * rotate the target vowel every five correct clicks. When the component reports completion,
 * per-vowel scores are recorded and the scroll timer brings in an ending background before
 * EndState. Dataset number picks picture mode (4 or lower) or text mode (above 4).
 */
using System.Collections.Generic;
using System.Linq;

using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Components;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Factory;

namespace SelvoVel.VowelDrop
{
    /// <summary>
    /// Falling items and names
    /// </summary>
    [ProductFeature(Product.GetReady)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.All)]
    public class VowelDrop : Activity
    {
        private const int CLICKABLE_WIDTH = 210;
        private const int CLICKABLE_HEIGHT = 180;
        private static readonly Point CLICKABLE_POSITION = new Point(66, 293);
        private const int ACTIVITY_HEIGHT = 600;
        private const int ACTIVITY_WIDTH = 800;
        private const int BACKGROUND_HEIGHT = 1800; 
        /// <summary>
        /// Number of correct clicks after which ChangeCorrectVowel rotates the target; with
        /// TOTAL_CORRECT_CLICKS at 20 this gives four blocks of five.
        /// </summary>
        private const int NUM_CORRECT_SWITCH = 5;
        /// <summary>
        /// Pixel overlap kept between stacked backgrounds so no seam shows; ScrollBackground uses
        /// it both in the leapfrog trigger and when placing the ending background.
        /// </summary>
        private const int Y_OFFSET = 2;
        /// <summary>
        /// Y at which background is re-placed below background2; paired with BKG2_STARTY in
        /// ScrollBackground's leapfrog tests.
        /// </summary>
        private const int BKG1_STARTY = 796;
        private const int BKG2_STARTY = 798;
        /// <summary>
        /// Base gap between plane windows; Initialize_State narrows it by 2 pixels per window.
        /// </summary>
        private const int WINDOW_OFFSET = 126;
        private const int DROP_SPEED = 6000;
        /// <summary>
        /// Drives the falling-items target count, the number of ending box items, the input time
        /// window and the progress meter's 20 one-second steps.
        /// </summary>
        private const int TOTAL_CORRECT_CLICKS = 20;
        private const int DROP_INTERVAL = 2450;
        private const int DELAY_BETWEEN_IMAGES = 750;
        private const int MAX_ITEMS_BETWEEN_CORRECTS = 5;

        // DO NOT CHANGE THE STATE CONSTANTS!!!
        // The client will play the video based on the current state.
        // If you change the state name that the state enum produces, you will break the client
        protected const int InitializeState = 1;
        protected const int FlyInState = 2;
        protected const int FirstVowel = 3;
        protected const int SecondVowel = 4;
        protected const int ThirdVowel = 5;
        protected const int FourthVowel = 6;
        protected const int StartDropState = 7;
        protected const int EndState = 8;
        /// <summary>
        /// Ending box positions mapped to rotation; PlaceFinalItems reads entry i by position, so
        /// it needs at least as many entries as _endingBoxItems.
        /// </summary>
        private Dictionary<Point, double> FinalLocs;
        private readonly VowelDropData _data;
        private IVideo _introVideo;
        private IGraphic _background;
        private IGraphic _background2;
        private IGraphic _endingBackground;
        private IRectangleSprite _bkgContainer;
        private IActivityTimer _bkgScrollTimer;
        /// <summary>
        /// Pixels moved per scroll tick; 4 during play, switched to 3 once the ending background is
        /// placed.
        /// </summary>
        private int _scrollingSpeed = 4;
        /// <summary>
        /// Set when the ending background is stacked under background2 after background has left
        /// the screen; stops background from scrolling and from triggering further leapfrogs.
        /// </summary>
        private bool _endOnBkg1;
        /// <summary>
        /// Mirror of _endOnBkg1 for the case where background2 scrolls off first.
        /// </summary>
        private bool _endOnBkg2;
        private List<ISprite> _endingBoxItems;
        private IFallingItemsComponent _fallingItems;
        private bool _activityCompleted;
        /// <summary>
        /// Correct clicks so far; read before being incremented in HandleCorrectAnswer, so the
        /// progress meter gets the time left before this click.
        /// </summary>
        private int _numCorrect;
        private int _foregroundHeight;
        private int _foregroundWidth;
        private int _fontSize;
        private Point _foregroundLocation;
        private string _targetVowel;
        /// <summary>
        /// Index into _data.TargetVowels of the current target; also indexes _vowelAudios, which is
        /// filled in the same order.
        /// </summary>
        private int _correctVowelIndex;

        private List<string> _foregroundMediaNames;
        private List<string> _backgroundMediaNames;
        private List<string> _correctNames;
        private List<string> _foregroundItemNames;

        private Dictionary<string, IAudio> _patternAudios;
        private List<IAudio> _vowelAudios;
        private Dictionary<string, IAudio> _vowelSounds;
        private Dictionary<string, IAudio> _wordAudios;

        private IAudio _clickAudio;
        private IAudio _hereWeGo;
        private IAudio _reviewVowels;
        private IAudio _say;
        private IAudio _thisIs;
        private IAudio _wayToGo;
        private IAudio _deployParachute;
        private IAudio _incorrectSFX;
        private IAudio _bkgMusic;
        private IAudio _letsGo;

        private IGraphic _plane;
        private List<ISprite> _planeWindows;
        private List<ISprite> _itemsInWindows;
        /// <summary>
        /// Per SkillName, every click (correct or not) made while that vowel was the target;
        /// reported as NumPossible.
        /// </summary>
        private Dictionary<string, int> _totalClicksPerVowel;
        /// <summary>
        /// Per SkillName, 5 is added each time the vowel is rotated away from; reported as
        /// NumCorrect.
        /// </summary>
        private Dictionary<string, int> _possibleCorrectPerVowel;
        /// <summary>
        /// Number of TargetVowels entries whose sounds and word audios are loaded: 2 for datasets
        /// up to 4, 3 for dataset 5, 4 otherwise.
        /// </summary>
        private readonly int _numWordsPerGroup;

        private IProgressTimer _progressTimer;
        private IActivityTimer _oneSecondTimer;
        
        private IRandomFactory _random;
        private readonly IProgressTimerFactory _progressTimerFactory;

        private TaskWaitEvent<IMediaSet> _componentProgressTimerMediaSetWaitEvent;

        /// <summary>
        /// This is a part of the interface that only allows the code to access this component for testing purposes
        /// In reality, this falling items component is a private member of the Activity class.  Only the test fixtures 
        /// should use this property.  This is a solution to problems that we had with the test fixture and IoC
        /// </summary>
        protected IFallingItemsComponent Test_FallingItems
        {
            get { return _fallingItems; }
        }

        protected VowelDropData Test_Data
        {
            get { return _data; }
        }

        protected int Test_CorrectClicks
        {
            get { return TOTAL_CORRECT_CLICKS; }
        }
        
        /// <summary>
        /// The steps here depend on their order: _targetVowel must be set and both counter
        /// dictionaries created before InitializeFallingItemsComponent, which reads the former and
        /// fills the latter.
        /// </summary>
        public VowelDrop(ActivityDependencies dependencies, IRandomFactory randomFactory, IFallingItemsComponentFactory fallingItemsComponentFactory, IProgressTimerFactory progressTimerFactory)
            : base(dependencies)
        {
            _data = new VowelDropDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _random = randomFactory;
            _progressTimerFactory = progressTimerFactory;
            _correctVowelIndex = 0;
            // Starts with the first entry; InitializeFallingItemsComponent in text mode uses this
            // to choose the initial correct words.
            _targetVowel = _data.TargetVowels[_correctVowelIndex].SkillName;
            
            if (_data.Dataset <= 4)
                _numWordsPerGroup = 2;
            else if (_data.Dataset == 5)
                _numWordsPerGroup = 3;
            else
                _numWordsPerGroup = 4;
            
            _totalClicksPerVowel = new Dictionary<string, int> ();
            _possibleCorrectPerVowel = new Dictionary<string, int> ();

            InitializeFallingItemsComponent(fallingItemsComponentFactory);

            // Makes the state machine wait for the progress timer's media to load before
            // Initialize_State runs its first interaction.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_ProgressTimer"));
        }

        #region States

        /// <summary>
        /// Interaction 0 creates media and starts the component's load, interaction 1 runs after
        /// those waits finish and lays everything out, interaction 2 moves on.
        /// </summary>
        [State(InitializeState)]
        public void Initialize_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Created here, not in the constructor, because it needs the activity
                    // MediaSet.
                    _progressTimer = _progressTimerFactory.Create(MediaSet);

                    // Must run before PlaceFinalItems in interaction 1, which reads FinalLocs.
                    InitializeFinalLocations();
                    InitializeActivity();
                    break;
                case 1:
                    // this is after StateManager is waiting for resources to initialize, so all the required ActivityComponents are initialized
                    _endingBackground.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
                    PlaceFinalItems();

                    // Parenting into _bkgContainer keeps falling items inside the same 800x600
                    // area as the scrolling backgrounds.
                    _fallingItems.ChangeParentTo(_bkgContainer);
                    _fallingItems.SetClickableArea(CLICKABLE_WIDTH, CLICKABLE_HEIGHT, CLICKABLE_POSITION, Colors.Red);

                    _fallingItems.SetForegroundAreaContainer(_foregroundWidth, _foregroundHeight, _foregroundLocation);
                    _fallingItems.CorrectAnswersFade = false;
                    // Text mode needs a font size and centred text; picture mode only needs the
                    // foreground placed.
                    if (_data.Dataset > 4)
                    {
                        _fallingItems.SetFontSize(_fontSize);
                        _fallingItems.CenterTextOnRectangle();
                    }
                    else
                        _fallingItems.SetForegroundPosition(_foregroundLocation);

                    // Subscribed once here and removed in LetsGo before the component is disposed.
                    _fallingItems.OnCorrectAnswerClicked += HandleCorrectAnswer;
                    _fallingItems.OnIncorrectAnswerClicked += HandleIncorrectAnswer;
                    _fallingItems.OnCompleted += HandleActivityCompleted;

                    _introVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_introVideo.Play());

                    _plane.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
                    // Parks the plane off screen at its own size, here (-800, -600), so
                    // FlyIn_State can ease it in.
                    _plane.Location = new Point(-_plane.Width, -_plane.Height);

                    var xLoc = 146;
                    // Each gap shrinks by 2: windows land at x 146, 272, 396 and 518 for i 0 to 3.
                    for (var i = 0; i < _planeWindows.Count; i++)
                    {
                        var window = _planeWindows[i];
                        window.Width = 75;
                        window.Height = 85;
                        window.Location = new Point(xLoc, 233);
                        xLoc += WINDOW_OFFSET - 2*i; 
                    }

                    // Item gets parented to window and adjusted to fit within it
                    for (var i = 0; i < _itemsInWindows.Count; i++)
                    {
                        var item = _itemsInWindows[i];
                        item.ChangeParentTo(_planeWindows[i], false);
                        if (_data.Dataset <= 4)
                        {
                            item.Resize(_planeWindows[i].Width, _planeWindows[i].Height);
                            item.Location = new Point(0, 0);
                            ((IGraphic)item).HighlightEffect = new GlowEffect();
                            ((GlowEffect) ((IGraphic) item).HighlightEffect).GlowAmount = .03f;
                        }
                        else
                        {
                            ((IText)item).FontSize = 40;
                            ((IText)item).FitTextToWidth(_planeWindows[i].Width);
                            ((IText)item).Center();
                            // Centres the text inside its window from the sizes left after
                            // FitTextToWidth.
                            item.Location = new Point(_planeWindows[i].Width / 2 - item.Width / 2, _planeWindows[i].Height / 2 - item.Height / 2);  
                        }
                    }
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        [State(FlyInState)]
        public void FlyIn_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The intro video is only needed until this state starts, so it is released
                    // before the plane arrives.
                    _introVideo.Dispose();
                    _background.Width = _background2.Width = 800;
                    _background.Height = _background2.Height = 1800;
                    _background.Location = new Point(0, 0);
                    // background2 sits directly above background, so the leapfrog in
                    // ScrollBackground starts from a seamless stack.
                    _background2.Location = new Point(0, -_background2.Height);
                    // Moves the 800x600 plane to (400 - 400, 300 - 300), i.e. (0, 0), with an
                    // elastic ease over 3000 ms.
                    StateManager.WaitFor(_plane.MoveTo(new Point(400 - _plane.Width / 2, 300 - _plane.Height / 2), 3000, EaseType.ElasticEaseOut));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_reviewVowels));
                    break;
                case 2:
                    StateManager.GoToNextState(); //DO NOT REMOVE THIS STATE OR THE VIDEO WILL NOT HAVE CORRECT ALIGNMENT
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlights the first window item and narrates it; the three following states repeat this
        /// pattern for the next item.
        /// </summary>
        [State(FirstVowel)]
        public void FirstVowel_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioSequence audioSequence;
                    // Picture mode narrates "this is" plus the word and its SkillName pattern
                    // audio; text mode narrates the pattern, "say" and the vowel sound.
                    if (_data.Dataset <= 4)
                    {
                        (_itemsInWindows[0] as IGraphic).Highlight();
                        // Picture-mode windows map two per entry: items 0 and 1 use
                        // TargetVowels[0] Word1 and Word2, items 2 and 3 use TargetVowels[1].
                        audioSequence = new AudioSequence(_thisIs, _wordAudios[_data.TargetVowels[0].Word1], _patternAudios[_data.TargetVowels[0].SkillName]);
                    }
                    else
                    {
                        (_itemsInWindows[0] as IText).Highlight();
                        audioSequence = new AudioSequence(_patternAudios[_data.TargetVowels[0].Pattern], _say, _vowelSounds[_data.TargetVowels[0].Vowel]);
                    }
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    
                    break;
                case 1:
                    // Adds a pause so each highlight is held before the next state changes it.
                    StateManager.WaitFor(Delay(DELAY_BETWEEN_IMAGES));
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondVowel)]
        public void SecondVowel_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioSequence audioSequence;
                    // Unhighlights the previous item before highlighting the next, so only one
                    // window glows at a time.
                    if (_data.Dataset <= 4)
                    {
                        (_itemsInWindows[0] as IGraphic).Unhighlight();
                        (_itemsInWindows[1] as IGraphic).Highlight();
                        audioSequence = new AudioSequence(_thisIs, _wordAudios[_data.TargetVowels[0].Word2], _patternAudios[_data.TargetVowels[0].SkillName]);
                    }
                    else
                    {
                        (_itemsInWindows[0] as IText).Unhighlight();
                        (_itemsInWindows[1] as IText).Highlight();
                        audioSequence = new AudioSequence(_patternAudios[_data.TargetVowels[1].Pattern], _say, _vowelSounds[_data.TargetVowels[1].Vowel]);
                    }
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(DELAY_BETWEEN_IMAGES));
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ThirdVowel)]
        public void ThirdVowel_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioSequence audioSequence;
                    if (_data.Dataset <= 4)
                    {
                        (_itemsInWindows[1] as IGraphic).Unhighlight();
                        (_itemsInWindows[2] as IGraphic).Highlight();
                        audioSequence = new AudioSequence(_thisIs, _wordAudios[_data.TargetVowels[1].Word1], _patternAudios[_data.TargetVowels[1].SkillName]);
                    }
                    else
                    {
                        (_itemsInWindows[1] as IText).Unhighlight();
                        (_itemsInWindows[2] as IText).Highlight();
                        audioSequence = new AudioSequence(_patternAudios[_data.TargetVowels[2].Pattern], _say, _vowelSounds[_data.TargetVowels[2].Vowel]);
                    }
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(DELAY_BETWEEN_IMAGES));
                    break;
                case 2:
                    // Dataset 5 has only three text items, so it skips FourthVowel_State and goes
                    // straight to the drop.
                    if (_data.Dataset == 5)
                        StateManager.GoToState(StartDropState);
                    else
                        StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FourthVowel)]
        public void FourthVowel_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // With dataset 5 there is no fourth item; the state moves on to the delay
                    // without highlighting anything.
                    if (_data.Dataset == 5)
                    {
                        StateManager.GoToNextInteraction();
                        break;
                    }
                    AudioSequence audioSequence;
                    if (_data.Dataset <= 4)
                    {
                        (_itemsInWindows[2] as IGraphic).Unhighlight();
                        (_itemsInWindows[3] as IGraphic).Highlight();
                        audioSequence = new AudioSequence(_thisIs, _wordAudios[_data.TargetVowels[1].Word2], _patternAudios[_data.TargetVowels[1].SkillName]);
                    }
                    else
                    {
                        (_itemsInWindows[2] as IText).Unhighlight();
                        (_itemsInWindows[3] as IText).Highlight();
                        audioSequence = new AudioSequence(_patternAudios[_data.TargetVowels[3].Pattern], _say, _vowelSounds[_data.TargetVowels[3].Vowel]);
                    }
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(DELAY_BETWEEN_IMAGES));
                    break;
                case 2:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(StartDropState)]
        public void Drop_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clears the last highlight left by FourthVowel_State; dataset 5 never
                    // highlighted a fourth item.
                    if (_data.Dataset != 5)
                    {
                        if (_data.Dataset <= 4)
                            (_itemsInWindows[3] as IGraphic).Unhighlight();
                        else
                            (_itemsInWindows[3] as IText).Unhighlight();
                    }
                    StateManager.WaitFor(AudioManager.Play(_hereWeGo));
                    
                    // ProgressTimer Setup
                    _progressTimer.ZIndex(1);
                    // The meter is hidden and transparent until interaction 2 fades it in; it is
                    // downloaded here so the state waits for it.
                    _progressTimer.Hide();
                    _progressTimer.Opacity(0);
                    _progressTimer.Location(new Point(750, 0));
                    StateManager.WaitFor(_progressTimer.Download());

                    // Each correct click starts this one-second timer, whose StopProgressMeter
                    // callback pauses the meter again.
                    _oneSecondTimer = InitializeActivityTimer(1000, StopProgressMeter);
                    break;
                case 1:
                    // Background music loops at half volume until End_State stops it.
                    AudioManager.PlaySfx(_bkgMusic, .5f, true);
                    break;
                case 2:
                    // ProgressTimer Start
                    _progressTimer.FadeIn(2000, 1);
                    // Started for 20000 ms and paused at once, so the meter only moves during the
                    // one-second bursts after correct clicks: 20 clicks fill the 20 seconds.
                    _progressTimer.Start(20000);
                    _progressTimer.Pause();

                    var audioSequence = new AudioSequence(_clickAudio, _vowelAudios[_correctVowelIndex]);
                    AudioManager.PlayInstruction(audioSequence);
                    // Stored as the last instruction so the repeated prompt names only the current
                    // target vowel.
                    AudioManager.SetLastInstruction(_vowelAudios[_correctVowelIndex]);

                    // start the background scrolling and the items dropping
                    _bkgScrollTimer.Start();
                    _fallingItems.StartFall();
                    // Opens input for 20 × 1000 ms, one second per required correct click.
                    EnableUserInput(TOTAL_CORRECT_CLICKS * 1000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
                    
        [State(EndState)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The looped music from Drop_State has to be stopped explicitly.
                    _bkgMusic.Stop();
                    StateManager.WaitFor(AudioManager.Play(_wayToGo));
                    break;
                case 1:
                    EnableUserInput(15000);
                    // Only the exit button is left enabled and flashing, pointing the player to
                    // leave through LetsGo.
                    NavBar.EnableButton(NavBarButton.Exit, false);
                    NavBar.LegacyShow(false);
                    NavBar.StartFlashing(NavBarButton.Exit);
                    AudioManager.PlayInstruction(_letsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }        
        }
        #endregion

        #region Initialization
        
        /// <summary>
        /// Creates every graphic, text and audio and starts the falling component's load; the state
        /// machine waits on that load before Initialize_State interaction 1.
        /// </summary>
        private void InitializeActivity()
        {
            _introVideo = InitializeVideo("intro_video", null);
            
            // Initialize the background container
            _bkgContainer = InitializeRectangleSprite(new Rect(0, 0, ACTIVITY_WIDTH, ACTIVITY_HEIGHT));

            // Initialize the background images and end background
            _background = InitializeGraphic("background", _bkgContainer);
            // Two copies of the same image are needed so ScrollBackground can place one below the
            // other and scroll without a gap.
            _background2 = InitializeGraphic("background", _bkgContainer);
            _endingBackground = InitializeGraphic("end_bkg", _bkgContainer);
            _endingBoxItems = new List<ISprite>();

            if (_data.Dataset <= 4)
            {
                // Builds one ending box item per required correct click; each is a graphic name
                // built from two random numbers, for example 2 and 1 giving "Word2Graphic1".
                for (var i = 0; i < TOTAL_CORRECT_CLICKS; i++)
                {
                    var rand = _random.Next(1, 3);
                    var rand2 = _random.Next(1, 3);
                    _endingBoxItems.Add(InitializeGraphic("Word" + rand + "Graphic" + rand2, _endingBackground));
                }
            }
            else
            {
                for (var i = 0; i < TOTAL_CORRECT_CLICKS; i++)
                {
                    // Picks an entry v and a word slot w; dataset 5 draws v from a smaller range,
                    // and when the entry has no Word4 the slot is drawn again from a smaller
                    // range.
                    var v = _random.Next(0, 4);
                    if (_data.Dataset == 5)
                        v = _random.Next(0, 3);
                    var w = _random.Next(1, 5);

                    if (_data.TargetVowels[v].Word4 == null)
                        w = _random.Next(1, 4);

                    switch (w)
                    {
                        case 1:
                            _endingBoxItems.Add(InitializeText(_data.TargetVowels[v].Word1, _endingBackground));
                            break;
                        case 2:
                            _endingBoxItems.Add(InitializeText(_data.TargetVowels[v].Word2, _endingBackground));
                            break;
                        case 3:
                            _endingBoxItems.Add(InitializeText(_data.TargetVowels[v].Word3, _endingBackground));
                            break;
                        case 4:
                            _endingBoxItems.Add(InitializeText(_data.TargetVowels[v].Word4, _endingBackground));
                            break;
                    }  
                }
            }

            // Loads the parachute background and foreground media into an 800x600 drop area using
            // the drop speed, target count, drop interval, initial correct names, item names and
            // the limit on items between correct ones.
            StateManager.WaitFor(_fallingItems.Initialize(MediaSet, _backgroundMediaNames, _foregroundMediaNames, new Point(0, 0),
                                                          new Point(ACTIVITY_WIDTH, ACTIVITY_HEIGHT), true, DROP_SPEED, TOTAL_CORRECT_CLICKS, 2,
                                                          DROP_INTERVAL, _correctNames, 0, 0, 0, 0, _foregroundItemNames,
                                                          MAX_ITEMS_BETWEEN_CORRECTS));

            //Scroll upwards timer, runs continually
            _bkgScrollTimer = InitializeActivityTimer(1, ScrollBackground);

            // Audio Initialization
            _patternAudios = new Dictionary<string, IAudio>();
            _vowelAudios = new List<IAudio>();
            // _vowelAudios gets one entry per TargetVowels item in list order, so
            // _correctVowelIndex indexes both; pattern audios are shared, and the ContainsKey
            // guard stops Dictionary.Add from throwing when entries share a key.
            foreach (var v in _data.TargetVowels)
            {
                if (_data.Dataset <= 4)
                {
                    if (!_patternAudios.ContainsKey(v.SkillName))
                        _patternAudios.Add(v.SkillName, InitializeAudio("this_" + v.SkillName, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                    _vowelAudios.Add(InitializeAudio(v.SkillName, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                }
                else
                {
                    if (!_patternAudios.ContainsKey(v.Pattern))
                        _patternAudios.Add(v.Pattern, InitializeAudio(v.Pattern, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                    _vowelAudios.Add(InitializeAudio("long_" + v.Vowel, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                }
            }

            _vowelSounds = new Dictionary<string, IAudio>();
            _wordAudios = new Dictionary<string, IAudio>();
            // Loads sounds for the first _numWordsPerGroup entries only; words are keys in
            // _wordAudios, and Dictionary.Add throws on a repeated word, so these words must be
            // unique.
            for (var i = 1; i <= _numWordsPerGroup; i++)
            {
                var vowel = _data.TargetVowels[i - 1];
                if (!_vowelSounds.ContainsKey(vowel.Vowel))
                {
                    _vowelSounds.Add(vowel.Vowel, InitializeAudio("VowelSoundAudio" + i, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                }
                _wordAudios.Add(vowel.Word1, InitializeAudio("Word1Audio" + i, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                _wordAudios.Add(vowel.Word2, InitializeAudio("Word2Audio" + i, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                // Word3 and Word4 audio is only loaded in text mode, where Word4 may be absent.
                if (_numWordsPerGroup > 2)
                {
                    _wordAudios.Add(vowel.Word3, InitializeAudio("Word3Audio" + i, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                    if (vowel.Word4 != null)
                        _wordAudios.Add(vowel.Word4, InitializeAudio("Word4Audio" + i, AudioType.Vocabulary, AudioRequirement.Recommended, true));
                }
            }
            _hereWeGo = InitializeAudio("here_we_go", AudioType.Vocabulary, AudioRequirement.Recommended, true);
            _say = InitializeAudio("say", AudioType.Vocabulary, AudioRequirement.Recommended, true);
            _thisIs = InitializeAudio("this_is", AudioType.Vocabulary, AudioRequirement.Recommended, true);
            _wayToGo = InitializeAudio("way_to_go", AudioType.Vocabulary, AudioRequirement.Recommended, true);
            _deployParachute = InitializeAudio("deploy_parachute", AudioType.Sfx, AudioRequirement.Recommended, true);
            _incorrectSFX = InitializeAudio("incorrect_sfx", AudioType.Sfx, AudioRequirement.Recommended, true);
            _bkgMusic = InitializeAudio("bkg_music", AudioType.Sfx, AudioRequirement.Recommended, true);
            _letsGo = InitializeAudio("letsgo", AudioType.Vocabulary, AudioRequirement.Recommended, true);

            _plane = InitializeGraphic("plane");
            _planeWindows = new List<ISprite>();
            _itemsInWindows = new List<ISprite>();
            // Picture mode needs two windows per entry, one for each word picture; text mode needs
            // one per entry for its pattern.
            foreach (var v in _data.TargetVowels)
            {
                _planeWindows.Add(InitializeRectangleSprite(new Rect(), _plane));
                if (_data.Dataset <= 4)
                {
                    _planeWindows.Add(InitializeRectangleSprite(new Rect(), _plane));
                }
            }
            
            if (_data.Dataset <= 4)
            {
                _clickAudio = InitializeAudio("click_pictures", AudioType.Vocabulary, AudioRequirement.Recommended, true);
                _reviewVowels = InitializeAudio("review_short_vowels", AudioType.Vocabulary, AudioRequirement.Recommended, true);
                // Picture-mode window items in the order the vowel states highlight them: both
                // pictures for entry 1, then both for entry 2.
                _itemsInWindows.Add(InitializeGraphic("Word1Graphic1"));
                _itemsInWindows.Add(InitializeGraphic("Word2Graphic1"));
                _itemsInWindows.Add(InitializeGraphic("Word1Graphic2"));
                _itemsInWindows.Add(InitializeGraphic("Word2Graphic2"));
            }
            else
            {
                _clickAudio = InitializeAudio("click_words", AudioType.Vocabulary, AudioRequirement.Recommended, true);
                _reviewVowels = InitializeAudio("review_long_vowels", AudioType.Vocabulary, AudioRequirement.Recommended, true);
                foreach (var v in _data.TargetVowels)
                {
                    _itemsInWindows.Add(InitializeText(v.Pattern));
                }
            }
        }

        #endregion

        #region UserDefined

        /// <summary>
        /// Runs on every scroll-timer tick: moves the plane and both backgrounds up, re-stacks
        /// whichever background is above the other, and after completion swaps in the ending
        /// background and finishes when it settles.
        /// </summary>
        private void ScrollBackground(object sender, ActivityTimerEventArgs e)
        {
            // The plane stops moving once it is fully above the top edge.
            if (_plane.Y > -_plane.Height)
                _plane.Y -= _scrollingSpeed;

            // With speed 4 from Y 0, background reaches 798 - 1800 + 2 = -1000 after 250 ticks,
            // and background2 is then put at 798, overlapping the bottom 2 pixels; the exact
            // equality relies on the speed landing on this value.
            if ((int)_background.Y == BKG2_STARTY - BACKGROUND_HEIGHT + Y_OFFSET && !_endOnBkg1)
            {
                _background2.Location = new Point(0, BKG2_STARTY);
            }
            // Same leapfrog in the other direction: when background2 reaches 796 - 1800 + 2 =
            // -1002, background is re-placed at 796 below it.
            if ((int)_background2.Y == BKG1_STARTY - BACKGROUND_HEIGHT + Y_OFFSET && !_endOnBkg2)
            {
                _background.Location = new Point(0, BKG1_STARTY);
            }

            if (_background.Y > -_background.Height && !_endOnBkg1)
                _background.Y -= _scrollingSpeed;
            if (_background2.Y > -_background2.Height && !_endOnBkg2)
                _background2.Y -= _scrollingSpeed;


            // Once the ending background is in use, it scrolls until its bottom lines up with the
            // bottom of the 600-pixel area.
            if (_endOnBkg1 && _endingBackground.Y > -(_endingBackground.Height - ACTIVITY_HEIGHT))
                _endingBackground.Y -= _scrollingSpeed;
            if (_endOnBkg2 && _endingBackground.Y > -(_endingBackground.Height - ACTIVITY_HEIGHT))
                _endingBackground.Y -= _scrollingSpeed;

            if (_activityCompleted)
            {
                // The end is attached only at a moment when one background has fully left the top
                // and the other is still showing, so the ending image is stacked under the visible
                // one.
                if (!_endOnBkg1 && !_endOnBkg2)
                {
                    if (_background.Y <= -_background.Height && _background2.Y > -_background2.Height)
                    {
                        // Places the ending background just under background2's bottom edge with
                        // the same 2-pixel overlap, then slows the scroll to 3.
                        _endingBackground.Location = new Point(0, _background2.Y + _background2.Height - Y_OFFSET);
                        _endOnBkg1 = true;
                        _scrollingSpeed = 3;
                    }
                    else if (_background2.Y <= -_background2.Height && _background.Y > -_background.Height)
                    {
                        _endingBackground.Location = new Point(0, _background.Y + _background.Height - Y_OFFSET);
                        _endOnBkg2 = true;
                        _scrollingSpeed = 3;
                    }
                }
            }

            // Clamps to the exact stop point, since a step of 3 can overshoot, then stops the
            // timer and moves to EndState.
            if ((_endOnBkg1 || _endOnBkg2) && _endingBackground.Y <= -(_endingBackground.Height - ACTIVITY_HEIGHT))
            {
                _endingBackground.Y = -(_endingBackground.Height - ACTIVITY_HEIGHT);
                _bkgScrollTimer.Stop();
                StateManager.GoToState(EndState);
            }
        }

        /// <summary>
        /// Sizes each ending box item to 52x48 (text also gets font size 35 and fitted width) and
        /// places item i at the i-th FinalLocs position with its rotation.
        /// </summary>
        private void PlaceFinalItems()
        {
            for (var i = 0; i < _endingBoxItems.Count; i++)
            {
                var item = _endingBoxItems[i];
                if (_data.Dataset <= 4)
                {
                    item.Resize(52, 48, false);
                }
                else
                {
                    ((IText) item).FontSize = 35;
                    ((IText)item).Center();
                    item.Width = 52;
                    item.Height = 48;
                    ((IText)item).FitTextToWidth(52);                
                }
                item.Location = FinalLocs.ElementAt(i).Key;
                item.Rotation = FinalLocs.ElementAt(i).Value;
            }
        }

        /// <summary>
        /// Callback of the one-second timer: pauses the meter after each correct-click burst and,
        /// once the activity is completed, finishes it over 250 ms.
        /// </summary>
        public void StopProgressMeter(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            
            _progressTimer.Pause();
            if (_activityCompleted)
                _progressTimer.FinishMeter(250);
            // Stopped so it fires once per correct click; HandleCorrectAnswer starts it again.
            _oneSecondTimer.Stop();
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Twenty distinct positions, one per ending box item; the rotation is applied to the item
        /// at the same index.
        /// </summary>
        private void InitializeFinalLocations()
        {
            FinalLocs = new Dictionary<Point, double>
                   {
                       {new Point(327, 216), 0},
                       {new Point(423, 217), -1.5},
                       {new Point(277, 283), 0},
                       {new Point(375, 283), 0},
                       {new Point(475, 281), 3.6},
                       {new Point(234, 350), 0},
                       {new Point(319, 350), 0},
                       {new Point(414, 347), 6},
                       {new Point(505, 352), 0},
                       {new Point(170, 415), -3},
                       {new Point(255, 411), 4.9},
                       {new Point(334, 416), 0},
                       {new Point(447, 417), -0.5},
                       {new Point(546, 418), 0},
                       {new Point(157, 479), 0},
                       {new Point(233, 483), 0},
                       {new Point(305, 483), 0},
                       {new Point(379, 487), -1.5},
                       {new Point(457, 488), 0},
                       {new Point(579, 483), 0},
                   };
        }

        /// <summary>
        /// Builds the name lists the falling component loads from and picks the picture or text
        /// component; it also adds one zero entry per distinct SkillName to both score
        /// dictionaries.
        /// </summary>
        private void InitializeFallingItemsComponent(IFallingItemsComponentFactory fallingItemsComponentFactory)
        {
            _foregroundMediaNames = new List<string>();
            _backgroundMediaNames = new List<string>();
            _correctNames = new List<string>();
            _foregroundItemNames = new List<string>();

            _backgroundMediaNames.Add("parachute");

            if (_data.Dataset <= 4)
            {            
                // In picture mode the initial correct items are the two words of the first entry,
                // matching _correctVowelIndex 0.
                _correctNames.Add(_data.TargetVowels[0].Word1);
                _correctNames.Add(_data.TargetVowels[0].Word2);

                // Media names and item names are added in matching order, so the n-th media item
                // is known by the n-th word.
                for (var i = 1; i <= _data.TargetVowels.Count; i++)
                {
                    _foregroundMediaNames.Add("Word1Graphic" + i);
                    _foregroundMediaNames.Add("Word2Graphic" + i);
                    _foregroundItemNames.Add(_data.TargetVowels[i - 1].Word1);
                    _foregroundItemNames.Add(_data.TargetVowels[i - 1].Word2);

                    // Entries that share a SkillName share one counter; the guard keeps
                    // Dictionary.Add from throwing on the repeat.
                    if (!_totalClicksPerVowel.ContainsKey(_data.TargetVowels[i - 1].SkillName))
                    {
                        _totalClicksPerVowel.Add(_data.TargetVowels[i - 1].SkillName, 0);
                        _possibleCorrectPerVowel.Add(_data.TargetVowels[i - 1].SkillName, 0);
                    }
                }
                _fallingItems = fallingItemsComponentFactory.CreateWithGraphicForeground();
                _foregroundHeight = 105;
                _foregroundWidth = 105;
                _foregroundLocation = new Point(88, 346);
            }
            else
            {
                // In text mode each non-null word is both its own media name and its item name.
                foreach (var skill in _data.TargetVowels)
                {
                    if (skill.Word1 != null)
                    {
                        _foregroundMediaNames.Add(skill.Word1);
                        _foregroundItemNames.Add(skill.Word1);
                    }
                    if (skill.Word2 != null)
                    {
                        _foregroundMediaNames.Add(skill.Word2);
                        _foregroundItemNames.Add(skill.Word2);
                    }
                    if (skill.Word3 != null)
                    {
                        _foregroundMediaNames.Add(skill.Word3);
                        _foregroundItemNames.Add(skill.Word3);
                    }
                    if (skill.Word4 != null)
                    {
                        _foregroundMediaNames.Add(skill.Word4);
                        _foregroundItemNames.Add(skill.Word4);
                    }

                    // Every entry whose SkillName matches the initial target adds its words to the
                    // correct set, so shared skills pool their words.
                    if (skill.SkillName == _targetVowel)
                    {
                        if (skill.Word1 != null)
                            _correctNames.Add(skill.Word1);
                        if (skill.Word2 != null)
                            _correctNames.Add(skill.Word2);
                        if (skill.Word3 != null)
                            _correctNames.Add(skill.Word3);
                        if (skill.Word4 != null)
                            _correctNames.Add(skill.Word4);
                    }

                    if (_totalClicksPerVowel.ContainsKey(skill.SkillName)) continue;
                    _totalClicksPerVowel.Add(skill.SkillName, 0);
                    _possibleCorrectPerVowel.Add(skill.SkillName, 0);
                }

                _fallingItems = fallingItemsComponentFactory.CreateWithTextForeground();
                _foregroundHeight = 106;
                _foregroundWidth = 115;
                _fontSize = 45;
                _foregroundLocation = new Point(88, 346);            }
        }
        #endregion

        #region Handle Events
        /// <summary>
        /// Fired by the falling component when it completes: sets the flag ScrollBackground and
        /// StopProgressMeter read, blocks input and records per-vowel scores.
        /// </summary>
        private void HandleActivityCompleted(object sender, FallingItemsEventArgs e)
        {
            _activityCompleted = true;
            DisableUserInput(true);

            // assign individual vowel scores
            var activityPercentageData = new Dictionary<string, ActivityPercentageData>();
            // Pairs the two dictionaries by position; both received the same keys in the same
            // order in InitializeFallingItemsComponent.
            for (var i = 0; i < _possibleCorrectPerVowel.Count; i++)
            {
                var possible = _possibleCorrectPerVowel.ElementAt(i);
                var totalClicks = _totalClicksPerVowel.ElementAt(i);
                activityPercentageData.Add(possible.Key, new ActivityPercentageData());
                // NumPossible takes all clicks made for the vowel and NumCorrect the
                // 5-per-rotation count; both are cast to short.
                activityPercentageData[possible.Key].NumPossible = (short)totalClicks.Value;
                activityPercentageData[possible.Key].NumCorrect = (short)possible.Value;
            }

            SetPercentageScoresData(activityPercentageData);
        }

        /// <summary>
        /// Runs the meter for the time left before this click, e.g. 20000 ms on the first and 16000
        /// ms on the fifth, and the one-second timer pauses it again.
        /// </summary>
        private void HandleCorrectAnswer(object sender, FallingItemsEventArgs e)
        {
            _progressTimer.Resume((1000 * 20) - (_numCorrect * 1000));
            _oneSecondTimer.Start();

            _numCorrect++;

            // e.WordClicked must be a key in _wordAudios or the lookup throws.
            AudioSequence audioSequence = new AudioSequence(_deployParachute, _wordAudios[e.WordClicked]);
            _totalClicksPerVowel[_targetVowel]++;
            // On the 5th, 10th, 15th and 20th correct click the target rotates; the new vowel
            // prompt is added only while clicks remain, so the 20th gets no prompt.
            if (_numCorrect % NUM_CORRECT_SWITCH == 0)
            {
                ChangeCorrectVowel();
                if (_numCorrect < TOTAL_CORRECT_CLICKS)
                {
                    audioSequence = new AudioSequence(_deployParachute, _wordAudios[e.WordClicked], _vowelAudios[_correctVowelIndex]);
                    AudioManager.SetLastInstruction(_vowelAudios[_correctVowelIndex]);
                }
            }
            AudioManager.Play(audioSequence);
        }

        /// <summary>
        /// Credits the outgoing vowel with 5, then steps the index forward cyclically past entries
        /// with the same SkillName; with SkillNames A, A, B, index 0 moves to 1 (still A) and then
        /// 2 (B). The loop ends only if at least two distinct SkillName values exist.
        /// </summary>
        private void ChangeCorrectVowel()
        {
            _possibleCorrectPerVowel[_targetVowel] += NUM_CORRECT_SWITCH;
            _correctVowelIndex++;
            _correctVowelIndex %= _data.TargetVowels.Count;
            var newVowel = _data.TargetVowels[_correctVowelIndex].SkillName;
            while (_targetVowel == newVowel)
            {
                _correctVowelIndex++;
                _correctVowelIndex %= _data.TargetVowels.Count;
                newVowel = _data.TargetVowels[_correctVowelIndex].SkillName;
            }
            _targetVowel = newVowel;

            // Replaces the component's correct set in place so falling items from now on are
            // judged against the new vowel.
            _fallingItems.CorrectNames.Clear();
            // Picture mode uses the two words of the chosen entry; text mode gathers the words of
            // every entry sharing the new SkillName.
            if (_data.Dataset <= 4)
            {
                _fallingItems.CorrectNames.Add(_data.TargetVowels[_correctVowelIndex].Word1);
                _fallingItems.CorrectNames.Add(_data.TargetVowels[_correctVowelIndex].Word2);
            }
            else
            {
                foreach (var skill in _data.TargetVowels)
                {
                    if (skill.SkillName != _targetVowel) continue;
                    if (skill.Word1 != null)
                        _fallingItems.CorrectNames.Add(skill.Word1);
                    if (skill.Word2 != null)
                        _fallingItems.CorrectNames.Add(skill.Word2);
                    if (skill.Word3 != null)
                        _fallingItems.CorrectNames.Add(skill.Word3);
                    if (skill.Word4 != null)
                        _fallingItems.CorrectNames.Add(skill.Word4);
                }
            }
        }

        /// <summary>
        /// Wrong clicks still count toward the current vowel's NumPossible, lowering its score
        /// ratio.
        /// </summary>
        private void HandleIncorrectAnswer(object sender, FallingItemsEventArgs e)
        {
            _totalClicksPerVowel[_targetVowel]++;

            AudioManager.PlaySfx(_incorrectSFX, .5f);
        }

        #endregion

        #region Lets Go Override
        /// <summary>
        /// Handlers are removed before the component is disposed, so no click or completion event
        /// can reach this activity while it is torn down.
        /// </summary>
        public override void LetsGo()
        {
            _fallingItems.OnCorrectAnswerClicked -= HandleCorrectAnswer;
            _fallingItems.OnIncorrectAnswerClicked -= HandleIncorrectAnswer;
            _fallingItems.OnCompleted -= HandleActivityCompleted;

            _plane.Dispose();
            _fallingItems.Dispose();
            _bkgContainer.Dispose();
            _oneSecondTimer.Dispose();
            _progressTimer.Dispose();
            _bkgScrollTimer.Dispose();
            base.LetsGo();
        }

        #endregion
    }
}
