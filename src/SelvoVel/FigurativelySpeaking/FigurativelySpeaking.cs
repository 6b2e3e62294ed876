/*
 * Runs the figurative-language activity as a state machine: each method marked [State] is called
 * with StateManager.Interaction counting its steps, and each switch case starts work and passes
 * the resulting operations to StateManager.WaitFor before the next interaction begins. The
 * constructor loads a string-keyed dictionary for the configured data set, and later states read
 * their video names and passage text from it by key. SplashScreen has to run first, because it
 * creates the shared sounds (click, select-here) and the scroll graphic that later states use as a
 * parent. It then picks the first content state from the data set number. Fields carry objects
 * across states: something created in one state is often moved, reused or disposed in a later one.
 */
namespace SelvoVel.FigurativelySpeaking
{
    using SelvoVel;
    using QuaviTix;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Components;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Factory;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [ProductFeature(ValneRex.Enum.Product.Skybrook)]
    [ActivityVisibility(ReleaseLevel.Phase3, ReleaseVisibility.PerState)]
    public partial class FigurativelySpeaking : Activity
    {
        #region Constants

        // All Base States
        protected const int SplashSceenState = 1;
        /// <summary>
        /// These IDs are used by the [State] attributes and by StateManager.GoToState calls; the
        /// splash screen routes to one of four of them depending on the data set.
        /// </summary>
        protected const int IntroSimileState = 100;
        protected const int SelectedSimileExampleState = 121;
        protected const int SimileTextSelectedState = 131;
        protected const int DragWordsState = 141;
        protected const int SimileCreateAPictureState = 151;
        protected const int DoneCreatePictureState = 162;
        protected const int WhichSentenceIsSimile1State = 170;
        protected const int WhichSentenceIsSimile1ResultsState = 171;
        protected const int WhichSentence2ResultState = 174;
        protected const int SimileMetaphorActivityState = 200;
        protected const int SimileMetaphorActivityCorrectState = 211;
        protected const int SimileMetaphorActivityIncorrect1State = 212;
        protected const int SimileMetaphorActivityIncorrect2State = 213;
        protected const int QuizState = 220;
        protected const int QuizCorrectState = 231;
        protected const int QuizIncorrect1State = 232;
        protected const int QuizIncorrect2State = 233;
        protected const int SimileMetaphorWrapUpState = 240;
        protected const int IntroMetaphorState = 300;
        protected const int MetaphorUseIsState = 310;
        protected const int WhichSentenceIsMetaphor1State = 360;
        protected const int WhichSentenceIsMetaphor1ResultState = 361;
        protected const int TwoKindsOfFigurativeLanguageState = 450;
        protected const int MetaphorsOtherFormsState = 460;
        protected const int IntroMetaphorAndSimileState = 500;
        protected const int MetaphorDragAndDropState = 510;
        protected const int MetaphorAndSimileEndState = 520;
        protected const int EndState = 1000;
        #endregion

        const string BlankLine = "__________";
        IGraphic _backgroundGraphic, _scrollGraphic, _lambGraphic, _lambWhiteGraphic, _background2Graphic;
        IGraphic _castleGraphic, _left1Art, _left2Art, _left3Art, _right1Art, _right2Art, _right3Art;
        IGraphic _smallThoughtGraphic, _sideScrollGraphic, _checkButtonGraphic;
        IGraphic _currentLeftGraphic, _currentRightGraphic, _leftTestGraphic, _rightTestGraphic, _finalGraphic;
        IGraphic _graphic, _dividerGraphic, _topScrollGraphic, _bannerGraphic;
        IGraphic[] _bulletGraphics, _leftChoicesGraphics, _rightChoicesGraphics;
        IText _simileText, _likeText, _asText, _dragDropText, _whichSentenceText, _incorrectText, _correctText;
        IText _whatDoesThisMeanText, _quizQuestionText, _quizAnswerText, _metaphorText, _isText, _currentWordText;
        IText[] _dragOptions, _quizText;
        string[] _blankText;
        IVideo _video;
        IAudio _selectHereAudio, _simileMetaphorAudio, _oopsAudio, _rememberAudio, _totheSentenceAudio, _nounAudio, _chooseTheAudio;
        IAudio _andAudio, _makeImageAuthorWantsAudio, _yesAudio, _isASimileComparingMyselfAudio, _actuallyAudio, _incorrectAudio;
        IAudio _correctAudio, _similieMetaphorAudio, _rightAudio, _meansAudio, _quizCorrectAudio, _chooseThisOneAudio;
        IAudio _whatWordPaulaComparedToAudio, _itemOneAudio, _itemTwoAudio, _theWordsLikeOrAsUsedInSimilesAudio;
        IAudio _inSimilesThingsAreComparedUsingLikeAudio, _sayingOneThingIsSomethingElse, _orAsAudio, _byDraggingAudio;
        IAudio _isARocketAudio, _droveFastAudio, _wentReallyFastAudio, _isWhiteAudio, _makesALoudNoiseAudio;
        IAudio _whichSentenceIsMetaphorAudio, _clickSfxAudio, _correctSfxAudio, _incorrectSfx2Audio, _tempAudio, _tempAudio2;

