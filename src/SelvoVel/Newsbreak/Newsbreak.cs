/*
 * Runs a reading activity in which the learner reads a news article in a scrolling browser-style
 * page and then picks its main idea from four choices. The constructor loads the article and
 * answer data, and it may restore a saved first wrong answer. The state methods then form a
 * sequence of steps. Introduction plays a splash video and then moves to ReadArticle, which shows
 * a guided scroll demo and free reading. MainIdeaQuestion moves the article text into a narrower
 * pane beside the choices. A wrong answer leads to a narrated re-read and a retry, and a second
 * wrong answer leads to the correct answer being revealed. Each path ends in LetsGo, which saves
 * the score. The choice at list index 0 is always the correct one. Only the on-screen order is
 * shuffled, so every answer check compares indexes against 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Newsbreak
{
    [ProductFeature(Product.Reading)]
    [ActivityVisibility(ReleaseLevel.Production)]
    public class Newsbreak : Activity
    {
        /// <summary>
        /// State identifiers passed to the State attribute and to StateManager.GoToState; each
        /// value names one method below.
        /// </summary>
        protected const int IntroductionState = 1;
        protected const int ReadArticleState = 2;
        protected const int MainIdeaQuestionState = 3;
        protected const int CorrectAnswerState = 4;
        protected const int FirstIncorrectAnswerState = 5;
        protected const int SecondIncorrectAnswerState = 6;
        protected const int LetsGoState = 7;

        /// <summary>
        /// Stage size in pixels; layout math below subtracts margins, header height and column
        /// widths from these.
        /// </summary>
        private const int ACTIVITY_WIDTH = 800;
        private const int ACTIVITY_HEIGHT = 600;

        private const int TOP_MARGIN = 25;
        private const int SIDE_MARGIN = 40;

        /// <summary>
        /// Article column width, reused as the question-screen article pane width in SetupQuestion.
        /// </summary>
        private const int ARTICLE_BODY_WIDTH = 410;
        private const int COL_MARGIN = 25;
        private const int BOTTOM_MARGIN = 60;

        private const int QUESTION_COL_MARGIN = 20;

        private const int SCROLL_WIDTH = 25;

        private const int NUM_QUESTION_CHOICES = 4;

        private const int SCROLL_TIME = 1000;

        /// <summary>
        /// Passed to EnableUserInput once the guided scroll demo ends, in milliseconds (two
        /// minutes).
        /// </summary>
        private const int READ_ARTICLE_TIMEOUT = 120000;
        
        private const double TITLE_FONT_SIZE = 40d;
        private const double QUESTION_TITLE_FONT_SIZE = 23d;
        private const double CAPTION_FONT_SIZE = 12d;
        private const double HEADER_FONT_SIZE = 14d;
        private const double BYLINE_FONT_SIZE = 14d;
        private const double ARTICLE_BODY_FONT_SIZE = 14.5;
        private const double QUESTION_CHOICE_FONT_SIZE = 14d;

        private const FontFamily DEFAULT_FONT = FontFamily.Arial;
        private const FontFamily DEFAULT_FONT_BOLD = FontFamily.ArialBold;

        /// <summary>
        /// Separates paragraphs in the article body; paragraph counting, per-paragraph narration
        /// highlighting and paragraph audio numbering all depend on it.
        /// </summary>
        private const string PARAGRAPH_DELIMITER = "\n\n";

        /// <summary>
        /// Key used both to restore a saved first wrong answer in the constructor and to send and
        /// clear it as progress data.
        /// </summary>
        private const string FIRST_ANSWER_KEY = "first_answer";

       
        
        private readonly IVerticalScrollPaneFactory _scrollPaneFactory;
        private IVerticalScrollPane _scrollPane;
        private IVerticalScrollPane _questionScrollPane;
        private readonly IVideo _splashScreen;
        private IGraphic _browserHeader;
        private IGraphic _articleImage;
        private IButtonSprite _upButton;
        private IButtonSprite _downButton;
        private IButtonSprite _downButtonQuestion;
        private IButtonSprite _checkButton;
        private IButtonSprite _submitQuestionButton;
        /// <summary>
        /// Markers, texts and rectangles are filled in the same loop, so one index refers to the
        /// same choice in all three lists and in _questionChoiceStrings.
        /// </summary>
        private readonly List<IButtonSprite> _questionMarkers;
        private IAudio _instruct3;
        private IAudio _instruct3A;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct12;
        private IAudio _instruct13;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _correctSFX;
        private IAudio _incorrectSFX;
        private IAudio _nextNarration;
        private IAudio _correctMainIdeaAudio;
        private IText _titleText;
        private IText _byLineText;
        private IText _publishedDateText;
        private IText _articleBodyText;
        private IText _copyrightText;
        private IText _photoCaptionText;
        private IText _mainIdeaQuestionText;
        private readonly List<IText> _questionChoiceTexts;
        private IRectangleSprite _layoutRectangle;
        private IRectangleSprite _questionLayout;
        private readonly List<IRectangleSprite> _questionChoiceRectangles;
        private readonly string _articleTitle;
        private readonly string _byLine;
        private readonly string _publishedDate;
        private readonly string _articleBody;
        private readonly string _copyright;
        private readonly string _photoCaption;
        private readonly string _skillName;
        private readonly string _mainIdeaPrompt;
        /// <summary>
        /// Ordered pairs of text element and audio key narrated on a first wrong answer; the
        /// article body entry has a null key, which becomes the first paragraph's audio.
        /// </summary>
        private Dictionary<IText, string> _narrationItems;
        private readonly QuaviTix.Color _scrollBarColor = new QuaviTix.Color(204, 204, 204);
        private readonly QuaviTix.Color _scrollBarSliderColor = new QuaviTix.Color(153, 153, 153);
        private readonly QuaviTix.Color _scrollBarSliderPressedColor = new QuaviTix.Color(106, 106, 106);
        /// <summary>
        /// Orange highlight used for narration highlighting and for marking the correct answer.
        /// </summary>
        private readonly QuaviTix.Color _orangeHighlightColor = new QuaviTix.Color(236, 104, 0);
        private readonly QuaviTix.Color _questionPaneColor = new QuaviTix.Color(250, 250, 250);

        /// <summary>
        /// Index 0 holds the correct answer and 1 to 3 the distractors; answer checks rely on this
        /// order.
        /// </summary>
        private readonly List<string> _questionChoiceStrings;
        private IText _curNarrationText;
        private IText _nextNarrationText;
        

        private int _rightColX;
        private int _rightColWidth;
        private int _numIncorrectAnswers;

        /// <summary>
        /// Position in _narrationItems of the text now being narrated.
        /// </summary>
        private int _curNarrationIndex;
        /// <summary>
        /// Counts paragraphs already narrated; narration ends when it reaches _numParagraphs.
        /// </summary>
        private int _curParagraphIndex;
        /// <summary>
        /// Character offset in _articleBody where the next paragraph to highlight starts.
        /// </summary>
        private int _curParagraphStringIndex;

        /// <summary>
        /// Index of the choice the learner pressed, or -1 when none; the submit handler ignores
        /// presses while it is -1.
        /// </summary>
        private int _curChoiceIndex = -1;
        /// <summary>
        /// Index of the first wrong choice, kept disabled when the choices are re-enabled after the
        /// re-read.
        /// </summary>
        private int _firstIncorrectIndex;
        private readonly int _numParagraphs;

        private Dictionary<string, ActivityPercentageData> _percentageData;
        private Dictionary<string, string> _dataToStore;
        /// <summary>
        /// True when a saved first wrong answer was restored; the article reading step is then
        /// skipped and the flow goes straight to the re-read.
        /// </summary>
        private readonly bool _skipFirstRead;

        /// <summary>
        /// These accessors expose private controls to derived classes without making the fields
        /// themselves settable.
        /// </summary>
        protected IButtonSprite Test_checkButton => _checkButton;

        protected IButtonSprite Test_submitQuestionButton => _submitQuestionButton;

        protected IVerticalScrollPane Test_scrollPane => _scrollPane;

        protected IVerticalScrollPane Test_questionScrollPane => _questionScrollPane;

        protected List<IRectangleSprite> Test_questionChoiceRectangles => _questionChoiceRectangles;

        public Newsbreak(ActivityDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies)
        {
            _scrollPaneFactory = scrollPaneFactory;
            // The splash video and fixed graphics are created here, while the article image is
            // created later in State_Introduction, so that it is only made when the article page
            // will be built.
            _splashScreen = InitializeVideo("splashScreen");
            var newsbreakDataProvider = new NewsbreakDataProvider(base.DynamicDataProvider);
            // DataSet chooses which article, question and answers are loaded.
            NewsbreakDataPOCOs articleData = newsbreakDataProvider.GetDatasetData(DataSet);
            _articleTitle = articleData.ArticleTitle;
            _byLine = articleData.ArticleByline;
            _publishedDate = articleData.ArticlePublicationDate;
            _articleBody = articleData.ArticleText;
            _photoCaption = articleData.PhotoCaption;
            _skillName = articleData.SkillName;
            _mainIdeaPrompt = articleData.QuestionPrompt;
            _questionChoiceStrings = new List<string>
            {
                articleData.CorrectAnswer,
                articleData.Distractor1,
                articleData.Distractor2,
                articleData.Distractor3
            };
            // Built with DateTime.Now, so the year shown is the year the activity was created.
            _copyright = $"Copyright {DateTime.Now.Year} Associated Press. All rights reserved. This material may not be published, broadcast, rewritten, or redistributed.";
            // One more than the number of delimiters; for example, "A\n\nB\n\nC" holds two
            // delimiters and so gives 3 paragraphs.
            _numParagraphs = _articleBody.NumberOfInstances(PARAGRAPH_DELIMITER) + 1;
            // One skill with one possible point; NumCorrect is set only when the learner submits
            // the correct answer.
            _percentageData = new Dictionary<string, ActivityPercentageData>
            {
                {_skillName, new ActivityPercentageData {NumCorrect = 0, NumPossible = 1}}
            };
            _questionChoiceRectangles = new List<IRectangleSprite>();
            _questionMarkers = new List<IButtonSprite>();
            _questionChoiceTexts = new List<IText>();
            _browserHeader = InitializeGraphic("browser_header");
            // Passes _browserHeader as the second argument, so that the second header graphic is
            // created with it as parent.
            InitializeGraphic("browser_header_b", _browserHeader);
            _upButton = InitializeButtonSprite("up_button", null, "up_button_down");
            _downButton = InitializeButtonSprite("down_button", null, "down_button_down");
            _downButtonQuestion = InitializeButtonSprite("down_button_question", null, "down_button_question_down");

            // Restores a first wrong answer saved by an earlier run. An empty or missing value
            // leaves _skipFirstRead false. Any exception, such as a non-numeric or out-of-range
            // value in Convert.ToInt16, also leaves it false, so the activity starts from the
            // beginning.
            try
            {
                string dataFirstAnswer = GetActivitySpecific(FIRST_ANSWER_KEY);
                if (dataFirstAnswer == null || dataFirstAnswer.Equals(""))
                    return;

                Int16 firstAnswer = Convert.ToInt16(dataFirstAnswer);
                // Only 1 to 3 are accepted, because 0 is the correct answer and the upper bound
                // equals the number of choices; for example, a saved "2" restores distractor 2.
                if (firstAnswer <= 0 || firstAnswer >= NUM_QUESTION_CHOICES)
                    return;

                // Records the restored answer as attempt 1, so that the next submission is
                // numbered attempt 2 by SubmitQuestionButtonOnPressed.
                ActivityPercentageData newPercentageData = _percentageData[_skillName]; 
                newPercentageData.Responses.Add(new ActivityQuestionInfo
                {
                    AttemptNumber = 1,
                    QuestionNumber = 1,
                    Response = firstAnswer
                });
                _firstIncorrectIndex = firstAnswer;
                _skipFirstRead = true;
                // Starting at 1 means the next wrong answer goes to SecondIncorrectAnswerState and
                // a later correct answer scores 0.
                _numIncorrectAnswers = 1;
            }
            catch
            {
                _skipFirstRead = false;
            }
        }

        #region states
        /// <summary>
        /// Each case runs on a separate interaction. WaitFor holds the state until the given task
        /// finishes, and the default case repeats the last interaction until a transition is made.
        /// </summary>
        [State(IntroductionState)]
        public void State_Introduction()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The download must finish before interaction 1 plays the video.
                    StateManager.WaitFor(_splashScreen.Download());
                    // The restore path never builds the article page, so the image is only loaded
                    // when the article will be read.
                    if (!_skipFirstRead)
                        _articleImage = InitializeGraphic("ArticleImage" + DataSet);
                    _browserHeader.Resize(ACTIVITY_WIDTH, _browserHeader.Height);
                    _browserHeader.Location = Point.Origin;
                    _browserHeader.ZIndex = 100;
                    // The header stays hidden while the splash plays and is shown by the reading
                    // or question state.
                    _browserHeader.Visible = false;
                    break;

                case 1:
                    _splashScreen.Location = Point.Origin;
                    StateManager.WaitFor(_splashScreen.Play());
                    break;

                case 2:
                    StateManager.WaitFor(Delay(500, true));
                    break;

                case 3:
                    _splashScreen.Dispose();
                    // A full-stage white rectangle hides whatever was behind the splash once the
                    // splash is disposed.
                    InitializeRectangleSprite(new Rect(0, 0, ACTIVITY_WIDTH, ACTIVITY_HEIGHT)).SetColor(Colors.White);
                    // A restored wrong answer skips reading and goes to the question screen, which
                    // then forwards to the re-read.
                    StateManager.GoToState(_skipFirstRead ? MainIdeaQuestionState : ReadArticleState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ReadArticleState)]
        public void State_ReadArticle()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct3 = InitializeAudio("Instruct3");
                    break;

                case 1:
                    SetupScrollPane();
                    _browserHeader.Visible = true;
                    // Scroll controls stay hidden during the scripted demo and come back in
                    // interaction 6, so the learner cannot scroll while the pane is being moved.
                    _scrollPane.SliderButton.Visible = false;
                    _scrollPane.DownButton.Visible = false;
                    _scrollPane.UpButton.Visible = false;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    break;

                case 3:
                    _instruct3A = InitializeAudio("Instruct3a");
                    // The check button flashes only while Instruct3a plays, drawing attention to
                    // it at the bottom of the page.
                    _instruct3A.Started += (sender, args) => _checkButton.StartFlashing();
                    _instruct3A.Stopped += (sender, args) => _checkButton.StopFlashing();
                    // Scrolls to the bottom of the content; for example, a 60-high header and a
                    // 1200-high layout give 1200 + 60 - 600 = 660.
                    StateManager.WaitFor(_scrollPane.SmoothScrollTo(_browserHeader.Height + _layoutRectangle.Height - ACTIVITY_HEIGHT, SCROLL_TIME));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3A));
                    break;

                case 5:
                    // Scrolls back to the top from the same bottom offset computed in interaction
                    // 3.
                    StateManager.WaitFor(_scrollPane.SmoothScrollTo(0, SCROLL_TIME, _browserHeader.Height + _layoutRectangle.Height - ACTIVITY_HEIGHT));
                    break;

                case 6:
                    // From here the learner reads freely; the check button's PressEnded handler in
                    // SetupScrollPane moves to MainIdeaQuestionState.
                    EnableUserInput(READ_ARTICLE_TIMEOUT);
                    _scrollPane.SliderButton.Visible = true;
                    _scrollPane.DownButton.Visible = true;
                    _scrollPane.UpButton.Visible = true;
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(MainIdeaQuestionState)]
        public void State_MainIdeaQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Only the reading path has a scroll pane and check button to remove; on the
                    // restore path both are still null.
                    if (!_skipFirstRead)
                    {
                        _scrollPane.Visible = false;
                        _checkButton.Dispose();
                    }
                    SetupQuestion();
                    DisableUserInput(true);

                    _browserHeader.Visible = true;
                    _questionLayout.Visible = true;
                    _questionScrollPane.Visible = true;

                    // Instruct6 is only loaded and played for a first attempt.
                    if (_numIncorrectAnswers == 0)
                        _instruct6 = InitializeAudio("Instruct6");
                    break;

                case 1:
                    // The restored path shows the question screen and then jumps to the re-read
                    // without playing the question prompts.
                    if (_skipFirstRead)
                    {
                        StateManager.GoToState(FirstIncorrectAnswerState);
                    }
                    break;

                case 2:
                    EnableUserInput(15000);
                    break;

                case 3:
                    if (_numIncorrectAnswers == 0)
                        StateManager.WaitFor(AudioManager.Play(_instruct6));
                    _instruct7 = InitializeAudio("Instruct7");
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectAnswerState)]
        public void State_CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instruct8 = InitializeAudio("Instruct8");
                    _instruct9 = InitializeAudio("Instruct9");
                    _correctSFX = InitializeAudio("CorrectSFX");

                    // Disabling every choice stops further selection once the answer is accepted.
                    foreach (var questionChoiceRectangle in _questionChoiceRectangles)
                        questionChoiceRectangle.Disable();

                    _questionChoiceTexts[0].SetHighlightColor(_orangeHighlightColor);
                    _questionChoiceTexts[0].Highlight();

                    _submitQuestionButton.Gray();
                    _submitQuestionButton.Disable();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_correctSFX, _instruct8, _instruct9)));
                    break;

                case 2:
                    StateManager.GoToState(LetsGoState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        
        /// <summary>
        /// Narrates the title, byline, optional date and then each body paragraph, highlighting
        /// each part as its audio plays. Interactions 3, 4 and 5 form a loop that highlights, plays
        /// and advances. Interaction 6 runs after the last paragraph and re-enables the choices
        /// that remain. Next-item audio is loaded one step ahead of playback.
        /// </summary>
        [State(FirstIncorrectAnswerState)]
        public void State_FirstIncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // Entries are added in reading order, and ElementAt walks them by position.
                    _narrationItems = new Dictionary<IText, string>
                    {
                        {_titleText,     "ArticleTitle"},
                        {_byLineText,    "ArticleByline"}
                    };
                    // The date entry exists only when InitArticleText created a date text.
                    if (_publishedDateText != null)
                    {
                        _narrationItems.Add(_publishedDateText, "ArticleDate");
                    }
                    _narrationItems.Add(_articleBodyText, null);

                    var curNarration = _narrationItems.ElementAt(0);
                    _curNarrationText = curNarration.Key;

                    _instruct10 = InitializeAudio("Instruct10");
                    _instruct11 = InitializeAudio("Instruct11");
                    _instruct12 = InitializeAudio("Instruct12");
                    _incorrectSFX = InitializeAudio("IncorrectSFX");
                    // Loads the audio for the first entry, "ArticleTitle"; from then on
                    // interaction 4 loads the audio one entry ahead.
                    _nextNarration = InitializeAudio(curNarration.Value);

                    _mainIdeaQuestionText.Gray();
                    foreach (var questionChoice in _questionChoiceTexts)
                        questionChoice.Gray();
                    // Choices are grayed and their markers pressed down, so they appear inactive
                    // during narration.
                    foreach (var questionMarker in _questionMarkers)
                        questionMarker.ShowDepressed();

                    break;

                case 1:
                    // On the restore path the incorrect sound and Instruct10 are skipped and only
                    // Instruct11 plays.
                    StateManager.WaitFor(_skipFirstRead ? AudioManager.Play(_instruct11) : AudioManager.Play(InitializeAudioSequence(_incorrectSFX, _instruct10, _instruct11)));
                    break;

                case 2:
                    if (_questionScrollPane.IsScrollbarVisible)
                    {
                        // Starts narration with the article pane at the top so the title is
                        // visible.
                        _questionScrollPane.SetScrollPercentage(0);
                    }
                    break;

                case 3:
                    // Non-body texts are highlighted whole, while the body is highlighted one
                    // paragraph per pass.
                    if (!_curNarrationText.Equals(_articleBodyText))
                    {
                        _curNarrationText.HighlightAllText();
                    }
                    else // Paragraph Highlighting
                    {
                        if (_curParagraphIndex < _numParagraphs)
                        {
                            // Finds where the current paragraph ends. For example, in the body
                            // "Ab\n\nCd" the first pass finds the delimiter at 2, highlights 2
                            // characters from 0 and moves the start to 2 + 2 = 4. The second pass
                            // finds no delimiter and highlights the last 6 - 4 = 2 characters.
                            int endHighlightIndex = _articleBody.IndexOf(PARAGRAPH_DELIMITER, _curParagraphStringIndex, StringComparison.Ordinal);
                            int endHighlightLength = endHighlightIndex - _curParagraphStringIndex;
                            if (endHighlightIndex == -1) // It's the last paragraph
                            {
                                endHighlightLength = _articleBody.Length - _curParagraphStringIndex;
                            }
                            _articleBodyText.HighlightSubstring(_curParagraphStringIndex, endHighlightLength);

                            int tempParagraphStringIndex = _curParagraphStringIndex;
                            if (_questionScrollPane.IsScrollbarVisible && endHighlightIndex == -1)
                            {
                                Point anchoredSupplementalTextLocation = _copyrightText.Location.AddY((int)_copyrightText.Y);
                                _questionScrollPane.SetScrollByPosition(anchoredSupplementalTextLocation.Y);
                            }
                            else
                            {
                                // Moves to the next paragraph's start. When that start falls below
                                // the visible pane height, the pane scrolls so the current
                                // paragraph's top is at the top.
                                _curParagraphStringIndex = endHighlightIndex + PARAGRAPH_DELIMITER.Length;
                                Point paragraphLocation = _articleBodyText.ConvertPositionToLocation(_curParagraphStringIndex).AddY((int)_articleBodyText.Y);
                                if (_questionScrollPane.IsScrollbarVisible && paragraphLocation.Y > _questionScrollPane.Height)
                                {
                                    Point anchoredArticleTextLocation = _articleBodyText.ConvertPositionToLocation(tempParagraphStringIndex).AddY((int)_articleBodyText.Y);
                                    _questionScrollPane.SetScrollByPosition(anchoredArticleTextLocation.Y);
                                }
                            }
                        }
                        else
                        {
                            // All paragraphs are done, so narration leaves the loop and goes to
                            // re-enabling the choices.
                            StateManager.GoToInteraction(6);
                        }
                    }
                    break;

                case 4:
                    // Holds the already-loaded audio for the current item, so the next item's
                    // audio can be loaded before this one plays.
                    var tempNarration = _nextNarration;
                    if (!_curNarrationText.Equals(_articleBodyText))
                    {
                        _curNarrationIndex++;
                        var newNarration = _narrationItems.ElementAt(_curNarrationIndex);
                        _nextNarrationText = newNarration.Key;
                        // The body entry's null key maps to the first paragraph's audio.
                        var nextNarrationKey = newNarration.Value ?? "Paragraph1";
                        _nextNarration = InitializeAudio(nextNarrationKey);
                    }
                    else
                    {
                        // Paragraph audio keys are numbered from 1, so after paragraph n finishes
                        // its index becomes n and the next key is "Paragraph" + (n + 1).
                        _curParagraphIndex++;
                        if (_curParagraphIndex < _numParagraphs)
                        {
                            _nextNarration = InitializeAudio("Paragraph" + (_curParagraphIndex + 1));
                        }
                    }
                    StateManager.WaitFor(AudioManager.Play(tempNarration));
                    break;

                case 5:
                    // Clears the old highlight before moving on. Once the body is reached,
                    // _nextNarrationText stays the body, so each later pass stays on the body and
                    // highlights the next paragraph.
                    _curNarrationText.UnHighlightAllText();
                    _curNarrationText = _nextNarrationText;
                    StateManager.GoToInteraction(3); // Start to read the new text
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct12));
                    // Every choice except the first wrong one becomes selectable again;
                    // DisableIncorrectAnswer keeps that one grayed and disabled.
                    for (int i = 0; i < _questionChoiceTexts.Count; i++)
                    {
                        if (i != _firstIncorrectIndex)
                        {
                            _questionMarkers[i].ShowNormal();
                            _questionChoiceTexts[i].Ungray();
                        }
                        else
                        {
                            DisableIncorrectAnswer(i);
                        }

                    }
                    _mainIdeaQuestionText.Ungray();
                    EnableUserInput(15000);
                    // Clearing the selection and disabling submit means the learner must press a
                    // choice before the next submission counts.
                    _curChoiceIndex = -1;
                    _submitQuestionButton.Disable();
                    _submitQuestionButton.Gray();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondIncorrectAnswerState)]
        public void State_SecondIncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Audio set here plays together with _incorrectSFX and _instruct10, which are
                    // loaded in State_FirstIncorrectAnswer; every path here passes through that
                    // state first.
                    DisableUserInput(true);
                    _instruct13 = InitializeAudio("Instruct13");
                    _instruct14 = InitializeAudio("Instruct14");
                    _correctMainIdeaAudio = InitializeAudio("CorrectMainIdea");
                    _questionChoiceTexts[0].SetHighlightColor(_orangeHighlightColor);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_incorrectSFX, _instruct10, _instruct13)));
                    break;

                case 2:
                    // clear any wrong answers, highlight & bold the correct answer
                    for (int i = 1; i < _questionMarkers.Count; i++)
                    {
                        DisableIncorrectAnswer(i);
                    }
                    _questionChoiceTexts[0].HighlightAllText();
                    _questionChoiceTexts[0].BoldAllText();
                    _curChoiceIndex = -1;

                    // Marker 0 flashes only while Instruct14 plays.
                    _instruct14.Started += (sender, args) => _questionMarkers[0].StartFlashing();
                    _instruct14.Stopped += (sender, args) => _questionMarkers[0].StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_correctMainIdeaAudio));
                    break;

                case 3:
                    // Only the correct choice is still active, so the next submission goes to
                    // CorrectAnswerState and scores 0 because _numIncorrectAnswers is above zero.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
                    EnableUserInput(15000);
                    _submitQuestionButton.Disable();
                    _submitQuestionButton.Gray();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(LetsGoState)]
        public void State7_LetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Turns off the Exit button before setting up the closing audio, which later
                    // makes it flash.
                    NavBar.EnableButton(NavBarButton.Exit, false);
                    _instruct15 = InitializeAudio("Instruct15");
                    break;

                case 1:
                    // Exit flashes once Instruct15 starts. The audio is not waited on, so the
                    // score is saved while it plays.
                    _instruct15.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Exit);
                    AudioManager.PlayInstruction(_instruct15);
                    SaveActivityData();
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

        #region private Methods

        
        private void SetupScrollPane()
        {
            _layoutRectangle = InitializeRectangleSprite();

            // The pane fills the stage below the header.
            _scrollPane = _scrollPaneFactory.Create(ACTIVITY_WIDTH, ACTIVITY_HEIGHT - _browserHeader.Height, _upButton, _downButton, null, null, true);
            _scrollPane.PaneBackgroundColor = Colors.White;
            _scrollPane.ScrollBarColor = _scrollBarColor;
            _scrollPane.SetSliderColor(_scrollBarSliderColor);
            _scrollPane.SetSliderPressedColor(_scrollBarSliderPressedColor);
            _scrollPane.SetSliderWidthOffset(4);
            _scrollPane.Location = new Point(0, _browserHeader.Height);
            _scrollPane.TouchScrollEnabled = IsTouchScreen;
            
            InitArticleText();

            int textWidth = ARTICLE_BODY_WIDTH + 310;
                // Text is arbitrarily widened in order for the AP title highlighting effect to appear seamless between links 

            _titleText.Width     = textWidth;
            _byLineText.Width    = textWidth;
            if (_publishedDateText != null)
                _publishedDateText.Width = textWidth;

            // The left column's x offset is TITLE_FONT_SIZE, which is 40, the same as SIDE_MARGIN.
            _titleText.Location     = new Point(_scrollPane.X + TITLE_FONT_SIZE, _scrollPane.Y + 30);
            _byLineText.Location    = new Point(_scrollPane.X + TITLE_FONT_SIZE, _titleText.Y + _titleText.Height + 14);
            if (_publishedDateText != null)
                _publishedDateText.Location   = new Point(_scrollPane.X + TITLE_FONT_SIZE, _byLineText.Y + _byLineText.Height);
            _articleBodyText.Location     = new Point(_scrollPane.X + TITLE_FONT_SIZE, (_publishedDateText != null ? _publishedDateText.Y + _publishedDateText.Height : _byLineText.Y + _byLineText.Height) + 20);
            _copyrightText.Location       = new Point(_scrollPane.X + TITLE_FONT_SIZE, _articleBodyText.Y + _articleBodyText.Height + 10);
            // The right column starts at 40 + 410 + 25 = 475 and is 800 - (475 + 25 + 40) = 260
            // wide.
            _rightColX = SIDE_MARGIN + ARTICLE_BODY_WIDTH + COL_MARGIN;
            _rightColWidth = ACTIVITY_WIDTH - (_rightColX + SCROLL_WIDTH + SIDE_MARGIN);
            // A zero height limit means only the width limit applies.
            ApplyImageSizeLimits(_articleImage, _rightColWidth, 0);
            _articleImage.Location        = new Point(_scrollPane.X + _rightColX, _articleBodyText.Y);
            
            _photoCaptionText                 = InitializeText(_photoCaption);
            _photoCaptionText.FontSize        = CAPTION_FONT_SIZE;
            _photoCaptionText.FontFamily      = DEFAULT_FONT;            
            _photoCaptionText.Width           = _rightColWidth;
            _photoCaptionText.WordWrap        = true;
            _photoCaptionText.Location        = new Point(_scrollPane.X + _rightColX, _articleImage.Y + _articleImage.Height + 5);

            _checkButton = InitializeButtonSprite("check_button", "check_button_hi", "check_button_down", _layoutRectangle);
            // Pressing the check button ends reading and opens the question.
            _checkButton.PressEnded += (sender, args) => StateManager.GoToState(MainIdeaQuestionState);
            // Forwards wheel events so the page still scrolls while the pointer is over the
            // button.
            _checkButton.ScrollWheelMoved += (sender, args) => _scrollPane.ScrollWheelMoved(sender, args);
            _checkButton.Enable();
            double copyrightBottom = _copyrightText.Y + _copyrightText.Height;
            double photoCaptionBottom = _articleImage.Y + _articleImage.Height + BOTTOM_MARGIN;
            copyrightBottom = Math.Max(photoCaptionBottom, copyrightBottom);
            _checkButton.Location     = new Point(ACTIVITY_WIDTH - SIDE_MARGIN - SCROLL_WIDTH - _checkButton.Width, copyrightBottom);
            // Saves the button's position relative to the pane top so it can be restored after the
            // button is re-added as a child of the layout rectangle.
            var checkButtonMarginY = _checkButton.Location.SubtractY((int) _scrollPane.Y);

            _layoutRectangle.Location = new Point(0, _scrollPane.Y);
            _layoutRectangle.RemoveChild(_checkButton);
            // Layout height runs from the rectangle's screen top to below the button plus
            // BOTTOM_MARGIN.
            var layoutRectangleHeight = copyrightBottom + _checkButton.Height + BOTTOM_MARGIN - _layoutRectangle.ScreenY;
            // Height is divided by the share of stage width left after the arrow column, which
            // scales it up slightly.
            var widthWithoutArrow = (ACTIVITY_WIDTH - _upButton.Width - _layoutRectangle.X) / ACTIVITY_WIDTH;
            _layoutRectangle.Resize(ACTIVITY_WIDTH, (layoutRectangleHeight / widthWithoutArrow));

            _layoutRectangle.AddChild(_titleText);
            _layoutRectangle.AddChild(_byLineText);
            if (_publishedDateText != null)
                _layoutRectangle.AddChild(_publishedDateText);
            _layoutRectangle.AddChild(_articleBodyText);
            _layoutRectangle.AddChild(_copyrightText);
            _layoutRectangle.AddChild(_articleImage);
            _layoutRectangle.AddChild(_photoCaptionText);
            _layoutRectangle.AddChild(_checkButton);
            _checkButton.Location = checkButtonMarginY;
            _scrollPane.AddItem(_layoutRectangle, 0, 0);

            _browserHeader.ZIndex = 2000; // Keeps the browser header on top of the arrows
        }

        

        /// <summary>
        /// Creates the five article texts with their fonts, widths and highlight colors but does
        /// not position them. It runs once from SetupScrollPane on the reading path and once from
        /// SetupQuestion on the restore path.
        /// </summary>
        private void InitArticleText()
        {
            _titleText                = InitializeText(_articleTitle);
            _titleText.FontSize       = TITLE_FONT_SIZE;
            _titleText.FontFamily     = DEFAULT_FONT_BOLD;
            _titleText.Width          = ARTICLE_BODY_WIDTH;
            _titleText.SetHighlightColor(_orangeHighlightColor);

            _byLineText                = InitializeText(_byLine);
            _byLineText.FontSize       = HEADER_FONT_SIZE;
            _byLineText.FontFamily     = DEFAULT_FONT;
            _byLineText.Width          = ARTICLE_BODY_WIDTH;
            _byLineText.SetHighlightColor(_orangeHighlightColor);

            // A missing or empty date leaves _publishedDateText null, and every later use checks
            // for null.
            if (!string.IsNullOrEmpty(_publishedDate))
            {
                _publishedDateText = InitializeText(_publishedDate);
                _publishedDateText.FontSize = CAPTION_FONT_SIZE;
                _publishedDateText.FontFamily = DEFAULT_FONT;
                _publishedDateText.Width = ARTICLE_BODY_WIDTH;
                _publishedDateText.SetHighlightColor(_orangeHighlightColor);
            }

            _articleBodyText                = InitializeText(_articleBody);
            _articleBodyText.FontSize       = ARTICLE_BODY_FONT_SIZE;
            _articleBodyText.Width          = ARTICLE_BODY_WIDTH;
            _articleBodyText.FontFamily     = DEFAULT_FONT;
            _articleBodyText.SetHighlightColor(_orangeHighlightColor);

            _copyrightText              = InitializeText(_copyright);
            _copyrightText.FontSize     = CAPTION_FONT_SIZE;
            _copyrightText.Width        = ARTICLE_BODY_WIDTH;
            _copyrightText.FontFamily   = DEFAULT_FONT;
        }
        

        /// <summary>
        /// Builds the question screen. The article texts go into a narrow scroll pane on the left.
        /// The question panel on the right holds the prompt, four choice rows, each with a marker
        /// and text, and a submit button. Rows are built in answer order, so list index 0 is the
        /// correct answer, and then stacked in a shuffled order.
        /// </summary>
        private void SetupQuestion()
        {
            // Pane is 410 wide and fills the height below the header, less TOP_MARGIN and a
            // 30-pixel offset.
            _questionScrollPane = _scrollPaneFactory.Create(ARTICLE_BODY_WIDTH,
                ACTIVITY_HEIGHT - _browserHeader.Height - TOP_MARGIN - 30, _upButton, _downButtonQuestion, null,
                null, true);
            _questionScrollPane.Location = new Point(COL_MARGIN, _browserHeader.Height + 30);
            _questionScrollPane.PaneBackgroundColor = _questionPaneColor;
            _questionScrollPane.ScrollBarColor = _scrollBarColor;
            _questionScrollPane.SetSliderColor(_scrollBarSliderColor);
            _questionScrollPane.SetSliderPressedColor(_scrollBarSliderPressedColor);
            _questionScrollPane.TouchScrollEnabled = IsTouchScreen;

            // Remove the old article text and update the attributes and font sizes
            if (!_skipFirstRead)
            {
                _layoutRectangle.RemoveChild(_titleText);
                _layoutRectangle.RemoveChild(_byLineText);
                if (_publishedDateText != null)
                    _layoutRectangle.RemoveChild(_publishedDateText);
                _layoutRectangle.RemoveChild(_articleBodyText);
                _layoutRectangle.RemoveChild(_copyrightText);
            }
            else
            {
                // The restore path never built the reading page, so the texts are created here.
                InitArticleText();
            }
            _titleText.FontSize = QUESTION_TITLE_FONT_SIZE;

            // Add the article to the question scroll pane
            _questionScrollPane.AddItem(_titleText, 0, 0);
            _questionScrollPane.AddItem(_byLineText, 0, 0);
            if (_publishedDateText != null)
                _questionScrollPane.AddItem(_publishedDateText, 0, 0);
            _questionScrollPane.AddItem(_articleBodyText, 0, ARTICLE_BODY_FONT_SIZE);
            _questionScrollPane.AddItem(_copyrightText, 0, ARTICLE_BODY_FONT_SIZE);

            // Set up the layout rectangle for the question
            double questionLayoutX = _questionScrollPane.X + _questionScrollPane.Width + QUESTION_COL_MARGIN;
            double questionLayoutWidth = ACTIVITY_WIDTH - questionLayoutX - QUESTION_COL_MARGIN;
            _questionLayout = InitializeRectangleSprite();
            _questionLayout.Resize(questionLayoutWidth, ACTIVITY_HEIGHT - _browserHeader.Height);
            _questionLayout.Location = new Point(questionLayoutX, _questionScrollPane.Y);

            _mainIdeaQuestionText = InitializeText(_mainIdeaPrompt, _questionLayout);
            _mainIdeaQuestionText.Location = Point.Origin;
            _mainIdeaQuestionText.FontSize = QUESTION_CHOICE_FONT_SIZE;
            _mainIdeaQuestionText.FontFamily = DEFAULT_FONT_BOLD;

            // Create the choices
            for (int i = 0; i < NUM_QUESTION_CHOICES; i++)
            {
                // Each choice row is a rectangle holding a marker and a text, and pressing
                // anywhere in the row selects that choice.
                IRectangleSprite tempRectangleSprite = InitializeRectangleSprite(_questionLayout);
                tempRectangleSprite.Location = new Point(questionLayoutX, COL_MARGIN);
                IButtonSprite tempQuestionMarker = InitializeButtonSprite("question_marker", "question_marker_selected", "question_marker_gray", tempRectangleSprite);
                tempQuestionMarker.Location = Point.Origin;
                _questionMarkers.Add(tempQuestionMarker);

                IText tempChoiceText = InitializeText(_questionChoiceStrings[i], tempRectangleSprite);
                tempChoiceText.FontFamily = DEFAULT_FONT;
                tempChoiceText.FontSize = QUESTION_CHOICE_FONT_SIZE;
                tempChoiceText.Width = _questionLayout.Width - tempQuestionMarker.Width;
                tempChoiceText.Location = new Point(tempQuestionMarker.Width + 5, 0);
                _questionChoiceTexts.Add(tempChoiceText);

                // Set an anchored height so we can size the rectangle correctly
                double anchoredHeight = tempQuestionMarker.Height;
                if (tempChoiceText.Height > anchoredHeight) anchoredHeight = tempChoiceText.Height;

                tempRectangleSprite.RemoveChild(tempQuestionMarker);
                tempRectangleSprite.Resize(_questionLayout.Width, anchoredHeight);
                tempRectangleSprite.Enable();
                // All four rows share one press handler, which finds the pressed choice by its
                // position in _questionChoiceRectangles.
                tempRectangleSprite.PressBegan += ChoiceRectangleOnPressBegan;

                // Adding the question marker back should have no effect here since it should all be the same height
                tempRectangleSprite.AddChild(tempQuestionMarker);
                tempChoiceText.Width = _questionLayout.Width - tempQuestionMarker.Width;

                _questionChoiceRectangles.Add(tempRectangleSprite);
            }

            // Only display order is shuffled; row i still shows _questionChoiceStrings[i], so
            // index 0 stays correct.
            var randomChoices = new[] { 0, 1, 2, 3 };
            randomChoices.Shuffle(RandomFactory);

            // Align the choices vertically
            for (int i = 0; i < NUM_QUESTION_CHOICES; i++)
            {
                IRectangleSprite tempRectangleSprite = _questionChoiceRectangles[randomChoices[i]];
                // The first shown row goes 20 pixels under the prompt, and each later row goes 15
                // pixels under the row shown just above it.
                var choiceY = _mainIdeaQuestionText.Y + _mainIdeaQuestionText.Height + QUESTION_COL_MARGIN;
                if (i > 0)
                {
                    var lastRectangleSprite = _questionChoiceRectangles[randomChoices[i - 1]];
                    choiceY = lastRectangleSprite.Y + lastRectangleSprite.Height + 15;
                }
                tempRectangleSprite.Location = new Point(0, choiceY);
            }

            var lastRect = _questionChoiceRectangles[randomChoices[NUM_QUESTION_CHOICES - 1]];

            _submitQuestionButton = InitializeButtonSprite("check_button", "check_button_hi", "check_button_down", _questionLayout);
            // The submit button goes 10 pixels below the lowest shown row and starts grayed until
            // a choice is pressed.
            _submitQuestionButton.Location = new Point(_questionChoiceTexts[0].X, lastRect.Y + lastRect.Height + 10);
            _submitQuestionButton.PressEnded += SubmitQuestionButtonOnPressed;
            _submitQuestionButton.Gray();
        }

        /// <summary>
        /// Records each submission as a response numbered after those already stored, then
        /// branches. Index 0 scores 1 only when no wrong answer came before and moves to
        /// CorrectAnswerState. Any other index counts as wrong: the first wrong answer goes to
        /// FirstIncorrectAnswerState and any later one to SecondIncorrectAnswerState.
        /// </summary>
        private void SubmitQuestionButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_curChoiceIndex == -1)
                return;

            ActivityPercentageData newPercentageData = _percentageData[_skillName];
            newPercentageData.Responses.Add(new ActivityQuestionInfo
                {
                    AttemptNumber = (short) (newPercentageData.Responses.Count + 1),
                    QuestionNumber = 1,
                    Response = (short) _curChoiceIndex
                });

            if (_curChoiceIndex == 0)
            {
                newPercentageData.NumCorrect = (short)(_numIncorrectAnswers == 0 ? 1 : 0);
                StateManager.GoToState(CorrectAnswerState);
            }
            else
            {
                _numIncorrectAnswers++;
                if (_numIncorrectAnswers == 1)
                {
                    _firstIncorrectIndex = _curChoiceIndex;
                    // Sends the first wrong index as progress, so a later run can restore it
                    // through the constructor and skip reading.
                    SendActivityProgressInformation(new Dictionary<string, string>
                    {
                        {
                            FIRST_ANSWER_KEY,
                            _curChoiceIndex.ToString(CultureInfo.InvariantCulture)
                        }
                    });
                }
                DisableIncorrectAnswer(_curChoiceIndex);
                _submitQuestionButton.Gray();
                _submitQuestionButton.Disable();
                StateManager.GoToState(_numIncorrectAnswers < 2 ? FirstIncorrectAnswerState : SecondIncorrectAnswerState);
            }
        }

        /// <summary>
        /// Grays and disables one wrong choice. Index 0 and indexes out of range are ignored, so
        /// the correct answer is never disabled here.
        /// </summary>
        private void DisableIncorrectAnswer(int choiceIndex)
        {
            if (choiceIndex <= 0 || choiceIndex >= _questionMarkers.Count) 
                return;

            _questionMarkers[choiceIndex].Unhighlight();
            _questionMarkers[choiceIndex].ShowDepressed();
            _questionChoiceTexts[choiceIndex].Gray();
            _questionChoiceRectangles[choiceIndex].Disable();
        }

        /// <summary>
        /// Highlights only the pressed row's marker and enables submit. The row's list index, not
        /// its screen position, becomes _curChoiceIndex.
        /// </summary>
        private void ChoiceRectangleOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            var selectRect = sender as IRectangleSprite;
            if (selectRect == null) 
                return;

            foreach (var questionMarker in _questionMarkers)
                questionMarker.Unhighlight();

            _curChoiceIndex = _questionChoiceRectangles.IndexOf(selectRect);
            _questionMarkers[_curChoiceIndex].Highlight();
            _submitQuestionButton.Enable();
            _submitQuestionButton.Ungray();
        }

        /// <summary>
        /// Scales an image uniformly to fit the limits. A zero image dimension gives a ratio of 1,
        /// and a zero limit gives a ratio of 0, which is treated as unlimited. For example, a
        /// 520-wide image with limits 260 and 0 gets a width ratio of 260/520 and a height ratio of
        /// 0, so the larger one, the width ratio, is used.
        /// </summary>
        private void ApplyImageSizeLimits(ISprite image, int maxWidth, int maxHeight)
        {
            // Establish width and height based off request to resize
            double widthRatio = image.Width == 0 ? 1 : maxWidth / image.Width;
            double heightRatio = image.Height == 0 ? 1 : maxHeight / image.Height;

            double minRatio = Math.Min(widthRatio, heightRatio);

            if (minRatio <= 0)
            {
                // This means one of the sizes is unlimited, so instead we select the larger ratio from the ones we
                // computed.
                minRatio = Math.Max(widthRatio, heightRatio);
            }

            image.Resize(minRatio, true);
        }

        /// <summary>
        /// Clears the saved first answer so the next run starts from the beginning, then submits
        /// the skill score built up in _percentageData.
        /// </summary>
        private void SaveActivityData()
        {
            var questionSavedData = new Dictionary<string, string>
            {
                {FIRST_ANSWER_KEY, ""}
            };
            SetSavedData(questionSavedData);
            SetPercentageScoresData(_percentageData);
        }
        #endregion
    }
}
