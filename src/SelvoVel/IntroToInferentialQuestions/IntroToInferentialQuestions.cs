/*
 * Runs a scripted lesson that walks a student through three reading questions, each answered by
 * looking at three book pages and then thinking beyond what they say. Each [State] method is one
 * stage and switches on StateManager.Interaction, so each case is one step; passing a playback,
 * video or Delay to StateManager.WaitFor holds the stage there, and GoToState hands control to
 * another stage. _currentQuestionIndex, _selectedAnswer, _correctAnswerIndex and the shared
 * graphic and audio fields carry state from stage to stage. SetupPagesAndQuestion must run for a
 * question before any later stage uses its pages, texts or buttons. Answer buttons report through
 * AnswerSelected, the one submit button routes to a correct or incorrect stage for the current
 * question, and the audio started and stopped overrides drive highlighting and flashing by audio
 * name.
 */
using SelvoVel.LookInTheBook;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace SelvoVel.IntroToInferentialQuestions
{
    /// <summary>
    /// Attributes tag the activity with a release level, a visibility and a product; nothing in the
    /// class body reads them.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.PreAlpha, ReleaseVisibility.None)]
    [ProductFeature(Product.WordShark)]
    public class IntroToInferentialQuestions : Activity
    {
        #region Constants
        // ReSharper disable FieldCanBeMadeReadOnly.Local
        // ReSharper disable ConvertToConstant.Local
        // ReSharper disable UnusedMember.Local
        // ReSharper disable FieldCanBeMadeReadOnly.Local
        protected const int IntroductionState = 1;
        /// <summary>
        /// State ids 1 to 19 are all distinct. Each [State] attribute below binds one id to its
        /// method, and every GoToState call passes one of these constants, so a renumbered id must
        /// stay unique.
        /// </summary>
        protected const int SetupPagesAndQuestionState = 2;
        protected const int ShowQuestionAndAnswersState = 3;
        protected const int Question1InstructionsState = 4;
        protected const int Question1InstructionsForLookInBrainState = 5;
        protected const int ReadBookToStudentState = 6;
        protected const int Question3InstructionsState = 7;
        protected const int Question1ChooseAnswerState = 8;
        protected const int Question2ChooseAnswerState = 9;
        protected const int Question3ChooseAnswerState = 10;
        protected const int Question1LookInBrainState = 11;
        protected const int Question1IncorrectAnswerState = 12;
        protected const int Question1CorrectAnswerState = 13;
        protected const int Question2ExtraHelpState = 14;
        protected const int Question2IncorrectAnswerState = 15;
        protected const int Question2CorrectAnswerState = 16;
        /// <summary>
        /// Question 3 alone has two incorrect stages. The submit handler picks between them with
        /// _beenTo1stIncorrectAnswer.
        /// </summary>
        protected const int Question3FirstIncorrectState = 17;
        protected const int Question3SecondIncorrectState = 18;
        protected const int Question3CorrectAnswerState = 19;
        // ReSharper restore FieldCanBeMadeReadOnly.Local
        // ReSharper restore ConvertToConstant.Local
        // ReSharper restore UnusedMember.Local
        // ReSharper restore FieldCanBeMadeReadOnly.Local
        private const int QuestionX = 129;
        /// <summary>
        /// The question text sits at (129, 314) and is 500 wide. The answer buttons share the x of
        /// 129 and take their y values from _answersY.
        /// </summary>
        private const int QuestionY = 314;
        private const int QuestionWidth = 500;
        private const int AnswerWidth = 440;
        /// <summary>
        /// Answer text width is AnswerWidth plus AnswerLetterWidth, 440 + 33 = 473.
        /// </summary>
        private const int AnswerLetterWidth = 33;
        private const int QuestionTextSize = 24;

        /// <summary>
        /// Resting positions of the three mini pages, indexed by page number; x steps by 225 (75,
        /// 300, 525). For question 1 in data set 2, page 1 slides into the third slot during the
        /// brain step.
        /// </summary>
        private readonly Point[] _miniPagesLoc = new Point[] 
        {
            new Point(75.0, 25.0), 
            new Point(300.0, 25.0), 
            new Point(525.0, 25.0)
        };

        /// <summary>
        /// Positions each page moves to while it is enlarged and read aloud, indexed like
        /// _miniPagesLoc. Every shrink step moves the page back to its _miniPagesLoc entry.
        /// </summary>
        private readonly Point[] _miniPagesReadLoc = new Point[] 
        {
            new Point(50.0, 50.0), 
            new Point(250.0, 70.0), 
            new Point(450.0, 50.0)
        };

        /// <summary>
        /// Top-left corner of the question box; SetupPagesAndQuestion copies it onto the box for
        /// every question.
        /// </summary>
        private readonly Point _questionBoxLoc = new Point(59, 211);

        /// <summary>
        /// One y per answer button. The setup loop indexes this array by button position, so it
        /// needs an entry for each of the three buttons.
        /// </summary>
        private readonly int[] _answersY = new int[] { 364, 405, 445 };

        /// <summary>
        /// Passed to Delay after a page is highlighted and before it is enlarged, in the
        /// thought-bubble sequence, and before the closing Let's Go prompt.
        /// </summary>
        private const int DelayTime = 500;

        /// <summary>
        /// Pages rest at z 5. An enlarged page is raised to 10 so it draws over its neighbours, and
        /// its shrink step sets it back to 5.
        /// </summary>
        private const int NormalPageZIndex = 5;
        private const int ReadingPageZIndex = 10;

        /// <summary>
        /// Highlight colour shared by the question text, the answer texts and the mini-page texts.
        /// </summary>
        private readonly Color _textHighlightColor = Colors.OrangeRed;

        /// <summary>
        /// Text layout per page, indexed [DataSet - 1][question index][page index], so DataSet must
        /// be 1 or 2, and the question and page indexes must each be 0 to 2. The ...1 members
        /// (Location1, Width1, FontSize1) lay out the 200 by 200 resting page, the ...2 members the
        /// 300 by 300 enlarged page, and Color is the page text colour.
        /// </summary>
        private readonly BookTextOptions[][][] _bookTextProps = new BookTextOptions[][][]
        {
            new BookTextOptions[][] 
            {
                new BookTextOptions[]
                {
                    // Question 1
                    // Page 1
                    new BookTextOptions(new Point(25, 25), new Point(25, 25), 190, 290, 8, 14, Colors.Black),
                    // Page 2
                    new BookTextOptions(new Point(25, 25), new Point(25, 25), 190, 290, 8, 14, Colors.Black),
                    // Page 3
                    new BookTextOptions(new Point(25, 25), new Point(37.5, 37.5), 190, 290, 8, 14, Colors.Black)
                },

                new BookTextOptions[]
                {
                    // Question 2
                    // Page 1
                    new BookTextOptions(new Point(75, 75), new Point(75, 75), 190, 290, 8, 14, Colors.White),
                    // Page 2
                    new BookTextOptions(new Point(7, 125), new Point(20.0, 186.0), 190, 290, 9, 14, Colors.Black),
                    // Page 3
                    new BookTextOptions(new Point(7, 125), new Point(7, 186), 190, 290, 9, 14, Colors.Black)
                },

                new BookTextOptions[] 
                {
                    // Question 3
                    // Page 1
                    new BookTextOptions(Point.Origin, new Point(5.0, 2.0), 190, 290, 12, 16, Colors.Black), 
                    // Page 2
                    new BookTextOptions(new Point(70.0, 15.0), new Point(105.0, 15.0), 190, 290, 12, 16, Colors.Black), 
                    // Page 3
                    new BookTextOptions(new Point(30.0, 15.0), new Point(30, 15), 190, 290, 12, 16, Colors.Black)
                },
            },
            new BookTextOptions[][] 
            {
                new BookTextOptions[] 
                {
                    // Question 1
                    // Page 1
                    new BookTextOptions(new Point(12.0, 5.0), new Point(4.0, 5.0), 170, 295, 8, 14, Colors.Black), 
                    // Page 2
                    new BookTextOptions(new Point(12.0, 125.0), new Point(12.0, 182.0), 170, 290, 8, 14, Colors.White),
                    // Page 3
                    new BookTextOptions(new Point(28.0, 125.0), new Point(25.0, 178.0), 160, 260, 8, 14, Colors.White)
                },

                new BookTextOptions[] 
                {
                    // Question 2
                    // Page 1
                    new BookTextOptions(new Point(5.0, 119.0), new Point(5.0, 184.0), 190, 290, 8, 12, Colors.Black), 
                    // Page 2
                    new BookTextOptions(new Point(5.0, 119.0), new Point(5.0, 178.0), 190, 290, 8, 12, Colors.Black), 
                    // Page 3
                    new BookTextOptions(new Point(5.0, 119.0), new Point(5.0, 184.0), 190, 290, 8, 12, Colors.Black)
                },

                new BookTextOptions[] 
                {
                    // Question 3
                    // Page 1
                    new BookTextOptions(Point.Origin, new Point(5.0, 2.0), 190, 290, 12, 16, Colors.Black),
                    // Page 2
                    new BookTextOptions(new Point(70.0, 15.0), new Point(105.0, 15.0), 190, 290, 12, 16, Colors.Black), 
                    // Page 3
                    new BookTextOptions(new Point(30.0, 15.0), new Point(30, 15), 190, 290, 12, 16, Colors.Black)
                }
            }
        };
        #endregion

        #region Member variables
        /// <summary>
        /// Question data for the current DataSet, loaded once in the constructor. QuestionDatas is
        /// indexed by _currentQuestionIndex throughout.
        /// </summary>
        private readonly IntroToInferentialQuestionsData _introToInferentialQuestionsData;

        /// <summary>
        /// Ranges 0 to 2. Only Question1CorrectAnswer and Question2CorrectAnswer increment it.
        /// Every routing switch throws ArgumentOutOfRangeException for any other value.
        /// </summary>
        private int _currentQuestionIndex = 0;
        /// <summary>
        /// -1 means no answer is chosen. AnswerSelected sets it to the pressed button's index, and
        /// the incorrect stages set it back to -1. The click-here handlers flash the submit button
        /// when it is set, or the correct answer when it is not.
        /// </summary>
        private int _selectedAnswer = -1;
        /// <summary>
        /// Set by AnswerSelected. While it is true, the ITIQ_17 and ITIQ_58 prompts stop
        /// highlighting and unhighlighting every answer button. Question3ChooseAnswer,
        /// Question1CorrectAnswer and Question2ExtraHelp clear it.
        /// </summary>
        private bool _answerSelected = false;
        /// <summary>
        /// Set by every incorrect stage and cleared at the start of each question's setup. The
        /// question 3 submit route reads it to tell a first wrong answer from a second.
        /// </summary>
        private bool _beenTo1stIncorrectAnswer;
        /// <summary>
        /// Position 0 to 2 of the right answer, from the question's CorrectAnswerLetter.
        /// </summary>
        private int _correctAnswerIndex;

        // Graphics
        private IGraphic _background;
        /// <summary>
        /// Intro prompt the student presses to begin. It is disposed and set to null when the first
        /// question is set up, so Test_InferentialText returns null afterwards.
        /// </summary>
        private IGraphic _inferentialText;
        private IGraphic _inferentialTextHighlight;
        private IGraphic _questionBox;
        private IGraphic _inferentialIcon;
        private IGraphic _grayButton;
        /// <summary>
        /// Brain button. It is created for question 1's brain step and disposed in
        /// Question1CorrectAnswer. Question2ChooseAnswer creates it again, and
        /// Question2CorrectAnswer disposes it.
        /// </summary>
        private IGraphic _brains;
        private IGraphic _thinkingBubble;
        private IGraphic _thinkingBubbleHi;
        /// <summary>
        /// Rebuilt for every question. Each button stores its own position under Vars["index"],
        /// which AnswerSelected reads back.
        /// </summary>
        private readonly List<IButtonSprite> _answerButtons = new List<IButtonSprite>();
        private IGraphic _rightThoughtBubble;
        private IGraphic _rightThoughtBubbleHi;
        private IGraphic _leftThoughtBubble;
        private IGraphic _leftThoughtBubbleHi;
        /// <summary>
        /// One graphic per page of the current question. _pages[i] is passed as the first argument
        /// when mini page i is built, and the highlight and visibility calls go through this array.
        /// </summary>
        private IGraphic[] _pages;

        // Buttons
        private IButtonSprite _submitButton;

        // Animations
        private IAnimation[] _thoughtBubbles;

        // Videos
        private IVideo _introVideo;
        private IVideo _alexVideo;
        private IVideo _endVideo;

        // Texts
        private IText _question;
        /// <summary>
        /// Three texts placed on the answer buttons. They are disposed and rebuilt per question,
        /// and a wrong pick is recoloured to grey (145, 145, 145).
        /// </summary>
        private IText[] _answersText;
        /// <summary>
        /// Mini pages of the current question, filled at slots 0 to 2 from the page graphics and
        /// their texts.
        /// </summary>
        private Page[] _miniPages;

        // Audios
        private IAudio _clickHereWhenDoneAudio;
        private IAudio _incorrectAudio;
        /// <summary>
        /// Loaded once when the first question is set up and reused for all three questions.
        /// Different stages attach different Started and Stopped handler pairs to it, so each stage
        /// that reuses it removes the pair it no longer wants.
        /// </summary>
        private IAudio _clickHereAudio;
        private IAudio _clickHereToSeeHowToAnswerAudio;
        private IAudio _questionAudio;
        private IAudio _answerAAudio;
        private IAudio _answerBAudio;
        private IAudio _answerCAudio;
        private IAudio _questionPromptAudio;
        private IAudio _lookAtThisThesePagesAudio;
        private IAudio _page1Audio;
        private IAudio _page2Audio;
        private IAudio _page3Audio;
        /// <summary>
        /// Loaded in Question1ChooseAnswer and reused by the question 2 and question 3 prompts;
        /// every path to those questions passes through that stage first.
        /// </summary>
        private IAudio _chooseTheBestAnswerAudio;
        private IAudio _thinking1Audio;
        private IAudio _thinking2Audio;
        private IAudio _thinking3Audio;
        private IAudio _thinking4Audio;
        private IAudio _thinking5Audio;
        private IAudio _nowYouAnswerThisQuestionAudio;
        private IAudio _ifYouWantExtraHelpClickHereAudio;
        private IAudio _rightBubbleAudio;
        private IAudio _leftBubbleAudio;
        private IAudio _noThatsNotRightAudio;
        private IAudio _rightAudio;
        private IAudio _thatsTheTrickToAnsweringInferentialQuestions;
        private IAudio _youLookInTheBookAndYouDoYourOwnThinkingAudio;
        private IAudio _nowYouTryTheNextQuestionAudio;
        private IAudio _thinkingBubble1Audio;
        private IAudio _thinkingBubble2Audio;
        /// <summary>
        /// Loaded again by both Question2IncorrectAnswer and Question3SecondIncorrect from the same
        /// key.
        /// </summary>
        private IAudio _theRightAnswerIsAudio;
        private IAudio _incorrectFeedback1AAudio;
        private IAudio _incorrectFeedback1BAudio;
        private IAudio _incorrectFeedback2AAudio;
        private IAudio _greatAudioAudio;
        private IAudio _youLookedInTheBookAndYouThoughtAboutItAudio;
        private IAudio _correctFeeback1Audio;
        private IAudio _correctFeeback2Audio;
        private IAudio _tryOneMoreQuestionAudio;
        private IAudio _rememberThisIsAnInferentialQuestionAudio;
        private IAudio _youLookInTheBookAndYouThinkAboutItAudio;
        private IAudio _letsLookBackAtTheStoryFirstAudio;
        private IAudio _textToHighlight1Audio;
        private IAudio _textToHighlight2Audio;
        private IAudio _nowUseYourBrainThinkAboutItAudio;
        private IAudio _chooseTheRightAnswerAudio;
        private IAudio _clickLetsGo;
        #endregion

        #region Test stuff
        /// <summary>
        /// We do this so that we can test for invisibility.
        /// </summary>
        protected IGraphic Test_InferentialText { get { return _inferentialText; } }

        /// <summary>
        /// We do this so we we can test disabling/enabling them
        /// </summary>
        protected IGraphic Test_Brains { get { return _brains; } }

        /// <summary>
        /// We do this so that we can test for invisibility.
        /// </summary>
        protected IGraphic[] Test_Pages { get { return _pages; } }

        /// <summary>
        /// We do this so that we can test for invisibility and locations
        /// </summary>
        protected List<IButtonSprite> Test_AnswerButtons { get { return _answerButtons; } }

        /// <summary>
        /// We do this so that we can test for invisibility and locations
        /// </summary>
        protected IButtonSprite Test_SubmitButton { get { return _submitButton; } }

        /// <summary>
        /// We use this to allow Unit Tests to know the state of something.
        /// </summary>
        protected IGraphic Test_BrainGraphic { get { return _brains; } }

        /// <summary>
        /// We use this to allow Unit Tests to know the state of something.
        /// </summary>
        protected IGraphic Test_LiteralText { get { return _inferentialText; } }

        /// <summary>
        /// This is the array of answers.  The reason we need this is so that we can check to see which one
        /// changes colors when the correct answer is clicked on.
        /// </summary>
        protected IText[] Test_AnswersText { get { return _answersText; } }

        /// <summary>
        /// This is supposed to be a private member variable, but we make it a protected member variable so that the 
        /// Unit Tests can read this value.
        /// </summary>
        protected int Test_currentQuestionIndex { get { return _currentQuestionIndex; } }

        /// <summary>
        /// This is supposed to be a private member variable, but we make it a protected member variable so that the 
        /// Unit Tests can read this value.
        /// </summary>
        protected IntroToInferentialQuestionsData Test_introToInferentialQuestionsData { get { return _introToInferentialQuestionsData; } }

        #endregion Test stuff

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IntroToInferentialQuestions"/> class.
        /// </summary>
        /// <param name="dependencies">The dependencies.</param>
        public IntroToInferentialQuestions(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Pull the data for the current DataSet release version.
            _introToInferentialQuestionsData = new IntroToInferentialQuestionsDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }
        #endregion Constructors

        #region StateManager states

        /// <summary>
        /// Intro stage: plays the intro video and the bounce video, then waits for the student to
        /// press the inferential prompt. It also creates the submit button and its routing handler
        /// once for the whole activity.
        /// </summary>
        [State(IntroductionState)]
        public void Introduction()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 only loads assets and wires the prompt audio; positioning and playback
                // wait for later steps.
                case 0:
                    // Disable the buttons at the bottom of the screen.
                    DisableUserInput(true);

                    _background = InitializeGraphic("main_background");

                    _inferentialText = InitializeGraphic("text_inferential");
                    _inferentialTextHighlight = InitializeGraphic("text_inferential_hi");

                    _introVideo = InitializeVideo("ITIQ_intro");

                    _clickHereToSeeHowToAnswerAudio = InitializeAudio("ITIQ_1", AudioType.Narration);
                    // The prompt text flashes while ITIQ_1 plays and stays highlighted once it
                    // stops. The HighlightSprite used by Highlight is assigned in step 1, before
                    // the audio plays in step 7.
                    _clickHereToSeeHowToAnswerAudio.Started += (sender, args) => _inferentialText.StartFlashing();
                    _clickHereToSeeHowToAnswerAudio.Stopped += (sender, args) =>
                    {
                        _inferentialText.StopFlashing();
                        _inferentialText.Highlight();
                    };
                    break;

                case 1:
                    // Set the highlight sprite of the inferential text.
                    _inferentialText.HighlightSprite = _inferentialTextHighlight;

                    // Input is disabled again while the video is sized and placed.
                    DisableUserInput(true);

                    // Make the background a visible/usable location of the screen.
                    _background.Location = new Point(0, 0);

                    // Size and position the intro video.
                    _introVideo.Resize(800, 600, true);
                    // Height is set again to 600 after Resize, so the video fills the 800 by 600
                    // screen.
                    _introVideo.Height = 600;
                    _introVideo.Location = new Point(0, 0);
                    break;

                case 2:
                    // The stage stays on this step until the intro video finishes; step 3 then
                    // disposes it.
                    StateManager.WaitFor(_introVideo.Play());
                    break;

                case 3:
                    // Dispose the video (we don't need it anymore).
                    _introVideo.Dispose();
                    break;

                // The bounce video is loaded here and placed and played in the next step.
                case 4:
                    // Alex bounce video
                    _alexVideo = InitializeVideo("ITIQ_alex_anim_1");
                    break;

                case 5:
                    _alexVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_alexVideo.Play());
                    break;

                case 6:
                    // Dispose the video (we don't need it anymore).
                    _alexVideo.Dispose();

                    // Input answers
                    _inferentialText.Location = new Point(134, 168);
                    // Registered once. A press interrupts any narration and starts setup for
                    // question index 0, which is still the current index at this point.
                    _inferentialText.Pressed += (s, e) =>
                    {
                        AudioManager.InterruptAllAudio();

                        // Move to the next state.
                        StateManager.GoToState(SetupPagesAndQuestionState);
                    };
                    break;

                case 7:
                    // PlayInstruction is not passed to WaitFor, so the stage moves on while the
                    // prompt plays.
                    AudioManager.PlayInstruction(_clickHereToSeeHowToAnswerAudio);
                    _inferentialText.Enable();

                    // Created once here and reused for all three questions. Its handler reads
                    // _currentQuestionIndex, _selectedAnswer and _correctAnswerIndex at press
                    // time, so it needs no rewiring per question.
                    _submitButton = InitializeButtonSprite("submitButton", "submitHi", "submitDown");

                    _grayButton = InitializeGraphic("submitGray", _submitButton);
                    _grayButton.Visible = false;
                    _submitButton.GraySprite = _grayButton;

                    // On press the button stops flashing and is disabled, and the handler routes
                    // to the stage for the current question and result. AnswerSelected enables the
                    // button again.
                    _submitButton.Pressed += (s, e) =>
                    {
                        // Stop flashing.
                        _submitButton.StopFlashing();
                        _submitButton.Unhighlight();
                        _submitButton.Disable(true);

                        // Go to the correct/incorrect state of the current question.
                        int nextState;

                        switch (_currentQuestionIndex)
                        {
                            // Example: with question index 0, _selectedAnswer 1 and
                            // _correctAnswerIndex 1, the route is Question1CorrectAnswerState;
                            // with _selectedAnswer 2 it is Question1IncorrectAnswerState.
                            case 0: nextState = _selectedAnswer == _correctAnswerIndex ? Question1CorrectAnswerState : Question1IncorrectAnswerState; break;
                            case 1: nextState = _selectedAnswer == _correctAnswerIndex ? Question2CorrectAnswerState : Question2IncorrectAnswerState; break;
                            // For question 3, a wrong answer goes to the first incorrect stage
                            // until that stage has set _beenTo1stIncorrectAnswer, then to the
                            // second.
                            case 2: nextState = _selectedAnswer == _correctAnswerIndex
                                                ? Question3CorrectAnswerState
                                                : (_beenTo1stIncorrectAnswer ? Question3SecondIncorrectState : Question3FirstIncorrectState); break;
                            // Indexes other than 0 to 2 throw.
                            default: throw new ArgumentOutOfRangeException(string.Format("The question index: {0} was not handled.", _currentQuestionIndex));
                        }

                        StateManager.GoToState(nextState);
                    };
                    break;

                // Enable user input for this state.
                case 8:
                    // Input is enabled last, after the submit button exists, so a press on the
                    // prompt finds everything setup needs.
                    EnableUserInput(15000);
                    break;

                default:
                    // Each stage's default calls RepeatInteraction once its numbered steps are
                    // used up.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds everything for the current question: audio, pages, mini pages, question text and
        /// answer buttons, all hidden. It then routes to the question's first teaching stage. Every
        /// question, including the first, starts here.
        /// </summary>
        [State(SetupPagesAndQuestionState)]
        public void SetupPagesAndQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reset for each question, so a wrong answer on question 1 or 2 does not send
                    // question 3's first wrong answer to its second-incorrect stage.
                    _beenTo1stIncorrectAnswer = false;
                    
                    // The prompt exists only on the first entry; after disposal the null skips
                    // this on later questions.
                    if (_inferentialText != null)
                    {
                        _inferentialText.Dispose();
                        _inferentialText = null;
                    }

                    // If we're on the first question, set up all the other graphics/audio that gets used by all questions
                    if (_currentQuestionIndex == 0)
                    {
                        _questionBox = InitializeGraphic("question_box");
                        _clickHereAudio = InitializeAudio("ITIQ_12");
                        _incorrectAudio = InitializeAudio("Incorrect", AudioType.Sfx);
                    }

                    // Setup the text audio for this question
                    _questionAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "QuestionAudio", AudioType.Narration);
                    // Keys are built from the 1-based question number; for question index 1 they
                    // are Q2QuestionAudio and Q2AnswerAAudio to Q2AnswerCAudio.
                    _answerAAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "AnswerAAudio", AudioType.Narration);
                    _answerBAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "AnswerBAudio", AudioType.Narration);
                    _answerCAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "AnswerCAudio", AudioType.Narration);
                    break;

                // This state will be used to construct the mini pages (write the 
                // text and load the graphics) and also to preload all of the text and images.
                case 1:
                    // Input stays off while this question's pages and buttons are rebuilt.
                    DisableUserInput(true);

                    // The data stores the right answer as a letter.
                    var answer = _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].CorrectAnswerLetter;

                    // A maps to 0, B to 1 and C to 2. Any other value leaves _correctAnswerIndex
                    // as the previous question set it.
                    switch (answer)
                    {
                        case "A": _correctAnswerIndex = 0; break;
                        case "B": _correctAnswerIndex = 1; break;
                        case "C": _correctAnswerIndex = 2; break;
                    }

                    // Setup the submit button
                    _submitButton.ZIndex = _questionBox.ZIndex + 1;
                    // With its z set one above the question box, the shared submit button is
                    // placed at (600, 393) over the box for every question.
                    _submitButton.Location = new Point(600, 393);

                    // Dispose of any loaded pages.
                    if (_pages != null)
                    {
                        // On the first question _pages is still null; later questions dispose the
                        // previous question's pages before replacing them.
                        foreach (var p in _pages)
                        {
                            p.Dispose();
                        }
                    }

                    // Dispose of any loaded texts.
                    if (_answersText != null)
                    {
                        // Drops the previous question's answer texts; _answersText is null on the
                        // first question.
                        foreach (var a in _answersText)
                        {
                            a.Dispose();
                        }
                    }

                    #region Setup Pages

                    // Load in the new pages for this question.
                    _pages = new IGraphic[_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages.Count];
                    // One page graphic is created for each page entry in the data, keyed like
                    // Q1Page1Graphic.
                    for (var i = 0; i < _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages.Count; i++)
                    {
                        _pages[i] = InitializeGraphic("Q" + (_currentQuestionIndex + 1) + "Page" + (i + 1) + "Graphic");

                        // The highlight sprite is created on the page, and its -13.5 offset
                        // matches the resting size set by MakePageHighlightRegularSize.
                        var highlightSprite = InitializeGraphic("page_hi", _pages[i]);

                        _pages[i].HighlightSprite = highlightSprite;
                        _pages[i].HighlightSprite.Location = new Point(-13.5, -13.5);
                        // All pages start at the resting z of 5.
                        _pages[i].ZIndex = NormalPageZIndex;
                    }

                    // Initialize the mini pages to hold the text for the bottom part of the screen.
                    _miniPages = new Page[_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages.Count];

                    // A page whose ShowText is false gets an empty text. The lookups need keys
                    // Page1 to Page3 to exist for every question.
                    var text1 = _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page1"].ShowText
                                 ? _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page1"].Text
                                 : string.Empty;

                    var text2 = _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page2"].ShowText
                                 ? _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page2"].Text
                                 : string.Empty;

                    var text3 = _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page3"].ShowText
                                 ? _introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page3"].Text
                                 : string.Empty;

                    // Each mini page pairs page graphic i with a text at the resting font size
                    // from _bookTextProps[DataSet - 1][question][i]. Only slots 0 to 2 are filled,
                    // so the data is expected to hold three pages per question.
                    _miniPages[0] = new Page(_pages[0], null,
                                                    InitializeText(text1, _bookTextProps[DataSet - 1][_currentQuestionIndex][0].FontSize1, true));

                    _miniPages[1] = new Page(_pages[1], null,
                                                    InitializeText(text2, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].FontSize1, true));

                    _miniPages[2] = new Page(_pages[2], null,
                                                    InitializeText(text3, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].FontSize1, true));

                    #endregion

                    #region Setup Question/Answers

                    // Load in the new question.
                    _questionBox .Location = new Point(_questionBoxLoc.X, _questionBoxLoc.Y);

                    // The question text is rebuilt each time; the correct stages dispose the
                    // previous one.
                    _question = InitializeText(_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].QuestionText, QuestionTextSize);
                    _question.Width = QuestionWidth;
                    _question.Location = new Point(QuestionX, QuestionY);
                    _question.SetHighlightColor(_textHighlightColor);

                    // Load in all the new answer button and their respective text for this question.
                    _answersText = new IText[3];

                    // Dispose off all the buttons that were previously created.
                    // The reason we do this is because they have text on them.
                    foreach (var a in _answerButtons)
                    {
                        // Each old button is disposed along with the answer text on it before new
                        // buttons are made.
                        var button = a;
                        button.Dispose();
                    }

                    // The list is cleared after disposal so it holds only this question's buttons.
                    _answerButtons.Clear();

                    // One button per answer text slot, three in all. Each gets a dimmed sprite
                    // that is hidden until the button is greyed.
                    for (var i = 0; i < _answersText.Length; i++)
                    {
                        var button = InitializeButtonSprite("AnswerButton", "AnswerButtonHighlight", null);

                        var grayButton = InitializeGraphic("AnswerButtonDim", button);
                        button.GraySprite = grayButton;
                        button.GraySprite.Location = Point.Origin;
                        button.GraySprite.Visible = false;

                        _answerButtons.Add(button);
                    }

                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        // AnswerSelected reads this value to learn which answer was pressed.
                        _answerButtons[i].Vars["index"] = i;

                        // Only the new buttons subscribe; the old ones are disposed above.
                        _answerButtons[i].Pressed += AnswerSelected;

                        _answerButtons[i].Location = new Point(QuestionX, _answersY[i]);
                        // Answers must hold three entries. Each text is created on its button, so
                        // its (10, 0) location is inside the button.
                        _answersText[i] = InitializeText(_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Answers[i], QuestionTextSize, _answerButtons[i]);
                        _answersText[i].Location = new Point(10, 0);
                        // 440 + 33 = 473 wide.
                        _answersText[i].Width = AnswerWidth + AnswerLetterWidth;
                        _answersText[i].SetColor(Colors.Black);
                        _answersText[i].SetHighlightColor(_textHighlightColor);
                        _answersText[i].VerticalContentAlignment = VerticalContentAlignment.Middle;
                    }

                    #endregion Setup Question/Answers

                    // Don't show up any of the visible stuff right now
                    // Go back over the pages and hide it.
                    foreach (var page in _miniPages)
                    {
                        // Everything stays hidden until the stage that presents it.
                        page.PageBackground.Visible = false;
                    }

                    // The question and answers are going to be hidden until we get around to showing them.
                    _question.Visible = false;
                    foreach (var a in _answerButtons)
                    {
                        _answerButtons[_answerButtons.IndexOf(a)].Visible = false;
                    }

                    // The submit button is hidden until ShowQuestionAndAnswers shows and ungreys
                    // it.
                    _submitButton.Visible = false;
                    break;

                // Places the mini pages at their resting slots and sizes, with text layout from
                // the ...1 members.
                case 2:
                    // Set the position and size of the mini pages.
                    for (var i = 0; i < _miniPages.Length; i++)
                    {
                        _miniPages[i].PageBackground.Location = _miniPagesLoc[i];
                        _miniPages[i].PageBackground.ZIndex = NormalPageZIndex;
                        // Example: data set 1, question index 0, page 2 reads
                        // _bookTextProps[0][0][2] at a 200 by 200 page size.
                        _miniPages[i].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][i].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][i].Width1);

                        // Set the UI of the mini pages text.
                        _miniPages[i].PageText.ZIndex = _miniPages[i].PageBackground.ZIndex;
                        // Text z follows the background's resting z of 5, and the text location is
                        // relative to the resting layout.
                        _miniPages[i].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][i].Location1;
                        _miniPages[i].PageText.SetHighlightColor(_textHighlightColor);
                        _miniPages[i].PageText.SetColor(_bookTextProps[DataSet - 1][_currentQuestionIndex][i].Color);
                    }

                    break;

                // Question 1 shows the question before reading the book; question 2 reads the book
                // first; question 3 goes through Question3Instructions, which only reveals the
                // pages.
                case 3:

                    int nextState;

                    switch (_currentQuestionIndex)
                    {
                        case 0: nextState = ShowQuestionAndAnswersState; break;
                        case 1: nextState = ReadBookToStudentState; break;
                        case 2: nextState = Question3InstructionsState; break;
                        default: throw new ArgumentOutOfRangeException(string.Format("The question index: {0} was not handled.", _currentQuestionIndex));
                    }

                    StateManager.GoToState(nextState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reveals the question and answers and reads them in order, highlighting each while its
        /// audio plays, then routes to the question's next stage.
        /// </summary>
        [State(ShowQuestionAndAnswersState)]
        public void ShowQuestionAndAnswers()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _question.Visible = true;
                    foreach (var a in _answerButtons)
                    {
                        _answerButtons[_answerButtons.IndexOf(a)].Visible = true;
                    }

                    _submitButton.Visible = true;
                    // The submit button is ungreyed but stays disabled until AnswerSelected
                    // enables it.
                    _submitButton.Ungray();

                    // Play back the question.
                    _question.Highlight();
                    // The question stays highlighted until its narration finishes.
                    StateManager.WaitFor(AudioManager.Play(_questionAudio));
                    break;

                case 1:
                    _question.Unhighlight();
                    // Each answer step unhighlights the previous item and highlights the next, so
                    // only the item being read is lit.
                    _answerButtons[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answerAAudio));
                    break;

                case 2:
                    _answerButtons[0].Unhighlight();
                    _answerButtons[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answerBAudio));
                    break;

                case 3:
                    _answerButtons[1].Unhighlight();
                    _answerButtons[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answerCAudio));
                    break;

                // Clears the last answer highlight before routing.
                case 4:
                    _answerButtons[2].Unhighlight();
                    break;

                // Question 1 goes on to its instructions; questions 2 and 3 go straight to
                // choosing.
                case 5:
                    int nextState;

                    switch (_currentQuestionIndex)
                    {
                        case 0: nextState = Question1InstructionsState; break;
                        case 1: nextState = Question2ChooseAnswerState; break;
                        case 2: nextState = Question3ChooseAnswerState; break;
                        default: throw new ArgumentOutOfRangeException(string.Format("The question index: {0} was not handled.", _currentQuestionIndex));
                    }

                    StateManager.GoToState(nextState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1 only: reveals the pages, highlights the question's target word while the
        /// prompt plays, then tells the student to look at the pages and hands over to the reading
        /// stage.
        /// </summary>
        [State(Question1InstructionsState)]
        public void Question1Instructions()
        {
            switch (StateManager.Interaction)
            {
                // Setup the graphics for this question.
                case 0:
                    // Pages were hidden by SetupPagesAndQuestion.
                    foreach (var page in _miniPages)
                    {
                        page.PageBackground.Visible = true;
                    }

                    // Setup the text audio.
                    _questionPromptAudio = InitializeAudio("Q1QuestionPromptAudio", AudioType.Interface);
                    break;

                // Highlight the words that are important in the question.
                // Then play the audio that discusses that fact.
                case 1:
                    // The target word comes from the question data and stays highlighted in the
                    // question text.
                    _question.HighlightText(_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].QuestionTargetWord, 1, false, true, true, 0);
                    StateManager.WaitFor(AudioManager.Play(_questionPromptAudio));

                    // Loaded while the question prompt plays and played in the next step.
                    _lookAtThisThesePagesAudio = InitializeAudio("Q1TargetPagePromptAudio", AudioType.Narration);
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_lookAtThisThesePagesAudio));
                    break;

                // Reading always follows these instructions for question 1.
                case 3:
                    // Move to the next state.
                    StateManager.GoToState(ReadBookToStudentState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1 only, after the book is read: narrates the thinking step and narrows the
        /// pages to the ones that matter for the current data set. It then shows the brain and
        /// waits for the student to press it.
        /// </summary>
        [State(Question1InstructionsForLookInBrainState)]
        public void Question1InstructionsForLookInBrain()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Pages stay visible while the thinking narration starts.
                    foreach (var page in _miniPages)
                    {
                        page.PageBackground.Visible = true;
                    }

                    // Setup the text audio.
                    _thinking1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Thinking1Audio", AudioType.Narration);
                    _thinking2Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Thinking2Audio", AudioType.Narration);
                    _thinking3Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Thinking3Audio", AudioType.Narration);
                    break;

                case 1:
                    // The brain is built hidden at (260, 30) and revealed in step 3.
                    _brains = InitializeGraphic("brain");
                    _brains.HighlightSprite = InitializeGraphic("brain_hi", _brains);

                    _brains.Location = new Point(260, 30);
                    _brains.Visible = false;

                    // Thinking1 and Thinking2 play as one sequence.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_thinking1Audio, _thinking2Audio)));
                    break;

                case 2:
                    // Data set 1 keeps only page 2. Data set 2 hides page 2 and slides page 1 into
                    // the third slot over 1000 with linear easing.
                    if (DataSet == 1)
                    {
                        _miniPages[0].PageBackground.Visible = false;
                        _miniPages[1].PageBackground.Visible = false;
                    }
                    else if (DataSet == 2)
                    {
                        _miniPages[2].PageBackground.Visible = false;
                        StateManager.WaitFor(_miniPages[1].PageBackground.MoveTo(_miniPagesLoc[2], 1000f, EaseType.Linear, 0));
                    }

                    // Thinking3 plays in this same step, after the data-set specific page changes.
                    StateManager.WaitFor(AudioManager.Play(_thinking3Audio));

                    // Attached here and removed in the brain press handler, so later plays of the
                    // shared click-here audio do not touch the brain after it is disposed.
                    _clickHereAudio.Started += ClickHereOnBrainAudioOnStarted;
                    _clickHereAudio.Stopped += ClickHereOnBrainAudioOnStopped;
                    break;

                case 3:
                    // The press handler creates the two-slot _thoughtBubbles array that
                    // Question1LookInBrain fills in its step 0. That stage would fail without it.
                    _brains.Visible = true;
                    _brains.Enable();
                    _brains.Pressed += (s, e) =>
                    {
                        // Set up the thought bubble animations.
                        _thoughtBubbles = new IAnimation[2];

                        // Remove the audio events.
                        _clickHereAudio.Started -= ClickHereOnBrainAudioOnStarted;
                        _clickHereAudio.Stopped -= ClickHereOnBrainAudioOnStopped;

                        // Go to the look in brain state.
                        StateManager.GoToState(Question1LookInBrainState);
                    };

                    // The click-here handlers attached in step 2 make the brain flash while this
                    // plays and leave it highlighted afterwards.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHereAudio));
                    break;

				case 4:
					// Highlight is set again here so the brain is lit while input is on.
					_brains.Highlight();
					EnableUserInput(15000);
					break;

				default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads each page whose ReadPage flag is set. For each such page it highlights the page,
        /// enlarges it, plays its audio with the text highlighted, then shrinks it back. Pages
        /// without the flag skip all their steps.
        /// </summary>
        [State(ReadBookToStudentState)]
        public void ReadBookToStudent()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reveals the pages hidden by SetupPagesAndQuestion for question 2; for
                    // question 1 they are already shown.
                    foreach (var page in _miniPages)
                    {
                        page.PageBackground.Visible = true;
                    }

                    break;

                case 1:
                    // Determine which pages need setting up.
                    if (_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page1"].ReadPage == true)
                    {
                        _page1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Page1Audio", AudioType.Narration);
                        // The whole page text is lit while the page is read.
                        _page1Audio.Started += (sender, args) => _miniPages[0].PageText.HighlightAllText();
                        _page1Audio.Stopped += (sender, args) => _miniPages[0].PageText.UnHighlightAllText();
                    }

                    if (_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page2"].ReadPage == true)
                    {
                        _page2Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Page2Audio", AudioType.Narration);
                        _page2Audio.Started += (sender, args) => _miniPages[1].PageText.HighlightAllText();
                        _page2Audio.Stopped += (sender, args) => _miniPages[1].PageText.UnHighlightAllText();
                    }

                    if (_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].Pages["Page3"].ReadPage == true)
                    {
                        _page3Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Page3Audio", AudioType.Narration);
                        _page3Audio.Started += (sender, args) => _miniPages[2].PageText.HighlightAllText();
                        _page3Audio.Stopped += (sender, args) => _miniPages[2].PageText.UnHighlightAllText();
                    }

                    break;

                // Highlight the pages
                case 2:
                    // Steps 2 to 5 handle page 1, 6 to 9 page 2 and 10 to 13 page 3, each as
                    // highlight, enlarge, read and shrink.
                    if (_page1Audio != null)
                    {
                        _pages[0].Highlight();
                        StateManager.WaitFor(Delay(DelayTime));
                    }
                    break;

                // Make the size bigger
                case 3:
                    if (_page1Audio != null)
                    {
                        // Enlarged layout: a 300 by 300 page with the ...2 font, width and text
                        // location, and the highlight sprite made larger.
                        _miniPages[0].SetPageAndTextSize(300, 300, _bookTextProps[DataSet - 1][_currentQuestionIndex][0].FontSize2, _bookTextProps[DataSet - 1][_currentQuestionIndex][0].Width2);
                        MakePageHighlightLargeSize(0);
                        _miniPages[0].PageBackground.Location = _miniPagesReadLoc[0];
                        _miniPages[0].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][0].Location2;
                        // Raised to 10 so the enlarged page draws over its neighbours.
                        _miniPages[0].PageBackground.ZIndex = ReadingPageZIndex;
                        StateManager.WaitFor(Delay(200));
                    }
                    break;

                // Read the text.
                case 4:
                    if (_page1Audio != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_page1Audio));
                    }
                    break;

                // Make it the normal size
                case 5:
                    if (_page1Audio != null)
                    {
                        // Restores the resting size, highlight, slot, text layout and z of 5.
                        _pages[0].Unhighlight();
                        _miniPages[0].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][0].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][0].Width1);
                        MakePageHighlightRegularSize(0);
                        _miniPages[0].PageBackground.Location = _miniPagesLoc[0];
                        // Text z is copied from the background while it is still at the reading
                        // value, and the background then drops to 5.
                        _miniPages[0].PageText.ZIndex = _miniPages[0].PageBackground.ZIndex;
                        _miniPages[0].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][0].Location1;
                        _miniPages[0].PageBackground.ZIndex = NormalPageZIndex;
                    }
                    break;

                case 6:
                    // Highlight the page.
                    if (_page2Audio != null)
                    {
                        _pages[1].Highlight();
                        StateManager.WaitFor(Delay(DelayTime));
                    }
                    break;

                // Make the page bigger.
                case 7:
                    if (_page2Audio != null)
                    {
                        _miniPages[1].SetPageAndTextSize(300, 300, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].FontSize2, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Width2);
                        MakePageHighlightLargeSize(1);
                        _miniPages[1].PageBackground.Location = _miniPagesReadLoc[1];
                        _miniPages[1].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Location2;
                        _miniPages[1].PageBackground.ZIndex = ReadingPageZIndex;
                        StateManager.WaitFor(Delay(200));
                    }
                    break;

                // Read the text.
                case 8:
                    if (_page2Audio != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_page2Audio));
                    }

                    break;

                // Make the page normal size.
                case 9:
                    if (_page2Audio != null)
                    {
                        _pages[1].Unhighlight();
                        _miniPages[1].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Width1);
                        MakePageHighlightRegularSize(1);
                        _miniPages[1].PageBackground.Location = _miniPagesLoc[1];
                        _miniPages[1].PageText.ZIndex = _miniPages[1].PageBackground.ZIndex;
                        _miniPages[1].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Location1;
                        _miniPages[1].PageBackground.ZIndex = NormalPageZIndex;
                    }
                    break;

                case 10:
                    // Highlight the page.
                    if (_page3Audio != null)
                    {
                        _pages[2].Highlight();
                        StateManager.WaitFor(Delay(DelayTime));
                    }
                    break;

                // make the page bigger.
                case 11:
                    if (_page3Audio != null)
                    {
                        _miniPages[2].SetPageAndTextSize(300, 300, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].FontSize2, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Width2);
                        MakePageHighlightLargeSize(2);
                        _miniPages[2].PageBackground.Location = _miniPagesReadLoc[2];
                        _miniPages[2].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Location2;
                        _miniPages[2].PageBackground.ZIndex = ReadingPageZIndex;
                        StateManager.WaitFor(Delay(200));
                    }
                    break;

                // Read the page
                case 12:
                    if (_page3Audio != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_page3Audio));
                    }

                    break;

                // Make the page normal size.
                case 13:
                    if (_page3Audio != null)
                    {
                        _pages[2].Unhighlight();
                        _miniPages[2].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Width1);
                        MakePageHighlightRegularSize(2);
                        _miniPages[2].PageBackground.Location = _miniPagesLoc[2];
                        _miniPages[2].PageText.ZIndex = _miniPages[2].PageBackground.ZIndex;
                        _miniPages[2].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Location1;
                        _miniPages[2].PageBackground.ZIndex = NormalPageZIndex;
                    }

                    break;

                // Page audio is disposed and set to null so the next question's ReadPage checks
                // start from null. Question 0 then goes to the brain step and the others go to
                // ShowQuestionAndAnswers.
                case 14:
                    if (_page1Audio != null)
                    {
                        _page1Audio.Dispose();
                        _page1Audio = null;
                    }
                    if (_page2Audio != null)
                    {
                        _page2Audio.Dispose();
                        _page2Audio = null;
                    }
                    if (_page3Audio != null)
                    {
                        _page3Audio.Dispose();
                        _page3Audio = null;
                    }

                    // Move to the next state.
                    StateManager.GoToState(_currentQuestionIndex == 0 ? Question1InstructionsForLookInBrainState : ShowQuestionAndAnswersState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 2: invites an answer and offers the brain as an extra-help button, then enables
        /// the answers and input.
        /// </summary>
        [State(Question2ChooseAnswerState)]
        public void Question2ChooseAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _nowYouAnswerThisQuestionAudio = InitializeAudio("ITIQ_33");
                    _ifYouWantExtraHelpClickHereAudio = InitializeAudio("ITIQ_34");
                    // The lambda reads the _brains field when the audio starts, so it highlights
                    // the brain created in step 1, not the one Question1CorrectAnswer disposed.
                    _ifYouWantExtraHelpClickHereAudio.Started += (sender, args) => _brains.Highlight();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_nowYouAnswerThisQuestionAudio));

                    // Recreated because Question1CorrectAnswer disposed the previous brain.
                    _brains = InitializeGraphic("brain");
                    _brains.HighlightSprite = InitializeGraphic("brain_hi", _brains);
                    break;

                case 2:
                    // Update the location and size of the brains.
                    _brains.Location = new Point(325, 180);
                    // Question 2's brain sits at (325, 180) at 150 by 120.
                    _brains.Resize(150, 120);

                    StateManager.WaitFor(AudioManager.Play(_ifYouWantExtraHelpClickHereAudio));

                    // Enable the brain button.
                    _brains.Enable();

                    // Pressing the brain opens Question2ExtraHelp.
                    _brains.Pressed += (s, e) => StateManager.GoToState(Question2ExtraHelpState);
                    break;

                case 3:
                    // Answer buttons were disabled since they were built.
                    foreach (var button in _answerButtons)
                    {
                        button.Enable();
                    }

                    StateManager.WaitFor(Delay(200));
                    break;

                case 4:
                    // Enable the rest of the buttons
                    EnableUserInput(15000);
                    // The prompt audios come from Question1ChooseAnswer. Their names trigger the
                    // answer highlighting and submit flashing in the audio overrides.
                    AudioManager.PlayInstruction(InitializeAudioSequence(_chooseTheBestAnswerAudio, _clickHereWhenDoneAudio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 3: only reveals the pages and goes on to read the question and answers.
        /// </summary>
        [State(Question3InstructionsState)]
        public void Question3Instructions()
        {
            int nextState;

            switch (StateManager.Interaction)
            {
                case 0:
                    foreach (var page in _miniPages)
                    {
                        page.PageBackground.Visible = true;
                    }

                    nextState = ShowQuestionAndAnswersState;
                    StateManager.GoToState(nextState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 3: clears any earlier choice flag, enables the answers and prompts for a
        /// choice.
        /// </summary>
        [State(Question3ChooseAnswerState)]
        public void Question3ChooseAnswer()
        {
            switch (StateManager.Interaction)
            {
                // Cleared so the ITIQ_17 prompt highlights the answers again.
                case 0:
                    // Clear the selected answer flag.
                    _answerSelected = false;

                    // Turn on the buttons
                    foreach (var button in _answerButtons)
                    {
                        button.Enable();
                    }

                    AudioManager.PlayInstruction(InitializeAudioSequence(_chooseTheBestAnswerAudio, _clickHereWhenDoneAudio));

                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1 only, after the brain is pressed: hides the pages, plays the right and then
        /// the left thought-bubble animations, and places a bubble graphic by each. It then
        /// narrates each bubble and the closing thinking audio before moving to answer choice.
        /// </summary>
        [State(Question1LookInBrainState)]
        public void Question1LookInBrain()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Bubble narration uses fixed Q1 keys; only the thinking keys use the question
                    // number.
                    _rightBubbleAudio = InitializeAudio("Q1RightBubbleAudio", AudioType.Narration);
                    _leftBubbleAudio = InitializeAudio("Q1LeftBubbleAudio", AudioType.Narration);
                    _thinking4Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Thinking4Audio", AudioType.Narration);

                    // Thinking5 exists only for data set 1; step 7 chooses the sequence the same
                    // way.
                    if (DataSet == 1)
                    {
                        _thinking5Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "Thinking5Audio", AudioType.Narration);
                    }

                    // Every page is hidden while the bubbles play.
                    foreach (var page in _pages)
                    {
                        page.Visible = false;
                    }

                    _brains.Disable();

                    DisableUserInput(true);

                    // Fills the array allocated in the brain press handler; slot 0 is the right
                    // bubble and slot 1 the left.
                    _thoughtBubbles[0] = InitializeAnimation("brain_right");
                    _thoughtBubbles[1] = InitializeAnimation("brain_left");
                    break;

                case 1:
                    StateManager.WaitFor(Delay(200));

                    // The right animation plays at (470, 25), and the right bubble graphic is
                    // placed at (470, -5) two steps later.
                    _thoughtBubbles[0].Location = new Point(470, 25);
                    _thoughtBubbles[0].Play();

                    // Bubble graphics are created now and placed in steps 2 and 4, after each
                    // animation starts.
                    _rightThoughtBubble = InitializeGraphic("Q1RightBubbleGraphic");
                    _rightThoughtBubbleHi = InitializeGraphic("Q1RightBubbleHiGraphic", _rightThoughtBubble);

                    _leftThoughtBubble = InitializeGraphic("Q1LeftBubbleGraphic");
                    _leftThoughtBubbleHi = InitializeGraphic("Q1LeftBubbleHiGraphic", _leftThoughtBubble);

                    _rightThoughtBubble.HighlightSprite = _rightThoughtBubbleHi;
                    _leftThoughtBubble.HighlightSprite = _leftThoughtBubbleHi;
                    break;

                case 2:
                    StateManager.WaitFor(Delay(200));

                    _rightThoughtBubble.Location = new Point(470, -5);
                    break;

                case 3:
                    StateManager.WaitFor(Delay(DelayTime));

                    // The left animation plays at (260, 25), and its graphic is placed at (32, -5)
                    // in step 4.
                    _thoughtBubbles[1].Location = new Point(260, 25);
                    _thoughtBubbles[1].Play();
                    break;

                case 4:
                    StateManager.WaitFor(Delay(200));

                    _leftThoughtBubble.Location = new Point(32, -5);
                    break;

                case 5:
                    // The right bubble is highlighted and its animation hidden in the same step as
                    // its narration.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_rightBubbleAudio));

                    _rightThoughtBubble.Highlight();

                    _brains.Unhighlight();
                    _thoughtBubbles[0].Visible = false;
                    break;

                case 6:
                    _rightThoughtBubble.Unhighlight();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_leftBubbleAudio));

                    _leftThoughtBubble.Highlight();

                    _thoughtBubbles[1].Visible = false;
                    break;

                case 7:
                    _leftThoughtBubble.Unhighlight();
                    // Data set 1 plays Thinking4 and Thinking5 together; data set 2 plays
                    // Thinking4 alone.
                    StateManager.WaitFor(DataSet == 1 ? AudioManager.Play(InitializeAudioSequence(_thinking4Audio, _thinking5Audio)) : AudioManager.Play(_thinking4Audio));
                    break;

                case 8:

                    var nextState = Question1ChooseAnswerState;
                    StateManager.GoToState(nextState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1: brings back the pages kept by the brain step, clears the bubbles and the
        /// brain, then enables the answers and prompts for a choice.
        /// </summary>
        [State(Question1ChooseAnswerState)]
        public void Question1ChooseAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Data set 1 re-shows page 2 and data set 2 pages 0 and 1, the same pages the
                    // brain step left in view.
                    if (DataSet == 1)
                        _miniPages[2].PageBackground.Visible = true;
                    else if (DataSet == 2)
                    {
                        _miniPages[0].PageBackground.Visible = true;
                        _miniPages[1].PageBackground.Visible = true;
                    }

                    _rightThoughtBubble.Visible = false;
                    _leftThoughtBubble.Visible = false;
                    _brains.Visible = false;
                    DisableUserInput(true);

                    // These two prompt audios are also used by questions 2 and 3.
                    _chooseTheBestAnswerAudio = InitializeAudio("ITIQ_17");
                    _clickHereWhenDoneAudio = InitializeAudio("ClickWhenDone", AudioType.Interface);
                    break;

                case 1:
                    foreach (var button in _answerButtons)
                    {
                        button.Enable();
                    }

                    // Turn on the buttons
                    EnableUserInput(15000);
                    // ITIQ_17 lights the answers while it plays and ClickWhenDone flashes the
                    // submit button, through the audio overrides.
                    AudioManager.PlayInstruction(InitializeAudioSequence(_chooseTheBestAnswerAudio, _clickHereWhenDoneAudio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1 wrong answer: greys the chosen answer, cuts every button off from
        /// AnswerSelected, plays feedback with the key pages highlighted, and leaves the correct
        /// answer as the only way on, through IncorrectToCorrect.
        /// </summary>
        [State(Question1IncorrectAnswerState)]
        public void Question1IncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Setting this does not affect question 1's routing; the next setup clears it.
                    _beenTo1stIncorrectAnswer = true;

                    AudioManager.InterruptAllAudio();

                    // Setup the text audio for this state.
                    _incorrectFeedback1AAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback1AAudio", AudioType.Interface);
                    _incorrectFeedback2AAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback2AAudio", AudioType.Interface);

                    // Deselect the selected answer.
                    _answerButtons[_selectedAnswer].Unhighlight();
                    // _selectedAnswer is read before it is reset in this step.
                    _answerButtons[_selectedAnswer].Disable(true);
                    // Grey text marks the rejected answer.
                    _answersText[_selectedAnswer].SetColor(145, 145, 145, 255);

                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        // With AnswerSelected removed from every button, pressing an answer no
                        // longer sets _selectedAnswer.
                        _answerButtons[i].Pressed -= AnswerSelected;
                        _answerButtons[i].Disable();
                    }

                    // Reset so the click-here handlers flash the correct answer instead of the
                    // submit button.
                    _selectedAnswer = -1;

                    break;

                // The incorrect sound effect plays at 0.5 volume before the feedback.
                case 1:
                    // Incorrect SFX
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectAudio, 0.5f)); break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectFeedback1AAudio));

                    // Highlights the pages the brain step kept for the current data set.
                    if (DataSet == 1)
                        _pages[2].Highlight();
                    else if (DataSet == 2)
                    {
                        _pages[0].Highlight();
                        _pages[1].Highlight();
                    }
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectFeedback2AAudio));
                    break;

                case 4:
                    // The correct button is highlighted and enabled, and pressing it runs
                    // IncorrectToCorrect.
                    AudioManager.PlayInstruction(_clickHereAudio);
                    _answerButtons[_correctAnswerIndex].Highlight();
                    _answerButtons[_correctAnswerIndex].Enable();
                    _answerButtons[_correctAnswerIndex].Pressed += IncorrectToCorrect;
                    break;

                case 5:
                    // Attached here; Question2IncorrectAnswer and Question3SecondIncorrect remove
                    // this pair before attaching it again.
                    _clickHereAudio.Started += IncorrectClickHereAudioOnStarted;
                    _clickHereAudio.Stopped += IncorrectClickHereAudioOnStopped;
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 1 correct: hides the other answers, praises the student, shows the inferential
        /// icon, tears down question 1's graphics and moves to question index 1.
        /// </summary>
        [State(Question1CorrectAnswerState)]
        public void Question1CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    AudioManager.InterruptAllAudio();

                    // Setup the text audio for this state.
                    _rightAudio = InitializeAudio("ITIQ_20", AudioType.Narration);
                    // _youLookedInTheBookAndYouThoughtAboutItAudio is reused by
                    // Question2CorrectAnswer. _thatsTheTrickToAnsweringInferentialQuestions and
                    // _youLookInTheBookAndYouDoYourOwnThinkingAudio are reused by
                    // Question3CorrectAnswer; every path to those stages passes through here
                    // first.
                    _youLookedInTheBookAndYouThoughtAboutItAudio = InitializeAudio("ITIQ_41");
                    _thatsTheTrickToAnsweringInferentialQuestions = InitializeAudio("ITIQ_22");
                    _youLookInTheBookAndYouDoYourOwnThinkingAudio = InitializeAudio("ITIQ_23");
                    _nowYouTryTheNextQuestionAudio = InitializeAudio("ITIQ_24");
                    break;

                case 1:
                    // Only the correct button and its text stay visible, and every button is
                    // disabled.
                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        // Turn off the other buttons.
                        if (i != _correctAnswerIndex)
                        {
                            _answerButtons[i].Visible = false;
                            _answersText[i].Visible = false;
                        }

                        _answerButtons[i].Disable();
                    }

                    _submitButton.Visible = false;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_rightAudio));

                    // Stops any flashing left by the click-here handlers after a wrong answer.
                    _answerButtons[_correctAnswerIndex].StopFlashing();
                    _answerButtons[_correctAnswerIndex].Highlight();
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_youLookedInTheBookAndYouThoughtAboutItAudio));

                    break;

                case 4:
                    // The brain is hidden at this point, but its highlight is set as the trick is
                    // explained.
                    _brains.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_thatsTheTrickToAnsweringInferentialQuestions));

                    // The icon is created once here, then shown and hidden again by the question 2
                    // and 3 correct stages.
                    _inferentialIcon = InitializeGraphic("inferential_icon");
                    break;

                case 5:
                    _inferentialIcon.Location = new Point(300, 475);
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_youLookInTheBookAndYouDoYourOwnThinkingAudio, _nowYouTryTheNextQuestionAudio)));
                    break;

                case 6:
                    // The bubble animations, question text and brain are disposed; the next setup
                    // creates a new question text.
                    foreach (var a in _thoughtBubbles)
                    {
                        a.Dispose();
                    }

                    _inferentialIcon.Visible = false;
                    _question.Dispose();
                    _brains.Dispose();
                    foreach (var page in _pages)
                    {
                        page.Visible = false;
                    }

                    // Cleared so question 2's prompts can light the answers.
                    _answerSelected = false;
                    break;

                case 7:
                    // The index moves on before setup runs again, so setup loads the next
                    // question's data.
                    _currentQuestionIndex++;
                    StateManager.GoToState(SetupPagesAndQuestionState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 2 extra help: stops everything, hides the pages and brain, shows a thinking
        /// bubble narrated with a cue-point highlight, then re-enables the answers and prompts
        /// again.
        /// </summary>
        [State(Question2ExtraHelpState)]
        public void Question2ExtraHelp()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    AudioManager.InterruptAllAudio();

                    // Extra help can be opened after an answer was picked, so the submit button is
                    // stopped and the choice flag cleared.
                    _submitButton.StopFlashing();
                    _submitButton.Disable();
                    _answerSelected = false;

                    foreach (var page in _pages)
                    {
                        page.Visible = false;
                    }

                    foreach (var b in _answerButtons)
                    {
                        var button = b;
                        button.Unhighlight();
                        button.Disable();
                    }

                    _brains.Visible = false;
                    _brains.Disable();

                    _thinkingBubble = InitializeGraphic("Q2ThinkingBubbleGraphic");
                    _thinkingBubbleHi = InitializeGraphic("Q2ThinkingBubbleHiGraphic", _thinkingBubble);
                    _thinkingBubble.HighlightSprite = _thinkingBubbleHi;

                    // Setup the text audio for this state.
                    _thinkingBubble1Audio = InitializeAudio("Q2Thinking1Audio", AudioType.Narration);
                    // The bubble lights when the narration reaches its cue point, not when it
                    // starts.
                    _thinkingBubble1Audio.CuePointReached +=
                        (sender, args) => _thinkingBubble.Highlight();

                    // Data set 1 has a second thinking clip; step 2 picks the sequence the same
                    // way.
                    if (DataSet == 1)
                    {
                        _thinkingBubble2Audio = InitializeAudio("Q2Thinking2Audio", AudioType.Narration);
                    }
                    
                    break;

                case 1:
                    // Positions the bubble graphic, then pauses 300 before the narration.
                    _thinkingBubble.Location = new Point(263.5, -5);
                    StateManager.WaitFor(Delay(300));
                    break;

                case 2:
                    StateManager.WaitFor(DataSet == 1 
                                        ? AudioManager.Play(InitializeAudioSequence(_thinkingBubble1Audio, _thinkingBubble2Audio))
                                        : AudioManager.Play(_thinkingBubble1Audio));

                    // Buttons are enabled while the narration plays.
                    foreach (var button in _answerButtons)
                    {
                        button.Enable();
                    }

                    break;

                case 3:
                    _thinkingBubble.Unhighlight();
                    // Ungreyed but left disabled; AnswerSelected enables it.
                    _submitButton.Ungray();
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(InitializeAudioSequence(_chooseTheBestAnswerAudio, _clickHereWhenDoneAudio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 2 wrong answer: greys the pick and cuts every button off from AnswerSelected,
        /// then plays the wrong-answer sound and feedback specific to the pick. It then names the
        /// right answer and leaves the correct button as the way on.
        /// </summary>
        [State(Question2IncorrectAnswerState)]
        public void Question2IncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _beenTo1stIncorrectAnswer = true;
                    AudioManager.InterruptAllAudio();

                    // Setup the text audio for this state.
                    _theRightAnswerIsAudio = InitializeAudio("ITIQ_39", AudioType.Narration);
                    // The feedback keys use the question number, for example
                    // Q2IncorrectFeedback1AAudio.
                    _incorrectFeedback1AAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback1AAudio", AudioType.Interface);
                    _incorrectFeedback2AAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback2AAudio", AudioType.Interface);

                    // Deselect the selected answer.
                    _answerButtons[_selectedAnswer].Unhighlight();
                    _answerButtons[_selectedAnswer].Disable(true);
                    _answersText[_selectedAnswer].SetColor(145, 145, 145, 255);

                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        _answerButtons[i].Pressed -= AnswerSelected;
                        _answerButtons[i].Disable();
                    }

                    break;

                case 1:
                    // Incorrect SFX
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectAudio, 0.5f));
                    break;

                case 2:
                    // The brain stays visible but can no longer open extra help.
                    _brains.Disable();

                    // Feedback 1A is for a wrong A and 2A for a wrong C; a wrong B plays neither
                    // here.
                    if (_selectedAnswer == 0)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectFeedback1AAudio));
                    }

                    if (_selectedAnswer == 2)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectFeedback2AAudio));
                    }

                    // Remove the "click here" audio events before they are added again.
                    _clickHereAudio.Started -= IncorrectClickHereAudioOnStarted;
                    // Question1IncorrectAnswer may already have attached this pair. Removing it
                    // first keeps a single copy when step 4 attaches it, and removing a handler
                    // that was never attached does nothing.
                    _clickHereAudio.Stopped -= IncorrectClickHereAudioOnStopped;
                    break;

                case 3:
                    IAudio correctAnswerAudio = null;

                    // Picks the narration of the right answer by position; it stays null only if
                    // _correctAnswerIndex is outside 0 to 2.
                    switch (_correctAnswerIndex)
                    {
                        case 0: correctAnswerAudio = _answerAAudio; break;
                        case 1: correctAnswerAudio = _answerBAudio; break;
                        case 2: correctAnswerAudio = _answerCAudio; break;
                    }

                    // Plays the right-answer lead-in, the right answer and the click-here prompt
                    // as one sequence.
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_theRightAnswerIsAudio, correctAnswerAudio, _clickHereAudio)));

                    _answerButtons[_correctAnswerIndex].Highlight();
                    _answerButtons[_correctAnswerIndex].Enable();
                    _answerButtons[_correctAnswerIndex].Pressed += IncorrectToCorrect;

                    // Reset after step 2 has used it, so the click-here handlers flash the correct
                    // answer.
                    _selectedAnswer = -1;
                    break;

                case 4:
                    // Add the audio events for when a student chooses an incorrect answer and is in the "click here" state.
                    _clickHereAudio.Started += IncorrectClickHereAudioOnStarted;
                    // Attached after the sequence that includes the click-here audio, so these
                    // handlers act on later plays of it.
                    _clickHereAudio.Stopped += IncorrectClickHereAudioOnStopped;
                    EnableUserInput(15000);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 2 correct: hides the other answers, brings back the pages and the inferential
        /// icon, highlights the key pages during feedback, then tears down and moves to question
        /// index 2.
        /// </summary>
        [State(Question2CorrectAnswerState)]
        public void Question2CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    AudioManager.InterruptAllAudio();

                    // Feedback keys use the question number, for example Q2CorrectFeedback1Audio.
                    _greatAudioAudio = InitializeAudio("ITIQ_40", AudioType.Narration);
                    _correctFeeback1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "CorrectFeedback1Audio", AudioType.Narration);
                    _correctFeeback2Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "CorrectFeedback2Audio", AudioType.Narration);
                    _tryOneMoreQuestionAudio = InitializeAudio("ITIQ_44", AudioType.Narration);
                    break;

                case 1:
                    // Only the correct answer stays visible, and every button is disabled.
                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        // Turn off the other buttons.
                        if (i != _correctAnswerIndex)
                        {
                            _answerButtons[i].Visible = false;
                            _answersText[i].Visible = false;
                        }

                        _answerButtons[i].Disable();
                    }

                    _submitButton.Visible = false;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_greatAudioAudio));

                    _answerButtons[_correctAnswerIndex].StopFlashing();
                    _answerButtons[_correctAnswerIndex].Highlight();

                    // Pages may have been hidden by Question2ExtraHelp.
                    foreach (var page in _pages)
                    {
                        page.Visible = true;
                    }

                    // The thinking bubble exists only if extra help was opened.
                    if (_thinkingBubble != null)
                        _thinkingBubble.Dispose();

                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_youLookedInTheBookAndYouThoughtAboutItAudio));

                    // The icon was created in Question1CorrectAnswer.
                    _inferentialIcon.Visible = true;
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_correctFeeback1Audio, _correctFeeback2Audio, _tryOneMoreQuestionAudio)));

                    // Data set 1 highlights page 2; data set 2 highlights pages 1 and 2.
                    if (DataSet == 1)
                    {
                        _pages[2].Highlight();
                    }
                    else if (DataSet == 2)
                    {
                        _pages[1].Highlight();
                        _pages[2].Highlight();
                    }
                    break;

                case 5:
                    // The icon is hidden, not disposed, because Question3CorrectAnswer shows it
                    // again.
                    _inferentialIcon.Visible = false;
                    _question.Dispose();
                    _brains.Dispose();

                    _currentQuestionIndex++;
                    StateManager.GoToState(SetupPagesAndQuestionState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Makes the page that the student is interacting with for the highlight sprite bigger.
        /// </summary>
        /// <param name="index">The index of the page.</param>
        private void MakePageHighlightLargeSize(int index)
        {
            // Make the highlight sprite bigger.
            _miniPages[index].PageBackground.HighlightSprite.Width = _miniPages[index].PageBackground.Width + 45.5;
            // The highlight grows by 45.5 on each axis and moves 22 up and left; for a page 300
            // wide it becomes 345.5 wide, starting 22 left of the page.
            _miniPages[index].PageBackground.HighlightSprite.Height = _miniPages[index].PageBackground.Height + 45.5;
            _miniPages[index].PageBackground.HighlightSprite.Location = new Point(-22, -22);
        }

        /// <summary>
        /// Makes the page that the student is interacting with for the highlight sprite normal size.
        /// </summary>
        /// <param name="index">The index of the page.</param>
        private void MakePageHighlightRegularSize(int index)
        {
            // Make the highlight sprite normal size.
            _miniPages[index].PageBackground.HighlightSprite.Width = _miniPages[index].PageBackground.Width + 27;
            // The highlight grows by 27 and moves 13.5, which is half of 27, up and left. A page
            // 200 wide gets a 227-wide highlight with an even 13.5 border, the same offset
            // SetupPagesAndQuestion sets.
            _miniPages[index].PageBackground.HighlightSprite.Height = _miniPages[index].PageBackground.Height + 27;
            _miniPages[index].PageBackground.HighlightSprite.Location = new Point(-13.5, -13.5);
        }

        /// <summary>
        /// Question 3 first wrong answer: greys the pick and takes it off AnswerSelected, then
        /// replays the method. It enlarges pages 1 and 2 in turn with key text highlighted,
        /// explains why the pick fails, and lets the student choose again from the remaining
        /// answers.
        /// </summary>
        [State(Question3FirstIncorrectState)]
        public void Question3FirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Setting this sends the next wrong submit to Question3SecondIncorrect.
                    _beenTo1stIncorrectAnswer = true;
                    AudioManager.InterruptAllAudio();

                    // Fixed lesson narration plus question-specific keys, for example
                    // Q3TextToHighlight1Audio.
                    _rememberThisIsAnInferentialQuestionAudio = InitializeAudio("ITIQ_49");
                    _youLookInTheBookAndYouThinkAboutItAudio = InitializeAudio("ITIQ_50");
                    _letsLookBackAtTheStoryFirstAudio = InitializeAudio("ITIQ_51");
                    _textToHighlight1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TextToHighlight1Audio", AudioType.Narration);
                    _textToHighlight2Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TextToHighlight2Audio", AudioType.Narration);
                    _nowUseYourBrainThinkAboutItAudio = InitializeAudio("ITIQ_55");
                    _incorrectFeedback1AAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback1AAudio", AudioType.Interface);
                    _incorrectFeedback1BAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "IncorrectFeedback1BAudio", AudioType.Interface);
                    _chooseTheRightAnswerAudio = InitializeAudio("ITIQ_58", AudioType.Narration);

                    // Deselect the selected answer.
                    _answerButtons[_selectedAnswer].Unhighlight();
                    _answerButtons[_selectedAnswer].Disable(true);
                    // Only the rejected button loses AnswerSelected, so the other two stay
                    // selectable for the second try.
                    _answerButtons[_selectedAnswer].Pressed -= AnswerSelected;
                    // Grey text marks the rejected answer.
                    _answersText[_selectedAnswer].SetColor(145, 145, 145, 255);
                    break;

                case 1:
                    // This is the "Remember..", "You look in the story and you think..", "Let's look back at the story first." audio
                    StateManager.WaitFor(AudioManager.Play(
                                                  InitializeAudioSequence(_rememberThisIsAnInferentialQuestionAudio,
                                                                          _youLookInTheBookAndYouThinkAboutItAudio,
                                                                          _letsLookBackAtTheStoryFirstAudio)));
                    break;

                // Highlight the second page.
                case 2:
                    // Page 1 is highlighted and the pause runs before it is enlarged.
                    _pages[1].Highlight();
                    StateManager.WaitFor(Delay(DelayTime));
                    break;

                // Enlarge the second page, and print the extra text.
                case 3:
                    // Page 1 is enlarged with the ...2 layout for this data set and question.
                    _miniPages[1].SetPageAndTextSize(300, 300, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].FontSize2, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Width2);
                    MakePageHighlightLargeSize(1);
                    // Placed 5 above page 2 so the enlarged page draws over it.
                    _miniPages[1].PageBackground.ZIndex = _miniPages[2].PageBackground.ZIndex + 5;
                    _miniPages[1].PageBackground.Location = _miniPagesReadLoc[1];
                    _miniPages[1].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Location2;
                    break;

                case 4:
                    // "Look at the words..."
                    StateManager.WaitFor(AudioManager.PlayInstruction(_textToHighlight1Audio));

                    // Highlight text on how you can find the answer.
                    _miniPages[1].PageText.HighlightText(_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].TextToHighlight1, 1, false, true, true, 0);
                    break;

                case 5:
                    // Restores page 1 to its resting size, slot and text layout, and clears its
                    // highlighted text.
                    _pages[1].Unhighlight();
                    _miniPages[1].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Width1);
                    MakePageHighlightRegularSize(1);
                    _miniPages[1].PageBackground.Location = _miniPagesLoc[1];
                    _miniPages[1].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][1].Location1;
                    _miniPages[1].PageText.UnHighlightAllText();
                    break;

                case 6:
                    _pages[2].Highlight();
                    StateManager.WaitFor(Delay(DelayTime));
                    break;

                // Enlarge the third page, and print the extra text.
                case 7:
                    _miniPages[2].SetPageAndTextSize(300, 300, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].FontSize2, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Width2);
                    MakePageHighlightLargeSize(2);
                    // Placed 5 above page 1 so the enlarged page draws over it.
                    _miniPages[2].PageBackground.ZIndex = _miniPages[1].PageBackground.ZIndex + 5;
                    _miniPages[2].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Location2;
                    _miniPages[2].PageBackground.Location = _miniPagesReadLoc[2];
                    break;

                case 8:
                    // Look back in the story and find out what...
                    StateManager.WaitFor(AudioManager.PlayInstruction(_textToHighlight2Audio));

                    // Highlight text on how you can find the answer.
                    _miniPages[2].PageText.HighlightText(_introToInferentialQuestionsData.QuestionDatas[_currentQuestionIndex].TextToHighlight2, 1, false, true, true, 0);
                    break;

                case 9:
                    _pages[2].Unhighlight();
                    _miniPages[2].SetPageAndTextSize(200, 200, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].FontSize1, _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Width1);
                    MakePageHighlightRegularSize(2);
                    _miniPages[2].PageBackground.Location = _miniPagesLoc[2];
                    _miniPages[2].PageText.Location = _bookTextProps[DataSet - 1][_currentQuestionIndex][2].Location1;
                    _miniPages[2].PageText.UnHighlightAllText();

                    // Page 2 is shrunk back and its highlight cleared before the brain prompt
                    // plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_nowUseYourBrainThinkAboutItAudio));
                    break;

                // Feedback 1A and 1B explain why the picked answer fails.
                case 10:
                    // Second and last bit is to explain why the first answer is not going to work.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_incorrectFeedback1AAudio, _incorrectFeedback1BAudio)));
                    break;

                case 11:
                    // Ungray is needed because the submit handler disabled the button on the
                    // wrong submit. It stays disabled until AnswerSelected enables it.
                    _submitButton.Ungray();
                    _submitButton.Disable();
                    AudioManager.PlayInstruction(InitializeAudioSequence(_chooseTheRightAnswerAudio, _clickHereWhenDoneAudio));

                    // Reset so the ITIQ_12 handler does not flash the submit button until a new
                    // answer is picked.
                    _selectedAnswer = -1;
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 3 second wrong answer: greys the pick, cuts every button off from
        /// AnswerSelected, names the right answer and makes the correct button go straight to
        /// Question3CorrectAnswer.
        /// </summary>
        [State(Question3SecondIncorrectState)]
        public void Question3SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Interrupt all audio.
                    AudioManager.InterruptAllAudio();

                    _noThatsNotRightAudio = InitializeAudio("ITIQ_59", AudioType.Narration);
                    _theRightAnswerIsAudio = InitializeAudio("ITIQ_39", AudioType.Narration);

                    // Deselect the selected answer.
                    _answerButtons[_selectedAnswer].Unhighlight();
                    _answerButtons[_selectedAnswer].Disable(true);

                    _answersText[_selectedAnswer].SetColor(145, 145, 145, 255);

                    // No answer can change _selectedAnswer after this.
                    foreach (var button in _answerButtons)
                    {
                        button.Pressed -= AnswerSelected;
                    }

                    // Remove the "click here" audio events before they are added again.
                    _clickHereAudio.Started -= IncorrectClickHereAudioOnStarted;
                    // Removed so that, if question 2's wrong-answer stage attached this pair, step
                    // 3 leaves a single copy.
                    _clickHereAudio.Stopped -= IncorrectClickHereAudioOnStopped;

                    // Reset after use so the click-here handlers flash the correct answer.
                    _selectedAnswer = -1;
                    break;

                case 1:
                    IAudio correctAnswerAudio = null;

                    // Picks the narration of the right answer, as in Question2IncorrectAnswer.
                    switch (_correctAnswerIndex)
                    {
                        case 0: correctAnswerAudio = _answerAAudio; break;
                        case 1: correctAnswerAudio = _answerBAudio; break;
                        case 2: correctAnswerAudio = _answerCAudio; break;
                    }

                    // Plays the rejection, the lead-in and the right answer as one sequence.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_noThatsNotRightAudio, _theRightAnswerIsAudio, correctAnswerAudio)));
                    break;

                case 2:
                    // The correct button is highlighted when the click-here prompt is played.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHereAudio));

                    _answerButtons[_correctAnswerIndex].Highlight();
                    break;

                case 3:
                    // Add the "click here" audio events.
                    _clickHereAudio.Started += IncorrectClickHereAudioOnStarted;
                    _clickHereAudio.Stopped += IncorrectClickHereAudioOnStopped;

                    // A lambda routes the correct press straight to Question3CorrectAnswer instead
                    // of going through IncorrectToCorrect.
                    _answerButtons[_correctAnswerIndex].Pressed += (s, e) => StateManager.GoToState(Question3CorrectAnswerState);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Question 3 correct and end of the activity: shows only the right answer, plays closing
        /// feedback with the inferential icon, plays the conclusion video and prompts the student
        /// to press Let's Go on the nav bar.
        /// </summary>
        [State(Question3CorrectAnswerState)]
        public void Question3CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    AudioManager.InterruptAllAudio();

                    _correctFeeback1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "CorrectFeedback1Audio", AudioType.Narration);
                    break;

                case 1:
                    // The button is lit and disabled so it cannot trigger another route.
                    _answerButtons[_correctAnswerIndex].StopFlashing();
                    _answerButtons[_correctAnswerIndex].Highlight();
                    _answerButtons[_correctAnswerIndex].Disable();

                    for (var i = 0; i < _answerButtons.Count; i++)
                    {
                        // Turn off the other buttons.
                        if (i != _correctAnswerIndex)
                        {
                            _answerButtons[i].Visible = false;
                            _answersText[i].Visible = false;
                        }

                        _answerButtons[i].Disable();
                    }

                    _submitButton.Visible = false;
                    break;

                case 2:
                    // _thatsTheTrickToAnsweringInferentialQuestions was loaded in
                    // Question1CorrectAnswer.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_correctFeeback1Audio, _thatsTheTrickToAnsweringInferentialQuestions)));
                    break;

                case 3:
                    // The icon from Question1CorrectAnswer is shown again.
                    _inferentialIcon.Visible = true;

                    StateManager.WaitFor(AudioManager.PlayInstruction(_youLookInTheBookAndYouDoYourOwnThinkingAudio));

                    // Loaded while the narration plays, then sized and played in steps 4 and 5.
                    _endVideo = InitializeVideo("ITIQ_conclusion");
                    break;

                case 4:
                    // Hide the pages.
                    foreach (var page in _pages)
                    {
                        page.Visible = false;
                    }

                    _clickLetsGo = InitializeAudio("ITIQ_letsgo", AudioType.Narration);

                    DisableUserInput(true);

                    // Sized like the intro video to fill the 800 by 600 screen.
                    _endVideo.Resize(800, 600, true);
                    _endVideo.Height = 600;
                    _endVideo.Location = Point.Origin;
                    break;

                case 5:
                    StateManager.WaitFor(_endVideo.Play());
                    break;

                case 6:
                    // Show the nav bar
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    // The nav bar is shown after the video with Let's Go enabled.
                    NavBar.LegacyShow(false, false);

                    // Delay just a bit.
                    StateManager.WaitFor(Delay(DelayTime));
                    break;

                case 7:
                    // The ITIQ_letsgo name makes AudioManager_AudioStarted enable input and flash
                    // Let's Go, and AudioManager_AudioStopped stops the flashing.
                    AudioManager.PlayInstruction(_clickLetsGo);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handler on the correct button after a wrong answer in questions 1 and 2. It stops the
        /// button flashing and routes to the correct stage for the current question.
        /// </summary>
        private void IncorrectToCorrect(object s, PressEventArgs e)
        {
            _answerButtons[_correctAnswerIndex].StopFlashing();
            // Removes itself so a second press cannot route again.
            _answerButtons[_correctAnswerIndex].Pressed -= IncorrectToCorrect;

            int nextState;

            // Same question-to-state mapping as the submit handler, with indexes outside 0 to 2
            // throwing.
            switch (_currentQuestionIndex)
            {
                case 0: nextState = Question1CorrectAnswerState; break;
                case 1: nextState = Question2CorrectAnswerState; break;
                case 2: nextState = Question3CorrectAnswerState; break;
                default: throw new ArgumentOutOfRangeException(string.Format("The question index: {0} was not handled.", _currentQuestionIndex));
            }

            StateManager.GoToState(nextState);
        }

        /// <summary>
        /// Pressed handler for every answer button. It records the pick, lights that button alone,
        /// reads the answer aloud and arms the submit button.
        /// </summary>
        private void AnswerSelected(object sender, PressEventArgs pressEventArgs)
        {
            // Reads back the position stored in Vars["index"] during setup; the sender must be an
            // IButtonSprite.
            var id = (int)((IButtonSprite)sender).Vars["index"];

            // A position outside the button list only logs a warning and leaves the current choice
            // unchanged.
            if (id < 0 || id >= _answerButtons.Count)
            {
                LoggingManager.WarnFormat("Invalid answer index selected: {0}", id);
                return;
            }

            // Setting _answerSelected stops the ITIQ_17 and ITIQ_58 prompts from relighting every
            // answer.
            _selectedAnswer = id;
            _answerSelected = true;

            // The chosen button is lit and every other button unlit, so exactly one answer shows
            // as picked.
            _answerButtons[_selectedAnswer].Highlight();
            for (var i = 0; i < _answerButtons.Count; i++)
            {
                if (i != _selectedAnswer)
                    _answerButtons[i].Unhighlight();
            }

            // Replays the chosen answer's narration; this call is not passed to WaitFor.
            switch (_selectedAnswer)
            {
                case 0:
                    AudioManager.Play(_answerAAudio);
                    break;
                case 1:
                    AudioManager.Play(_answerBAudio);
                    break;
                case 2:
                    AudioManager.Play(_answerCAudio);
                    break;
            }

            // Submit becomes enabled only here, so a submit press follows an answer pick.
            _submitButton.StopFlashing();
            _submitButton.Highlight();
            _submitButton.Enable();
            // _clickHereAudio is registered as the last instruction. Its ITIQ_12 name then flashes
            // the submit button in AudioManager_AudioStarted, because _selectedAnswer is now set.
            AudioManager.SetLastInstruction(_clickHereAudio);
        }

        /// <summary>
        /// Reacts to audio by name, matching the keys passed to InitializeAudio for the choose
        /// prompts, the click-here prompt, ClickWhenDone and the Let's Go prompt.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "ITIQ_17":
                case "ITIQ_58":
                    // Once an answer is picked, the prompts leave the button highlights alone.
                    if (_answerSelected) break;
                    foreach (var a in _answerButtons)
                    {
                        // Greyed buttons, the rejected answers, are skipped.
                        if (!a.IsGrayed)
                            a.Highlight();
                    }
                    break;

                case "ITIQ_12":
                    // Flashes the submit button only while an answer is picked.
                    if (_selectedAnswer != -1)
                        _submitButton.StartFlashing();
                    break;

                case "ClickWhenDone":
                    _submitButton.StartFlashing();
                    break;

                // Enables input and makes the nav bar's Let's Go button flash while the closing
                // prompt plays.
                case "ITIQ_letsgo":
                    EnableUserInput(15000);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Undoes the started-side effects when the same prompts stop.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "ITIQ_17":
                case "ITIQ_58":
                    if (_answerSelected) break;
                    foreach (var a in _answerButtons)
                    {
                        if (!a.IsGrayed)
                            a.Unhighlight();
                    }
                    break;

                case "ClickWhenDone":
                    _submitButton.StopFlashing();
                    break;

                case "ITIQ_letsgo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Attached in the brain step of question 1 and removed when the brain is pressed.
        /// </summary>
        private void ClickHereOnBrainAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Flash the brain while the audio that says to click on it is playing.
            _brains.StartFlashing();
        }

        /// <summary>
        /// The brain stays lit after the prompt so the student can still find it.
        /// </summary>
        private void ClickHereOnBrainAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            // Keep the brain highlighted once the audio is done.
            _brains.StopFlashing();
            _brains.Highlight();
        }

        /// <summary>
        /// After a wrong answer, a pending pick makes the submit button flash; with no pick, the
        /// correct answer flashes.
        /// </summary>
        private void IncorrectClickHereAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            if (_selectedAnswer != -1)
                _submitButton.StartFlashing();
            else
                _answerButtons[_correctAnswerIndex].StartFlashing();
        }

        /// <summary>
        /// With a pending pick the submit button keeps flashing. With no pick the correct answer
        /// stops flashing and stays highlighted.
        /// </summary>
        private void IncorrectClickHereAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (_selectedAnswer != -1)
                _submitButton.StartFlashing();
            else
            {
                _answerButtons[_correctAnswerIndex].StopFlashing();
                _answerButtons[_correctAnswerIndex].Highlight();
            }
        }
        #endregion
    }
}
