/*
 * Runs a story-ordering activity in which the child drags three picture choices into three
 * labelled target boxes, then presses Done to check the order. Each state method is a switch over
 * StateManager.Interaction, so one case runs per step, and StateManager.WaitFor holds the next
 * step until the given animation or audio ends. A first wrong answer goes to Incorrect, which
 * opens a drop-down book of story pages to browse (Review, MovePageState) before ReturnToQuestion.
 * A second wrong answer goes to ForcedCorrect, which places the boxes one at a time, and Reward
 * scores the result. The shared state is the hotspot occupancy map, the point count, the
 * second-try flag, the forced-round counter and the book page indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Event;
using ValneRex.Manager;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.OrdenandoLaLectura
{
    /// <summary>
    /// Activity whose numbered states are chosen with the State attributes below and entered
    /// through StateManager.GoToState. Event handlers attached in one state keep firing in later
    /// states unless they are swapped out, as DoneButtonOnPressed does for the drag handlers.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.None, ReleaseVisibility.SuperUser)]
    [ActivitySequenceName("StoryRetelling")]
    [ProductFeature(Product.Espanol)]   
    public class OrdenandoLaLectura : Activity
    {
        #region Constant Fields

        /// <summary>
        /// State identifiers. They are matched by the State attributes on the methods below and
        /// passed to StateManager.GoToState by the handlers.
        /// </summary>
        protected const int MainPlay = 1;
        protected const int Incorrect = 2;
        protected const int Review = 3;
        protected const int MovePageState = 4;
        protected const int ReturnToQuestion = 5;
        protected const int ForcedCorrect = 6;
        protected const int Reward = 7;
        const int FadeInMillis = 500;
        const int SlideInMillis = 1000;
        /// <summary>
        /// Sizes _choices and the receivable rectangles. It is also the count of forced rounds
        /// after which OnPressEndedFromForcedCorrect moves on to Reward.
        /// </summary>
        const int NumBoxes = 3;
        /// <summary>
        /// Starting score. Incorrect subtracts one and each entry into ForcedCorrect subtracts one,
        /// so a run through both ends with 3 − 1 − 3 = −1.
        /// </summary>
        const int NumTotalPoints = 3;
        /// <summary>
        /// Review timer length in milliseconds. When it elapses, FinishReview closes the drop-down
        /// and goes to ReturnToQuestion.
        /// </summary>
        const int ReviewTime = 60000;
        const int TimeOutInMillis = 10000;
        /// <summary>
        /// Index-aligned with the three target boxes: label i is parented to _targetBoxes[i] in
        /// PlaceIcons.
        /// </summary>
        readonly string[] _targetBoxLabels = { "Principio", "Mitad", "Final" };
        /// <summary>
        /// Final target box positions. The start points below are the same points 800 px further
        /// right, so MainPlay case 2 slides each box in horizontally.
        /// </summary>
        readonly Point[] _targetBoxPoints = { new Point(27, 75), new Point(280, 75), new Point(534, 75) };
        readonly Point[] _targetBoxStartPoints = { new Point(827, 75), new Point(1080, 75), new Point(1334, 75) };
        /// <summary>
        /// Home slots for the choices, indexed by a page's 1-based Position minus one.
        /// </summary>
        readonly Point[] _pagePoints = { new Point(42, 308), new Point(290, 308), new Point(544, 308) };
        /// <summary>
        /// Slots for book pages at reduced size: [0] off-screen left, [1] and [2] the two visible
        /// pages, [3] off-screen right.
        /// </summary>
        readonly Point[] _minBookLocations = { new Point(-290, 175), new Point(100, 175), new Point(435, 175), new Point(810, 175) };
        /// <summary>
        /// Slots for book pages at full size: [0] off-screen left, [1] the single shown page, [2]
        /// off-screen right.
        /// </summary>
        readonly Point[] _maxBookLocations = { new Point(-600, 50), new Point(100, 50), new Point(810, 50) };
        /// <summary>
        /// Top-left corners of the drop rectangles. Choices snap to these exact points, so
        /// comparing _prevPoint with this array tells whether a drag started on a hotspot.
        /// </summary>
        readonly Point[] _hotSpotLocations = { new Point(39, 88), new Point(292, 88), new Point(547, 88) };
        readonly Color _fontColor = Colors.Orange;
        #endregion

        #region Fields

        IGraphic _background;
        IGraphic _dropDownBackground;
        IGraphic _highlightGraphic;
        IButtonSprite _topArrow;
        IButtonSprite _bottomArrow;
        IButtonSprite _doneButton;
        IButtonSprite _disabledDoneButton;
        IButtonSprite _leftArrow;
        IButtonSprite _rightArrow;
        List<IButtonSprite> _targetBoxes;
        List<IGraphic> _bookPages;
        /// <summary>
        /// Choice i uses the asset choice(i+1) and the dataset's Pages[i]. The order is correct
        /// when choice i sits in rectangle i.
        /// </summary>
        IGraphic[] _choices;
        List<IText> _targetBoxText;       
        IAudio _instruct1;
        IAudio _instruct2;                        
        IAudio _instruct3;               
        IAudio _instruct4;
        IAudio _pageAudio;
        IAudio _locationAudio;
        IAudio _instruct1B;
        IAudio _instruct3B;
        AudioSequence _instructAudios;
        AudioSequence _locationAudios;
        /// <summary>
        /// Drop rectangles built from _hotSpotLocations. Index i is the correct target for choice
        /// i.
        /// </summary>
        List<IRectangleSprite> _receivableRectangles;
        /// <summary>
        /// Occupancy flag for each drop rectangle. Done is enabled only when every flag is true.
        /// </summary>
        Dictionary<IRectangleSprite, bool> _hotSpots;
        List<IAudio> _pageAudios;        
        private OrdenandoLaLecturaDatasetData _datasetData;
        private readonly ISpanishRewardScreenFactory _rewardFactory;
        private ISpanishRewardScreen _rewardScreen;
        IActivityTimer _reviewTimer;
        /// <summary>
        /// Index of the target box being taught in ForcedCorrect. It is incremented at the end of
        /// each round, so the drop handler uses it minus one.
        /// </summary>
        int _forcedCorrectCount = 0;
        /// <summary>
        /// Index of the left-hand page of the two pages shown in the reduced book view.
        /// </summary>
        int _currPageMinimized;
        int _numPages;
        int _numPoints;
        /// <summary>
        /// Index of the page shown in the full-size book view.
        /// </summary>
        int _currPageMaximized;
        /// <summary>
        /// Set by Incorrect. DoneButtonOnPressed reads it to send a second wrong answer to
        /// ForcedCorrect instead of Incorrect.
        /// </summary>
        bool _secondTry = false;
        bool _isMaximized;
        /// <summary>
        /// Location of the choice when the current drag began. MakeHotspotFalse resets it to
        /// Point.Origin.
        /// </summary>
        Point _prevPoint;
        /// <summary>
        /// Where a book page sat before it was enlarged. The page arrows reset it to Point.Origin,
        /// so a later shrink then relies on the page index alone.
        /// </summary>
        Point _pagePrevLocation;
        /// <summary>
        /// Maps the dataset's skill name to whether it was mastered. It is filled in Reward and
        /// passed to SetMasteryScoresData.
        /// </summary>
        Dictionary<string, bool> _scoring;

        /// <summary>
        /// Read-only accessors that expose internal sprites and indices to subclasses.
        /// </summary>
        protected List<IButtonSprite> test_targetBoxes
        {
            get { return _targetBoxes; }
        }

        protected IButtonSprite test_topArrow
        {
            get { return _topArrow; }
        }

        protected IButtonSprite test_bottomArrow
        {
            get { return _bottomArrow; }
        }

        protected IButtonSprite test_leftArrow
        {
            get { return _leftArrow; }
        }

        protected IButtonSprite test_rightArrow
        {
            get { return _rightArrow; }
        }

        protected IButtonSprite test_doneButton
        {
            get { return _doneButton; }
        }

        protected List<IGraphic> test_bookPages
        {
            get { return _bookPages; }
        }

        protected IGraphic[] test_choices
        {
            get { return _choices; }
        }

        protected int TestCurrPageMinimized
        {
            get { return _currPageMinimized; }
        }

        protected int TestCurrPageMaximized
        {
            get{ return _currPageMaximized; }
        }

        protected int test_numPages
        {
            get { return _numPages; }
        }

        protected bool test_isMaximized
        {
            get { return _isMaximized; }
        }

        protected Dictionary<IRectangleSprite, bool> test_hotSpots
        {
            get { return _hotSpots; }
        }

        #endregion

        /// <summary>
        /// Registers a wait for the shared reward screen media set, so it is loaded alongside this
        /// activity's own media.
        /// </summary>
        public OrdenandoLaLectura(ActivityDependencies dependencies, ISpanishRewardScreenFactory rewardFactory) : base(dependencies)
        {
            _rewardFactory = rewardFactory;
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen"));            
        }

        /// <summary>
        /// Creates the empty collections and loads the page count and page positions for the
        /// current DataSet. _choices is sized to NumBoxes, while MainPlay fills it from the
        /// dataset's page list, so that list must not be longer than three.
        /// </summary>
        protected override void Init()
        {           
           _targetBoxes = new List<IButtonSprite>();
            _choices = new IGraphic[NumBoxes];           
            _targetBoxText = new List<IText>();
            var _dataProvider = new OrdenandoLaLecturaDataProvider(DynamicDataProvider);
            _numPages = _dataProvider.GetNumPages(DataSet);
            _datasetData = _dataProvider.GetDatasetData(DataSet);
            _hotSpots = new Dictionary<IRectangleSprite, bool>();
            _receivableRectangles = new List<IRectangleSprite>();
            _pageAudios = new List<IAudio>();
            _scoring = new Dictionary<string, bool>();
        }

        #region States

        /// <summary>
        /// Initialize the media for state 1.
        /// Place the icons correctly.
        /// Wait for fade in to finish.
        /// Wait for the top arrow to fade in.
        /// </summary>
        [State(MainPlay)]
        public void MainPlay_State()
        {
            // Builds the screen, slides the target boxes in, fades the choices in, then plays the
            // instructions.
            switch (StateManager.Interaction)
            {
                case 0:
                    _numPoints = NumTotalPoints;
                    InitializeMediaForState1();
                    // One choice graphic per dataset page, named choice1, choice2 and so on.
                    foreach (var page in Enumerable.Range(0, _datasetData.Pages.Count))
                    {
                        _choices[page] = InitializeGraphic("choice" + (page + 1), null);
                    }

                    break;
                case 1:
                    // Attached only here. Which state follows Done is decided inside the handler.
                    _doneButton.Pressed += DoneButtonOnPressed;
                    SetUpPages();
                    PlaceIcons();
                    // Both start fully transparent so the fades run from invisible. Only the
                    // slower top arrow fade is awaited, and the 500 ms background fade ends within
                    // it.
                    _background.Opacity = 0;
                    _topArrow.Opacity = 0;
                    _background.FadeIn(FadeInMillis);
                    StateManager.WaitFor(_topArrow.FadeIn(SlideInMillis));
                    break;
                case 2:
                    // A wait is registered for every box, so this step finishes after all three
                    // slides.
                    for (int j = 0; j < _targetBoxes.Count; j++)
                    {
                    StateManager.WaitFor(_targetBoxes[j].MoveTo(_targetBoxPoints[j], SlideInMillis, EaseType.CircOut));
                    }
                    break;
                case 3:
                    // Each 200×100 drop rectangle sits at the matching hotspot corner, so a
                    // snapped choice's Location equals the rectangle's Location.
                    for (int numRectangles = 0; numRectangles < NumBoxes; numRectangles++)
                    {
                        _receivableRectangles.Add(InitializeRectangleSprite(new Rect(_hotSpotLocations[numRectangles].X, _hotSpotLocations[numRectangles].Y, 200, 100), null));
                    }
                    // Choices were made transparent in SetUpPages. Here they fade in together.
                    foreach (IGraphic page in _choices)
                    {
                        StateManager.WaitFor(page.FadeIn(FadeInMillis));
                    }                   
                    break;
                case 4:
                    // All hotspots start empty. CheckToSeeIfAllAreFull treats an empty map as all
                    // full, so the keys must exist before any drag ends.
                    for (int j = 0; j < NumBoxes; j++)
                    {
                       _hotSpots.Add(_receivableRectangles[j], false);
                    }
                    // For datasets 1-5, instructAudios will behave as usual that is, interrupts each other
                    // For datasets over 5, instructAudios will NOT interrupt each other and plays simultaneously
                    if (DataSet <= 5)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios));
                    else
                        AudioManager.PlayInstruction(_instructAudios);
                    // Note that instruct3b, CR_1 and the other cue names drive highlights in
                    // AudioManager_AudioStarted.
                    break;
                case 5:
                    EnableUserInput(15000);
                    break;
                default:
                    // Any step past the last one repeats the current interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Initialize incorrect media.
        /// Place pages on in center of screen.
        /// Flash the top arrow.
        /// </summary>
        [State(Incorrect)]
        public void Incorrect_State()
        {
            // Entered once, from the first wrong Done. It costs a point, resets the choices and
            // prepares the drop-down book of story pages.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Because _secondTry is now true, the next wrong Done goes to ForcedCorrect
                    // and this state is not entered again.
                    _numPoints--;
                    _secondTry = true;
                    DisableUserInput();
                    foreach (var page in _choices)
                    {
                        page.Disable();
                    }
                    // Pages page1..pageN are parented to the drop-down panel so they travel with
                    // it. _bookPages index i is page i+1.
                    _bookPages = new List<IGraphic>();
                    for (int i = 1; i <= _numPages; i++)
                    {
                        var bookPage = InitializeGraphic("page" + i, null);
                        bookPage.ChangeParentTo(_dropDownBackground);
                        bookPage.PressBegan += BookPageOnPressed;
                        _bookPages.Add(bookPage);
                        // Only datasets 1 and 10 load page narration. Every later use of
                        // _pageAudios checks the same condition, since the list stays empty
                        // otherwise.
                        if (DataSet == 1 || DataSet == 10)
                        {
                            var audio = InitializeAudio("page" + i + "Audio", AudioType.Content, AudioRequirement.Mandatory);
                            _pageAudios.Add(audio);
                        }
                    }

                    // The _instructN fields are reused by every state and reloaded with that
                    // state's clips.
                    _instruct1 = InitializeAudio("CR_2_esp", requirement: AudioRequirement.Mandatory);
                    _instruct2 = InitializeAudio("CR_3_esp", requirement: AudioRequirement.Mandatory);
                    _instruct3 = InitializeAudio("CR_4_esp", requirement: AudioRequirement.Mandatory);
                    // Pressing the top arrow opens the drop-down and starts Review.
                    _topArrow.PressBegan += MoveArrowTop;
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    // Returns every choice to its home slot and clears all hotspots, so the
                    // following check shows the dimmed Done button.
                    ResetChoices();
                    CheckToSeeIfAllAreFull();
                    StateManager.WaitFor(Delay(300));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 4:
                    // All pages are shrunk and parked off-screen right, then pages 0 and 1 fill
                    // the two visible slots. This matches _currPageMinimized starting at 0 and
                    // needs at least two pages.
                    foreach (var page in _bookPages)
                    {
                        page.ZIndex = 2;
                        page.Resize(280, 210);
                        page.Location = _minBookLocations[3];
                    }
                    _bookPages[0].Location = _minBookLocations[1];
                    _bookPages[1].Location = _minBookLocations[2];
                    // Not awaited, so the arrow flashes while the clip plays.
                    AudioManager.PlayInstruction(_instruct3);
                    _topArrow.StartFlashing();
                    break;
                case 5:
                    _topArrow.Enable();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Play the review instructions and start the review timer.
        /// </summary>
        [State(Review)]
        public void Review_State()
        {
            // Sets up the book browsing controls and the 60-second timer that ends the review.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cleared so the first shrink in BookPageOnPressed decides the layout from the
                    // page index alone.
                    _pagePrevLocation = Point.Origin;
                    _topArrow.StopFlashing();
                    _topArrow.ShowNormal();
                    DisableUserInput();
                    _instruct1 = InitializeAudio("CR_5_esp", requirement: AudioRequirement.Mandatory);
                    _instruct2 = InitializeAudio("CR_6_esp", requirement: AudioRequirement.Mandatory);
                    // Datasets 1 and 10 add CR_19, which flashes the first book page while it
                    // plays.
                    if (DataSet == 1 || DataSet == 10)
                    {
                        _instruct3 = InitializeAudio("CR_19_esp", requirement: AudioRequirement.Mandatory);
                        _instructAudios = InitializeAudioSequence(_instruct1, _instruct2, _instruct3);
                    }
                    else
                    {
                        _instructAudios = InitializeAudioSequence(_instruct1, _instruct2);
                    }
                    // The timer calls FinishReview when it elapses and is started in step 3.
                    // ReturnToQuestion stops and disposes it.
                    _reviewTimer = InitializeActivityTimer(ReviewTime, FinishReview, false);
                    _bottomArrow.Pressed += MoveArrowBottom;
                    _rightArrow.PressBegan += NextPage;
                    _leftArrow.PressBegan += PreviousPage;
                    break;
                case 1:
                    // Waits out the 1000 ms slide that MoveArrowTop started.
                    StateManager.WaitFor(Delay(SlideInMillis));
                    break;
                case 2:
                    // Datasets up to 5 and dataset 10 play the review instructions and wait. Other
                    // datasets only hand the sequence to SetLastInstruction without playing it
                    // here.
                    if (DataSet <= 5 || DataSet == 10)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios));
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instructAudios);
                    }
                    break;
                case 3:
                    _reviewTimer.Start();
                    _leftArrow.Enable();
                    _rightArrow.Enable();
                    _bottomArrow.Enable();
                    foreach (var page in _bookPages)
                    {
                        page.Enable();
                    }
                    EnableUserInput(TimeOutInMillis);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Move pages to corresponding states for each page.
        /// </summary>
        [State(MovePageState)]
        public void MovePage_State()
        {
            // Entered by PreviousPage and NextPage after they start 200 ms page moves and update
            // the page index. The 200 ms delay lets the move finish before input returns.
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(Delay(200));
                    break;
                case 1:
                    _leftArrow.ShowNormal();
                    _rightArrow.ShowNormal();
                    // Input was disabled by the arrow handler that started the move.
                    UserInput.Enable();
                    if (DataSet == 1 || DataSet == 10)
                    {
                        // audio while maximized only
                        if (_isMaximized)
                        {
                            // _currPageMaximized was already changed by the arrow handler, so this
                            // narrates the page that just slid into view.
                            AudioManager.Play(_pageAudios[_currPageMaximized]);
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Enable the pages again.
        /// Play instruction about correct spots.
        /// </summary>
        [State(ReturnToQuestion)]
        public void ReturnToQuestion_State()
        {
            // Reached from either the bottom arrow or the timer. It closes the review and replays
            // the ordering instructions.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Undoes the Disable applied to the choices in Incorrect.
                    foreach (var page in _choices)
                    {
                        page.Enable();
                    }
                    _topArrow.Disable();
                    // The timer must be stopped so FinishReview cannot fire after the bottom arrow
                    // has already left Review.
                    _reviewTimer.Stop();
                    _reviewTimer.Dispose();
                    DisableUserInput();

                    // These names match the highlight cases in AudioManager_AudioStarted, so each
                    // target box label lights up while its clip plays.
                    _instruct1 = InitializeAudio("instruct1");
                    _instruct1B = InitializeAudio("instruct1b", requirement: AudioRequirement.Optional);
                    _instruct2 = InitializeAudio("instruct2");
                    _instruct3 = InitializeAudio("instruct3");
                    _instruct3B = InitializeAudio("instruct3b", requirement: AudioRequirement.Optional);
                    _instruct4 = InitializeAudio("CR_1_esp");
                    _instructAudios = InitializeAudioSequence(_instruct1, _instruct1B, _instruct2, _instruct3, _instruct3B);
                    break;
                case 1:
                    StateManager.WaitFor(Delay(SlideInMillis));
                    break;
                case 2:
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_instructAudios);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlight the page that belongs in the next target box and explain where it goes.
        /// Only that page stays enabled until it is dropped on the right spot.
        /// </summary>
        [State(ForcedCorrect)]
        public void ForcedCorrect_State()
        {
            // Runs once per target box. Each round enables only the choice that belongs in the
            // next box, highlights it, and names its box, and the drop handler then advances or
            // ends the state.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Each round costs a point, three in all for a full forced sequence.
                    _numPoints--;
                    DisableUserInput();
                    // Done is hidden because this state advances through correct drops, not
                    // through the Done button.
                    _doneButton.Visible = false;
                    _disabledDoneButton.Visible = true;
                    // With _forcedCorrectCount 0, 1 and 2 this loads choice1Audio, choice2Audio
                    // and choice3Audio, the narration for the choice being taught.
                    _pageAudio = InitializeAudio("choice" + (_forcedCorrectCount + 1) + "Audio", AudioType.Content, AudioRequirement.Mandatory);
                    _instruct4 = InitializeAudio("CR_12_esp", requirement: AudioRequirement.Mandatory);
                    _highlightGraphic = InitializeGraphic("page_highlight", null);

                    // The first round sends every choice home and clears all hotspots. Later
                    // rounds leave already placed choices in their boxes but disabled, and enable
                    // only the current one.
                    if (_forcedCorrectCount == 0)
                    {
                        ResetChoices();
                        _choices[1].Disable();
                        _choices[2].Disable();
                        _instruct1 = InitializeAudio("CR_2_esp", requirement: AudioRequirement.Mandatory);
                        _instruct2 = InitializeAudio("CR_8_esp", requirement: AudioRequirement.Mandatory);
                        _instruct3 = InitializeAudio("CR_9_esp", requirement: AudioRequirement.Mandatory);
                        _instructAudios = InitializeAudioSequence(_instruct1, _instruct2, _instruct3);
                        _locationAudio = InitializeAudio("CR_16_esp", requirement: AudioRequirement.Mandatory);
                        // Parenting the highlight to the choice lets the (-4, -4) offset in step 2
                        // frame that choice wherever it is.
                        _highlightGraphic.ChangeParentTo(_choices[0]);
                    }
                    else if (_forcedCorrectCount == 1)
                    {
                        _choices[1].Enable();
                        _choices[0].Disable();
                        _choices[2].Disable();
                        _instruct1 = InitializeAudio("CR_10_esp", requirement: AudioRequirement.Mandatory);
                        _instructAudios = InitializeAudioSequence(_instruct1);
                        _locationAudio = InitializeAudio("CR_17_esp", requirement: AudioRequirement.Mandatory);
                        _highlightGraphic.ChangeParentTo(_choices[1]);
                    }
                    else
                    {
                        _choices[2].Enable();
                        _choices[0].Disable();
                        _choices[1].Disable();
                        _instruct1 = InitializeAudio("CR_11_esp", requirement: AudioRequirement.Mandatory);
                        _instructAudios = InitializeAudioSequence(_instruct1);
                        _locationAudio = InitializeAudio("CR_18_esp", requirement: AudioRequirement.Mandatory);
                        _highlightGraphic.ChangeParentTo(_choices[2]);
                    }
                    // CR_12 followed by CR_16, CR_17 or CR_18. AudioManager_AudioStarted flashes
                    // the matching target box, and OnPressEndedFromForcedCorrect stops the flash
                    // on a correct drop.
                    _locationAudios = InitializeAudioSequence(_instruct4, _locationAudio);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instructAudios));
                    break;
                case 2:                    
                    _highlightGraphic.Location = new Point(-4, -4);
                    _highlightGraphic.StartBlinking();
                    StateManager.WaitFor(AudioManager.Play(_pageAudio));
                    break;
                case 3:
                    _highlightGraphic.StopBlinking();
                    _highlightGraphic.Visible = true;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_locationAudios));
                    break;
                case 4:
                    // Incremented only after the instructions. The drop handler therefore checks
                    // rectangle count − 1: the first round makes the count 1 and accepts rectangle
                    // 0, and the third makes it 3, which equals NumBoxes and leads to Reward.
                    _forcedCorrectCount++;
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Reward)]
        public void Reward_State()
        {            
            // Locks the board, shows the reward screen for the points left, and records mastery.
            switch (StateManager.Interaction)
            {
                case 0:                    
                    foreach (var choice in _choices)
                    {
                        choice.Disable();
                    }
                    _doneButton.Disable();
                    DisableUserInput();
                    _instruct1 = InitializeAudio("CR_13_esp", requirement: AudioRequirement.Mandatory);
                    _instruct2 = InitializeAudio("CDMC_line_14", requirement: AudioRequirement.Mandatory);
                    _instruct3 = InitializeAudio("CR_15_esp", requirement: AudioRequirement.Mandatory);
                    // The reward screen gets the remaining points out of NumTotalPoints, and its
                    // download is awaited before step 1.
                    _rewardScreen = _rewardFactory.Create(MediaSet, _numPoints, NumTotalPoints);
                    StateManager.WaitFor(_rewardScreen.Download());                  

                    // Mastery requires more than one point: 3 for a first-try success or 2 after
                    // one Incorrect. Any path through ForcedCorrect leaves at most −1 and records
                    // false.
                    if (_numPoints > 1)
                    {
                        _scoring[_datasetData.SkillName] = true;
                    }
                    else
                    {
                        _scoring[_datasetData.SkillName] = false;
                    }
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;
                case 3:
                    // The choices are disposed before the reward screen appears and are not used
                    // again.
                    foreach (var choice in _choices)
                    {
                        choice.Dispose();
                    }
                    _topArrow.Visible = false;                   
                    _rewardScreen.Show();
                    StateManager.WaitFor(AudioManager.Play(_rewardScreen.PlayAudio()));
                    break;
                case 4:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    // While CR_15 plays, AudioManager_AudioStarted flashes the LetsGo button.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    SetMasteryScoresData(_scoring);
                    break;
                case 5:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Components

        /// <summary>
        /// Toggles the drop-down book between a reduced two-page view and a full-size one-page
        /// view. In the reduced view it enlarges the pressed page. In the full view any press
        /// shrinks the book back around the page that was shown.
        /// </summary>
        void BookPageOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAllAudio();
            if (_bottomArrow.IsFlashing)
                _bottomArrow.StopFlashing();
            // Index of the pressed page. It stays 0 if the sender is not in the list.
            int pageSelected = 0;
            for (int i = 0; i < _bookPages.Count; i++)
            {
                if (sender == _bookPages[i])
                {
                    pageSelected = i;
                    break;
                }
            }

            if (_isMaximized)
            {
                // The shrunk window must still show the enlarged page. If that page came from the
                // right-hand slot, or is the last page, it goes on the right, so the left index is
                // one less. For example, with 4 pages and page 3 enlarged, the window becomes
                // pages 2 and 3.
                if (_pagePrevLocation == _minBookLocations[2] || _currPageMaximized == _bookPages.Count - 1)
                {
                    _currPageMinimized = _currPageMaximized - 1;
                }
                else
                {
                    _currPageMinimized = _currPageMaximized;
                }
                _isMaximized = false;

                // Every page returns to the reduced size, the two window pages take the visible
                // slots, and the rest are stacked off-screen left or right.
                foreach (var page in _bookPages)
                {
                    page.Resize(280, 210);
                }
                _bookPages[_currPageMinimized].Location = _minBookLocations[1];
                _bookPages[_currPageMinimized + 1].Location = _minBookLocations[2];
                for (int i = 0; i < _currPageMinimized; i++)
                {
                    _bookPages[i].Location = _minBookLocations[0];
                }
                for (int i = _currPageMinimized + 2; i < _bookPages.Count; i++)
                {
                    _bookPages[i].Location = _minBookLocations[3];
                }
            }
            else
            {
                _isMaximized = true;
                foreach (var page in _bookPages)
                {
                    page.Resize(600, 450);
                }
                // Saved before the move so the later shrink can tell whether this page was the
                // right-hand one.
                _pagePrevLocation = _bookPages[pageSelected].Location;
                _bookPages[pageSelected].Location = _maxBookLocations[1];
                _currPageMaximized = pageSelected;
                for (int i = 0; i < pageSelected; i++)
                {
                    _bookPages[i].Location = _maxBookLocations[0];
                }
                for (int i = pageSelected + 1; i < _bookPages.Count; i++)
                {
                    _bookPages[i].Location = _maxBookLocations[2];
                }
                if (DataSet == 1 || DataSet == 10)
                {
                    AudioManager.Play(_pageAudios[pageSelected]);
                }
            }
        }

        /// <summary>
        /// Shifts the book one page back. It does nothing at the first page. Moves take 200 ms,
        /// matching the delay in MovePageState.
        /// </summary>
        void PreviousPage(object sender, PressEventArgs pressEventArgs)
        {
            // Cleared so that after arrow navigation a shrink positions pages by index only.
            _pagePrevLocation = Point.Origin;
            if (!_isMaximized)
            {
                if (_currPageMinimized > 0)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();
                    // The window slides right: the page before it enters the left slot, the old
                    // left page moves right, and the old right page goes off-screen right.
                    _bookPages[_currPageMinimized - 1].MoveTo(_minBookLocations[1], 200);
                    _bookPages[_currPageMinimized].MoveTo(_minBookLocations[2], 200);
                    _bookPages[_currPageMinimized + 1].MoveTo(_minBookLocations[3], 200);
                    _currPageMinimized--;
                    StateManager.GoToState(MovePageState);
                }
            }
            else
            {
                if (_currPageMaximized > 0)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();
                    // In the full view the previous page slides to centre and the current page
                    // goes off right.
                    _bookPages[_currPageMaximized - 1].MoveTo(_maxBookLocations[1], 200);
                    _bookPages[_currPageMaximized].MoveTo(_maxBookLocations[2], 200);
                    _currPageMaximized--;
                    StateManager.GoToState(MovePageState);
                }
            }
        }

        /// <summary>
        /// Shifts the book one page forward. In the reduced view this needs two pages beyond the
        /// left index, so with 4 pages it stops at left index 2, showing pages 2 and 3.
        /// </summary>
        void NextPage(object sender, PressEventArgs pressEventArgs)
        {
            _pagePrevLocation = Point.Origin;
            if (!_isMaximized)
            {
                if (_currPageMinimized + 2 < _bookPages.Count)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();
                    // The window slides left: the left page goes off-screen left and the next two
                    // pages fill the visible slots.
                    _bookPages[_currPageMinimized].MoveTo(_minBookLocations[0], 200);
                    _bookPages[_currPageMinimized + 1].MoveTo(_minBookLocations[1], 200);
                    _bookPages[_currPageMinimized + 2].MoveTo(_minBookLocations[2], 200);
                    _currPageMinimized++;
                    StateManager.GoToState(MovePageState);
                }
            }
            else
            {
                // In the full view it needs a following page. The current page goes off left and
                // the next takes the centre.
                if (_currPageMaximized + 1 < _bookPages.Count)
                {
                    AudioManager.InterruptAllAudio();
                    UserInput.Disable();
                    _bookPages[_currPageMaximized].MoveTo(_maxBookLocations[0], 200);
                    _bookPages[_currPageMaximized + 1].MoveTo(_maxBookLocations[1], 200);
                    _currPageMaximized++;
                    StateManager.GoToState(MovePageState);
                }
            }
        }

        /// <summary>
        /// The order is right only if choice i collides with rectangle i for every i. The first
        /// mismatch decides the result.
        /// </summary>
        void DoneButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            var rightOrder = true;
            // if the pages are in the correct spot
            for (int i = 0; i < NumBoxes; i++)
            {
                if (_choices[i].IsCollidingWith(_receivableRectangles[i])) continue;
                rightOrder = false;
                break;
            }

            // if the pages are in the correct position
            if (rightOrder)
            {
                StateManager.GoToState(Reward);
            }
            else
            {
                // Swaps the drop handler so that from now on only drops on the box being taught
                // are accepted.
                if (_secondTry) // puts pages in correct position and then waits for right answer
                {                    
                    foreach (var page in _choices)
                    {
                        page.PressEnded -= OnPressEnded;
                        page.PressEnded += OnPressEndedFromForcedCorrect;                        
                    }
                    StateManager.GoToState(ForcedCorrect);
                }
                else // enables user input after incorrect prompt
                {
                    StateManager.GoToState(Incorrect);
                }
            }
        }

        #region OnPressEnded For Dragging Boxes Functions

        /// <summary>
        /// Remembers where the choice sat when the drag began. OnPressEnded uses this to swap
        /// occupants and to free the hotspot the choice left.
        /// </summary>
        private void OnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAllAudio();
            int index = 0;
            for (int i = 0; i < _choices.Count(); i++)
            {
                if (_choices[i] != sender) continue;
                index = i;
                break;
            }
            _prevPoint = _choices[index].Location;
        }

        /// <summary>
        /// Resolves a free drag. The first rectangle the dropped choice touches receives it. Any
        /// choice already there is swapped back to the dragged choice's old hotspot, or sent home
        /// if the drag started off the board. Touching no rectangle sends the choice home and frees
        /// its old hotspot.
        /// </summary>
        private void OnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            int index = 0;
            for (int i = 0; i < _choices.Count(); i++)
            {
                if (_choices[i] != sender) continue;
                index = i;
                break;
            }
            var needsToReturnToOriginalPosition = false;
            foreach (var rect in _receivableRectangles)
            {
                // The occupant is found by exact Location equality with the rectangle, which holds
                // because choices snap to rect.Location.
                if (!_choices[index].IsCollidingWith(rect)) continue; // if page collides with one of the hotspot,
                if (_hotSpots[rect].Equals(true))  // if another box is there move it the the old spot
                {
                    for (int i = 0; i < _choices.Length; i++)
                    {
                        if (i != index && _choices[i].Location == rect.Location)
                        {
                            // Swap: for example, with A in rectangle 0 and B in rectangle 1,
                            // dragging A onto rectangle 1 moves B to rectangle 0, and both flags
                            // stay true.
                            if (_hotSpotLocations.Contains(_prevPoint))
                            {
                                _choices[i].MoveTo(_prevPoint, 300);
                            }
                            else
                            {
                                _choices[i].MoveTo(_pagePoints[_datasetData.Pages[i].Position - 1], 300);
                            }
                        }
                    }
                }
                else // if previous position was a hotspot remove it from hotspot
                {
                    // The drop target was empty, so the hotspot the choice left, if any, is marked
                    // free.
                    if (_hotSpotLocations.Contains(_prevPoint))
                    {
                        MakeHotspotFalse();
                    }
                }
                _choices[index].MoveTo(new Point(rect.Location.X,rect.Location.Y), 300);
                _hotSpots[rect] = true;
                // Despite its name, this flag records that the choice landed on a rectangle. When
                // it stays false the choice is sent home.
                needsToReturnToOriginalPosition = true;
                break;
            }
            if (!needsToReturnToOriginalPosition) // if collide with no hotspots, move back to original position
            {
                _choices[index].MoveTo(_pagePoints[_datasetData.Pages[index].Position - 1], 300);
                if (_hotSpotLocations.Contains(_prevPoint))
                {
                    MakeHotspotFalse();
                }
            }
            // Re-evaluates Done after every drop, since the occupancy may have changed.
            CheckToSeeIfAllAreFull();
        }

        /// <summary>
        /// Drop handler used during ForcedCorrect. Only the rectangle being taught accepts the
        /// choice. A drop anywhere else, including another rectangle, sends the choice to its home
        /// slot.
        /// </summary>
        private void OnPressEndedFromForcedCorrect(object sender, PressEventArgs pressEventArgs)
        {
            int index = 0;
            for (int i = 0; i < _choices.Count(); i++)
            {
                if (_choices[i] != sender) continue;
                index = i;
                break;
            }
            // if colliding with the right hotspot, allow it to stay in that location
            if (_choices[index].IsCollidingWith(_receivableRectangles[_forcedCorrectCount - 1]))
            {
                _targetBoxes[_forcedCorrectCount - 1].StopFlashing();
                _choices[index].MoveTo(_receivableRectangles[_forcedCorrectCount - 1].Location, 300);
                _hotSpots[_receivableRectangles[_forcedCorrectCount - 1]] = true;                
                CheckToSeeIfAllAreFull();                
                _highlightGraphic.Visible = false;

                // After the third box is filled the count equals NumBoxes and the activity moves
                // to Reward; otherwise the next forced round starts.
                StateManager.GoToState(_forcedCorrectCount == NumBoxes ? Reward : ForcedCorrect);
            }
            else // if not, put it back to its original place
            {
                _choices[index].MoveTo(_pagePoints[_datasetData.Pages[index].Position - 1], 300);
            }
        }

        /// <summary>
        /// Frees the rectangle whose corner equals _prevPoint. Callers first check that _prevPoint
        /// is a hotspot corner, so a match exists. Resetting _prevPoint to Origin stops a second
        /// call from freeing it again.
        /// </summary>
        private void MakeHotspotFalse()
        {
            int index = 0;
            for (int j = 0; j < _receivableRectangles.Count; j++)
            {
                if (_receivableRectangles[j].Location != _prevPoint) continue;
                index = j;
                break;
            }
            _hotSpots[_receivableRectangles[index]] = false;
            _prevPoint = Point.Origin;
        }

        /// <summary>
        /// Sends each choice to the home slot given by its page Position and marks every rectangle
        /// empty.
        /// </summary>
        private void ResetChoices()
        {
            for (int i = 0; i < _choices.Length; i++)
            {
                int correctPage = _datasetData.Pages[i].Position - 1;
                _choices[i].MoveTo(_pagePoints[correctPage], 300);
            }
            foreach (var recSprite in _receivableRectangles)
            {
                _hotSpots[recSprite] = false;
            }
        }

        #endregion

        // Check to see if it is all full to activate the done button
        // if not show that the done button is disabled
        void CheckToSeeIfAllAreFull()
        {
            // An empty hotspot map counts as full, because the loop never clears the flag.
            var areAllFull = true;
            foreach (var hotSpot in _hotSpots)
            {
                if (hotSpot.Value) continue;
                areAllFull = false;
                break;
            }
            if (areAllFull)
            {
                // The enabled and dimmed Done buttons share one position, and exactly one is made
                // visible.
                _disabledDoneButton.Visible = false;
                _doneButton.Visible = true;
                _doneButton.Enable();
            }
            else
            {
                _doneButton.Visible = false;
                _doneButton.Disable();
                _disabledDoneButton.Visible = true;
            }            
        }
        #endregion
        
        #region Initialization
        /// <summary>
        /// Loads the opening instructions and the themed sprites. The theme comes from dataset
        /// parity: for example, DataSet 4 is even and gives "space", producing asset names like
        /// CR_space_btn_done, while odd datasets use "fish".
        /// </summary>
        void InitializeMediaForState1()
        {
            _instruct1 = InitializeAudio("instruct1", requirement: AudioRequirement.Mandatory);
            _instruct1B = InitializeAudio("instruct1b", requirement: AudioRequirement.Optional);
            _instruct2 = InitializeAudio("instruct2", requirement: AudioRequirement.Mandatory);
            _instruct3 = InitializeAudio("instruct3", requirement: AudioRequirement.Mandatory);
            _instruct3B = InitializeAudio("instruct3b", requirement: AudioRequirement.Optional);
            _instruct4 = InitializeAudio("CR_1_esp", requirement: AudioRequirement.Mandatory);
            // The sequence ends with CR_1, which flashes Done while it plays and re-checks Done's
            // state when it stops.
            _instructAudios = InitializeAudioSequence(_instruct1, _instruct1B, _instruct2, _instruct3, _instruct3B, _instruct4);
            
            var bgName = "fish";
            if (DataSet%2 == 0)
            {
                bgName = "space";
            }
            _background = InitializeGraphic(bgName + "_background", null);
            _doneButton = InitializeButtonSprite("CR_" + bgName + "_btn_done", "CR_" + bgName + "_btn_done_hi", "CR_" + bgName + "_btn_done_hi", null);
            _disabledDoneButton = InitializeButtonSprite("CR_" + bgName + "_btn_done_dim", null, null, null);
            _dropDownBackground = InitializeGraphic(bgName + "_background2", null);
            _topArrow = InitializeButtonSprite("CR_" + bgName + "_tabdown", "CR_" + bgName + "_tabdown_hi", "CR_" + bgName + "_tabdown_hi", null);
            _bottomArrow = InitializeButtonSprite("CR_" + bgName + "_tabup", "CR_" + bgName + "_tabup_hi", "CR_" + bgName + "_tabup_hi", null);
            _leftArrow = InitializeButtonSprite("CR_" + bgName + "_btn_arrow_l", "CR_" + bgName + "_btn_arrow_l_hi", "CR_" + bgName + "_btn_arrow_l_hi", null);
            _rightArrow = InitializeButtonSprite("CR_" + bgName + "_btn_arrow_r", "CR_" + bgName + "_btn_arrow_r_hi", "CR_" + bgName + "_btn_arrow_r_hi", null);
            // Three target boxes and their labels, added in the same order so index i pairs box,
            // label and rectangle.
            for (int i = 0; i < 3; i++)
            {
                _targetBoxes.Add(InitializeButtonSprite("CR_" + bgName + "_targetbox", "CR_" + bgName + "_targetbox_hi", null, null));
                _targetBoxText.Add(InitializeText(_targetBoxLabels[i], null));
            }
        }

        /// <summary>
        /// Places each choice at the home slot given by its page Position, which can differ from
        /// its index. For example, if Pages[0].Position is 3, choice1 starts at _pagePoints[2]. It
        /// then makes the choices transparent for the later fade-in and attaches the free-drag
        /// handlers.
        /// </summary>
        void SetUpPages()
        {            
            for (int j = 0; j < _choices.Length; ++j)
            {
                int correctPage = _datasetData.Pages[j].Position - 1;
                _choices[j].Location = _pagePoints[correctPage];
                _choices[j].Opacity = 0;
                _choices[j].Enable();
                _choices[j].Dragging.IsEnabled = true;
                _choices[j].PressBegan += OnPressBegan;
                _choices[j].PressEnded += OnPressEnded;
                _choices[j].ZIndex = 1;
                _choices[j].Resize(216, 162);
                _choices[j].HighlightEffect = new GlowEffect { GlowColor = Colors.LightGreen, GlowAmount = 0.008f };
            }
        }

        /// <summary>
        /// Positions the fixed sprites and builds the parent chain top arrow → bottom arrow →
        /// drop-down panel → side arrows and book pages, so moving the top arrow carries the whole
        /// drop-down.
        /// </summary>
        void PlaceIcons()
        {
            _background.Location = Point.Origin;
            _topArrow.Location = Point.Origin;
            _topArrow.ZIndex = 2;
            _bottomArrow.ZIndex = 2;
            _leftArrow.ChangeParentTo(_dropDownBackground);
            _rightArrow.ChangeParentTo(_dropDownBackground);
            _bottomArrow.ChangeParentTo(_topArrow);
            _leftArrow.Location = new Point(25, 255);
            _rightArrow.Location = new Point(725, 255);
            _rightArrow.ZIndex = 3;
            _leftArrow.ZIndex = 3;
            // The tab hangs 49 px above the top arrow, and the panel 550 px above the tab. When
            // MoveArrowTop moves the arrow to y 599, 599 − 49 − 550 puts the panel's top at 0.
            _bottomArrow.Location = new Point(0, -49); // for tab
            _dropDownBackground.ChangeParentTo(_bottomArrow);
            _dropDownBackground.Location = new Point(0, -550);
            _doneButton.Location = new Point(365, 510);

            _disabledDoneButton.Location = new Point(365, 510);
            // Only the dimmed Done button shows at first, until every hotspot is filled.
            _doneButton.Visible = false;
            for (int i = 0; i < _targetBoxes.Count; i++)
            {
                _targetBoxes[i].Location = _targetBoxStartPoints[i];
                _targetBoxText[i].ChangeParentTo(_targetBoxes[i]);
                // Centres each label horizontally on its box, (box width − text width) / 2, and
                // sits it 25 px above.
                _targetBoxText[i].Location = new Point(_targetBoxes[i].NaturalWidth / 2 - (_targetBoxText[i].NaturalWidth/2),-25);
                _targetBoxText[i].SetColor(_fontColor);
            }
        }
        #endregion
        #region Top Arrow and Bottom Arrow Animations

        /// <summary>
        /// Slides the top arrow, and with it the drop-down panel, down over the board over
        /// SlideInMillis, then starts Review, which waits the same time before its instructions.
        /// </summary>
        void MoveArrowTop(object sender, PressEventArgs pressEventArgs)
        {           
            _topArrow.MoveTo(new Point(0,599), SlideInMillis);
            StateManager.GoToState(Review);
        }

        /// <summary>
        /// Slides the drop-down back up and leaves Review. FinishReview does the same when the
        /// timer elapses.
        /// </summary>
        void MoveArrowBottom(object sender, PressEventArgs pressEventArgs)
        {
            _topArrow.MoveTo(new Point(0,0), SlideInMillis);
            StateManager.GoToState(ReturnToQuestion);
        }

        void FinishReview(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _topArrow.MoveTo(new Point(0,0), SlideInMillis);
            StateManager.GoToState(ReturnToQuestion);
        }
        #endregion

        /// <summary>
        /// Highlight the corresponding target box when audio starts playing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The AudioEventArgs.</param>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Ties visual cues to clip names, which must match the names passed to
            // InitializeAudio: instruct clips highlight their box label, CR_16 to CR_18 flash the
            // box being taught, and CR_19 flashes the first book page.
            string audioName = e.Audio.AudioName;
            if (audioName == "instruct1") _targetBoxText[0].Highlight();
            else if (audioName == "instruct1b") _targetBoxText[0].Highlight();
            else if (audioName == "instruct2") _targetBoxText[1].Highlight();
            else if (audioName == "instruct3") _targetBoxText[2].Highlight();
            else if (audioName == "instruct3b") _targetBoxText[2].Highlight();

            else if (audioName == "CR_1_esp") _doneButton.StartFlashing();
            else if (audioName == "CR_5_esp")
            {
                _leftArrow.StartFlashing();
                _rightArrow.StartFlashing();
            }
            else if (audioName == "CR_6_esp") _bottomArrow.StartFlashing();

            else if (audioName == "CR_16_esp") _targetBoxes[0].StartFlashing();
            else if (audioName == "CR_17_esp") _targetBoxes[1].StartFlashing();
            else if (audioName == "CR_18_esp") _targetBoxes[2].StartFlashing();

            else if (audioName == "CR_15_esp") NavBar.StartFlashing(NavBarButton.LetsGo);
            else if (audioName == "CR_19_esp") _bookPages[0].StartFlashing();

        }

        /// <summary>
        /// Unhighlight the corresponding target box when audio stops playing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The AudioEventArgs.</param>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Undoes the cues from AudioManager_AudioStarted. The target box flashes from CR_16 to
            // CR_18 are not stopped here but in OnPressEndedFromForcedCorrect on a correct drop.
            string audioName = e.Audio.AudioName;
            if (audioName == "instruct1") _targetBoxText[0].Unhighlight();
            else if (audioName == "instruct1b") _targetBoxText[0].Unhighlight();
            else if (audioName == "instruct2") _targetBoxText[1].Unhighlight();
            else if (audioName == "instruct3") _targetBoxText[2].Unhighlight();
            else if (audioName == "instruct3b") _targetBoxText[2].Unhighlight();

            else if (audioName == "CR_1_esp")
            {
                _doneButton.StopFlashing();
                // After the flashing, this puts back whichever Done button matches the current
                // hotspot occupancy.
                CheckToSeeIfAllAreFull();
            }
            else if (audioName == "CR_5_esp")
            {
                _leftArrow.StopFlashing();
                _rightArrow.StopFlashing();
            }
            else if (audioName == "CR_6_esp")
            {
                _bottomArrow.StopFlashing();
                // Restores the top arrow's normal look once the bottom arrow hint ends.
                _topArrow.ShowNormal();
            }
            else if (audioName == "CR_15_esp") NavBar.StopFlashing(NavBarButton.LetsGo);
            else if (audioName == "CR_19_esp") _bookPages[0].StopFlashing();
        }
    }
}