        AudioSequence _incorrectAudioSequence;
        IAudio[] _dragSentenceAudioArray, _choicesAudioArray;
        int _activityNumber;
        /// <summary>
        /// Three flags, one for each of the three blank-space sprites exposed by test_blankSpaceOne
        /// through test_blankSpaceThree.
        /// </summary>
        bool[] _slotsFull = new bool[3];

        readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        IAudioSyncHighlighter _highlighter;
        readonly ISelectableTextFactory _paragraphTextFactory;
        ISelectableText _maryHadALambText, _selectWhatWordText, _readPassageText, _simileSelectText;
        /// <summary>
        /// A set, so adding the same sentence twice leaves a single entry.
        /// </summary>
        HashSet<string> _incorrectSentencesList = new HashSet<string>();
        ISprite _currentWordSprite, _recDragAreaSprite;
        ISprite[] _recBlankTextSprites;
        
        Point _currentWordlocation;
        bool _leftCorrect, _rightCorrect;
        int _attempts;
        /// <summary>
        /// Default blue highlight; IntroSimile sets it again after disposing the audio highlighter,
        /// and SelectedSimileExample applies it to the simile word.
        /// </summary>
        Color _defaultHighlightColor = new Color(65, 150, 225);
        bool _correctAnswer;
        /// <summary>
        /// Read once from the base class DataSet in the constructor; it drives the branch taken at
        /// the end of the splash screen.
        /// </summary>
        readonly int _dataSet;
        /// <summary>
        /// Filled once in the constructor. Indexing a key the data set lacks, such as "Video" or
        /// "MarysLamb", throws KeyNotFoundException in the state that reads it.
        /// </summary>
        Dictionary<string, string> _data;
        
        #region Test Properties

        /// <summary>
        /// These protected getters expose private fields to derived test classes. The indexed ones
        /// throw NullReferenceException if the array has not been created yet, and
        /// IndexOutOfRangeException if it is shorter than the index.
        /// </summary>
        protected int test_dataSet { get { return _dataSet; } }
        protected int test_activityNumber { get { return _activityNumber; } }
        protected ISelectableText test_maryHadALambText { get { return _maryHadALambText; } }
        protected ISelectableText test_simileSelectText { get { return _simileSelectText; } }
        protected ISelectableText test_selectWhatWordText { get { return _selectWhatWordText; } }
        protected IText test_dragOptionOneText { get { return _dragOptions[0]; } }
        protected IText test_dragOptionTwoText { get { return _dragOptions[1]; } }
        protected IText test_dragOptionThreeText { get { return _dragOptions[2]; } }
        protected IText test_dragOptionFourText { get { return _dragOptions[3]; } }
        protected IText test_dragOptionFiveText { get { return _dragOptions[4]; } }
        protected ISprite test_blankSpaceOne { get { return _recBlankTextSprites[0]; } }
        protected ISprite test_blankSpaceTwo { get { return _recBlankTextSprites[1]; } }
        protected ISprite test_blankSpaceThree { get { return _recBlankTextSprites[2]; } }
        protected IGraphic test_checkButton { get { return _checkButtonGraphic; } }
        protected IText test_correctSimile { get { return _correctText; } }
        protected IText test_incorrectSimile { get { return _incorrectText; } }
        protected ISelectableText test_readPassageText { get { return _readPassageText; } }

