/*
 * Runs a book comprehension quiz as a chain of numbered states that StateManager steps through: a
 * splash screen waits for the book to be created, then each question is shown, optionally read
 * aloud item by item, and submitted. A wrong first answer limits the page buttons to the
 * question's incorrect pages and slides the book in with narrated hints. A wrong second answer
 * reads those pages line by line, or opens a glossary entry for vocabulary questions, and then
 * highlights the correct answer. The question view and book view swap by sliding the background
 * and book sprite together, and shared fields such as the current page, the visible page-button
 * window and the attempt count tie the states, layout helpers and event handlers together.
 * Per-skill scores are saved at the end, and Pre and Mid segments hand off to the book activity
 * for the next segment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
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

namespace SelvoVel.UnderstandWhatIRead
{
    [ProductFeature(Product.Essentials)]
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.GA)]
    public class UnderstandWhatIRead : Activity
    {
        #region Enum
        /// <summary>
        /// Tracks which view is on screen. BookOnFirstFeedback is the book view reached during
        /// first-incorrect feedback; in it, pressing the question page or the stub goes on to
        /// FirstIncorrectReturnState instead of just sliding back.
        /// </summary>
        protected enum BookState
        {
            Question,
            Book,
            BookOnFirstFeedback
        }
        #endregion

        #region States
        /// <summary>
        /// Ids bound to the [State] methods below; GoToState and the State checks in the handlers
        /// compare against these values.
        /// </summary>
        protected const int SplashScreenState = 1;
        protected const int QuestionState = 2;
        protected const int QuestionAnswerAudioState = 3;
        protected const int AnswerState = 4;
        protected const int CorrectState = 5;
        protected const int FirstIncorrectState = 6;
        protected const int FirstIncorrectReturnState = 7;
        protected const int SecondIncorrectIntroState = 8;
        protected const int SecondIncorrectPagesState = 9;
        protected const int SecondIncorrectReturnState = 10;
        protected const int LetsGoState = 11;
        #endregion

        #region Private Constants
        /// <summary>
        /// The question view shifts the background 431 to the left, and the book view slides it
        /// back to the origin. The book sprite moves by the same difference, so both stay aligned.
        /// </summary>
        private readonly Point BOOK_STATE_BG_POS = Point.Origin;
        private readonly Point Q_STATE_BG_POS = new Point(-431, 0);
        private readonly Point TABLET_POS = Point.Origin;
        private readonly Point Q_PAGE_POS = new Point(708, 4);
        private readonly Point Q_STUB_POS = new Point(0, 20);

        private const int ACTIVITY_WIDTH = 800;
        private const int ACTIVITY_HEIGHT = 600;
        private const int NAVBAR_HEIGHT = 66;
        private const int PROGRESS_DOT_GAP = 5;
        private const int STUB_QUESTION_MARGIN = 10;
        /// <summary>
        /// Used as the question's offset on the question page and, doubled, as the amount taken off
        /// the page width when the question is laid out.
        /// </summary>
        private const int QUESTION_MARGIN = 30;
        private const int ANSWER_MARGIN = 15;
        private const int TABLET_SCREEN_WIDTH = 630;
        private const int TABLET_SCREEN_HEIGHT = 485;
        private const int TABLET_TOP_MARGIN = 20;
        private const int STUB_CONTAIER_WIDTH = 625;
        private const int STUB_CONTAIER_HEIGHT = 64;
        private const int PAGE_BUTTON_WIDTH = 47;
        private const int PAGE_BUTTON_HEIGHT = 50;
        private const int PAGE_BUTTON_MARGIN = 4;
        /// <summary>
        /// Horizontal pitch of the page buttons: the 47 button width plus the 4 margin gives 51.
        /// Scrolling moves the button container by this amount per page.
        /// </summary>
        private const int PAGE_BUTTON_X_INCREMENT = 51;
        /// <summary>
        /// Passed to Delay between highlighting the glossary word in the book and opening its
        /// glossary entry during second-incorrect feedback on vocabulary questions.
        /// </summary>
        private const int GLOSSARY_CLICK_DELAY = 1000;
        /// <summary>
        /// Shared by the background slide, the book slide and the stub fade, so all three finish
        /// together.
        /// </summary>
        private const int SLIDE_TIME = 450;

        private const uint QUESTION_FONT_SIZE = 20;
        private const uint ANSWER_FONT_SIZE = 20;
        private const uint STUB_QUESTION_FONT_SIZE = 25;
        private const uint STUB_QUESTION_SMALL_FONT_SIZE = 20;
        private const uint PAGE_NUMBER_FONT_SIZE = 22;
        private const uint COVER_BUTTON_FONT_SIZE = 11;

        private const float BOOK_SCALE = 0.625f;

        private readonly Color _orangeHighlightColor = new Color(236, 104, 0);
        private readonly Color _stubTextColor = new Color(240, 238, 217);
        private readonly Color _pageNumberGrayColor = Colors.LightGray;

        /// <summary>
        /// Key read from the activity-specific settings to choose the segment; ContinueBook also
        /// uses it to tell the next activity which segment to open.
        /// </summary>
        private const string SEGMENT_KEY = "Segment";
        private const string DEFAULT_SEGMENT = "full";
        /// <summary>
        /// Compared with the question data Type. A match sends second-incorrect feedback through
        /// the glossary instead of reading lines.
        /// </summary>
        private const string VOCAB_TYPE = "vocabulary";

        private const FontFamily FONT_FAMILY = FontFamily.LucidaGrande;
        #endregion

        #region Private Members
        private readonly IProgressDotsFactory _progressDotsFactory;
        private readonly IBookFactory _bookFactory;

        // Media

        private IProgressDots _progressDots;

        /// <summary>
        /// Created in SetupInitialMedia. Its content comes from the CreateBook wait event that the
        /// splash screen waits on.
        /// </summary>
        private IBook _book;
        /// <summary>
        /// Stays null until LayoutActivity copies it from the book, and stays null when the book
        /// has no glossary component, which is why every use checks it.
        /// </summary>
        private IGlossaryComponent _glossary;

        /// <summary>
        /// A black rectangle over the whole activity that hides the screen while the book is still
        /// being created; it is disposed once creation ends.
        /// </summary>
        private IRectangleSprite _coverRectangle;
        private IRectangleSprite _pageButtonPanel;
        private IRectangleSprite _pageButtonContainer;
        private IRectangleSprite _stubQuestionContainer;

        private IGraphic _background;
        private IGraphic _navBar;
        private IGraphic _feedbackIcon;
        /// <summary>
        /// Feedback graphic loaded hidden one page ahead during second-incorrect page reading; it
        /// becomes _curFeedbackIllustration on the next step.
        /// </summary>
        private IGraphic _nextFeedbackIllustration;
        private IGraphic _curFeedbackIllustration;

        private IButtonSprite _tablet;
        private IButtonSprite _questionPageBackground;
        private IButtonSprite _submitQuestionButton;
        private IButtonSprite _leftBookPageArrow;
        private IButtonSprite _rightBookPageArrow;
        /// <summary>
        /// One button per book page plus the cover. Index 0 is the cover and index i is page i, so
        /// a button's list index is the page number everywhere below.
        /// </summary>
        private readonly List<IButtonSprite> _bookPageButtons;

        private IAnimation _alexAnimation;
        private IAudio _splashScreenAudio;
        private IAudio _newQuestionAudio;
        private IAudio _questionViewTimeoutAudio;
        private IAudio _bookViewTimeoutAudio;
        private IAudio _glossaryTimeOutAudio;
        private IAudio _checkAnswerAudio;
        private IAudio _readPageAudio;
        private IAudio _firstIncorrectAudio1;
        private IAudio _tryAgainAudio;
        private IAudio _letsRereadAudio;
        private IAudio _secondIncorrectSummaryFeedback;
        private IAudio _clickHereAudio;
        private IAudio _letsGoAudio;
        private IAudio _bookSlideOnSfx;
        private IAudio _bookSlideOffSfx;
        private IAudio _incorrectSfx;
        /// <summary>
        /// -1 stands for the question text; 0 and up are visual answer positions.
        /// StateQuestionAnswerAudio increments it until it reaches the answer count.
        /// </summary>
        private int _qaAudioIndex = -1;

        private AudioSequence _questionIntroAudio;
        private AudioSequence _correctFeedbackAudioSequence;
        private AudioSequence _firstIncorrectBookTimeout;
        private AudioSequence _incorrectFeedback2AudioSequence;
        private AudioSequence _incorrectFeedback3AudioSequence;

        private IText _stubQuestionText;
        /// <summary>
        /// Page number labels, kept parallel to _bookPageButtons so that the same index grays or
        /// ungrays both.
        /// </summary>
        private readonly List<IText> _bookPageNumbers;

        private WaitEvent _createBookWaitEvent;

        // Data
        private BookState _curBookState;

        /// <summary>
        /// Chooses the question list, the audio keys, whether answers are scored and where the
        /// activity goes after the last question.
        /// </summary>
        private readonly BookSegment _bookSegment;
        private readonly string _storyType;
        /// <summary>
        /// Left true except for the Pre segment. When false, every submitted answer is handled as
        /// correct and nothing is recorded.
        /// </summary>
        private readonly Boolean _shouldScore = true;

        /// <summary>
        /// Screen position of the book in question view, taken once the layout is done in the
        /// splash screen.
        /// </summary>
        private Point _bookQPos;
        /// <summary>
        /// Book position in book view: _bookQPos moved right by the background offset difference, 0
        /// - (-431) = 431.
        /// </summary>
        private Point _bookBookPos;

        /// <summary>
        /// Taken from the first question's PageLimit and set once. A negative value means cover
        /// mode, where all pages are enabled; it stays 0 when there are no questions, which leaves
        /// only the cover enabled.
        /// </summary>
        private readonly int _bookPageLimit;
        private readonly int _bookNumber;
        private int _numBookPages;

        private int _curQuestionIndex;
        /// <summary>
        /// Number of submissions for the current question; SetupQuestion resets it to 0. A value of
        /// 1 after a wrong answer leads to first-incorrect feedback, 2 to second-incorrect
        /// feedback, and 3 only comes from the final click on the highlighted answer.
        /// </summary>
        private int _curQuestionAttempts;

        /// <summary>
        /// Index of the page button for the page the activity last turned to; 0 is the cover.
        /// </summary>
        private int _curPage;
        /// <summary>
        /// Position in the current question's IncorrectPages during line-by-line reading. -1 means
        /// no page has been read yet.
        /// </summary>
        private int _curSecondIncorrectPageIndex;
        /// <summary>
        /// Highest button index shown when the page buttons first lay out: 12 for a 630-wide tablet
        /// screen, trimmed to 9 when arrows are needed.
        /// </summary>
        private int _pageButtonsLimit;

        /// <summary>
        /// Page numbers whose buttons are shown, kept as one ascending run; ScrollPageButtons
        /// slides it one page at a time.
        /// </summary>
        private readonly List<int> _curVisiblePageNumbers;

        /// <summary>
        /// Pages the learner may open. UpdatePageArrows uses it to decide whether scrolling could
        /// reveal an enabled page.
        /// </summary>
        private List<int> _curEnabledPageNumbers;

        private readonly bool _useGlossary;
        private readonly bool _shouldUseProgressDots;

        /// <summary>
        /// True when the book has at least as many pages as _pageButtonsLimit. Only then do the
        /// arrow buttons exist.
        /// </summary>
        private bool _canScrollPages;
        /// <summary>
        /// Set by InterruptQaAudio so that re-entering StateQuestionAnswerAudio skips the rest of
        /// the read-aloud; cleared only per question in SetupQuestion.
        /// </summary>
        private bool _shouldInterruptQaAudio;
        /// <summary>
        /// Makes the check-answer prompt play only on the first selection of each attempt; cleared
        /// on every submission.
        /// </summary>
        private bool _hasMadeFirstSelection;

        /// <summary>
        /// Score totals keyed by the question data's Skill string and handed to
        /// SetPercentageScoresData at the end.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _percentageData;
        /// <summary>
        /// Questions for the chosen segment, in the order asked; _curQuestionIndex indexes into it.
        /// </summary>
        private readonly List<UWIRQuestionData> _rawQuestionData;

        private UWIRQuestionData _curQuestionData;
        /// <summary>
        /// Kept until the new question is ready so that the old question stays on the page while
        /// the next intro audio plays.
        /// </summary>
        private UnderstandWhatIReadQuestion _prevQuestion;
        private UnderstandWhatIReadQuestion _curQuestion;
        #endregion

        #region Protected Properties
        /// <summary>
        /// Protected read-only access to internal state. Each property below returns the named
        /// field unchanged.
        /// </summary>
        protected IBook Test_book
        {
            get { return _book; }
        }

        /// <summary>
        /// Reads through the book each time, whereas Test_glossaryComponent returns the copy cached
        /// by LayoutActivity, which is null until layout has run.
        /// </summary>
        protected IGlossaryComponent Test_glossary
        {
            get { return Test_book.GlossaryComponent; }
        }

        protected IGlossaryComponent Test_glossaryComponent
        {
            get { return _glossary; }
        }

        protected UnderstandWhatIReadQuestion Test_curQuestion
        {
            get { return _curQuestion; }
        }

        protected IButtonSprite Test_submitQuestionButton
        {
            get { return _submitQuestionButton; }
        }

        protected List<IButtonSprite> Test_bookPageButtons
        {
            get { return _bookPageButtons; }
        }

        protected IButtonSprite Test_leftBookPageArrow
        {
            get { return _leftBookPageArrow; }
        }

        protected IButtonSprite Test_rightBookPageArrow
        {
            get { return _rightBookPageArrow; }
        }

        protected int Test_numBookPages
        {
            get { return _numBookPages; }
        }

        protected int Test_curQuestionIndex
        {
            get { return _curQuestionIndex; }
        }

        protected int Test_pageButtonsLimit
        {
            get { return _pageButtonsLimit; }
        }

        protected int Test_bookPageLimit
        {
            get { return _bookPageLimit; }
        }

        protected int Test_bookNumber
        {
            get { return _bookNumber; }
        }

        protected List<UWIRQuestionData> Test_rawQuestionData
        {
            get { return _rawQuestionData; }
        }

        protected BookState Test_curBookState
        {
            get { return _curBookState; }
        }

        protected IButtonSprite Test_tablet
        {
            get { return _tablet; }
        }

        protected IButtonSprite Test_questionPageBackground
        {
            get { return _questionPageBackground; }
        }

        protected IRectangleSprite Test_questionRibbon
        {
            get { return _stubQuestionContainer; }
        }

        protected IGraphic Test_background
        {
            get { return _background; }
        }

        #endregion

        #region Construction
        /// <summary>
        /// Order matters here: the glossary flag, book number and segment must be set before
        /// SetupInitialMedia builds the book from them, and the page-button lists and
        /// _pageButtonsLimit must exist before it creates and counts the buttons.
        /// </summary>
        public UnderstandWhatIRead(ActivityDependencies dependencies, IBookFactory bookFactory, IProgressDotsFactory progressDotsFactory) : base(dependencies)
        {
            // Factories
            _progressDotsFactory = progressDotsFactory;
            _bookFactory = bookFactory;

            // Data provider
            var dataProvider = new UnderstandWhatIReadDataProvider(DynamicDataProvider);

            // Dataset for this activity
            var data = dataProvider.GetDatasetData(DataSet);

            // Activity specific data
            string bookSegment = GetActivitySpecific(SEGMENT_KEY, DEFAULT_SEGMENT);
            // Lower-casing lets "PRE", "Pre" and "pre" all match. Any other value, including the
            // default "full", falls to the Full segment.
            bookSegment = bookSegment.ToLower();
            switch (bookSegment)
            {
                case "pre":
                    _bookSegment = BookSegment.Pre;
                    // Pre answers are not scored, and SubmitButtonPressed then treats any choice
                    // as correct.
                    _shouldScore = false;
                    _rawQuestionData = data.PreQuestions;
                    break;
                case "mid":
                    _bookSegment = BookSegment.Mid;
                    _rawQuestionData = data.MidQuestions;
                    break;
                case "end":
                    _bookSegment = BookSegment.End;
                    _rawQuestionData = data.EndQuestions;
                    break;
                default:
                {
                    _bookSegment = BookSegment.Full;
                    // Only the Full segment shows progress dots; UpdateRewards is reached only
                    // when they exist.
                    _shouldUseProgressDots = true;
                    _rawQuestionData = data.Questions;
                    break;
                }
            }

            // Only the first question's PageLimit is read. With an empty list the field keeps its
            // default 0.
            if (_rawQuestionData.Count > 0)
            {
                _bookPageLimit = _rawQuestionData[0].PageLimit;
            }

            _useGlossary = data.UseGlossary;
            _bookNumber = data.BookNum;
            _storyType = data.StoryType;

            // Widget Initialization
            _pageButtonsLimit = (int) ((TABLET_SCREEN_WIDTH - Math.Abs(TABLET_POS.X))/PAGE_BUTTON_X_INCREMENT);
            // The limit computed just above is (630 - 0) / 51, truncated to 12, with the tablet at
            // the origin. SetupInitialMedia compares it with the page count and adds one button
            // per page to these lists, so both must be ready before that call.
            _bookPageButtons = new List<IButtonSprite>();
            _bookPageNumbers = new List<IText>();
            _curVisiblePageNumbers = new List<int>();
            _curEnabledPageNumbers = new List<int>();

            //Setup
            _percentageData = new Dictionary<string, ActivityPercentageData>();
            // Builds the book and the fixed media; CreateBook returns the event that
            // StateSplashScreen waits on before it touches book content.
            SetupInitialMedia();

            // Create Book
            _createBookWaitEvent = _book.CreateBook();

            // Used for Pre/Post Lessons
            RewardManager.SetPurpleBoosterBitChance(0.6f);
        }
        #endregion

        #region States
        /// <summary>
        /// Covers the screen, waits for the book, plays the Full-segment intro animation with
        /// narration, downloads the progress dots, then lays everything out and hands over to the
        /// first question.
        /// </summary>
        [State(SplashScreenState)]
        public void StateSplashScreen()
        {
            switch (StateManager.Interaction)
            {
                // Only media that does not depend on the book is made here; case 1 does not run
                // until the book creation event has ended.
                case 0:
                    // Setup everything that doesn't rely on the book here

                    // Setup cover image
                    _coverRectangle = InitializeRectangleSprite(null);
                    _coverRectangle.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
                    _coverRectangle.Location = Point.Origin;
                    _coverRectangle.SetColor(Colors.Black);

                    // Alex daydream/meaningful reading daydream
                    if (_bookSegment == BookSegment.Full)
                    {
                        _alexAnimation = InitializeAnimation("introAnimation");
                        _splashScreenAudio = InitializeAudio("UWIR_8", AudioType.NARRATION, AudioRequirement.Required);
                    }

                    // Set to wait for book created before transitioning to book state
                    StateManager.WaitFor(_createBookWaitEvent);
                    break;
                // The book is now ready. User page turning is switched off so that pages change
                // only through the page buttons, and the book is parked off screen until layout
                // places it.
                case 1:
                    StateManager.RegisterInterruptible((IInterruptible) _book);
                    _book.UserPageTurnEnabled = false;
                    _book.Location = new Point(-1000, -1000); // Move it out of the way
                    _coverRectangle.Dispose();

                    if (_alexAnimation != null)
                    {
                        _alexAnimation.Loop = true;
                        _alexAnimation.Location = Point.Origin;
                        _alexAnimation.Play(true, -1, -1);

                        // The animation loops until the splash narration finishes and is disposed
                        // in case 3.
                        StateManager.WaitFor(AudioManager.Play(_splashScreenAudio));
                    }
                    break;
                // One dot per question in the segment. Case 3 has to wait for this download before
                // it calls Initialize.
                case 2:
                    if (_shouldUseProgressDots)
                    {
                        _progressDots = _progressDotsFactory.Create(_rawQuestionData.Count, PROGRESS_DOT_GAP);
                        StateManager.WaitFor(_progressDots.Download());
                    }
                    break;
                case 3:
                    if (_shouldUseProgressDots)
                    {
                        _progressDots.Initialize();
                        // Centres the dots in the left half of the activity: with a width of 200
                        // the x is (400 - 200) / 2 = 100.
                        _progressDots.Location = new Point((ACTIVITY_WIDTH/2 - _progressDots.Width)/2.0, 557);
                    }
                    // Needs the finished book, because the page-button layout calls LimitToPages
                    // and TurnToPage on it and the glossary is taken from it.
                    LayoutActivity();

                    Point tabScreenLoc = _tablet.ScreenLocation;
                    _book.Location = new Point(65 + tabScreenLoc.X, 75 + tabScreenLoc.Y);

                    // The question-view position is captured after placement, and the book-view
                    // position is derived from it so the book slides in step with the background.
                    _bookQPos = _book.Location;
                    _bookBookPos = new Point((BOOK_STATE_BG_POS.X - Q_STATE_BG_POS.X) + _bookQPos.X, _bookQPos.Y);

                    if (_alexAnimation != null) _alexAnimation.Dispose();
                    StateManager.GoToState(QuestionState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Prepares and downloads the next question, plays its intro while the previous question is
        /// still shown, then swaps the questions, resets the page buttons and opens input.
        /// </summary>
        [State(QuestionState)]
        public void StateQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Setup current question
                    SetupQuestion();
                    // The first question gets the segment intro; later questions get one shared
                    // narration.
                    _questionIntroAudio = GetQuestionIntroAudio();
                    break;
                case 1:
                    // Wait for current question media to download
                    StateManager.WaitFor(_curQuestion.Download());
                    break;
                // The new question is laid out hidden and off screen so it cannot be seen or
                // pressed while the intro plays.
                case 2:
                    // Run question intro feedback
                    _curQuestion.Visible = false;
                    _curQuestion.Layout();
                    _curQuestion.Location = new Point(-1000, -1000);
                    StateManager.WaitFor(AudioManager.Play(_questionIntroAudio));
                    break;
                // The previous question's handlers are removed before it is disposed so that its
                // events cannot reach this activity any more.
                case 3:
                    // Setup page buttons and sort out layering
                    if (_prevQuestion != null)
                    {
                        _prevQuestion.Visible = false;
                        _prevQuestion.AnswerSelected -= QuestionOnAnswerPressed;
                        _prevQuestion.SpeakerPressed -= InterruptQaAudio;

                        foreach (var answer in _prevQuestion.QuestionAnswers)
                        {
                            answer.SpeakerPressed -= InterruptQaAudio;
                        }

                        _prevQuestion.Dispose();
                    }

                    _curQuestion.Location = new Point(QUESTION_MARGIN, QUESTION_MARGIN);
                    // Undoes any page limits left by feedback on the last question and reselects
                    // _curPage.
                    ResetBookPageButtons();
                    // Page buttons only respond in book view; GoToBookView turns them back on.
                    DisablePageButtonPress();
                    if (_canScrollPages) UpdatePageArrows();
                    _curQuestion.Visible = true;
                    AudioManager.SetLastInstruction(_questionViewTimeoutAudio);
                    break;
                case 4:
                    EnableUserInput();

                    // Questions flagged to play their audio are read aloud first; otherwise the
                    // learner can answer at once.
                    if (_curQuestion.PlaysQaAudio)
                    {
                        StateManager.GoToState(QuestionAnswerAudioState);
                    }
                    else
                    {
                        StateManager.GoToState(AnswerState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads the question and then each answer in on-screen order, highlighting each item while
        /// it plays, by re-entering itself once per item. A speaker or answer press sets
        /// _shouldInterruptQaAudio and re-enters, and case 0 then ends the loop.
        /// </summary>
        [State(QuestionAnswerAudioState)]
        public void StateQuestionAnswerAudio()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // On interrupt every highlight is removed except the one on the answer the
                    // learner picked.
                    if (_shouldInterruptQaAudio)
                    {
                        // Revert selections
                        _curQuestion.QuestionText.Unhighlight();
                        for (int i = 0; i < _curQuestion.QuestionAnswers.Count; i++)
                        {
                            var answer = _curQuestion.QuestionAnswers[i];
                            if (i != _curQuestion.SelectedAnswer) answer.Unhighlight();
                        }

                        StateManager.GoToState(AnswerState);
                    }
                    break;
                case 1:
                    // -1 plays the question text. Otherwise GetAnswerAtVisualIndex maps the
                    // on-screen position to the answer's index in QuestionAnswers, so shuffled
                    // answers are still read top to bottom.
                    if (_qaAudioIndex == -1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_curQuestion.QuestionAudio));
                        _curQuestion.QuestionText.Highlight();
                    }
                    else
                    {
                        // Flash letter
                        int index = _curQuestion.GetAnswerAtVisualIndex(_qaAudioIndex);
                        var answer = _curQuestion.QuestionAnswers[index];
                        StateManager.WaitFor(AudioManager.Play(answer.AnswerAudio));
                        answer.Highlight();
                    }
                    break;
                case 2:
                    if (_qaAudioIndex == -1) _curQuestion.QuestionText.Unhighlight();
                    else
                    {
                        // unflash letter
                        int index = _curQuestion.GetAnswerAtVisualIndex(_qaAudioIndex);
                        _curQuestion.QuestionAnswers[index].Unhighlight();
                    }
                    _qaAudioIndex++;

                    // With 3 answers the index goes -1, 0, 1, 2 over four passes; after the last
                    // pass it becomes 3, which is not below 3, so the loop ends in AnswerState.
                    StateManager.GoToState(_qaAudioIndex < _curQuestionData.Answers.Count ? QuestionAnswerAudioState : AnswerState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Idle state while the learner chooses; the answer, submit, tablet and page handlers drive
        /// the activity from here.
        /// </summary>
        [State(AnswerState)]
        public void StateAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // No instruction here because the user should know what to do
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
                // User input is happening in other delegates registered in here
            }
        }

        /// <summary>
        /// Plays correct feedback in question view, then moves to the next question or ends the
        /// segment.
        /// </summary>
        [State(CorrectState)]
        public void StateCorrect()
        {
            switch (StateManager.Interaction)
            {
                // Feedback is built as one sequence. Non-Pre segments get a correct SFX, plus a
                // reward narration on attempts 1 and 2, while Pre uses a narration chosen by the
                // selected answer. If the book is showing, case 0 waits for the slide back to
                // question view.
                case 0:
                    // Disable user input and init feedback
                    DisableUserInput(true);

                    // Create feedback fragments
                    var audios = new List<IAudio>();

                    if (_bookSegment != BookSegment.Pre)
                    {
                        audios.Add(InitializeAudio("correct" + RandomFactory.Next(1, 3), AudioType.SFX, AudioRequirement.Required));
                        if (_curQuestionAttempts < 3) audios.Add(InitializeAudio("reward" + RandomFactory.Next(1, 9), AudioType.NARRATION, AudioRequirement.Required));
                    }
                    else
                    {
                        // Use pre-recorded content specifically because of the noise generated from the TTS
                        audios.Add(InitializeAudio("summary.PRE." + (_curQuestion.SelectedAnswer + 1), AudioType.NARRATION, AudioRequirement.Required)); // Narrated
                    }

                    // The summary plays only for attempts 1 and 2; on attempt 3 the summary has
                    // already played in StateSecondIncorrectReturn.
                    if (_curQuestionData.Summary != FeedbackType.None && _curQuestionAttempts < 3)
                    {
                        audios.Add(InitializeAudio("summary." + GetQuestionSuffix(), AudioType.NARRATION, AudioRequirement.Required));
                    }

                    // Combine feedback in sequence
                    _correctFeedbackAudioSequence = InitializeAudioSequence(audios.ToArray());

                    // Disable incorrect answers
                    if (_bookSegment != BookSegment.Pre)
                    {
                        // The flag is true for attempts 1 and 2 and false for the forced third
                        // click.
                        _curQuestion.VisualDisableIncorrectAnswers(_curQuestionAttempts < 3);
                    }

                    // Transition to question view
                    if (_curBookState != BookState.Question) StateManager.WaitFor(GoToQuestionView());

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_correctFeedbackAudioSequence));
                    break;

                case 2:
                    // Increment questionIndex and loop back to question state until all questions have been answered
                    _curQuestionIndex++;
                    // After the last question, Pre and Mid hand off to the book activity for the
                    // next segment, while Full and End go to the final LetsGo screen.
                    if (_curQuestionIndex < _rawQuestionData.Count)
                    {
                        StateManager.GoToState(QuestionState);
                    }
                    else
                    {
                        if (_bookSegment == BookSegment.Pre || _bookSegment == BookSegment.Mid)
                        {
                            ContinueBook();
                        }
                        else StateManager.GoToState(LetsGoState);
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// First wrong answer: shows the feedback icon and plays the first feedback, limits the
        /// page buttons to the question's incorrect pages, slides the book in and reads out which
        /// pages to check. The activity then waits in book view until the learner presses the
        /// question page or the stub.
        /// </summary>
        [State(FirstIncorrectState)]
        public void StateFirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Disable user input and set feedback states to initial values
                    DisableUserInput(true);

                    // Setup the sound
                    InitializeIncorrectSfx();

                    // Create feedback elements
                    if (_bookSegment == BookSegment.Full)
                    {
                        // The feedback icon is looked up by the question Type, trimmed and
                        // lower-cased, and is parented to the question page.
                        string type = _curQuestionData.Type.ToLower().Trim();

                        _feedbackIcon = InitializeGraphic(type, _questionPageBackground, false, true);
                    }

                    if (_curQuestionData.Fb1 != FeedbackType.None)
                    {
                        string fbKey;
                        // Exception feedback uses a key built from the raw Type; other kinds are
                        // keyed by the question suffix.
                        if (_curQuestionData.Fb1 == FeedbackType.Exception)
                        {
                            fbKey = "UWIR_5_" + _curQuestionData.Type;
                        }
                        else
                        {
                            fbKey = "incorrectFb1." + GetQuestionSuffix();
                        }

                        // Text feedback is loaded as narration; any other non-None kind is loaded
                        // with the default audio type.
                        _firstIncorrectAudio1 = InitializeAudio(fbKey, // Hard-coded exceptions
                            _curQuestionData.Fb1 == FeedbackType.Text ? AudioType.NARRATION : AudioType.DEFAULT, AudioRequirement.Required);
                    }

                    if (_curQuestionData.Fb2 != FeedbackType.None)
                    {
                        _incorrectFeedback2AudioSequence = GetFeedbackSequence("incorrectFb2.", _curQuestionData.Fb2);
                    }

                    if (_curBookState != BookState.Question) StateManager.WaitFor(GoToQuestionView());

                    break;
                // Places the icon centred at the bottom of the question page, 4 above its lower
                // edge, and then narrows the page buttons to the feedback pages.
                case 1:
                    // Setup feedback count and incorrect pages
                    if (_feedbackIcon != null && !_feedbackIcon.IsDisposed)
                    {
                        _feedbackIcon.Location = new Point((_questionPageBackground.Width - _feedbackIcon.Width)/2, _questionPageBackground.Height - _feedbackIcon.Height - 4);
                    }

                    // Only the incorrect pages stay enabled; the first one is opened and the
                    // button window is scrolled to show the range when it fits.
                    var incPages = _curQuestionData.IncorrectPages;
                    LimitBookPageButtons(incPages.Select(page => page.PageNumber).ToArray());
                    SelectBookPage(incPages.First().PageNumber);
                    ScrollToFeedbackPages();

                    // Each listed phrase is highlighted as whole words in the question text; case
                    // 3 of FirstIncorrectReturn clears them.
                    var highlightPhrases = _curQuestionData.HighlightOnFb;
                    if (highlightPhrases != null)
                    {
                        foreach (string phrase in highlightPhrases)
                        {
                            _curQuestion.QuestionText.HighlightText(phrase, wholeWord: true);
                        }
                    }

                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 2:
                    // Read first section of feedback
                    var pageList = _curQuestionData.IncorrectPages.Select(x => x.PageNumber).Distinct();

                    // The key depends on whether the incorrect pages cover one distinct page or
                    // several; duplicates of the same page count once.
                    var readPageAudiokey = pageList.Count() > 1 ? "UWIR_27" : "UWIR_26";

                    // The handlers are moved from the previous question's instance to the new one
                    // so that each read-page audio has exactly one pair of handlers attached.
                    if (_readPageAudio != null)
                    {
                        _readPageAudio.Started -= ReadPageAudioOnStarted;
                        _readPageAudio.Stopped -= ReadPageAudioOnStopped;
                    }

                    _readPageAudio = InitializeAudio(readPageAudiokey, AudioType.NARRATION, AudioRequirement.Required);
                    _readPageAudio.Started += ReadPageAudioOnStarted;
                    _readPageAudio.Stopped += ReadPageAudioOnStopped;

                    var audios = new IAudio[]
                    {
                        _readPageAudio,
                        _bookViewTimeoutAudio
                    };
                    // Used as the book-view inactivity prompt for this attempt: the page hint
                    // followed by the general book-view prompt.
                    _firstIncorrectBookTimeout = InitializeAudioSequence(audios);

                    if (_curQuestionData.Fb1 != FeedbackType.None)
                    {
                        StateManager.WaitFor(AudioManager.Play(_firstIncorrectAudio1));
                    }

                    break;
                // The first-feedback flag makes a later question-page press go to
                // FirstIncorrectReturnState.
                case 3:
                    StateManager.WaitFor(GoToBookView(true));
                    break;
                // The read-page handlers flash the enabled, visible page buttons while it plays.
                case 4:
                    // Read specified incorrect pages and highlight boxed/line if they exist
                    StateManager.WaitFor(AudioManager.Play(_readPageAudio));

                    AudioManager.SetLastInstruction(_firstIncorrectBookTimeout);
                    break;
                // While the second feedback plays, input is on but the glossary, stub and question
                // page are inert; case 6 restores them.
                case 5:
                    // Read second section of feedback after done with first
                    EnableUserInput();
                    if (_glossary != null) _glossary.DisableGlossary();
                    _stubQuestionText.Disable();
                    _questionPageBackground.Disable();

                    if (_curQuestionData.Fb2 != FeedbackType.None)
                    {
                        StateManager.WaitFor(AudioManager.Play(_incorrectFeedback2AudioSequence));
                    }

                    break;
                case 6:
                    if (_glossary != null) _glossary.EnableGlossary();
                    _stubQuestionText.Enable();
                    _questionPageBackground.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Slides back to question view, stops the page flashing, plays the third feedback, clears
        /// the icon and phrase highlights and opens input for a second try with a short nudge.
        /// </summary>
        [State(FirstIncorrectReturnState)]
        public void StateFirstIncorrectReturn()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Setup final feedback to try the question again
                    _tryAgainAudio = InitializeAudio("UWIR_25", AudioType.NARRATION, AudioRequirement.Required);

                    StateManager.WaitFor(GoToQuestionView());
                    break;
                case 1:
                    // Stop flashing feedback and setup final feedback
                    StopBookPageHighlight();

                    if (_curQuestionData.Fb3 != FeedbackType.None)
                    {
                        _incorrectFeedback3AudioSequence = GetFeedbackSequence("incorrectFb3.", _curQuestionData.Fb3);
                    }
                    break;
                case 2:
                    // Final feedback second section
                    if (_curQuestionData.Fb3 != FeedbackType.None)
                    {
                        StateManager.WaitFor(AudioManager.Play(_incorrectFeedback3AudioSequence));
                    }
                    break;
                case 3:
                    if (_feedbackIcon != null)
                    {
                        _feedbackIcon.Dispose();
                    }
                    _curQuestion.QuestionText.UnHighlightAllText();

                    EnableUserInput();
                    break;
                // The nudge is not waited on, so the state idles here while it plays.
                case 4:
                    // Gentle nudge to try again
                    AudioManager.Play(_tryAgainAudio);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second wrong answer: plays the incorrect SFX and, for non-vocabulary questions, a reread
        /// prompt, then slides the book in. Vocabulary questions highlight the glossary word and
        /// open its entry; other questions go on to line-by-line reading.
        /// </summary>
        [State(SecondIncorrectIntroState)]
        public void StateSecondIncorrectIntro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Prep book scroll
                    InitializeIncorrectSfx();

                    // Loaded once and reused for later questions.
                    _letsRereadAudio = _letsRereadAudio ?? InitializeAudio("UWIR_30", AudioType.NARRATION, AudioRequirement.Required);

                    // The first incorrect page is opened and scrolled into view while the question
                    // view is still showing.
                    ScrollToFeedbackPages();
                    SelectBookPage(_curQuestionData.IncorrectPages.First().PageNumber);

                    if (_curBookState != BookState.Question) StateManager.WaitFor(GoToQuestionView());
                    break;
                case 1:
                    // 0.5f is handed to PlaySfx unchanged; the step waits for the SFX.
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false));
                    break;
                case 2:
                    if (_curQuestionData.Type != VOCAB_TYPE)
                    {
                        StateManager.WaitFor(AudioManager.Play(_letsRereadAudio));
                    }
                    break;
                case 3:
                    StateManager.WaitFor(GoToBookView());
                    break;
                case 4:
                    if (_curQuestionData.Type == VOCAB_TYPE)
                    {
                        _book.HighlightPhrase(_curQuestionData.GlossaryWord, _curPage, _curQuestionData.GlossaryWordBox);
                        StateManager.WaitFor(Delay(GLOSSARY_CLICK_DELAY));
                    }
                    else
                    {
                        // Non-vocabulary questions skip case 5; the glossary path instead ends in
                        // GlossaryOnReadingStopped.
                        StateManager.GoToState(SecondIncorrectPagesState); // Dynamically skip the next state if not appropriate
                    }
                    break;
                case 5:
                    // The highlight is removed before the glossary entry opens. When its reading
                    // stops, GlossaryOnReadingStopped moves on to SecondIncorrectReturnState.
                    if (_curQuestionData.Type == VOCAB_TYPE)
                    {
                        _book.ClearHighlights(_curPage, _curQuestionData.GlossaryWordBox);

                        _book.DisplayGlossaryEntryForWord(_curQuestionData.GlossaryWord);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Walks the question's IncorrectPages one entry per pass: case 0 reads the entry's box and
        /// line on the open page and shows any feedback graphic, case 1 advances and either
        /// re-enters at once or turns the page and lets BookOnPageTurned re-enter. The first pass
        /// starts at -1, reads nothing and only preloads the graphic for entry 0.
        /// </summary>
        [State(SecondIncorrectPagesState)]
        public void StateSecondIncorrectPages()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_curSecondIncorrectPageIndex != -1)
                    {
                        // Read and highlight lines by pages
                        var curPage = _curQuestionData.IncorrectPages.ElementAt(_curSecondIncorrectPageIndex);
                        // The wait lasts for the line reading, so case 1 runs only after the line
                        // has been read.
                        StateManager.WaitFor(_book.ReadLineOnCurrentPage(curPage.Box, curPage.Line, AudioHighlightOption.Sound));

                        // Show corresponding feedback graphic for curPage
                        if (_curFeedbackIllustration != null && !_curFeedbackIllustration.IsDisposed)
                        {
                            // Shown above its parent sprite, 100 z-levels higher, at the origin
                            // with a fixed 500 by 375 size.
                            _curFeedbackIllustration.Resize(500, 375);
                            _curFeedbackIllustration.Location = Point.Origin;
                            _curFeedbackIllustration.ZIndex = _curFeedbackIllustration.ParentSprite.ZIndex + 100;
                            _curFeedbackIllustration.Visible = true;
                        }
                    }

                    // The next entry's graphic is loaded hidden now so that it is ready when that
                    // entry is read.
                    UWIRFeedbackPage nextPage = null;
                    if (_curSecondIncorrectPageIndex + 1 < _curQuestionData.IncorrectPages.Count)
                    {
                        nextPage = _curQuestionData.IncorrectPages.ElementAt(_curSecondIncorrectPageIndex + 1);
                    }

                    // Hidden feedback graphic for next page
                    if (nextPage != null && nextPage.HasFeedbackGraphic)
                    {
                        _nextFeedbackIllustration = InitializeGraphic("graphicFeedback." + GetQuestionSuffix() + "." + nextPage.PageNumber, _book.BookSprite, false, true);
                        _nextFeedbackIllustration.Visible = false;
                    }

                    break;
                case 1:
                    if (_curFeedbackIllustration != null)
                    {
                        _curFeedbackIllustration.Dispose();
                    }
                    // When the next page has no graphic, _nextFeedbackIllustration keeps the one
                    // just disposed; the IsDisposed check in case 0 then skips it.
                    _curFeedbackIllustration = _nextFeedbackIllustration;

                    _curSecondIncorrectPageIndex++;
                    if (_curSecondIncorrectPageIndex < _curQuestionData.IncorrectPages.Count)
                    {
                        // Call book fragment again on next page
                        var nextPageNumber = _curQuestionData.IncorrectPages[_curSecondIncorrectPageIndex].PageNumber;

                        // For IncorrectPages [5, 5, 7] with page 5 open, entry 1 re-enters
                        // directly because no turn happens; entry 2 turns to page 7, and the
                        // PageTurned handler re-enters this state.
                        if (nextPageNumber == _curPage) StateManager.GoToState(SecondIncorrectPagesState);
                        else SelectBookPage(nextPageNumber);

                    }
                    else
                    {
                        StateManager.GoToState(SecondIncorrectReturnState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Slides back to question view, plays the summary feedback, then re-enables all answers,
        /// highlights the correct one and makes pressing it submit it.
        /// </summary>
        [State(SecondIncorrectReturnState)]
        public void StateSecondIncorrectReturn()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Prep return relevant feedback and return to question
                    if (_clickHereAudio == null)
                    {
                        // Created once; its handlers flash the correct answer's text while it
                        // plays and leave it highlighted.
                        _clickHereAudio = InitializeAudio("UWIR_12", AudioType.NARRATION, AudioRequirement.Required);
                        _clickHereAudio.Started += ClickHereAudioOnStarted;
                        _clickHereAudio.Stopped += ClickHereAudioOnStopped;
                    }

                    // Text summaries are loaded as narration, any other kind with the default
                    // type.
                    if (_curQuestionData.Summary != FeedbackType.None)
                    {
                        _secondIncorrectSummaryFeedback = InitializeAudio("summary." + GetQuestionSuffix(), _curQuestionData.Summary == FeedbackType.Text ? AudioType.NARRATION : AudioType.DEFAULT, AudioRequirement.Required);
                    }

                    StateManager.WaitFor(GoToQuestionView());
                    break;
                case 1:
                    if (_curQuestionData.Summary != FeedbackType.None)
                    {
                        StateManager.WaitFor(AudioManager.Play(_secondIncorrectSummaryFeedback));
                    }
                    break;
                case 2:
                    // Reveal correct response and proceed to
                    _curQuestion.VisualDisableIncorrectAnswers(false);
                    _curQuestion.ResetAnswerSelected();
                    var ans = _curQuestion.QuestionAnswers[0];
                    ans.Highlight();
                    // SubmitButtonPressed detaches this handler again when this container is the
                    // sender.
                    ans.AnswerContainer.Pressed += SubmitButtonPressed;
                    AudioManager.PlayInstruction(_clickHereAudio, false);

                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Locks the quiz controls, plays the closing instruction that flashes the nav bar's LetsGo
        /// button, then saves the scores.
        /// </summary>
        [State(LetsGoState)]
        public void StateLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _letsGoAudio = InitializeAudio("UWIR_7", AudioType.NARRATION, AudioRequirement.Required);
                    _letsGoAudio.Started += LetsGoAudioOnStarted;
                    _letsGoAudio.Stopped += LetsGoAudioOnStopped;

                    _curQuestion.EnableInput(false);
                    _submitQuestionButton.Disable();
                    _tablet.Disable();
                    _book.Disable();
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 1:
                    AudioManager.PlayInstruction(_letsGoAudio, false);
                    break;
                case 2:
                    EnableUserInput();
                    SaveActivityData();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Media Setup
        /// <summary>
        /// Creates the background, the tablet and question page, the nav bar, the book, the page
        /// buttons with optional arrows, and the audio used for inactivity prompts. It runs from
        /// the constructor, before the book content exists, so it only sets up sprites and event
        /// wiring.
        /// </summary>
        private void SetupInitialMedia()
        {
            // Blanket background
            _background = InitializeGraphic("deskBackground");

            // Setup Tablet stub on top of book
            _questionPageBackground = InitializeButtonSprite("questionPage", "questionPageHi", "questionPage", _background);
            // The question page and the stub share one handler, which slides back to question view
            // or, during first feedback, moves on to FirstIncorrectReturnState.
            _questionPageBackground.Pressed += QuestionReturnTriggerPressed;
            _questionPageBackground.Enable();

            _tablet = InitializeButtonSprite("tablet", "tablet_hi", "tablet", _background);
            // Pressing the tablet is how the learner opens the book view from the question view.
            _tablet.Pressed += BookBackgroundPressed;
            _tablet.Enable();

            // Setup NavBar
            _navBar = InitializeGraphic("navbarBase");

            // Setup Book
            var operation = (_useGlossary ? BookOperations.Glossary : BookOperations.NoGlossary) | BookOperations.NoLineReading | BookOperations.Highlighting;

            // Only the left and right pages are shown, and the glossary flag comes from the
            // dataset.
            _book = _bookFactory.Create(_bookNumber, operation, PageVisibilityOptions.LeftPage | PageVisibilityOptions.RightPage, _bookSegment, scale: BOOK_SCALE);
            _book.PageTurned += BookOnPageTurned;
            // Read before the buttons are made; it counts pages without the cover, hence one extra
            // button below.
            _numBookPages = _book.PageCount;

            // Setup Submit button
            _submitQuestionButton = InitializeButtonSprite("submitButton", "submitButtonHi", "submitButtonDown", _navBar);
            _submitQuestionButton.Pressed += SubmitButtonPressed;

            // Setup Question Stub question
            _stubQuestionContainer = InitializeRectangleSprite(_tablet);
            // The stub is the question text shown over the book while the book view is active.
            _stubQuestionContainer.Resize(STUB_CONTAIER_WIDTH, STUB_CONTAIER_HEIGHT);
            _stubQuestionText = InitializeText("", _stubQuestionContainer);
            _stubQuestionText.Pressed += QuestionReturnTriggerPressed;
            // The fade handler hides the stub after a fade-out, so that an invisible stub cannot
            // be pressed.
            _stubQuestionText.FadeCompleted += StubQuestionTextOnFadeCompleted;

            // Setup PageButtons and containers
            _pageButtonPanel = InitializeRectangleSprite(_tablet);
            _pageButtonContainer = InitializeRectangleSprite(_pageButtonPanel);

            // Creates _numBookPages + 1 buttons, index 0 being the cover. Each has a hidden gray
            // sprite for when it is grayed out.
            for (int i = 0; i < _numBookPages + 1; i++)
            {
                IButtonSprite curPageButton = InitializeButtonSprite("paginationButton", "paginationButtonHi", "paginationButtonHi", _pageButtonContainer);
                IGraphic grayedButton = InitializeGraphic("paginationButtonGray", curPageButton);
                grayedButton.Location = Point.Origin;
                grayedButton.Visible = false;

                curPageButton.GraySprite = grayedButton;
                curPageButton.PressEnded += BookPageButtonPressed;
                _bookPageButtons.Add(curPageButton);
            }

            // Setup book left/right arrow buttons
            if (_numBookPages >= _pageButtonsLimit)
            {
                // With 12 or more pages, three button slots are given up for the arrows: a limit
                // of 12 becomes 9, so buttons 0 to 9 are shown.
                _canScrollPages = true;
                _pageButtonsLimit -= 3; // Account for arrows

                _leftBookPageArrow = InitializeButtonSprite("leftArrow",
                    "leftArrow", "leftArrowDown",
                    _pageButtonPanel);
                _leftBookPageArrow.PressEnded += LeftBookPageArrowPressed;
                _leftBookPageArrow.Enable();

                _rightBookPageArrow = InitializeButtonSprite("rightArrow",
                    "rightArrow", "rightArrowDown",
                    _pageButtonPanel);
                _rightBookPageArrow.PressEnded += RightBookPageArrowPressed;
                _rightBookPageArrow.Enable();
            }

            // Setup Book Sliding Datas
            _bookSlideOnSfx = InitializeAudio("bookSlideOn", AudioType.SFX, AudioRequirement.Required);
            _bookSlideOffSfx = InitializeAudio("bookSlideOff", AudioType.SFX, AudioRequirement.Required);

            // Setup audio necessary for the inactivity route
            _questionViewTimeoutAudio = InitializeAudio(_bookSegment == BookSegment.Pre ? "UWIR_22" : "UWIR_21", AudioType.NARRATION, AudioRequirement.Required);
            // The Pre segment loads a different question-view prompt and leaves the tablet
            // flashing handlers off.
            if (_bookSegment != BookSegment.Pre)
            {
                _questionViewTimeoutAudio.Started += QuestionViewTimeoutAudioOnStarted;
                _questionViewTimeoutAudio.Stopped += QuestionViewTimeoutAudioOnStopped;
            }

            // Book-view prompt; its handlers flash the question page to point the learner back.
            _bookViewTimeoutAudio = InitializeAudio("UWIR_28", AudioType.NARRATION, AudioRequirement.Required);
            _bookViewTimeoutAudio.Started += BookViewTimeoutAudioOnStarted;
            _bookViewTimeoutAudio.Stopped += BookViewTimeoutAudioOnStopped;

            // Played on the first answer choice of an attempt; its handlers flash the submit
            // button.
            _checkAnswerAudio = InitializeAudio("UWIR_24", AudioType.NARRATION, AudioRequirement.Required);
            _checkAnswerAudio.Started += CheckAnswerAudioOnStarted;
            _checkAnswerAudio.Stopped += CheckAnswerAudioOnStopped;

            if (_useGlossary)
            {
                _glossaryTimeOutAudio = InitializeAudio("UWIR_29", AudioType.NARRATION, AudioRequirement.Required);
                _glossaryTimeOutAudio.Started += GlossaryTimeOutAudioOnStarted;
                _glossaryTimeOutAudio.Stopped += GlossaryTimeOutAudioOnStopped;
            }
        }

        /// <summary>
        /// Places the fixed sprites for question view, hooks the glossary events and lays out the
        /// page buttons. It runs once, after the book has been created.
        /// </summary>
        private void LayoutActivity()
        {
            // Background
            _background.Location = Q_STATE_BG_POS;

            // NavBar
            _navBar.Location = new Point(0, ACTIVITY_HEIGHT - _navBar.Height);
            _submitQuestionButton.Location = new Point((ACTIVITY_WIDTH - _submitQuestionButton.Width) / 2, (_navBar.Height - _submitQuestionButton.Height) / 2);

            // Tablet
            _questionPageBackground.Location = Q_PAGE_POS;
            _tablet.Location = TABLET_POS;

            // The book only takes input in book view; GoToBookView enables it.
            _book.Disable();

            // Stubs
            _stubQuestionContainer.Location = Q_STUB_POS;
            _stubQuestionText.SetColor(_stubTextColor);
            _stubQuestionText.FontFamily = FontFamily.LucidaGrande;
            // The stub starts transparent; SetupQuestion sets its text and GoToBookView fades it
            // in.
            _stubQuestionText.Opacity = 0;

            // Glossary
            _glossary = _book.GlossaryComponent;

            if (_glossary != null)
            {
                _glossary.DisplayCompleted += GlossaryOnDisplayCompleted;
                _glossary.GlossaryCloseButtonPressed += GlossaryOnGlossaryCloseButtonPressEnded;
                _glossary.ReadingStopped += GlossaryOnReadingStopped;
            }

            // PageButtons
            LayoutBookPageButtons();
        }

        /// <summary>
        /// Positions the arrows, page buttons and labels, shows the first window of buttons,
        /// centres the panel in the tablet screen, then enables the allowed pages and opens the
        /// starting one.
        /// </summary>
        private void LayoutBookPageButtons()
        {
            // Align left arrow button, if it's visible
            int xOffset = 0;
            if (_canScrollPages)
            {
                _leftBookPageArrow.Location = Point.Origin;
                // The button container starts to the right of the left arrow, separated by the 4
                // margin.
                xOffset += (int) _leftBookPageArrow.Width + PAGE_BUTTON_MARGIN;
            }

            _pageButtonContainer.Location = new Point(xOffset, 0);

            // Adjust offset for tight packing
            xOffset = 0;

            for (int i = 0; i < _bookPageButtons.Count; i++)
            {
                bool isCover = i == 0;

                var curButton = _bookPageButtons[i];
                // Buttons are packed at x = i * 51, so page 3 sits at 153 inside the container.
                curButton.Location = new Point(xOffset, 0);
                curButton.Enable();

                // Labels are created here, once per button, in the same order as the buttons so
                // that the two lists line up.
                var buttonText = InitializeText(isCover ? "cover" : i.ToString(CultureInfo.InvariantCulture), curButton);
                buttonText.FontSize = isCover ? COVER_BUTTON_FONT_SIZE : PAGE_NUMBER_FONT_SIZE;
                buttonText.SetGrayColor(_pageNumberGrayColor);
                buttonText.Location = new Point((curButton.Width - buttonText.Width)/2, (curButton.Height - buttonText.Height)/2);

                _bookPageNumbers.Add(buttonText);

                xOffset += PAGE_BUTTON_X_INCREMENT;

                // Buttons 0 through _pageButtonsLimit inclusive are visible; with a limit of 9
                // that is ten buttons.
                if (i <= _pageButtonsLimit)
                {
                    _curVisiblePageNumbers.Add(i);
                }
                else
                {
                    curButton.Visible = false;
                }
            }

            // Align right arrow button, if it's needed
            var lastPageButton = _bookPageButtons[_curVisiblePageNumbers.Last()];

            // Right edge of the last visible button in panel coordinates, plus the margin; the
            // right arrow goes there.
            double rightWidth = lastPageButton.Location.X + lastPageButton.Width + _pageButtonContainer.Location.X + PAGE_BUTTON_MARGIN;

            if (_canScrollPages)
            {
                // The right arrow is centred vertically on a button, and the left arrow is given
                // the same y.
                double rightYOffset = _pageButtonContainer.Location.Y +
                                      (lastPageButton.Height - _rightBookPageArrow.Height)/2;
                _rightBookPageArrow.Location = new Point(rightWidth, rightYOffset);
                _leftBookPageArrow.Y = rightYOffset;

                // Width now reaches the end of the right arrow, in panel coordinates.
                rightWidth = _rightBookPageArrow.X + _rightBookPageArrow.Width + _rightBookPageArrow.ParentSprite.X;
            }

            // Place page button panel
            double leftWidth = Math.Abs(TABLET_POS.X);

            // Centres the panel in the 630-wide tablet screen: (630 - left - right) / 2 + left.
            _pageButtonPanel.Location = new Point((TABLET_SCREEN_WIDTH - leftWidth - rightWidth)/2 + leftWidth,
                _tablet.Height - 25 - PAGE_BUTTON_HEIGHT);

            // With limit L, pages 0 to L are enabled and page L opens first; for example, 4
            // enables 0 to 4 and opens 4. Cover mode enables every page and opens the cover.
            int maxBookPage = _bookPageLimit;
            int minBookPage = _bookPageLimit;

            // Cover Mode
            if (_bookPageLimit < 0)
            {
                maxBookPage = _numBookPages;
                minBookPage = 0;
            }

            LimitBookPageButtons(Enumerable.Range(0, maxBookPage + 1).ToArray());
            SelectBookPage(minBookPage);
        }

        /// <summary>
        /// Grays every button outside allowedPages, moves off the current page if it is no longer
        /// allowed, and limits the book to the same pages. An empty array selects the cover.
        /// </summary>
        private void LimitBookPageButtons(int[] allowedPages)
        {
            for (int i = 0; i < _bookPageButtons.Count; i++)
            {
                if (allowedPages.Contains(i)) VisualEnablePageButton(i);
                else VisualDisablePageButton(i);
            }

            // Checked after the buttons are updated, so the fallback page's button is already
            // enabled.
            if (!allowedPages.Contains(_curPage))
            {
                SelectBookPage(allowedPages.Any() ? allowedPages[0] : 0);
            }

            // The book and the buttons receive the same page set; the arrows are then updated from
            // it.
            _book.LimitToPages(allowedPages);
            _curEnabledPageNumbers = allowedPages.ToList();
            UpdatePageArrows();
        }

        /// <summary>
        /// Turns the book to pageNum and moves the highlight to its button, scrolling the button
        /// window when that button is hidden. Page button presses are off while a turn is pending;
        /// BookOnPageTurned turns them back on.
        /// </summary>
        private void SelectBookPage(int pageNum)
        {
            // Unlock current button + unhighlight + scroll
            if (pageNum == _book.CurrentPage)
            {
                // Already on that page, no turn happens and so no PageTurned event arrives;
                // presses are re-enabled here instead.
                EnablePageButtonPress();
                _bookPageButtons[_curPage].Highlight();
            }
            else
            {
                _book.TurnToPage(pageNum);

                // Unpress old book page button
                if (_curPage >= 0)
                {
                    var oldButton = _bookPageButtons[_curPage];
                    oldButton.Unhighlight();
                    // A button that was only shown for flashing outside the window is hidden
                    // again.
                    if (!_curVisiblePageNumbers.Contains(_curPage))
                    {
                        oldButton.Visible = false;
                    }
                }

                // Highlight new book page
                _curPage = pageNum;
                if (!_curVisiblePageNumbers.Contains(_curPage))
                {
                    // Positive means the page lies before the window and negative means after it.
                    // With 0 to 9 visible and page 12 chosen, 0 - 12 is negative, so 9 - 12 = -3
                    // scrolls three steps to show 3 to 12.
                    int pageDist = _curVisiblePageNumbers[0] - _curPage;
                    if (pageDist < 0)
                    {
                        pageDist = _curVisiblePageNumbers.Last() - _curPage;
                    }
                    ScrollPageButtons(pageDist);
                }
                _bookPageButtons[_curPage].Highlight();
            }
        }

        /// <summary>
        /// Slides the visible window one page per step, |pageDist| steps in total. A negative value
        /// reveals higher pages, a positive value lower ones; each step hides the button that
        /// leaves, shows the one that enters and shifts the container by 51 so the run stays in
        /// place.
        /// </summary>
        private void ScrollPageButtons(int pageDist)
        {
            int dirMod = pageDist < 0 ? -1 : 1;

            for (int i = 0; i < Math.Abs(pageDist); i++)
            {
                IButtonSprite curButton;
                if (dirMod == -1)
                {
                    int newIndex = _curVisiblePageNumbers.Last() + 1;
                    // Stops at the last page; the return also skips the arrow update below.
                    if (newIndex > _numBookPages) return;

                    curButton = _bookPageButtons[_curVisiblePageNumbers[0]];

                    _bookPageButtons[newIndex].Visible = true;
                    _curVisiblePageNumbers.RemoveAt(0);
                    _curVisiblePageNumbers.Add(newIndex);
                }
                else
                {
                    int newIndex = _curVisiblePageNumbers.First() - 1;
                    // Stops at the cover.
                    if (newIndex < 0) return;
                    int oldIndex = _curVisiblePageNumbers.Count - 1;

                    curButton = _bookPageButtons[_curVisiblePageNumbers[oldIndex]];

                    _bookPageButtons[newIndex].Visible = true;
                    _curVisiblePageNumbers.RemoveAt(oldIndex);
                    _curVisiblePageNumbers.Insert(0, newIndex);
                }

                curButton.StopFlashing();
                curButton.Visible = false;
                // A negative dirMod moves the container left by 51, bringing the next higher
                // button into the slot the others left.
                _pageButtonContainer.X += dirMod * PAGE_BUTTON_X_INCREMENT;

                // The current page's highlight is refreshed whenever it is within the window after
                // a step.
                if (_curVisiblePageNumbers.Contains(_curPage))
                {
                    _bookPageButtons[_curPage].Unhighlight();
                    _bookPageButtons[_curPage].Highlight();
                }
            }

            UpdatePageArrows();
        }

        /// <summary>
        /// An arrow is active only when scrolling in its direction would reveal an enabled page and
        /// the window does not yet show the end page on that side.
        /// </summary>
        private void UpdatePageArrows()
        {
            if (!_canScrollPages) return;

            int firstVisible = _curVisiblePageNumbers.First();
            int lastVisible = _curVisiblePageNumbers.Last();

            // With 0 to 9 visible and pages 0 to 4 enabled, both arrows are grayed; with pages 11
            // and 12 enabled, only the right one is active.
            bool canScrollLeft = _curEnabledPageNumbers.Any(num => num < firstVisible) &&
                                 !_curVisiblePageNumbers.Contains(0);
            bool canScrollRight = _curEnabledPageNumbers.Any(num => num > lastVisible) &&
                                  !_curVisiblePageNumbers.Contains(_numBookPages);

            if (canScrollRight)
            {
                _rightBookPageArrow.Ungray();
                _rightBookPageArrow.Enable();
            }
            else
            {
                _rightBookPageArrow.Gray();
                _rightBookPageArrow.Disable();
            }

            if (canScrollLeft)
            {
                _leftBookPageArrow.Ungray();
                _leftBookPageArrow.Enable();
            }
            else
            {
                _leftBookPageArrow.Gray();
                _leftBookPageArrow.Disable();
            }
        }

        /// <summary>
        /// Restores the question-view page range (0 to the page limit, or every page in cover mode)
        /// after feedback narrowed it, then reselects the current page.
        /// </summary>
        private void ResetBookPageButtons()
        {
            int limit = _bookPageLimit < 0 ? _numBookPages : _bookPageLimit; // Cover mode
            var enabledPageButtons = new List<int>();
            for (int i = 0; i < _numBookPages + 1; i++)
            {
                // i < limit + 1 enables pages 0 to limit inclusive.
                if (i < limit + 1)
                {
                    VisualEnablePageButton(i);
                    enabledPageButtons.Add(i);
                }
                else VisualDisablePageButton(i);
            }
            _book.LimitToPages(enabledPageButtons.ToArray());
            _curEnabledPageNumbers = enabledPageButtons;
            // Runs SelectBookPage on the current page, so its button is highlighted and presses
            // are on again when no turn is needed.
            SelectBookPage(_curPage);
        }

        /// <summary>
        /// Turns presses on for every button that is not grayed, or off for all. Of the arrows,
        /// only the right one is changed here.
        /// </summary>
        private void EnablePageButtonPress(bool enable = true)
        {
            foreach (var button in _bookPageButtons)
            {
                if (enable && !button.IsGrayed) button.Enable();
                else button.Disable();
            }
            if (enable)
            {
                if (_canScrollPages && !_rightBookPageArrow.IsGrayed) _rightBookPageArrow.Enable();
            }
            else
            {
                if (_canScrollPages) _rightBookPageArrow.Disable();
            }
        }

        private void DisablePageButtonPress()
        {
            EnablePageButtonPress(false);
        }

        /// <summary>
        /// Grays or ungrays a page button and its label together. The Visible value saved first is
        /// restored at the end, so buttons outside the scrolled window stay hidden.
        /// </summary>
        private void VisualEnablePageButton(int page, bool enable = true)
        {
            var pageButton = _bookPageButtons[page];
            var pageButtonText =_bookPageNumbers[page];

            bool invis = pageButton.Visible;
            if (enable)
            {
                pageButton.Enable();
                pageButton.Ungray();
                pageButtonText.Ungray();
            }
            else
            {
                pageButton.Disable();
                pageButton.Gray();
                pageButtonText.Gray();
            }

            pageButton.Visible = invis;
        }

        private void VisualDisablePageButton(int page)
        {
            VisualEnablePageButton(page, false);
        }

        /// <summary>
        /// Stops flashing on every enabled, visible button, hides the ones shown outside the window
        /// only for flashing, and re-highlights the current page.
        /// </summary>
        private void StopBookPageHighlight()
        {
            foreach (var pageButton in _bookPageButtons.Where(pb => pb.IsEnabled && pb.Visible))
            {
                pageButton.StopFlashing();
                if (!_curVisiblePageNumbers.Contains(_bookPageButtons.IndexOf(pageButton)))
                {
                    pageButton.Visible = false;
                }
            }
            if (_curVisiblePageNumbers.Contains(_curPage))
            {
                _bookPageButtons[_curPage].Highlight();
            }
        }

        /// <summary>
        /// Scrolls the button window just enough to show both the first and the last incorrect
        /// pages. Nothing moves when both are already shown or when the range is wider than the
        /// window.
        /// </summary>
        private void ScrollToFeedbackPages()
        {
            var incorrectPages = _curQuestionData.IncorrectPages;
            var firstPage = incorrectPages.First().PageNumber;
            var lastPage = incorrectPages.Last().PageNumber;

            bool hasFirstPage = _curVisiblePageNumbers.Contains(firstPage);
            bool hasLastPage = _curVisiblePageNumbers.Contains(lastPage);

            if (hasFirstPage && hasLastPage) return;

            // The span from first to last must fit: with ten visible buttons, pages 11 to 20 (span
            // 9) fit, and pages 11 to 21 do not.
            bool hasFeedbackRange = (lastPage - firstPage) < _curVisiblePageNumbers.Count;

            if (!hasFeedbackRange) return;

            // With neither end visible, the window's position relative to firstPage decides the
            // direction; otherwise the hidden end decides it.
            bool shouldUseFirstVis = !hasFirstPage && !hasLastPage ? _curVisiblePageNumbers.First() > firstPage : !hasFirstPage;

            int confinedPage = shouldUseFirstVis ? _curVisiblePageNumbers.First() : _curVisiblePageNumbers.Last();
            int distPage = !hasLastPage && !shouldUseFirstVis ? lastPage : firstPage;

            // With 0 to 9 visible and pages 11 and 12, this is 9 - 12 = -3, showing 3 to 12; with
            // 5 to 14 visible and pages 2 and 3, it is 5 - 2 = 3, showing 2 to 11.
            ScrollPageButtons(confinedPage - distPage);
        }

        /// <summary>
        /// Slides back to question view and returns the background move's wait event, or null when
        /// the book view is not showing. It stops the book-view narrations, turns off book input
        /// and picks the inactivity prompt for the question view.
        /// </summary>
        private WaitEvent GoToQuestionView()
        {
            if (_curBookState != BookState.Book && _curBookState != BookState.BookOnFirstFeedback) return null;

            AudioManager.PlaySfx(_bookSlideOffSfx, 0.5f, false);
            if (_bookViewTimeoutAudio.IsPlaying) _bookViewTimeoutAudio.Stop();
            if (_checkAnswerAudio.IsPlaying) _checkAnswerAudio.Stop();
            if (_readPageAudio != null && _readPageAudio.IsPlaying) _readPageAudio.Stop();

            // unhighlight selected pages
            StopBookPageHighlight();

            // Book/Question is no longer interactive
            _curQuestion.EnableInput(true);
            // The stub and the book are switched off in question view; the stub's fade-out then
            // hides it.
            _stubQuestionText.Disable();
            _book.Disable();
            DisablePageButtonPress();

            // Swap states
            var fin = _background.MoveTo(Q_STATE_BG_POS, SLIDE_TIME);
            // Uses SLIDE_TIME like the background, so only the background's event needs waiting
            // on.
            _book.BookSprite.MoveTo(_bookQPos, SLIDE_TIME);
            _stubQuestionText.FadeOut(SLIDE_TIME);

            // Set the book state
            _curBookState = BookState.Question;

            // From attempt 2 on the prompt is the click-here narration; before that it is the
            // timeout prompt with no selection and the check-answer prompt with one.
            var relevantAudio = _curQuestionAttempts >= 2 ? _clickHereAudio :
                                    _curQuestion.SelectedAnswer == -1 ? _questionViewTimeoutAudio : _checkAnswerAudio;
            AudioManager.SetLastInstruction(relevantAudio);

            return fin;
        }

        /// <summary>
        /// Slides the book view in, but only from question view, and returns the background move's
        /// event or null. Question input is switched off and page, stub and book input on; the
        /// inactivity prompt depends on whether this is the first incorrect attempt.
        /// </summary>
        private WaitEvent GoToBookView(bool isFirstFeedback = false)
        {
            if (_curBookState != BookState.Question) return null;

            AudioManager.PlaySfx(_bookSlideOnSfx, 0.5f, false);
            if (_questionViewTimeoutAudio.IsPlaying) _questionViewTimeoutAudio.Stop();

            // Question is no longer interactive
            _curQuestion.EnableInput(false);
            EnablePageButtonPress();
            _stubQuestionText.Enable();
            _book.Enable();

            // Slide onto screen
            var fin = _background.MoveTo(BOOK_STATE_BG_POS, SLIDE_TIME);
            // Slides the book to its book-view position in step with the background.
            _book.BookSprite.MoveTo(_bookBookPos, SLIDE_TIME);
            _stubQuestionText.FadeIn(SLIDE_TIME);
            _stubQuestionText.Visible = true;

            _curBookState = isFirstFeedback ? BookState.BookOnFirstFeedback : BookState.Book;
            // On the first incorrect attempt the prompt also repeats the page hint.
            if (_curQuestionAttempts == 1)
            {
                AudioManager.SetLastInstruction(_firstIncorrectBookTimeout);
            }
            else
            {
                AudioManager.SetLastInstruction(_bookViewTimeoutAudio);
            }
            return fin;
        }

        /// <summary>
        /// Question-specific audio keys end in the segment name in upper case for Pre, Mid and End,
        /// or in the 1-based question number for Full, so question index 2 gives "3".
        /// </summary>
        private string GetQuestionSuffix()
        {
            return _bookSegment != BookSegment.Full ? _bookSegment.ToString().ToUpper() : (_curQuestionIndex + 1).ToString();
        }

        /// <summary>
        /// Builds the audio played before a question is shown. Only the first question gets the
        /// segment intro, followed by the question-view prompt unless the segment is Pre; every
        /// later question gets one shared narration.
        /// </summary>
        private AudioSequence GetQuestionIntroAudio()
        {
            List<IAudio> audios = new List<IAudio>();
            if (_curQuestionIndex == 0)
            {
                string key;
                switch (_bookSegment)
                {
                    case BookSegment.Pre:
                        key = "UWIR_16"; // Summary of story
                        break;
                    case BookSegment.Mid:
                        key = "UWIR_17"; // Settle in
                        break;
                    default:
                        key = "UWIR_1_" + _storyType; // Comprehension intro narration
                        break;
                }

                audios.Add(InitializeAudio(key, AudioType.NARRATION, AudioRequirement.Required));

                if (_bookSegment != BookSegment.Pre) audios.Add(_questionViewTimeoutAudio);
            }
            else
            {
                _newQuestionAudio = _newQuestionAudio ?? InitializeAudio("UWIR_13", AudioType.NARRATION, AudioRequirement.Required); // Lets do another
                audios.Add(_newQuestionAudio);
            }

            return InitializeAudioSequence(audios.ToArray());
        }

        /// <summary>
        /// Loads a fresh incorrect SFX with a random numbered key each time an incorrect state
        /// begins.
        /// </summary>
        private void InitializeIncorrectSfx()
        {
            _incorrectSfx = InitializeAudio("incorrect" + RandomFactory.Next(1, 3), AudioType.SFX, AudioRequirement.Required);
        }

        /// <summary>
        /// Collects numbered feedback parts by key suffix 'a' to 'z' and stops at the first key
        /// missing from the media set for the language, so "incorrectFb2.3a" and "incorrectFb2.3b"
        /// play when "incorrectFb2.3c" is absent. Text feedback is narration in Student.L2; other
        /// kinds are translations in Student.L1.
        /// </summary>
        private AudioSequence GetFeedbackSequence(string fbName, FeedbackType type)
        {
            var audios = new List<IAudio>();
            for (int i = 0; i < 26; i++)
            {
                string key = fbName + GetQuestionSuffix() + (char)(97 + i);

                var aType = type == FeedbackType.Text ? AudioType.NARRATION : AudioType.TRANSLATION;
                var lang = type == FeedbackType.Text ? Student.L2 : Student.L1;
                if (MediaSet.Audios.ContainsKey(new AudioLookup(key, lang)))
                {
                    audios.Add(InitializeAudio(key, aType, AudioRequirement.Required));
                }
                else
                {
                    break;
                }
            }
            return InitializeAudioSequence(audios.ToArray());
        }

        #endregion

        #region GameLogic
        /// <summary>
        /// Builds the media for the question at _curQuestionIndex, wires its events, sets the stub
        /// text and resets the per-question counters. The previous question is kept in
        /// _prevQuestion for StateQuestion to dispose.
        /// </summary>
        private void SetupQuestion()
        {
            _prevQuestion = _curQuestion;
            _curQuestionData = _rawQuestionData[_curQuestionIndex];

            // Generate question media
            _curQuestion = new UnderstandWhatIReadQuestion(
                MediaSet,
                Factory,
                _curQuestionData.Question,
                _curQuestionData.Answers,
                GetQuestionSuffix(),
                (int)(_questionPageBackground.Width - QUESTION_MARGIN * 2),
                ANSWER_MARGIN,
                QUESTION_FONT_SIZE,
                ANSWER_FONT_SIZE,
                FONT_FAMILY,
                _orangeHighlightColor,
                RandomFactory,
                _curQuestionData.PlaysQaAudio,
                _curQuestionData.HasGraphicOrganizer,
                _curQuestionData.ShuffleAnswers,
                _questionPageBackground,
                AudioManager);

            // Answer presses and speaker presses both go to handlers that can cut the read-aloud
            // short.
            _curQuestion.AnswerSelected += QuestionOnAnswerPressed;
            _curQuestion.SpeakerPressed += InterruptQaAudio;

            foreach (var answer in _curQuestion.QuestionAnswers)
            {
                answer.SpeakerPressed += InterruptQaAudio;
            }

            // generate stub vida media
            var questionText = _curQuestionData.StubQuestion;
            // An empty or missing stub question falls back to the full question text.
            if (questionText == null || questionText.Equals("")) questionText = _curQuestionData.Question;

            _stubQuestionText.Opacity = 1;
            _stubQuestionText.SetText(questionText);
            // The text starts at size 25 and drops to 20 when it wraps within the container width
            // less 50.
            _stubQuestionText.FontSize = 25;
            _stubQuestionText.Width = _stubQuestionContainer.Width - 50;

            if (_stubQuestionText.IsWrapped)
            {
                _stubQuestionText.FontSize = 20;
            }
            // Centred a little above the middle: the y is half the container height minus the text
            // height divided by 1.5.
            _stubQuestionText.Location = new Point(STUB_QUESTION_MARGIN, _stubQuestionContainer.Height/2 - _stubQuestionText.Height/1.5);

            _stubQuestionText.Visible = false;
            _stubQuestionText.Opacity = 0;

            // The attempt count, read-aloud index, page-reading index and the two flags start
            // fresh for each question.
            _curQuestionAttempts = 0;
            _qaAudioIndex = -1;
            _curSecondIncorrectPageIndex = -1;
            _hasMadeFirstSelection = false;
            _shouldInterruptQaAudio = false;
            DisablePageButtonPress();
        }

        /// <summary>
        /// Only acts during the read-aloud: it stops all audio and re-enters that state, whose case
        /// 0 sees the flag and moves on to AnswerState.
        /// </summary>
        private void InterruptQaAudio()
        {
            if (StateManager.State == QuestionAnswerAudioState)
            {
                AudioManager.InterruptAllAudio();
                _shouldInterruptQaAudio = true;
                StateManager.GoToState(QuestionAnswerAudioState);
            }
        }

        /// <summary>
        /// Records the current attempt under the question's skill. A skill's entry is created on
        /// its first response; after that NumPossible grows by one on each first attempt.
        /// NumCorrect counts only first-attempt correct answers, while Responses keeps every
        /// attempt.
        /// </summary>
        private void ScoreCurrentSelection()
        {
            // The answer at index 0 is the correct one.
            bool isRight = _curQuestion.SelectedAnswer == 0;
            string skill = _curQuestionData.Skill;

            if (!_percentageData.ContainsKey(skill))
            {
                _percentageData.Add(skill, new ActivityPercentageData());
            }
            // Only increment total on the first attempt
            else if (_curQuestionAttempts == 1)
            {
                _percentageData[skill].NumPossible += 1;
            }

            // For a question answered wrong and then right, two responses are stored with attempt
            // numbers 1 and 2, and NumCorrect does not change.
            _percentageData[skill].Responses.Add(new ActivityQuestionInfo
            {
                Response = (short) _curQuestion.SelectedAnswer,
                QuestionNumber = (short) (_curQuestionIndex + 1),
                AttemptNumber = (short) _curQuestionAttempts
            });

            if (isRight && _curQuestionAttempts == 1)
            {
                _percentageData[skill].NumCorrect += 1;
            }

            if (_shouldUseProgressDots)
            {
                UpdateRewards(isRight);
            }
        }

        /// <summary>
        /// Sets the current question's progress dot and adds a booster bit by attempt: attempt 1
        /// gives Happy and green, attempt 2 OhNo and yellow, later attempts Sad and red. A wrong
        /// attempt only sets Sad, which a later correct answer overwrites.
        /// </summary>
        private void UpdateRewards(bool isCorrect)
        {
            if (isCorrect)
            {
                switch (_curQuestionAttempts)
                {
                    case 1:
                        _progressDots.SetStatus(ProgressStatus.Happy, _curQuestionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        break;
                    case 2:
                        RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                        _progressDots.SetStatus(ProgressStatus.OhNo, _curQuestionIndex);
                        break;
                    default:
                        _progressDots.SetStatus(ProgressStatus.Sad, _curQuestionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        break;
                }
            }
            else
            {
                _progressDots.SetStatus(ProgressStatus.Sad, _curQuestionIndex);
            }
        }
        #endregion

        #region External Actions

        /// <summary>
        /// Cleans up before the base class leaves the activity.
        /// </summary>
        public override void LetsGo()
        {
            CleanUpActivity();
            base.LetsGo();
        }

        /// <summary>
        /// Detaches every handler this class attached and disposes the media it owns. The null
        /// checks cover media that only exist for some segments or that a given run never created.
        /// </summary>
        private void CleanUpActivity()
        {
            // Remove events

            // Purple
            if (_readPageAudio != null)
            {
                _readPageAudio.Started -= ReadPageAudioOnStarted;
                _readPageAudio.Stopped -= ReadPageAudioOnStopped;
                _readPageAudio.Dispose();
            }
            if (_clickHereAudio != null)
            {
                _clickHereAudio.Started -= ClickHereAudioOnStarted;
                _clickHereAudio.Stopped -= ClickHereAudioOnStopped;
                _clickHereAudio.Dispose();
            }
            if (_letsGoAudio != null)
            {
                _letsGoAudio.Started -= LetsGoAudioOnStarted;
                _letsGoAudio.Stopped -= LetsGoAudioOnStopped;
                _letsGoAudio.Dispose();
            }

            _curQuestion.AnswerSelected -= QuestionOnAnswerPressed;
            _curQuestion.SpeakerPressed -= InterruptQaAudio;
            foreach (var answer in _curQuestion.QuestionAnswers)
            {
                answer.SpeakerPressed -= InterruptQaAudio;
            }

            _questionPageBackground.Pressed -= QuestionReturnTriggerPressed;
            _tablet.Pressed -= BookBackgroundPressed;
            _book.PageTurned -= BookOnPageTurned;
            _submitQuestionButton.Pressed -= SubmitButtonPressed;
            _stubQuestionText.Pressed -= QuestionReturnTriggerPressed;
            _stubQuestionText.FadeCompleted -= StubQuestionTextOnFadeCompleted;

            foreach (var button in _bookPageButtons)
            {
                button.PressEnded -= BookPageButtonPressed;
            }

            // Dynamic
            if (_canScrollPages)
            {
                _leftBookPageArrow.PressEnded -= LeftBookPageArrowPressed;
                _rightBookPageArrow.PressEnded -= RightBookPageArrowPressed;
            }
            if (_questionViewTimeoutAudio != null)
            {
                if (_bookSegment != BookSegment.Pre)
                {
                    _questionViewTimeoutAudio.Started -= QuestionViewTimeoutAudioOnStarted;
                    _questionViewTimeoutAudio.Stopped -= QuestionViewTimeoutAudioOnStopped;
                }
                _questionViewTimeoutAudio.Dispose();
            }

            _bookViewTimeoutAudio.Started -= BookViewTimeoutAudioOnStarted;
            _bookViewTimeoutAudio.Stopped -= BookViewTimeoutAudioOnStopped;
            _bookViewTimeoutAudio.Dispose();

            _checkAnswerAudio.Started -= CheckAnswerAudioOnStarted;
            _checkAnswerAudio.Stopped -= CheckAnswerAudioOnStopped;
            _checkAnswerAudio.Dispose();

            if (_glossaryTimeOutAudio != null)
            {
                _glossaryTimeOutAudio.Started -= GlossaryTimeOutAudioOnStarted;
                _glossaryTimeOutAudio.Stopped -= GlossaryTimeOutAudioOnStopped;
                _glossaryTimeOutAudio.Dispose();
            }

            if (_glossary != null)
            {
                _glossary.DisplayCompleted -= GlossaryOnDisplayCompleted;
                _glossary.GlossaryCloseButtonPressed -= GlossaryOnGlossaryCloseButtonPressEnded;
                _glossary.ReadingStopped -= GlossaryOnReadingStopped;
            }

            // Meaningful reading
            if (_splashScreenAudio != null) _splashScreenAudio.Dispose();
            if (_newQuestionAudio != null) _newQuestionAudio.Dispose();
            if (_firstIncorrectAudio1 != null) _firstIncorrectAudio1.Dispose();
            if (_tryAgainAudio != null) _tryAgainAudio.Dispose();
            if (_letsRereadAudio != null) _letsRereadAudio.Dispose();
            if (_secondIncorrectSummaryFeedback != null) _secondIncorrectSummaryFeedback.Dispose();
            if (_incorrectSfx != null) _incorrectSfx.Dispose();

            _bookSlideOffSfx.Dispose();
            _bookSlideOnSfx.Dispose();

            // Remove media
            _book.Dispose();
            if (_progressDots != null) _progressDots.Dispose();

            _curQuestion.Dispose();
            _stubQuestionContainer.Dispose();
            _background.Dispose();
            _navBar.Dispose();
        }

        /// <summary>
        /// Passes the per-skill totals to the base activity.
        /// </summary>
        private void SaveActivityData()
        {
            // extract percentage skills
            SetPercentageScoresData(_percentageData);
        }

        /// <summary>
        /// Ends a Pre or Mid segment by opening the book activity on the same dataset in
        /// ListenToStory mode at the next segment: Pre leads to MID and Mid to END. Mid scores are
        /// saved first; Pre is not scored.
        /// </summary>
        private void ContinueBook()
        {
            if (_bookSegment != BookSegment.Pre) SaveActivityData();
            CleanUpActivity();
            var addtnlParams = new Dictionary<string, string> { { "Mode", "ListenToStory" } };
            switch (_bookSegment)
            {
                case BookSegment.Pre:
                    addtnlParams.Add(SEGMENT_KEY, "MID");
                    break;
                case BookSegment.Mid:
                    addtnlParams.Add(SEGMENT_KEY, "END");
                    break;
            }
            // Go to DecodableBookState with proper segment
            LetsGo("DecodableBooks", DataSet, addtnlParams);
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// The tablet flashes while the question-view prompt plays, pointing the learner to the
        /// book.
        /// </summary>
        private void QuestionViewTimeoutAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Question timeout
            _tablet.StartFlashing();
        }

        private void QuestionViewTimeoutAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _tablet.StopFlashing();
        }

        /// <summary>
        /// The submit button flashes while the check-answer prompt plays.
        /// </summary>
        private void CheckAnswerAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _submitQuestionButton.StartFlashing();
        }

        private void CheckAnswerAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _submitQuestionButton.StopFlashing();
            _submitQuestionButton.Unhighlight();
        }

        /// <summary>
        /// Scrolls the incorrect pages into view and flashes every enabled, visible page button
        /// while the page hint plays.
        /// </summary>
        private void ReadPageAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            ScrollToFeedbackPages();
            foreach (var pageButton in _bookPageButtons.Where(pb => pb.IsEnabled).Where(pageButton => pageButton.Visible))
            {
                pageButton.StartFlashing();
            }
        }

        private void ReadPageAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            StopBookPageHighlight();
        }

        /// <summary>
        /// The question page flashes while the book-view prompt plays.
        /// </summary>
        private void BookViewTimeoutAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _questionPageBackground.StartFlashing();
        }

        private void BookViewTimeoutAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _questionPageBackground.StopFlashing();
        }

        /// <summary>
        /// The glossary's close button flashes while the glossary prompt plays.
        /// </summary>
        private void GlossaryTimeOutAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _glossary.StartFlashingCloseButton();
        }

        private void GlossaryTimeOutAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _glossary.StopFlashingCloseButton();
        }

        /// <summary>
        /// The correct answer's text flashes during the click-here narration and stays highlighted
        /// afterwards.
        /// </summary>
        private void ClickHereAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _curQuestion.QuestionAnswers[0].AnswerText.StartFlashing();
        }

        private void ClickHereAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            var text = _curQuestion.QuestionAnswers[0].AnswerText;
            text.StopFlashing();
            text.Highlight();
        }

        private void LetsGoAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        private void LetsGoAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.StartFlashing(NavBarButton.LetsGo);
        }

        private void InterruptQaAudio(object sender, PressEventArgs args)
        {
            InterruptQaAudio();
        }

        /// <summary>
        /// Cuts any read-aloud short, plays the check-answer prompt once per attempt for the first
        /// two attempts, and enables the submit button.
        /// </summary>
        private void QuestionOnAnswerPressed(object sender, PressEventArgs args)
        {
            InterruptQaAudio();
            if (!_hasMadeFirstSelection && _curQuestionAttempts < 2)
            {
                AudioManager.PlayInstruction(_checkAnswerAudio, false);
                _hasMadeFirstSelection = true;
            }

            _submitQuestionButton.Enable(); // Lazy Enable
        }

        /// <summary>
        /// Scores and routes a submission. It ignores a press with no valid selection, counts the
        /// attempt, records it, then goes to CorrectState for the right answer (or any answer in
        /// Pre) and otherwise grays the chosen answer and goes to first or second incorrect
        /// feedback.
        /// </summary>
        private void SubmitButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.InterruptAllAudio();

            int selectedAnswer = _curQuestion.SelectedAnswer;

            // The selection must be an index within the question's answer list.
            if (selectedAnswer < 0 || selectedAnswer >= _curQuestionData.Answers.Count) return;

            if (_checkAnswerAudio.IsPlaying) _checkAnswerAudio.Stop();
            if (_clickHereAudio != null && _clickHereAudio.IsPlaying) _clickHereAudio.Stop();

            // Only Book View is enabled
            var senderSprite = (ISprite) sender;
            var senderAnswerSprite = _curQuestion.QuestionAnswers[0].AnswerContainer;

            // The press may come from the submit button or from the correct answer's container in
            // StateSecondIncorrectReturn; in the second case the one-time handler is removed.
            if (senderSprite.Equals(senderAnswerSprite))
            {
                senderAnswerSprite.Pressed -= SubmitButtonPressed;
            }

            DisableUserInput(true);
            _submitQuestionButton.Disable();

            _curQuestionAttempts++;
            _hasMadeFirstSelection = false;

            if (_shouldScore) ScoreCurrentSelection();

            // Without scoring, in the Pre segment, every answer takes the correct path.
            if (selectedAnswer == 0 || !_shouldScore) // Correct
            {
                StateManager.GoToState(CorrectState);
            } 
            else
            {
                // Disable chosen answer svida
                _curQuestion.VisualDisableAnswer(selectedAnswer);
                _curQuestion.ResetAnswerSelected();
                // A second wrong attempt goes to the line-by-line feedback.
                StateManager.GoToState(_curQuestionAttempts == 1 ? FirstIncorrectState : SecondIncorrectIntroState);
            }
        }

        /// <summary>
        /// Presses are locked until the page turn completes; the button index is the page number.
        /// </summary>
        private void BookPageButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            var button = (IButtonSprite) sender;
            int pageNum = _bookPageButtons.IndexOf(button);

            if (pageNum >= 0)
            {
                DisablePageButtonPress();
                SelectBookPage(pageNum);
            }
        }

        /// <summary>
        /// The right arrow reveals the next higher page and the left arrow the next lower one.
        /// </summary>
        private void RightBookPageArrowPressed(object sender, PressEventArgs pressEventArgs)
        {
            ScrollPageButtons(-1);
        }

        private void LeftBookPageArrowPressed(object sender, PressEventArgs pressEventArgs)
        {
            ScrollPageButtons(1);
        }

        /// <summary>
        /// Stops any read-aloud first; GoToBookView does nothing unless the question view is
        /// showing.
        /// </summary>
        private void BookBackgroundPressed(object sender, PressEventArgs pressEventArgs)
        {
            InterruptQaAudio();
            GoToBookView();
        }

        /// <summary>
        /// During first feedback this ends the book view with the try-again sequence; otherwise it
        /// only slides back to question view.
        /// </summary>
        private void QuestionReturnTriggerPressed(object sender, PressEventArgs pressEventArgs)
        {
            //Exit First Incorrect Book View onto Try Again Screen
            if (_curBookState == BookState.BookOnFirstFeedback)
            {
                DisableUserInput(true);
                StateManager.GoToState(FirstIncorrectReturnState);
            }
            else
            {
                GoToQuestionView();
            }
        }

        // Only register state progression here
        private void BookOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // Presses were locked when the turn started. During line-by-line reading, finishing
            // the turn re-enters that state to read the next entry.
            EnablePageButtonPress();
            if (StateManager.State == SecondIncorrectPagesState)
            {
                StateManager.GoToState(SecondIncorrectPagesState);
            }
        }

        /// <summary>
        /// Visible only at full opacity, so the stub is hidden after a fade-out and shown after a
        /// fade-in.
        /// </summary>
        private void StubQuestionTextOnFadeCompleted(object sender, EventArgs eventArgs)
        {
            _stubQuestionText.Visible = _stubQuestionText.Opacity >= 1.0;
        }

        /// <summary>
        /// Centres the glossary in the area above the nav bar: a 400 by 300 glossary with a 66-high
        /// nav bar goes to (200, 117). The point is converted into the book sprite's coordinates
        /// because the glossary is placed relative to it.
        /// </summary>
        private void GlossaryOnDisplayCompleted(object sender, EventArgs eventArgs)
        {
            var point = new Point((ACTIVITY_WIDTH - _glossary.Width) / 2, (ACTIVITY_HEIGHT - _navBar.Height - _glossary.Height) / 2);
            _glossary.Location = point - _book.BookSprite.ScreenLocation;

            AudioManager.SetLastInstruction(_glossaryTimeOutAudio);
        }

        /// <summary>
        /// Closing the glossary restores the book-view prompt that fits the attempt.
        /// </summary>
        private void GlossaryOnGlossaryCloseButtonPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_curQuestionAttempts == 1)
            {
                AudioManager.SetLastInstruction(_firstIncorrectBookTimeout);
            }
            else
            {
                AudioManager.SetLastInstruction(_bookViewTimeoutAudio);
            }
        }

        /// <summary>
        /// Reacts only during vocabulary second-incorrect feedback: once the entry has been read,
        /// the glossary closes and the summary and correct answer follow.
        /// </summary>
        private void GlossaryOnReadingStopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (StateManager.State != SecondIncorrectIntroState || !_curQuestionData.Type.Equals(VOCAB_TYPE)) return;

            _glossary.HideGlossary();
            StateManager.GoToState(SecondIncorrectReturnState);
        }
        #endregion
    }
}
