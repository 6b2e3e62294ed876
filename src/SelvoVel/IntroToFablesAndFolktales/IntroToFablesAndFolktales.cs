/*
 * Runs a fables-and-folktales lesson as a chain of [State] methods, each stepping through
 * StateManager.Interaction with a switch. The path runs from the intro and yes/no prompt, through
 * background narration, the title and the book pages, to a four-answer multiple-choice question,
 * feedback and a wrap-up. Moves between states come from direct GoToState calls, from button and
 * answer handlers, from OnMoveOnButton and from TimedOut. InitGlobalMedia must run first, in
 * Intro's first step, because nearly every later step reads the sprites and the _instructAudios
 * entries it creates. InitBookMedia then fills the page lists, which share the _currentPage and
 * _nextPage indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Components;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.IntroToFablesAndFolktales
{
    [ProductFeature(Product.Assignments)]
    [ActivityVisibility(ReleaseLevel.Unknown, ReleaseVisibility.Internal)]
    public class IntroToFablesAndFolktales : Activity
    {
        // NOTE: test-only properties to access privates
        #region Test Fields
        protected IButtonSprite test_yesButton
        {
            // Returns the field as it stands: null until InitGlobalMedia runs in Intro's first
            // step, and disposed in Background's first step.
            get { return _yesButton; }
        }
        protected IButtonSprite test_noButton
        {
            get { return _noButton; }
        }
        protected IButtonSprite test_checkbutton
        {
            // Stays null until InitQuestionMeida runs in the first step of QuestionState.
            get { return _checkButton; }
        }
        protected IMultipleChoice test_multipleChoice
        {
            // Stays null until the second step of QuestionState copies the factory result out of
            // _multipleChoiceWaitEvent.
            get { return _multipleChoice; }
        }
        protected IntroToFablesAndFolktalesData test_activityData
        {
            get { return _activityData; }
        }
        protected IGraphic test_questionPanelGraphic
        {
            get { return _questionPanelGraphic; }
        }
        #endregion // Test Fields

        #region States
        /// <summary>
        /// These numbers are the IDs used by [State] attributes and GoToState. Several also serve
        /// as z-index values: BackgroundState (200) for the yes/no buttons, ReadTheBookState (300)
        /// for the small lesson icon and QuestionState (400) for page text. Renumbering a state
        /// therefore also changes sprite stacking.
        /// </summary>
        protected const int IntroState = 100,
                            YesState = 101,
                            NoState = 102,
                            BackgroundState = 200,
                            ReadTheTitleState = 250,
                            ReadTheBookState = 300,
                            QuestionState = 400,
                            ReadAnswerState = 401,
                            SelectedButtonState = 402,
                            CorrectState = 403,
                            FirstIncorrectState = 404,
                            SecondIncorrectState = 405,
                            QuestionWithComponent = 406,
                            TimeOutWithoutInputState = 407,
                            WrapUpState = 500;
        /// <summary>
        /// The full activity size. It is used for the page container, the question background and
        /// the question box width, and for centring, where x = 800/2 - spriteWidth/2.
        /// </summary>
        private const int ActivityHeight = 600;
        private const int ActivityWidth = 800;
        /// <summary>
        /// Shared by the lesson text, every page text and the multiple-choice text.
        /// </summary>
        private const int DefaultFontSize = 30;
        /// <summary>
        /// ReadingState compares _nextPage with this so that the very first page shown has nothing
        /// to fade out.
        /// </summary>
        private const int StartOfBook = 0;
        /// <summary>
        /// Used as a fade length and, when doubled, as the pause ReadingState takes before each
        /// page's audio.
        /// </summary>
        private const int FadeOutDuration = 1000;
        private const int FadeInDelay = 0;
        private const int FadeInDuration = 1000;
        #endregion // States

        #region Variables
        /// <summary>
        /// Loaded once in the constructor; Pages drives InitBookMedia and Question drives the
        /// multiple-choice content.
        /// </summary>
        private readonly IntroToFablesAndFolktalesData _activityData;
        private readonly IAudioSyncHighlighterFactory _iAudioSyncHighlighterFactory;
        private readonly IMultipleChoiceFactory _multipleChoiceFactory;
        private IRectangleSprite _textBackground;
        /// <summary>
        /// Replaced by a fresh rectangle each time SetupContainer runs. Page art and text are
        /// parented to whichever rectangle is current.
        /// </summary>
        private IRectangleSprite _container;
        /// <summary>
        /// A full-size sky-blue rectangle created for the question phase. It carries the question
        /// panel and, through the panel, the check button.
        /// </summary>
        private IRectangleSprite _background;
        /// <summary>
        /// Replaced with new text in WrapUp's fourth step.
        /// </summary>
        private IText _lessonText;
        /// <summary>
        /// _nextPage is the page about to be shown and _currentPage the one on screen; FadeInPage
        /// copies the first into the second and then increments _nextPage. _selectedAnswer and
        /// _answerTries are written by the answer and check handlers.
        /// </summary>
        private int _nextPage,
                    _currentPage,
                    _selectedAnswer,
                    _answerTries;
        private IAudio _letsGoAudio,
                       _titleAudio,
                       _incorrectSfx,
                       _correctSfx;
        private IGraphic _oldBookGraphic,
                         _momAndDaughterGraphic,
                         _lessonIconGraphic,
                         _storyTellerGraphic,
                         _characterPageGraphic,
                         _questionPanelGraphic,
                         _splashScreen,
                         _lessonIconGraphicSmall;
        private IButtonSprite _noButton,
                              _yesButton,
                              _checkButton;
        /// <summary>
        /// _pageTexts, _pageGraphics, _pageAudios and _shouldMoveOn are filled together in one pass
        /// of InitBookMedia, so index i refers to the same page in all four lists.
        /// </summary>
        private readonly List<IText> _pageTexts = new List<IText>();
        /// <summary>
        /// Holds null for pages without art; the page helpers read null as "keep the previous art
        /// on screen".
        /// </summary>
        private readonly List<IGraphic> _pageGraphics = new List<IGraphic>();
        private readonly List<IAudio> _pageAudios = new List<IAudio>();
        /// <summary>
        /// Keyed "Instruct1" through "Instruct30" by InitGlobalMedia; every state reads cues from
        /// here by name.
        /// </summary>
        private readonly Dictionary<string, IAudio> _instructAudios = new Dictionary<string, IAudio>();
        /// <summary>
        /// The page's ShowMoveOn flag decides whether ReadingState waits for the Move On button or
        /// goes straight to the next page.
        /// </summary>
        private readonly List<bool> _shouldMoveOn = new List<bool>();
        /// <summary>
        /// The selected answer's AudioMediaName, used as a key into _instructAudios by
        /// SelectedButton.
        /// </summary>
        private string _answerAudioToPlay;
        private IMultipleChoice _multipleChoice;
        private TaskWaitEvent<IMultipleChoice> _multipleChoiceWaitEvent;
        private bool _isCorrectAnswerSelected;
        /// <summary>
        /// True from the start of ReadAnswers until AnswerHandler runs; TimedOut reads it to choose
        /// between re-prompting and the base behaviour.
        /// </summary>
        private bool _hasNotSelectedAnswer;
        private readonly Color _highlightColor = Colors.DarkOrange;
        /// <summary>
        /// Created per page by ChangePage, or for the lesson text in Background and for the last
        /// page in WrapUp, and disposed once the matching audio has played.
        /// </summary>
        private IAudioSyncHighlighter _audioSyncHighlighter;
        #endregion // Variables

        /// <summary>
        /// The dataset is read here, before any state runs, so _activityData is ready for
        /// InitBookMedia and QuestionComponent.
        /// </summary>
        public IntroToFablesAndFolktales(ActivityDependencies dependencies, IAudioSyncHighlighterFactory iAudioSyncHighlighterFactory, IMultipleChoiceFactory multipleChoiceFactory)
            : base(dependencies)
        {
            _activityData = new IntroToFablesAndFolktalesDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _iAudioSyncHighlighterFactory = iAudioSyncHighlighterFactory;
            _multipleChoiceFactory = multipleChoiceFactory;
        }

        #region Intro
        /// <summary>
        /// Each step is one case of the switch. The default branch calls RepeatInteraction, so an
        /// interaction index with no case goes through StateManager rather than doing nothing. Step
        /// 0 must create all global media before any later step touches a sprite or cue.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitGlobalMedia();
                    break;
                case 1:
                    // A null fade-out sprite means only the splash screen fades in.
                    StateManager.WaitFor(FadeToSprite(null, _splashScreen, Point.Origin));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_titleAudio));
                    break;
                case 3:
                    // The book becomes a child of the character page, scaled to 697.5 by 465 at
                    // (51, 34), so it appears with that page when the page fades in over the
                    // splash.
                    _oldBookGraphic.ChangeParentTo(_characterPageGraphic);
                    _oldBookGraphic.Width = 697.5;
                    _oldBookGraphic.Height = 465;
                    _oldBookGraphic.Location = new Point(51, 34);
                    StateManager.WaitFor(FadeToSprite(_splashScreen, _characterPageGraphic, Point.Origin));
                    break;
                case 4:
                    // The splash is disposed only after the previous step's cross-fade has
                    // finished.
                    _splashScreen.Dispose();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct1"]));
                    break;
                case 5:
                    _yesButton.ChangeParentTo(_characterPageGraphic);
                    _noButton.ChangeParentTo(_characterPageGraphic);
                    _yesButton.Location = new Point(225, 502);
                    _noButton.Location = new Point(425, 502);
                    break;
                case 6:
                    // Instruct2 is not waited on, so the buttons become usable while it plays.
                    // Pressing either one leaves this state through the handlers below.
                    AudioManager.PlayInstruction(_instructAudios["Instruct2"]);
                    _yesButton.Enable();
                    _noButton.Enable();
                    EnableUserInput(15000);
                    _yesButton.Pressed += (sender, args) => StateManager.GoToState(YesState);
                    _noButton.Pressed += (sender, args) => StateManager.GoToState(NoState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // Intro

        #region YesAnswerChoice
        /// <summary>
        /// Both YesAnswerChoice and NoAnswerChoice block input, play their own cue and then end in
        /// BackgroundState, so the answer only changes the narration.
        /// </summary>
        [State(YesState)]
        public void YesAnswerChoice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct3"]));
                    break;
                case 1:
                    StateManager.GoToState(BackgroundState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // YesAnswerChoice

        #region NoAnswerChoice
        [State(NoState)]
        public void NoAnswerChoice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct4"]));
                    break;
                case 1:
                    StateManager.GoToState(BackgroundState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // NoAnswerChoice

        #region Background
        /// <summary>
        /// Step 0 clears the intro screen and fades the storyteller in without waiting for the
        /// fade. Steps 2 to 4 attach the lesson text, pair it with the Instruct8 audio and fade the
        /// character page in. Step 6 loads the book media that ReadTheTitle needs, and step 7 hands
        /// control to the Move On button.
        /// </summary>
        [State(BackgroundState)]
        public void Background()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _characterPageGraphic.Visible = false;
                    _yesButton.Dispose();
                    _noButton.Dispose();
                    _oldBookGraphic.Dispose();
                    FadeToSprite(null, _storyTellerGraphic, Point.Origin);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct5"]));
                    break;
                case 1:
                    // The cross-fade and Instruct6 are both registered with WaitFor in the same
                    // step.
                    StateManager.WaitFor(FadeToSprite(_storyTellerGraphic, _momAndDaughterGraphic, Point.Origin));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct6"]));
                    break;
                case 2:
                    _storyTellerGraphic.Dispose();
                    // SetupCharacterPage leaves the page at opacity 0, which is why the next step
                    // fades it in.
                    SetupCharacterPage();
                    // The highlighter ties the Instruct8 sequence to _lessonText, so the words are
                    // highlighted when Instruct8 plays in step 4.
                    _audioSyncHighlighter = _iAudioSyncHighlighterFactory.Create(InitializeAudioSequence(_instructAudios["Instruct8"]), _lessonText);
                    break;
                case 3:
                    StateManager.WaitFor(FadeToSprite(_storyTellerGraphic, _characterPageGraphic, Point.Origin));
                    // The lesson icon starts at opacity 0 (set in InitGlobalMedia) and is faded to
                    // 1 here.
                    StateManager.WaitFor(_lessonIconGraphic.FadeTo(FadeOutDuration, 1));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct7"]));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct8"]));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct9"]));
                    break;
                case 6:
                    // The page lists must be filled before the Move On press, because
                    // OnMoveOnButton compares _currentPage with _pageTexts.Count.
                    InitBookMedia();
                    break;
                case 7:
                    _audioSyncHighlighter.Dispose();
                    // _currentPage is still 0 here, so the next Move On press leads to
                    // ReadTheTitleState.
                    ShowNavBar("Instruct10");
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // Background

        #region ReadTheTitle
        /// <summary>
        /// Hides the background scene, then shows page 0 with ChangePage and FadeInPage, which
        /// leaves _currentPage at 0 and _nextPage at 1. It then plays the page audio between two
        /// cues and moves straight to ReadTheBookState.
        /// </summary>
        [State(ReadTheTitleState)]
        public void ReadTheTitle()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    HideNavBar();
                    break;
                case 1:
                    _momAndDaughterGraphic.Dispose();
                    // Fades the character page and lesson icon, shown during Background, to 0.
                    StateManager.WaitFor(_characterPageGraphic.FadeTo(FadeInDuration, 0));
                    StateManager.WaitFor(_lessonIconGraphic.FadeTo(FadeInDuration, 0));
                    break;
                case 2:
                    ChangePage();
                    break;
                case 3:
                    StateManager.WaitFor(FadeInPage());
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct11"]));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_pageAudios[_currentPage]));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct12"]));
                    break;
                case 7:
                    _audioSyncHighlighter.Dispose();
                    StateManager.GoToState(ReadTheBookState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // ReadTheTitle

        #region ReadingState
        /// <summary>
        /// Each pass through ReadingState shows one page. It fades out what the next page replaces,
        /// sets up and fades in the next page, which advances the indexes, and plays that page's
        /// audio. The page's flag then decides whether to wait for Move On or to re-enter this
        /// state for the following page.
        /// </summary>
        [State(ReadTheBookState)]
        public void ReadingState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    HideNavBar();
                    break;
                case 1:
                    // When _nextPage is 0 nothing is on screen yet, so there is nothing to fade
                    // out.
                    if (_nextPage != StartOfBook)
                    {
                        StateManager.WaitFor(FadeOutPage());
                    }
                    break;
                case 2:
                    ChangePage();
                    break;
                case 3:
                    StateManager.WaitFor(FadeInPage());
                    break;
                case 4:
                    // The doubled fade duration and the page audio are both registered in this one
                    // step.
                    StateManager.WaitFor(Delay(FadeOutDuration*2));
                    StateManager.WaitFor(AudioManager.Play(_pageAudios[_currentPage]));
                    break;
                case 5:
                    _audioSyncHighlighter.Dispose();
                    // Trace with flags [true, false, true]: after page 1 plays, the false flag
                    // re-enters this state and page 2 starts at once; after page 2 the nav bar
                    // waits for the learner.
                    if (_shouldMoveOn[_currentPage])
                        ShowNavBar("Instruct13");
                    else
                        StateManager.GoToState(ReadTheBookState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // ReadingState

        #region Question
        /// <summary>
        /// Hides the last page, builds the question and four answers, and waits for the component
        /// to be created and downloaded. It then lays the component out, fades in the question
        /// background and small lesson icon, shows the question with Instruct14, and highlights the
        /// icon during Instruct15.
        /// </summary>
        [State(QuestionState)]
        public void QuestionComponent()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    HideNavBar();
                    InitQuestionMeida();
                    // _container still holds the last page; fading it to 0 clears the screen for
                    // the question.
                    StateManager.WaitFor(_container.FadeTo(FadeInDuration, 0));
                    break;
                case 1:
                    var questionParts = new Dictionary<string, Question>
                                            {
                                                {
                                                    "Question", new Question(_activityData.Question.Question,
                                                    "Instruct16")
                                                }
                                            };
                    // The first answer is the correct one. HighlightAnswers maps original indexes
                    // 0 to 3 to these same four cue names, so the list order and that switch must
                    // change together.
                    var answers = new List<Answer>
                                      {
                                          new Answer(true,_activityData.Question.CorrectAnswer, "Instruct20"),
                                          new Answer(false, _activityData.Question.Distractor1, "Instruct18"),
                                          new Answer(false, _activityData.Question.Distractor2, "Instruct19"),
                                          new Answer(false, _activityData.Question.Distractor3, "Instruct21"),
                                      };
                    _multipleChoiceWaitEvent = InitMultipleChoiceComponent(questionParts, answers);
                    StateManager.WaitFor(_multipleChoiceWaitEvent);
                    break;
                case 2:
                    // Value is read in the step after the wait event was registered with WaitFor.
                    _multipleChoice = _multipleChoiceWaitEvent.Value;
                    StateManager.WaitFor(_multipleChoice.Download());
                    break;
                case 3:
                    // The handler is attached here, while ReadAnswers enables the answers later,
                    // so the handler is already in place before any answer can be chosen.
                    _multipleChoice.AnswerSelected += AnswerHandler;
                    _multipleChoice.Orientation = Orientation.Vertical;
                    _multipleChoice.QuestionBox.Width = ActivityWidth;
                    // The question area occupies y 100 to 125 and the answer area starts at 125
                    // with a height of 300, so the two areas meet without a gap.
                    _multipleChoice.QuestionAreaHeight = 25;
                    _multipleChoice.AnswerAreaHeight = 300;
                    _multipleChoice.QuestionAreaLocation = new Point(0, 100);
                    _multipleChoice.AnswerAreaLocation = new Point(0, 125);
                    _multipleChoice.AnswerJustification = Justification.Center;
                    _multipleChoice.QuestionJustification = Justification.Center;
                    _multipleChoice.TextFontSize = DefaultFontSize;
                    break;
                case 4:
                    _multipleChoice.LayoutQuestionAndAnswers();
                    break;
                case 5:
                    // The icon, the background and the Instruct14 cue are all registered in one
                    // step, while the question part is shown immediately.
                    StateManager.WaitFor(_lessonIconGraphicSmall.FadeTo(FadeOutDuration, 1));
                    StateManager.WaitFor(_background.FadeTo(FadeOutDuration, 1));
                    _multipleChoice.ShowQuestionArea();
                    _multipleChoice.ShowQuestionPart("Question");
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct14"]));
                    break;
                case 6:
                    _lessonIconGraphicSmall.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct15"]));
                    break;
                case 7:
                    _lessonIconGraphicSmall.Unhighlight();
                    StateManager.GoToState(ReadAnswerState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // Question
        #region ReadAnswer
        /// <summary>
        /// Answers are enabled and the 15000 timeout is started before the narration, so a pick
        /// during the reading calls AnswerHandler and moves to SelectedButtonState. Steps 3 to 6
        /// highlight each displayed position in turn with its own audio, and step 7 clears the
        /// highlights and restarts the timeout.
        /// </summary>
        [State(ReadAnswerState)]
        public void ReadAnswers()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _multipleChoice.ShowAnswerArea();
                    EnableUserInput(15000);
                    // Setting this flag makes an early timeout go to TimeOutWithoutInputState
                    // instead of base.TimedOut.
                    _hasNotSelectedAnswer = true;
                    _multipleChoice.EnableAnswers();
                    _checkButton.Pressed += CheckButtonHandler;
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct16"]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct17"]));
                    break;
                case 3:
                    StateManager.WaitFor(HighlightAnswers(0));
                    break;
                case 4:
                    StateManager.WaitFor(HighlightAnswers(1));
                    break;
                case 5:
                    StateManager.WaitFor(HighlightAnswers(2));
                    break;
                case 6:
                    StateManager.WaitFor(HighlightAnswers(3));
                    break;
                case 7:
                    _multipleChoice.UnhighlightAnswers();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        // Little shortcut to reduce code for highlighting answers
        private WaitEvent HighlightAnswers(int index)
        {
            // Clears any earlier highlight so that only the position being read stays lit.
            _multipleChoice.UnhighlightAnswers();
            _multipleChoice.HighlightAnswer(index);
            // Need to figure out which answer it is and play corresponding audio cue
            var answer = _multipleChoice.RandomizedOrder()[index];
            var audioName = "";
            switch (answer)
            {
                case 0:
                    audioName = "Instruct20";
                    break;
                case 1:
                    audioName = "Instruct18";
                    break;
                case 2:
                    audioName = "Instruct19";
                    break;
                case 3:
                    audioName = "Instruct21";
                    break;
            }
            // Uses Play rather than PlayInstruction, unlike most cues in this activity.
            return AudioManager.Play(_instructAudios[audioName]);
        }
        #endregion // ReadAnswer

        #region Selected Button
        /// <summary>
        /// Entered from AnswerHandler. It first plays the chosen answer's own audio, then
        /// Instruct22 while the check button flashes through the Started and Stopped handlers. It
        /// has no exit of its own; the next move comes from CheckButtonHandler or another answer
        /// pick.
        /// </summary>
        [State(SelectedButtonState)]
        public void SelectedButton()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios[_answerAudioToPlay]));
                    break;
                case 1:
                    _instructAudios["Instruct22"].Started +=
                        (sender, args) => _checkButton.StartFlashing();
                    _instructAudios["Instruct22"].Stopped +=
                        (sender, args) => _checkButton.StopFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct22"]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // Selected Button
        
        #region Correct
        [State(CorrectState)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Interrupting first stops a cue that may still be playing, such as
                    // Instruct22, before the correct sound.
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct23"]));
                    break;
                case 2:
                    StateManager.GoToState(WrapUpState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // Correct

        #region TimedOutWithoutInput
        /// <summary>
        /// Reached from TimedOut while no answer has been picked. It restarts the timeout and
        /// replays Instruct17 with every answer highlighted for as long as the cue plays.
        /// </summary>
        [State(TimeOutWithoutInputState)]
        public void TimedOutWithoutInput()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    EnableUserInput(15000);
                    _instructAudios["Instruct17"].Started += (sender, args) => _multipleChoice.HighlightAnswers();
                    _instructAudios["Instruct17"].Stopped += (sender, args) => _multipleChoice.UnhighlightAnswers();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct17"]));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion TimedOutWithoutInput

        #region IncorrectAnswer1
        /// <summary>
        /// The wrong pick is unhighlighted, greyed and disabled, so the learner can only choose
        /// from the remaining answers. The state waits for the next AnswerHandler call.
        /// </summary>
        [State(FirstIncorrectState)]
        public void First_Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 1:
                    _multipleChoice.UnhighlightAnswer(_selectedAnswer);
                    _multipleChoice.GrayAnswer(_selectedAnswer);
                    _multipleChoice.DisableAnswer(_selectedAnswer);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct24"]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // IncorrectAnswer1
        #region IncorrectAnswer2
        [State(SecondIncorrectState)]
        public void Second_Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 1:
                    // Greys and disables all four answers, then ungreys, enables and flashes only
                    // the correct one. The learner can therefore pick only the correct answer, and
                    // the following check leads to CorrectState.
                    _multipleChoice.UnhighlightAnswers();
                    _multipleChoice.GrayAnswer(0);
                    _multipleChoice.GrayAnswer(1);
                    _multipleChoice.GrayAnswer(2);
                    _multipleChoice.GrayAnswer(3);
                    _multipleChoice.DisableAnswers();
                    var correctAnswer = _multipleChoice.CorrectAnswer();
                    _multipleChoice.UngrayAnswer(correctAnswer);
                    _multipleChoice.EnableAnswer(correctAnswer);
                    _multipleChoice.StartFlashingAnswer(correctAnswer);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct25"]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // IncorrectAnswer2

        #region WrapUp
        /// <summary>
        /// Step 0 removes the question screen. Steps 1 and 2 bring back the last page and replay
        /// its highlighted audio. Step 3 swaps the lesson text for the closing question, steps 4 to
        /// 6 show the lesson page again, and step 7 offers the Let's Go button.
        /// </summary>
        [State(WrapUpState)]
        public void WrapUp()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _multipleChoice.Dispose();
                    StateManager.WaitFor(_background.FadeTo(FadeOutDuration, 0));
                    StateManager.WaitFor(_lessonIconGraphicSmall.FadeTo(FadeOutDuration, 0));
                    break;
                case 1:
                    // Not waited on, so the last page fades back in while Instruct26 plays.
                    _container.FadeTo(FadeOutDuration, 1);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct26"]));
                    // The highlighter is created for the last page in step 1, so the replay in
                    // step 2 is highlighted.
                    _audioSyncHighlighter = _iAudioSyncHighlighterFactory.Create(_pageAudios[_currentPage], _pageTexts[_currentPage]);
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_pageAudios[_currentPage]));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct27"]));
                    _lessonText.Dispose();
                    // The replacement text is re-attached and repositioned by SetupCharacterPage,
                    // which also sets the page to opacity 0 ready for step 5.
                    _lessonText = InitializeText("What lessons did the characters learn?");
                    SetupCharacterPage();
                    break;
                case 4:
                    _audioSyncHighlighter.Dispose();
                    StateManager.WaitFor(_container.FadeTo(FadeOutDuration, 0));
                    break;
                case 5:
                    StateManager.WaitFor(_characterPageGraphic.FadeTo(FadeOutDuration, 1));
                    _lessonIconGraphic.FadeTo(FadeOutDuration, 1);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct14"]));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructAudios["Instruct30"]));
                    // The highlight is applied in the same step in which Instruct30 is registered
                    // with WaitFor.
                    _lessonIconGraphic.Highlight();
                    break;
                case 7:
                    _lessonIconGraphic.Unhighlight();
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_letsGoAudio);
                    NavBar.EnableButton(NavBarButton.LetsGo);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    NavBar.LegacyShow(false,false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion // WrapUp

        #region Answer Handlers
        /// <summary>
        /// The counter rises on every press, including correct ones. For example, a wrong check
        /// with _answerTries at 0 goes to FirstIncorrectState and a second wrong check with it at 1
        /// goes to SecondIncorrectState. A correct answer goes to CorrectState whatever the count.
        /// </summary>
        private void CheckButtonHandler(object sender, PressEventArgs e)
        {
            if(_isCorrectAnswerSelected) StateManager.GoToState(CorrectState);
            else
            {
                switch (_answerTries)
                {
                    case 0:
                        StateManager.GoToState(FirstIncorrectState);
                        break;
                    case 1:
                        StateManager.GoToState(SecondIncorrectState);
                        break;
                }
            }
            _answerTries++;
        }
        /// <summary>
        /// Records the pick and lights only that answer. Clearing _hasNotSelectedAnswer routes
        /// later timeouts to the base behaviour. StopFlashingAnswer matters after Second_Incorrect,
        /// which leaves the correct answer flashing.
        /// </summary>
        public void AnswerHandler(object sender, AnswerSelectedEventArgs args)
        {
            _hasNotSelectedAnswer = false;
            _multipleChoice.UnhighlightAnswers();
            _multipleChoice.StopFlashingAnswer(args.Index);
            _multipleChoice.HighlightAnswer(args.Index);
            _selectedAnswer = args.Index;
            _answerAudioToPlay = args.AnswerSelected.AudioMediaName;
            _isCorrectAnswerSelected = args.AnswerSelected.IsCorrect;
            _checkButton.Enable();
            StateManager.GoToState(SelectedButtonState);
        }
        #endregion // Answer Handlers

        #region Main State Helper Methods
        /// <summary>
        /// Puts the lesson text at (130, 200) on the character page and the large lesson icon at
        /// (275, 285). The page is left at opacity 0, so each caller must fade it in afterwards.
        /// </summary>
        private void SetupCharacterPage()
        {
            _characterPageGraphic.Location = Point.Origin;
            _lessonText.Location = new Point(130, 200);
            _lessonText.FontSize = DefaultFontSize;
            _lessonText.UnHighlightAllText();
            _lessonText.ChangeParentTo(_characterPageGraphic);
            _characterPageGraphic.Visible = true;
            _lessonText.Visible = true;
            _lessonText.SetHighlightColor(_highlightColor);
            _lessonIconGraphic.Location = new Point(275, 285);
            _characterPageGraphic.Opacity = 0;
        }
        #region View Story Helper Methods
        /// <summary>
        /// If the next page has art, the whole container fades out, taking the current art and text
        /// with it. Otherwise only the current page's text fades and the art stays.
        /// </summary>
        private WaitEvent[] FadeOutPage()
        {
            var fadeOutEvents = new List<WaitEvent>();
            if (_pageGraphics[_nextPage] != null)
            {
                fadeOutEvents.Add(_container.FadeTo(FadeOutDuration, 0));
            }
            else
            {
                fadeOutEvents.Add(_pageTexts[_currentPage].FadeTo(FadeOutDuration, 0));
            }
            return fadeOutEvents.ToArray();
        }
        private void ChangePage()
        {
            // The highlighter is created before the text box is set up, and it is paired with the
            // next page's audio and text.
            _audioSyncHighlighter = _iAudioSyncHighlighterFactory.Create(_pageAudios[_nextPage], _pageTexts[_nextPage]);
            if (_pageGraphics[_nextPage] != null)
            {
                // A page with art gets a new container, with the art at z 100 beneath the text at
                // z 400. Pages without art reuse the existing container and therefore keep the
                // earlier art: pages 1 and 2 show page 0's art, and page 4 shows page 3's.
                _pageGraphics[_nextPage].Location = Point.Origin;
                SetupContainer();
                _pageGraphics[_nextPage].ChangeParentTo(_container);
                _pageGraphics[_nextPage].ZIndex = 100;
                _pageGraphics[_nextPage].Opacity = 0;
            }
            SetupTextBox();
        }
        /// <summary>
        /// Both calls in this class use the default false. The indexes advance as soon as the fade
        /// events are built, not when the fades finish: with _nextPage at 2, _currentPage becomes 2
        /// and _nextPage becomes 3.
        /// </summary>
        private WaitEvent[] FadeInPage(bool shouldForceFadeInPage = false)
        {
            var fadeInEvents = new List<WaitEvent>();
            if (_pageGraphics[_nextPage] != null || shouldForceFadeInPage)
            {
                fadeInEvents.Add(_container.FadeTo(FadeInDuration, 1));
            }
            else
            {
                fadeInEvents.Add(_pageTexts[_nextPage].FadeTo(FadeInDuration, 1f));
            }
            _currentPage = _nextPage;
            _nextPage++;
            return fadeInEvents.ToArray();
        }
        private void SetupContainer()
        {
            // Assigns a fresh full-size rectangle at opacity 0 to _container, overwriting the
            // previous reference.
            _container = InitializeRectangleSprite();
            _container.Width = ActivityWidth;
            _container.Height = ActivityHeight;
            _container.Location = Point.Origin;
            _container.Opacity = 0;
        }
        private void SetupTextBox()
        {
            // A text-only next page goes into the same container as the current text, so the
            // current text is disposed here to avoid the two overlapping.
            if (_pageGraphics[_nextPage] == null)
            {
                _pageTexts[_currentPage].Dispose();
            }
            _pageTexts[_nextPage].ChangeParentTo(_container);
            _pageTexts[_nextPage].Opacity = 0;
            _pageTexts[_nextPage].ZIndex = QuestionState;
            _pageTexts[_nextPage].FontSize = DefaultFontSize;
            // After centring, the X from centring is kept and Y is fixed at 170.
            _pageTexts[_nextPage].CenterAndLeftJustifyOnParent();
            _pageTexts[_nextPage].Location = new Point(_pageTexts[_nextPage].X, 170);
            _pageTexts[_nextPage].SetHighlightColor(_highlightColor);
        }
        #endregion // View Story Helper Methods
        /// <summary>
        /// Enables input with a 15000 timeout, plays the cue and flashes the Move On button. The
        /// nav bar is what triggers OnMoveOnButton.
        /// </summary>
        private void ShowNavBar(string audioToPlay)
        {
            EnableUserInput(15000);
            // The cue is not waited on, so Move On becomes usable while it plays.
            AudioManager.PlayInstruction(_instructAudios[audioToPlay]);
            NavBar.EnableButton(NavBarButton.MoveOn);
            NavBar.StartFlashing(NavBarButton.MoveOn);
            NavBar.LegacyShow(false, false);
        }
        private void HideNavBar()
        {
            // Input is disabled before the nav bar is hidden and Move On is turned off.
            DisableUserInput();
            NavBar.LegacyHide(false);
            NavBar.DisableButton(NavBarButton.MoveOn);
        }
        #endregion // Main State Helper Methods

        #region OVERRIDE EVENTS
        /// <summary>
        /// Routes by the page on screen. With 8 pages: page 0 goes to ReadTheTitleState, pages 1 to
        /// 6 go to ReadTheBookState, and page 7 (Count - 1) goes to QuestionState.
        /// </summary>
        public override void OnMoveOnButton()
        {
            if (_currentPage == 0)
                StateManager.GoToState(ReadTheTitleState);
            else if (_currentPage < (_pageTexts.Count - 1))
                StateManager.GoToState(ReadTheBookState);
            else
                StateManager.GoToState(QuestionState);
        }
        public override void TimedOut(int timedOutTimes)
        {
            // A timeout before any pick re-prompts through TimeOutWithoutInputState; in every
            // other case the base activity handles it.
            if (_hasNotSelectedAnswer)
            {
                StateManager.GoToState(TimeOutWithoutInputState);
            }
            else
            {
                base.TimedOut(timedOutTimes);
            }
        }
        #endregion // OVERRIDE EVENTS

        #region Helper Methods
        /// <summary>
        /// Either sprite may be null and is then skipped, which can give an empty array. The
        /// incoming sprite is set to opacity 0 and moved before its fade starts. Returning both
        /// events together lets a single WaitFor cover the fade-out and the fade-in.
        /// </summary>
        public WaitEvent[] FadeToSprite(ISprite fadeOutSprite, ISprite fadeInSprite, Point fadeInPosition, int fadeInDelay = FadeInDelay)
        {
            var fadeOutAndIn = new List<WaitEvent>();
            if (fadeOutSprite != null)
                fadeOutAndIn.Add(fadeOutSprite.FadeTo(FadeOutDuration, 0));
            if (fadeInSprite != null)
            {
                fadeInSprite.Opacity = 0;
                fadeInSprite.Location = fadeInPosition;
                fadeOutAndIn.Add(fadeInSprite.FadeTo(FadeInDuration, 1, fadeInDelay));
            }
            return fadeOutAndIn.ToArray();
        }

        #region Media Initializers
        /// <summary>
        /// Must run before any state uses a sprite or cue. It builds the intro graphics, the
        /// highlight sprites used by Highlight and Unhighlight, the yes/no buttons, the lesson
        /// text, the first container and all audio.
        /// </summary>
        private void InitGlobalMedia()
        {
            //Graphics
            _splashScreen = InitializeGraphic("SpalshScreen");
            _oldBookGraphic = InitializeGraphic("OldBook");
            _storyTellerGraphic = InitializeGraphic("StoryTeller");
            _momAndDaughterGraphic = InitializeGraphic("MomAndDaughter");
            _characterPageGraphic = InitializeGraphic("QuestionPage");
            _lessonIconGraphic = InitializeGraphic("LessonIcon");
            _lessonIconGraphic.HighlightSprite = InitializeGraphic("LessonIconHi");
            _lessonIconGraphicSmall = InitializeGraphic("LessonIconSm");
            _lessonIconGraphicSmall.HighlightSprite = InitializeGraphic("LessonIconSmHi");
            // Starting the icon at 0 lets Background's step 3 fade it in.
            _lessonIconGraphic.Opacity = 0;

            //Components
            _yesButton = InitializeButtonSprite("YesButton", "YesButton");
            _yesButton.ZIndex = BackgroundState;
            _noButton = InitializeButtonSprite("NoButton", "NoButton");
            _noButton.ZIndex = BackgroundState;
            _lessonText = InitializeText("What lesson did the characters learn?");
            // Gives _container a value before the first page is shown.
            SetupContainer();

            //Audios
            for (var i = 1; i < 31; i++)
            {
                // The loop runs for i = 1 to 30, which creates 30 entries named Instruct1 to
                // Instruct30.
                _instructAudios[string.Format("Instruct{0}", i)] = InitializeAudio(string.Format("Instruct{0}", i), AudioType.VO, AudioRequirement.Mandatory);
            }
            _titleAudio = InitializeAudio("FFTitle", AudioType.VO, AudioRequirement.Mandatory);
            _letsGoAudio = InitializeAudio("LetsGo", AudioType.VO, AudioRequirement.Mandatory);

            //Sfx
            _correctSfx = InitializeAudio("CorrectSfx", AudioType.SFX, AudioRequirement.Mandatory);
            _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.SFX, AudioRequirement.Mandatory);
        }
        /// <summary>
        /// One pass over the dataset pages appends to all four parallel lists. Art exists only for
        /// indexes 0, 3, 5 and 6, named PageArt1, PageArt4, PageArt6 and PageArt7 because names use
        /// i + 1; every other index gets null. Audio follows the same pattern: PageAudio1 for index
        /// 0, and so on.
        /// </summary>
        private void InitBookMedia()
        {
            for (int i = 0; i < _activityData.Pages.Count; i++)
            {
                IntroToFablesAndFolktalesPageData pageData = _activityData.Pages[i];
                _pageGraphics.Add(i == 0 || i == 3 || i == 5 || i == 6 ? InitializeGraphic(string.Format("PageArt{0}", i+1)) : null);
                _pageTexts.Add(InitializeText(pageData.Text));
                _shouldMoveOn.Add(pageData.ShowMoveOn);
                _pageAudios.Add(InitializeAudio(string.Format("PageAudio{0}", i+1), AudioType.VO, AudioRequirement.Mandatory));
            }
        }
        private void InitQuestionMeida()
        {
            // The background is visible but left at opacity 0 at the end of this method, and it is
            // faded in during QuestionComponent's step 5.
            _background = InitializeRectangleSprite();
            _background.Location = Point.Origin;
            _background.Width = ActivityWidth;
            _background.Height = ActivityHeight;
            _background.SetColor(Colors.SkyBlue);
            _background.Visible = true;
            _questionPanelGraphic = InitializeGraphic("QuestionPanel");
            _questionPanelGraphic.ChangeParentTo(_background);
            _questionPanelGraphic.ZIndex = 0;

            _checkButton = InitializeButtonSprite("CheckButton", "CheckButtonHi", "CheckButtonDown");
            _checkButton.ChangeParentTo(_questionPanelGraphic);
            // Centres the check button horizontally. For example, a button 120 wide gets x = 400 -
            // 60 = 340.
            _checkButton.Location = new Point(ActivityWidth/2 - (_checkButton.Width/2), 465);
            _lessonIconGraphicSmall.Location = new Point(ActivityWidth/2 - _lessonIconGraphicSmall.Width/2, 430);
            _lessonIconGraphicSmall.Opacity = 0;
            // ZIndex takes the numeric value of ReadTheBookState, which is 300.
            _lessonIconGraphicSmall.ZIndex = ReadTheBookState;
            _questionPanelGraphic.Location = new Point(0, 68);
            _background.Opacity = 0;
        }
        public TaskWaitEvent<IMultipleChoice> InitMultipleChoiceComponent(Dictionary<string, Question> questionParts, List<Answer> answers)
        {
            // The factory returns a TaskWaitEvent rather than the component itself. The caller
            // must wait on it and read Value before using the component. The three box names pick
            // the normal, highlighted and disabled answer-box art from this activity's MediaSet.
            var multChoice = _multipleChoiceFactory.Create(new MultChoiceData(questionParts, answers)
            {
                MediaSet = MediaSet,
                AnswerBoxName = "AnswerBox",
                AnswerBoxHighlightName = "AnswerBoxHi",
                AnswerBoxDimName = "AnswerBoxDisabled"
            });
            return multChoice;
        }
        #endregion // Media Initializers
        #endregion // Helper Methods
    }
}