        // Protected Misc Properties
        protected IText test_quizAText { get { return _quizText[0]; } }
        protected IText test_quizBText { get { return _quizText[1]; } }
        protected IText test_quizCText { get { return _quizText[2]; } }
        protected IText test_quizDText { get { return _quizText[3]; } }

        protected IGraphic test_leftChoice1Graphic { get { return _leftChoicesGraphics[0]; } }
        protected IGraphic test_leftChoice2Graphic { get { return _leftChoicesGraphics[1]; } }
        protected IGraphic test_leftChoice3Graphic { get { return _leftChoicesGraphics[2]; } }
        protected IGraphic test_rightChoice1Graphic { get { return _rightChoicesGraphics[0]; } }
        protected IGraphic test_rightChoice2Graphic { get { return _rightChoicesGraphics[1]; } }
        protected IGraphic test_rightChoice3Graphic { get { return _rightChoicesGraphics[2]; } }

        protected ISprite test_recDragAreaSprite { get { return _recDragAreaSprite; } }

        protected IText test_metaphorText { get { return _metaphorText; } }
        protected IText test_incorrectText { get { return _incorrectText; } }

        protected IGraphic test_backgroundGraphic { get { return _backgroundGraphic; } }
        protected IGraphic test_scrollGraphic { get { return _scrollGraphic; } }
        #endregion



        #region Constructor

        /// <summary>
        /// initializes a new instance of the <see cref="FigurativelySpeaking" /> class.
        /// </summary>
        /// <param name="dependencies">This is the class that is shared by the Engine and the Activity. It provides all the framework based
        /// control that goes on between the Engine and the Lanvania Architecture based Activities.</param>
        /// <param name="paragraphTextFactory">This is shared reference to an instance of a factory used for managing connections to resources.</param>
        /// <param name="audioSyncHighlighterFactory">Reference to Factory which adds highlighting to duration based activities.</param>
        public FigurativelySpeaking(ActivityDependencies dependencies,
            ISelectableTextFactory paragraphTextFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory) : base(dependencies)
        {
            // Both factories are kept for later states: the paragraph factory builds selectable
            // passages, and the highlighter factory ties audio playback to text highlighting.
            _paragraphTextFactory = paragraphTextFactory;
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;

            // Copied into a readonly field so the data set choice stays fixed for the life of the
            // activity.
            _dataSet = DataSet;

            // Wraps the base class DynamicDataProvider; the data set's Data rows are then turned
            // into key/value pairs.
            var databaseInterface = new FiguratilvlySpeakingDataProvider(DynamicDataProvider);
            var dynamicData = databaseInterface.GetDatasetData(DataSet).Data;

            // Access Database
            _data = dynamicData.ToDictionary<FigurativelySpeakingDatum, string, string>(d => d.Key, d => d.Value);
        }
        #endregion
        #region NonInteractiveStates

        [State(SplashSceenState)]
        public void SplashScreen()
        {
            // Case 0 downloads, case 1 plays, and case 2 routes; each case waits for the previous
            // one's operation to finish.
            switch (StateManager.Interaction)
            {
                case 0: // Initialize Audio, Video, and static Graphics
                    // These sounds are created here once and used by later states, for example the
                    // click effect when selections are made.
                    _rightAudio = InitializeAudio("Right!");
                    _rememberAudio = InitializeAudio("Remember");
                    _oopsAudio = InitializeAudio("Oops");
                    _andAudio = InitializeAudio("And");
                    _correctSfxAudio = InitializeAudio("CorrectSFX", AudioType.SFX);
                    _incorrectSfx2Audio = InitializeAudio("IncorrectSFX2", AudioType.SFX);
                    _clickSfxAudio = InitializeAudio("ClickSFX", AudioType.SFX);
                    _selectHereAudio = InitializeAudio("SelectHere");

                    // Initialize Static Graphics
                    _backgroundGraphic = InitializeGraphic("Background");
                    // The background and scroll persist past the splash screen; the scroll becomes
                    // the parent of later text and lamb graphics.
                    _scrollGraphic = InitializeGraphic("Scroll");

                    // Initialize Video
                    _video = InitializeVideo("SplashScreen");
                    // Waiting on the download ensures the video is loaded before case 1 calls Play
                    // on it.
                    StateManager.WaitFor(_video.Download());
                    break;

                case 1: // Show Splash Screen
                    _video.Location = new Point(0, 0);
                    StateManager.WaitFor(_video.Play());
                    break;

                case 2: // Move on to Intro Simile state
                    // The splash video is disposed before the field is reused for the lesson video
                    // in IntroSimile.
                    _video.Dispose();
                    _backgroundGraphic.Location = new Point(0, 0);
                    _scrollGraphic.Location = new Point(0, 0);
                    // Data sets 2 and 4 share an entry state. A value outside 1 to 5 matches no
                    // case, so this state makes no GoToState call.
                    switch (_dataSet)
                    {
                        case 1:  StateManager.GoToState(IntroSimileState); break;
                        case 2:
                        case 4: StateManager.GoToState(SimileMetaphorActivityState); break;
                        case 3: StateManager.GoToState(IntroMetaphorState); break;
                        case 5: StateManager.GoToState(IntroMetaphorAndSimileState); break;
                    }
                    break;
            }
        }
        #endregion

