/*
 * Runs a reading-comprehension activity. An article from the dataset sits in a scrolling pane on
 * the left, and questions built from the same dataset appear one at a time on the right, each
 * graded through a submit button. The constructor loads the article strings, question data and
 * base audio. State_Setup then builds the pane and questions, waits for their downloads, lays them
 * out, creates progress dots and plays an intro instruction. SubmitQuestionButtonOnPressed grades
 * each answer, records first-attempt scores per skill and awards booster bits, moving among the
 * Question, Correct, FirstIncorrect, SecondIncorrect and ChangeNumAnswers states. AdvanceQuestion
 * steps through _questions and ends in LetsGoState, where the scores are saved.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;

namespace SelvoVel.NewsbreakComprehension
{
    /// <summary>
    /// Only one question is live at a time: the one in _curQuestion. All other questions stay
    /// parked off-screen and disabled.
    /// </summary>
    [ProductFeature(Product.Plus)]
    [ActivityVisibility(ReleaseLevel.Verified, ReleaseVisibility.InternalOnly)]
    public class NewsbreakComprehension : Activity
    {
        // Constants
        #region Constants

        // States
        protected const int SetupState = 1;
        /// <summary>
        /// State ids go both to the State attributes and to StateManager.GoToState. Each id must be
        /// unique because it selects which State_ method runs.
        /// </summary>
        protected const int QuestionState = 2;
        protected const int CorrectState = 3;
        protected const int FirstIncorrectState = 4;
        protected const int SecondIncorrectState = 5;
        protected const int ChangeNumAnswersState = 6;
        protected const int LetsGoState = 7;

        // Activity Sized
        private const int ACTIVITY_WIDTH = 800;
        /// <summary>
        /// Layout in pixels. The question column starts at pane X + pane width +
        /// QUESTION_COL_MARGIN, so 25 + 410 + 20 = 455, which leaves 800 - 455 - 20 = 325 pixels
        /// for the question width.
        /// </summary>
        private const int ACTIVITY_HEIGHT = 600;
        private const int TOP_MARGIN = 25;
        private const int ARTICLE_BODY_WIDTH = 410;
        private const int QUESTION_COL_MARGIN = 20;

        // Timeout
        private const int DEFAULT_TIMEOUT = 15000;
        /// <summary>
        /// Timeouts are in milliseconds. State_Question opens with the longer one, and
        /// QuestionInputChanged drops back to the shorter one after every answer change.
        /// </summary>
        private const int ANSWER_TIMEOUT = 45000;

        // Layout static values
        private const double LAYOUT_BUFFER = 10;
        /// <summary>
        /// LAYOUT_BUFFER is the gap below the scroll pane for the progress dots and the gap above
        /// the submit button for the feedback icon.
        /// </summary>
        private const double TITLE_FONT_SIZE = 23;
        private const double CAPTION_FONT_SIZE = 12;
        private const double BYLINE_FONT_SIZE = 14;
        private const double ARTICLE_BODY_FONT_SIZE = 14.5;

        //Fonts
        private const FontFamily DEFAULT_FONT = FontFamily.ChalkboardRegular;
        private const FontFamily DEFAULT_FONT_BOLD = FontFamily.ChalkboardBold;

        // Keys
        private const string SUPPORTED_KEY = "Supported"; // This is site specific, unfortunately in the webplayer when we pass in an empty string for siteconfiguration activity_specific it just uses default instead of ignoring it

        // Question types
        private const string MULTIPLE_CORRECT = "multiple correct";
        /// <summary>
        /// SetupQuestion compares these with QuestionType using an exact, case-sensitive switch.
        /// Any other string produces no question at all.
        /// </summary>
        private const string MULTIPLE_CHOICE = "multiple choice";
        private const string SUPPORTING_DETAIL = "supporting detail";
        private const string SUPPORTING_DETAILS = "multiple supporting details";
        private const string SEQUENCE = "sequence";

        // Others
        private const float BONUS_BIT_CHANCE = 0.1f;

        #endregion Constants

        // Factories, Components, and State
        #region Factories, Components, and State

        private readonly IVerticalScrollPaneFactory _scrollPaneFactory;
        /// <summary>
        /// The multiple-correct factory serves both the multiple-choice and the multiple-correct
        /// question kinds. The drag-to-order factory serves only sequence questions.
        /// </summary>
        private readonly IMultipleCorrectFactory _multipleCorrectFactory;
        private readonly IDragToOrderFactory _dragToOrderFactory;
        private readonly IProgressDotsFactory _progressDotsFactory;

        /// <summary>
        /// Created only in Setup interaction 2, so the submit handler depends on setup having
        /// reached that point.
        /// </summary>
        private IProgressDots _progressDots;

        private IVerticalScrollPane _questionScrollPane;
        private readonly Color _scrollBarColor = new Color(204, 204, 204);
        private readonly Color _scrollBarSliderColor = new Color(153, 153, 153);
        private readonly Color _scrollBarSliderPressedColor = new Color(106, 106, 106);
        private readonly Color _questionPaneColor = new Color(250, 250, 250);

        private IButtonSprite _submitQuestionButton;

        private IRectangleSprite _backgroundRectangle;

        private IGraphic _browserHeader;
        private IGraphic _browserHeaderB;
        private IGraphic _upButton;
        private IGraphic _upButtonHi;
        private IGraphic _downButton;
        private IGraphic _downButtonHi;

        /// <summary>
        /// Rebuilt from the current question's skill on every first wrong answer, then hidden again
        /// once the feedback has played.
        /// </summary>
        private IGraphic _questionIcon;

        /// <summary>
        /// The constructor loads Instruct1, 6, 13–17 and correctSFX. Instruct3, 4, 5, 7, 8, 10, 11
        /// and incorrectSFX load on first use through the ?? pattern, so later visits reuse the
        /// same object.
        /// </summary>
        private IAudio _instruct1;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct13;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _feedbackAudio;
        private IAudio _changeNumAnswerAudio;
        private IAudio _chooseAnswerAudio;

        /// <summary>
        /// Sequences are rebuilt as needed. The correct sequence is built once; the
        /// second-incorrect sequence is rebuilt on every visit because its second clip depends on
        /// the question type.
        /// </summary>
        private AudioSequence _secondIncorrectAudioSequence;
        private AudioSequence _correctAudioSequence;

        private IText _titleText;
        private IText _byLineText;
        private IText _publishedDateText;
        private IText _articleBodyText;
        private IText _copyrightText;
        /// <summary>
        /// These strings are set once in the constructor from the dataset and are turned into IText
        /// objects by SetupArticleText.
        /// </summary>
        private readonly string _articleTitle;
        private readonly string _byLine;
        private readonly string _publishedDate;
        private readonly string _articleBody;
        private readonly string _copyright;
        private readonly string _mainIdea;

        /// <summary>
        /// The initializer here is replaced in the constructor by the dataset's own question list.
        /// </summary>
        private readonly List<NbComprehensionQuestionData> _questionDataList = new List<NbComprehensionQuestionData>();
        /// <summary>
        /// Holds only the question data whose type matched in SetupQuestion. _curQuestionIndex and
        /// the progress dots count positions in this list, not in _questionDataList.
        /// </summary>
        private readonly List<NewsbreakComprehensionQuestion> _questions = new List<NewsbreakComprehensionQuestion>();
        private NewsbreakComprehensionQuestion _curQuestion;
        /// <summary>
        /// Top-left corner of the question column, aligned with the top of the scroll pane. Each
        /// question is moved here when it becomes current.
        /// </summary>
        private Point _questionLocation;
        /// <summary>
        /// Starts at 0. It equals _questions.Count once every question is done, and that is the
        /// signal to switch to LetsGoState.
        /// </summary>
        private int _curQuestionIndex;
        /// <summary>
        /// Starts at 0 for the first try, goes up once per wrong submission, and is reset by
        /// AdvanceQuestion. Only a submission made while it is still 0 is scored.
        /// </summary>
        private int _curQuestionAttempts;
        /// <summary>
        /// Re-read from the activity-specific setting on every first attempt. It picks which skill
        /// name keys the score entry.
        /// </summary>
        private bool _useSupportedSkill;
        /// <summary>
        /// Maps a skill or supported-skill name to its first-attempt totals. SaveActivityData hands
        /// this map to the base class.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _percentageData;

        // Accessors for unit test

        protected IButtonSprite Test_submitQuestionButton
        {
            // Read-only hooks that let test subclasses inspect live state. The lists are returned
            // by reference, not copied.
            get { return _submitQuestionButton; }
        }

        protected IVerticalScrollPane Test_questionScrollPane
        {
            get { return _questionScrollPane; }
        }

        protected NewsbreakComprehensionQuestion Test_curQuestion
        {
            get { return _curQuestion; }
        }

        protected List<NbComprehensionQuestionData> Test_questionDataList
        {
            get { return _questionDataList; }
        }

        protected List<NewsbreakComprehensionQuestion> Test_questions
        {
            get { return _questions; }
        }

        protected int Test_curQuestionIndex
        {
            get { return _curQuestionIndex; }
        }

        protected int Test_curQuestionAttempts
        {
            get { return _curQuestionAttempts; } 
        }

        #endregion Factories, Components, and State

        // Activity
        #region Activity

        public NewsbreakComprehension(ActivityDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory, IMultipleCorrectFactory multipleCorrectFactory, IDragToOrderFactory dragToOrderFactory, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            // Factories are stored first because SetupQuestionLayout and State_Setup call them
            // later, not here.
            _scrollPaneFactory = scrollPaneFactory;
            _multipleCorrectFactory = multipleCorrectFactory;
            _dragToOrderFactory = dragToOrderFactory;
            _progressDotsFactory = progressDotsFactory;

            // Initialize data members
            var comprehensionDataProvider = new NewsbreakComprehensionDataProvider(DynamicDataProvider);
            // The question list from the dataset becomes _questionDataList directly, and
            // SetupQuestionLayout turns each entry into a question object.
            var datasetData = comprehensionDataProvider.GetDatasetData(DataSet);
            _articleTitle = datasetData.ArticleTitle;
            _byLine = datasetData.ArticleByline;
            _publishedDate = datasetData.ArticlePublicationDate;
            _articleBody = datasetData.ArticleText;
            _questionDataList = datasetData.Questions;
            _copyright = "Copyright " + DateTime.Now.Year +
                         " Associated Press. All rights reserved. This material may not be published, broadcast, rewritten, or redistributed.";
            _mainIdea = datasetData.MainIdea;
            // Starts empty. SubmitQuestionButtonOnPressed adds a key the first time a skill is
            // graded.
            _percentageData = new Dictionary<string, ActivityPercentageData>();


            // Initialize media
            InitializeAudio();
            InitializeGraphics();

            // Set purple booster bit chance
            RewardManager.SetPurpleBoosterBitChance(BONUS_BIT_CHANCE);
        }

        #endregion Activity

        // States
        #region States

        [State(SetupState)]
        public void State_Setup()
        {
            // Interactions run in order 0 to 4. A WaitFor in one interaction holds back the next
            // one until the awaited downloads or audio finish, and the existing comments depend on
            // that ordering.
            switch (StateManager.Interaction)
            {
                case 0:
                    SetupLayout();
                    SetupQuestionLayout();

                    // Download questions after setting up layout as setup layout modifies the question width which changes the image urls
                    _questions.ForEach(q => StateManager.WaitFor(q.Download()));

                    break;
                case 1:
                    // This needs to be after the questions are downloaded so we have their images which determine the height of the question
                    _questions.ForEach(q => q.Layout());

                    // Index 0 becomes current. It moves from the off-screen parking spot into the
                    // question column, and only this question is enabled.
                    _curQuestion = _questions[_curQuestionIndex];
                    _curQuestion.ContainerSprite.Location = _questionLocation;
                    _curQuestion.EnableQuestion(true);

                    break;
                case 2:
                    // One dot is created per built question, so unmatched question types never get
                    // a dot.
                    _progressDots = _progressDotsFactory.Create(_questions.Count, 5);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 3:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    // Example: with the pane at X 25 and width 410, its center is 230. With dots
                    // 100 wide and an up button 20 wide, X = 230 - 50 - 20 = 160, and Y sits 10
                    // below the bottom of the pane.
                    _progressDots.Location = new Point(_questionScrollPane.X + _questionScrollPane.Width / 2 - _progressDots.Width / 2 - _upButton.Width, _questionScrollPane.Y + _questionScrollPane.Height + LAYOUT_BUFFER); // -upBUtton.width to position progress dots to be in the center relative to the scroll pane. 

                    // The intro instruction plays to the end before interaction 4 switches to
                    // QuestionState.
                    StateManager.WaitFor(AudioManager.Play(_instruct13));
                    break;
                case 4:
                    StateManager.GoToState(QuestionState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionState)]
        public void State_Question()
        {
            // Only interaction 0 does any work. The default branch keeps repeating, so the state
            // idles until the submit handler calls GoToState.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input opens with the 15 s timeout, but the following lines replace it with
                    // 45 s for this first wait.
                    EnableUserInput(DEFAULT_TIMEOUT);
                    SetTimeoutAudio();
                    TimeOutManager.ChangeInterval(ANSWER_TIMEOUT); // Make the first, or current, timeout 45 seconds otherwise input disabled till audio stops playing, if audio is long it breaks state machine
                    TimeOutManager.Restart();

                    // Placed again on every entry, because AdvanceQuestion only swaps _curQuestion
                    // and the new question is still parked at -1000, -1000.
                    _curQuestion.ContainerSprite.Location = _questionLocation;
                    _curQuestion.EnableQuestion(true);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectState)]
        public void State_Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any running instruction is cut off. The submit button is disabled so the
                    // answer cannot be graded twice while the correct sound and Instruct1 play.
                    AudioManager.InterruptAllAudio();
                    _submitQuestionButton.Gray();
                    _submitQuestionButton.Disable();
                    StateManager.WaitFor(AudioManager.Play(_correctAudioSequence));
                    break;
                case 1:
                    // AdvanceQuestion always calls GoToState unless its index guard returns early,
                    // so this state does not normally reach the repeat branch.
                    AdvanceQuestion();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstIncorrectState)]
        public void State_FirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stops current audio, then loads the skill icon and the feedback clip for
                    // this question before anything is played.
                    AudioManager.InterruptAllAudio();
                    SetupFeedbackMedia();

                    // Initialize remaining media
                    _incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSFX", AudioType.Sfx); 
                    _instruct3 = _instruct3 ?? InitializeAudio("Instruct3");
                    break;
                case 1:
                    // The incorrect sound plays at half volume and must finish before the feedback
                    // clip starts.
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_feedbackAudio));
                    // The icon is centered over the activity width. For example, an icon 120 wide
                    // gives X = (800 - 120) / 2 = 340, and its bottom edge sits 10 above the
                    // submit button.
                    _questionIcon.Location = new Point((ACTIVITY_WIDTH - _questionIcon.Width) / 2, _submitQuestionButton.Y - _questionIcon.Height - LAYOUT_BUFFER);
                    break;
                case 3:
                    // Instruct3 is not waited on, so input reopens while it is still playing.
                    AudioManager.Play(_instruct3);
                    _curQuestion.HideIncorrectFeedback();
                    _questionIcon.Visible = false;

                    // With one attempt used, this picks Instruct15 unless the learner's current
                    // selection already has the required count.
                    SetTimeoutAudio();
                    EnableUserInput(DEFAULT_TIMEOUT);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondIncorrectState)]
        public void State_SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    // Rebuilt on every visit: the incorrect sound followed by the "here is
                    // correct" clip that matches the question type.
                    _secondIncorrectAudioSequence = GetSecondIncorrectAudioSequence();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_secondIncorrectAudioSequence));
                    break;
                case 2:
                    // The correct answers are put in place. The learner then submits again, and a
                    // correct grade with attempts at 2 or more lands in the red-bit branch.
                    _curQuestion.ForceCorrectAnswers();
                    _chooseAnswerAudio = GetChooseAnswerAudio();
                    break;
                case 3:
                    // Null for sequence questions, so there is no extra prompt and no wait.
                    if (_chooseAnswerAudio != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_chooseAnswerAudio));
                    }
                    break;
                case 4:
                    EnableUserInput(DEFAULT_TIMEOUT);
                    // Attempts are now 2 or more, so the timeout instruction becomes Instruct17
                    // for sequences and Instruct16 otherwise, unless the answer is already
                    // complete.
                    SetTimeoutAudio();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ChangeNumAnswersState)]
        public void State_ChangeNumAnswers()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // This state never calls GoToState. The question stays enabled and the learner
                    // fixes the count, so the next submit press runs through the handler again.
                    _changeNumAnswerAudio = GetChangeResponseAudio();
                    break;
                case 1:
                    // Played without waiting, and skipped when GetChangeResponseAudio returns
                    // null.
                    if (_changeNumAnswerAudio != null) AudioManager.Play(_changeNumAnswerAudio);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(LetsGoState)]
        public void State_LetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The submit button is shut off for good, because every question has been
                    // answered.
                    _submitQuestionButton.Gray();
                    _submitQuestionButton.Disable();
                    NavBar.EnableButton(NavBarButton.LetsGo);
                    break;
                case 1:
                    // The LetsGo button starts flashing as soon as Instruct6 begins.
                    _instruct6.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    AudioManager.PlayInstruction(_instruct6);
                    break;
                case 2:
                    EnableUserInput(DEFAULT_TIMEOUT);
                    // Scores are saved only here, after the final question.
                    SaveActivityData();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion States

        // Activity setup
        #region Activity setup

        private WaitEvent[] InitializeGraphics()
        {
            // Creates each graphic and collects its download wait event. The array holds one event
            // for each of the six graphics plus one for the submit button.
            _browserHeader = InitializeGraphic("browser_header");
            _browserHeaderB = InitializeGraphic("browser_header_b", _browserHeader);

            // Scroll buttons
            _upButton = InitializeGraphic("up_button");
            _downButton = InitializeGraphic("down_button");
            _upButtonHi = InitializeGraphic("up_button_down", _upButton);
            _downButtonHi = InitializeGraphic("down_button_down", _downButton);

            // Submit Button
            _submitQuestionButton = InitializeButtonSprite("check_button", "check_button_hi", "check_button_down");

            var downloadEvents = new List<WaitEvent>
                {
                    _browserHeader.Download(),
                    _browserHeaderB.Download(),
                    _upButton.Download(),
                    _downButton.Download(),
                    _upButtonHi.Download(),
                    _downButtonHi.Download(), 
                    _submitQuestionButton.Download()
                };

            return downloadEvents.ToArray();
        }

        /// <summary>
        /// This parameterless overload fills the fields. The string overload it calls creates a
        /// single audio object by id.
        /// </summary>
        private void InitializeAudio()
        {
            // Others
            _instruct1 = InitializeAudio("Instruct1");
            _instruct6 = InitializeAudio("Instruct6");
            _instruct13 = InitializeAudio("Instruct13");
            _instruct14 = InitializeAudio("Instruct14");
            _instruct15 = InitializeAudio("Instruct15");
            _instruct16 = InitializeAudio("Instruct16");
            _instruct17 = InitializeAudio("Instruct17");
            _correctSfx = InitializeAudio("correctSFX", AudioType.Sfx);

            // Sequences
            _correctAudioSequence = InitializeAudioSequence(_correctSfx, _instruct1);
        }

        /// <summary>
        /// A white background covers the full 800 x 600 area at z 0. The header is stretched to the
        /// full width at z 100 so it stays above the other sprites.
        /// </summary>
        private void SetupLayout()
        {
            // Background Rectangle
            _backgroundRectangle = InitializeRectangleSprite();
            _backgroundRectangle.Resize(ACTIVITY_WIDTH, ACTIVITY_HEIGHT);
            _backgroundRectangle.Location = Point.Origin;
            _backgroundRectangle.SetColor(Colors.White);
            _backgroundRectangle.ZIndex = 0;

            // Header
            _browserHeader.Resize(ACTIVITY_WIDTH, _browserHeader.Height);
            _browserHeader.Location = Point.Origin;
            _browserHeader.ZIndex = 100;
        }

        /// <summary>
        /// Every text is 410 wide to match the scroll pane. Fonts and sizes come from the
        /// constants, with the title in bold.
        /// </summary>
        private void SetupArticleText()
        {
            // Title Text
            _titleText = InitializeText(_articleTitle);
            _titleText.FontSize = TITLE_FONT_SIZE;
            _titleText.FontFamily = DEFAULT_FONT_BOLD;
            _titleText.Width = ARTICLE_BODY_WIDTH;

            // By Line Text
            _byLineText = InitializeText(_byLine);
            _byLineText.FontSize = BYLINE_FONT_SIZE;
            _byLineText.FontFamily = DEFAULT_FONT;
            _byLineText.Width = ARTICLE_BODY_WIDTH;

            // Published Date Text
            if (!string.IsNullOrEmpty(_publishedDate))
            {
                _publishedDateText = InitializeText(_publishedDate);
                _publishedDateText.FontSize = CAPTION_FONT_SIZE;
                _publishedDateText.FontFamily = DEFAULT_FONT;
                _publishedDateText.Width = ARTICLE_BODY_WIDTH;
            }

            // Article Body Text
            _articleBodyText = InitializeText(_articleBody);
            _articleBodyText.FontSize = ARTICLE_BODY_FONT_SIZE;
            _articleBodyText.Width = ARTICLE_BODY_WIDTH;
            _articleBodyText.FontFamily = DEFAULT_FONT;

            // Copyright Text
            _copyrightText = InitializeText(_copyright);
            _copyrightText.FontSize = CAPTION_FONT_SIZE;
            _copyrightText.Width = ARTICLE_BODY_WIDTH;
            _copyrightText.FontFamily = DEFAULT_FONT;
        }

        /// <summary>
        /// Wires press-down and release so each scroll button swaps to its highlight sprite while
        /// it is held.
        /// </summary>
        private void SetupScrollButtons()
        {
            // Scroll Buttons
            _upButton.PressBegan += (sender, args) => _upButton.Highlight();
            _upButton.PressEnded += (sender, args) => _upButton.Unhighlight();
            _downButton.PressBegan += (sender, args) => _downButton.Highlight();
            _downButton.PressEnded += (sender, args) => _downButton.Unhighlight();

            _upButtonHi.Location = Point.Origin;
            _downButtonHi.Location = Point.Origin;
            _upButton.HighlightSprite = _upButtonHi;
            _downButton.HighlightSprite = _downButtonHi;
        }

        private void SetupQuestionLayout()
        {
            // The scroll buttons are wired before the pane factory receives them.
            SetupScrollButtons();

            // Height example: with a header 70 high, 600 - 70 - 50 - 30 = 450.
            _questionScrollPane = _scrollPaneFactory.Create(
                ARTICLE_BODY_WIDTH, // Width
                ACTIVITY_HEIGHT - _browserHeader.Height - TOP_MARGIN * 2 - 30, // Height
                _upButton, // Up button
                _downButton); // Down button
            _questionScrollPane.Location = new Point(TOP_MARGIN, _browserHeader.Height + 30); // instead of the 10 pixels in the LAYOUT_BUFFER constant to make it more readable

            _questionScrollPane.PaneBackgroundColor = _questionPaneColor;
            _questionScrollPane.ScrollBarColor = _scrollBarColor;
            _questionScrollPane.SetSliderColor(_scrollBarSliderColor);
            _questionScrollPane.SetSliderPressedColor(_scrollBarSliderPressedColor);
            _questionScrollPane.SetSliderWidthOffset(4);
            // Drag scrolling is turned on only on touch screens. Everywhere else the pane scrolls
            // through its buttons and slider.
            _questionScrollPane.TouchScrollEnabled = IsTouchScreen;

            SetupArticleText();
            _questionScrollPane.AddItem(_titleText);
            _questionScrollPane.AddItem(_byLineText);
            if (_publishedDateText != null) _questionScrollPane.AddItem(_publishedDateText);
            _questionScrollPane.AddItem(_articleBodyText, 0, ARTICLE_BODY_FONT_SIZE); // Second parameter is x gap, third is y gap.  The second value is in the case the activity changed languages and the font size of the article body changed
            _questionScrollPane.AddItem(_copyrightText, 0, ARTICLE_BODY_FONT_SIZE);

            // Micro layout for the question state
            var questionX = _questionScrollPane.X + _questionScrollPane.Width + QUESTION_COL_MARGIN;
            var questionWidth = ACTIVITY_WIDTH - questionX - QUESTION_COL_MARGIN;

            // Initialize Questions
            foreach (var questionData in _questionDataList)
            {
                // The width is cast to uint. With these constants it is positive, for example 325
                // when the pane is 410 wide.
                SetupQuestion(questionData, (uint) questionWidth);
            }

            // Submit button, purposefully setting up questions before submit button so the submit button is on top of the questions.  We wanted part of the question to be cut off per design, anchored to the bottom
            _submitQuestionButton.ZIndex = _questionScrollPane.ZIndex + 1;
            // The button is anchored to the bottom: Y = 600 - button height - 25.
            _submitQuestionButton.Location = new Point(questionX, ACTIVITY_HEIGHT - _submitQuestionButton.Height - TOP_MARGIN);

            // Question location
            _questionLocation = new Point(questionX, _questionScrollPane.Y);

            // The button starts grayed and is ungrayed and enabled only when QuestionInputChanged
            // sees a selection with the exact required count.
            _submitQuestionButton.Gray();
            _submitQuestionButton.PressEnded += SubmitQuestionButtonOnPressed;

            // These handlers are attached once. Whenever Instruct14 plays, as the timeout prompt
            // for a complete answer, the submit button flashes for as long as it runs.
            _instruct14.Started += Instruct14OnStarted;
            _instruct14.Stopped += Instruct14OnStopped;
        }

        private void SetupQuestion(NbComprehensionQuestionData questionData, uint questionWidth)
        {
            var questionType = questionData.QuestionType;
            NewsbreakComprehensionQuestion question = null;

            switch (questionType)
            {
                case MULTIPLE_CORRECT:
                    // The two supporting-detail types reuse the multiple-choice and
                    // multiple-correct classes and pass _mainIdea as an extra argument.
                    question = new NBC_MultipleCorrect(questionData, MediaSet, Factory, questionWidth, _multipleCorrectFactory);
                    break;
                case MULTIPLE_CHOICE:
                    question = new NBC_MultipleChoice(questionData, MediaSet, Factory, questionWidth, _multipleCorrectFactory);
                    break;
                case SUPPORTING_DETAIL:
                    // Multiple Choice with Prompting
                    question = new NBC_MultipleChoice(questionData, MediaSet, Factory, questionWidth, _multipleCorrectFactory, _mainIdea);
                    break;
                case SUPPORTING_DETAILS:
                    // Multiple Correct with Prompting
                    question = new NBC_MultipleCorrect(questionData, MediaSet, Factory, questionWidth, _multipleCorrectFactory, _mainIdea);
                    break;
                case SEQUENCE:
                    question = new NBC_Sequence(questionData, MediaSet, Factory, questionWidth, _dragToOrderFactory);
                    break;
            }

            // An unmatched type string is skipped silently and adds nothing to _questions.
            if (question == null) return;

            // Parked off-screen and disabled until it becomes current.
            question.ContainerSprite.Location = new Point(-1000, -1000);
            question.EnableQuestion(false);
            // This subscription is removed again in DisposeCurQuestion.
            question.AnswerSelected += QuestionInputChanged;
            _questions.Add(question);
        }

        private void AdvanceQuestion()
        {
            // Out-of-range indices return without changes, so a call after the last question has
            // been passed does nothing.
            if (_curQuestionIndex <= -1 || _curQuestionIndex >= _questions.Count) return;

            _curQuestionAttempts = 0;
            _curQuestionIndex++;
            // The index has already moved on, but _curQuestion still refers to the finished
            // question, so that is the one disposed before _curQuestion is reassigned.
            DisposeCurQuestion();

            // Example: with 3 questions, finishing index 2 moves the index to 3, which equals
            // Count and goes to LetsGo.
            if (_curQuestionIndex >= _questions.Count)
            {
                StateManager.GoToState(LetsGoState);
            }
            else
            {
                _curQuestion = _questions[_curQuestionIndex];
                StateManager.GoToState(QuestionState);
            }
        }

        private void SetupFeedbackMedia()
        {
            // The skill string names both the icon graphic and, by default, the feedback audio.
            var skill = _curQuestion.QuestionData.Skill;
            _questionIcon = InitializeGraphic(skill);

            var feedbackAudioId = skill;
            // Because && binds tighter than ||, "mainIdea" is chosen when the skill is
            // comp_supporting_detail and the type is SupportingDetail, or for any
            // SupportingDetails question whatever its skill.
            if (skill.Equals("comp_supporting_detail") && _curQuestion.ComprehensionQuestionType == NewsbreakComprehensionQuestionType.SupportingDetail ||
                _curQuestion.ComprehensionQuestionType == NewsbreakComprehensionQuestionType.SupportingDetails)
            {
                feedbackAudioId = "mainIdea";
            }
            _feedbackAudio = InitializeAudio(feedbackAudioId);
        }

        private AudioSequence GetSecondIncorrectAudioSequence()
        {
            // Get sequence of audios
            var audios = new List<IAudio> {_incorrectSfx, GetHereCorrectAudio()};

            // Create sequence
            return InitializeAudioSequence(audios.ToArray());
        }

        private IAudio GetHereCorrectAudio()
        {
            var questionType = _curQuestion.ComprehensionQuestionType;

            // Single-answer types get instruct4 and multi-answer types get instruct10. Sequence
            // and any other type fall through to instruct11.
            if (questionType == NewsbreakComprehensionQuestionType.SupportingDetail || 
                questionType == NewsbreakComprehensionQuestionType.MultipleChoice)
            {
                return _instruct4 ?? (_instruct4 = InitializeAudio("instruct4"));
            }
            else if (questionType == NewsbreakComprehensionQuestionType.SupportingDetails ||
                     questionType == NewsbreakComprehensionQuestionType.MultipleCorrect)
            {
                return _instruct10 ?? (_instruct10 = InitializeAudio("instruct10"));
            }
            else // Default to this for now
            {
                return _instruct11 ?? (_instruct11 = InitializeAudio("instruct11"));
            }
        }

        private IAudio GetChooseAnswerAudio()
        {
            // This is only available for multiple choice and multiple correct
            if (_curQuestion.ComprehensionQuestionType == NewsbreakComprehensionQuestionType.Sequence)
            {
                return null;
            }
            
            // Multiple choice and multiple correct
            if (_instruct5 != null) return _instruct5;

            _instruct5 = InitializeAudio("instruct5");
            _instruct5.Started += ChooseAnswerAudioOnStarted;
            _instruct5.Stopped += ChooseAnswerAudioOnStopped;
            return _instruct5;
        }

        private IAudio GetChangeResponseAudio()
        {
            var remainingResponses = _curQuestion.GetRemainingResponses();

            // Parsed as remaining == 0 || (not MultipleCorrect && not SupportingDetails). So there
            // is no prompt for a complete answer or for single-answer and sequence types.
            if (remainingResponses == 0 || _curQuestion.ComprehensionQuestionType != NewsbreakComprehensionQuestionType.MultipleCorrect &&
                _curQuestion.ComprehensionQuestionType != NewsbreakComprehensionQuestionType.SupportingDetails) return null;

            // if they hit the submit button before selecting the necessary number of responses
            if (remainingResponses > 0)
            {
                return _instruct7 ?? (_instruct7 = InitializeAudio("Instruct7"));
            }

            // if they hit the submit button after selecting too many responses
            if (remainingResponses < 0)
            {
                return _instruct8 ?? (_instruct8 = InitializeAudio("Instruct8"));
            }

            // Shouldn't be possible, but just in case
            return null;
        }

        // Set timeout audio based on several different variables to see which audio the learner needs to hear when the timer times out based on their actions
        private void SetTimeoutAudio()
        {
            // Chooses which instruction replays on timeout. A complete answer gets Instruct14,
            // which flashes the submit button.
            if (_curQuestion.GetRemainingResponses() == 0)
            {
                AudioManager.SetLastInstruction(_instruct14);
            }
            else
            {
                // Attempts of 0 or 1 both count as the first round here.
                if (_curQuestionAttempts < 2) // On first attempt
                {
                    AudioManager.SetLastInstruction(_instruct15); // Select answers
                }
                else
                {
                    AudioManager.SetLastInstruction(_curQuestion.ComprehensionQuestionType == NewsbreakComprehensionQuestionType.Sequence ? _instruct17 : _instruct16); // Order/drag answers : review feedback
                }
            }
        }

        private void DisposeCurQuestion()
        {
            // The learner-input handler is removed before disposal so the finished question cannot
            // call back into this class.
            _curQuestion.AnswerSelected -= QuestionInputChanged;
            _curQuestion.Dispose();
        }

        private void SaveActivityData()
        {
            // Passes the accumulated first-attempt totals to the base class.
            SetPercentageScoresData(_percentageData);
        }

        #endregion Activity setup

        // Event Handlers
        #region Event Handlers

        public override void Dispose()
        {
            // Both lists are emptied before the base class cleans up.
            if (_questionDataList != null)
            {
                _questionDataList.Clear();
            }
            
            if (_questions != null)
            {
                _questions.Clear();
            }
            
            base.Dispose();
        }

        /// <summary>
        /// Runs on every answer change in the current question and keeps the timeout prompt in step
        /// with the learner's selection.
        /// </summary>
        private void QuestionInputChanged(object sender, AnswerSelectedEventArgs e)
        {
            SetTimeoutAudio();

            // A zero count means the selection is exactly complete. Otherwise the button only
            // grays, so any press is caught by the submit handler's count check.
            if (_curQuestion.GetRemainingResponses() == 0)
            {
                _submitQuestionButton.Ungray();
                _submitQuestionButton.Enable();
            }
            else
            {
                _submitQuestionButton.Gray();
            }

            // Any interaction shortens the next timeout back to 15 s.
            TimeOutManager.ChangeInterval(DEFAULT_TIMEOUT);
            TimeOutManager.Restart();
        }

        private void SubmitQuestionButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            var N = _curQuestion.GetRemainingResponses();
            // A press with the wrong count is sent to ChangeNumAnswersState without grading, and
            // it does not use up an attempt.
            if (N != 0)
            {
                StateManager.GoToState(ChangeNumAnswersState);
                return;
            }

            // Input is disabled before grading. The next state turns it back on.
            DisableUserInput();
            var isCorrect = _curQuestion.GradeResponse();


            // Compute percentage scores data
            if (_curQuestionAttempts == 0)
            {
                var supportedString = GetActivitySpecific(SUPPORTED_KEY, "False");
                // Only the exact string "True" turns on supported skills. A missing setting
                // defaults to "False".
                _useSupportedSkill = supportedString.Equals("True");
                var keyName = _useSupportedSkill ? _curQuestion.QuestionData.SupportedSkill : _curQuestion.QuestionData.Skill;
                if (!_percentageData.ContainsKey(keyName))
                {
                    // The first time a skill is graded it gets a zeroed entry before the
                    // increments below.
                    _percentageData.Add(keyName, new ActivityPercentageData
                    {
                        NumCorrect = 0,
                        NumPossible = 0
                    });
                }

                // Example: two questions share skill X, the first is right on its first try and
                // the second is wrong. The entry ends at NumCorrect 1, NumPossible 2.
                _percentageData[keyName].NumCorrect += (short)(isCorrect ? 1 : 0);
                _percentageData[keyName].NumPossible += 1;
            }

            if (isCorrect)
            {
                // First-try success gives blue, second-try success gives green, and success after
                // forced answers gives red. Each one also sets the question's progress dot.
                switch (_curQuestionAttempts)
                {
                    case 0:
                        _progressDots.SetStatus(ProgressStatus.Highlighted, _curQuestionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                        break;
                    case 1:
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        _progressDots.SetStatus(ProgressStatus.Dimmed, _curQuestionIndex);
                        break;
                    default:
                        _progressDots.SetStatus(ProgressStatus.Correct, _curQuestionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        break;
                }

                StateManager.GoToState(CorrectState);
            }
            else
            {
                // The button is disabled during the incorrect feedback. FirstIncorrect and
                // SecondIncorrect re-enable input when they finish.
                _submitQuestionButton.Gray();
                _submitQuestionButton.Disable();
                _progressDots.SetStatus(ProgressStatus.Correct, _curQuestionIndex);

                _curQuestionAttempts++;
                // The two checks cannot both be true: attempt 1 goes to the first feedback, and
                // attempt 2 or more goes to the forced-answer path.
                if (_curQuestionAttempts == 1)
                {
                    StateManager.GoToState(FirstIncorrectState);
                }
                if (_curQuestionAttempts >= 2)
                {
                    StateManager.GoToState(SecondIncorrectState);
                }
            }
        }

        private void ChooseAnswerAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {                
            // Correct-answer flashing is tied to how long the instruct5 prompt lasts.
            _curQuestion.StopFlashingCorrectAnswers();
        }

        private void ChooseAnswerAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _curQuestion.StartFlashingCorrectAnswers();
        }

        private void Instruct14OnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Flashing draws attention to the submit button while Instruct14 plays.
            _submitQuestionButton.StartFlashing();
        }

        private void Instruct14OnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _submitQuestionButton.StopFlashing();
            // The button is also unhighlighted so it does not stay lit when flashing stops
            // partway.
            _submitQuestionButton.Unhighlight();
        }

        #endregion Event Handlers
    }
}
