/*
 * Runs a question-and-answer reading activity as numbered states. The constructor loads question,
 * passage and glossary data for DataSet, State1 builds the book, the answer UI and the intro, and
 * each question then passes through the introduction states before waiting for an answer. Pressing
 * an answer box selects it, and the submit button maps the box's scrambled index to a lookup
 * index, where 0 is correct. A first wrong submit opens sentence, word or graphic feedback on the
 * enlarged book, a second one plays hints, and a correct one awards a booster bit and moves to the
 * next question. Shared fields such as _currentQuestion, _timesIncorrect and the try flags link
 * the states, while book size changes, timeouts and audio start and stop events steer flashing and
 * whether answers are enabled.
 */
using SelvoVel.Passage;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.AnswerOnYourOwn
{
    /// <summary>
    /// Each [State] method switches on StateManager.Interaction, one case per step, and its default
    /// case repeats the current step. So once a state's listed cases are used up, it keeps
    /// repeating until an event handler or another state calls GoToState.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Deprecated, ReleaseVisibility.AllSchools)]
    [ProductFeature(Product.KindergartenReading)]
    public class AnswerOnYourOwn : Activity
    {
        #region Constants

        /// <summary>
        /// Vertical spacing of the three answer boxes in the regular layout: ShowCurrentQuestion
        /// places box i at ANSWER_BOX_LOC plus (0, 70 * i), giving y offsets 0, 70 and 140.
        /// </summary>
        private const int ANSWER_BOX_Y_INCREMENT = 70;
        /// <summary>
        /// Venn spacing; with the two offsets below, box i sits at ANSWER_BOX_LOC plus (-49, 95 * i
        /// - 15), giving y offsets -15, 80 and 175.
        /// </summary>
        private const int ANSWER_BOX_VENN_Y_INCREMENT = 95;
        private const int VENN_DIAGRAM_ANSWER_XOFFSET = -49;
        private const int VENN_DIAGRAM_ANSWER_YOFFSET = -15;

        //z-indices
        private const int BACKGROUND_ZINDEX = 1;
        private const int BOX_ZINDEX = 10;
        private const int INTRO_VIDEO_ZINDEX = 50;
        private const int GRAPHIC_OVERLAY_ZINDEX = 41;

        //state codes
        private const int INTRO_STATE = 1;

        /// <summary>
        /// State codes are grouped by tens: 10–13 introduce each question, 20 handles a correct
        /// answer, 30–40 handle wrong answers, 50–71 cover the three feedback kinds, and 80–100
        /// cover finishing, timeout flashing and the glossary.
        /// </summary>
        private const int INTRODUCE_QUESTIONS_BEGINNING_STATE = 10;
        private const int INTRODUCE_QUESTIONS_READ_QUESTIONS_STATE = 11;
        private const int INTRODUCE_QUESTIONS_INSTRUCTIONS_STATE = 12;
        private const int INTRODUCE_QUESTIONS_END_STATE = 13;

        private const int CORRECT_STATE = 20;

        private const int FIRST_INCORRECT_START_STATE = 30;
        private const int FIRST_INCORRECT_END_STATE = 31;
        private const int SECOND_INCORRECT_STATE = 40;

        private const int SENTENCE_FEEDBACK_START_STATE = 50;
        private const int SENTENCE_CLOSE_ONE_FEEDBACK_STATE = 51;
        private const int SENTENCE_TURN_TO_SECOND_STATE = 52;
        private const int SENTENCE_TURN_BACK_TO_FIRST_STATE = 53;
        private const int SENTENCE_CLOSE_TWO_FEEDBACKS_STATE = 54;
        private const int WORDS_FEEDBACK_START_STATE = 60;
        private const int WORDS_FEEDBACK_END_STATE = 61;

        private const int GRAPHIC_FEEDBACK_START_STATE = 70;
        private const int GRAPHIC_FEEDBACK_END_STATE = 71;

        private const int FINISH_STATE = 80;
        private const int FLASH_TIME_OUT_STATE = 90;

        private const int SHOW_GLOSSARY_STATE = 100;

        /// <summary>
        /// Used for the answer timeout after the introduction and after feedback and hints; the
        /// feedback screens and the finish state pass 15000 directly instead.
        /// </summary>
        private const int TWENTY_SECONDS = 20000; // in milliseconds

        /// <summary>
        /// Regular answer box size is 655 × 64 and the Venn size is 250 × 84; ShowCurrentQuestion
        /// picks one pair per question from QuestionBox.HasVennDiagram.
        /// </summary>
        private const int QA_BOX_WIDTH = 655;
        private const int VENN_QA_BOX_WIDTH = 250;
        private const int QA_BOX_HEIGHT = 64;
        private const int VENN_QA_BOX_HEIGHT = 84;


        #endregion

        #region Locations
        private readonly Point ZERO_ZERO = new Point(0, 0);

        private readonly Point QA_BOX_LOCATION = new Point(0, 146);

        /// <summary>
        /// Submit button position for each layout, chosen in ShowCurrentQuestion along with the box
        /// size.
        /// </summary>
        private readonly Point SUBMIT_BUTTON_LOC = new Point(717, 189);
        private readonly Point SUBMIT_BUTTON_VENN_LOC = new Point(269, 207);
        private readonly Point QUESTION_SPEAKER_LOC = new Point(20, 25);

        private readonly Point ANSWER_BOX_LOC = new Point(61.5, 120);
        #endregion Locations

        #region Member Variables
        /// <summary>
        /// Built in the constructor from DynamicDataProvider; it supplies both the question list
        /// and the passage data for DataSet.
        /// </summary>
        private readonly AnswerOnYourOwnDataProvider _aoyoDynamicDataProvider; 
        private Glossary _glossary;
        /// <summary>
        /// Maps each glossary word string to its data, with audio names assigned in the
        /// constructor; State10 looks up the string the Glossary reports.
        /// </summary>
        private readonly Dictionary<string, GlossaryWord> _glossaryWords;
        /// <summary>
        /// Filled in State1 from the asynchronous "TimeToRead" load; State10 takes glossary word
        /// and definition audio from this set rather than the default media set.
        /// </summary>
        private IMediaSet _timeToReadMediaSet;
        private AudioSequence _glossarySequence;

        private readonly PassageData _passageData;
        /// <summary>
        /// _questionData has one entry per question, and _questionBoxes gets one QuestionBox per
        /// entry in the same order. _currentQuestion indexes both lists and also forms the 1-based
        /// question number in audio names.
        /// </summary>
        private readonly List<AnswerOnYourOwnQuestionData> _questionData;
        private List<QuestionBox> _questionBoxes;
        private int _currentQuestion;

        //For activity score tracking
        private short _numCorrectFirstTime;
        /// <summary>
        /// _numCorrectFirstTime counts questions solved on the first submit. The two flags record
        /// whether the current question is still on its first or second try, and CorrectAnswer sets
        /// both back to true after each question.
        /// </summary>
        private bool _correctOnFirstTry;
        private bool _correctOnSecondTry;

        /// <summary>
        /// The same three answer box sprites are shared by every QuestionBox and repositioned for
        /// each question. _answerSpeakers and _questionSpeaker exist only when DataSet is below
        /// 1000, so null checks guard their use.
        /// </summary>
        private IButtonSprite[] _answerBoxes;
        private IButtonSprite _questionSpeaker;
        private IButtonSprite[] _answerSpeakers;
        private IButtonSprite _submitButton;
        private IGraphic _questionInvisible;

        /// <summary>
        /// These hold the selected box and its position 0–2 in _answerBoxes. The index is set to -1
        /// after graying and when the next question starts, and GrayCurrentlySelectedAnswer uses it
        /// to index _answerSpeakers.
        /// </summary>
        private IButtonSprite _currentlySelectedAnswer;
        private int _currentlySelectedAnswerIndex;
        
        private IVideo _introVideo;
        private IAudio _introAudio;
        private IGraphic _background;
        
        private IGraphic _questionBoxGraphic;
        private ResizablePassageBook _book;
        private ResizablePassageGraphics _graphics;

        //Question and Audio
        private IAudio _instruct1, _instruct2, _instruct3;

        /// <summary>
        /// Holds the last instruction from before the book was enlarged, so DisableOrEnableAnswers
        /// can restore it when the book shrinks again.
        /// </summary>
        private AudioSequence _previousInstruction;

        private IAudio _instruct4;
        private IAudio _instruct14, _instruct15, _instruct17, _instruct18, _instruct19, _instruct20, _instruct21, _instruct22, _instruct23;
        private IAudio _instruct9;
        private IAudio _question;
        private IAudio[] _answers;
        private IAudio _instruct13;
        private IAudio _instruct10;

        //Feedback
        private IAudio _turnPageAudio;

        /// <summary>
        /// Position and count for word feedback on the current question; _words holds one audio per
        /// entry of Data.Words, in the same order.
        /// </summary>
        private int _currentWordIndex;
        private int _numWords;
        private IAudio[] _words;
        private IGraphic _overlayGraphic;
        private IAudio _overlayAudio;
        private IAudio _instruct11, _instruct12;
        private IAudio _incorrectFeedback1A;
        private IAudio _incorrectFeedback1B;
        private IAudio _instruct16;
        /// <summary>
        /// Number of wrong submits on the current question. While it is 0, a wrong choice goes to
        /// first-incorrect feedback; once it is higher, a wrong choice goes to the second-incorrect
        /// hints. CorrectAnswer resets it.
        /// </summary>
        private int _timesIncorrect;
        /// <summary>
        /// Guards State2_DownloadMedia so the introduction audios load once, even though State2 is
        /// entered for every question.
        /// </summary>
        private bool _state2MediaSetUp = false;
        /// <summary>
        /// Holds the pending TimeToRead media set load between State1's first and second steps.
        /// </summary>
        private TaskWaitEvent <IMediaSet> _mediaSetWaitEvent;
        #endregion Member Variables

        #region Test

        /// <summary>
        /// Protected read-only accessors that expose internal sprites, audio and counters to
        /// subclasses.
        /// </summary>
        protected IButtonSprite Test_QuestionSpeaker { get { return _questionSpeaker; } }
        protected IButtonSprite[] Test_AnswerSpeakers { get { return _answerSpeakers; } }
        protected IButtonSprite[] Test_AnswerBoxes { get { return _answerBoxes; } }
        protected IAudio Test_Question { get { return _question; } }
        protected IAudio[] Test_Answers { get { return _answers; } }
        protected int Test_TimesIncorrect { get { return _timesIncorrect; } }
        protected IButtonSprite Test_CurrentlySelectedAnswer { get { return _currentlySelectedAnswer; } }
        protected List<QuestionBox> Test_QuestionBoxes { get { return _questionBoxes; } }
        protected int Test_CurrentQuestion { get { return _currentQuestion; } }
        protected IButtonSprite Test_SubmitButton { get { return _submitButton; } }
        protected IGraphic Test_QuestionBoxGraphic { get { return _questionBoxGraphic; } }
        protected ResizablePassageBook Test_Book { get { return _book; } }
        #endregion

        #region Constructor

        /// <summary>
        /// Loads everything the states read before any state runs: the questions for DataSet, the
        /// time-to-read JSON and the passage data, on which RemoveQuestions is then called.
        /// </summary>
        public AnswerOnYourOwn(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _aoyoDynamicDataProvider = new AnswerOnYourOwnDataProvider(DynamicDataProvider);
            _questionData = _aoyoDynamicDataProvider.GetAOYODatasetData(DataSet).Questions;
            _aoyoDynamicDataProvider.LoadTimeToReadJson(); 
            _passageData = _aoyoDynamicDataProvider.GetPassageData(DataSet);
            _passageData.RemoveQuestions();
            _glossaryWords = new Dictionary<string, GlossaryWord>();
            List<GlossaryWord> glossaryInfo = _passageData.GlossaryInfo;
            // Audio names come from each entry's 1-based position, so the third entry gets
            // "glossary_word_3" and "glossary_word_3_def". Add throws ArgumentException if two
            // entries share a WordString.
            for (int i = 0; i < glossaryInfo.Count; i++)
            {
                GlossaryWord glossaryWordData = glossaryInfo[i];
                glossaryWordData.WordAudio = "glossary_word_" + (i + 1);
                glossaryWordData.DefAudio = "glossary_word_" + (i + 1) + "_def";
                _glossaryWords.Add(glossaryWordData.WordString, glossaryWordData);
            }
            RewardManager.SetPurpleBoosterBitChance(.60f);
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Nothing is set up here; all setup happens in State1's steps, where StateManager.WaitFor
        /// can hold later steps until loads finish.
        /// </summary>
        protected override void Init()
        {
        }

        #endregion Initialize

        #region States

        /// <summary>
        /// Builds the activity in dependent order. The TimeToRead set is awaited before its value
        /// is read, and _graphics is created and downloaded before Initialize. The book needs those
        /// graphics, and the answer boxes and question boxes made in step 4 must exist before
        /// events are wired, media is downloaded and boxes are initialized in steps 5–7. It then
        /// plays the intro video and a DataSet-dependent instruction before the first question.
        /// </summary>
        [State(INTRO_STATE)]
        public void State1()
        { 
            switch (StateManager.Interaction)
            {
                case 0:
                    
                    // Created with empty strings; State10 fills it for each word through
                    // SetUpGlossaryForWord.
                    _glossary = new Glossary(this, "", "", "", "", "");
                    // The wait event is kept in a field so step 1 can read its Value.
                    _mediaSetWaitEvent = LoadMediaSet("TimeToRead", DataSet, true);
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    //Activity Information
                    _questionBoxes = new List<QuestionBox>();
                    // The question index and scoring flags start here; CorrectAnswer later
                    // advances and resets them.
                    _currentQuestion = 0;
                    //For activity score tracking
                    _numCorrectFirstTime = 0;
                    _correctOnFirstTry = true;
                    _correctOnSecondTry = true;
                    break;

                case 1:
                    _timeToReadMediaSet = _mediaSetWaitEvent.Value;
                    State1_DownloadMedia();
                    break;
                    


                case 2:
                    // Runs one step after State1_DownloadMedia, which created _graphics and waited
                    // on its Download.
                    _graphics.Initialize();
                    break;

                case 3:
                    // The book needs the initialized graphics, so it is created only after step 2.
                    _book = new ResizablePassageBook(this, _graphics, _passageData);
                    break;

                case 4:
                    Book_InitializeAndAddQuestionBoxes(); 
                    break;

                case 5:
                    // The dim image becomes the submit button's gray look; step 6 grays the
                    // button, so it starts unusable until an answer is picked.
                    _submitButton.GraySprite = InitializeGraphic("submitButtonDim", _submitButton, false, true);
                    Book_SetUpSizedPagesAndEvents();
                    break;

                case 6:
                    _submitButton.Gray();    
                    // The question boxes were added in step 4; their media is downloaded here
                    // before step 7 initializes and hides them.
                    QuestionBoxes_DownloadMedia();
                    break;

                case 7:
                    State1_InitializeMedia();
                    break;

                case 8:
                    _introVideo = InitializeVideo(@"intro_anim");
                    _introAudio = InitializeAudio("intro_anim_audio", AudioType.Narration, AudioRequirement.Required, true);
                    break;

                case 9:
                    _introVideo.Location = ZERO_ZERO;
                    _introVideo.ZIndex = INTRO_VIDEO_ZINDEX;
                    _introVideo.Visible = true;
                    break;

                case 10:
                    // Only the video is waited on; the narration starts at the same time but is
                    // not awaited.
                    StateManager.WaitFor(_introVideo.Play());
                    AudioManager.Play(_introAudio);
                    break;

                case 11:
                    // After the video, ShowActivityAndBook lays out the background, question box,
                    // answer boxes and book for question 0.
                    _introVideo.Dispose();
                    ShowActivityAndBook();
                    break;

                case 12:
                    // DataSet ranges pick the intro instruction: below 2000 uses instruct1,
                    // 2000–2999 uses instruct2 and anything else uses instruct3. For example, 2500
                    // plays instruct2.
                    if (DataSet < 2000)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    }
                    else if (DataSet < 3000)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    }
                    break;

                case 13:
                    StateManager.GoToState(INTRODUCE_QUESTIONS_BEGINNING_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered once per question. It plays a question-number instruction for question indices
        /// 0, 1 and 2 only; other indices play nothing and set no wait. It then goes to the
        /// read-aloud state when DataSet is 1000 or less, otherwise straight to the instructions
        /// state.
        /// </summary>
        [State(INTRODUCE_QUESTIONS_BEGINNING_STATE)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State2_DownloadMedia();
                    break;

                case 1:
                    // Input stays off through the introduction; State5 or the end of feedback
                    // turns it back on.
                    UserInput.Disable();

                    switch (_currentQuestion)
                    {
                        case 0:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                            break;
                        case 1:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
                            break;
                        case 2:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));
                            break;
                    }
                    break;

                case 2:
                    if (DataSet > 1000)
                    {
                        StateManager.GoToState(INTRODUCE_QUESTIONS_INSTRUCTIONS_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(INTRODUCE_QUESTIONS_READ_QUESTIONS_STATE);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads the current question and its three answers aloud, highlighting each in turn. Box
        /// position i shows scrambled index i + 1, which GetLutIndexAtScrambledIndex maps to the
        /// lookup index used to pick from _answers, so each audio matches the shuffled answer on
        /// screen.
        /// </summary>
        [State(INTRODUCE_QUESTIONS_READ_QUESTIONS_STATE)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // This state runs only for DataSet up to 1000, because State2 skips it
                    // otherwise.
                    DownloadQuestionAndAnswerAudios();
                    break;

                case 1:
                    _questionBoxes[_currentQuestion].HighlightQuestion();
                    StateManager.WaitFor(AudioManager.Play(_question));
                    break;

                case 2:
                    _questionBoxes[_currentQuestion].UnhighlightQuestion();
                    _answerBoxes[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answers[_questionBoxes[_currentQuestion].GetLutIndexAtScrambledIndex(1)]));
                    break;

                case 3:
                    _answerBoxes[0].Unhighlight();
                    _answerBoxes[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answers[_questionBoxes[_currentQuestion].GetLutIndexAtScrambledIndex(2)]));
                    break;

                case 4:
                    _answerBoxes[1].Unhighlight();
                    _answerBoxes[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_answers[_questionBoxes[_currentQuestion].GetLutIndexAtScrambledIndex(3)]));
                    break;

                case 5:
                    _answerBoxes[2].Unhighlight();
                    break;

                case 6:
                    StateManager.GoToState(INTRODUCE_QUESTIONS_INSTRUCTIONS_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Teaches the book only before the first question; for any later question, step 0 jumps to
        /// the end state. The book flashes while a DataSet-dependent pair plays: below 2000
        /// instruct17 and 20, below 3000 instruct18 and 21, below 4000 instruct19 and 22, and none
        /// from 4000 up. These match the pairs State2_DownloadMedia loads. The visible page arrows
        /// then flash during instruct23.
        /// </summary>
        [State(INTRODUCE_QUESTIONS_INSTRUCTIONS_STATE)]
        public void State4()
        { 
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_currentQuestion != 0)
                    {
                        StateManager.GoToState(INTRODUCE_QUESTIONS_END_STATE);
                    }
                    break;

                case 1:
                    _book.StartFlashing();
                    if (DataSet < 2000)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instruct17, _instruct20)));
                    }
                    else if (DataSet < 3000)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instruct18, _instruct21)));
                    }
                    else if (DataSet < 4000)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instruct19, _instruct22)));
                    }
                    break;

                case 2:
                    _book.StopFlashing();
                    // Only arrows that are currently visible are flashed; step 3 stops both
                    // regardless.
                    if (_book._graphics.RightArrow.Visible)
                    {
                        _book._graphics.RightArrow.StartFlashing();
                    }
                    if (_book._graphics.LeftArrow.Visible)
                    {
                        _book._graphics.LeftArrow.StartFlashing();
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
                    break;

                case 3:
                    _book._graphics.RightArrow.StopFlashing();
                    _book._graphics.LeftArrow.StopFlashing();
                    break;

                case 4:
                    StateManager.GoToState(INTRODUCE_QUESTIONS_END_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Closes the introduction with instruct9 and then hands control to the user. The state
        /// then repeats until an answer, submit, book or timeout handler changes state.
        /// </summary>
        [State(INTRODUCE_QUESTIONS_END_STATE)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    break;

                case 1:
                    // The book takes presses from here on (a press on the small book enlarges it).
                    _book.Enable();
                    // Here the 20-second value goes to EnableUserInput, whereas
                    // FirstIncorrectAnswerEnd and SecondIncorrectAnswer enable input and start
                    // TimeOutManager separately with the same value.
                    EnableUserInput(TWENTY_SECONDS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            } 
        }

        /// <summary>
        /// Rewards and advances after a correct choice. The first-time count is bumped before step
        /// 1 resets the flags. The booster colour follows the try flags: purple with no wrong
        /// submit, yellow after one, grey after two. For example, one wrong submit leaves
        /// _correctOnFirstTry false and _correctOnSecondTry true, giving yellow. Afterwards it
        /// finishes if this was the last question, otherwise it sets up the next one and returns to
        /// State2.
        /// </summary>
        [State(CORRECT_STATE)]
        public void CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    CorrectAnswer_DownloadMedia();

                    //For activity score tracking
                    if (_correctOnFirstTry) _numCorrectFirstTime++;
                    // Reset so that the next question's first wrong submit again goes to
                    // first-incorrect feedback.
                    _timesIncorrect = 0;
                    _submitButton.Disable(true);
                    _submitButton.StopFlashing();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13));
                    for (int i = 0; i < 3; i++)
                    {
                        // Stops any flashing left over from the instruct12 hint in
                        // SecondIncorrectAnswer.
                        _answerBoxes[i].StopFlashing();
                    }
                    if (_correctOnFirstTry)
                        RewardManager.AddBoosterBit(BoosterBitColor.Purple);
                    else if (_correctOnSecondTry)
                        RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                    else
                        RewardManager.AddBoosterBit(BoosterBitColor.Grey);
                    _correctOnFirstTry = true;
                    _correctOnSecondTry = true;
                    break;

                case 2:
                    HideCurrentQuestion();
                    // Index Count - 1 is the last question; with three questions that is index 2.
                    // Otherwise step 3 runs next.
                    if (_currentQuestion == _questionBoxes.Count - 1)
                    {
                        StateManager.GoToState(FINISH_STATE);
                    }
                    break;

                case 3:
                    // The answer sprites are shared between questions, so boxes grayed or disabled
                    // on this question are restored before the next one is shown.
                    _currentQuestion++;
                    _currentlySelectedAnswerIndex = -1;
                    for (int i = 0; i < _answerBoxes.Count(); i++)
                    {
                        _answerBoxes[i].Ungray();
                        _answerBoxes[i].Enable();
                        if (_answerSpeakers != null)
                        {
                            _answerSpeakers[i].Ungray();
                            _answerSpeakers[i].Enable();
                            _answerSpeakers[i].Visible = false;
                        }
                    }
                    ShowCurrentQuestion();

                    // The book jumps to the page where the new question starts.
                    _book.TurnToPage(_questionBoxes[_currentQuestion].Data.StartingPageNumber);
                    break;

                case 4:
                    for (int i = 0; i < 3; i++)
                    {
                        _answerBoxes[i].Unhighlight();
                    }
                    StateManager.GoToState(INTRODUCE_QUESTIONS_BEGINNING_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles the first wrong submit. It stops the timeout, loads the question's feedback
        /// audio, marks the question as no longer first-try, plays instruct10 and then enters book
        /// feedback mode for the question's FeedbackType.
        /// </summary>
        [State(FIRST_INCORRECT_START_STATE)]
        public void FirstIncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    TimeOutManager.Stop();
                    FirstIncorrect_DownloadMedia();
                    //For activity score tracking
                    _correctOnFirstTry = false;
                    _correctOnSecondTry = true;
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
                    break;

                case 2:
                    // Feedback mode makes the close and curl handlers active and changes how
                    // TimedOut and TimedIn react; FirstIncorrectAnswerEnd turns it off again.
                    _book.IsInFeedbackMode = true;
                    string feedbackType = _questionBoxes[_currentQuestion].Data.FeedbackType;
                    // Only the values "sentence", "words" and "graphic" are matched, both here and
                    // in CloseButtonClicked_Feedback.
                    if (feedbackType == "sentence")
                    {
                        StateManager.GoToState(SENTENCE_FEEDBACK_START_STATE);
                    }
                    else if (feedbackType == "words")
                    {
                        StateManager.GoToState(WORDS_FEEDBACK_START_STATE);
                    }
                    else if (feedbackType == "graphic")
                    {
                        StateManager.GoToState(GRAPHIC_FEEDBACK_START_STATE);
                    }
                     
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows one or two highlighted sentences on the enlarged book after the feedback
        /// narration. If there is one sentence, or both share a view, the close button ends
        /// feedback. Otherwise the turn-page audio plays and the right curl leads to the second
        /// sentence through RightCurlClicked_Feedback.
        /// </summary>
        [State(SENTENCE_FEEDBACK_START_STATE)]
        public void SentenceFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    SentenceFeedback_DownloadMedia();
                    break;

                case 1:
                    _book.ChangeSize(PageSize.Large);
                    // Sentence 0's page is shown first, and the page-turn graphics and close
                    // button stay hidden until step 3 decides what to offer.
                    _book.TurnToPage(_questionBoxes[_currentQuestion].Data.Sentences[0].Page);
                    _book.HidePageTurnGraphicsAndCloseButton();
                    break;

                case 2:
                    Play1stIncorrectFeedbackAudios();
                    break;

                case 3:
                    HighlightFirstPage();
                    // For example, sentences on pages 4 and 5 count as one view, so only the close
                    // button appears; pages 5 and 6 need a turn, so the right-turn graphics are
                    // shown.
                    if (!ExistsSecondSentenceFeedback() || TwoFeedbacksOnSamePage())
                    {
                        _book.ShowCloseButton();
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_turnPageAudio));
                        _book.ShowAndEnableRightTurnGraphics();
                    }
                    // Feedback screens pass 15000 rather than TWENTY_SECONDS.
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Leaves sentence feedback when everything fit on one view. The page-turn graphics return,
        /// the close button shifts left, the sentence highlights are cleared and the book goes back
        /// to small before the closing instruction.
        /// </summary>
        [State(SENTENCE_CLOSE_ONE_FEEDBACK_STATE)]
        public void SentenceCloseOneFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _book.ShowPageTurnGraphics();
                    _book.ShiftCloseButtonLeft();
                    UnhighlightPages();
                    _book.ChangeSize(PageSize.Small);
                    
                    StateManager.GoToState(FIRST_INCORRECT_END_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reached from the right curl in feedback mode. It shows sentence 1's page with its
        /// highlight, keeps the close button visible, and shows only the left curl so the user can
        /// go back.
        /// </summary>
        [State(SENTENCE_TURN_TO_SECOND_STATE)]
		public void TurnToSecondSentenceFeedbackState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_book.TurnToPage(_questionBoxes[_currentQuestion].Data.Sentences[1].Page);
					_book._graphics.CloseButton.Visible = true;
                    _book._graphics.LeftCurl.Visible = true;
                    _book._graphics.RightCurl.Visible = false;
					StopFlashingArrowsAndCloseButton();
                    break;

				case 1:
					_book.HighlightText(_questionBoxes[_currentQuestion].Data.Sentences[1].Text, _questionBoxes[_currentQuestion].Data.Sentences[1].Page, true);
					break;

                default:
                    StateManager.RepeatInteraction();
                    break;
			}
		}

		/// <summary>
		/// Reached from the left curl; it returns to sentence 0's page and offers only the right
		/// curl again.
		/// </summary>
		[State(SENTENCE_TURN_BACK_TO_FIRST_STATE)]
		public void TurnBackToFirstSentenceState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_book.TurnToPage(_questionBoxes[_currentQuestion].Data.Sentences[0].Page);
					_book._graphics.CloseButton.Visible = true;
                    _book._graphics.LeftCurl.Visible = false;
                    _book._graphics.RightCurl.Visible = true;
					StopFlashingArrowsAndCloseButton();
					break;

                default:
                    StateManager.RepeatInteraction();
                    break;
			}
		}

        /// <summary>
        /// Closes feedback that spanned two views: it restores the page-turn graphics, shrinks the
        /// book and clears both sentence highlights.
        /// </summary>
        [State(SENTENCE_CLOSE_TWO_FEEDBACKS_STATE)]
        public void CloseTwoFeedbacksState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _book.ShowPageTurnGraphics();
                    _book.ChangeSize(PageSize.Small);
                    UnhighlightPages();

                    StateManager.GoToState(FIRST_INCORRECT_END_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlights each feedback word on its page and plays its audio. Steps 5–9 form a loop:
        /// after unhighlighting, if words remain, the index advances and GoToInteraction(5) repeats
        /// the turn, highlight, audio and 1.5-second pause. With three words the loop covers
        /// indices 0, 1 and 2, then step 10 enables input. Step 3 reads Words at index 0, so a
        /// words-type question needs at least one entry.
        /// </summary>
        [State(WORDS_FEEDBACK_START_STATE)]
        public void WordFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    WordFeedback_DownloadMedia();
                    break;

                case 1:
                    _book.ChangeSize(PageSize.Large);
                    break;

				case 2:
					// An empty step; the flow passes straight on to step 3.
					break;

				case 3:
                    _book.TurnToPage(_questionBoxes[_currentQuestion].Data.Words[_currentWordIndex].Page);
                    _book.HidePageTurnGraphicsAndCloseButton();
                    _book.ShowCloseButton();
                    break;

                case 4:
                    Play1stIncorrectFeedbackAudios();
                    break;

                case 5:
                    _book.TurnToPage(_questionBoxes[_currentQuestion].Data.Words[_currentWordIndex].Page);
                    break;

                case 6:
                    _book.HighlightText(_questionBoxes[_currentQuestion].Data.Words[_currentWordIndex].Text, _questionBoxes[_currentQuestion].Data.Words[_currentWordIndex].Page, false);
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_words[_currentWordIndex]));
                    break;

                case 8:
                    // Keeps each word highlighted for 1.5 seconds after its audio before moving
                    // on.
                    StateManager.WaitFor(Delay(1500, true));
                    break;

				case 9:
					_book.UnhighlightText(_questionBoxes[_currentQuestion].Data.Words[_currentWordIndex].Page);
					if (_currentWordIndex < _numWords - 1)
                    {
                        _currentWordIndex++;
                        StateManager.GoToInteraction(5);
                        break;
                    }
					break;

                case 10:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Restores the page-turn graphics, shifts the close button left and shrinks the book
        /// before the shared closing instruction.
        /// </summary>
        [State(WORDS_FEEDBACK_END_STATE)]
        public void WordFeedbackEndState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _book.ShowPageTurnGraphics();
                    _book.ShiftCloseButtonLeft();
                    _book.ChangeSize(PageSize.Small);
                    
                    StateManager.GoToState(FIRST_INCORRECT_END_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows an overlay picture on the question's GraphicOverlay page after the feedback
        /// narration. It plays the overlay's audio when one was named, then enables input with a
        /// 15-second value.
        /// </summary>
        [State(GRAPHIC_FEEDBACK_START_STATE)]
        public void GraphicFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    GraphicFeedback_DownloadMedia();
                    break;

                case 1:
                    // The overlay is placed and kept hidden until step 4, after the feedback
                    // narration.
                    GraphicFeedback_InitializeMedia();
                    break;

                case 2:
                    _book.ChangeSize(PageSize.Large);
                    _book.TurnToPage(_questionBoxes[_currentQuestion].Data.GraphicOverlay.Page);
                    _book.HidePageTurnGraphicsAndCloseButton();
                    _book.ShowCloseButton();
                    break;

                case 3:
                    Play1stIncorrectFeedbackAudios();
                    break;

                case 4:
                    _overlayGraphic.Visible = true;
                    // Overlay audio is optional; when there is none, no wait is set and the next
                    // step enables input.
                    if (_overlayAudio != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_overlayAudio));
                    }
                    break;

                case 5:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Hides the overlay and shrinks the book before the shared closing instruction.
        /// </summary>
        [State(GRAPHIC_FEEDBACK_END_STATE)]
        public void GraphicFeedbackEndState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _book.ShowPageTurnGraphics();
                    _book.ShiftCloseButtonLeft();
                    _overlayGraphic.Visible = false;
                    _book.ChangeSize(PageSize.Small);

                    StateManager.GoToState(FIRST_INCORRECT_END_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The shared exit for every feedback path. Feedback mode ends so book controls and
        /// timeouts act normally again, instruct9 plays, and then input and the 20-second timeout
        /// restart for the second try.
        /// </summary>
        [State(FIRST_INCORRECT_END_STATE)]
        public void FirstIncorrectAnswerEnd()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _book.IsInFeedbackMode = false;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    break;

                case 1:
                    UserInput.Enable();
                    TimeOutManager.Start(TWENTY_SECONDS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// After the second wrong submit, _correctOnSecondTry is false, so AnswerBoxClicked goes
        /// straight to CORRECT_STATE on the next press. instruct11 and then instruct12 play;
        /// instruct12's start event flashes the close button if the book is large, otherwise the
        /// correct answer and every ungrayed box.
        /// </summary>
        [State(SECOND_INCORRECT_STATE)]
        public void SecondIncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctOnSecondTry = false;
                    UserInput.Disable();
                    TimeOutManager.Stop();
                    SecondIncorrect_DownloadMedia();
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12));
                    break;

                case 3:
                    UserInput.Enable();
                    TimeOutManager.Start(TWENTY_SECONDS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Ends the activity. It hides the answer UI, submits the score, disables the book, brings
        /// up the nav bar with its LetsGo button, and plays instruct16, whose start event flashes
        /// LetsGo. It then starts a 15-second timeout.
        /// </summary>
        [State(FINISH_STATE)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    FinishState_DownloadMedia();
                    for (int i = 0; i < _answerBoxes.Length; i++)
                    {
                        _answerBoxes[i].Visible = false;
                    }
                    _submitButton.Visible = false;
                    // The question speaker is null when DataSet is 1000 or more, hence the check.
                    if (_questionSpeaker != null)
                    {
                        _questionSpeaker.Visible = false;
                    }
                    break;

                case 1:
                    ScoreActivity();
                    _book.Disable();
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    UserInput.Enable();
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct16));
                    break;

                case 3:
                    TimeOutManager.Start(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered on a timeout or time-in during feedback mode. It flashes the close button if
        /// visible, otherwise the right arrow if visible, for five seconds, then stops that
        /// control; the state then repeats until another state is chosen.
        /// </summary>
        [State(FLASH_TIME_OUT_STATE)]
        public void State9()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_book._graphics.CloseButton.Visible)
                    {
                        _book._graphics.CloseButton.StartFlashing();
                    }
                    else if (_book._graphics.RightArrow.Visible)
                    {
                        _book._graphics.RightArrow.StartFlashing();
                    }
                    break;

                case 1:
                    StateManager.WaitFor(Delay(5000, true));
                    break;

                case 2:
                    if (_book._graphics.CloseButton.Visible)
                    {
                        _book._graphics.CloseButton.StopFlashing();
                    }
                    else if (_book._graphics.RightArrow.Visible)
                    {
                        _book._graphics.RightArrow.StopFlashing();
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the glossary entry for the word the Glossary reports. It looks the word up in
        /// _glossaryWords, where a missing word throws KeyNotFoundException, and loads its word and
        /// definition audio from the TimeToRead set. Both play as one instruction, then the state
        /// polls until the glossary closes and re-enables the book.
        /// </summary>
        [State(SHOW_GLOSSARY_STATE)]
        public void State10()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    string word = _glossary.GetWord();
                    GlossaryWord glossaryWordData = _glossaryWords[word];
                    IAudio wordAudio = InitializeAudio(_timeToReadMediaSet, glossaryWordData.WordAudio, AudioType.Narration, AudioRequirement.Required, true);
                    IAudio definitionAudio = InitializeAudio(_timeToReadMediaSet, glossaryWordData.DefAudio, AudioType.Narration, AudioRequirement.Required, true);
                    _glossary.SetUpGlossaryForWord(glossaryWordData.WordString, glossaryWordData.DefString, wordAudio, definitionAudio);
                    break;

                case 1:
                    _glossary.Show();
                    _glossarySequence = InitializeAudioSequence(_glossary.GetWordAudio(), _glossary.GetDefinitionAudio());
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_glossarySequence));
                    break;

                case 3:
                    _glossary.Enable();
                    break;

                case 4:
                    // While the glossary is open this step repeats itself; once it closes, the
                    // book takes presses again.
                    if (!_glossary.IsOpen())
                    {  
                        _book.Enable();
                        break;
                    }
                    StateManager.RepeatInteraction();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion States

        #region Helper Methods

        private void HideCurrentQuestion()
        {
            _questionBoxes[_currentQuestion].Visible = false;
        }

        /// <summary>
        /// Shows the current question box and lays out the three shared answer boxes for it. Venn
        /// questions use 250 × 84 boxes, so box 1 lands 49 left of and 80 below ANSWER_BOX_LOC.
        /// Regular questions use 655 × 64 boxes spaced 70 apart. The submit button moves to the
        /// matching spot and is disabled until a new selection is made.
        /// </summary>
        private void ShowCurrentQuestion()
        {
            _questionBoxes[_currentQuestion].Visible = true;

            //Set up answer boxes properly for venn diagram or regular layout
            bool hasVennDiagram = _questionBoxes[_currentQuestion].HasVennDiagram; 
            double boxWidth = hasVennDiagram ? VENN_QA_BOX_WIDTH : QA_BOX_WIDTH;
            double boxHeight = hasVennDiagram ? VENN_QA_BOX_HEIGHT : QA_BOX_HEIGHT;
            for (int i = 0; i < _answerBoxes.Length; i++)
            {
                // Sizes are written only when they differ from the target.
                if (_answerBoxes[i].Width != boxWidth) _answerBoxes[i].Width = boxWidth;
                if (_answerBoxes[i].Height != boxHeight) _answerBoxes[i].Height = boxHeight;
                Point loc = hasVennDiagram ? ANSWER_BOX_LOC.Add(new Point(VENN_DIAGRAM_ANSWER_XOFFSET, (ANSWER_BOX_VENN_Y_INCREMENT * i + VENN_DIAGRAM_ANSWER_YOFFSET))) : ANSWER_BOX_LOC.Add(new Point(0, (ANSWER_BOX_Y_INCREMENT * i)));
                _answerBoxes[i].Location = loc;
            }

            _submitButton.Location = hasVennDiagram ? SUBMIT_BUTTON_VENN_LOC : SUBMIT_BUTTON_LOC;
            _submitButton.Disable(true);
        }

        /// <summary>
        /// Needs FirstIncorrect_DownloadMedia to have run for this question. When the question has
        /// a 1B part, 1A and 1B play as one sequence and the step waits for both.
        /// </summary>
        private void Play1stIncorrectFeedbackAudios()
        {
            if (_questionBoxes[_currentQuestion].Data.HasFeedback1B)
            {
                StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_incorrectFeedback1A, _incorrectFeedback1B)));
            }
            else
            {
                StateManager.WaitFor(AudioManager.Play(_incorrectFeedback1A));
            }
        }

        private void DisableAnswers()
        {
            _questionBoxes[_currentQuestion].DisableAnswers();
        }

        /// <summary>
        /// Re-enables only answers not grayed by a wrong submit; used when the book shrinks from
        /// large.
        /// </summary>
        private void EnableNonGrayedAnswers()
        {
            _questionBoxes[_currentQuestion].EnableNonGrayAnswers();
        }

        /// <summary>
        /// True when the current question has more than one feedback sentence; only sentences 0 and
        /// 1 are ever used.
        /// </summary>
        private bool ExistsSecondSentenceFeedback()
        {
            return (_questionBoxes[_currentQuestion].Data.Sentences.Count > 1);
        }

        /// <summary>
        /// Treats the two sentences as one view when they share a page, or when the first is on an
        /// even page and the second on the next page. For example, 6 and 7 gives true, while 7 and
        /// 8 or 7 and 6 give false.
        /// </summary>
        private bool TwoFeedbacksOnSamePage()
        {
            if (ExistsSecondSentenceFeedback())
            {
                int page1 = _questionBoxes[_currentQuestion].Data.Sentences[0].Page;
                int page2 = _questionBoxes[_currentQuestion].Data.Sentences[1].Page;
                return (page1 == page2 || (page1 % 2 == 0 && page1 + 1 == page2));
            }
            return false;
        }

        /// <summary>
        /// Highlights sentence 0, plus sentence 1 when both share a view; otherwise
        /// TurnToSecondSentenceFeedbackState highlights sentence 1 later.
        /// </summary>
        private void HighlightFirstPage()
        {
            _book.HighlightText(_questionBoxes[_currentQuestion].Data.Sentences[0].Text, _questionBoxes[_currentQuestion].Data.Sentences[0].Page, true);
            if (TwoFeedbacksOnSamePage())
            {
                _book.HighlightText(_questionBoxes[_currentQuestion].Data.Sentences[1].Text, _questionBoxes[_currentQuestion].Data.Sentences[1].Page, true);
            }
        }

        /// <summary>
        /// Clears highlights on sentence 0's page and, if a second sentence exists, on its page
        /// too.
        /// </summary>
        private void UnhighlightPages()
        {
            _book.UnhighlightText(_questionBoxes[_currentQuestion].Data.Sentences[0].Page);
            if (ExistsSecondSentenceFeedback())
            {
                _book.UnhighlightText(_questionBoxes[_currentQuestion].Data.Sentences[1].Page);
            }
        }

        /// <summary>
        /// Builds the score key from the book's passage type and difficulty; for example,
        /// CCNonfiction with BelowBasic gives "CompareContrast_NonFiction_BB". A type not listed
        /// leaves the prefix empty, and a difficulty not listed adds no suffix.
        /// </summary>
        private string GetSkillName()
        { 
            string skillName = ""; 
            switch (_book.Data.Type)
            {
                case PassageType.Informational:
                    skillName = "InfoText";
                    break;
                case PassageType.CCFiction:
                    skillName = "CompareContrast_Fiction";
                    break;
                case PassageType.CCNonfiction:
                    skillName = "CompareContrast_NonFiction";
                    break;
            }
            switch (_book.Data.Difficulty)
            {
                case PassageDifficulty.BelowBasic:
                    skillName += "_BB";
                    break;
                case PassageDifficulty.Basic:
                    skillName += "_B";
                    break;
                case PassageDifficulty.Proficient:
                    skillName += "_P";
                    break;
            }
            return skillName;
        }

        /// <summary>
        /// Reports one skill with the pair [first-try correct count, 3]. The second value is the
        /// constant 3, so two questions right first time give [2, 3].
        /// </summary>
        private void ScoreActivity()
        {
            string skillName = GetSkillName();
            var scores = new Dictionary<string, short[]>
            {
                {skillName, new[] { _numCorrectFirstTime,(short) 3}},
            };
            SetPercentageScoresData(scores);
        }
        #endregion

        #region Initialize Methods

        #region State1 initializations
        /// <summary>
        /// Creates the book graphics from the factories and the default MediaSet, and registers
        /// their Download as the wait so State1's next step runs after it. It also loads the
        /// background, the question box and the intro and hint audios.
        /// </summary>
        private void State1_DownloadMedia()
        {
            _graphics = new ResizablePassageGraphics(Factory.RectangleFactory, Factory.GraphicFactory, MediaSet);
            StateManager.WaitFor(_graphics.Download());
            _background = InitializeGraphic("background", null, false, true);
            _questionBoxGraphic = InitializeGraphic("qa_box", null, false, true);

            _instruct1 = InitializeAudio("instruct1", AudioType.Narration, AudioRequirement.Required, true);
            _instruct2 = InitializeAudio("instruct2", AudioType.Narration, AudioRequirement.Required, true);
            _instruct3 = InitializeAudio("instruct3", AudioType.Narration, AudioRequirement.Required, true);
            // Needed from the start: DisableOrEnableAnswers makes instruct12 the last instruction
            // whenever the book grows to large, which a press on the book can cause before any
            // wrong answer.
            _instruct12 = InitializeAudio("instruct12", AudioType.Narration, AudioRequirement.Required, true);

        }
        /// <summary>
        /// Runs on every State2 entry but loads only once. The instruct17–22 pair it picks uses the
        /// same DataSet ranges as State4, and from 4000 up no pair is loaded.
        /// </summary>
        private void State2_DownloadMedia()
        {
            if (!_state2MediaSetUp)
            {
                _instruct4 = InitializeAudio("instruct4", AudioType.Narration, AudioRequirement.Required, true);
                _instruct14 = InitializeAudio("instruct14", AudioType.Narration, AudioRequirement.Required, true);
                _instruct15 = InitializeAudio("instruct15", AudioType.Narration, AudioRequirement.Required, true);
                _instruct23 = InitializeAudio("instruct23", AudioType.Narration, AudioRequirement.Required, true);
                _instruct9 = InitializeAudio("instruct9", AudioType.Narration, AudioRequirement.Required, true);
                if (DataSet < 2000)
                {
                    _instruct17 = InitializeAudio("instruct17", AudioType.Narration, AudioRequirement.Required, true);
                    _instruct20 = InitializeAudio("instruct20", AudioType.Narration, AudioRequirement.Required, true);
                }
                else if (DataSet < 3000)
                {
                    _instruct18 = InitializeAudio("instruct18", AudioType.Narration, AudioRequirement.Required, true);
                    _instruct21 = InitializeAudio("instruct21", AudioType.Narration, AudioRequirement.Required, true);
                }
                else if (DataSet < 4000)
                {
                    _instruct19 = InitializeAudio("instruct19", AudioType.Narration, AudioRequirement.Required, true);
                    _instruct22 = InitializeAudio("instruct22", AudioType.Narration, AudioRequirement.Required, true);
                }
                _state2MediaSetUp = true;
            }
        }

        /// <summary>
        /// Initializes every question box after State1 step 6 downloaded its media, and hides them
        /// all; ShowActivityAndBook later shows only the current one.
        /// </summary>
        private void State1_InitializeMedia()
        {
            //Question Box Initialization
            for (int i = 0; i < _questionBoxes.Count; i++)
            {
                _questionBoxes[i].Initialize();
                _questionBoxes[i].Visible = false;
            }
        }

        /// <summary>
        /// Makes three answer box sprites as children of the question box graphic, plus speaker
        /// buttons when DataSet is below 1000. Every QuestionBox is built with the same
        /// _answerBoxes array, so the sprites are reused across questions. _book.Initialize runs
        /// before the question boxes are added.
        /// </summary>
        private void Book_InitializeAndAddQuestionBoxes()
        {
            //Initialize Answer Boxes for QuestionBox (but they aren't useful unless the QuestionBox is drawn to the page)
            _answerBoxes = new IButtonSprite[3];
            if (DataSet < 1000)
            {
                _answerSpeakers = new IButtonSprite[3];
            }

            for (int i = 0; i < 3; i++)
            {
                _answerBoxes[i] = InitializeButtonSprite("answerBox", "answerBoxSelected", "answerBoxDown", _questionBoxGraphic, true);
                if (_answerSpeakers != null)
                { 
                    _answerSpeakers[i] = InitializeButtonSprite("speakerButton", "speakerButtonDim", "speakerButtonDown", _questionBoxGraphic, true); 
                    // Speakers start at (2000, 2000) and are set invisible in ShowActivityAndBook.
                    _answerSpeakers[i].Location = new Point(2000, 2000);
                }
            } 

            //Initialize Question Speaker
            if (DataSet < 1000)
            {
                _questionSpeaker = InitializeButtonSprite("speakerButton", "speakerButtonDim", "speakerButtonDown", _questionBoxGraphic, true); 
                // A graphic attached to the question speaker; ShowActivityAndBook sizes it to 647
                // × 64 and makes a press on it play the question as well.
                _questionInvisible = InitializeGraphic("question_box", _questionSpeaker, false, true); 
            }

            _submitButton = InitializeButtonSprite("submitButton", "submitButtonHi", "submitButtonDown", _questionBoxGraphic, true);

            //Initialize "Book"
            _book.Initialize();

            for (int i = 0; i < _questionData.Count; i++)
            {                
                _questionBoxes.Add(new QuestionBox(this, _questionData[i], _questionBoxGraphic, _answerBoxes));
            }
        }

        /// <summary>
        /// Must run after the book and submit button exist. The curl and close handlers check
        /// IsInFeedbackMode, so they react only during feedback.
        /// </summary>
        private void Book_SetUpSizedPagesAndEvents()
        {
            _book.SetUpEvents();
            _book.PageSizeChanged += DisableOrEnableAnswers;

            _book._graphics.LeftCurl.Pressed += LeftCurlClicked_Feedback;
            _book._graphics.RightCurl.Pressed += RightCurlClicked_Feedback;
            _book._graphics.CloseButton.Pressed += CloseButtonClicked_Feedback;
        }

        /// <summary>
        /// Replaces _question and _answers for the current question. _answers is ordered answer1 to
        /// answer3 and is indexed by the lookup indices from GetLutIndexAtScrambledIndex;
        /// SubmitButtonClicked treats lookup index 0 as correct.
        /// </summary>
        private void DownloadQuestionAndAnswerAudios()
        {
            _question = InitializeAudio("question" + (_currentQuestion + 1) + "Audio", AudioType.Narration, AudioRequirement.Required, true);
            _answers = new[] { InitializeAudio("question" + (_currentQuestion + 1) + "answer1", AudioType.Narration, AudioRequirement.Required, true), InitializeAudio("question" + (_currentQuestion + 1) + "answer2", AudioType.Narration, AudioRequirement.Required, true), InitializeAudio("question" + (_currentQuestion + 1) + "answer3", AudioType.Narration, AudioRequirement.Required, true) };
        }

        private void QuestionBoxes_DownloadMedia()
        {
            for (int i = 0; i < _questionBoxes.Count; i++)
            {
                _questionBoxes[i].Download();
            }
        }

        /// <summary>
        /// Lays out and wires the question UI once, at the end of State1. Each answer box gets
        /// Vars["Index"] = position + 1, the 1-based scrambled index read by the submit and speaker
        /// handlers.
        /// </summary>
        private void ShowActivityAndBook()
        {
            _background.Location = ZERO_ZERO;
            _background.ZIndex = BACKGROUND_ZINDEX;

            //Place the Question Box
            _questionBoxGraphic.Location = QA_BOX_LOCATION;
            _questionBoxGraphic.ZIndex = BOX_ZINDEX;

            //Show, Enable, and Name the Answer Boxes
            for (int i = 0; i < _answerBoxes.Length; i++)
            {
                _answerBoxes[i].Vars["Index"] = i + 1;
                _answerBoxes[i].Pressed += AnswerBoxClicked;
                _answerBoxes[i].Enable();
                if (_answerSpeakers != null)
                {
                    _answerSpeakers[i].Visible = false;
                    // AnswerSpeakerClicked is attached to the answer box itself, so a press on a
                    // box both selects it and plays that answer's audio.
                    _answerBoxes[i].Pressed += AnswerSpeakerClicked;
                }
            }

            //Hook up the Submit Button
            _submitButton.Pressed += SubmitButtonClicked;
            if (_questionSpeaker != null)
            {
                _questionSpeaker.Location = QUESTION_SPEAKER_LOC;
                _questionSpeaker.Pressed += QuestionSpeakerClicked;
                _questionSpeaker.Enable();
                // A press anywhere in this 647 × 64 area at (41, 0) plays the question, just like
                // the speaker.
                _questionInvisible.Location = new Point(41, 0);
                _questionInvisible.Width = 647;
                _questionInvisible.Height = 64;
                _questionInvisible.Visible = true; 
                _questionInvisible.Pressed += QuestionSpeakerClicked;
                _questionInvisible.Enable();  
            }

            _book.InitializeArrowsAndCloseButton();

            ShowCurrentQuestion(); //also shows the answerboxes

            // _currentQuestion is 0 here, so ShowCurrentQuestion and this page turn both use the
            // first question.
            _book.TurnToPage(_questionBoxes[0].Data.StartingPageNumber);
            _book.ShowFirstPageSmall();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Records the pressed box and its position, highlights only that box, and normally arms
        /// the submit button. Once _correctOnSecondTry is false, a press goes straight to
        /// CORRECT_STATE; by then both wrongly submitted boxes have been grayed and disabled by
        /// GrayCurrentlySelectedAnswer.
        /// </summary>
        private void AnswerBoxClicked(object sender, PressEventArgs args)
        {

            _currentlySelectedAnswer = sender as IButtonSprite;
            if (_currentlySelectedAnswer != null)
            {
                for (int i = 0; i < _answerBoxes.Count(); i++)
                {
                    _answerBoxes[i].Unhighlight();
                    if (_answerBoxes[i] == _currentlySelectedAnswer) _currentlySelectedAnswerIndex = i;
                }
                _currentlySelectedAnswer.Highlight();

                if (_correctOnSecondTry)
                {
                    _submitButton.Ungray();
                    _submitButton.Enable(true);
                    _submitButton.StartFlashing();
                }
                else
                {
                    //go straight to correct
                    StateManager.GoToState(CORRECT_STATE);
                }
            }
        }

        /// <summary>
        /// Plays the question loaded by DownloadQuestionAndAnswerAudios. State3 runs that for every
        /// question when DataSet is at most 1000, which covers every DataSet that has this speaker.
        /// </summary>
        private void QuestionSpeakerClicked(object sender, PressEventArgs args)
        {
            AudioManager.Play(_question);
        }

        /// <summary>
        /// The sender is an answer box, since this handler is attached to answer boxes. Its 1-based
        /// Index goes through the scrambled-to-lookup map to pick the matching audio.
        /// </summary>
        private void AnswerSpeakerClicked(object sender, PressEventArgs args)
        {
            IButtonSprite pressed = sender as IButtonSprite;
            if (pressed != null && pressed.Vars["Index"] is int)
            {
                AudioManager.Play(_answers[(_questionBoxes[_currentQuestion].GetLutIndexAtScrambledIndex((int)pressed.Vars["Index"]))]);
            }
        }

        /// <summary>
        /// Decides the outcome from the selected box: its 1-based Index maps to a lookup index, and
        /// 0 means correct. For example, if box 2 maps to 0 the answer is right. If it maps to 1 on
        /// a first try, _timesIncorrect becomes 1, the box is grayed and first-incorrect feedback
        /// runs. A second wrong submit grays that box too and goes to SECOND_INCORRECT_STATE.
        /// Nothing happens without a selection carrying an int Index.
        /// </summary>
        private void SubmitButtonClicked(object sender, PressEventArgs args)
        { 
            if (_currentlySelectedAnswer != null && _currentlySelectedAnswer.Vars["Index"] is int)
            {
                for (int i = 0; i < _answerBoxes.Count(); i++)
                {
                    _answerBoxes[i].Unhighlight();
                }
                int chosenIndex = (int)_currentlySelectedAnswer.Vars["Index"];
                LoggingManager.Debug("CLICKED ON ANSWER BOX INDEX: " + chosenIndex);
                int correctIndex = _questionBoxes[_currentQuestion].GetLutIndexAtScrambledIndex(chosenIndex);
                LoggingManager.Debug("LUT INDEX CLICKED: " + correctIndex);
                if (correctIndex == 0)
                {
                    StateManager.GoToState(CORRECT_STATE);
                }
                else if(_timesIncorrect == 0)
                {
                    _timesIncorrect++;
                    GrayCurrentlySelectedAnswer();
                    StateManager.GoToState(FIRST_INCORRECT_START_STATE);
                }
                else
                {
                    GrayCurrentlySelectedAnswer();
                    StateManager.GoToState(SECOND_INCORRECT_STATE);
                }
            }
        }
        
        /// <summary>
        /// Grays and disables the selected box and its visible children; each visible child is cast
        /// to IGrayable, which throws if it does not implement it. The matching speaker is disabled
        /// and hidden through _currentlySelectedAnswerIndex, so AnswerBoxClicked must have set that
        /// index first. The submit button goes back to disabled until a new selection.
        /// </summary>
        private void GrayCurrentlySelectedAnswer()
        {
            _currentlySelectedAnswer.Gray();
            _currentlySelectedAnswer.Disable();
            
            for (int i = 0; i < _currentlySelectedAnswer.Children.Count; i++)
            {
                if (_currentlySelectedAnswer.Children[i].Visible)
                ((IGrayable)(object)_currentlySelectedAnswer.Children[i]).Gray();
            }
            if (_answerSpeakers != null)
            {
                _answerSpeakers[_currentlySelectedAnswerIndex].Disable(true);
                _answerSpeakers[_currentlySelectedAnswerIndex].Visible = false;
            }

            _currentlySelectedAnswerIndex = -1;
            _submitButton.Disable(true);
            _submitButton.StopFlashing();
        }

        #endregion Event Handlers

        #region Download Audios and Initialize Media
        private void CorrectAnswer_DownloadMedia()
        { 
            _instruct13 = InitializeAudio("instruct13", AudioType.Narration, AudioRequirement.Required, true);
        }

        /// <summary>
        /// Loads the feedback narration named in the current question's data; 1B is loaded only
        /// when HasFeedback1B is set, which is the same test Play1stIncorrectFeedbackAudios uses.
        /// </summary>
        private void FirstIncorrect_DownloadMedia()
        {
            _instruct10 = InitializeAudio("instruct10", AudioType.Narration, AudioRequirement.Required, true);
            _incorrectFeedback1A = InitializeAudio(_questionBoxes[_currentQuestion].Data.Feedback1MediaName, AudioType.Narration, AudioRequirement.Required, true);
            if (_questionBoxes[_currentQuestion].Data.HasFeedback1B)
            {
                _incorrectFeedback1B = InitializeAudio(_questionBoxes[_currentQuestion].Data.Feedback1BMediaName, AudioType.Narration, AudioRequirement.Required, true);
            }
        }

        private void SecondIncorrect_DownloadMedia()
        {
            _instruct11 = InitializeAudio("instruct11", AudioType.Narration, AudioRequirement.Required, true);
        }

        private void SentenceFeedback_DownloadMedia()
        {
            _turnPageAudio = InitializeAudio("turn_page_audio", AudioType.Narration, AudioRequirement.Required, true);
        }

        /// <summary>
        /// Resets the word loop to the first word and loads one audio per word, so
        /// WordFeedbackState can index _words in step with Data.Words.
        /// </summary>
        private void WordFeedback_DownloadMedia()
        {
            _currentWordIndex = 0;
            _numWords = _questionBoxes[_currentQuestion].Data.Words.Count();
            _words = new IAudio[_numWords];
            for (int i = 0; i < _numWords; i++)
            {
                _words[i] = InitializeAudio(_questionBoxes[_currentQuestion].Data.Words[i].AudioName, AudioType.Narration, AudioRequirement.Required, true);
            }
        }

        /// <summary>
        /// _overlayAudio is cleared first, so a question without overlay audio does not reuse the
        /// previous question's clip.
        /// </summary>
        private void GraphicFeedback_DownloadMedia()
        {
            _overlayGraphic = InitializeGraphic(_questionBoxes[_currentQuestion].Data.GraphicOverlay.GraphicName, null, false, true);
            _overlayAudio = null;
            if (_questionBoxes[_currentQuestion].Data.GraphicOverlay.AudioName != null)
            {
                _overlayAudio = InitializeAudio(_questionBoxes[_currentQuestion].Data.GraphicOverlay.AudioName, AudioType.Narration, AudioRequirement.Required, true);
            }
        }

        private void GraphicFeedback_InitializeMedia()
        {
            // The overlay sits at (441, 66) with z-index 41 and stays hidden until
            // GraphicFeedbackState shows it.
            _overlayGraphic.Location = new Point(531 - 90, 72 - 6);
            _overlayGraphic.ZIndex = GRAPHIC_OVERLAY_ZINDEX;
            _overlayGraphic.Visible = false;
        }

        private void FinishState_DownloadMedia()
        {
            _instruct16 = InitializeAudio("instruct16", AudioType.Narration, AudioRequirement.Required, true);
        }
        #endregion

        /// <summary>
        /// Ignored outside feedback mode. In sentence feedback it uses the two-view close only when
        /// a second sentence exists on a different view, otherwise the one-view close; word and
        /// graphic feedback each go to their own end state.
        /// </summary>
        public void CloseButtonClicked_Feedback(object sender, PressEventArgs e)
        {
            if (_book.IsInFeedbackMode)
            {
                StopFlashingArrowsAndCloseButton();
                string feedbackType = _questionBoxes[_currentQuestion].Data.FeedbackType;

                switch (feedbackType)
                {
                    case "sentence":
                        if (ExistsSecondSentenceFeedback() && !TwoFeedbacksOnSamePage())
                        {
                            StateManager.GoToState(SENTENCE_CLOSE_TWO_FEEDBACKS_STATE);
                        }
                        else
                        {
                            StateManager.GoToState(SENTENCE_CLOSE_ONE_FEEDBACK_STATE);
                        }
                        break;

                    case "words":
                        StateManager.GoToState(WORDS_FEEDBACK_END_STATE);
                        break;

                    case "graphic":
                        StateManager.GoToState(GRAPHIC_FEEDBACK_END_STATE);
                        break;
                }
            }
        }

        /// <summary>
        /// Acts only in feedback mode; the curls are offered during sentence feedback, where this
        /// press shows the second sentence.
        /// </summary>
        public void RightCurlClicked_Feedback(object sender, PressEventArgs e)
        {
            if (_book.IsInFeedbackMode)
            {
                StateManager.GoToState(SENTENCE_TURN_TO_SECOND_STATE);
            }
        }

        public void LeftCurlClicked_Feedback(object sender, PressEventArgs e)
        {
            if (_book.IsInFeedbackMode)
            {
                StateManager.GoToState(SENTENCE_TURN_BACK_TO_FIRST_STATE);
            }
        }

        private void StopFlashingArrowsAndCloseButton()
        {
            _book._graphics.RightArrow.StopFlashing();
            _book._graphics.LeftArrow.StopFlashing();
            _book._graphics.RightCurl.StopFlashing();
            _book._graphics.LeftCurl.StopFlashing();
            _book._graphics.CloseButton.StopFlashing();
        }

        /// <summary>
        /// Outside feedback mode, and on the third timeout in any mode, the base handling runs.
        /// Otherwise, for example on the first timeout during word feedback, the flash state draws
        /// attention to the close button or right arrow.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            if (timedOutTimes == 3 || !_book.IsInFeedbackMode)
            {
                base.TimedOut(timedOutTimes);
            }
            else
            {
                StateManager.GoToState(FLASH_TIME_OUT_STATE);
            }
        }

        /// <summary>
        /// Time-in goes to the base handling only outside feedback mode; during feedback it also
        /// runs the flash state.
        /// </summary>
        public override void TimedIn()
        {
            if (!_book.IsInFeedbackMode)
            {
                base.TimedIn();
            }
            else
            {
                StateManager.GoToState(FLASH_TIME_OUT_STATE);
            }
        }

        /// <summary>
        /// Ties flashing to narration by audio name. instruct12 flashes the close button while the
        /// book is large, otherwise the correct answer and every ungrayed box. instruct16 flashes
        /// LetsGo, instruct24 flashes the book, and turn_page_audio flashes the right curl.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "instruct12")
            {
                //highlight what to click
                if (_book._sizeShowing == PageSize.Large)
                {
                    _book._graphics.CloseButton.StartFlashing();
                }
                else
                {
                    _questionBoxes[_currentQuestion].StartFlashingCorrect();
                    for (int i = 0; i < 3; i++)
                    {
                        if (!_answerBoxes[i].IsGrayed)
                        {
                            _answerBoxes[i].StartFlashing();
                        }
                    }
                }
            }
            if (e.AudioRecord.Name == "instruct16")
            {
                NavBar.StartFlashing(NavBarButton.LetsGo);
            }
            if (e.AudioRecord.Name == "instruct24")
            {
                _book.StartFlashing();
            }
            if (e.AudioRecord.Name == "turn_page_audio")
            {
                _book._graphics.RightCurl.StartFlashing();
            }
        }

        /// <summary>
        /// Stops flashing when the named audios end; the answer boxes flashed for instruct12 keep
        /// flashing until CorrectAnswer stops them.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "instruct12")
            {
                //stop highlighting
                _book._graphics.CloseButton.StopFlashing();
                _questionBoxes[_currentQuestion].StopFlashingCorrect();
            }
            if (e.AudioRecord.Name == "instruct16")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
            if (e.AudioRecord.Name == "instruct24")
            {
                _book.StopFlashing();
            }
            if (e.AudioRecord.Name == "turn_page_audio")
            {
                _book._graphics.RightArrow.StopFlashing();
            }
        }

        /// <summary>
        /// Keeps answers unusable while the book is large. Growing to Large disables answers, saves
        /// the last instruction and makes instruct12 the last instruction. Shrinking from Large
        /// re-enables ungrayed answers and restores the saved instruction. The two checks are
        /// independent, so a Large-to-Large event would run both.
        /// </summary>
        public void DisableOrEnableAnswers(object sender, PageSizeChangedEventArgs e)
        {
            var newBookSize = e.NewSize;
            var oldBookSize = e.OldSize;
            if (newBookSize == PageSize.Large)
            {
                DisableAnswers();
                _previousInstruction = AudioManager.GetLastInstruction();
                AudioManager.SetLastInstruction(_instruct12);
            }
            if (oldBookSize == PageSize.Large)
            {
                EnableNonGrayedAnswers();
                AudioManager.SetLastInstruction(_previousInstruction);
            }
        }
        #endregion Helper Methods

    }
}