        #region Simile Only States

        [State(IntroSimileState)]
        public void IntroSimile()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Initialize Video
                    // The video name comes from the data set's "Video" key, so each data set can
                    // supply its own intro clip.
                    _video = InitializeVideo(_data["Video"]);
                    StateManager.WaitFor(_video.Download());
                    break;

                case 1: // Play the Video
                    _video.Location = new Point(0, 0);
                    StateManager.WaitFor(_video.Play());
                    break;
                
                case 2: // Setup to Walk through Similes
                    
                    // Dispose of Video
                    _video.Dispose();

                    // Initialize Audio
                    var simileAudio = InitializeAudio("SimileOneKindOfFl");
                    var simileAudio2 = InitializeAudio("LetsSeeExample");

                    // Initialize Highlightable Text
                    _maryHadALambText = _paragraphTextFactory.Create(_data["MarysLamb"]);
                    // The selectable choice is taken from the data as well, so the passage text
                    // and its answer word can change together per data set.
                    _maryHadALambText.AddChoice(_data["MarysLambChoice"], 1, true, false, false, true);
                    _maryHadALambText.Width = 400;
                    _maryHadALambText.TextObject.FontSize = 44;
                    _maryHadALambText.TextObject.SetHighlightColor(_defaultHighlightColor);
                    // Starts fully transparent so the fade in case 4 reveals it at the same time
                    // as the lamb.
                    _maryHadALambText.TextObject.Opacity = 0;
                    _maryHadALambText.Location = new Point(75, 200);

                    // Initialize Text
                    _simileText = InitializeText("simile", 200, _scrollGraphic);
                    _simileText.Location = new Point(135, 135);

                    // Play Audio and wait until it is finished
                    var introSimileAudioSequence = InitializeAudioSequence(simileAudio, simileAudio2);
                    // Both intro clips play in sequence, and the next interaction waits until the
                    // second one ends.
                    StateManager.WaitFor(AudioManager.Play(introSimileAudioSequence));
                    break;

                case 3: // Text Simile over to Title Bar
                    // Move and scale run together and are both waited on, so the word arrives at
                    // the title bar already at half size.
                    StateManager.WaitFor(_simileText.MoveTo(new Point(150, 50), 1000), _simileText.ScaleTo(.5, 1000));
                    break;

                case 4: // Fade in Lamb Graphic and Text
                    // Created with the scroll as parent, like the simile text, and given zero
                    // opacity so it fades in with the passage.
                    _lambGraphic = InitializeGraphic("Lamb", parent: _scrollGraphic);
                    _lambGraphic.Opacity = 0;
                    _lambGraphic.Location = new Point(440, 40);
                    StateManager.WaitFor(_maryHadALambText.TextObject.FadeIn(duration: 1500), _lambGraphic.FadeIn(duration: 1500)); 
                    break;

                case 5: // Play Audio for Example
                    var maryAudio = InitializeAudio("MaryHadALamb");
                    var fleeceAudio = InitializeAudio("FleeceWhite");
                    var whiteSequence = InitializeAudioSequence(maryAudio, fleeceAudio);
                    // The highlighter marks words in the passage as the sequence plays; it has to
                    // be disposed before the text is used for selection.
                    _highlighter = _audioSyncHighlighterFactory.Create(whiteSequence, _maryHadALambText.TextObject);
                    StateManager.WaitFor(AudioManager.Play(whiteSequence));
                    break;

