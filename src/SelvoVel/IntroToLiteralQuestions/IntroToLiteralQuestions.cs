/*
 * Runs a guided lesson on answering one literal question. It plays an intro video, reads the
 * question and its three answers aloud, shows three small book pages, enlarges the third and reads
 * its sentences, then lets the learner pick an answer and submit it. Each [State] method switches
 * on StateManager.Interaction and runs one step per case. StateManager.WaitFor holds the next step
 * until the returned playback finishes, and the default case calls RepeatInteraction. Control
 * moves from Introduction to StoryPage, then ChooseAnswer, then CorrectAnswer or IncorrectAnswer;
 * IncorrectAnswer leads only to CorrectAnswer. Graphics, audio, _selectedAnswer and
 * _correctAnswerIndex are set in earlier states and read by later states and handlers, so the
 * states depend on running in this order.
 */
using System.Collections.Generic;
using SelvoVel.LookInTheBook;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.IntroToLiteralQuestions
{
    [ProductFeature(Product.Language)]
    [ActivityVisibility(ReleaseLevel.Xcelerate, ReleaseVisibility.Hide)]
    public class IntroToLiteralQuestions : Activity
    {
        #region Constants
        #region Draggable Q constants
        /// <summary>
        /// The question text starts at (129, 314) and is 550 wide. Each answer button shares X =
        /// 129 and takes its row's Y from _answersY.
        /// </summary>
        private const int QuestionX = 129;
        private const int QuestionY = 314;
        private const int QuestionWidth = 550;
        private const int AnswerWidth = 440;
        /// <summary>
        /// Answer text is sized to AnswerWidth + AnswerLetterWidth, that is 440 + 33 = 473.
        /// </summary>
        private const int AnswerLetterWidth = 33;
        private const int QuestionTextSize = 24;

        /// <summary>
        /// These offsets place the enlarged-page frame 12 px up and left of the page. StoryPage
        /// step 10 sizes the page to the frame minus 24, which leaves a 12 px border on every side.
        /// </summary>
        private const int ExpandedHighlightOffsetX = -12;
        private const int ExpandedHighlightOffsetY = -12;
        #endregion

        #region General Constants
        /// <summary>
        /// Used both as the X offset of answer text inside its button and as the amount page text
        /// is narrowed relative to its page background.
        /// </summary>
        private const int TextPadding = 10;
        #endregion

        #region State Constants
        /// <summary>
        /// These ids link each [State] method to the targets passed to StateManager.GoToState.
        /// </summary>
        private const int IntroductionState = 1;
        private const int StoryPageState = 2;
        private const int ChooseAnswerState = 4;
        private const int IncorrectAnswerState = 5;
        private const int CorrectAnswerState = 6;
        #endregion
        #endregion

        #region Variables
        #region Data

        /// <summary>
        /// Filled once in the constructor. Only QuestionDatas[0] is ever read, so each dataset
        /// drives a single question.
        /// </summary>
        private readonly IntroToLiteralQuestionsData _introToLiteralQuestionsData;

        #region MiniBook

        /// <summary>
        /// Built in StoryPage step 1 from _pages. Index 2 is the target page: it gets highlighted,
        /// enlarged, and has its sentences highlighted.
        /// </summary>
        private LookInTheBook.Page[] _miniPages;

        /// <summary>
        /// Step 7 of StoryPage places page i at X = 75 + i * 225, giving 75, 300 and 525, all at Y
        /// = 25.
        /// </summary>
        private readonly Point _miniPagesLoc = new Point(75, 25);

        #endregion

        #region QuestionBox
        private readonly Point _questionBoxLoc = new Point(59, 211);
        /// <summary>
        /// Y of each answer button row. The array index matches the answer index, so 0, 1 and 2 are
        /// answers A, B and C.
        /// </summary>
        private readonly int[] _answersY = { 364, 405, 445 };

        private readonly Color _textHighlightColor = Colors.OrangeRed;

        /// <summary>
        /// The outer index is DataSet - 1, so only datasets 1 and 2 have entries. The inner index
        /// is the page index 0 to 2. StoryPage reads FontSize, Location and Color from these.
        /// </summary>
        private readonly BookTextOptions[][] _bookTextProps =
        {
            new[]
            {
                new BookTextOptions(new Point(25, 130), 305, 36, Colors.Black),                     //left page
                new BookTextOptions(new Point(25, 130), 305, 36, Colors.Black),                     //right page
                new BookTextOptions(new Point(25, 130), 645, 36, Colors.Black),                     //both pages
            },
            new[]
            {
                new BookTextOptions(new Point(7, 5), 305, 36, Colors.Black),            //left page
                new BookTextOptions(new Point(7, 5), 305, 36, Colors.Black),            //right page
                new BookTextOptions(new Point(7, 5), 645, 36, Colors.White),            //both pages
            }
        };
        #endregion

        /// <summary>
        /// -1 means no answer is chosen. AnswerSelected sets it to the pressed index, and
        /// IncorrectAnswer step 3 resets it to -1. The click-here handlers flash Submit when it is
        /// set and flash the correct answer when it is -1.
        /// </summary>
        private int _selectedAnswer = -1;
        #endregion
        #region Graphics

        private IGraphic _background;
        private IGraphic _videoBox;

        private IGraphic _literalText;
        private IGraphic _literalTextHighlight;
        private IGraphic _questionBox;

        /// <summary>
        /// Frame drawn around the enlarged target page, at ZIndex 99 so it sits above the pages at
        /// 5.
        /// </summary>
        private IGraphic _embiggenedPageHighlight;

        private IGraphic _literalIcon;

        /// <summary>
        /// Gray look for the Submit button. It is hidden until IncorrectAnswer grays the button,
        /// and it is disposed when the "ILQ_letsgo" audio stops.
        /// </summary>
        private IGraphic _grayButton;

        /// <summary>
        /// Three page backgrounds loaded in Introduction as Q1Page1Graphic to Q1Page3Graphic and
        /// wrapped into _miniPages in StoryPage.
        /// </summary>
        private IGraphic[] _pages;
        #endregion

        #region Buttons

        /// <summary>
        /// Filled in StoryPage step 1. Each button stores its own position in Vars["index"], which
        /// AnswerSelected reads back.
        /// </summary>
        private readonly List<IButtonSprite> _answerButtons = new List<IButtonSprite>();
        private IButtonSprite _submitButton;
        #endregion

        #region Videos

        private IVideo _introVideo;
        private IVideo _alexAnimation;
        private IVideo _endVideo;
        #endregion

        #region Audio

        private IAudio _questionAudio;
        private IAudio _answerAAudio;
        private IAudio _answerBAudio;
        private IAudio _answerCAudio;
        private IAudio _sentenceAudio1;
        private IAudio _sentenceAudio2;
        private IAudio _sentenceAudio3;
        private IAudio _questionPromptAudio;
        private IAudio _clickHereToLearnHowToAnswerLiteralQuestions;
        private IAudio _letsLookInTheBook;
        private IAudio _lookAtThisPage;
        private IAudio _letsLookAtTheQuestionAgain;
        private IAudio _heresABigHint;
        private IAudio _thenClickAnAnswer;
        private IAudio _clickHereWhenYouAreDone;
        private IAudio _clickHere;
        private IAudio _noTheAnswerIsRightInTheStory;
        private IAudio _heresTheRightAnswerItSaysTheSameThing;
        private IAudio _thatsIt;
        private IAudio _thatsTheTrickToAnsweringLiteralQuestions;
        private IAudio _youLookInTheBook;
        private IAudio _incorrectFeedback;
        private IAudio _correctFeedback;
        private IAudio _targetSentence;
        private IAudio _clickLetsGo;
        #endregion

        #region Text Fields

        private IText _questionText;
        private IText[] _answersText;

        /// <summary>
        /// Set from CorrectAnswerLetter: "A" gives 0, "B" gives 1, "C" gives 2. Any other letter
        /// leaves the default 0.
        /// </summary>
        private int _correctAnswerIndex;
        #endregion

        #endregion

        #region Workaround properties
        #region Workaround for LookInTheBook
        /// <summary>
        /// Read-only protected accessors that give derived classes access to these private fields.
        /// </summary>
        protected IGraphic _LiteralText { get { return _literalText; } }
        #endregion

        protected List<IButtonSprite> test_answerButton { get { return _answerButtons; } }

        protected IText[] _AnswersText { get { return _answersText; } }
        protected IButtonSprite _SubmitButton { get { return _submitButton; } }
        
        protected IntroToLiteralQuestionsData test_introToLiteralQuestionsData{get { return _introToLiteralQuestionsData; }}
        #endregion

        #region Initialization
        /// <summary>
        /// Loads the data for the current DataSet through a provider built on DynamicDataProvider.
        /// This happens once per activity, before any state runs.
        /// </summary>
        public IntroToLiteralQuestions(ActivityDependencies dependencies)
            : base(dependencies)
        {
            var dataProvider = new IntroToLiteralQuestionsDataProvider(DynamicDataProvider);
            _introToLiteralQuestionsData = dataProvider.GetDatasetData(DataSet);
        }
        #endregion

        #region States
        #region Introduction State
        [State(IntroductionState)]
        public void Introduction()
        {
            // Step 0 loads assets, step 1 places them, steps 2 to 5 play the intro video and then
            // the character animation, and steps 6 to 8 arm the "literal" text as the button that
            // leads on.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Input stays off through the videos. It is opened only in step 8, after
                        // the prompt has started.
                        DisableUserInput(true);

                        //Load graphics
                        _background = InitializeGraphic("background");
                        _videoBox = InitializeGraphic("video_box");

                        _literalText = InitializeGraphic("text_literal");
                        _literalTextHighlight = InitializeGraphic("text_literal_hi");

                        // Pages are loaded here so they are ready when StoryPage wraps them. The
                        // names run Q1Page1Graphic, Q1Page2Graphic and Q1Page3Graphic.
                        _pages = new IGraphic[3];
                        for (var i = 0; i < _pages.Length; i++)
                        {
                            _pages[i] = InitializeGraphic("Q1Page" + (i + 1) + "Graphic");
                        }

                        //Load Videos
                        _introVideo = InitializeVideo("ILQ_intro");


                        //Load Audio
                        _clickHereToLearnHowToAnswerLiteralQuestions = InitializeAudio("ILQ_2", AudioType.QuizSentence);
                        // The literal text flashes only while its prompt is playing, which tells
                        // the learner what to click.
                        _clickHereToLearnHowToAnswerLiteralQuestions.Started += (sender, args) => _literalText.StartFlashing();
                        _clickHereToLearnHowToAnswerLiteralQuestions.Stopped += (sender, args) => _literalText.StopFlashing();

                        break;
                    }
                case 1:
                    {
                        // The highlight sprite is attached before the text is enabled in step 7.
                        _literalText.HighlightSprite = _literalTextHighlight;

                        DisableUserInput(true);

                        //Immediately update visuals
                        _background.Location = new Point(0, 0);

                        _videoBox.Location = new Point(53, 95);

                        // The registration point is set to the video's center, so Location (400,
                        // 300) centers the video rather than placing its corner there.
                        _introVideo.RegPoint = new Point(_introVideo.Width / 2, _introVideo.Height / 2);
                        _introVideo.Location = new Point(400, 300);
                        break;
                    }
                case 2:
                    {
                        // WaitFor holds step 3 until the video ends. Step 3 then hides the box and
                        // disposes the video.
                        StateManager.WaitFor(_introVideo.Play());
                        break;
                    }
                case 3:
                    {
                        _videoBox.Visible = false;
                        _introVideo.Dispose();
                        break;
                    }
                case 4:
                    {
                        // The animation is loaded in its own step and played in the next one.
                        _alexAnimation = InitializeVideo("ILQ_alex_anim_1");
                        break;
                    }
                case 5:
                    {
                        _alexAnimation.Location = new Point(0, 0);
                        StateManager.WaitFor(_alexAnimation.Play());
                        break;
                    }
                case 6:
                    {
                        _alexAnimation.Dispose();

                        _literalText.Location = new Point(134, 168);

                        // The handler is attached only after the animation ends, and pressing is
                        // possible only once step 7 enables the text.
                        _literalText.Pressed += LiteralTextPressed;
                        break;
                    }
                case 7:
                    {
                        // PlayInstruction is not awaited, so the text becomes clickable while the
                        // prompt is still playing.
                        AudioManager.PlayInstruction(_clickHereToLearnHowToAnswerLiteralQuestions);
                        _literalText.Enable();
                        break;
                    }
                case 8:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// Interrupts all audio before leaving so the prompt does not keep playing into the story
        /// page. Then it jumps straight to StoryPage.
        /// </summary>
        private void LiteralTextPressed(object s, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(StoryPageState);
        }
        #endregion

        #region Story Page State
        [State(StoryPageState)]
        public void StoryPage()
        {
            // Step 0 loads assets and wires handlers, step 1 builds the question, answers and
            // pages, and steps 2 to 6 read the question and each answer. Steps 7 to 13 show the
            // pages, enlarge the target page and read its sentences, step 14 plays the hint
            // lead-in, and steps 15 and 16 point out the hint words before moving to ChooseAnswer.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _questionBox = InitializeGraphic("question_box");
                        _embiggenedPageHighlight = InitializeGraphic("embiggened_page_hi");

                        //Voiceover
                        _letsLookInTheBook = InitializeAudio("ILQ_4", AudioType.Scaffolding);
                        _lookAtThisPage = InitializeAudio("ILQ_5", AudioType.Scaffolding);
                        _letsLookAtTheQuestionAgain = InitializeAudio("ILQ_8", AudioType.Scaffolding);
                        _heresABigHint = InitializeAudio("Q1HintAudio", AudioType.Scaffolding);

                        // The gray sprite is created as part of the Submit button and starts
                        // hidden. It becomes the button's GraySprite and is shown by Gray() in
                        // IncorrectAnswer.
                        _submitButton = InitializeButtonSprite("submitButton", "submitHi", "submitDown");
                        _grayButton = InitializeGraphic("submitGray", _submitButton, false, true);
                        _grayButton.Visible = false;
                        _submitButton.GraySprite = _grayButton;

                        // Converts the answer letter to the 0 to 2 index used by _answerButtons
                        // and _answersText.
                        var correctAnswerLetter = _introToLiteralQuestionsData.QuestionDatas[0].CorrectAnswerLetter;
                        switch (correctAnswerLetter)
                        {
                            case "A":
                                _correctAnswerIndex = 0;
                                break;
                            case "B":
                                _correctAnswerIndex = 1;
                                break;
                            case "C":
                                _correctAnswerIndex = 2;
                                break;
                        }

                        // Runs when Submit is pressed. Submit is enabled only in AnswerSelected,
                        // so _selectedAnswer already holds 0, 1 or 2. The button is disabled first
                        // so a second press cannot start the next state twice.
                        _submitButton.Pressed += delegate
                        {
                            _submitButton.StopFlashing();
                            _submitButton.Unhighlight();
                            _submitButton.Disable(true);
                            StateManager.GoToState(_selectedAnswer == _correctAnswerIndex ? CorrectAnswerState : IncorrectAnswerState);
                        };

                        _questionAudio = InitializeAudio("Q1QuestionAudio", AudioType.QuizSentence);
                        _sentenceAudio1 = InitializeAudio("Q1TargetPageSentence1Audio", AudioType.QuizSentence);
                        // Each sentence audio highlights its own sentence on the target page while
                        // it plays and clears it when it stops. These lambdas read _miniPages,
                        // which is built in step 1, but they only run later, in steps 11 to 13.
                        _sentenceAudio1.Started += (sender, args) => _miniPages[2].PageText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[0], 1, false, false, true);
                        _sentenceAudio1.Stopped += (sender, args) => _miniPages[2].PageText.UnHighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[0], 1, false, false);
                        _sentenceAudio2 = InitializeAudio("Q1TargetPageSentence2Audio", AudioType.QuizSentence);
                        _sentenceAudio2.Started += (sender, args) => _miniPages[2].PageText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[1], 1, false, false, true);
                        _sentenceAudio2.Stopped += (sender, args) => _miniPages[2].PageText.UnHighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[1], 1, false, false);
                        // The third sentence is optional. Step 13 checks the same count before
                        // playing it.
                        if (_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences.Count > 2)
                        {
                            _sentenceAudio3 = InitializeAudio("Q1TargetPageSentence3Audio", AudioType.QuizSentence);
                            _sentenceAudio3.Started += (sender, args) => _miniPages[2].PageText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[2], 1, false, false, true);
                            _sentenceAudio3.Stopped += (sender, args) => _miniPages[2].PageText.UnHighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences[2], 1, false, false);
                        }

                        _answerAAudio = InitializeAudio("Q1AnswerAAudio", AudioType.QuizSentence);
                        _answerBAudio = InitializeAudio("Q1AnswerBAudio", AudioType.QuizSentence);
                        _answerCAudio = InitializeAudio("Q1AnswerCAudio", AudioType.QuizSentence);

                        break;
                    }
                case 1:
                    {
                        DisableUserInput(true);

                        //Immediately update visuals
                        _submitButton.Location = new Point(600, 393);

                        // Each page pairs its background with text built from the matching book
                        // sentence, sized with the FontSize for this dataset and page.
                        _miniPages = new LookInTheBook.Page[3];
                        _miniPages[0] = new LookInTheBook.Page(_pages[0], null, InitializeText(_introToLiteralQuestionsData.QuestionDatas[0].BookPagesSentences[0], _bookTextProps[DataSet - 1][0].FontSize));
                        _miniPages[1] = new LookInTheBook.Page(_pages[1], null, InitializeText(_introToLiteralQuestionsData.QuestionDatas[0].BookPagesSentences[1], _bookTextProps[DataSet - 1][1].FontSize));
                        _miniPages[2] = new LookInTheBook.Page(_pages[2], null, InitializeText(_introToLiteralQuestionsData.QuestionDatas[0].BookPagesSentences[2], _bookTextProps[DataSet - 1][2].FontSize));

                        // The literal button from the intro is no longer needed once the question
                        // screen is built.
                        _literalText.Dispose();

                        _questionBox.Location = new Point(_questionBoxLoc.X, _questionBoxLoc.Y);

                        _questionText = InitializeText(_introToLiteralQuestionsData.QuestionDatas[0].QuestionText, QuestionTextSize);
                        _questionText.Width = QuestionWidth;
                        _questionText.Location = new Point(QuestionX, QuestionY);
                        _questionText.SetHighlightColor(_textHighlightColor);

                        // Three answers are built. The count must match the three entries in
                        // _answersY and the A, B and C audio.
                        _answersText = new IText[3];
                        for (var i = 0; i < _answersText.Length; i++)
                        {
                            var button = InitializeButtonSprite("AnswerButton", "AnswerButtonHighlight", null);

                            // The dim sprite is a child of its button, placed at the button's
                            // origin so it covers the button exactly. It starts hidden.
                            var sprite = InitializeGraphic("AnswerButtonDim", button);
                            button.GraySprite = sprite;
                            button.GraySprite.Location = Point.Origin;
                            button.GraySprite.Visible = false;

                            _answerButtons.Add(button);
                        }

                        //assign answer backgrounds' properties
                        for (var i = 0; i < _answerButtons.Count; i++)
                        {
                            // Storing the index on the button lets one shared AnswerSelected
                            // handler know which answer was pressed.
                            _answerButtons[i].Vars["index"] = i;
                            _answerButtons[i].Pressed += AnswerSelected;

                            _answerButtons[i].Location = new Point(QuestionX, _answersY[i]);

                            // The text is a child of its button, so Location (10, 0) is relative
                            // to the button. Centering it vertically keeps it in the middle of the
                            // row.
                            _answersText[i] = InitializeText(_introToLiteralQuestionsData.QuestionDatas[0].Answers[i],
                                QuestionTextSize, _answerButtons[i]);
                            _answersText[i].Location = new Point(TextPadding, 0);
                            _answersText[i].Width = AnswerWidth + AnswerLetterWidth;
                            _answersText[i].SetColor(Colors.Black);
                            _answersText[i].SetHighlightColor(_textHighlightColor);
                            _answersText[i].VerticalContentAlignment = VerticalContentAlignment.Center;
                        }
                        break;
                    }
                case 2:
                    {
                        // Steps 2 to 5 move one highlight along the question and then answers A, B
                        // and C, each held until its audio ends.
                        _questionText.Highlight();
                        StateManager.WaitFor(AudioManager.Play(_questionAudio));
                        break;
                    }
                case 3:
                    {
                        _questionText.Unhighlight();
                        _answerButtons[0].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_answerAAudio));
                        break;
                    }
                case 4:
                    {
                        _answerButtons[0].Unhighlight();
                        _answerButtons[1].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_answerBAudio));
                        break;
                    }
                case 5:
                    {
                        _answerButtons[1].Unhighlight();
                        _answerButtons[2].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_answerCAudio));
                        break;
                    }
                case 6:
                    {
                        _answerButtons[2].Unhighlight();
                        StateManager.WaitFor(AudioManager.Play(_letsLookInTheBook));
                        break;
                    }
                case 7:
                    {
                        // The pages are forced to 200 by 200. Each page's text is made 10 px
                        // narrower than its page, placed at the dataset's offset, and given the
                        // same ZIndex as its page so it draws with it.
                        for (var i = 0; i < _miniPages.Length; i++)
                        {
                            _miniPages[i].PageBackground.Location = new Point(_miniPagesLoc.X + i * 225, _miniPagesLoc.Y);
                            _miniPages[i].PageBackground.ZIndex = 5;

                            //force this page size
                            _miniPages[i].SetPageSize(200, 200, 8);

                            _miniPages[i].PageText.Width = _miniPages[i].PageBackground.Width - TextPadding;
                            _miniPages[i].PageText.ZIndex = _miniPages[i].PageBackground.ZIndex;
                            _miniPages[i].PageText.Location = _bookTextProps[DataSet - 1][i].Location;
                            _miniPages[i].PageText.SetHighlightColor(_textHighlightColor);
                            _miniPages[i].PageText.SetColor(_bookTextProps[DataSet - 1][i].Color);
                        }
                        break;
                    }
                case 8:
                    {
                        // The target page is highlighted only while "look at this page" plays.
                        // Step 9 removes the highlight.
                        _miniPages[2].PageBackground.Highlight();
                        StateManager.WaitFor(AudioManager.Play(_lookAtThisPage));
                        break;
                    }
                case 9:
                    {
                        _miniPages[2].PageBackground.Unhighlight();
                        break;
                    }
                case 10:
                    {
                        //set page and background location
                        var pageWidth = _embiggenedPageHighlight.Width - 24;
                        _miniPages[2].SetPageSize(pageWidth, _embiggenedPageHighlight.Height - 24, 14);

                        _miniPages[2].PageBackground.Location = new Point(_miniPages[2].PageBackground.X - 100, _miniPages[2].PageBackground.Y);
                        _miniPages[2].PageText.Width = pageWidth - TextPadding;
                        if (DataSet == 1) _miniPages[2].PageText.Location = new Point(30, 210);

                        _embiggenedPageHighlight.Location = new Point(_miniPages[2].PageBackground.Location.X + ExpandedHighlightOffsetX, _miniPages[2].PageBackground.Location.Y + ExpandedHighlightOffsetY);
                        _embiggenedPageHighlight.ZIndex = 99;

                        break;
                    }
                case 11:
                    {
                        StateManager.WaitFor(AudioManager.Play(_sentenceAudio1));
                        break;
                    }
                case 12:
                    {
                        StateManager.WaitFor(AudioManager.Play(_sentenceAudio2));
                        break;
                    }
                case 13:
                    {
                        // With only two target sentences this step plays nothing.
                        if (_introToLiteralQuestionsData.QuestionDatas[0].TargetPageSentences.Count > 2)
                        {
                            StateManager.WaitFor(AudioManager.Play(_sentenceAudio3));
                        }
                        break;
                    }
                case 14:
                    {
                        // Both clips play as one sequence, so the next step waits for both to
                        // finish.
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_letsLookAtTheQuestionAgain, _heresABigHint)));
                        break;
                    }
                case 15:
                    {
                        // Highlights the hint words inside the question while their audio plays.
                        // The audio is played by name rather than from a field.
                        _questionText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].HintLineTarget, 1, false, false, true); 
                        StateManager.WaitFor(AudioManager.Play("Q1HintWordsAudio", AudioType.QuizSentence));
                        break;
                    }
                case 16:
                    {
                        // Re-applies the frame's position and ZIndex before handing control to
                        // ChooseAnswer.
                        _embiggenedPageHighlight.Location = new Point(_miniPages[2].PageBackground.Location.X + ExpandedHighlightOffsetX, _miniPages[2].PageBackground.Location.Y + ExpandedHighlightOffsetY);
                        _embiggenedPageHighlight.ZIndex = 99;

                        StateManager.GoToState(ChooseAnswerState);
                        break;
                    }
                case 17:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }
        #endregion

        #region Choose Answer State
        [State(ChooseAnswerState)]
        public void ChooseAnswer()
        {
            // Step 0 loads the prompts and wires the click-here handlers, step 1 plays the
            // question prompt, and step 2 enables the answers and input.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _questionPromptAudio = InitializeAudio("Q1QuestionPromptAudio", AudioType.Scaffolding);
                        _thenClickAnAnswer = InitializeAudio("ILQ_15", AudioType.Scaffolding);
                        _clickHere = InitializeAudio("ILQ_12", AudioType.Scaffolding);
                        // _clickHere is shared by IncorrectAnswer and, through SetLastInstruction
                        // in AnswerSelected, by repeated instructions. Its handlers choose what to
                        // flash from _selectedAnswer.
                        _clickHere.Started += IncorrectClickHereAudioOnStarted;
                        _clickHere.Stopped += IncorrectClickHereAudioOnStopped;
                        _clickHereWhenYouAreDone = InitializeAudio("ILQ_27", AudioType.Scaffolding);
                        _clickHereWhenYouAreDone.Started += (sender, args) => _submitButton.StartFlashing();
                        _clickHereWhenYouAreDone.Stopped += (sender, args) => _submitButton.StopFlashing();

                        // Clears any sentence highlights still left on the target page from the
                        // reading steps.
                        _miniPages[2].PageText.UnHighlightAllText();
                        break;
                    }
                case 1:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_questionPromptAudio, _thenClickAnAnswer)));
                        break;
                    }
                case 2:
                    {
                        StateManager.WaitFor(AudioManager.Play(_clickHereWhenYouAreDone));
                        // The answers are enabled while the Submit prompt plays. Submit itself
                        // stays disabled until an answer is chosen.
                        foreach (var answerButton in _answerButtons) answerButton.Enable();
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }
        #endregion

        #region Incorrect Answer State
        [State(IncorrectAnswerState)]
        public void IncorrectAnswer()
        {
            // Step 0 locks the screen and dims the wrong answer, steps 1 and 2 explain and read
            // the target sentence, steps 3 and 4 show and read the right answer, and steps 5 and 6
            // wait for the learner to press it.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Stops input and any playing audio. Submit is then disabled and grayed so
                        // it cannot be pressed again.
                        DisableUserInput(true);
                        AudioManager.InterruptAllAudio();
                        _submitButton.Disable();
                        _submitButton.Gray();

                        // The target-sentence audio is created only once, so entering this state
                        // again does not add more highlight handlers.
                        if (_targetSentence == null)
                        {
                            _targetSentence = InitializeAudio("Q1TargetSentenceAudio", AudioType.QuizSentence);
                            _targetSentence.Started += (sender, args) => _miniPages[2].PageText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetSentence, 1, false, false, true);
                            _targetSentence.Stopped += (sender, args) => _miniPages[2].PageText.UnHighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetSentence, 1, false, false);
                        }

                        _noTheAnswerIsRightInTheStory = InitializeAudio("ILQ_16", AudioType.Scaffolding);
                        _incorrectFeedback = InitializeAudio("Q1IncorrectFeedbackAudio", AudioType.Scaffolding);
                        _heresTheRightAnswerItSaysTheSameThing = InitializeAudio("ILQ_19", AudioType.Scaffolding);
                        _correctFeedback = InitializeAudio("Q1CorrectFeedbackAudio", AudioType.QuizSentence);
                        // _selectedAnswer here is the wrong choice that was submitted. Its text
                        // turns gray and its button is disabled so it cannot be picked again.
                        _answersText[_selectedAnswer].UnHighlightAllText();
                        _answersText[_selectedAnswer].SetColor(145, 145, 145, 255);
                        _answerButtons[_selectedAnswer].Unhighlight();
                        _answerButtons[_selectedAnswer].Disable(true);
                        break;
                    }
                case 1:
                    {
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_noTheAnswerIsRightInTheStory, _incorrectFeedback)));
                        break;
                    }
                case 2:
                    {
                        // The sentence is highlighted before the audio starts, in addition to the
                        // audio's own Started handler.
                        _miniPages[2].PageText.HighlightText(_introToLiteralQuestionsData.QuestionDatas[0].TargetSentence, 1, false, true, true);
                        StateManager.WaitFor(AudioManager.Play(_targetSentence));
                        break;
                    }
                case 3:
                    {
                        // Detaching AnswerSelected means later presses no longer change the
                        // selection or play answer audio. Only the correct button then gets a
                        // handler that goes straight to CorrectAnswer.
                        foreach (var answer in _answerButtons)
                        {
                            answer.Pressed -= AnswerSelected;
                            answer.Disable();
                        }
                        _answerButtons[_correctAnswerIndex].Pressed += delegate { StateManager.GoToState(CorrectAnswerState); };
                        // Resetting the selection to -1 makes the _clickHere handlers flash the
                        // correct answer instead of Submit.
                        _selectedAnswer = -1;
                        _answerButtons[_correctAnswerIndex].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_heresTheRightAnswerItSaysTheSameThing));
                        break;
                    }
                case 4:
                    {
                        StateManager.WaitFor(AudioManager.Play(_correctFeedback));
                        break;
                    }                              
                case 5:
                    {
                        // Not awaited, so the correct answer is enabled while the prompt plays.
                        AudioManager.PlayInstruction(_clickHere);
                        _answerButtons[_correctAnswerIndex].Enable();
                        break;
                    }
                case 6:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        /// <summary>
        /// With a selection the learner is pointed at Submit, and without one at the correct
        /// answer.
        /// </summary>
        private void IncorrectClickHereAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            if (_selectedAnswer != -1) _submitButton.StartFlashing();
            else _answerButtons[_correctAnswerIndex].StartFlashing();
        }

        /// <summary>
        /// When the correct answer stops flashing it is left highlighted, so it stays marked.
        /// </summary>
        private void IncorrectClickHereAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (_selectedAnswer != -1) _submitButton.StopFlashing();
            else
            {
                _answerButtons[_correctAnswerIndex].StopFlashing();
                _answerButtons[_correctAnswerIndex].Highlight();
            }
        }
        #endregion

        #region Correct Answer State
        [State(CorrectAnswerState)]
        public void CorrectAnswer()
        {
            // Step 0 loads the closing audio, steps 1 to 3 confirm the answer and explain the
            // idea, step 4 clears the question screen, step 5 plays the closing video, and steps 6
            // and 7 hand control to the navigation bar.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(true);
                        AudioManager.InterruptAllAudio();
                        _submitButton.Visible = false;

                        // _correctFeedback already exists if the learner came through
                        // IncorrectAnswer. It is created here only for a first-try correct answer.
                        if (_correctFeedback == null) _correctFeedback = InitializeAudio("Q1CorrectFeedbackAudio", AudioType.QuizSentence);
                        _thatsIt = InitializeAudio("ILQ_21", AudioType.QuizSentence);
                        _thatsTheTrickToAnsweringLiteralQuestions = InitializeAudio("ILQ_25", AudioType.Scaffolding);
                        _youLookInTheBook = InitializeAudio("ILQ_26", AudioType.Scaffolding);
                        _clickLetsGo = InitializeAudio("ILQ_letsgo", AudioType.Scaffolding);
                        break;
                    }
                case 1:
                    {
                        // Keeps only the correct answer visible and disables every button,
                        // including the correct one, so no further presses route anywhere.
                        _answerButtons[_correctAnswerIndex].StopFlashing();
                        _answerButtons[_correctAnswerIndex].Highlight();

                        for (var i = 0; i < _answerButtons.Count; i++)
                        {
                            if (i != _correctAnswerIndex)
                            {
                                _answerButtons[i].Visible = false;
                                _answersText[i].Visible = false;
                            }
                            _answerButtons[i].Disable();
                        }

                        DisableUserInput(true);

                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_thatsIt, _correctFeedback)));
                        break;
                    }
                case 2:
                    {
                        // The closing video and icon are loaded a step before they are used.
                        _endVideo = InitializeVideo("ILQ_conclusion");
                        _literalIcon = InitializeGraphic("literal_icon");
                        StateManager.WaitFor(AudioManager.Play(_thatsTheTrickToAnsweringLiteralQuestions));
                        break;
                    }
                case 3:
                    {
                        _literalIcon.Location = new Point(287, 505);
                        StateManager.WaitFor(AudioManager.Play(_youLookInTheBook));
                        break;
                    }
                case 4:
                    {
                        // Tears down the question screen before the closing video. The pages are
                        // cleaned up through their own Cleanup, and the answer buttons are hidden
                        // rather than disposed.
                        _embiggenedPageHighlight.Dispose();
                        foreach (var page in _miniPages)
                        {
                            page.Cleanup();
                        }
                        foreach (var button in _answerButtons) button.Visible = false;
                        _questionText.Visible = false;
                        _submitButton.Dispose();
                        _questionBox.Dispose();
                        _literalIcon.Dispose();

                        _videoBox.Location = new Point(53, 95);
                        break;
                    }
                case 5:
                    {
                        // Centers the closing video on (400, 300) in the same way as the intro
                        // video.
                        _endVideo.RegPoint = new Point(_endVideo.Width / 2, _endVideo.Height / 2);
                        _endVideo.Location = new Point(400, 300);

                        StateManager.WaitFor(_endVideo.Play());
                        break;
                    }
                case 6:
                    {
                        // The Next button is enabled and the nav bar is shown, then a 500 ms delay
                        // runs before the final prompt.
                        NavBar.EnableButton(NavBarButton.next, false);
                        NavBar.LegacyShow(false);
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 7:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGo));
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }
        #endregion
        #endregion

        #region Event Handling
        /// <summary>
        /// Audio is matched by name. The Next button flashes while the "ILQ_letsgo" prompt plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                #region Nav Bar

                case "ILQ_letsgo":
                    {
                        NavBar.StartFlashing(NavBarButton.next);
                        break;
                    }
                #endregion
            }
        }

        /// <summary>
        /// When the final prompt ends, Next stops flashing and the Submit button's gray sprite is
        /// disposed.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                #region Nav Bar
                case "ILQ_letsgo":
                    {
                        _grayButton.Dispose();
                        NavBar.StopFlashing(NavBarButton.next);
                        break;
                    }
                #endregion
            }
         
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the pressed button's stored index into _selectedAnswer and highlights only that
        /// button. It then replays that answer's audio without waiting and enables Submit. Setting
        /// _clickHere as the last instruction means a repeat prompt flashes Submit, because a
        /// selection now exists.
        /// </summary>
        private void AnswerSelected(object sender, PressEventArgs pressEventArgs)
        {
            //highlight actual button pressed
            _selectedAnswer = (int)((IButtonSprite)sender).Vars["index"];
            _answerButtons[_selectedAnswer].Highlight();

            //unhighlight other buttons
            for (var i = 0; i < _answerButtons.Count; i++)
            {
                if (i != _selectedAnswer) _answerButtons[i].Unhighlight();
            }

            //play audio based on selected answer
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

            //before enabling submit button, stop its flashing and highlight it
            _submitButton.StopFlashing();
            _submitButton.Highlight();
            _submitButton.Enable();

            AudioManager.SetLastInstruction(_clickHere);
        }
        #endregion
    }
}
