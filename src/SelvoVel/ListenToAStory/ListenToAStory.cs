/*
 * Runs a listen-to-a-story reading activity as a chain of numbered states. Each state is a method
 * tagged with a State attribute, and its switch on StateManager.Interaction does one step per
 * interaction, often waiting on audio, video or a delay first. The flow loads book data for the
 * current data set, introduces the story in a reading corner and presents two target phrases as
 * pressable text. It then builds an interactive book and reads it page by page, and each page turn
 * re-enters ReadPage through a one-shot PageTurned handler. After the last page, BookDone counts
 * the play and queues a move-on instruction; Move On then rereads the book, asks comprehension
 * questions, plays an animation or ends the activity, depending on book number and play count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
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

namespace SelvoVel.ListenToAStory
{
    /// <summary>
    /// Registered as a Literacy activity; the base Activity supplies StateManager, AudioManager,
    /// NavBar, MediaSet and the Initialize* media helpers used throughout.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.BetaTest, ReleaseVisibility.PartnerVisible)]
    [ProductFeature(Product.Literacy)]
    public class ListenToAStory : Activity
    {
        /// <summary>
        /// State ids are not contiguous; they only need to match the State attributes on the
        /// methods below and the cases in OnMoveOnButton and TimedOut that switch on
        /// StateManager.State.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PresentTargetWordsState = 2;
        protected const int LookForWordsState = 4;
        protected const int PlayStoryAnimationState = 29;
        protected const int SetupBookState = 300;
        protected const int ReadPageState = 303;
        protected const int LetsGoState = 11;

        /// <summary>
        /// Filled from the data set's JSON in GetDatasetDataUsingDataProvider; it supplies the
        /// phrases, the book number tested for printing and animation, and is passed to the book
        /// factory.
        /// </summary>
        protected BookData BookData;
        protected BookType BookType;
        protected readonly IDynamicDataProvider _dynamicDataProvider;

        #region Sprite Declarations
         
        private IAudio _bookOpeningSfx;
        private IAudio _phraseOneAudio;
        private IAudio _phraseTwoAudio;
        protected IAudio _turnPage;
        private IAudio _animationIntro;
        //intro
        private IAudio LTAS1;
        private IAudio LTAS1b;
        private IAudio LTAS2;
        private IAudio LTAS2b;
        private IAudio _storyName;
        private IAudio _storyOverview;
        //present target words
        private IAudio LTAS3;
        private IAudio LTAS5;
        private IAudio LTAS5b;
        private IAudio _phraseDef1;
        private IAudio _phraseDef2;
        private IAudio LTAS6;
        private IAudio LTAS8;
        private IAudio LTAS9;
        private IAudio LTAS10;
        private IAudio LTAS11;
        private IAudio LTAS12;
        private IAudio LTAS13;
        //look for target words
        private IAudio LTAS14;
        private IAudio LTAS39;
        private IAudio LTAS39b;
        private IAudio _comprehensionQuestionAudio;
        private IAudio LTAS44;
        private IAudio LTAS45;
        private IAudio _wordAudio;

        protected AudioSequence _moveOnSequence;
        protected AudioSequence _letsGo;

        /// <summary>
        /// _audio is filled in Initialize, keyed by clip name, and holds the turn-page prompt
        /// reused as the last instruction while reading.
        /// </summary>
        protected Dictionary<string, IGraphic> _graph;
        protected Dictionary<string, IAudio> _audio;

        #endregion
        private IGraphic _readingCorner;
        private IGraphic _readingCornerWBook;
        private IGraphic _animationPlay;
        private IGraphic _sequenceIntroBackground1;
        private IGraphic _sequenceIntroBackground2;
        private IGraphic _sequenceIntroBackground3;

        /// <summary>
        /// Set by BookDone and cleared at the start of SetupFirstPage; ThisActivityTimeOut only
        /// replays end-of-book prompts while it is true.
        /// </summary>
        protected bool _finishingBook = false;
        /// <summary>
        /// Read once from the "Mode" activity setting in Intro; when true, the intro and phrase
        /// steps are skipped and the end of the book goes straight to the LetsGo state.
        /// </summary>
        protected bool _isStandAlone = false;
        protected bool _playSequenceIntroInstructions = false;
        protected bool _showSequenceHelpPage = false;
        /// <summary>
        /// While true, the phrase audios make their texts flash instead of highlighting; it is on
        /// from PresentTargetWords case 5 until case 16 enables the texts.
        /// </summary>
        private bool _flashTexts;

        /// <summary>
        /// Incremented in BookDone each time the last page is reached. Values 0, 1 and 2 pick the
        /// ending audio, whether Listen is re-enabled and what Move On does next.
        /// </summary>
        protected int _timesBookPlayed = 0;
        /// <summary>
        /// Starts at 1 in Intro; LookForWords picks "ComprehensionQuestion" when it is 1 and
        /// "ComprehensionQuestion2" otherwise.
        /// </summary>
        protected int _comprehensionTimesThrough = 0;
        /// <summary>
        /// Reset on each PlayStoryAnimation entry and raised before each video play, so 1 means the
        /// first viewing and larger values mean a replay.
        /// </summary>
        protected int _animationTimesThrough = 0;
        protected int _bookNumber;

        private string _lastClickedWord;
        private int _lastClickedInstance;

        private IVideo _bookOpening;
        private IVideo _animation;
        private List<string> _phrases;

        private IText _phraseOneText;
        private IText _phraseTwoText;

        #region Properties

        protected IBookFactory _bookFactory;
        protected IBook _book;
        /// <summary>Used to create a new book.</summary>
        protected IBook Book
        {
            get
            {
                return _book;
            }
        }

        /// <summary>Used to return reference to the forward page turn indicator.</summary>
        protected IGraphic pageCurl
        {
            // Indexes the book's Pages with CurrentPage; valid only after SetupFirstPage has
            // created _book.
            get { return _book.ForwardPageTurnIndicatorGraphic; }
        }

        /// <summary>Used to return the current page's reference for a script.</summary>
        protected IPage test_page
        {
            get { return _book.Pages[_book.CurrentPage]; }
        }

        /// <summary>
        /// Both score maps are sent to the base class in LetsGo, and only when they hold at least
        /// one entry.
        /// </summary>
        readonly Dictionary<string, bool> _masteryScoresData = new Dictionary<string, bool>();
        readonly Dictionary<string, short[]> _percentageScoreData = new Dictionary<string, short[]>();
        #endregion
        public ListenToAStory(ActivityDependencies dependencies, IBookFactory bookFactory, IDynamicDataProvider dynamicDataProvider)
            : base(dependencies)
        {
            // The factory is kept until SetupFirstPage case 1, where it builds the book the first
            // time that state runs.
            _bookFactory = bookFactory;
            _dynamicDataProvider = dynamicDataProvider
                ;
            // Reader is the default book type passed to the factory; subclasses can change
            // BookType before the book is created.
            BookType = BookType.Reader;
        }
        #region Datasets
        protected virtual void GetDatasetDataUsingDataProvider()
        {
            // The data set number is inserted into the file name, so DataSet 7 loads
            // "BookDynamicData/ListenToAStory/ListenToAStoryDS7.json".
            var filePath = string.Format("BookDynamicData/ListenToAStory/ListenToAStoryDS{0}.json", DataSet);
            BookData = _dynamicDataProvider.LoadJsonFile<BookData>(filePath);
        }
        #endregion
        /// <summary>
        /// Called from Intro interaction 0 before any other state, so BookData and _audio exist for
        /// every later state.
        /// </summary>
        protected virtual void Initialize()
        {
            GetDatasetDataUsingDataProvider();

            // The data set number doubles as the book number, and the comprehension and animation
            // range checks are applied to it.
            _bookNumber = DataSet;

            _audio = new Dictionary<string, IAudio>();

            _audio.Add("LTAS_turn_page", InitializeAudio("LTAS_turn_page", AudioType.Sfx, AudioRequirement.Mandatory, true));
            // The lambdas read _book when the clip plays, not when it is registered, so the book
            // only has to exist by the first time the prompt is heard.
            _audio["LTAS_turn_page"].Started += (sender, args) => _book.StartBlinkingPageTurnIndicators();
            _audio["LTAS_turn_page"].Stopped += (sender, args) => _book.StopBlinkingPageTurnIndicators();
        }

        //Intro-Setup-Activity
        [State(IntroState)]
        public virtual void Intro()
        {
            // Each case is one step of the intro; once the last case jumps to PresentTargetWords,
            // any other interaction value lands on default and repeats.
            switch (StateManager.Interaction)
            {
                case 0:
                    Initialize();
                    // The setting defaults to "Normal" and is compared in lower case, so
                    // "StandAlone" or "STANDALONE" also select stand-alone mode.
                    _isStandAlone = GetActivitySpecific("Mode", "Normal").ToLower() == "standalone";

                    _timesBookPlayed = 0;
                    _playSequenceIntroInstructions = false;
                    _showSequenceHelpPage = false;
                    // Counters are reset here, so re-entering Intro starts a fresh run of the
                    // book.
                    _comprehensionTimesThrough = 1;
                    _animationTimesThrough = 0;
                    break;
                case 1:
                    if (_isStandAlone)
                    {
                        // Stand-alone mode skips the reading corner, the story introduction and
                        // the target phrases and goes straight to building the book.
                        StateManager.GoToState(SetupBookState);
                    }
                    else
                    {
                        // Intro media is loaded only in the normal path; CleanUpReadingCorner
                        // later checks each field for null because stand-alone runs never assign
                        // them.
                        LTAS1 = InitializeAudio("LTAS_1", AudioType.Vocal, AudioRequirement.Lesson, true);
                        _storyName = InitializeAudio("story_name", AudioType.Styled, AudioRequirement.Mandatory, true);
                        LTAS1b = InitializeAudio("LTAS_1b", AudioType.Vocal, AudioRequirement.Lesson, true);
                        LTAS2 = InitializeAudio("LTAS_2", AudioType.Vocal, AudioRequirement.Lesson, true);
                        _storyOverview = InitializeAudio("story_overview", AudioType.Sfx, AudioRequirement.Mandatory, true);
                        LTAS2b = InitializeAudio("LTAS_2b", AudioType.Vocal, AudioRequirement.Lesson, true);
                        _readingCorner = InitializeGraphic("ReadingCorner", null, false, true);
                        _bookOpening = InitializeVideo("book_opening");
                        _bookOpeningSfx = InitializeAudio("bookopen_sfx", AudioType.Other, AudioRequirement.Mandatory, true);
                        _readingCornerWBook = InitializeGraphic("ReadingCornerWBook", null, false, true);

                    }
                    break;
                case 2:
                    _readingCorner.Location = new Point(0,0);
                    // Waits on the story-name sequence, so the overview in case 3 starts only
                    // after it finishes.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(LTAS1, _storyName, LTAS1b), false));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(LTAS2, _storyOverview, LTAS2b), false));

                    break;
                case 4:
                    StateManager.GoToState(PresentTargetWordsState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //PresentTargetWords-a
        [State(PresentTargetWordsState)]
        public void PresentTargetWords()
        {
            // Steps 0 to 16 play the book-opening video and then show two target phrases. Each
            // phrase is spoken, defined (except in Hebrew), and given a reading pause. The last
            // step hands control to the student.
            switch (StateManager.Interaction)
            {
                //SetupLTAS_3
                case 0:
                    LTAS3 = InitializeAudio("LTAS_3", AudioType.Vocal, AudioRequirement.Mandatory, true);
                    LTAS5 = InitializeAudio("LTAS_5", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    // LTAS_5b is optional: it is initialized only when the media set has it for
                    // the student's first language, and stays null otherwise.
                    LTAS5b = MediaSet.Audios.ContainsKey(new AudioLookup("LTAS_5b", Student.L1)) ? InitializeAudio("LTAS_5b", AudioType.Sfx, AudioRequirement.Mandatory, true) : null;
                    // For Hebrew speakers the phrase definitions are neither loaded nor played;
                    // cases 6 and 12 check the same condition.
                    if (Student.L1 != Language.Hebrew)
                    {
                        _phraseDef1 = InitializeAudio("phraseDef1", AudioType.Sfx, AudioRequirement.Mandatory, true);
                        _phraseDef2 = InitializeAudio("phraseDef2", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    }
                    _phraseOneAudio = InitializeAudio("phrase1", AudioType.Styled, AudioRequirement.Mandatory, true);
                    // The handler checks for null because phrase one's audio is created here but
                    // its text only in case 3.
                    _phraseOneAudio.Started += (s, e) =>
                                               {
                                                   if (_phraseOneText != null)
                                                   {
                                                       if (_flashTexts)
                                                       {
                                                           _phraseOneText.StartFlashing();
                                                       }
                                                       else
                                                       {
                                                           _phraseOneText.Highlight();
                                                       }
                                                   }
                                               };

                    _phraseOneAudio.Stopped += (s, e) =>
                                               {
                                                   if (_phraseOneText != null && _phraseOneText.IsFlashing) _phraseOneText.StopFlashing();
                                               };
                    _phraseTwoAudio = InitializeAudio("phrase2", AudioType.Styled, AudioRequirement.Mandatory, true);
                    _phraseTwoAudio.Started += (s, e) =>
                                               {
                                                   if (_phraseTwoText != null)
                                                   {
                                                       if (_flashTexts) _phraseTwoText.StartFlashing();
                                                       else _phraseTwoText.Highlight();
                                                   }
                                               };

                    _phraseTwoAudio.Stopped += (s, e) =>
                                               {
                                                   if (_phraseTwoText != null)
                                                   {
                                                       if (_phraseTwoText.IsFlashing) _phraseTwoText.StopFlashing();
                                                   }
                                               };
                    LTAS6 = InitializeAudio("LTAS_6", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    LTAS8 = InitializeAudio("LTAS_8", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    LTAS9 = InitializeAudio("LTAS_9", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    break;

                case 1:
                    // The video is sized to 800 by 600 at the origin, covering the reading corner.
                    // The opening sound effect starts beside it while the state waits on the video
                    // alone.
                    _bookOpening.Resize(800, 600);
                    _bookOpening.Location = new Point(0,0);
                    StateManager.WaitFor(_bookOpening.Play());
                    AudioManager.PlaySfx(_bookOpeningSfx);
                    break;
                case 2:
                    _readingCornerWBook.Location = new Point(0, 0);
                    // The plain reading corner is replaced by the one showing a book, and the
                    // finished opening video is disposed at the same step.
                    _readingCorner.Dispose();
                    _bookOpening.Dispose();
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(LTAS3), false));
                    break;

                //SetupPhrase-One-
                case 3:
                    // Cases 3 and 9 read _phrases[0] and _phrases[1], so the data set must supply
                    // at least two phrases.
                    GetPhrases();
                    _phraseOneText = InitializeText(_phrases[0], 36);
                    _phraseOneText.SetHighlightColor(255, 0, 255);
                    _phraseOneText.TextAlignment = TextAlignment.Center;
                    _phraseOneText.WordWrap = true;
                    _phraseOneText.Width = 320;
                    _phraseOneText.Height = 200;
                    // Pressing the text replays its audio, restarts the timeout, stops both texts
                    // flashing and clears the Listen highlight. This lets the student hear a
                    // phrase again after case 16 enables the texts.
                    _phraseOneText.Pressed += delegate
                                              {
                                                  AudioManager.Play(_phraseOneAudio, false);
                                                  TimeOutManager.Restart();

                                                  if (_phraseOneText.IsFlashing) _phraseOneText.StopFlashing();
                                                  if (_phraseTwoText != null && _phraseTwoText.IsFlashing) _phraseTwoText.StopFlashing();

                                                  NavBar.Unhighlight(NavBarButton.Listen);
                                              };
                    break;

                //ShowPhraseOne
                case 4:
                    // The registration point sits at the text's vertical middle, so the
                    // 200-pixel-high box is centred on y = 200. Phrase one sits at x = 76 and
                    // phrase two at x = 418.
                    _phraseOneText.RegPoint = new Point(0, _phraseOneText.Height / 2);
                    _phraseOneText.Location = new Point(76, 200);
                    StateManager.WaitFor(AudioManager.Play(_phraseOneAudio, false));
                    break;

                //WaitThreeQuarterTimeoutAfterFinished
                case 5:
                    // Turned on here so that phrase replays during the definitions and reading
                    // pauses make the texts flash.
                    _flashTexts = true;
                    StateManager.WaitFor(Delay(750));
                    break;

                //if we are NOT hebrew, we play the LTAS audio 'The first two words mean ""
                case 6:
                    if (Student.L1 != Language.Hebrew)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_phraseDef1, false));
                    }
                    break;

                //PlayPhraseOne
                case 7:
                    var phraseOneSequence = InitializeAudioSequence(LTAS5, _phraseOneAudio);
                    // The same availability check as in case 0 decides whether LTAS5b is added, so
                    // a null LTAS5b is never put in the sequence.
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("LTAS_5b", Student.L1))) phraseOneSequence.Audios.Add(LTAS5b);
                    StateManager.WaitFor(AudioManager.Play(phraseOneSequence, false));
                    break;

                //WaitFIxedTimeAfterFinish
                case 8:
                    // The pause grows with the phrase's length; see GetDelayForPhrase.
                    StateManager.WaitFor(GetDelayForPhrase(_phrases[0]));
                    break;

                //SetupthephraseTwo
                case 9:
                    _phraseTwoText = InitializeText(_phrases[1], 36);
                    _phraseTwoText.SetHighlightColor(255, 0, 255);
                    _phraseTwoText.TextAlignment = TextAlignment.Center;
                    _phraseTwoText.Width = 320;
                    _phraseTwoText.Height = 200;
                    _phraseTwoText.Pressed += delegate
                                              {
                                                  AudioManager.Play(_phraseTwoAudio, false);
                                                  TimeOutManager.Restart();

                                                  if (_phraseOneText.IsFlashing) _phraseOneText.StopFlashing();
                                                  if (_phraseTwoText.IsFlashing) _phraseTwoText.StopFlashing();

                                                  NavBar.Unhighlight(NavBarButton.Listen);

                                              };
                    break;

                //ShowphraseTwo
                case 10:
                    // Phrase two is placed with the same registration point and y as phrase one,
                    // only farther right.
                    _phraseTwoText.RegPoint = new Point(0, _phraseOneText.Height / 2);
                    _phraseTwoText.Location = new Point(418, 200);
                    StateManager.WaitFor(AudioManager.Play(_phraseTwoAudio, false));
                    break;


                //WaitThreeQuarterAfterFinished
                case 11:
                    StateManager.WaitFor(Delay(750));
                    break;


                //if our language is not hebrew, we say The last two words mean
                case 12:
                    if (Student.L1 != Language.Hebrew)
                    {
                        StateManager.WaitFor(AudioManager.Play(_phraseDef2, false));
                    }
                    break;

                //PlayphraseTwo
                case 13:
                    var phraseTwoSequence = InitializeAudioSequence(LTAS5, _phraseTwoAudio);
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("LTAS_5b", Student.L1))) phraseTwoSequence.Audios.Add(LTAS5b);
                    StateManager.WaitFor(AudioManager.Play(phraseTwoSequence, false));
                    break;

                //WaitFixedTimeAfterFinish
                case 14:
                    StateManager.WaitFor(GetDelayForPhrase(_phrases[1]));
                    break;

                //MoveOnTextPlayer
                case 15:
                    StateManager.WaitFor(AudioManager.Play(LTAS6, false));
                    break;

                //HighlightListenButtonSetup
                case 16:
                    // After this step phrase audio highlights instead of flashing, and both texts,
                    // Listen and Move On become usable. The 15000 passed to EnableUserInput
                    // applies to this state.
                    _flashTexts = false;
                    _phraseOneText.Enable();
                    _phraseTwoText.Enable();
                    NavBar.EnableButton(NavBarButton.Listen, false);
                    NavBar.EnableButton(NavBarButton.MoveOn, false);
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000);

                    // LTAS8 flashes both phrases and LTAS9 highlights Listen while each plays; the
                    // sequence is not waited on, so the state stays at this step for the student
                    // to act.
                    LTAS8.Started += (s, e) =>
                                     {
                                         _phraseTwoText.StartFlashing();
                                         _phraseOneText.StartFlashing();
                                     };
                    LTAS8.Stopped += (s, e) =>
                                     {
                                         if (_phraseTwoText != null) _phraseTwoText.StopFlashing();
                                         if (_phraseOneText != null) _phraseOneText.StopFlashing();
                                     };

                    LTAS9.Started += (s, e) => NavBar.Highlight(NavBarButton.Listen);
                    LTAS9.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.Listen);

                    AudioManager.PlayInstruction(InitializeAudioSequence(LTAS8, LTAS9), false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private WaitEvent GetDelayForPhrase(string phrase)
        {
            // Split() with no arguments splits on whitespace and keeps empty entries. For "big red
            // dog" it gives 3 words and a delay of 1000 + 3 * 500 = 2500 ms. An empty phrase still
            // counts as 1 word, giving 1500 ms.
            var wordCount = phrase.Split().Length;
            return Delay(1000 + wordCount * 500);
        }

        [State(LookForWordsState)]
        public void LookForWords()
        {
            // Reached from CheckIfAnimationOrComprehensionDataSet on a later pass through the
            // book, or after a turn back to the cover from the animation.
            switch (StateManager.Interaction)
            {
                case 0:
                    // The question clip name depends on the counter set in Intro, so a second
                    // round could use a different question.
                    var comprehensionQuestionDataSet = _comprehensionTimesThrough == 1 ? "ComprehensionQuestion" : "ComprehensionQuestion2";
                    LTAS14 = InitializeAudio("LTAS_14", AudioType.Sfx, AudioRequirement.Mandatory, true);
                    LTAS39 = InitializeAudio("LTAS_39", AudioType.Sfx, AudioRequirement.Lesson, true);
                    _comprehensionQuestionAudio = InitializeAudio(comprehensionQuestionDataSet, AudioType.Sfx, AudioRequirement.Mandatory, true);
                    LTAS39b = InitializeAudio("LTAS_39b", AudioType.Sfx, AudioRequirement.Lesson, true);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(LTAS14, LTAS39, _comprehensionQuestionAudio, LTAS39b), false));
                    break;
                case 2:
                    // Clears the animation video and play graphic left over when this state
                    // follows PlayStoryAnimation, and nulls them so the event handlers skip them.
                    if (_animation != null)
                    {
                        _animation.Dispose();
                        _animation = null;
                    }
                    if (_animationPlay != null)
                    {
                        _animationPlay.Dispose();
                        _animationPlay = null;
                    }
                    break;
                case 3:
                    // The second argument is LookForWordsState, whose value 4 is the same
                    // interaction number CheckIfAnimationOrComprehensionDataSet passes. The book
                    // is therefore resumed at SetupFirstPage case 4, which re-reads the current
                    // page without rebuilding the book.
                    StateManager.GoToState(SetupBookState, LookForWordsState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        [State(PlayStoryAnimationState)]
        public void PlayStoryAnimation()
        {
            // Steps 0 to 4 hide the book, play the story animation and then offer a replay button.
            // A press on the graphic or Move On leaves the loop.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The book is only hidden, not disposed; OnMoveOnButton shows it again before
                    // turning to the cover.
                    _book.Visible = false;
                    _animationIntro = InitializeAudio("AnimationIntro", AudioType.Styled, AudioRequirement.Mandatory, true);
                    LTAS44 = InitializeAudio("LTAS_44", AudioType.Styled, AudioRequirement.Mandatory, true);
                    LTAS45 = InitializeAudio("LTAS_45", AudioType.Styled, AudioRequirement.Mandatory, true);
                    _animationPlay = InitializeGraphic("AnimationPlay", null, false, true);
                    _animation = InitializeVideo("Animation");
                    _animationTimesThrough = 0;

                    break;
                case 1:
                    _animation.Location = new Point(0, 0);
                    _animationPlay.Location = new Point(0, 0);
                    _animationPlay.Visible = false;
                    // The play graphic is put at z-index 99 over the video, but it stays hidden
                    // and disabled until the first viewing ends in case 3.
                    _animationPlay.ZIndex = 99;
                    _animationPlay.Disable();
                    // A press interrupts the current prompt and jumps back to interaction 2, which
                    // counts and replays the animation.
                    _animationPlay.Pressed += (s, e) =>
                                              {
                                                  DisableUserInput(true);
                                                  AudioManager.InterruptAudioSequence();
                                                  StateManager.GoToInteraction(2);
                                              };
                    StateManager.WaitFor(AudioManager.Play(_animationIntro, false));
                    break;
                case 2:
                    _animationTimesThrough++;
                    _animationPlay.Visible = false;
                    _animation.Location = new Point(0, 0);
                    StateManager.WaitFor(_animation.Play());
                    break;
                case 3:
                    // Stopping the finished video and showing the enabled play graphic is what
                    // makes the replay possible.
                    _animation.Stop();
                    _animationPlay.Visible = true;
                    _animationPlay.Enable();
                    NavBar.EnableButton(NavBarButton.Listen, false);
                    break;
                case 4:
                    EnableUserInput(15000);
                    // The replay prompt is spoken only after the first viewing. On later viewings
                    // it is only stored as the last instruction, so Listen can still replay it.
                    if (_animationTimesThrough <= 1)
                    {
                        AudioManager.PlayInstruction(new AudioSequence(LTAS44, LTAS45), false);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(new AudioSequence(LTAS44, LTAS45));
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #region Book
        //SetupBook
        [State(SetupBookState)]
        public void SetupFirstPage()
        {
            // Builds the book the first time it runs and rewinds it on later runs. It then
            // downloads the book and decides whether to read or move to comprehension questions.
            // Cases 4 to 6 read the first page and hand over to the student.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clearing the flag here stops the end-of-book timeout prompts while a new
                    // reading is in progress.
                    _finishingBook = false;
                    break;
                case 1:
                    DisableUserInput(true);

                    if (_book == null)
                    {
                        // Touch screens use screen touch instead of page operations. Word and
                        // sentence clicks, the iconic mode toggle and word highlighting are added
                        // in both cases.
                        var bookOperations = IsTouchScreen ? BookOperations.ScreenTouch : BookOperations.Page;
                        bookOperations |= BookOperations.WordClick;
                        bookOperations |= BookOperations.SentenceClick;
                        bookOperations |= BookOperations.IconicModeToggle;
                        bookOperations |= BookOperations.WordHighlight;

                        _book = _bookFactory.Create(_bookNumber, bookOperations, PageVisibilityOptions.OnlyCurrentAndNext, BookSegment.Interactive, displayPageNumbers: true, bookData: BookData, mediaSet: MediaSet, bookType: BookType);
                        // Waits until the book has finished building before case 2 downloads it.
                        StateManager.WaitFor(_book.CreateBook());
                    }
                    else if (_timesBookPlayed > 0)
                    {
                        // On a repeat run the book is turned back to page 0. Interaction -1
                        // matches no case and falls to default, which repeats until the page-turn
                        // handler jumps to case 3.
                        _book.TurnToPage(0);
                        _book.PageTurned += _book_WaitTilPageIsFinishedTurning;
                        StateManager.GoToInteraction(-1);
                    }
                    break;
                case 2:
                    // The book is registered as interruptible with the state manager right after
                    // it is downloaded.
                    _book.Download();
                    StateManager.RegisterInterruptible(_book);
                    break;
                case 3:
                    CheckIfAnimationOrComprehensionDataSet();
                    break;
                case 4:
                    // This one-shot handler moves to ReadPage on the next page turn; it removes
                    // itself when it runs.
                    _book.PageTurned += _book_PageTurned;
                    // The reading-corner texts and intro media are no longer needed once the book
                    // is read, so they are disposed here.
                    CleanUpReadingCorner();
                    StateManager.WaitFor(_book.ReadCurrentPage(AudioHighlightOption.SentenceWordAndNarration));
                    break;
                case 5:
                    // On touch screens the last instruction is the "emptyaudio" clip; elsewhere it
                    // is the turn-page prompt. This is what Listen replays outside ReadPage.
                    if (IsTouchScreen) AudioManager.SetLastInstruction(InitializeAudio(MediaSet, "emptyaudio", AudioType.Vocal, AudioRequirement.Mandatory, true));
                    else AudioManager.SetLastInstruction(_audio["LTAS_turn_page"]);

                    // The turn-page prompt is spoken only on the first reading; on later runs it
                    // is only kept as the last instruction.
                    if (_timesBookPlayed < 1) StateManager.WaitFor(AudioManager.PlayInstruction(_audio["LTAS_turn_page"], false));
                    break;
                case 6:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }
        /// <summary>
        /// Each field is checked for null because stand-alone runs and Hebrew speakers never assign
        /// some of them. Already disposed readingCorner and bookOpening are disposed again here.
        /// </summary>
        private void CleanUpReadingCorner()
        {
            if (_phraseOneText != null) _phraseOneText.Dispose();
            if (_phraseTwoText != null) _phraseTwoText.Dispose();
            if (_readingCorner != null) _readingCorner.Dispose();
            if (_readingCornerWBook != null) _readingCornerWBook.Dispose();
            if (LTAS1 != null) LTAS1.Dispose();
            if (LTAS1b != null) LTAS1b.Dispose();
            if (LTAS2 != null) LTAS2.Dispose();
            if (_storyOverview != null) _storyOverview.Dispose();
            if (LTAS2b != null) LTAS2b.Dispose();
            if (_bookOpening != null) _bookOpening.Dispose();
            if (_bookOpeningSfx != null) _bookOpeningSfx.Dispose();
            if (LTAS3 != null) LTAS3.Dispose();
            if (LTAS5 != null) LTAS5.Dispose();
            if (LTAS5b != null) LTAS5b.Dispose();
            if (_phraseOneAudio != null) _phraseOneAudio.Dispose();
            if (_phraseTwoAudio != null) _phraseTwoAudio.Dispose();
            if (LTAS6 != null) LTAS6.Dispose();
            if (LTAS8 != null) LTAS8.Dispose();
            if (LTAS9 != null) LTAS9.Dispose();
        }

        /// <summary>
        /// One-shot: the handler removes itself, then resumes SetupFirstPage at case 3 once the
        /// turn to page 0 has finished.
        /// </summary>
        private void _book_WaitTilPageIsFinishedTurning(object sender, PageTurnedEventArgs e)
        {
            _book.PageTurned -= _book_WaitTilPageIsFinishedTurning;
            StateManager.GoToInteraction(3);
        }
        #endregion
        #region ReadPage
        [State(ReadPageState)]
        public void ReadPage()
        {
            // Entered at interaction 0 each time the student turns a page, through
            // _book_PageTurned.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    // The turn handler is re-armed only when more pages remain. When CurrentPage
                    // equals PageCount, no further turn re-enters this state.
                    if (_book.CurrentPage != _book.PageCount)
                    {
                        _book.PageTurned += _book_PageTurned;
                    }

                    StateManager.WaitFor(_book.ReadCurrentPage(AudioHighlightOption.SentenceWordAndNarration));
                    break;
                case 1:
                    // Reaching PageCount counts as finishing the book. Otherwise the last
                    // instruction is set exactly as in SetupFirstPage case 5.
                    if (_book.CurrentPage == _book.PageCount)
                    {
                        BookDone();
                    }
                    else
                    {
                        if (IsTouchScreen) AudioManager.SetLastInstruction(InitializeAudio(MediaSet, "emptyaudio", AudioType.Vocal, AudioRequirement.Mandatory, true));
                        else AudioManager.SetLastInstruction(_audio["LTAS_turn_page"]);
                    }
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Builds _moveOnSequence for the end of the book. It must run before BookDone increments
        /// _timesBookPlayed, because the count of 0 is what selects the first-finish audio.
        /// </summary>
        protected virtual void SetUpEndingAudioSequence()
        {
            IAudio endAudio;
            // First finish: "LTAS_move_on" highlights Listen while playing. Later finishes use
            // "LTAS_lets_go", whose highlight is handled in AudioManager_AudioStarted.
            if (_timesBookPlayed < 1)
            {
                endAudio = InitializeAudio("LTAS_move_on", AudioType.Sfx, AudioRequirement.Mandatory, true);

                endAudio.Started += (sender, args) => NavBar.Highlight(NavBarButton.Listen);
                endAudio.Stopped += (sender, args) => NavBar.Unhighlight(NavBarButton.Listen);
            }
            else
            {
                endAudio = InitializeAudio("LTAS_lets_go", AudioType.Sfx, AudioRequirement.Mandatory, true);
            }

            // SetUpPrinting replaces _moveOnSequence, so the extra clips must be appended after
            // this call or they would be lost.
            SetUpPrinting(endAudio);
            if (_timesBookPlayed < 1)
            {
                _moveOnSequence.Audios.Add(InitializeAudio("LTAS_to_hear_again", AudioType.Styled, AudioRequirement.Mandatory, true));
                _moveOnSequence.Audios.Add(InitializeAudio("LTAS_lets_go2", AudioType.Styled, AudioRequirement.Mandatory, true));
            }
        }

        protected virtual void BookDone()
        {
            // The flag and sequence are set before the count rises. With a count of 0 the
            // first-finish sequence is built, the count becomes 1, and Listen is re-enabled
            // because 1 < 2. At the second finish the count becomes 2 and Listen is not enabled.
            _finishingBook = true;
            SetUpEndingAudioSequence();

            _timesBookPlayed++;

            if (_isStandAlone)
            {
                StateManager.GoToState(LetsGoState);
            }
            else
            {
                if (_timesBookPlayed < 2)
                {
                    NavBar.EnableButton(NavBarButton.Listen, false);
                }
                NavBar.EnableButton(NavBarButton.MoveOn, false);
                NavBar.LegacyShow(false);
                // Print is offered only when printing is enabled and the book number lies outside
                // 22 to 26, the animation range.
                if (IsPrintingEnabled && (BookData.BookNumber < 22 || BookData.BookNumber > 26))
                {
                    NavBar.EnableButton(NavBarButton.Print, false);
                    NavBar.LegacyShow(false);
                }
                AudioManager.PlayInstruction(_moveOnSequence, false);
            }
        }

        /// <summary>
        /// One-shot: removes itself so that each page turn causes exactly one transition, then
        /// restarts ReadPage at interaction 0.
        /// </summary>
        private void _book_PageTurned(object sender, PageTurnedEventArgs e)
        {
            _book.PageTurned -= _book_PageTurned;
            StateManager.GoToState(ReadPageState,0);
        }

        #region LetsGoState 
        [State(LetsGoState)]
        public virtual void LetsGo()
        {
            // Reached only in stand-alone mode from BookDone. It asks the student to press LetsGo
            // and sends any collected scores.
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);

                    _letsGo = new AudioSequence(InitializeAudio("LTAS_click", AudioType.Vocal, AudioRequirement.Mandatory, true),
                                                     InitializeAudio("LTAS_lets_go", AudioType.Vocal, AudioRequirement.Mandatory, true),
                                                     InitializeAudio("LTAS_to_go_on", AudioType.Sfx, AudioRequirement.Mandatory, true)
                                                    );
                    // LetsGo is highlighted for the whole sequence, from its start to its stop.
                    _letsGo.Started += (s, e) => NavBar.Highlight(NavBarButton.LetsGo);
                    _letsGo.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.LetsGo);

                    break;

                case 1:
                    AudioManager.PlayInstruction(_letsGo, false);

                    // Scores are sent only when the maps hold entries, so an empty run reports
                    // nothing.
                    if (_masteryScoresData.Any()) SetMasteryScoresData(_masteryScoresData);

                    if (_percentageScoreData.Any()) SetPercentageScoresData(_percentageScoreData);

                    break;

                case 2:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Called at SetupFirstPage case 3 and after a turn back to the cover. Each call moves to
        /// another state.
        /// </summary>
        protected virtual void CheckIfAnimationOrComprehensionDataSet()
        {
            // On the first pass (_timesBookPlayed 0) this always resumes reading at SetupFirstPage
            // case 4. Later passes go to LookForWords when the book number passes either range
            // test. A book from 22 to 26 also passes the comprehension test, since it is above 15.
            if (_timesBookPlayed > 0 && (IsComprehensionDataSet(_bookNumber) || IsAnimationDataSet(_bookNumber)))
            {
                StateManager.GoToState(LookForWordsState);
            }
            else
            {
                StateManager.GoToState(SetupBookState, 4);
            }
        }

        private bool IsComprehensionDataSet(int bookNum)
        {
            // Numbers 11 to 15 return false and all others true. For example, 12 gives false, and
            // 3 and 24 give true.
            return bookNum < 11 || bookNum > 15;
        }

        private bool IsAnimationDataSet(int bookNum)
        {
            // Inclusive range: 22 and 26 both return true, and 21 and 27 return false.
            return bookNum >= 22 && bookNum <= 26;
        }

        /// <summary>Sets up the _moveOnSequence with Print/Close book instructions based on which button the student presses to end the activity.</summary>
        /// <param name="target">A "Nice work!/It's time to go" audio that will be sequenced with the Print/Close book instructions.</param>
        protected virtual void SetUpPrinting(IAudio target)
        {
            // The print prompt is added only for books 11 to 15, the numbers the comprehension
            // test rejects, and only when printing is enabled.
            if ((IsPrintingEnabled && !IsComprehensionDataSet(_bookNumber)))
            {
                // Set up binary instruction about Print or Close Book. It's okay to print now because the student just heard
                // the story (exception sets that go into comprehension and animation activities)
                var printInstruction = InitializeAudio("LTAS_38", AudioType.Vocal, AudioRequirement.Mandatory, true);
                printInstruction.Started += (sender, args) => NavBar.Highlight(NavBarButton.Print);
                printInstruction.Stopped += (sender, args) => NavBar.Unhighlight(NavBarButton.Print);
                // Print prompt, click, the given audio, then the second click prompt. The print
                // prompt highlights the Print button while it plays.
                _moveOnSequence = InitializeAudioSequence(
                    printInstruction,
                    InitializeAudio("LTAS_click", AudioType.Styled, AudioRequirement.Lesson, true),
                    target,
                    InitializeAudio("LTAS_click_b", AudioType.Styled, AudioRequirement.Lesson, true)
                    );
            }
            else
            {
                _moveOnSequence = InitializeAudioSequence(
                    InitializeAudio("LTAS_click", AudioType.Styled, AudioRequirement.Lesson, true),
                    target,
                    InitializeAudio("LTAS_click_b", AudioType.Styled, AudioRequirement.Lesson, true)
                );
            }
        }

        protected virtual void GetPhrases()
        {
            // Get 2 phrases/4 words for standard activity 
            _phrases = BookData.Phrases;
        }
        #region Moveon
        protected virtual void MoveOnForBookState301()
        {
            // For an animation book, Move On while reading goes to PlayStoryAnimation regardless
            // of play count.
            if (IsAnimationDataSet(BookData.BookNumber))
            {
                StateManager.GoToState(PlayStoryAnimationState);
            }
            else
            {
                // After the first finish the book turns back to page 0. FinishTurnToCover then
                // reaches CheckIfAnimationOrComprehensionDataSet with a count of 1, which starts
                // comprehension questions or a re-read.
                if (_timesBookPlayed == 1)
                {
                    // Turn to Cover
                    _book.PageTurned += FinishTurnToCover;
                    _book.TurnToPage(0);
                }
                else if (_timesBookPlayed == 2)
                {
                    // The activity ends (Activity's LetsGo: this class's LetsGo is the LetsGoState
                    // method). With any other play count nothing happens here.
                    base.LetsGo();
                }
            }
        }

        /// <summary>
        /// One-shot: removes itself before choosing the next state, so later turns to the cover do
        /// not trigger it again.
        /// </summary>
        private void FinishTurnToCover(object sender, PageTurnedEventArgs e)
        {
            _book.PageTurned -= FinishTurnToCover;
            CheckIfAnimationOrComprehensionDataSet();
        }

        #endregion

        #region Button handlers
        public override void OnMoveOnButton()
        {
            // Listen, Move On and Print are disabled and all audio is interrupted before any
            // branch, so no prompt from the old state keeps playing.
            NavBar.DisableButton(NavBarButton.Listen);
            NavBar.DisableButton(NavBarButton.MoveOn);
            NavBar.DisableButton(NavBarButton.Print);

            DisableUserInput(true);
            AudioManager.InterruptAllAudio();

            switch (StateManager.State)
            {
                // Before the book exists, Move On skips the rest of the intro or the phrases and
                // goes to building the book.
                case IntroState:
                case PresentTargetWordsState:
                    StateManager.GoToState(SetupBookState);
                    break;

                // Move On leaves the page being read, so the page's turn handler goes with it and
                // a turn back to the cover is answered only by the handler Move On sets.
                case ReadPageState:
                    _book.PageTurned -= _book_PageTurned;
                    MoveOnForBookState301();
                    break;

                case PlayStoryAnimationState:
                    // The animation is disposed and the hidden book is shown again. The turn to
                    // page 0 then goes through FinishTurnToCover, which sends an animation book to
                    // LookForWords because the count is above 0.
                    _book.Visible = true;
                    if(_animation!=null)
                    {
                        _animation.Visible = false;
                        _animation.Dispose();
                        _animation = null;
                    }
                    if (_animationPlay != null)
                    {
                        _animationPlay.Visible = false;
                        _animationPlay.Dispose();
                        _animationPlay = null;
                    }
                    _book.PageTurned += FinishTurnToCover;
                    _book.TurnToPage(0);
                    break;
            }

            // The base handler runs after the activity's own branch, including for states not
            // listed in the switch.
            base.OnMoveOnButton();
        }
        public override void OnListenButton()
        {
            // While reading, Listen re-reads the current page with sentence, word and narration
            // highlighting. Everywhere else it replays the stored last instruction.
            if (_book != null && StateManager.State == ReadPageState)
            {
                StateManager.WaitFor(_book.ReadCurrentPage(AudioHighlightOption.SentenceWordAndNarration));
            }
            else
            {
                AudioManager.ReplayLastInstruction();
            }
        }
        #endregion
        public override void TimedOut(int timedOutTimes)
        {
            // Only ReadPage has special handling; all other states fall through to the base
            // timeout.
            switch (StateManager.State)
            {
                //special timed out actions 
                case ReadPageState:
                    // For the first and second timeout only the activity's prompt runs. From the
                    // third on (timedOutTimes 3 or more) the base handling runs as well.
                    ThisActivityTimeOut();
                    if (timedOutTimes < 3) return;
                    break;

                default:
                    break;
            }

            // default timed out actions 
            base.TimedOut(timedOutTimes);
        }

        /// <summary>
        /// Acts only after the last page has been read. Stand-alone runs highlight LetsGo and play
        /// click plus "let's go". Other runs replay the move-on sequence built in BookDone.
        /// </summary>
        protected virtual void ThisActivityTimeOut()
        {
            if (_finishingBook)
            {
                if (_isStandAlone)
                {
                    NavBar.Highlight(NavBarButton.LetsGo);
                    AudioManager.Play(new AudioSequence(InitializeAudio("LTAS_click", AudioType.Sfx, AudioRequirement.Mandatory, true),
                                                        InitializeAudio("LTAS_lets_go", AudioType.Sfx, AudioRequirement.Mandatory, true)
                                        ), false);
                }
                else
                {
                    AudioManager.PlayInstruction(_moveOnSequence, false);
                }
            }
        }

        public override void TimedIn()
        {
        }



        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Highlights are driven by the started clip's record name. Each case has a matching
            // undo in AudioManager_AudioStopped, and the base handler always runs last.
            switch (e.AudioRecord.Name)
            {
                case "phrase1":
                    if (_phraseOneText != null) _phraseOneText.Highlight();
                    break;
                case "phrase2":
                    if (_phraseTwoText != null) _phraseTwoText.Highlight();
                    break;
                case "LTAS_8":
                    if (_phraseOneText != null) _phraseOneText.StartFlashing();
                    if (_phraseTwoText != null) _phraseTwoText.StartFlashing();
                    break;
                case "LTAS_9":
                    NavBar.Highlight(NavBarButton.Listen);
                    break;
                case "LTAS_turn_page":
                    if (_book != null)
                    {
                        _book.StartBlinkingPageTurnIndicators();
                    }
                    break;
                case "LTAS_44":
                    // The play graphic flashes during the replay prompt; the null check covers
                    // this clip starting after the animation was disposed.
                    if (_animationPlay != null) _animationPlay.StartFlashing();
                    break;
                case "LTAS_45":
                    NavBar.Highlight(NavBarButton.Listen);
                    break;
                case "LTAS_lets_go":
                    NavBar.Highlight(NavBarButton.MoveOn);
                    break;
                case "LTAS_lets_go2":
                    NavBar.Highlight(NavBarButton.MoveOn);
                    break;

            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors AudioManager_AudioStarted, undoing each highlight, flash or indicator blink
            // when its clip stops.
            switch (e.AudioRecord.Name)
            {
                case "phrase1":
                    if (_phraseOneText != null) _phraseOneText.Unhighlight();
                    break;
                case "phrase2":
                    if (_phraseTwoText != null) _phraseTwoText.Unhighlight();
                    break;
                case "LTAS_8":
                    if (_phraseOneText != null) _phraseOneText.StopFlashing();
                    if (_phraseTwoText != null) _phraseTwoText.StopFlashing();
                    break;
                case "LTAS_9":
                    NavBar.Unhighlight(NavBarButton.Listen);
                    break;
                case "LTAS_turn_page":
                    if (_book != null)
                    {
                        _book.StopBlinkingPageTurnIndicators();
                    }
                    break;
                case "LTAS_44":
                    // Also checks IsDisposed, since OnMoveOnButton and LookForWords can dispose
                    // the play graphic while the prompt is still playing.
                    if (_animationPlay != null && !_animationPlay.IsDisposed) _animationPlay.StopFlashing();
                    break;
                case "LTAS_45":
                    NavBar.Unhighlight(NavBarButton.Listen);
                    break;
                case "LTAS_lets_go":
                    NavBar.Unhighlight(NavBarButton.MoveOn);
                    break;
                case "LTAS_lets_go2":
                    NavBar.Unhighlight(NavBarButton.MoveOn);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }
    }
}