                case 6:
                    // After the highlighter is disposed, the highlight color is set back to the
                    // default so later selection highlighting looks the same.
                    _highlighter.Dispose();
                    _maryHadALambText.TextObject.SetHighlightColor(_defaultHighlightColor);
                    // This adds another handler each time the case runs; the shared select-here
                    // audio then triggers the click effect when it starts.
                    _selectHereAudio.Started += (_, __) => AudioManager.Play(_clickSfxAudio);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectHereAudio));
                    break;

                case 7: // Delay until 15 seconds until next state
                    StateManager.WaitFor(Delay(IntroMetaphorAndSimileState));
                    break;

                case 8: // Enable Text Choices and Wait for User to Select choice    
                    // The passage is unhighlighted before it is enabled, so the only visible
                    // highlighting comes from what the user selects.
                    _maryHadALambText.TextObject.Unhighlight();
                    _maryHadALambText.TextObject.Pressed += WhiteClicked;
                    _maryHadALambText.Enable();
                    // From here, progress depends on the WhiteClicked handler attached above or on
                    // the 15000 input limit, not on a WaitFor.
                    EnableUserInput(15000);
                    break;

                default:
                    // Later interaction values fall here and repeat, which keeps the state idle
                    // while it waits for input.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Uses the lamb graphic, simile text and passage created in IntroSimile, so it has to run
        /// after that state.
        /// </summary>
        [State(SelectedSimileExampleState)]
        public void SelectedSimileExample()
        {
            switch (StateManager.Interaction)
            {
                // User Selected Text Choice, Play SFX and bring in highlighted word
                case 0: StateManager.WaitFor(AudioManager.Play(_clickSfxAudio));
                    // The white lamb is created during the click sound and positioned in the next
                    // case.
                    _lambWhiteGraphic = InitializeGraphic("WhiteLamb", parent: _scrollGraphic);
                    break;

                // Move Lamb on top of White Lamb Graphic, Play Audio
                case 1: _lambGraphic.Dispose();
                    // Placed at the same point the plain lamb used, so disposing one and showing
                    // the other looks like a swap in place.
                    _lambWhiteGraphic.Location = new Point(440, 40);
                    var fleeceSnowAudio = InitializeAudio("FleeceWhiteAsSnow");
                    StateManager.WaitFor(AudioManager.Play(fleeceSnowAudio)); 
                    break;

                // Setup to select the word simile
                case 2: _lambWhiteGraphic.Dispose();
                    _simileText.Dispose();
                    // The passage, title word and lamb are all disposed here, before the large
                    // single-word choice replaces them.
                    _maryHadALambText.Dispose();

                    // Initialize Audio
                    var simileAudio = InitializeAudio("AuthorsUseSimilesToCompare");

                    // A one-word selectable text whose only choice is the word itself, so
                    // selecting anywhere on it is the answer.
                    _simileSelectText = _paragraphTextFactory.Create("simile");
                    _simileSelectText.AddChoice("simile", 1, true, false, false, true);
                    _simileSelectText.TextObject.FontSize = 122;
                    _simileSelectText.Location = new Point(235, 120);
                    StateManager.WaitFor(AudioManager.Play(simileAudio));
                    break;

                case 3: // Play Instructions and wait for User input
                    var simileAudio2 = InitializeAudio("SelectTheWordSimile");
                    // Highlighted at the default color while the instruction plays, to show the
                    // user what to select.
                    _simileSelectText.HighlightColor = _defaultHighlightColor;
                    _simileSelectText.TextObject.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(simileAudio2));
                    break;

                case 4:// Enable Text Choices and Wait for User to Select choice
                    // SimileTextClicked is attached before the words are enabled, so the first
                    // press reaches the handler.
                    _simileSelectText.TextObject.Pressed += SimileTextClicked;
                    _simileSelectText.TextObject.EnableAllWords();
                    EnableUserInput(15000);
                    break;

                default:
                    // Any interaction after the enable step repeats, leaving the state waiting on
                    // the press handler or the input limit.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
    }
}
