/*
 * Runs a step-by-step activity as a state machine. Each state method is bound to an integer id by
 * a [State] attribute and switches on StateManager.Interaction, with one case per step and
 * RepeatInteraction for any step it does not handle. Router reads DataSet, picks the first state
 * and records the set number in _setState. In the first flow, intro videos play and the pieces are
 * placed. The user then explains pieces, indexed by _selectedIndex and tracked in _explained,
 * until all are done, followed by a recap video, a read-aloud story with highlighting, and
 * answering. Audio and video steps hand their playback to StateManager.WaitFor.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using Color = QuaviTix.Color;

#endregion

namespace SelvoVel.MapItOut
{
    [ProductFeature(Product.Player)]
    [ActivityVisibility(ReleaseLevel.Debug, ReleaseVisibility.IncorporationPath)]
    public partial class MapItOut : Activity
    {
        #region State Variables

        /// <summary>
        /// Id of the entry state; Router is the only method bound to it and it does nothing but
        /// dispatch on DataSet.
        /// </summary>
        protected const int ROUTER = 1;
        /// <summary>
        /// Stays 0 for data sets 1 and 2 and is set to the set number for sets 3 to 8. TTC_INTRO is
        /// entered for sets 2, 4, 6 and 8 alike, with _setState holding 0, 4, 6 and 8 respectively.
        /// That makes _setState the only value shown here that differs between those four entries.
        /// </summary>
        protected int _setState = 0;

        /// <summary>
        /// State ids for the first flow. The explain sub-steps sit at 200, 210, 220 and 230, and
        /// later stages step by 100. Every id keys a [State] attribute, so all values across the
        /// blocks must stay distinct.
        /// </summary>
        protected const int ISMQ_INTRO = 100;
        protected const int ISMQ_CHOOSE_PIECE_TO_EXPLAIN = 200;
        protected const int ISMQ_EXPLAIN_PIECE = 210;
        protected const int ISMQ_EXPLORE_MORE = 220;
        protected const int ISMQ_EXPLANATION_RECAP = 230;
        protected const int ISMQ_READ_STORY = 300;
        protected const int ISMQ_CHOOSE_PIECE_TO_ANSWER = 400;
        protected const int ISMQ_WAIT_FOR_ANSWER_PIECE = 500;
        protected const int ISMQ_INCORRECT_PIECE = 600;
        protected const int ISMQ_FORCE_CORRECT_PIECE = 700;
        protected const int ISMQ_CORRECT_PIECE = 800;
        protected const int ISMQ_ANOTHER_TYPE_OF_QUESTION = 900;
        protected const int ISMQ_WAIT_FOR_ANSWER_ANOTHER = 930;
        protected const int ISMQ_INCORRECT_ANOTHER = 1000;
        protected const int ISMQ_CORRECT_ANOTHER = 1100;

        protected const int TTC_INTRO = 1200;
        protected const int TTC_FIRST_INCORRECT = 1300;
        protected const int TTC_SECOND_INCORRECT = 1400;
        protected const int TTC_CORRECT = 1500;
        protected const int LETS_GO = 1600;

        /// <summary>
        /// Second flow, laid out like the first but shifted. For example, ISMQ2_EXPLAIN_PIECE is
        /// 1810, matching the +10 offset of ISMQ_EXPLAIN_PIECE at 210.
        /// </summary>
        protected const int ISMQ2_INTRO = 1700;
        protected const int ISMQ2_CHOOSE_PIECE_TO_EXPLAIN = 1800;
        protected const int ISMQ2_EXPLAIN_PIECE = 1810;
        protected const int ISMQ2_EXPLORE_MORE = 1820;
        protected const int ISMQ2_EXPLANATION_RECAP = 1830;
        protected const int ISMQ2_READ_STORY = 1900;
        protected const int ISMQ2_CHOOSE_PIECE_TO_ANSWER = 2000;
        protected const int ISMQ2_WAIT_FOR_ANSWER_PIECE = 2100;
        protected const int ISMQ2_INCORRECT_PIECE = 2200;
        protected const int ISMQ2_FORCE_CORRECT_PIECE = 2300;
        protected const int ISMQ2_CORRECT_PIECE = 2400;
        protected const int ISMQ2_ANOTHER_TYPE_OF_QUESTION = 2500;
        protected const int ISMQ2_WAIT_FOR_ANSWER_ANOTHER = 2530;
        protected const int ISMQ2_INCORRECT_ANOTHER = 2600;
        protected const int ISMQ2_CORRECT_ANOTHER = 2700;
        protected const int LETS_GO2 = 2800;

        protected const int TTC2_INTRO = 2900;
        protected const int TTC2_FIRST_INCORRECT = 3000;
        protected const int TTC2_SECOND_INCORRECT = 3100;
        protected const int TTC2_CORRECT = 3200;



        /// <summary>
        /// Third flow, again in the same layout. Note that LETS_GO3 below is 5500, which places it
        /// numerically after the fourth block rather than beside the rest of the third.
        /// </summary>
        protected const int ISMQ3_INTRO = 3300;
        protected const int ISMQ3_CHOOSE_PIECE_TO_EXPLAIN = 3400;
        protected const int ISMQ3_EXPLAIN_PIECE = 3410;
        protected const int ISMQ3_EXPLORE_MORE = 3420;
        protected const int ISMQ3_EXPLANATION_RECAP = 3430;
        protected const int ISMQ3_READ_STORY = 3500;
        protected const int ISMQ3_CHOOSE_PIECE_TO_ANSWER = 3600;
        protected const int ISMQ3_WAIT_FOR_ANSWER_PIECE = 3700;
        protected const int ISMQ3_INCORRECT_PIECE = 3800;
        protected const int ISMQ3_FORCE_CORRECT_PIECE = 3900;
        protected const int ISMQ3_CORRECT_PIECE = 4000;
        protected const int ISMQ3_ANOTHER_TYPE_OF_QUESTION = 4100;
        protected const int ISMQ3_WAIT_FOR_ANSWER_ANOTHER = 4130;
        protected const int ISMQ3_INCORRECT_ANOTHER = 4200;
        protected const int ISMQ3_CORRECT_ANOTHER = 4300;
        /// <summary>
        /// 5500 lies between ISMQ4_CORRECT_ANOTHER (5400) and LETS_GO4 (5600). Any new id must
        /// avoid these values.
        /// </summary>
        protected const int LETS_GO3 = 5500;



        protected const int ISMQ4_INTRO = 4400;
        protected const int ISMQ4_CHOOSE_PIECE_TO_EXPLAIN = 4500;
        protected const int ISMQ4_EXPLAIN_PIECE = 4510;
        protected const int ISMQ4_EXPLORE_MORE = 4520;
        protected const int ISMQ4_EXPLANATION_RECAP = 4530;
        protected const int ISMQ4_READ_STORY = 4600;
        protected const int ISMQ4_CHOOSE_PIECE_TO_ANSWER = 4700;
        protected const int ISMQ4_WAIT_FOR_ANSWER_PIECE = 4800;
        protected const int ISMQ4_INCORRECT_PIECE = 4900;
        protected const int ISMQ4_FORCE_CORRECT_PIECE = 5000;
        protected const int ISMQ4_CORRECT_PIECE = 5100;
        protected const int ISMQ4_ANOTHER_TYPE_OF_QUESTION = 5200;
        protected const int ISMQ4_WAIT_FOR_ANSWER_ANOTHER = 5230;
        protected const int ISMQ4_INCORRECT_ANOTHER = 5300;
        protected const int ISMQ4_CORRECT_ANOTHER = 5400;
        protected const int LETS_GO4 = 5600;




#pragma warning disable 169
        protected const int DB_JS = 4;
        protected const int DB_CBR = 6;
        protected const int DB_PBC = 8;
#pragma warning restore 0169
        #endregion

        #region Private Fields

        /// <summary>
        /// Draw-order values. Z_DIM_SCREEN (40) and Z_BACKGROUND_2 (45) fall between the small
        /// layers (20/22) and the large layers (50/52). The dim screen therefore separates the
        /// small pieces below it from the enlarged piece shown during an explanation. Z_MINI_PAGE
        /// shares 20 with Z_SMALL_PIECES, and Z_VIDEO at 999 sits above every other value here.
        /// </summary>
        private const int Z_BACKGROUND_0 = 0;
        private const int Z_SMALL_PIECES = 20;
        private const int Z_SMALL_ILLUSTRATIONS = 22;
        private const int Z_BACKGROUND_2 = 45;
        private const int Z_DIM_SCREEN = 40;
        private const int Z_LARGE_PIECES = 50;
        private const int Z_LARGE_ILLUSTRATIONS = 52;
        private const int Z_MENU_TITLES = 60;
        private const int Z_MENU_ILLUSTRATIONS = 62;
        private const int Z_MINI_PAGE = 20;
        private const int Z_VIDEO = 999;

        private const int MINI_SLIDE_TIME = 400;
        private const int MINI_SLIDE_DISTANCE = 225;

        /// <summary>
        /// Custom RGB color built from the QuaviTix Color type aliased above.
        /// </summary>
        private static readonly Color BLUE = new Color(62, 62, 175);
        /// <summary>
        /// One flag per piece, indexed by _selectedIndex, so valid indexes are 0 to 4. Every
        /// per-piece location and scale array below also has five entries in the same index order.
        /// </summary>
        private readonly bool[] _answered = new bool[5];
        /// <summary>
        /// Set the first time ExploreMore runs, so its opening audio plays only once per activity
        /// instance.
        /// </summary>
        private bool _exploreMoreExplained = false;
        /// <summary>
        /// Set in ExplainPiece before the completion check, so the piece just explained already
        /// counts when AllPiecesExplained is asked.
        /// </summary>
        private readonly bool[] _explained = new bool[5];
        private bool _anotherCorrect = false;
        private IGraphic _correctAnswer;
        private int _currentPageOnLeft;
        private int _selectedIndex;
        private int _incorrectCount;
        private int _answerSubmission;
        private int _cueIndex;
        private string[] _wordsInLine;
        private Point _miniPagesLoc = new Point(75, 25);
        /// <summary>
        /// Per-piece scale factors for the test illustrations, in the same index order as the
        /// location arrays.
        /// </summary>
        private readonly double[] _testIllustrationScaleFactors = new double[] { .5, .66, .72, .7, .7 };
        /// <summary>
        /// Resting positions of the small pieces. Entry i belongs to piece i, the same index used
        /// for _smallPieces and _explained.
        /// </summary>
        private readonly Point[] _smallPieceLocations = new Point[]
        { new Point(421, 82), new Point(129, 82), new Point(198, 216), 
          new Point(90, 318), new Point(198, 456) };
        /// <summary>
        /// Entries 0 and 1 are both (46, 110), so the first two large pieces open at the same spot.
        /// </summary>
        private readonly Point[] _largePieceLocations = new Point[]
        { new Point(46, 110), new Point(46, 110), new Point(64, 197), 
          new Point(46, 207), new Point(49, 192) };
        private readonly Point[] _smallIllustrationLocations = new Point[]
        { new Point(479, 110), new Point(135, 117), new Point(307, 244),  
          new Point(122, 350), new Point(306, 484) };
        private readonly Point[] _largeIllustrationLocations = new Point[]
        { new Point(211, 184), new Point(64, 207), new Point(241, 240), 
          new Point(77, 236), new Point(234, 238) };
        /// <summary>
        /// Identical to _smallIllustrationLocations except entry 0, which is (436, 117) instead of
        /// (479, 110).
        /// </summary>
        private readonly Point[] _smallIllustrationLocations2 = new Point[]
        { new Point(436, 117), new Point(135, 117), new Point(307, 244),  
          new Point(122, 350), new Point(306, 484) };
        /// <summary>
        /// Identical to _largeIllustrationLocations except entry 0, which is (53, 190) instead of
        /// (211, 184).
        /// </summary>
        private readonly Point[] _largeIllustrationLocations2 = new Point[]
        { new Point(53, 190), new Point(64, 207), new Point(241, 240), 
          new Point(77, 236), new Point(234, 238) };
        /// <summary>
        /// Every test illustration sits at x = 400; only the y value varies per index.
        /// </summary>
        private readonly Point[] _testIllustrationLocations = new Point[]
        { new Point(400, 138), new Point(400, 241), new Point(400, 62), 
          new Point(400, 423), new Point(400, 350) };
        /// <summary>
        /// The four test-text arrays all use x = 400 and the same five y values (100, 180, 260,
        /// 340, 420). They differ only in which index gets which y. For example, index 0 is at y
        /// 180 here, 100 in the "3" set, 420 in the "5" set and 340 in the "7" set.
        /// </summary>
        private readonly Point[] _testTextLocations = new Point[]
        { new Point(400, 180), new Point(400, 260), new Point(400, 100),   
          new Point(400, 420), new Point(400, 340) };
        private readonly Point[] _testTextLocations3 = new Point[]
        { new Point(400, 100), new Point(400, 340), new Point(400, 420),   
          new Point(400, 260), new Point(400, 180) };
        private readonly Point[] _testTextLocations5 = new Point[]
        { new Point(400, 420), new Point(400, 260), new Point(400, 340),   
          new Point(400, 100), new Point(400, 180) };
        private readonly Point[] _testTextLocations7 = new Point[]
        { new Point(400, 340), new Point(400, 180), new Point(400, 260),   
          new Point(400, 420), new Point(400, 100) };
        private readonly Point[] _displayTextLocations = new Point[]
        { new Point(440, 125), new Point(140, 125), new Point(220, 250),    
          new Point(100, 360), new Point(210, 484) };
        IText _title;
        IText _paragraph1;
        IText _paragraph2;
        IText _paragraph3;
        IText _paragraph4;
        IText _paragraph5;
        IText _cuePointParagraph;
        IText _questionText;
        IText _answerText1;
        IText _answerText2;
        IText _answerText3;
        WaitEvent _miniSliding;
        /// <summary>
        /// Same name as the TTC state ids; its type is MapItOutBook.
        /// </summary>
        MapItOutBook _ttc;
        Page[] _miniPages;
        IAudio _ismqMiceTitle;
        IAudio _ismqMiceLine1;
        IAudio _ismqMiceLine2;
        IAudio _ismqMiceLine3;
        IAudio _ismqMiceLine4;
        IAudio _ismqFirstPlaceTitle;
        IAudio _ismqFirstPlaceLine1;
        IAudio _ismqFirstPlaceLine2;
        IAudio _ismqFirstPlaceLine3;
        IAudio _ismqFirstPlaceLine4;
        IAudio _ismqFirstPlaceLine5;
        IAudio _ismqFirstPlaceLine6;
        IAudio _ismqFirstPlaceLine7;
        IAudio _ismqFirstPlaceLine8;
        IAudio _ismqFirstPlaceLine9;
        IAudio _ismqFirstPlaceLine10;
        IAudio _ismqFirstPlaceLine11;
        IAudio _ismqFirstPlaceLine12;
        IAudio _ismqFirstPlaceLine13;
        IAudio _ismqOldDogTitle;
        IAudio _ismqOldDogLine1;
        IAudio _ismqOldDogLine2;
        IAudio _ismqOldDogLine3;
        IAudio _ismqOldDogLine4;
        IAudio _ismqOldDogLine5;
        IAudio _ismqOldDogLine6;
        IAudio _ismqOldDogLine7;
        IAudio _ismqOldDogLine8;
        IAudio _ismqOldDogLine9;
        IAudio _ismqOldDogLine10;
        IAudio _ismqOldDogLine11;
        IAudio _ismqOldDogLine12;
        IAudio _incorrectSound;
        IAudio _correctSound;
        IAudio _ttcPage1;
        IAudio _ttcPage2;
        IAudio _ttcPage3;
        IAudio _ttcPage4;
        IAudio _ttcPage5;
        IAudio _ttcPage6;
        IAudio _trickingTheCrocodiles;
        IAudio _retoldByClydieWakeField;
        IAudio _illustrator;
        /// <summary>
        /// Audio arrays indexed by piece, read with _selectedIndex in ExplainPiece and
        /// WaitForAnswerPiece, so they need an entry for every index the user can select.
        /// </summary>
        IAudio[] _answerPiecePrompts;
        IAudio[] _answerReinforcers;
        IAudio[] _pieceNames;
        IAudio[] _pieceExplanations;
        IAudio[] _pieceHints;
        IAudio[] _illustrationCaptions;
        /// <summary>
        /// Recreated at the title step of ReadStory, so each reading of the story starts with an
        /// empty tracker.
        /// </summary>
        Dictionary<string, int> _occurrenceTracker;
        /// <summary>
        /// Audio clips looked up by integer key; the states shown read keys 1 and 12 through 18.
        /// The Dictionary indexer throws KeyNotFoundException for a key that was never added, so
        /// those keys must be filled before the states that read them run.
        /// </summary>
        readonly Dictionary<int, IAudio> _ismqAudios = new Dictionary<int, IAudio>();
        IButtonSprite _decisionButton;
        IGraphic _background;
        IGraphic _storyMapArrows;
        IGraphic _storyMapButton;
        IGraphic _dimScreen;
        IGraphic _storyBackground;
        IGraphic _notMiceIcon;
        IGraphic _firstPlaceIcon;
        IGraphic _oldDogIcon;
        IGraphic _storyMapIcon;
        IGraphic _testingBackground;
        IGraphic _closeButton;
        IGraphic _questionBubble;
        IGraphic _answerBubble1;
        IGraphic _answerBubble2;
        IGraphic _answerBubble3;
        IGraphic[] _largePieces;
        IGraphic[] _smallPieces;
        IGraphic[] _smallIllustrations;
        IGraphic[] _largeIllustrations;
        IGraphic[] _testIllustrations;
        IGraphic[] _testTitles;
        IGraphic _questionBox;
        IGraphic _arrowLeft;
        IGraphic _arrowRight;
        IGraphic _backgroundMask;
        IGraphic _page0;
        IGraphic _page1;
        IGraphic _page2;
        IGraphic _page3;
        IGraphic _page4;
        IGraphic _page5;
        IGraphic _page6;
        IGraphic _cover;
        IGraphic _author;

        IGraphic _titleTtc;
        IGraphic _illustratorArt;
        IGraphic _answerSubmissionTTC;
        IText[] _testText;
        IText[] _displayText;
        Page _enlargedMiniPage;
        IVideo _video;

        #endregion

        #region CU Constructor

        /// <summary>
        /// Passes the dependencies straight to the Activity base and does no setup of its own.
        /// Media is created later by the state steps.
        /// </summary>
        public MapItOut(ActivityDependencies dependencies) : base(dependencies) { }

        #endregion

        #region Test Accessors

        /// <summary>
        /// Read-only views over private state. The array getters return the same array instances,
        /// so a caller can still change their elements.
        /// </summary>
        protected IGraphic[] test_largePieces { get { return _largePieces; } }
        protected IGraphic[] test_smallPieces { get { return _smallPieces; } }
        protected IGraphic[] test_testIllustrations { get { return _testIllustrations; } }
        protected IText[] test_testText { get { return _testText; } }
        protected IGraphic test_storyMapIcon { get { return _storyMapIcon; } }
        protected IButtonSprite test_decisionButton { get { return _decisionButton; } }
        protected int test_selectedIndex { get { return _selectedIndex; } }
        protected IGraphic test_answerBubble1 { get { return _answerBubble1; } }
        protected IGraphic test_answerBubble2 { get { return _answerBubble2; } }
        protected IGraphic test_answerBubble3 { get { return _answerBubble3; } }
        #endregion

        #region CU States

        /// <summary>
        ///   Routes the user to the state appropriate for their data set
        /// </summary>
        [State(ROUTER)]
        public void Router() {
            // Example: DataSet 5 sets _setState to 5 and jumps to ISMQ3_INTRO. Sets 1 and 2 leave
            // _setState at its initial 0. Any value outside 1 to 8 repeats the current interaction
            // instead of moving on.
            switch (DataSet) {
                case 1:
                    StateManager.GoToState(ISMQ_INTRO);
                    break;
                case 2:
                    StateManager.GoToState(TTC_INTRO);
                    break;
                case 3:
                    _setState = 3;
                    StateManager.GoToState(ISMQ2_INTRO);
                    break;
                case 4:
                    _setState = 4;
                    StateManager.GoToState(TTC_INTRO);
                    break;
                case 5:
                    _setState = 5;
                    StateManager.GoToState(ISMQ3_INTRO);
                    break;
                case 6:
                    _setState = 6;
                    StateManager.GoToState(TTC_INTRO);
                    break;
                case 7:
                    _setState = 7;
                    StateManager.GoToState(ISMQ4_INTRO);
                    break;
                case 8:
                    _setState = 8;
                    StateManager.GoToState(TTC_INTRO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_INTRO)]
        public void State1() {
            // Step 0 loads the media with input blocked. Step 1 configures it and plays the first
            // video. Step 2 swaps in a second video. Step 3 plays it. Step 4 places the pieces and
            // moves to piece choosing.
            switch (StateManager.Interaction) {
                case 0:
                    DisableUserInput(true);
                    LoadMediaISMQ();
                    _video = InitializeVideo("ISMQ_intro", null, true);
                    _video.Visible = true;
                    break;

                case 1:
                    // _decisionButton is dereferenced here, so it must already have been created;
                    // step 0 is where media loading happens.
                    _decisionButton.GraySprite = InitializeGraphic("DecisionButtonGray", _decisionButton, false, true);
                    ConfigureMediaISMQ();
                    // Setting the registration point to the video's own center makes Location
                    // (400, 300) the point the video is centered on, not its top-left corner.
                    _video.Resize(768, 422, true);
                    _video.RegPoint = new Point(_video.Width / 2, _video.Height / 2);
                    _video.Location = new Point(400, 300);
                    StateManager.WaitFor(_video.Play());
                    break;

                case 2:
                    // The intro video is disposed before _video is reassigned; otherwise the only
                    // reference to it would be lost while it still held its resources.
                    _video.Dispose();
                    _video = InitializeVideo("Alex1", null, true);
                    Show(_background);
                    break;

                case 3:
                    // The second video is pinned to the origin and raised to Z_VIDEO so it draws
                    // above every other layer set in this class.
                    _video.Location = Point.Origin;
                    _video.ZIndex = Z_VIDEO;
                    StateManager.WaitFor(_video.Play());
                    break;

                case 4:
                    // Pieces are placed while the video is still shown, and only then is the video
                    // disposed and the state left.
                    PlacePieces();
                    _video.Dispose();
                    StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_EXPLAIN);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }



        [State(ISMQ_CHOOSE_PIECE_TO_EXPLAIN)]
        public void ClickAPiece() {
            switch (StateManager.Interaction) {
                case 0:
                    // First visit, with nothing explained yet: audio key 1 is only registered as
                    // the last instruction, without playing or waiting. Once at least one piece is
                    // explained, key 14 is played and waited on instead.
                    if (AnyPiecesExplained())
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[14]));
                    else
                        AudioManager.SetLastInstruction(_ismqAudios[1]);
                    break;

                case 1:
                    // Reopens input after the prompt. ExplainPiece indexes its arrays with
                    // _selectedIndex, so that value must hold the chosen piece before
                    // ISMQ_EXPLAIN_PIECE runs.
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_EXPLAIN_PIECE)]
        public void ExplainPiece() {
            switch (StateManager.Interaction) {
                case 0:
                    // Input is blocked, any playing audio is cut off and every small piece stops
                    // flashing, so the explanation starts without competing cues.
                    DisableUserInput(true);
                    AudioManager.InterruptAudio();
                    foreach (IGraphic g in _smallPieces)
                        g.StopFlashing();

                    _explained[_selectedIndex] = true;
                    // The dim screen is shown before the large piece; by their Z values the large
                    // piece then sits above the dimmed small pieces.
                    Show(_dimScreen);
                    Show(_largePieces[_selectedIndex]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_pieceNames[_selectedIndex]));
                    break;

                case 1:
                    // The large illustration appears only after the piece name has finished,
                    // alongside the explanation audio.
                    Show(_largeIllustrations[_selectedIndex]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_pieceExplanations[_selectedIndex]));
                    break;

                // The overlay is taken down, but the small illustration stays visible as a lasting
                // mark on the map for this piece.
                case 2:
                    Hide(_dimScreen);
                    Hide(_largePieces[_selectedIndex]);
                    Hide(_largeIllustrations[_selectedIndex]);
                    Show(_smallIllustrations[_selectedIndex]);

                    // Loops back to choosing until AllPiecesExplained reports true, then moves to
                    // the explore stage.
                    if (!AllPiecesExplained())
                        StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_EXPLAIN);
                    else
                        StateManager.GoToState(ISMQ_EXPLORE_MORE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_EXPLORE_MORE)]
        public void ExploreMore() {
            switch (StateManager.Interaction) {
                case 0:
                    // The optional nav-bar button is disabled and the nav bar hidden while the
                    // user explores.
                    NavBar.EnableButton(NavBarButton.OptionalButton, false);
                    NavBar.LegacyShow(false, false);

                    // Only on the first entry does this step wait on audio key 12. On later
                    // entries nothing is handed to WaitFor.
                    if (!_exploreMoreExplained) {
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[12]));
                        _exploreMoreExplained = true;
                    }

                    // Small pieces are re-enabled so that any of them can be chosen again during
                    // exploration.
                    foreach (IGraphic g in _smallPieces)
                        g.Enable();
                    break;

                case 1:
                    EnableUserInput(15000);
                    AudioManager.SetLastInstruction(_ismqAudios[13]);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_EXPLANATION_RECAP)]
        public void ExplanationRecap() {
            switch (StateManager.Interaction) {
                // The recap video is created in step 0 but only positioned and played in step 1.
                case 0:
                    DisableUserInput(true);
                    _video = InitializeVideo("Alex2", null, true);
                    break;

                case 1:
                    _video.Location = Point.Origin;
                    // The explain screen is hidden in the same step the video starts, just before
                    // playback is handed to WaitFor.
                    HideExplainScreen();
                    StateManager.WaitFor(_video.Play());
                    break;

                case 2:
                    // The recap video is disposed before leaving, since the next state does not
                    // use it.
                    _video.Dispose();
                    StateManager.GoToState(ISMQ_READ_STORY);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_READ_STORY)]
        public void ReadStory() {
            // Step 0 shows the story and plays an intro clip. Steps 1 to 5 each prepare one text
            // block for highlighting and play its matching narration, in order: title, then
            // paragraphs 1 to 4. Step 6 clears the highlight, and step 7 swaps media sets.
            switch (StateManager.Interaction) {
                case 0:
                    ShowNotMiceStory();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[15]));
                    break;
                case 1:
                    PrepareToHighlight(_title);
                    // Step 1 points the cue paragraph at the title and starts a fresh occurrence
                    // tracker. Both are shared with the highlighting that the later paragraph
                    // steps prepare.
                    _cuePointParagraph = _title;
                    _occurrenceTracker = new Dictionary<string, int>();
                    StateManager.WaitFor(AudioManager.Play(_ismqMiceTitle));
                    break;
                case 2:
                    PrepareToHighlight(_paragraph1);
                    StateManager.WaitFor(AudioManager.Play(_ismqMiceLine1));
                    break;
                case 3:
                    PrepareToHighlight(_paragraph2);
                    StateManager.WaitFor(AudioManager.Play(_ismqMiceLine2));
                    break;
                case 4:
                    PrepareToHighlight(_paragraph3);
                    StateManager.WaitFor(AudioManager.Play(_ismqMiceLine3));
                    break;
                case 5:
                    PrepareToHighlight(_paragraph4);
                    StateManager.WaitFor(AudioManager.Play(_ismqMiceLine4));
                    break;
                case 6:
                    // Clears highlighting on whatever block _cuePointParagraph refers to at this
                    // point, then plays audio key 16.
                    _cuePointParagraph.UnHighlightAllText();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[16]));
                    break;
                case 7:
                    // The story map icon is moved to (5, 57) before the media is swapped.
                    // DisposeMediaISMQ0 runs before LoadMediaISMQ1, so the earlier set is released
                    // before the next one is loaded.
                    _storyMapIcon.Location = new Point(5, 57);
                    DisposeMediaISMQ0();
                    LoadMediaISMQ1();
                    break;
                case 8:
                    // Input opens at the same step the instruction for key 17 starts, so the user
                    // can respond while it plays.
                    EnableUserInput(15000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[17]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_CHOOSE_PIECE_TO_ANSWER)]
        public void ChoosePieceToAnswer() {
            switch (StateManager.Interaction) {
                case 0:
                    // The story map icon stops flashing and is hidden as soon as this state is
                    // entered.
                    _storyMapIcon.StopFlashing();
                    _storyMapIcon.Visible = false;
                    DisableUserInput(true);
                    // Unlike ClickAPiece, the instruction here is not passed to WaitFor.
                    AudioManager.PlayInstruction(_ismqAudios[18]);
                    break;

                case 1:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ISMQ_WAIT_FOR_ANSWER_PIECE)]
        public void WaitForAnswerPiece() {
            switch (StateManager.Interaction) {
                case 0:
                    DisableUserInput(true);
                    // Plays the answer prompt for the piece at _selectedIndex, so the index must
                    // already be set and within the prompt array's bounds.
                    AudioManager.PlayInstruction(_answerPiecePrompts[_selectedIndex]);
                    break;

                case 1:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region CU Handlers


        /// <summary>
        /// Static, so one value is shared by every MapItOut instance rather than held per activity.
        /// </summary>
        private static Func<IAudio, bool> bph;
    }
    #endregion

    #endregion
}
