/*
 * Runs an interactive syllable-reading story as numbered states, each a switch on
 * StateManager.Interaction whose cases are its steps: load clips and sprites, place them, wait on
 * audio or delays, then either ask the data provider for the next state or enable input until a
 * press handler jumps elsewhere. BookScene_State advances _timesThroughBookScene, and that page
 * counter picks the data entry, clip names and layout for the vowel, syllable and yes/no states
 * after it. _pageTextBuilder carries book text across pages and _characters holds the current
 * word's letter sprites. The AudioManager overrides flash, color or highlight letters at fixed
 * indexes per clip.
 */
using System;
using System.Text;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.SyllableStory
{
    [ActivityVisibility(ReleaseLevel.Beta)]
    [ProductFeature(Product.MobileN2Canada)]
    public class SyllableStory : Activity
    {
        #region States

        /// <summary>
        /// These numbers are both the keys in the [State] attributes and the values handed to
        /// StateManager.GoToState, either directly or through GetNextState on the provider; each
        /// must stay unique, and renumbering one also changes where the provider's numbers lead.
        /// </summary>
        public const int IntroductionState = 1;
        public const int BookSceneState = 2;
        public const int MultipleChoiceState = 3;
        public const int AnswerChosenState = 4;
        public const int CorrectAnswerChosenState = 5;
        public const int IncorrectAnswerChosenState = 6;
        public const int SelectVowelsState = 7;
        public const int ForcePickVowelsState = 8;
        public const int AllVowelsSelectedState = 9;
        public const int DivideSyllablesState = 10;
        public const int CombineSyllablesState = 11;
        public const int SplitSyllablesState = 12;
        public const int PlayAnimationState = 13;
        public const int BookSceneWithButtonsState = 14;
        public const int YesChosenState = 15;
        public const int NoChosenState = 16;
        public const int LetsGoState = 17;

        #endregion

        #region Variables

        //Constants
        private readonly Color RedBracketColor = new Color(255, 173, 96);
        /// <summary>
        /// Colors are RGB components from 0 to 255. The two bracket colors apply only to '[' and
        /// ']' letters in ColorizeCharacters (blue on page 3 of set 3, red elsewhere), VowelColor
        /// and ConsonantColor to letter sprites, and HighlightTextColor to the page text and the
        /// underscore.
        /// </summary>
        private readonly Color BlueBracketColor = new Color(198, 217, 241);
        private readonly Color ConsonantColor = new Color(220, 49, 29);
        private readonly Color VowelColor = new Color(20, 98, 204);
        private readonly Color HighlightTextColor = new Color(239, 104, 0);

        /// <summary>
        /// Pixels that second-syllable letters move right in SeparateSyllables; first-syllable
        /// letters use a literal -40 instead, so the two sides move apart evenly only while this
        /// stays 40.
        /// </summary>
        private const int SeparationOffset = 40;
        /// <summary>
        /// SeparatorPressMoved pins the bar to SeparatorInitialY on every move, and
        /// DivideSyllables_State puts the bar at this point before dragging is switched on for each
        /// page.
        /// </summary>
        private const int SeparatorInitialX = 125; //The initial X-coordinate of the separator bar
        private const int SeparatorInitialY = 228; //The initial Y-coordinate of the separator bar

        /// <summary>
        /// Built in the constructor around DynamicDataProvider; apart from dataset entries it
        /// answers every layout and flow question the states ask: next state, page text and picture
        /// positions, font size, split box and post-split separator positions, and animation index.
        /// </summary>
        private readonly SyllableStoryDataProvider _dataProvider;
        /// <summary>
        /// Entries for the current DataSet; Entries[_timesThroughBookScene - 1] gives the page's
        /// TargetSentence, TargetWord, FirstSyllable and SecondSyllable, so every reader assumes
        /// BookScene_State has already run for that page.
        /// </summary>
        private readonly SyllableStoryData _data;
        /// <summary>
        /// Used to make a fresh highlighter for each book page and for each pass through
        /// BookSceneWithButtons_State.
        /// </summary>
        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;

        //State 1 variables
        private IAudio _introAudio;
        /// <summary>
        /// Sized 800 by 600 and set to white in Introduction_State, then placed at the origin under
        /// the splash screen; unlike the splash screen, it is not disposed when the introduction
        /// ends.
        /// </summary>
        private IRectangleSprite _whiteBackground;
        private IGraphic _splashScreen;

        //Common variables
        private StringBuilder _pageTextBuilder;

        //State 2 variables
        private IAudio _data1;
        /// <summary>
        /// The numbered clip fields are loaded by name only for the data set and page that use
        /// them; the rest keep their default null. Each loaded clip is compared by reference in the
        /// AudioManager overrides, which is how a clip triggers its letter effects.
        /// </summary>
        private IAudio _data2;
        private IAudio _data37;
        private IAudio _data38;
        private IAudio _data39;
        private IAudio _data60;
        private IAudio _data61;
        private IAudio _data79;
        private IAudio _data101;
        private IAudio _data117;
        private IAudio _data133;
        /// <summary>
        /// Replaced on every book page; BookScene_State disposes it in step 4 and
        /// BookSceneWithButtons_State in step 2, before the next one is created.
        /// </summary>
        private IAudioSyncHighlighter _highlighter;
        /// <summary>
        /// Narration for the current page, rebuilt in step 1 of BookScene_State from the clips
        /// loaded in step 0 and passed both to the highlighter and to PlayInstruction.
        /// </summary>
        private AudioSequence _bookSceneAudioSequence;
        private IGraphic _bookBackground;
        /// <summary>
        /// The picture for the current page, disposed and recreated as a child of _bookBackground
        /// on every pass through InitializeBook.
        /// </summary>
        private IGraphic _pageGraphic;
        /// <summary>
        /// Created once as a child of _bookBackground and kept for every page; PlaceBook refills it
        /// with the whole accumulated text each time.
        /// </summary>
        private IText _pageText;
        /// <summary>
        /// Page counter: starts at 0 and BookScene_State adds 1 at the start of each pass, so
        /// during page N it holds N. Most other states use it as Entries[N - 1] and to pick clips,
        /// and LetsGo treats 4 as the last page.
        /// </summary>
        private int _timesThroughBookScene;
        /// <summary>
        /// Guards the one-time creation of _bookBackground and _pageText in InitializeBook.
        /// </summary>
        private bool _hasInitializedBook;

        //State 3 variables
        private IAudio _data3;
        private IAudio _data4;
        private IAudio _data5;
        private IAudio _data6;
        private IAudio _data7;
        private IAudio _data8;
        private IGraphic _multipleChoiceBackground;
        private IGraphic _checkmarkButton;
        private IText _questionText;
        /// <summary>
        /// Set only by AnswerBoxPressed; the checkmark is first enabled in AnswerChosen_State,
        /// which that handler starts, so CheckmarkButtonPressed compares a box that was actually
        /// chosen.
        /// </summary>
        private AnswerBox _selectedAnswer;
        /// <summary>
        /// The box whose text was the syllable answer before shuffling; compared by reference, and
        /// after a wrong answer its press handler is swapped to ForceCorrectAnswerPressed.
        /// </summary>
        private AnswerBox _correctAnswer;
        /// <summary>
        /// The four boxes in screen order after the shuffle, top to bottom; the read-aloud steps of
        /// MultipleChoice_State go through them in this order.
        /// </summary>
        private AnswerBox _firstAnswer;
        private AnswerBox _secondAnswer;
        private AnswerBox _thirdAnswer;
        private AnswerBox _fourthAnswer;
        private AnswerBox[] _answerBoxes;
        private string[] _answerStrings;
        /// <summary>
        /// One slot per box at x 153, with y from 200 to 425 in steps of 75; index i of this array
        /// is given to whichever box sits at index i after shuffling.
        /// </summary>
        private Common.Point[] _answerLocations;

        //State 4 variables
        private IAudio _answerChosenAudio;

        //State 4 variables
        private IAudio _submitAnswerAudio;

        //State 5 variables
        private IAudio _greatStrategyAudio;

        //State 6 variables
        private IAudio _usedToDoAudio;
        /// <summary>
        /// While this clip plays the correct box is highlighted, and it is unhighlighted when the
        /// clip stops, through the AudioManager overrides.
        /// </summary>
        private IAudio _tryThisOneAudio;

        //State 7 variables
        private Character[] _characters;
        /// <summary>
        /// The word whose letters are in _characters; FindFirstVowel reads this string while the
        /// coloring loops index _characters, so the two must hold the same letters in the same
        /// order.
        /// </summary>
        private string _word;
        /// <summary>
        /// Reset to zero at the start of every SelectVowels_State pass, so counts do not carry over
        /// from an earlier page.
        /// </summary>
        private int _numVowelsClicked;
        private int _numConsonantsClicked;
        private IAudio _selectVowelsAudio;
        private IAudio _thatsAConsonantAudio;
        private IAudio _secondTimeConsonantClickedAudio;
        /// <summary>
        /// Loaded in ForcePickVowels_State rather than with the other vowel clips, so it exists
        /// only after a third consonant press.
        /// </summary>
        private IAudio _thirdTimeConsonantClickedAudio;

        //State 9 variables
        private IAudio _data17;
        private IAudio _data18;
        private IAudio _data44;
        private IAudio _data45;
        private IAudio _data83;
        private IAudio _data84;
        private IAudio _data85;
        private IAudio _data86;
        private IAudio _data102;
        private IAudio _data103;
        private IAudio _data104;
        private IAudio _data105;
        private IAudio _data106;
        private IAudio _data118;
        private IAudio _data119;
        private IAudio _data120;
        private IAudio _data121;
        private IAudio _data122;
        /// <summary>
        /// Loaded only for data set 3 and played in step 4 of AllVowelsSelected_State after the
        /// word is respelled.
        /// </summary>
        private IAudio _prisonShutSfx;
        private AudioSequence _allVowelsSelectedAudioSequence;

        //State 10 variables
        private IAudio _data19;
        private IAudio _data20;
        private IAudio _data21;
        private IAudio _data46;
        private IAudio _data47;
        private IAudio _data48;
        private IAudio _data62;
        private IAudio _data63;
        private IAudio _data64;
        private IAudio _data65;
        private IAudio _data87;
        private IAudio _data88;
        private IAudio _data107;
        private IAudio _data108;
        private IAudio _data123;
        private IAudio _data124;
        private AudioSequence _divideSyllablesAudioSequence;
        /// <summary>
        /// Exists only on page 1 of set 2, created by SeparateSyllables and flashed while _data49
        /// plays; DisposeCharacters removes it together with the letters.
        /// </summary>
        private IText _underscoreText;
        private IGraphic _separator; //For split storybook
        /// <summary>
        /// Drop target for the separator bar: a 30 by 180 rectangle made anew in each
        /// DivideSyllables_State pass at a provider-given spot, tested with IsCollidingWith in both
        /// drag handlers.
        /// </summary>
        private IRectangleSprite _splitBox;
        /// <summary>
        /// Counts releases that the engine treated as real drags; reset to zero on each page, and
        /// once it reaches 3 a miss forces the split.
        /// </summary>
        private int _timesBarDragged;
        /// <summary>
        /// Guards one-time creation of the separator and its two handlers, so the handlers are
        /// attached only once across pages.
        /// </summary>
        private bool _haveInitializedSeparator;

        //State 11 variables
        private IAudio _data22;
        private IAudio _data23;
        private IAudio _data24;
        private IAudio _data25;
        private IAudio _data26;
        private IAudio _data27;
        private IAudio _data49;
        private IAudio _data50;
        private IAudio _data51;
        private IAudio _data52;
        private IAudio _data53;
        private IAudio _data66;
        private IAudio _data67;
        private IAudio _data68;
        private IAudio _data89;
        private IAudio _data90;
        private IAudio _data91;
        private IAudio _data92;
        private IAudio _data93;
        private IAudio _data109;
        private IAudio _data125;
        /// <summary>
        /// When these start, the AudioStarted override highlights the first FirstSyllable.Length
        /// letters or the rest, and when they stop AudioStopped removes that highlight.
        /// </summary>
        private IAudio _firstSyllableAudio;
        private IAudio _secondSyllableAudio;
        private IAudio _combineSyllablesAudio;
        private IAudio _saySyllablesAndWordAudio;
        /// <summary>
        /// Loaded and played only on page 2 of set 3, in step 12 of CombineSyllables_State.
        /// </summary>
        private IAudio _nowLetsReadTheSentenceAudio;
        private AudioSequence _combineSyllablesAudioSequence;

        //State 12 variables
        private IAudio _data33;
        private IAudio _data34;
        private IAudio _data35;
        private IAudio _data36;

        //State 13 variables
        private IVideo _animation;
        /// <summary>
        /// Counts passes through PlayAnimation_State and picks the video through GetAnimationIndex;
        /// it is kept apart from the page counter.
        /// </summary>
        private int _animationTimesThrough;

        //State 14 variables
        private IGraphic _yesButton;
        private IGraphic _noButton;
        private IAudio _bookAudio;
        private IAudio _didThatMakeSenseAudio;
        private IAudio _selectYesOrNoAudio;
        /// <summary>
        /// Guards one-time creation of the yes and no buttons and their handlers.
        /// </summary>
        private bool _haveButtonsBeenInitialized;

        //State 15 variables
        private IAudio _itMakesSenseAudio;
        private IAudio _letsKeepReadingAudio;
        /// <summary>
        /// Used only on page 2 of set 3, in place of _letsKeepReadingAudio.
        /// </summary>
        private IAudio _letsFinishStoryAudio;

        //State 16 variables
        private IAudio _prettySureItMakesSenseAudio;

        //State 17 variables
        private IAudio _letsGoAudio;

        #endregion

        #region Constructors

        /// <summary>
        /// Everything here runs before any state method: the provider and this set's data are built
        /// first, and LoadSentences comes last because it reads data through _dataProvider.
        /// </summary>
        public SyllableStory(ActivityDependencies dependencies, IAudioSyncHighlighterFactory audioSyncHighlighterFactory) : base(dependencies)
        {
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;

            _dataProvider = new SyllableStoryDataProvider(DynamicDataProvider);
            // The data set number picks which entries this run uses; the other sets are read again
            // only in LoadSentences, for their sentences.
            _data = _dataProvider.GetDatasetData(DataSet);

            LoadSentences();
        }

        /// <summary>
        /// Read-only access to _data for derived classes; the other test_ properties below do the
        /// same for their fields.
        /// </summary>
        protected SyllableStoryData test_data
        {
            get { return _data; }
        }

        /// <summary>
        /// The intro runs in five steps: step 0 loads the intro clip and makes the white background
        /// and splash screen, step 1 places both at the origin, steps 2 and 3 wait for the clip and
        /// a delay of 1000, and step 4 removes the splash screen and moves on through
        /// GoToNextState. Any other Interaction value calls RepeatInteraction.
        /// </summary>
        [State(IntroductionState)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _introAudio = InitializeAudio("Intro", AudioType.StoryInformation);

                    _whiteBackground = InitializeRectangleSprite();
                    _whiteBackground.SetColor(Colors.White);
                    _whiteBackground.Width = 800;
                    _whiteBackground.Height = 600;
                    _splashScreen = InitializeGraphic("SplashScreen");
                    break;
                case 1:
                    _whiteBackground.Location = Point.Origin;
                    _splashScreen.Location = Point.Origin;
                    break;
                case 2:
                    // The result of Play is handed to WaitFor, the pattern every timed step below
                    // uses to hold the following step back until the clip or delay is done.
                    StateManager.WaitFor(AudioManager.Play(_introAudio));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // Only the splash screen is disposed; the white background is left in place.
                    _splashScreen.Dispose();

                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

		/// <summary>
		/// Loads the sentences of the previous stories into the book text.
		/// </summary>
        private void LoadSentences()
        {
            // Created once, in the constructor; BookScene_State appends to it on each page and
            // nothing here clears it, so the text only grows through the run.
            _pageTextBuilder = new StringBuilder();

            // Later data sets begin with the sentences of earlier ones, so the book reads as one
            // story: set 2 starts with one sentence from set 1, and set 3 with one from set 1 and
            // two from set 2.
            switch (DataSet)
            {
                // Set 1 starts with an empty book, as does any DataSet outside 1 to 3, since no
                // case matches it.
                case 1:
                    break;
                case 2:
                    // Earlier sets are fetched again through the provider only for their
                    // sentences; set 1 must have at least one entry and, for set 3, set 2 at least
                    // two.
                    var datasetOneTask = _dataProvider.GetDatasetData(1);
                    // Each sentence is followed by one space, the same separator BookScene_State
                    // uses, so sentences join with single spaces and the text ends in a trailing
                    // space.
                    _pageTextBuilder.Append(datasetOneTask.Entries[0].TargetSentence).Append(" ");
                    break;
                case 3:
                    var a1Task = _dataProvider.GetDatasetData(1);
                    _pageTextBuilder.Append(a1Task.Entries[0].TargetSentence).Append(" ");
                    var a1PrevTask = _dataProvider.GetDatasetData(2);
                    _pageTextBuilder.Append(a1PrevTask.Entries[0].TargetSentence).Append(" ");
                    _pageTextBuilder.Append(a1PrevTask.Entries[1].TargetSentence).Append(" ");
                    break;
            }
        }

        /// <summary>
        /// Each state that ends by itself leaves through here; the target number comes from
        /// GetNextState on the provider with only DataSet passed in, so the sequence of states is
        /// defined by the provider rather than by this class.
        /// </summary>
        private void GoToNextState()
        {
            StateManager.GoToState(_dataProvider.GetNextState(DataSet));
        }

        /// <summary>
        /// Read-only view of the page counter for derived classes.
        /// </summary>
        protected int test_timesThroughBookScene
        {
            get { return _timesThroughBookScene; }
        }

        /// <summary>
        /// One pass per page: step 0 advances the page counter and loads the page's clips and
        /// picture, step 1 lays out the book and makes the highlighter, step 2 plays the narration,
        /// step 3 adds a delay of 3000 on the last page of set 3, and step 4 hides the book and
        /// moves on.
        /// </summary>
        [State(BookSceneState)]
        public void BookScene_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The increment must come before the two calls below, because both read the
                    // counter to pick this page's clips and picture name.
                    _timesThroughBookScene++;
                    InitializeBookSceneAudio();
                    InitializeBook();

                    // Pages 1-3 append their own sentence to the shared page text; page 4 adds
                    // nothing, so the book shows the same accumulated text as page 3.
                    if (_timesThroughBookScene < 4)
                    {
                        // Entries are indexed from zero while the pass counter starts at 1, so
                        // page N reads entry N-1.
                        _pageTextBuilder.Append(_data.Entries[_timesThroughBookScene - 1].TargetSentence).Append(" ");
                    }
                    break;
                case 1:
                    // Built from the clips step 0 loaded; a page with no matching case in
                    // InitializeBookSceneAudioSequence keeps the previous page's sequence.
                    InitializeBookSceneAudioSequence();

                    // PlaceBook must run before the highlighter is made, since the IndexOf below
                    // searches the text PlaceBook sets. For example on page 2 of set 2 the text is
                    // four spaces, the set 1 sentence, then the first and second set 2 sentences,
                    // each with a trailing space, so the offset skips everything before the second
                    // set 2 sentence.
                    PlaceBook();

                    // On page 2 of data sets 2 and 3 the page text already holds earlier
                    // sentences, so highlighting starts at the offset of this page's sentence
                    // rather than at the start of the text.
                    if ((DataSet == 2 && _timesThroughBookScene == 2) || (DataSet == 3 && _timesThroughBookScene == 2))
                    {
                        // The offset comes from an ordinal search of the page text, which begins
                        // with four indent spaces, so the index already includes that indent.
                        _highlighter = _audioSyncHighlighterFactory.Create(_bookSceneAudioSequence, _pageText, true, _pageText.GetText().IndexOf(_data.Entries[_timesThroughBookScene - 1].TargetSentence, StringComparison.Ordinal));
                    }
                    else
                    {
                        // All other pages, including page 1 of sets 2 and 3 whose text also starts
                        // with earlier sentences, use the form without an offset.
                        _highlighter = _audioSyncHighlighterFactory.Create(_bookSceneAudioSequence, _pageText, true);
                    }
                    
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bookSceneAudioSequence));
                    break;
                case 3:
                    //wait if this is story 3 and this is the final set of sentences. Only page 4.
                    if (DataSet == 3 && _timesThroughBookScene >= 4)
                    {
                        // On any other page nothing is waited on in this step, so step 4 follows
                        // straight after the narration.
                        StateManager.WaitFor(Delay(3000));
                    }

                    break;
                case 4:
                    // The highlighter is created anew on each pass, so it is disposed here before
                    // the next page builds another one.
                    _highlighter.Dispose();
                    // The book is hidden, not disposed: later pages and BookSceneWithButtons_State
                    // make it visible again and reuse its children.
                    _bookBackground.Visible = false;
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads this page's narration clips by name. Set 1 does not look at the page, so its pages
        /// share data1 and data2; set 2 has cases for pages 1 and 2 and set 3 for pages 1 to 4, and
        /// any other page loads nothing.
        /// </summary>
        private void InitializeBookSceneAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _data1 = InitializeAudio("data1", AudioType.StoryInformation);
                    _data2 = InitializeAudio("data2", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data37 = InitializeAudio("data37", AudioType.StoryInformation);
                            _data38 = InitializeAudio("data38", AudioType.StoryInformation);
                            _data39 = InitializeAudio("data39", AudioType.StoryInformation);
                            break;
                        case 2:
                            _data60 = InitializeAudio("data60", AudioType.StoryInformation);
                            _data61 = InitializeAudio("data61", AudioType.StoryInformation);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data79 = InitializeAudio("data79", AudioType.StoryInformation);
                            break;
                        case 2:
                            _data101 = InitializeAudio("data101", AudioType.StoryInformation);
                            break;
                        case 3:
                            _data117 = InitializeAudio("data117", AudioType.StoryInformation);
                            break;
                        case 4:
                            _data133 = InitializeAudio("data133", AudioType.StoryInformation);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Called in step 0 of each page, after the counter has moved, because the page picture's
        /// name comes from the counter.
        /// </summary>
        private void InitializeBook()
        {
            // Only the page picture is replaced on each pass; the book background and page text
            // are created once and kept for later pages.
            if (_pageGraphic != null)
            {
                _pageGraphic.Dispose();
                _pageGraphic = null;
            }

            if (!_hasInitializedBook)
            {
                // The background comes first because the page text and the picture are both
                // created as its children.
                _bookBackground = InitializeGraphic("BookBackground");
                // Starts with empty text; PlaceBook fills it in step 1.
                _pageText = InitializeText("", _bookBackground);
            }

            // The picture name follows the pass counter, for example pass 2 loads "scene2graphic"
            // as a child of the book background.
            _pageGraphic = InitializeGraphic(String.Format("scene{0}graphic", _timesThroughBookScene), _bookBackground);
            // Set on every call, but only the first call's value changes anything.
            _hasInitializedBook = true;
        }

        /// <summary>
        /// Wraps the clips loaded by InitializeBookSceneAudio in the same set and page layout, so a
        /// clip named in a case here must have been loaded by the matching case there.
        /// </summary>
        private void InitializeBookSceneAudioSequence()
        {
            switch (DataSet)
            {
                case 1:
                    _bookSceneAudioSequence = InitializeAudioSequence(_data1, _data2);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _bookSceneAudioSequence = InitializeAudioSequence(_data37, _data38, _data39);
                            break;
                        case 2:
                            _bookSceneAudioSequence = InitializeAudioSequence(_data60, _data61);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1: 
                            _bookSceneAudioSequence = InitializeAudioSequence(_data79);
                            break;
                        case 2: 
                            _bookSceneAudioSequence = InitializeAudioSequence(_data101);
                            break;
                        case 3: 
                            _bookSceneAudioSequence = InitializeAudioSequence(_data117);
                            break;
                        case 4: 
                            _bookSceneAudioSequence = InitializeAudioSequence(_data133);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Positions and font size come from the provider by data set and page; only the width,
        /// indent, font family and highlight color are fixed here.
        /// </summary>
        private void PlaceBook()
        {
            _bookBackground.Visible = true;
            _bookBackground.Location = Point.Origin;
            // The picture is a child of the background, which has just been moved to the origin.
            _pageGraphic.Location = _dataProvider.GetPageGraphicLocation(DataSet, _timesThroughBookScene);

            _pageText.FontFamily = FontFamily.Helvetica;
            _pageText.FontSize = _dataProvider.GetPageTextFontSize(DataSet, _timesThroughBookScene);
            // The text set just below takes the builder's whole current contents, because adding a
            // StringBuilder to a string uses its ToString, so each page shows every sentence
            // appended so far and not only its own.
            _pageText.Width = 320; // so we can properly center the text
            
            // The four leading spaces indent the first line, and they shift every highlight offset
            // that is taken from this text.
            _pageText.SetText("    " + _pageTextBuilder); //give 4 spaces for first line indenting
            _pageText.Location = _dataProvider.GetPageTextLocation(DataSet, _timesThroughBookScene);
            // Sets the color used when the highlighter marks words of this text.
            _pageText.SetHighlightColor(HighlightTextColor);
        }

        protected AnswerBox test_selectedAnswer
        {
            get { return _selectedAnswer; }
        }

        protected AnswerBox test_correctAnswer
        {
            get { return _correctAnswer; }
        }

        protected AnswerBox[] test_answerBoxes
        {
            get { return _answerBoxes; }
        }

        protected IGraphic test_checkmarkButton
        {
            get { return _checkmarkButton; }
        }

        /// <summary>
        /// Step 0 builds the question screen, steps 1 and 2 play the question clips, steps 3 to 6
        /// highlight each box in screen order while reading its answer, and step 7 turns input on;
        /// after that the state repeats until a box press moves to AnswerChosen_State.
        /// </summary>
        [State(MultipleChoiceState)]
        public void MultipleChoice_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // data3 and data4 are the question narration; data5 to data8 are the answer
                    // readings, matched to boxes through GetAnswerAudio.
                    _data3 = InitializeAudio("data3", AudioType.StoryInformation);
                    _data4 = InitializeAudio("data4", AudioType.StoryInformation);
                    _data5 = InitializeAudio("data5", AudioType.StoryInformation);
                    _data6 = InitializeAudio("data6", AudioType.StoryInformation);
                    _data7 = InitializeAudio("data7", AudioType.StoryInformation);
                    _data8 = InitializeAudio("data8", AudioType.StoryInformation);

                    _answerBoxes = new AnswerBox[4];
                    // The answer strings double as keys: the correct one is matched exactly below,
                    // and all four are matched with Contains in GetAnswerAudio, so editing one
                    // means editing those too.
                    _answerStrings = new[]{"Ask a friend.", "Guess the word.", "Ignore it.", "Break it into syllables."};
                    // Four slots, the same count as _answerBoxes and _answerStrings, since all
                    // three arrays are indexed by the same i.
                    _answerLocations = new[] {new Common.Point(153, 200), new Common.Point(153, 275), new Common.Point(153, 350), new Common.Point(153, 425)};

                    _multipleChoiceBackground = InitializeGraphic("MultipleChoiceBackground");

                    // The question text and every box are children of _multipleChoiceBackground,
                    // which is placed at the origin in step 1.
                    _questionText = InitializeText("What do you do when you see a long word?", _multipleChoiceBackground);
                    _questionText.FontFamily = FontFamily.Helvetica;
                    _questionText.Width = 350;
                    _questionText.Location = new Common.Point(139, 112);

                    //Initialize and place answer boxes
                    for (int i = 0; i < _answerBoxes.Length; i++)
                    {
                        // Only the normal box sprite is made a child of the background here;
                        // AnswerBox reparents the text and the highlight sprite onto it and keeps
                        // the gray sprite for AnswerButton.Gray.
                        var answerButton = InitializeGraphic("AnswerBox", _multipleChoiceBackground);
                        var answerButtonHi = InitializeGraphic("AnswerBoxHi");
                        var answerButtonGray = InitializeGraphic("AnswerBoxGray");
                        var answerText = InitializeText(_answerStrings[i]);

                        _answerBoxes[i] = new AnswerBox(answerText, answerButton, answerButtonHi, answerButtonGray);
                        _answerBoxes[i].AnswerButton.Pressed += AnswerBoxPressed;
                        _answerBoxes[i].AnswerButton.Enable();
                        // Records the box's pre-shuffle index under "index"; AnswerBoxPressed
                        // finds the box by comparing senders instead.
                        _answerBoxes[i].AnswerButton.Vars["index"] = i;

                        
                        // The correct box is found by its text before shuffling, because after the
                        // shuffle its index no longer tells which box it is.
                        if (_answerStrings[i] == "Break it into syllables.")
                        {
                            _correctAnswer = _answerBoxes[i];
                        }
                    }

                    // Shuffling changes only the order of the boxes; the positions are then handed
                    // out by array index, so each box lands in a random slot.
                    _answerBoxes.Shuffle(RandomFactory);

                    // After the shuffle, slot i goes to the box now at index i, so for example a
                    // box shuffled to index 2 lands at y 350.
                    for (int i = 0; i < _answerBoxes.Length; i++)
                    {
                        _answerBoxes[i].Location = _answerLocations[i];
                    }

                    // These four names follow screen order from here on; _answerBoxes is not
                    // reordered again.
                    _firstAnswer = _answerBoxes[0];
                    _secondAnswer = _answerBoxes[1];
                    _thirdAnswer = _answerBoxes[2];
                    _fourthAnswer = _answerBoxes[3];

                    // The letter prefix goes on after the shuffle so that a to d follow screen
                    // order, not the order of the answer strings.
                    _firstAnswer.AnswerText.SetText(String.Format("a. {0}", _firstAnswer.AnswerText.GetText()));
                    _secondAnswer.AnswerText.SetText(String.Format("b. {0}", _secondAnswer.AnswerText.GetText()));
                    _thirdAnswer.AnswerText.SetText(String.Format("c. {0}", _thirdAnswer.AnswerText.GetText()));
                    _fourthAnswer.AnswerText.SetText(String.Format("d. {0}", _fourthAnswer.AnswerText.GetText()));

                    // The checkmark starts with the gray sprite and a highlight child; it is not
                    // enabled until step 2 of AnswerChosen_State.
                    _checkmarkButton = InitializeGraphic("CheckbuttonGray", _multipleChoiceBackground);
                    _checkmarkButton.HighlightSprite = InitializeGraphic("Checkbutton", _checkmarkButton);
                    _checkmarkButton.Location = new Common.Point(684, 320);
                    // CheckmarkButtonPressed decides right or wrong; this handler is attached
                    // once, when the screen is built.
                    _checkmarkButton.Pressed += CheckmarkButtonPressed;
                    
                    break;
                case 1:
                    // The screen is shown and the question starts playing in the same step.
                    _multipleChoiceBackground.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data3));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data4));
                    break;
                case 3:
                    _firstAnswer.Highlight();
                    // The clip is looked up from the box's shown text, which now carries its
                    // letter prefix, so GetAnswerAudio matches with Contains.
                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_firstAnswer.AnswerText.GetText())));
                    break;
                case 4:
                    // Each step unhighlights the previous box before highlighting the next, so
                    // only one box is lit while its answer is read.
                    _firstAnswer.Unhighlight();
                    _secondAnswer.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_secondAnswer.AnswerText.GetText())));
                    break;
                case 5:
                    _secondAnswer.Unhighlight();
                    _thirdAnswer.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_thirdAnswer.AnswerText.GetText())));
                    break;
                case 6:
                    _thirdAnswer.Unhighlight();
                    _fourthAnswer.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_fourthAnswer.AnswerText.GetText())));
                    break;
                case 7:
                    _fourthAnswer.Unhighlight();
                    // After the fourth reading, input is turned back on and the default case keeps
                    // repeating until a press changes state.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Matching uses Contains because the shown text carries the "a. " to "d. " prefix; text
        /// that matches no answer returns null.
        /// </summary>
        private IAudio GetAnswerAudio(string text)
        {
            // Checked in order and the first match wins; none of the four answer strings contains
            // another, so each prefixed text matches exactly one of them.
            if (text.Contains("Ask a friend."))
            {
                return _data5;
            }

            if (text.Contains("Guess the word."))
            {
                return _data6;
            }

            if (text.Contains("Ignore it."))
            {
                return _data7;
            }

            if (text.Contains("Break it into syllables."))
            {
                return _data8;
            }

            return null;
        }

        /// <summary>
        /// Choosing an answer only highlights it and moves on to the confirm step; whether it is
        /// right is decided when the checkmark is pressed.
        /// </summary>
        private void AnswerBoxPressed(object sender, PressEventArgs args)
        {
            // The pressed box is found by comparing each button with sender; it alone is
            // highlighted and stored, the rest are unhighlighted.
            for (int i = 0; i < _answerBoxes.Length; i++)
            {
                if (_answerBoxes[i].AnswerButton == sender)
                {
                    _answerBoxes[i].Highlight();
                    _selectedAnswer = _answerBoxes[i];
                }
                else
                {
                    _answerBoxes[i].Unhighlight();
                }
            }

            // Every press, including one on the box already chosen, restarts AnswerChosen_State,
            // which reads that answer aloud again.
            StateManager.GoToState(AnswerChosenState);
        }

        private void CheckmarkButtonPressed(object sender, PressEventArgs args)
        {
            // Stops the flashing started in AnswerChosen_State before leaving for either result.
            _checkmarkButton.StopFlashing();

            // Boxes are compared by reference, so the correct answer is the box kept in
            // _correctAnswer, whatever its label says.
            StateManager.GoToState(_selectedAnswer == _correctAnswer ? CorrectAnswerChosenState : IncorrectAnswerChosenState);
        }

        /// <summary>
        /// Step 0 disables input and looks up the chosen answer's clip, step 1 reads it back, step
        /// 2 plays the submit instruction while starting the checkmark flashing, and step 3 turns
        /// input back on.
        /// </summary>
        [State(AnswerChosenState)]
        public void AnswerChosen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    _submitAnswerAudio = InitializeAudio("data9", AudioType.StoryInformation);
                    // The shown text carries a prefix such as "b. ", which the Contains matching
                    // in GetAnswerAudio allows for.
                    _answerChosenAudio = GetAnswerAudio(_selectedAnswer.AnswerText.GetText());

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_answerChosenAudio));

                    break;
                case 2:
                    // The checkmark lines below run in this same call, right after WaitFor, so the
                    // button flashes and is enabled as the instruction plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_submitAnswerAudio));
                    // The checkmark starts flashing and becomes enabled only after an answer has
                    // been chosen, so it cannot be submitted empty from the first screen.
                    _checkmarkButton.StartFlashing();
                    _checkmarkButton.Enable();

                    break;
                case 3:
                    // Input is turned back on so the learner can press the checkmark or pick a
                    // different box.
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays praise, then removes the multiple-choice screen and moves on. Reached from the
        /// checkmark with the right box selected or from ForceCorrectAnswerPressed.
        /// </summary>
        [State(CorrectAnswerChosenState)]
        public void CorrectAnswerChosen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _greatStrategyAudio = InitializeAudio("data10", AudioType.StoryInformation);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_greatStrategyAudio));
                    break;
                case 2:
                    // Disposed only after the praise clip has finished, so the chosen answer stays
                    // visible while it plays.
                    _multipleChoiceBackground.Dispose();
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// After a wrong submit: step 0 disables input and the checkmark, step 1 plays the reply,
        /// step 2 grays out every wrong box and rewires the correct one, and step 3 turns input on
        /// so only the correct box is left to press.
        /// </summary>
        [State(IncorrectAnswerChosenState)]
        public void IncorrectAnswerChosen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The checkmark is not enabled again on this path, so the learner can only go
                    // on by pressing the correct box.
                    _checkmarkButton.Disable();
                    _usedToDoAudio = InitializeAudio("data11", AudioType.StoryInformation);
                    _tryThisOneAudio = InitializeAudio("data12", AudioType.StoryInformation);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_usedToDoAudio));
                    break;
                case 2:
                    for (int i = 0; i < _answerBoxes.Length; i++)
                    {
                        if (_answerBoxes[i] == _correctAnswer)
                        {
                            continue; //Skip over the correct answer (we want it to look active)
                        }

                        _answerBoxes[i].Unhighlight();
                        // Gray shows the sprite given to AnswerButton.GraySprite in the AnswerBox
                        // constructor.
                        _answerBoxes[i].AnswerButton.Gray();
                        _answerBoxes[i].AnswerButton.Disable();
                    }

                    // After a wrong answer the correct box stops reopening the confirm step and
                    // instead goes straight to the correct-answer state.
                    _correctAnswer.AnswerButton.Pressed -= AnswerBoxPressed;
                    _correctAnswer.AnswerButton.Pressed += ForceCorrectAnswerPressed;

                    // While this clip plays, the AudioManager override highlights the correct box,
                    // pointing the learner to it.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tryThisOneAudio));
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Only the correct box is wired to this after a wrong answer, so pressing it goes straight
        /// to the praise state without a second submit.
        /// </summary>
        private void ForceCorrectAnswerPressed(object sender, PressEventArgs args)
        {
            _correctAnswer.Highlight();
            StateManager.GoToState(CorrectAnswerChosenState);
        }

        protected Character[] test_characters
        {
            get { return _characters; }
        }

        /// <summary>
        /// Step 0 resets the counts, drops the multiple-choice screen and builds one pressable
        /// letter per character of this page's word, step 1 lays them out, step 2 plays the
        /// instruction and step 3 turns input on; CharacterPressed then moves the state on.
        /// </summary>
        [State(SelectVowelsState)]
        public void SelectVowels_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _numVowelsClicked = 0;
                    _numConsonantsClicked = 0;
                    // The multiple-choice screen is disposed here as well, because the
                    // correct-answer state may have disposed it already or may never have run for
                    // this page.
                    if (_multipleChoiceBackground != null) _multipleChoiceBackground.Dispose();

                    // The page counter picks the word: on page 2, for example,
                    // Entries[1].TargetWord.
                    _word = _data.Entries[_timesThroughBookScene - 1].TargetWord;
                    // The square brackets in the target word are removed so that only letters
                    // become clickable characters.
                    _word = _word.Replace("[", "").Replace("]", "");

                    InitializeCharacters(_word);
                    // Letters are enabled at once; the general input switch is turned on later, in
                    // step 3.
                    EnableCharacters();

                    // The third consonant clip is loaded later, in ForcePickVowels_State.
                    _selectVowelsAudio = InitializeAudio("instruct2", AudioType.StoryInformation);
                    _thatsAConsonantAudio = InitializeAudio("instruct3", AudioType.StoryInformation);
                    _secondTimeConsonantClickedAudio = InitializeAudio("instruct9", AudioType.StoryInformation);

                    break;
                case 1:
                    PlaceCharacters();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectVowelsAudio));
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Makes a new array with one Character per char of word, brackets included if any remain,
        /// and hooks each to CharacterPressed. Characters get size and highlight color from the
        /// Character constructor but no position until PlaceCharacters runs.
        /// </summary>
        private void InitializeCharacters(string word)
        {
            _characters = new Character[word.Length];

            for (int i = 0; i < _characters.Length; i++)
            {
                IText text = InitializeText(word[i].ToString());
                _characters[i] = new Character(text);
                _characters[i].Text.Pressed += CharacterPressed;
            }
        }

        /// <summary>
        /// Enables every letter in the current array.
        /// </summary>
        private void EnableCharacters()
        {
            for (int i = 0; i < _characters.Length; i++)
            {
                _characters[i].Text.Enable();
            }
        }

        /// <summary>
        /// Lays the letters left to right on one line at y 248. For example, with widths 40 and 30
        /// the first three letters start at x 266, 306 and 336.
        /// </summary>
        private void PlaceCharacters()
        {
            int xLocation = 266;
            for (int i = 0; i < _characters.Length; i++)
            {
                _characters[i].Location = new Common.Point(xLocation, 248);
                // Each letter is placed at the right edge of the previous one, so the word's width
                // follows the font's natural glyph widths from x = 266.
                xLocation += _characters[i].Text.NaturalWidth;
            }
        }

        /// <summary>
        /// Removes the underscore too, since it belongs to the split view of the same word.
        /// </summary>
        private void DisposeCharacters()
        {
            if (_underscoreText != null)
            {
                _underscoreText.Dispose();
                _underscoreText = null;
            }

            // This method assumes _characters has been set; calling it twice without initializing
            // characters in between would throw.
            for (int i = 0; i < _characters.Length; i++)
            {
                _characters[i].Dispose();
                _characters[i] = null;
            }
            // Leaves _characters null, so a later state must call InitializeCharacters before
            // touching letters again.
            _characters = null;
        }

        //When user clicks a vowel, colors it; repeated consonant clicks play hints and finally force the vowels to be shown
        private void CharacterPressed(object sender, PressEventArgs args)
        {
            // Only text sprites are handled; any other sender is ignored.
            var text = sender as IText;
            if (text == null)
            {
                return;
            }

            // A letter counts as a vowel only if it is one of a, e, i, o, u; 'y' is in the
            // consonant list, so pressing it plays the consonant hints.
            if (IsVowel(text.GetText()))
            {
                text.SetColor(VowelColor);
                _numVowelsClicked += 1;
            }
            else if (IsConsonant(text.GetText()))
            {
                // Pressed letters are disabled at the end of this handler, so each rise in this
                // count comes from a different consonant letter.
                _numConsonantsClicked += 1;
                // The third consonant click ends the task and the vowels are shown for the
                // learner; from the fourth click on none of these cases would match, but the state
                // has already changed by then.
                switch (_numConsonantsClicked)
                {
                    case 1:
                        // The hint clips are started without WaitFor, so no state step waits on
                        // them.
                        AudioManager.Play(_thatsAConsonantAudio);
                        break;
                    case 2:
                        AudioManager.Play(_secondTimeConsonantClickedAudio);
                        break;
                    case 3:
                        // The pressed letter is disabled before the jump, because the return skips
                        // the disable below.
                        text.Disable();
                        StateManager.GoToState(ForcePickVowelsState);
                        return;
                }
            }

            // Reached for vowels, the first two consonants and any other character; each is
            // disabled so a second press on the same letter is not counted.
            text.Disable();

            // The target word on page 3 has three vowels and the others have two, so the vowel
            // count needed changes with the page.
            if (_timesThroughBookScene != 3 && _numVowelsClicked == 2
                || (_timesThroughBookScene == 3) && _numVowelsClicked == 3)
            {//After clicking all the vowels, disable all buttons and go to next state.
                // Remaining letters, consonants included, are disabled so no further presses
                // arrive once the state has changed.
                for (int i = 0; i < _characters.Length; i++)
                {
                    _characters[i].Text.Disable();
                }

                StateManager.GoToState(AllVowelsSelectedState);
            }
        }

        protected bool IsVowel(string character)
        {
            // Contains works on the whole string, so a blank or multi-letter string would also
            // count as a vowel; here every string is a single character.
            return "aeiou".Contains(character.ToLower());
        }

        /// <summary>
        /// Like IsVowel this is a substring test, so it only means something for single letters,
        /// which is all _characters holds.
        /// </summary>
        protected bool IsConsonant(string character)
        {
            return "bcdfghjklmnpqrstvwxyz".Contains(character.ToLower());
        }

        /// <summary>
        /// The same substring test over the two bracket characters; used only by
        /// ColorizeCharacters.
        /// </summary>
        private bool IsSquareBracket(string character)
        {
            return "[]".Contains(character);
        }

        /// <summary>
        /// Reached on a third consonant press: step 0 disables input and letters and loads the
        /// hint, step 1 plays it, step 2 colors the vowels for the learner, step 3 waits a delay of
        /// 1000 and step 4 joins the normal path in AllVowelsSelected_State.
        /// </summary>
        [State(ForcePickVowelsState)]
        public void ForcePickVowels_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    for (int i = 0; i < _characters.Length; i++)
                    {
                        _characters[i].Text.Disable();
                    }
                    _thirdTimeConsonantClickedAudio = InitializeAudio("instruct10", AudioType.StoryInformation);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_thirdTimeConsonantClickedAudio));
                    break;
                case 2:
                    ColorizeVowels();
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    StateManager.GoToState(AllVowelsSelectedState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 colors the vowels, which covers both the learner's path and the forced one, and
        /// loads this page's clips; step 2 plays them while the AudioManager override recolors or
        /// flashes letters; steps 3 and 4 respell the word and play a sound on set 3; step 5 moves
        /// on.
        /// </summary>
        [State(AllVowelsSelectedState)]
        public void AllVowelsSelected_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    ColorizeVowels();
                    InitializeAllVowelsSelectedAudio();
                    break;
                case 1:
                    // The sequence is built one step after its clips are loaded, from the same set
                    // and page.
                    InitializeAllVowelsSelectedAudioSequence();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_allVowelsSelectedAudioSequence));
                    break;
                case 3:
                    if (DataSet == 3)
                    {
                        // Set 3 swaps the word for the syllable spelling before the sound effect
                        // plays, so the split form is on screen as it plays.
                        DisposeCharacters();

                        // Set 3 rebuilds the word from its two syllables, so the letters on screen
                        // now follow the syllable data, including any brackets it holds.
                        _word = _data.Entries[_timesThroughBookScene - 1].FirstSyllable +
                                _data.Entries[_timesThroughBookScene - 1].SecondSyllable;

                        InitializeCharacters(_word);
                        // ColorizeCharacters reads _word, just replaced above, so its first-vowel
                        // search matches these new letters.
                        ColorizeCharacters();
                        PlaceCharacters();
                    }

                    break;
                case 4:
                    if (DataSet == 3)
                    {
                        StateManager.WaitFor(AudioManager.Play(_prisonShutSfx));
                    }
                    break;
                case 5:
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets 1 and 2 load the same two clip names on every page; set 3 also loads the sound
        /// effect and has cases for pages 1 to 3 only.
        /// </summary>
        private void InitializeAllVowelsSelectedAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _data17 = InitializeAudio("data17", AudioType.StoryInformation);
                    _data18 = InitializeAudio("data18", AudioType.StoryInformation);
                    break;
                case 2:
                    _data44 = InitializeAudio("data44", AudioType.StoryInformation);
                    _data45 = InitializeAudio("data45", AudioType.StoryInformation);
                    break;
                case 3:
                    _prisonShutSfx = InitializeAudio("PrisonCellShut", AudioType.SoundEffect);

                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data83 = InitializeAudio("data83", AudioType.StoryInformation);
                            _data84 = InitializeAudio("data84", AudioType.StoryInformation);
                            _data85 = InitializeAudio("data85", AudioType.StoryInformation);
                            _data86 = InitializeAudio("data86", AudioType.StoryInformation);
                            break;
                        case 2:
                            _data102 = InitializeAudio("data102", AudioType.StoryInformation);
                            _data103 = InitializeAudio("data103", AudioType.StoryInformation);
                            _data104 = InitializeAudio("data104", AudioType.StoryInformation);
                            _data105 = InitializeAudio("data105", AudioType.StoryInformation);
                            _data106 = InitializeAudio("data106", AudioType.StoryInformation);
                            break;
                        case 3:
                            _data118 = InitializeAudio("data118", AudioType.StoryInformation);
                            _data119 = InitializeAudio("data119", AudioType.StoryInformation);
                            _data120 = InitializeAudio("data120", AudioType.StoryInformation);
                            _data121 = InitializeAudio("data121", AudioType.StoryInformation);
                            _data122 = InitializeAudio("data122", AudioType.StoryInformation);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// A set 3 page without a case leaves _allVowelsSelectedAudioSequence as it was on the
        /// previous page.
        /// </summary>
        private void InitializeAllVowelsSelectedAudioSequence()
        {
            switch (DataSet)
            {
                case 1:
                    _allVowelsSelectedAudioSequence = new AudioSequence(_data17, _data18);
                    break;
                case 2:
                    _allVowelsSelectedAudioSequence = new AudioSequence(_data44, _data45);
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _allVowelsSelectedAudioSequence = new AudioSequence(_data83, _data84, _data85, _data86);
                            break;
                        case 2:
                            _allVowelsSelectedAudioSequence = new AudioSequence(_data102, _data103, _data104, _data105, _data106);
                            break;
                        case 3:
                            _allVowelsSelectedAudioSequence = new AudioSequence(_data118, _data119, _data120, _data121, _data122);
                            break;
                    }

                    break;
            }
        }

        protected IGraphic test_separator
        {
            get { return _separator; }
        }

        protected IRectangleSprite test_splitBox
        {
            get { return _splitBox; }
        }

        /// <summary>
        /// Step 0 resets the drag count, rebuilds the letters on page 2 of set 2, makes the
        /// separator once and a new split box, and loads the clips; step 1 colors and places the
        /// letters and puts the bar at its start with dragging on; step 2 plays the instructions;
        /// step 3 turns input on. The drag handlers leave the state.
        /// </summary>
        [State(DivideSyllablesState)]
        public void DivideSyllables_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _timesBarDragged = 0;

                    // On page 2 of set 2 the word is rebuilt from its two syllables, so its
                    // letters line up with FirstSyllable.Length when the audio highlights them.
                    if (DataSet == 2 && _timesThroughBookScene == 2)
                    {
                        _word = _data.Entries[_timesThroughBookScene - 1].FirstSyllable +
                                _data.Entries[_timesThroughBookScene - 1].SecondSyllable;

                        // These new letters replace the array from SelectVowels_State; on the
                        // other pages the letters from the vowel step carry over.
                        InitializeCharacters(_word);
                    }
                    
                    // The separator starts hidden; clips such as _data21, _data47 and _data64 make
                    // it visible through the AudioManager override.
                    InitializeSeparator();

                    _splitBox = InitializeRectangleSprite();
                    _splitBox.Width = 30;
                    _splitBox.Height = 180;
                    // The split box position comes from the provider for this set and page; the
                    // bar must touch it while dragging to split the word.
                    _splitBox.Location = _dataProvider.GetSplitBoxLocation(DataSet, _timesThroughBookScene);

                    InitializeDivideSyllablesAudio();
                    break;
                case 1:
                    InitializeDivideSyllablesAudioSequence();

                    // Page 2 of set 2 uses freshly made letters whose color is set later by the
                    // audio cues, so the automatic coloring is skipped there.
                    if (DataSet != 2 || _timesThroughBookScene != 2)
                    {
                        ColorizeCharacters();
                    }

                    // Placement runs on every page, which also lays out the letters rebuilt on
                    // page 2 of set 2.
                    PlaceCharacters();

                    // The bar returns to its start on each page, since the previous page left it
                    // at the post-split spot.
                    _separator.Location = new Common.Point(SeparatorInitialX, SeparatorInitialY);
                    // Dragging is turned on here and off by whichever drag handler completes the
                    // split.
                    _separator.Dragging.IsEnabled = true;
                    _separator.Enable();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_divideSyllablesAudioSequence));
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Set 1 loads data19 to data21 on every page; sets 2 and 3 pick by page, and pages without
        /// a case load nothing.
        /// </summary>
        private void InitializeDivideSyllablesAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _data19 = InitializeAudio("data19", AudioType.StoryInformation);
                    _data20 = InitializeAudio("data20", AudioType.StoryInformation);
                    _data21 = InitializeAudio("data21", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data46 = InitializeAudio("data46", AudioType.StoryInformation);
                            _data47 = InitializeAudio("data47", AudioType.StoryInformation);
                            _data48 = InitializeAudio("data48", AudioType.StoryInformation);
                            break;
                        case 2:
                            _data62 = InitializeAudio("data62", AudioType.StoryInformation);
                            _data63 = InitializeAudio("data63", AudioType.StoryInformation);
                            _data64 = InitializeAudio("data64", AudioType.StoryInformation);
                            _data65 = InitializeAudio("data65", AudioType.StoryInformation);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data87 = InitializeAudio("data87", AudioType.StoryInformation);
                            _data88 = InitializeAudio("data88", AudioType.StoryInformation);
                            break;
                        case 2:
                            _data107 = InitializeAudio("data107", AudioType.StoryInformation);
                            _data108 = InitializeAudio("data108", AudioType.StoryInformation);
                            break;
                        case 3:
                            _data123 = InitializeAudio("data123", AudioType.StoryInformation);
                            _data124 = InitializeAudio("data124", AudioType.StoryInformation);
                            break;
                    }
                    break;
            }
        }

        private void InitializeDivideSyllablesAudioSequence()
        {
            switch (DataSet)
            {
                case 1:
                    _divideSyllablesAudioSequence = new AudioSequence(_data19, _data20, _data21);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _divideSyllablesAudioSequence = new AudioSequence(_data46, _data47, _data48);
                            break;
                        case 2:
                            _divideSyllablesAudioSequence = new AudioSequence(_data62, _data63, _data64, _data65);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _divideSyllablesAudioSequence = new AudioSequence(_data87, _data88);
                            break;
                        case 2:
                            _divideSyllablesAudioSequence = new AudioSequence(_data107, _data108);
                            break;
                        case 3:
                            _divideSyllablesAudioSequence = new AudioSequence(_data123, _data124);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Called on every page but creates the bar only once, so the press handlers are attached a
        /// single time.
        /// </summary>
        private void InitializeSeparator()
        {
            if (!_haveInitializedSeparator)
            {
                _separator = InitializeGraphic("Separator");
                _separator.PressMoved += SeparatorPressMoved;
                _separator.PressEnded += SeparatorPressEnded;
                _separator.Visible = false;
            }

            _haveInitializedSeparator = true;
        }

        /// <summary>
        /// Runs while the bar is dragged. It keeps the bar on its starting line and, as soon as the
        /// bar touches the split box, completes the split and leaves the state.
        /// </summary>
        private void SeparatorPressMoved(object sender, PressEventArgs args) 
        {
            var graphic = sender as IGraphic;
            if (graphic == null)
            {
                return;
            }

            // The bar is locked to its starting Y value, so dragging moves it only along the word.
            graphic.Location = new Common.Point(graphic.X, SeparatorInitialY);

            //Once the separator bar touches the split box, complete the split (place the bar and characters in their final positions)
            if (graphic.IsCollidingWith(_splitBox))
            {
                // Touching the split box while dragging finishes the split at once, so the drop
                // handler is never needed in that case.
                SeparateSyllables();
                // The bar jumps to the provider's post-split spot for this set and page, then
                // dragging and presses are turned off so no further events finish the split again.
                graphic.Location = _dataProvider.GetPostSplitSeparatorLocation(DataSet, _timesThroughBookScene);
                graphic.Dragging.IsEnabled = false;
                graphic.Disable();
                GoToNextState();
            }
        }

        /// <summary>
        /// Runs when a press on the bar ends. A drop on the box needs no work here, because the
        /// move handler has already split the word and disabled the bar when it touched the box.
        /// Otherwise real drags are counted; for example miss, miss, then a third real drag
        /// released off the box splits the word, while the first two misses send the bar back.
        /// </summary>
        private void SeparatorPressEnded(object sender, PressEventArgs args)
        {
                var graphic = sender as ValneRex.Sprites.IGraphic;
                // Only press-drags long enough to count as a drag add to the count, so plain taps
                // on the bar do not.
                if (graphic == null)
                {
                	return;
                }

                // WasDraggedTooFarToFirePressedEvent comes from the engine's dragging support;
                // only those releases raise the count.
                if (graphic.Dragging.WasDraggedTooFarToFirePressedEvent)
                {
                	_timesBarDragged++;
                }

                //After dragging a certain amount, don't require the split box to be filled. Force separation to occur.
                if (_timesBarDragged >= 3 && !graphic.IsCollidingWith(_splitBox))
                {
                	// Once three real drags have been counted, a drop off the box forces the same
                	// split and exit that the move handler performs.
                	SeparateSyllables();
                	graphic.Location = _dataProvider.GetPostSplitSeparatorLocation(DataSet, _timesThroughBookScene);
                	graphic.Dragging.IsEnabled = false;
                	graphic.Disable();
                	GoToNextState();
                }
                else if (!graphic.IsCollidingWith(_splitBox))
                {
                    // A drop that misses the box sends the bar back to its starting point (the
                    // same values as SeparatorInitialX and SeparatorInitialY).
                    graphic.Location = new Common.Point(125, 228);
                }
        }

        /// <summary>
        /// Returns -1 when the word has no vowel; the coloring loops would then start at index -1
        /// and throw.
        /// </summary>
        private int FindFirstVowel(string word)
        {
            // Scans left to right with IsVowel; for "table", 't' is skipped and index 1 is
            // returned.
            for (int i = 0; i < word.Length; i++)
            {
                if (IsVowel(word[i].ToString()))
                {
                    return i;
                }
            }

            return -1; // no vowel
        }

        /// <summary>
        /// Moves letters apart around the syllable boundary given by FirstSyllable.Length, using
        /// each letter's current X, so it must run on letters already laid out by PlaceCharacters.
        /// With a first syllable of length 2, letters 0 and 1 move 40 left and the rest 40 right.
        /// </summary>
        private void SeparateSyllables()
        {
            // Only the first syllable's length is used; the letters on screen must be in the same
            // order as the syllables.
            string part1Word = _data.Entries[_timesThroughBookScene - 1].FirstSyllable;

            for (int i = 0; i < _characters.Length; i++)
            {
                int xLocOffset = SeparationOffset;
                // Letters of the first syllable move left by 40 pixels and the rest move right by
                // SeparationOffset, which opens an 80-pixel gap; page 1 of set 2 moves the first
                // part 30 pixels further to make space for the underscore.
                if (i < part1Word.Length)
                {
                    xLocOffset = -40;

                    if (DataSet == 2 && _timesThroughBookScene == 1)
                    {
                        xLocOffset -= 30;
                    }
                }

                // Y is kept, so the letters stay on the line PlaceCharacters used.
                _characters[i].Location = new Common.Point(_characters[i].Text.X + xLocOffset, _characters[i].Text.Y);
            }

            //Adjust for activity 2 book 1, add underscore
            if (DataSet == 2 && _timesThroughBookScene == 1)
            {
                // The underscore uses size 72 like the letters and sits at the fixed point (314,
                // 248), on the letters' line.
                _underscoreText = InitializeText("_");
                _underscoreText.FontSize = 72;
                _underscoreText.Location = new Common.Point(314, 248);
                _underscoreText.SetHighlightColor(HighlightTextColor);
            }
        }

        /// <summary>
        /// Restores the whole word from TargetWord after the split view, disposing the split
        /// letters and the underscore; the new letters have no color or position until step 9 of
        /// CombineSyllables_State.
        /// </summary>
        private void RecombineSyllables()
        {
            _word = _data.Entries[_timesThroughBookScene - 1].TargetWord;
            _word = _word.Replace("[", "").Replace("]", "");

            DisposeCharacters();
            InitializeCharacters(_word);
        }

        /// <summary>
        /// Colors vowels from the first vowel onward; called in ForcePickVowels_State and again at
        /// the start of AllVowelsSelected_State.
        /// </summary>
        private void ColorizeVowels()
        {
            // The search runs on _word, not on the sprites, so _word must describe the letters in
            // _characters.
            int firstVowel = FindFirstVowel(_word);

            // The loop stops before the last character, so a vowel in the last position is never
            // colored here.
            for (int i = firstVowel; i < _characters.Length - 1; i++)
            {
                if (IsVowel(_characters[i].Text.GetText()))
                {
                    _characters[i].Text.SetColor(VowelColor);
                }
            }
        }

        /// <summary>
        /// Gives vowels and consonants their colors and then colors any square brackets. For
        /// example in "robot" the first vowel is at 1, so letters 1 to 3 become o vowel, b
        /// consonant, o vowel, while 'r' and the last 't' keep their color.
        /// </summary>
        private void ColorizeCharacters()
        {
            int firstVowel = FindFirstVowel(_word);

            // Letters before the first vowel and the last letter keep their current color; only
            // letters from the first vowel up to the second-to-last are colored.
            for (int i = firstVowel; i < _characters.Length - 1; i++)
            {
                if (IsVowel(_characters[i].Text.GetText()))
                {
                    _characters[i].Text.SetColor(VowelColor);
                }
                else if (IsConsonant(_characters[i].Text.GetText()))
                {
                    _characters[i].Text.SetColor(ConsonantColor);
                }
            }

            // The brackets are colored over the whole word, because the bracket-free word rebuilt
            // from syllables may still hold them in the syllable data.
            for (int i = 0; i < _characters.Length; i++)
            {
                if (IsSquareBracket(_characters[i].Text.GetText()))
                {
                    if (DataSet == 3 && _timesThroughBookScene == 3)
                    {
                        _characters[i].Text.SetColor(BlueBracketColor);
                    }
                    else
                    {
                        _characters[i].Text.SetColor(RedBracketColor);
                    }
                }
            }
        }
        
        /// <summary>
        /// After the split: steps 2 to 7 play the combining sequence and each syllable with
        /// highlight, separated by delays of 1500; step 8 hides the bar and rebuilds the whole
        /// word, step 9 colors and places it, step 10 asks to say syllables and word, step 12 adds
        /// a line on page 2 of set 3, and step 13 removes the letters and moves on.
        /// </summary>
        [State(CombineSyllablesState)]
        public void CombineSyllables_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // All clips for this state are loaded in step 0 and the sequence is built from
                    // them in step 1.
                    InitializeCombineSyllablesAudio();
                    InitializeFirstSyllableAudio();
                    InitializeSecondSyllableAudio();
                    break;
                case 1:
                    InitializeCombineSyllablesAudioSequence();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_combineSyllablesAudioSequence));
                    break;
                case 3:
                    // Starting this clip highlights the first-syllable letters, and stopping it
                    // removes the highlight, through the AudioManager overrides.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_firstSyllableAudio));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_secondSyllableAudio));
                    break;
                case 6:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 7:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_combineSyllablesAudio));
                    break;
                case 8:
                    // The word is put back together only after the combining audio has finished,
                    // so the split view stays up while each syllable is heard.
                    _separator.Visible = false;
                    RecombineSyllables();
                    break;
                case 9:
                    // Coloring needs _word, which RecombineSyllables has just set back to the
                    // bracket-free TargetWord.
                    ColorizeCharacters();
                    PlaceCharacters();
                    break;
                case 10:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_saySyllablesAndWordAudio));
                    break;
                case 11:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 12:
                    if (DataSet == 3 && _timesThroughBookScene == 2)
                    {
                        StateManager.WaitFor(AudioManager.Play(_nowLetsReadTheSentenceAudio));
                    }
                    break;
                case 13:
                    // Letters and the underscore go before leaving, so the next state starts with
                    // no word on screen.
                    DisposeCharacters();
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Besides the sequence clips, each set and page also sets _combineSyllablesAudio and
        /// _saySyllablesAndWordAudio, which steps 7 and 10 play; a page without a case keeps the
        /// previous page's clips in those fields.
        /// </summary>
        private void InitializeCombineSyllablesAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _data22 = InitializeAudio("data22", AudioType.StoryInformation);
                    _data23 = InitializeAudio("data23", AudioType.StoryInformation);
                    _data24 = InitializeAudio("data24", AudioType.StoryInformation);
                    _data25 = InitializeAudio("data25", AudioType.StoryInformation);
                    _data26 = InitializeAudio("data26", AudioType.StoryInformation);
                    _data27 = InitializeAudio("data27", AudioType.StoryInformation);

                    _combineSyllablesAudio = InitializeAudio("data30", AudioType.StoryInformation);
                    _saySyllablesAndWordAudio = InitializeAudio("data31", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data49 = InitializeAudio("data49", AudioType.StoryInformation);
                            _data50 = InitializeAudio("data50", AudioType.StoryInformation);
                            _data51 = InitializeAudio("data51", AudioType.StoryInformation);
                            _data52 = InitializeAudio("data52", AudioType.StoryInformation);
                            _data53 = InitializeAudio("data53", AudioType.StoryInformation);

                            _combineSyllablesAudio = InitializeAudio("data56", AudioType.StoryInformation);
                            _saySyllablesAndWordAudio = InitializeAudio("data57", AudioType.StoryInformation);

                            break;
                        case 2:
                            _data66 = InitializeAudio("data66", AudioType.StoryInformation);
                            _data67 = InitializeAudio("data67", AudioType.StoryInformation);
                            _data68 = InitializeAudio("data68", AudioType.StoryInformation);

                            _combineSyllablesAudio = InitializeAudio("data71", AudioType.StoryInformation);
                            _saySyllablesAndWordAudio = InitializeAudio("data72", AudioType.StoryInformation);

                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _data89 = InitializeAudio("data89", AudioType.StoryInformation);
                            _data90 = InitializeAudio("data90", AudioType.StoryInformation);
                            _data91 = InitializeAudio("data91", AudioType.StoryInformation);
                            _data92 = InitializeAudio("data92", AudioType.StoryInformation);
                            _data93 = InitializeAudio("data93", AudioType.StoryInformation);

                            _combineSyllablesAudio = InitializeAudio("data97", AudioType.StoryInformation);
                            _saySyllablesAndWordAudio = InitializeAudio("data98", AudioType.StoryInformation);

                            break;
                        case 2:
                            _data109 = InitializeAudio("data109", AudioType.StoryInformation);

                            _combineSyllablesAudio = InitializeAudio("data112", AudioType.StoryInformation);
                            _saySyllablesAndWordAudio = InitializeAudio("data113", AudioType.StoryInformation);
                            _nowLetsReadTheSentenceAudio = InitializeAudio("data114", AudioType.StoryInformation);
                            break;
                        case 3:
                            _data125 = InitializeAudio("data125", AudioType.StoryInformation);

                            _combineSyllablesAudio = InitializeAudio("data128", AudioType.StoryInformation);
                            _saySyllablesAndWordAudio = InitializeAudio("data129", AudioType.StoryInformation);

                            break;
                    }
                    break;
            }
        }

        private void InitializeCombineSyllablesAudioSequence()
        {
            switch (DataSet)
            {
                case 1:
                    _combineSyllablesAudioSequence = new AudioSequence(_data22, _data23, _data24, _data25, _data26, _data27);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _combineSyllablesAudioSequence = new AudioSequence(_data49, _data50, _data51, _data52, _data53);
                            break;
                        case 2:
                            // _data53 is reused from the page 1 sequence; that page always runs
                            // first, so it is loaded before this one.
                            _combineSyllablesAudioSequence = new AudioSequence(_data66, _data67, _data68, _data53);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _combineSyllablesAudioSequence = new AudioSequence(_data89, _data90, _data91, _data92, _data93);
                            break;
                        case 2:
                            _combineSyllablesAudioSequence = new AudioSequence(_data109);
                            break;
                        case 3:
                            _combineSyllablesAudioSequence = new AudioSequence(_data125);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Set 1 uses data28 on every page; sets 2 and 3 choose by page, and
        /// InitializeSecondSyllableAudio follows the same layout.
        /// </summary>
        private void InitializeFirstSyllableAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _firstSyllableAudio = InitializeAudio("data28", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _firstSyllableAudio = InitializeAudio("data54", AudioType.StoryInformation);
                            break;
                        case 2:
                            _firstSyllableAudio = InitializeAudio("data69", AudioType.StoryInformation);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _firstSyllableAudio = InitializeAudio("data94", AudioType.StoryInformation);
                            break;
                        case 2:
                            _firstSyllableAudio = InitializeAudio("data110", AudioType.StoryInformation);
                            break;
                        case 3:
                            _firstSyllableAudio = InitializeAudio("data126", AudioType.StoryInformation);
                            break;
                    }
                    break;
            }
        }

        private void InitializeSecondSyllableAudio()
        {
            switch (DataSet)
            {
                case 1:
                    _secondSyllableAudio = InitializeAudio("data29", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _secondSyllableAudio = InitializeAudio("data55", AudioType.StoryInformation);
                            break;
                        case 2:
                            _secondSyllableAudio = InitializeAudio("data70", AudioType.StoryInformation);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _secondSyllableAudio = InitializeAudio("data95", AudioType.StoryInformation);
                            break;
                        case 2:
                            _secondSyllableAudio = InitializeAudio("data111", AudioType.StoryInformation);
                            break;
                        case 3:
                            _secondSyllableAudio = InitializeAudio("data127", AudioType.StoryInformation);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// A demonstration with no input: it builds the page's word, flashes letters while data33
        /// and data34 play, splits the word through SeparateSyllables in step 3, highlights letters
        /// 1 and 4 while data36 plays, and moves on. The fixed indexes assume a word of at least
        /// five letters.
        /// </summary>
        [State(SplitSyllablesState)]
        public void SplitSyllables_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _word = _data.Entries[_timesThroughBookScene - 1].TargetWord;
                    _word = _word.Replace("[", "").Replace("]", "");

                    InitializeCharacters(_word);

                    _data33 = InitializeAudio("data33", AudioType.StoryInformation);
                    _data34 = InitializeAudio("data34", AudioType.StoryInformation);
                    _data35 = InitializeAudio("data35", AudioType.StoryInformation);
                    _data36 = InitializeAudio("data36", AudioType.StoryInformation);
                    break;
                case 1:
                    ColorizeCharacters();
                    PlaceCharacters();
                    // The word is colored and placed and the first clip starts in the same step.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data33));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data34));
                    break;
                case 3:
                    SeparateSyllables();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data35));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_data36));
                    break;
                case 5:
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 disables input, counts this pass and loads the video for it, step 1 places it,
        /// step 2 waits for it to play, and step 3 disposes it except after page 4 and moves on.
        /// </summary>
        [State(PlayAnimationState)]
        public void PlayAnimation_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Counted before the lookup, so the first pass asks the provider for pass 1.
                    _animationTimesThrough++;
                    // The video index depends on how many times this state has run, not on the
                    // page number.
                    _animation = InitializeVideo(_dataProvider.GetAnimationIndex(DataSet, _animationTimesThrough), null, true); //Gets video with index based on Activity & times through scene
                    break;
                case 1:
                    _animation.Location = Point.Origin;
                    break;
                case 2:
                    // The video's Play result goes to WaitFor, as clips do elsewhere.
                    StateManager.WaitFor(_animation.Play());
                    break;
                case 3:
                    // The final animation is kept on screen after the last page and is disposed in
                    // LetsGo instead.
                    if (_timesThroughBookScene != 4)
                    {
                        _animation.Dispose();
                    }
                    
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected IGraphic test_yesButton
        {
            get { return _yesButton; }
        }

        protected IGraphic test_noButton
        {
            get { return _noButton; }
        }

        /// <summary>
        /// Reads the page sentence again with highlighting, then asks whether it made sense: step 0
        /// shows the book, makes the buttons once and a highlighter starting at this page's
        /// sentence; steps 1 and 2 play and clear it; steps 3 to 5 ask and show the buttons; step 6
        /// turns input on for YesButtonPressed or NoButtonPressed.
        /// </summary>
        [State(BookSceneWithButtonsState)]
        public void BookSceneWithButtons_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    // The book hidden at the end of BookScene_State is shown again with the same
                    // page text and picture.
                    _bookBackground.Visible = true;
                    InitializeButtons();

                    InitializeBookSceneWithButtonsAudio();

                    // The highlight starts at this page's sentence within the accumulated page
                    // text, so earlier sentences are not highlighted again.
                    _highlighter = _audioSyncHighlighterFactory.Create(new AudioSequence(_bookAudio), _pageText, true, _pageText.GetText().IndexOf(_data.Entries[_timesThroughBookScene - 1].TargetSentence, StringComparison.Ordinal));
                    break;
                case 1:
                    // The clip is played on its own, while the highlighter was given a new
                    // sequence wrapping the same clip.
                    StateManager.WaitFor(AudioManager.Play(_bookAudio));
                    break;
                case 2:
                    // Highlighting is cleared and the highlighter disposed before the question, so
                    // the later replay of _bookAudio in NoChosen_State plays without it.
                    _pageText.UnHighlightAllText();
                    _highlighter.Dispose();
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_didThatMakeSenseAudio));
                    break;
                case 4:
                    // ShowButtons makes the buttons visible and enabled again, after
                    // HideBookAndButtons hid and disabled them on an earlier page; they are then
                    // placed.
                    ShowButtons();
                    _yesButton.Location = new Common.Point(56, 416);
                    _noButton.Location = new Common.Point(220, 416);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectYesOrNoAudio));
                    break;
                case 6:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// instruct5 and instruct6 are loaded again on each pass; _bookAudio is picked by set and
        /// page like the other clip loaders.
        /// </summary>
        private void InitializeBookSceneWithButtonsAudio()
        {
            _didThatMakeSenseAudio = InitializeAudio("instruct5", AudioType.StoryInformation);
            _selectYesOrNoAudio = InitializeAudio("instruct6", AudioType.StoryInformation);

            switch (DataSet)
            {
                case 1:
                    _bookAudio = InitializeAudio("data32", AudioType.StoryInformation);
                    break;
                case 2:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _bookAudio = InitializeAudio("data58", AudioType.StoryInformation);
                            break;
                        case 2:
                            _bookAudio = InitializeAudio("data75", AudioType.StoryInformation);
                            break;
                    }
                    break;
                case 3:
                    switch (_timesThroughBookScene)
                    {
                        case 1:
                            _bookAudio = InitializeAudio("data99", AudioType.StoryInformation);
                            break;
                        case 2:
                            _bookAudio = InitializeAudio("data115", AudioType.StoryInformation);
                            break;
                        case 3:
                            _bookAudio = InitializeAudio("data131", AudioType.StoryInformation);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Yes and no are children of the book background and get their handlers once; later pages
        /// only show, hide, enable and disable them.
        /// </summary>
        private void InitializeButtons()
        {
            if (!_haveButtonsBeenInitialized)
            {
                _yesButton = InitializeGraphic("YesButton", _bookBackground);
                _noButton = InitializeGraphic("NoButton", _bookBackground);

                _yesButton.Pressed += YesButtonPressed;
                _noButton.Pressed += NoButtonPressed;

                _yesButton.Enable();
                _noButton.Enable();
            }

            _haveButtonsBeenInitialized = true;
        }

        /// <summary>
        /// Hides and disables both buttons; ShowButtons reverses both.
        /// </summary>
        private void HideButtons()
        {
            _yesButton.Visible = false;
            _noButton.Visible = false;

            _yesButton.Disable();
            _noButton.Disable();
        }

        private void ShowButtons()
        {
            _yesButton.Visible = true;
            _noButton.Visible = true;

            _yesButton.Enable();
            _noButton.Enable();
        }

        /// <summary>
        /// Both handlers jump straight to their state; the buttons are hidden and disabled only
        /// later, in HideBookAndButtons.
        /// </summary>
        private void YesButtonPressed(object sender, PressEventArgs args)
        {
            StateManager.GoToState(YesChosenState);
        }

        private void NoButtonPressed(object sender, PressEventArgs args)
        {
            StateManager.GoToState(NoChosenState);
        }

        /// <summary>
        /// Step 0 disables input and loads the reply and any transition clip, step 1 plays the
        /// reply, step 2 plays the transition if one applies, and step 3 hides buttons and book and
        /// moves on.
        /// </summary>
        [State(YesChosenState)]
        public void YesChosen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _itMakesSenseAudio = InitializeAudio("instruct7", AudioType.StoryInformation);
                    InitializeBookTransitionAudio();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_itMakesSenseAudio));
                    break;
                case 2:
                    // When no pages remain, nothing is waited on in this step, so step 3 follows
                    // at once.
                    PlayBookTransitionAudio();
                    break;
                case 3:
                    HideBookAndButtons();
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void InitializeBookTransitionAudio()
        {
            // Transition audio plays only while pages remain; for example in set 3 it plays after
            // pages 1 and 2, and on page 2 a "finish" line replaces "keep reading".
            if (_timesThroughBookScene < DataSet)
            {
                if (DataSet == 3 && _timesThroughBookScene == 2)
                {
                    _letsFinishStoryAudio = InitializeAudio("data116", AudioType.StoryInformation);
                }
                else
                {
                    // Every other remaining page, in set 2 or set 3, uses data59.
                    _letsKeepReadingAudio = InitializeAudio("data59", AudioType.StoryInformation);
                }
            }
        }

        /// <summary>
        /// Uses the same conditions as InitializeBookTransitionAudio, so it plays exactly the clip
        /// that was loaded; the two must change together.
        /// </summary>
        private void PlayBookTransitionAudio()
        {
            if (_timesThroughBookScene < DataSet)
            {
                if (DataSet == 3 && _timesThroughBookScene == 2)
                {
                    StateManager.WaitFor(AudioManager.Play(_letsFinishStoryAudio));
                }
                else
                {
                    StateManager.WaitFor(AudioManager.Play(_letsKeepReadingAudio));
                }
            }
        }

        private void HideBookAndButtons()
        {
            HideButtons();

            // On page 2 of set 2 the book stays visible when the buttons are hidden.
            if (DataSet != 2 || _timesThroughBookScene != 2)
            {
                _bookBackground.Visible = false;
            }
        }

        /// <summary>
        /// Like YesChosen_State with one extra step: after the reassurance it replays this page's
        /// book audio, now without highlighting, before the transition and hiding.
        /// </summary>
        [State(NoChosenState)]
        public void NoChosen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _prettySureItMakesSenseAudio = InitializeAudio("instruct8", AudioType.StoryInformation);
                    InitializeBookTransitionAudio();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_prettySureItMakesSenseAudio));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_bookAudio));
                    break;
                case 3:
                    PlayBookTransitionAudio();
                    break;
                case 4:
                    HideBookAndButtons();
                    GoToNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The closing state: step 0 loads the clip, step 1 enables the Story button on the nav
        /// bar, step 2 shows the nav bar and plays the clip, and step 3 turns input on; starting
        /// and stopping this clip flash the Story button through the AudioManager overrides.
        /// </summary>
        [State(LetsGoState)]
        public void LetsGo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _letsGoAudio = InitializeAudio("instruct11", AudioType.StoryInformation);
                    break;
                case 1:
                    NavBar.EnableButton(NavBarButton.Story); //allow play button to be flashing...
                    break;
                case 2:
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region AudioManager events
        /// <summary>
        /// Highlights, colors or flashes the related sprites while an audio object plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Each branch compares e.Audio by reference with one clip field, and only the first
            // match runs. Letter indexes are fixed per clip, so they assume the word of the page
            // that clip belongs to; _data88, for example, flashes letters 3 to 6, which needs at
            // least seven letters.
            if (e.Audio == _tryThisOneAudio)
            {
                _correctAnswer.Highlight();
            }

            else if (e.Audio == _data18)
            {
                // These colors stay after the clip ends, since AudioManager_AudioStopped has no
                // branch for _data18.
                _characters[2].Text.SetColor(ConsonantColor);
                _characters[3].Text.SetColor(ConsonantColor);
            }

            else if (e.Audio == _data19)
            {
                _characters[2].Text.StartFlashing();
                _characters[3].Text.StartFlashing();
            }

            else if (e.Audio == _data21)
            {
                // The separator created hidden by InitializeSeparator becomes visible as this clip
                // starts, and stays visible until CombineSyllables_State hides it.
                _separator.Visible = true;
            }

            else if (e.Audio == _data22)
            {
                // Flashing started in these branches is stopped by the matching branch in
                // AudioManager_AudioStopped.
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data23)
            {
                _characters[1].Text.StartFlashing();
            }

            else if (e.Audio == _data25)
            {
                _characters[1].Text.StartFlashing();
            }

            else if (e.Audio == _data26)
            {
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _firstSyllableAudio)
            {
                // The highlight covers the first FirstSyllable.Length letters, so the characters
                // on screen must be in syllable order.
                for (int i = 0; i < _data.Entries[_timesThroughBookScene - 1].FirstSyllable.Length; i++)
                {
                    // Text.Highlight shows the gray highlight color set for every letter in the
                    // Character constructor.
                    _characters[i].Text.Highlight();
                }
            }

            else if (e.Audio == _secondSyllableAudio)
            {
                for (int i = _data.Entries[_timesThroughBookScene - 1].FirstSyllable.Length; i < _characters.Length; i++)
                {
                    _characters[i].Text.Highlight();
                }
            }

            else if (e.Audio == _data33)
            {
                _characters[1].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data34)
            {
                _characters[2].Text.StartFlashing();
                _characters[3].Text.StartFlashing();
            }

            else if (e.Audio == _data36)
            {
                _characters[1].Text.Highlight();
                _characters[4].Text.Highlight();
            }

            else if (e.Audio == _data44)
            {
                _characters[2].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data45)
            {
                _characters[3].Text.SetColor(ConsonantColor);
            }

            else if (e.Audio == _data46)
            {
                _characters[3].Text.StartFlashing();
            }

            else if (e.Audio == _data47)
            {
                _separator.Visible = true;
            }

            else if (e.Audio == _data49)
            {
                // _underscoreText exists only on page 1 of set 2, the page whose sequence contains
                // _data49.
                _underscoreText.StartFlashing();
            }

            else if (e.Audio == _data50)
            {
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data52)
            {
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data62)
            {
                // On page 2 of set 2 the letters rebuilt in DivideSyllables_State are colored here
                // by the narration instead of by ColorizeCharacters.
                _characters[1].Text.SetColor(VowelColor);
                _characters[3].Text.SetColor(VowelColor);
            }

            else if (e.Audio == _data63)
            {
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data64)
            {
                _characters[2].Text.SetColor(ConsonantColor);
                _separator.Visible = true;
            }

            else if (e.Audio == _data66)
            {
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data67)
            {
                _characters[1].Text.StartFlashing();
            }

            else if (e.Audio == _data68)
            {
                _characters[1].Text.StartFlashing();
            }

            else if (e.Audio == _data83)
            {
                _characters[1].Text.StartFlashing();
                _characters[5].Text.StartFlashing();
            }

            else if (e.Audio == _data84)
            {
                _characters[2].Text.SetColor(ConsonantColor);
                _characters[3].Text.SetColor(ConsonantColor);
                _characters[4].Text.SetColor(ConsonantColor);
            }

            else if (e.Audio == _data85)
            {
                _characters[3].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data87)
            {
                _separator.Visible = true;
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data88)
            {
                _characters[3].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
                _characters[5].Text.StartFlashing();
                _characters[6].Text.StartFlashing();
            }

            else if (e.Audio == _data102)
            {
                _characters[1].Text.StartFlashing();
                _characters[5].Text.StartFlashing();
            }

            else if (e.Audio == _data103)
            {
                _characters[2].Text.SetColor(ConsonantColor);
                _characters[3].Text.SetColor(ConsonantColor);
                _characters[4].Text.SetColor(ConsonantColor);
            }

            else if (e.Audio == _data104)
            {
                _characters[3].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data107)
            {
                _separator.Visible = true;
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data108)
            {
                _characters[3].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
                _characters[5].Text.StartFlashing();
                _characters[6].Text.StartFlashing();
            }

            else if (e.Audio == _data118)
            {
                _characters[1].Text.StartFlashing();
                _characters[2].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data119)
            {
                _characters[1].Text.StartFlashing();
                _characters[2].Text.StartFlashing();
            }

            else if (e.Audio == _data123)
            {
                _separator.Visible = true;
                _characters[1].Text.StartFlashing();
                _characters[2].Text.StartFlashing();
                _characters[3].Text.StartFlashing();
                _characters[4].Text.StartFlashing();
            }

            else if (e.Audio == _data124)
            {
                _characters[5].Text.StartFlashing();
            }

            else if (e.Audio == _letsGoAudio)
            {
                // Flashes the Story button, enabled in step 1 of LetsGo_State, while the closing
                // clip plays.
                NavBar.StartFlashing(NavBarButton.Story);
            }
        }

        /// <summary>
        /// Undoes the effects of AudioManager_AudioStarted when each clip ends, branch by branch in
        /// the same way. Clips whose start only colors letters or shows the separator, such as
        /// _data18, _data21 and _data84, have no branch here, so those changes remain.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio == _tryThisOneAudio)
            {
                _correctAnswer.Unhighlight();
            }

            else if (e.Audio == _data19)
            {
                _characters[2].Text.StopFlashing();
                _characters[3].Text.StopFlashing();
            }

            else if (e.Audio == _data22)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data23)
            {
                _characters[1].Text.StopFlashing();
            }

            else if (e.Audio == _data25)
            {
                _characters[1].Text.StopFlashing();
            }

            else if (e.Audio == _data26)
            {
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _firstSyllableAudio)
            {
                // Uses the same ranges as the start branch, so the highlighted letters are exactly
                // the ones cleared.
                for (int i = 0; i < _data.Entries[_timesThroughBookScene - 1].FirstSyllable.Length; i++)
                {
                    _characters[i].Text.Unhighlight();
                }
            }

            else if (e.Audio == _secondSyllableAudio)
            {
                for (int i = _data.Entries[_timesThroughBookScene - 1].FirstSyllable.Length; i < _characters.Length; i++)
                {
                    _characters[i].Text.Unhighlight();
                }
            }

            else if (e.Audio == _data33)
            {
                _characters[1].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data34)
            {
                _characters[2].Text.StopFlashing();
                _characters[3].Text.StopFlashing();
            }

            else if (e.Audio == _data36)
            {
                _characters[1].Text.Unhighlight();
                _characters[4].Text.Unhighlight();
            }

            else if (e.Audio == _data44)
            {
                _characters[2].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data45)
            {
                _characters[3].Text.StopFlashing();
            }

            else if (e.Audio == _data46)
            {
                _characters[3].Text.StopFlashing();
            }

            else if (e.Audio == _data49)
            {
                _underscoreText.StopFlashing();
            }

            else if (e.Audio == _data50)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data52)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data63)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data66)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data67)
            {
                _characters[1].Text.StopFlashing();
            }

            else if (e.Audio == _data68)
            {
                _characters[1].Text.StopFlashing();
            }

            else if (e.Audio == _data83)
            {
                _characters[1].Text.StopFlashing();
                _characters[5].Text.StopFlashing();
            }

            else if (e.Audio == _data85)
            {
                _characters[3].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data87)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data88)
            {
                _characters[3].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
                _characters[5].Text.StopFlashing();
                _characters[6].Text.StopFlashing();
            }

            else if (e.Audio == _data102)
            {
                _characters[1].Text.StopFlashing();
                _characters[5].Text.StopFlashing();
            }

            else if (e.Audio == _data104)
            {
                _characters[3].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data107)
            {
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data108)
            {
                _characters[3].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
                _characters[5].Text.StopFlashing();
                _characters[6].Text.StopFlashing();
            }

            else if (e.Audio == _data118)
            {
                _characters[1].Text.StopFlashing();
                _characters[2].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data119)
            {
                _characters[1].Text.StopFlashing();
                _characters[2].Text.StopFlashing();
            }

            else if (e.Audio == _data123)
            {
                _characters[1].Text.StopFlashing();
                _characters[2].Text.StopFlashing();
                _characters[3].Text.StopFlashing();
                _characters[4].Text.StopFlashing();
            }

            else if (e.Audio == _data124)
            {
                _characters[5].Text.StopFlashing();
            }
            else if (e.Audio == _letsGoAudio)
            {
                NavBar.StopFlashing(NavBarButton.Story);
            }
        }
        #endregion

        public override void LetsGo()
        {
            // The fourth page's animation is left running by PlayAnimation_State, so it is
            // disposed here before leaving the activity.
            if(_timesThroughBookScene == 4)
            {
                if(_animation != null)
                {
                    _animation.Dispose();
                }
            }
                
            base.LetsGo();
        }

        /// <summary>
        /// Bundles one answer's button, its highlight sprite, its text and its gray sprite;
        /// Highlight and Unhighlight only toggle the highlight sprite's visibility, and Location
        /// moves the button.
        /// </summary>
        protected class AnswerBox : IDisposable
        {
            public IGraphic AnswerButton { get; private set; }

            public IGraphic AnswerButtonHi { get; private set; }

            public IText AnswerText { get; private set; }

            /// <summary>
            /// Set-only; only the button is moved, with the text and highlight sprite reparented
            /// onto it in the constructor.
            /// </summary>
            public Point Location { set { AnswerButton.Location = value; } }

            public AnswerBox(IText answerText, IGraphic answerButton, IGraphic answerButtonHi, IGraphic answerButtonGrayed)
            {
                AnswerButton = answerButton;
                AnswerButtonHi = answerButtonHi;
                AnswerText = answerText;
                AnswerText.FontFamily = FontFamily.Helvetica;
                // Reparenting comes before the z-index below here too, so the text's z-index of 2
                // is not reset by it.
                AnswerText.ChangeParentTo(AnswerButton);
                AnswerText.Location = new Point(30, 12);
                AnswerText.ZIndex = 2;

                AnswerButtonHi.Visible = false;
                AnswerButtonHi.ChangeParentTo(AnswerButton);
                AnswerButtonHi.Location = Point.Origin; //needs to be origin
                // The z-index is set after the reparent, because reparenting resets it; the
                // highlight then sits below the text, which has z-index 2.
                AnswerButtonHi.ZIndex = 1; //must occur after ChangeParentTo, otherwise it's z-index will be reset


                // IncorrectAnswerChosen_State calls AnswerButton.Gray, which uses this sprite.
                AnswerButton.GraySprite = answerButtonGrayed;
            }

            public void Highlight()
            {
                AnswerButtonHi.Visible = true;
            }

            public void Unhighlight()
            {
                AnswerButtonHi.Visible = false;
            }

            /// <summary>
            /// Each part is nulled after disposal, so a second call disposes nothing.
            /// </summary>
            public void Dispose()
            {
                if (AnswerButton != null)
                {
                    AnswerButton.Dispose();
                    AnswerButton = null;
                }

                if (AnswerButtonHi != null)
                {
                    AnswerButtonHi.Dispose();
                    AnswerButtonHi = null;
                }

                if (AnswerText != null)
                {
                    AnswerText.Dispose();
                    AnswerText = null;
                }
            }
        }

        /// <summary>
        /// Wraps one letter of the current word; Visible and Location are set-only and pass
        /// straight to the text sprite.
        /// </summary>
        protected class Character : IDisposable
        {
            public IText Text { get; private set; }

            public bool Visible { set { Text.Visible = value; } }

            public Point Location { set { Text.Location = value; } }

            public Character(IText text)
            {
                Text = text;
                // Size 72 matches the underscore made in SeparateSyllables.
                Text.FontSize = 72;
                // The highlight color is set on each letter here, not taken from the page, so
                // syllable highlights look the same on every page.
                Text.SetHighlightColor(new Color(184,184,184));
            }

            /// <summary>
            /// Nulls Text after disposing it, so a second call does nothing.
            /// </summary>
            public void Dispose()
            {
                if (Text != null)
                {
                    Text.Dispose();
                    Text = null;
                }
            }
        }
    }
}
