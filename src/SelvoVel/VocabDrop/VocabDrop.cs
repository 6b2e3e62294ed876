/*
 * Runs a vocabulary activity as a state machine: the StateManager calls the method tagged with
 * each state id, and each method switches on the current interaction (Start, Input, Advance,
 * Repeat) to build media, wait on animations and change state. After an intro video, a plane flies
 * in and the word pictures in its windows are highlighted one at a time. Then each word in turn is
 * dropped as a falling-items round, in which a correct click resumes the progress meter and starts
 * a per-word timer that ends the round. A timer with an interval of 1 scrolls two copies of the
 * background in a leapfrog loop and, once the activity is completed, joins an ending background
 * and enters the end state. The word index, drop count and completion flag are shared between
 * state methods and event handlers, so the order of states matters, and a separate provider class
 * turns dataset JSON into word, distractor and skill entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.VocabDrop
{
    [ProductFeature(Product.Fusion)]
    [ActivityVisibility(ReleaseLevel.Staging, ReleaseVisibility.Staq)]
    public class VocabDrop : Activity
    {
        /// <summary>
        /// Screen size in pixels; the plane and ending background are resized to it, and it bounds
        /// the falling-items area.
        /// </summary>
        private const int ACTIVITY_HEIGHT = 600;
        private const int ACTIVITY_WIDTH = 800;
        private const int CLICKABLE_WIDTH = 210;
        private const int CLICKABLE_HEIGHT = 180;
        /// <summary>
        /// Height of each scrolling background copy; the leapfrog restart positions below are tuned
        /// against it and a scroll step of 4.
        /// </summary>
        private const int BACKGROUND_HEIGHT = 1800;
        private const int Y_OFFSET = 2;
        /// <summary>
        /// Restart Y values for the two background copies; each leaves a 2-pixel overlap with the
        /// other copy's bottom edge, as traced in ScrollBackground.
        /// </summary>
        private const int BKG1_STARTY = 796;
        private const int BKG2_STARTY = 798;
        /// <summary>
        /// Base horizontal gap between plane windows; the layout loop in Initialize_State narrows
        /// it by 2 pixels per window index.
        /// </summary>
        private const int WINDOW_OFFSET = 126;
        private const int DROP_SPEED = 6000;
        private const int TOTAL_CORRECT_CLICKS = 20;
        private const int DROP_INTERVAL = 500;
        private const int DELAY_BETWEEN_IMAGES = 750;
        private const int MAX_ITEMS_BETWEEN_CORRECTS = 3;
        private const int TIME_PER_WORD = 5000;
        private const int NUM_WINDOWS = 4;

        /// <summary>
        /// Passed with CLICKABLE_WIDTH and CLICKABLE_HEIGHT to SetClickableArea in each
        /// falling-items round.
        /// </summary>
        private static readonly Point CLICKABLE_POSITION = new Point(66, 293);

        /// <summary>
        /// State ids matched by StateAttribute; GoToNextState and GoToState move between the
        /// methods tagged with them.
        /// </summary>
        protected const int InitializeState = 1;
        protected const int FlyInState = 2;
        protected const int FirstWordState = 3;
        protected const int SecondWordState = 4;
        protected const int ThirdWordState = 5;
        protected const int FourthWordState = 6;
        protected const int PrepareForWordLoopState = 7;
        protected const int WordLoopState = 8;
        protected const int EndState = 9;

        /// <summary>
        /// Target position and rotation for each ending item, read by index in PlaceFinalItems; it
        /// has 20 entries.
        /// </summary>
        private Dictionary<Point, double> FinalLocs;

        private readonly VocabDropData _data;

        private IVideo _introVideo;
        private IFallingItemsComponentFactory _fallingItemsComponentFactory;
        private readonly IProgressTimerFactory _progressTimerFactory;
        private IGraphic _background;
        private IGraphic _background2;
        private IGraphic _endingBackground;
        private IRectangleSprite _bkgContainer;
        private IActivityTimer _bkgScrollTimer;
        /// <summary>
        /// Pixels moved per scroll tick; 4 during play, set to 3 once the ending background is
        /// attached.
        /// </summary>
        private int _scrollingSpeed;
        /// <summary>
        /// Record which copy had already scrolled off when the ending background was attached; a
        /// set flag stops that copy from moving or being relocated and lets the ending background
        /// scroll.
        /// </summary>
        private bool _endOnBkg1;
        private bool _endOnBkg2;
        private List<ISprite> _endingBoxItems;
        private IFallingItemsComponent _fallingItems;
        private bool _activityCompleted;

        private int _foregroundHeight;
        private int _foregroundWidth;
        private Point _foregroundLocation;
        
        private int _correctWordIndex;
        private string _targetWord;

        /// <summary>
        /// Index of the window picture highlighted during the intro; it also decides when the next
        /// group of four is shown.
        /// </summary>
        private int _currentIntroWordIndex;

        private List<string> _foregroundMediaNames;
        private List<string> _backgroundMediaNames;
        private List<string> _correctNames;
        private List<string> _foregroundItemNames;
        private List<int> _xPos;

        private IGraphic _plane;
        private List<ISprite> _planeWindows;

        private List<ISprite> _itemsInWindows;

        private readonly int _numWordsPerGroup;
        private int _numWords;

        /// <summary>
        /// Intro words not yet highlighted, and rounds started; _wordsDropped reaching the word
        /// count ends the word loop.
        /// </summary>
        private int _wordsLeftToIntroduce;
        private int _wordsDropped;
        private int _timesThrough;

        private IProgressTimer _progressTimer;

        private IRandomFactory _random;

        private IActivityTimer _wordTimer;
        private int _currentWordIndex;
        private IText _wordText;

        private List<string> _words;

        /// <summary>
        /// Seeds the counters and the fixed five-word list, and makes the state manager wait for
        /// the progress timer's media set before the first state runs.
        /// </summary>
        public VocabDrop(ActivityDependencies dependencies, IRandomFactory randomFactory, IFallingItemsComponentFactory fallingItemsComponentFactory, IProgressTimerFactory progressTimerFactory)
            : base(dependencies)
        {
            _scrollingSpeed = 4;
            _currentIntroWordIndex = 0;
            _timesThrough = 0;
            _currentWordIndex = 0;

            // Word at index i pairs with the 1-based media names built from i + 1, such as
            // word1graphic and distractor1graphic1 for "bow".
            _words = new List<string>{"bow", "bowl", "bed", "bike", "bug"};

            _random = randomFactory;
            _correctWordIndex = 0;
            _targetWord = _words[_currentIntroWordIndex];
            // Sets how many windows and pictures are built and the total progress time, 5000 per
            // word.
            _numWords = 5;

            _wordsLeftToIntroduce = _numWords;
            _wordsDropped = 0;

            _numWordsPerGroup = 4;

            _fallingItemsComponentFactory = fallingItemsComponentFactory;
            _progressTimerFactory = progressTimerFactory;

            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_ProgressTimer"));
        }

        /// <summary>
        /// Start creates every object; Input, which runs after Start, sizes and places them and
        /// waits for the intro video; Advance moves on to the fly-in.
        /// </summary>
        [StateAttribute(InitializeState)]
        public void Initialize_State()
        {
            switch (StateManager.Interaction)
            {
                case (int)Interaction.Start:
                    _progressTimer = _progressTimerFactory.Create(MediaSet);
                    InitializeFinalLocations();
                    InitializeActivity();
                    break;
                case (int)Interaction.Input:
                    // Sized to the screen, so the ending background's final scroll target of
                    // -(Height - 600) works out to 0.
                    _endingBackground.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
                    PlaceFinalItems();
                    _introVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_introVideo.Play());

                    _plane.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
                    // Starts the plane fully off-screen up and to the left, so FlyIn_State can
                    // ease it to the centre.
                    _plane.Location = new Point(-_plane.Width, -_plane.Height);

                    // Window x positions advance by 126 - 2*i: 146, 272, 396, 518, then 518 wraps
                    // back to 146, so the fifth window takes the first window's slot.
                    var xPos = 145 + 1;
                    for (var i = 0; i < _planeWindows.Count; i++)
                    {
                        var planeWindow = _planeWindows[i];
                        planeWindow.Width = 75;
                        planeWindow.Height = 85;
                        planeWindow.Location = new Point(xPos, 233);
                        if (xPos == 518)
                        {
                            xPos = 145 + 1;
                        }
                        else
                        {
                            xPos += WINDOW_OFFSET - (2*i);
                        }
                    }

                    for (var i = 0; i < _itemsInWindows.Count; i++)
                    {
                        var itemInWindow = _itemsInWindows[i];
                        // Each picture is moved into its window and filled to 75x85; pictures from
                        // index 4 on start invisible because they share slots with the first
                        // group, and FirstWord_State fades them in later.
                        itemInWindow.ChangeParentTo(_planeWindows[i], false);
                        itemInWindow.Resize(_planeWindows[i].Width, _planeWindows[i].Height);
                        itemInWindow.Location = new Point(0, 0);
                        ((IGraphic) itemInWindow).HighlightEffect = new GlowEffect();
                        ((GlowEffect) ((IGraphic) itemInWindow).HighlightEffect).GlowAmount = .03f;
                        if(i >= 4) itemInWindow.Opacity = 0;
                    }

                    break;
                case (int)Interaction.Advance:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute(FlyInState)]
        public void FlyIn_State()
        {
            switch (StateManager.Interaction)
            {
                case (int)Interaction.Start:
                    
                    // The intro video is disposed before the fly-in, since no later state plays
                    // it.
                    _introVideo.Dispose();
                    _background.Width = _background2.Width = ACTIVITY_WIDTH;
                    _background.Height = _background2.Height = BACKGROUND_HEIGHT;
                    _background.Location = new Point(0, 0);
                    // The second copy waits directly above the first; it does not move until
                    // ScrollBackground relocates it, because it is not above -Height.
                    _background2.Location = new Point(0, -_background2.Height);
                    
                    // Because the plane was resized to 800x600, the centre target works out to (0,
                    // 0); the move takes 3000 with a quartic ease-out.
                    StateManager.WaitFor(_plane.MoveTo(new Point(ACTIVITY_WIDTH / 2 - _plane.Width / 2, ACTIVITY_HEIGHT / 2 - _plane.Height / 2), 3000f, EaseType.QuarticOut));
                    break;
                case (int)Interaction.Input:
                    break;
                case (int)Interaction.Advance:
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs once per intro word by re-entering itself on Repeat: highlight on Start, a 750
        /// delay on Input, and unhighlight and advance on Advance.
        /// </summary>
        [StateAttribute(FirstWordState)]
        public void FirstWord_State()
        {
            switch (StateManager.Interaction)
            {
                case (int)Interaction.Start:

                    ((IGraphic)_itemsInWindows[_currentIntroWordIndex]).Highlight();
                    break;
                case (int)Interaction.Input:
                    StateManager.WaitFor(Delay(DELAY_BETWEEN_IMAGES));
                    break;
                case (int)Interaction.Advance:

                    ((IGraphic)_itemsInWindows[_currentIntroWordIndex++]).Unhighlight();

                    _wordsLeftToIntroduce--;
                    // After every fourth word, if any remain, the shown group fades out and the
                    // next group of up to four fades in; with five words, the index is 4 and one
                    // word is left after the fourth, so pictures 0 to 3 fade out and picture 4
                    // fades in.
                    if (_currentIntroWordIndex%4 == 0 && _wordsLeftToIntroduce > 0)
                    {
                        for (var i = _currentIntroWordIndex - 4; i < _currentIntroWordIndex; i++)
                        {
                            StateManager.WaitFor(_itemsInWindows[i].FadeOut(500));
                        }
                        for (var i = _currentIntroWordIndex; i < _currentIntroWordIndex + Math.Min(_wordsLeftToIntroduce, 4); i++)
                        {
                            StateManager.WaitFor(_itemsInWindows[i].FadeIn(500));
                        }
                    }
                    break;
                case (int)Interaction.Repeat:
                    // Loops back into this state until every word has been introduced, then goes
                    // to the word-loop preparation.
                    if(_wordsLeftToIntroduce > 0) StateManager.GoToState(FirstWordState);
                    else StateManager.GoToState(PrepareForWordLoopState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute(PrepareForWordLoopState)]
        public void WordLoopPrep_State()
        {
            switch (StateManager.Interaction)
            {
                case (int)Interaction.Start:
                    // Per-word timer of 5000 whose callback, StopProgressMeter, ends each round;
                    // HandleCorrectAnswer starts it.
                    _wordTimer = InitializeActivityTimer(TIME_PER_WORD, StopProgressMeter, true);
                    break;
                case (int)Interaction.Input:
                    // The progress meter is set up hidden and fully transparent at the top right
                    // before its media is downloaded.
                    _progressTimer.ZIndex(1);
                    _progressTimer.Hide();
                    _progressTimer.Opacity(0);
                    _progressTimer.Location(new Point(750, 0));
                    StateManager.WaitFor(_progressTimer.Download());
                    break;
                case (int)Interaction.Advance:
                    // Total time is 5000 per word, which is 25000 for five words; the meter is
                    // paused at once and resumed only on a correct click.
                    _progressTimer.Start(TIME_PER_WORD*_numWords);
                    _progressTimer.Pause();
                    StateManager.GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute(WordLoopState)]
        public void WordLoop_State()
        {
            switch (StateManager.Interaction)
            {
                case (int) Interaction.Start:
                    // Start runs on every entry, including re-entries from StopProgressMeter, so
                    // each round gets a new falling-items component and new name lists for the
                    // current word.
                    InitializeFallingItemsComponent(_fallingItemsComponentFactory);
                    break;
                case (int)Interaction.Input:
                    // Makes the state manager wait while the component loads the parachute
                    // background, the four foreground pictures, the correct name and the _xPos
                    // positions built in Start.
                    StateManager.WaitFor(_fallingItems.Initialize(MediaSet,
                        _backgroundMediaNames, _foregroundMediaNames,
                        new Point(0, 0), new Point(ACTIVITY_WIDTH, ACTIVITY_HEIGHT), true, 12000, 40, 5, 1300, _correctNames,
                        0, 0, 0, 0, _foregroundItemNames, 3, _xPos));
                    break;
                case (int)Interaction.Advance:
                    // Places the component in the background container, sets its click and
                    // foreground areas, and subscribes the three handlers that drive the round;
                    // LetsGo removes them.
                    _fallingItems.ChangeParentTo(_bkgContainer);
                    _fallingItems.SetClickableArea(CLICKABLE_WIDTH, CLICKABLE_HEIGHT, CLICKABLE_POSITION, Colors.Red, false);
                    _fallingItems.SetForegroundAreaContainer(_foregroundWidth, _foregroundHeight, _foregroundLocation);
                    _fallingItems.CorrectAnswersFade = true;
                    _fallingItems.SetForegroundPosition(_foregroundLocation);
                    _fallingItems.OnCorrectAnswerClicked += HandleCorrectAnswer;
                    _fallingItems.OnIncorrectAnswerClicked += HandleIncorrectAnswer;
                    _fallingItems.OnCompleted += HandleActivityCompleted;
                    StateManager.WaitFor(Delay(1000));
                    // The caption for the current round is created at opacity 0 and faded in on
                    // Repeat, once it has been centred.
                    _wordText = InitializeText(_words[_currentWordIndex], _bkgContainer);
                    _wordText.Opacity = 0;
                    _wordText.FontFamily = FontFamily.LuloClean;
                    _wordText.FontSize = 32;
                    
                    // Starts the scroll ticks that move the plane and the backgrounds.
                    _bkgScrollTimer.Start();
                    break;
                case (int)Interaction.Repeat:
                    // Centres the caption horizontally, 10 pixels from the top, using its width.
                    _wordText.Location = new Point(ACTIVITY_WIDTH/2 - _wordText.Width/2, 10);
                    _wordText.FadeIn(800);
                    _fallingItems.StartFall();
                    EnableUserInput(20000);
                    // Counts rounds started; StopProgressMeter compares this count with the word
                    // count to choose between another round and the end.
                    _wordsDropped++;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute(EndState)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case (int)Interaction.Start:
                    break;
                case (int)Interaction.Input:
                    // Leaves input on for 15000 and flashes the LetsGo button, whose override
                    // releases this activity's objects.
                    EnableUserInput(15000);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Creates media only; sizes and positions are set later, in Initialize_State's Input and
        /// in FlyIn_State.
        /// </summary>
        private void InitializeActivity()
        {
            _introVideo = InitializeVideo("intro_video", null, true);

            _bkgContainer = InitializeRectangleSprite(new Rect(0,0, ACTIVITY_WIDTH, ACTIVITY_HEIGHT), null);
            _background = InitializeGraphic("background", _bkgContainer, false, true);
            _background2 = InitializeGraphic("background", _bkgContainer, false, true);
            _endingBackground = InitializeGraphic("end_bkg", _bkgContainer, false, true);
            _endingBoxItems = new List<ISprite>();
            // Calls ScrollBackground on each tick; WordLoop_State starts it and ScrollBackground
            // stops it once the ending background settles.
            _bkgScrollTimer = InitializeActivityTimer(1, ScrollBackground, true);

            _plane = InitializeGraphic("plane", null, false, true);
            _planeWindows = new List<ISprite>();
            _itemsInWindows = new List<ISprite>();
            // j is 1-based to match the media names word1graphic through word5graphic for five
            // words.
            var j = 1;
            for (var i = 0; i < _numWords; i++)
            {
                // Windows are children of the plane, so they move with it; pictures are created
                // with no parent and moved into windows in Initialize_State.
                _planeWindows.Add(InitializeRectangleSprite(new Rect(0,0,0,0), _plane));
                _itemsInWindows.Add(InitializeGraphic("word" + j + "graphic", null, false, true));
                ++j;
            }
        }

        /// <summary>
        /// On each tick, lifts the plane out of view, leapfrogs the two background copies and, once
        /// completed, hands over to the ending background.
        /// </summary>
        private void ScrollBackground(object sender, ActivityTimerEventArgs e)
        {
            if(_plane.Y > -_plane.Height) 
                _plane.Y -= _scrollingSpeed;

            // The leapfrog depends on exact hits at a step of 4: the first copy falls 0, -4 and so
            // on to -1000, where the second is placed at 798, 2 pixels over the first's bottom at
            // 800; the second reaches -1002 after 450 steps, where the first is placed at 796, 2
            // pixels over the bottom at 798, and 796 reaches -1000 after 449 steps.
            if ((int)_background.Y == -1000 && !_endOnBkg1)
            {
                _background2.Location = new Point(0, BKG2_STARTY);
            }
            if ((int)_background2.Y == -1002 && !_endOnBkg2)
            {
                _background.Location = new Point(0, BKG1_STARTY);
            }

            // Each copy stops once it is fully above the screen and only moves again after it is
            // relocated.
            if (_background.Y > -_background.Height && !_endOnBkg1)
            {
                _background.Y -= _scrollingSpeed;
            }
            if (_background2.Y > -_background2.Height && !_endOnBkg2)
            {
                _background2.Y -= _scrollingSpeed;
            }
            // The ending background scrolls until its bottom meets the screen bottom; with a
            // height of 600, that target is 0.
            if (_endOnBkg1 && _endingBackground.Y > -(_endingBackground.Height - ACTIVITY_HEIGHT))
            {
                _endingBackground.Y -= _scrollingSpeed;
            }
            if (_endOnBkg2 && _endingBackground.Y > -(_endingBackground.Height - ACTIVITY_HEIGHT))
            {
                _endingBackground.Y -= _scrollingSpeed;
            }

            // Once completed, the ending background is attached below whichever copy is still on
            // screen, less Y_OFFSET for a 2-pixel overlap, and scrolling slows to 3; if neither
            // copy has fully left the screen, the check repeats on a later tick.
            if (_activityCompleted && (!_endOnBkg1 && !_endOnBkg2))
            {
                if (_background.Y <= -_background.Height && _background2.Y > -_background2.Height)
                {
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

            // Clamps the ending background to its target, since a step of 3 can overshoot it, then
            // stops the ticks and enters the end state.
            if ((_endOnBkg1 || _endOnBkg2) && _endingBackground.Y <= -(_endingBackground.Height - ACTIVITY_HEIGHT))
            {
                _endingBackground.Y = -(_endingBackground.Height - ACTIVITY_HEIGHT);
                _bkgScrollTimer.Stop();
                StateManager.GoToState(EndState);
            }
        }

        /// <summary>
        /// Places ending items by position in FinalLocs with ElementAt and resizes each to 52x48;
        /// an index past its 20 entries would throw.
        /// </summary>
        private void PlaceFinalItems()
        {
            for (var i = 0; i < _endingBoxItems.Count; ++i)
            {
                var item = _endingBoxItems[i];
                item.Resize(52, 48);
                item.Location = FinalLocs.ElementAt(i).Key;
                item.Rotation = FinalLocs.ElementAt(i).Value;
            }
        }

        // This activity timer delegate handles stopping the progress meter.
        public void StopProgressMeter(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // Runs when the 5000 word timer elapses after a correct click: it ends the round,
            // disposes that round's component and moves the word index on, so the next WordLoop
            // Start builds the next word's component.
            _wordTimer.Stop();
            _wordText.FadeOut(500);
            _progressTimer.Pause();
            _progressTimer.Hide();
            _fallingItems.FadeOut(1000);
            _fallingItems.Dispose();
            _currentWordIndex++;
            // FinishMeter runs only if the component's OnCompleted event had already set the flag
            // before this callback.
            if (_activityCompleted)
            {
                _progressTimer.FinishMeter(250);
            }
            // After five rounds the flag is set here as well and the end state is entered
            // directly; otherwise WordLoop is re-entered for the next word.
            if (_wordsDropped == _words.Count)
            {
                _activityCompleted = true;
                StateManager.GoToState(EndState);
            }
            else
            {
                StateManager.GoToState(WordLoopState);
            }
        }

        private void InitializeFinalLocations()
        {
            // Final positions, in rows of 2, 3, 4, 5 and 6, paired with rotation values; the keys
            // must differ, because a duplicate key in this initializer throws.
            FinalLocs = new Dictionary<Point, double>
            {
                {new Point(327,216), 0.0},
                {new Point(423,217), -1.5},
            
                {new Point(277,283), 0.0},
                {new Point(375,283), 0.0},
                {new Point(475,281), 3.6},
            
                {new Point(234,350), 0.0},
                {new Point(319,350), 0.0},
                {new Point(414,347), 6},
                {new Point(505,352), 0.0},
            
                {new Point(170,415), -3.0},
                {new Point(255,411), 4.9},
                {new Point(334,416), 0.0},
                {new Point(447,417), -0.5},
                {new Point(546,418), 0.0},
            
                {new Point(157,479), 0.0},
                {new Point(233,483), 0.0},
                {new Point(305,483), 0.0},
                {new Point(379,487), -1.5},
                {new Point(457,488), 0.0},
                {new Point(579,483), 0.0}
            };
        }

        /// <summary>
        /// Rebuilds every list for the current round and creates a fresh component; Initialize in
        /// WordLoop_State uses them.
        /// </summary>
        private void InitializeFallingItemsComponent(IFallingItemsComponentFactory fallingItemsComponentFactory)
        {
            _foregroundMediaNames = new List<string>();
            _backgroundMediaNames = new List<string>();
            _correctNames = new List<string>();
            _foregroundItemNames = new List<string>();

            _backgroundMediaNames.Add("parachute");

            // The current word is the only correct answer.
            _correctNames.Add(_words[_currentWordIndex]);

            // Media names use the 1-based word index: at index 0 they are word1graphic and
            // distractor1graphic1 to distractor3graphic1.
            _foregroundMediaNames.Add("word" + (_currentWordIndex + 1) + "graphic");
            _foregroundMediaNames.Add("distractor1graphic" + (_currentWordIndex + 1));
            _foregroundMediaNames.Add("distractor2graphic" + (_currentWordIndex + 1));
            _foregroundMediaNames.Add("distractor3graphic" + (_currentWordIndex + 1));

            // Four item names start at the current word and wrap with modulo; at index 3 of five
            // they are bike, bug, bow, bowl.
            for (var i = _currentWordIndex; i < _currentWordIndex+4; i++)
            {
                _foregroundItemNames.Add(_words[i % _words.Count]);
            }

            _xPos = new List<int>();
            _xPos.Add(-60);
            _xPos.Add(230);
            _xPos.Add(510);
            _xPos.Add(90);
            _xPos.Add(385);
            
            _fallingItems = fallingItemsComponentFactory.CreateWithGraphicForeground();

            // Foreground area is 105 pixels square at (88, 346); Advance passes the location both
            // as the container's position and as the foreground position.
            _foregroundHeight = 105;
            _foregroundWidth = 105;
            _foregroundLocation = new Point(88, 346);
        }

        /// <summary>
        /// Raised by the component when it finishes: sets the flag that ScrollBackground and
        /// StopProgressMeter check, blocks input and reports an empty score dictionary.
        /// </summary>
        private void HandleActivityCompleted(object sender, FallingItemsEventArgs e)
        {
            _activityCompleted = true;
            DisableUserInput();
            
            var dictionary = new Dictionary<string, ActivityPercentageData>();
            SetPercentageScoresData(dictionary);
        }
        
        private void HandleCorrectAnswer(object sender, FallingItemsEventArgs e)
        {
            // Resumes the meter with the time left for the words not yet dropped; after the first
            // round, for example, 5 - 1 = 4 words give 20000, and the word timer that ends the
            // round starts.
            _progressTimer.Resume((_numWords - _wordsDropped)*TIME_PER_WORD);
            _wordTimer.Start();
        }

        private void HandleIncorrectAnswer(object sender, FallingItemsEventArgs e)
        {
            
        }

        /// <summary>
        /// Unsubscribes from the current component before disposing it and the other objects this
        /// class created, then calls the base.
        /// </summary>
        public override void LetsGo()
        {
            _fallingItems.OnCorrectAnswerClicked -= HandleCorrectAnswer;
            _fallingItems.OnIncorrectAnswerClicked -= HandleIncorrectAnswer;
            _fallingItems.OnCompleted -= HandleActivityCompleted;
            _plane.Dispose();
            _fallingItems.Dispose();
            _bkgContainer.Dispose();
            _wordTimer.Dispose();
            _progressTimer.Dispose();
            _bkgScrollTimer.Dispose();
            
            base.LetsGo();
        }
    }
    /// <summary>
    /// Builds VocabDropData from dataset JSON through an IDynamicDataProvider.
    /// </summary>
    public class VocabDropDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabDropDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider first, so that GetDatasetData can read datasets from
        /// it.
        /// </summary>
        public VocabDropDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Reads one dataset: its number from "Dataset", and one VocabWord for each QuestionInfo
        /// that has QuestionItems; entries without items are skipped.
        /// </summary>
        public VocabDropData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var datasetValue = Convert.ToInt32(datasetJson["Dataset"]);

            var vocabDropData = new VocabDropData { Dataset = datasetValue };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            if (questionInfos != null)
                foreach (var questionInfo in questionInfos)
                {
                    var word = new VocabDropData.VocabWord();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var questionItemType = questionItem["QuestionItemType"];

                            // Type 0 holds the word, 3 a distractor and 6 the skill name; other
                            // types are ignored.
                            switch (Convert.ToInt32(questionItemType))
                            {
                                case 0:
                                    word.Word = questionItem["Text"] as string;
                                    break;
                                case 3:
                                    // Each distractor text fills the first empty slot unless an
                                    // earlier slot already holds the same text, so repeated texts
                                    // take no new slot and a fourth distinct distractor is
                                    // dropped.
                                    if (word.Distractor1 == null || word.Distractor1 == questionItem["Text"] as string) word.Distractor1 = questionItem["Text"] as string;
                                    else if (word.Distractor2 == null || word.Distractor2 == questionItem["Text"] as string) word.Distractor2 = questionItem["Text"] as string;
                                    else if (word.Distractor3 == null || word.Distractor3 == questionItem["Text"] as string) word.Distractor3 = questionItem["Text"] as string;
                                    break;
                                case 6:
                                    word.SkillName = questionItem["Text"] as string;
                                    break;
                            }
                        }
                        vocabDropData.Words.Add(word);
                    }
                }
            return vocabDropData;
        }
    }
}
