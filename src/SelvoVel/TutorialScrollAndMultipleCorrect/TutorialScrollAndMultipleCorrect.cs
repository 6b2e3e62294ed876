/*
 * Runs a guided reading tutorial as a numbered state machine: splash and intro videos, a lesson on
 * scrolling the passage, a demonstration of a multiple-correct question, two graded practice
 * questions and an outro. Each state method is a switch on StateManager.Interaction. Step 0 does
 * setup and later steps play audio or animation; the default branch repeats the interaction, so
 * the state idles until a handler calls GoToState. Presses on the passage, the ready button and
 * the Move On button choose the next state. Grading goes through CorrectState or IncorrectState,
 * which read the shared _attempts counter and _question. Scroll panes, passage text and the
 * question are rebuilt between questions, and handlers are detached from an old pane or answer set
 * before it is replaced.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ReadingAce.QuestionManagers;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.TutorialScrollAndMultipleCorrect
{
  [ActivityVisibility(ReleaseLevel.Stable, ReleaseVisibility.Authors)]
  public class TutorialScrollAndMultipleCorrect : Activity
  {
    #region Constants and Enums

    /// <summary>
    /// Number of graded submissions before the answers are shown. With _attempts below this value,
    /// IncorrectState offers a retry; at or above it, the correct answers are forced. The
    /// submission after that is over the limit, so CorrectState hides the finished mark and
    /// OnReadyPressed awards no colored booster bit for the bat questions.
    /// </summary>
    private const int MAX_ATTEMPTS = 2;
    /// <summary>
    /// Idle seconds before a timeout during the second practice; EnableUserInput multiplies this by
    /// 1000, giving 25000 ms.
    /// </summary>
    private const int MEDIUM_TIMEOUT = 25;
    /// <summary>
    /// Idle seconds for the first practice, 60000 ms after conversion; every other state uses the
    /// caller's interval.
    /// </summary>
    private const int LONG_TIMEOUT = 60;

    private const string COLOR_TEXT = "The primary colors are red, yellow, and blue.";
    /// <summary>
    /// CorrectState compares the question's text with this constant to send a solved demonstration
    /// on to the first practice.
    /// </summary>
    private const string COLOR_Q1 = "Which <b>two</b> of the colors below are primary colors?";
    /// <summary>
    /// Background color given to every pane built by GetNewScrollPane.
    /// </summary>
    private static readonly Color PANE_COLOR = new Color(211, 233, 240);
    private static readonly string[] COLOR_Q1_ANSWERS =
      new[] { "Red", "Green", "Yellow", "Purple", "Orange" };
    /// <summary>
    /// Each correct answer repeats an answer string verbatim. The count here, two, is what
    /// IsOkayToGrade and OnAnswerPressed compare the selection against.
    /// </summary>
    private static readonly string[] COLOR_Q1_CORRECT_ANSWERS =
      new[] { "Red", "Yellow" };

    /// <summary>
    /// Passage for the scroll lesson and both practices. IntroState removes the bold from people
    /// and Real, and the scroll states then bold them one at a time as the words OnParagraphPressed
    /// waits for.
    /// </summary>
    private const string BAT_TEXT = "BATS\n\n" +
      "Many <b>people</b> think that bats are creepy. But, bats can be helpful. They help us in at least two ways. " +
      "They get rid of bugs. They also spread seeds for new plants.\n\n" +
      "Many bats like to eat bugs. A brown bat can eat 150 mosquitoes in 15 minutes. " +
      "The gray bat can eat 3,000 bugs in one night. Some people put bat houses in their backyards. " +
      "They want bats in their yards. The bats help to protect their gardens from beetles and moths.\n\n" +
      "Other bats spread seeds. When a bat eats fruit, seeds fall to the ground. " +
      "Some of these seeds will grow into new plants.\n\n" +
      "So, bats are not all creepy. <b>Real</b> bats are more helpful than harmful.";
    /// <summary>
    /// Shown in the question pane during the scroll lesson and graded in the first practice;
    /// CorrectState sends it on to the second practice.
    /// </summary>
    private const string BAT_Q1 = "What are <b>two</b> ways that bats can be helpful?";
    /// <summary>
    /// Final question. Solving it sends CorrectState to the outro.
    /// </summary>
    private const string BAT_Q2 = "What <b>three</b> sentences support the idea that bats get rid of bugs?";
    private static readonly string[] BAT_Q1_ANSWERS =
      new[] { "Bats get rid of bugs.", "Bats spread seed for new plants.",
              "Bats build houses in people’s yards.", "Bats can scare people.",
              "Bats fly around at night." };
    private static readonly string[] BAT_Q1_CORRECT_ANSWERS =
      new[] { "Bats get rid of bugs.", "Bats spread seed for new plants." };
    private static readonly string[] BAT_Q2_ANSWERS = new[]
    {
      "A brown bat can eat 150 mosquitos in 15 minutes.",
      "The gray bat can eat 3,000 bugs in one night.",
      "Bats help to protect gardens from beetles and moths.",
      "When a bat eats fruit, seeds fall to the ground.",
      "Many people think that bats are creepy."
    };
    /// <summary>
    /// Three entries, so IsOkayToGrade expects exactly three selections for BAT_Q2.
    /// </summary>
    private static readonly string[] BAT_Q2_CORRECT_ANSWERS = new[]
    {
      "A brown bat can eat 150 mosquitos in 15 minutes.",
      "The gray bat can eat 3,000 bugs in one night.",
      "Bats help to protect gardens from beetles and moths."
    };

    #endregion

    #region Member Variables

    /// <summary>
    /// Notice shown when grading is tried with nothing selected; InitializePopUp builds it and
    /// gives it the text, button and blocker as children.
    /// </summary>
    private IRectangleSprite _popUp;
    /// <summary>
    /// Half-opaque layer behind the pop-up content. It spans 800x600 and does not pass events
    /// through.
    /// </summary>
    private IRectangleSprite _popUpBlocker;
    /// <summary>
    /// Passage text inside the left pane; disposed and rebuilt when a new question set starts.
    /// </summary>
    private IText _paragraphText;
    private IText _popUpText;
    private IGraphic _scrollOverlay;
    private IGraphic _scrollDownArrow;
    private IGraphic _scrollUpArrow;
    /// <summary>
    /// Submits the selection to OnReadyPressed. DisableUserInput hides it on every call, so states
    /// make it visible again when input resumes.
    /// </summary>
    private IButtonSprite _readyButton;
    private IButtonSprite _popUpButton;
    /// <summary>
    /// Left pane holds the passage and right pane holds the question. Both are recreated by
    /// GetNewScrollPane, which disposes the instance passed to it.
    /// </summary>
    private IVerticalScrollPane _paragraphScrollPane;
    private IVerticalScrollPane _questionsScrollPane;

    /// <summary>
    /// Clips are loaded lazily with ??, so re-entering a state reuses clips already loaded.
    /// </summary>
    private IAudio _clickCheckButtonAudio;
    private IAudio _clickLetsGoAudio;
    private IAudio _clickMoveOnAudio;
    private IAudio _clickMoveOnTryAgainAudio;
    private IAudio _chooseTheseAudio;
    private IAudio _explainChooseAllCorrectAudio;
    private IAudio _explainMarksAudio;
    private IAudio _explainScrollAudio;
    private IAudio _followDirections1Audio;
    private IAudio _followDirections2Audio;
    private IAudio _followDirections3Audio;
    private IAudio _goFindSecondAudio;
    private IAudio _goodJobAudio;
    private IAudio _greatJobAudio;
    private IAudio _thatsRightAudio;
    private IAudio _notQuiteCorrectAudio;
    private IAudio _notQuiteCorrectStillAudio;
    private IAudio _rereadAndTryAgainAudio;
    private IAudio _mcPractice1Audio;
    private IAudio _mcPractice2Audio;
    private IAudio _mcPractice3Audio;
    private IAudio _mcPractice4Audio;
    private IAudio _mcPracticeTimeoutAudio;
    private IAudio _mcTutorial1Audio;
    private IAudio _mcTutorial2Audio;
    private IAudio _mcTutorial3Audio;
    private IAudio _mcTutorial4Audio;
    private IAudio _mcTutorial5Audio;
    private IAudio _mcTutorial6Audio;
    private IAudio _mcTutorial7Audio;
    private IAudio _scrollTutorial1Audio;
    private IAudio _scrollTutorial2Audio;
    private IAudio _scrollTutorial3Audio;
    private IAudio _scrollTutorial4Audio;
    private IAudio _scrollTutorial5Audio;
    private IAudio _scrollTutorial6Audio;
    private IAudio _scrollTutorial7Audio;
    private IAudio _scrollTutorialTimeoutUpAudio;
    private IAudio _scrollTutorialTimeoutDownAudio;
    /// <summary>
    /// Sound effects, loaded in SplashState once the splash video starts and played at half volume.
    /// </summary>
    private IAudio _clickSfx;
    private IAudio _correctSfx;
    private IAudio _incorrectSfx;

    /// <summary>
    /// Plane banner, played only on a first-try success.
    /// </summary>
    private IAnimation _bannerAnim;
    private IVideo _splashVideo;
    private IVideo _introVideo;

    /// <summary>
    /// The question on screen now; grading, routing and the answer hints all read it.
    /// </summary>
    private ReadingAceQuestion _question;
    /// <summary>
    /// Graded submissions on the current question. It is reset when a question is built and raised
    /// in OnReadyPressed before routing.
    /// </summary>
    private int _attempts;
    /// <summary>
    /// Times IsOkayToGrade has seen a wrong number of selections on the current question. The first
    /// two such tries are refused with reminders; the third is allowed through.
    /// </summary>
    private int _getRightNumberAttempts;
    /// <summary>
    /// These flags are never reset, so each explanation in IncorrectState plays at most once in the
    /// whole activity.
    /// </summary>
    private bool _haveExplainedMark;
    private bool _haveExplainedScrolling;
    private bool _haveExplainedNotEnoughCorrects;

    /// <summary>
    /// Factories passed in through the constructor, used to build the scroll panes and the
    /// multiple-correct questions.
    /// </summary>
    private readonly IVerticalScrollPaneFactory _scrollFactory;
    private readonly IMultipleCorrectFactory _multipleCorrectFactory;

    #endregion

    /// <summary>
    /// Stores the two factories; no media is loaded here, because each state loads its assets when
    /// first entered.
    /// </summary>
    public TutorialScrollAndMultipleCorrect(ActivityDependencies dependencies,
      IVerticalScrollPaneFactory f1, IMultipleCorrectFactory f2)
      : base(dependencies)
    {
      _scrollFactory = f1;
      _multipleCorrectFactory = f2;
    }

    /// <summary>
    /// Read-only accessors that expose private fields to derived classes.
    /// </summary>
    protected IVerticalScrollPane test_paragraphScrollPane { get { return _paragraphScrollPane; } }
    protected IVerticalScrollPane test_questionsScrollPane { get { return _questionsScrollPane; } }
    protected IButtonSprite test_readyButton { get { return _readyButton; } }
    protected IButtonSprite test_popUpButton { get { return _popUpButton; } }
    protected IText test_paragraphText { get { return _paragraphText; } }
    protected ReadingAceQuestion test_question { get { return _question; } }
    protected bool test_havePlayedMarkExplanation
    {
      get { return _haveExplainedMark; }
    }
    /// <summary>
    /// Reads the flag declared beside OnAnswerPressed.
    /// </summary>
    protected bool test_havePlayedNowGet2 { get { return _havePlayedNowGet2; } }

    #region State 1: SplashState

    /// <summary>
    /// State ids serve as the [State] attribute keys and as the values the handlers compare
    /// StateManager.State against.
    /// </summary>
    protected const int SPLASH_STATE = 1;

    /// <summary>
    /// Shows the splash. Step 0 disables input and builds the pop-up early, so IsOkayToGrade can
    /// show it later without setup. Step 1 positions and plays the video, waiting on its Play
    /// result, then loads the sound effects. Step 2 moves to the intro.
    /// </summary>
    [State(SPLASH_STATE)]
    public void SplashState()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Disable user input and initialize stuff
          DisableUserInput(true);
          // ?? keeps an already-built video if the state is entered again.
          _splashVideo = _splashVideo ?? InitializeVideo("splash");
          InitializePopUp(); //Do this early for when it's needed
          break;
        case 1:
          _splashVideo.Location = new Point(0, 0);
          StateManager.WaitFor(_splashVideo.Play());

          //Initialize SFX after we're done loading everything else
          _clickSfx = InitializeAudio("clickSFX", AudioType.Sfx);
          _correctSfx = InitializeAudio("correctSFX", AudioType.Sfx);
          _incorrectSfx = InitializeAudio("incorrectSFX", AudioType.Sfx);
          break;
        case 2:
          //Done explaining, go to next state
          StateManager.GoToState(INTRO_STATE);
          break;
        default:
          // Interactions past the scripted steps are repeated, leaving the state idle.
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 2: IntroState

    protected const int INTRO_STATE = 2;

    /// <summary>
    /// Replaces the splash with the intro video. While the video plays, it builds both panes with
    /// the bat passage and the first bat question. It then lays the panes side by side and hands
    /// over to the scroll lesson.
    /// </summary>
    [State(INTRO_STATE)]
    public void IntroState()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Destroy splash
          DisableUserInput(true);
          // The splash is disposed and the field set to null, so nothing refers to the freed
          // video.
          _splashVideo.SafeDispose();
          _splashVideo = null;

          _introVideo = _introVideo ?? InitializeVideo("intro");
          break;
        case 1:
          _introVideo.Location = new Point(0, 0);
          StateManager.WaitFor(_introVideo.Play());
          break;
        case 2:
          //Setup scroll panes and question
          _paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
          _questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);
          _scrollOverlay = _scrollOverlay ?? InitializeGraphic("scroll_overlay");

          // The same bat question is built again in MultipleCorrectPractice1State; this instance
          // only fills the question pane during the scroll lesson.
          _question = new RAQ_MultipleCorrect(MediaSet, Factory, _multipleCorrectFactory,
                                              BAT_Q1,
                                              BAT_Q1_ANSWERS, BAT_Q1_CORRECT_ANSWERS);
          // The next step is held on the question's download.
          StateManager.WaitFor(_question.Download());

          _paragraphText = _paragraphText ?? InitializeText(BAT_TEXT);
          _paragraphText.PassthroughEvents = true;
          _paragraphText.FontFamily = FontFamily.Courier;
          _paragraphText.FontSize = 20;

          AddItemToPane(_paragraphScrollPane, _paragraphText);
          AddItemToPane(_questionsScrollPane, _question.ContainerSprite);
          break;
        case 3:
          //Unbold text and play first tutorial
          _paragraphText.UnBoldText("Real");
          _paragraphText.UnBoldText("people");
          _introVideo.Visible = false;
          // Both panes are 350x450 at y 51: the passage at x 30 and the question at x 419.
          _paragraphScrollPane.Location = new Point(30, 51);
          _questionsScrollPane.Location = new Point(419, 51);
          _scrollOverlay.Location = new Point(0, 0);
          break;
        case 4:
          StateManager.GoToState(SCROLL_TUTORIAL_1_STATE);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 3: ScrollTutorial1State

    protected const int SCROLL_TUTORIAL_1_STATE = 3;

    /// <summary>
    /// Teaches scrolling down. It bolds Real as the target, enables the passage and its scroll
    /// controls, and animates a down arrow. It then highlights the down button and the slider in
    /// turn, and finally locks the question pane. The state ends only when OnParagraphPressed sees
    /// Real pressed.
    /// </summary>
    [State(SCROLL_TUTORIAL_1_STATE)]
    public void ScrollTutorial1State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Setup arrow
          DisableUserInput(true);

          _scrollTutorial1Audio = _scrollTutorial1Audio ?? InitializeAudio("scrollTutorial1", AudioType.Instruction);
          _scrollTutorial2Audio = _scrollTutorial2Audio ?? InitializeAudio("scrollTutorial2", AudioType.Instruction);
          _scrollTutorial3Audio = _scrollTutorial3Audio ?? InitializeAudio("scrollTutorial3", AudioType.Instruction);
          _scrollTutorial4Audio = _scrollTutorial4Audio ?? InitializeAudio("scrollTutorial4", AudioType.Instruction);
          _scrollTutorial5Audio = _scrollTutorial5Audio ?? InitializeAudio("scrollTutorial5", AudioType.Instruction);
          _scrollTutorialTimeoutDownAudio = _scrollTutorialTimeoutDownAudio ??
                                            InitializeAudio("scrollTutorialTimeoutDown", AudioType.Instruction);
          _scrollDownArrow = _scrollDownArrow ?? InitializeGraphic("arrow");
          // Rotated 270 here, while the up arrow built from the same graphic name uses 90. One
          // ZIndex below the overlay keeps it beneath the overlay.
          _scrollDownArrow.Rotate(270);
          _scrollDownArrow.ZIndex = _scrollOverlay.ZIndex - 1;
          break;
        case 1:
          //Tutorial about scrolling
          WaitForAudio(_scrollTutorial1Audio, _scrollTutorial2Audio);
          // Bolding only Real makes it the single visible target OnParagraphPressed accepts in
          // this state.
          _paragraphText.BoldText("Real"); //Bolded for 1st time in tutorial

          //Enable subset of UI
          _paragraphText.Enable();
          // Passage presses drive the lesson; this handler stays attached until
          // ScrollTutorial3State.
          _paragraphText.Pressed += OnParagraphPressed;

          // Any press or slider drag clears the highlights added in steps 4 and 5. These handlers
          // are removed in MultipleCorrectTutorial1State before the pane is replaced.
          _paragraphScrollPane.UpButton.Pressed += OnScrollPaneMove;
          _paragraphScrollPane.DownButton.Pressed += OnScrollPaneMove;
          _paragraphScrollPane.SliderButton.Pressed += OnScrollPaneMove;
          _paragraphScrollPane.SliderButton.PressBegan += OnScrollPaneMove;

          EnableUserInput();
          break;
        case 2:
          //Animate arrow to the right place
          _scrollDownArrow.Location = new Point(155, 360);
          // The arrow slides from y 360 to y 700 over 1000 before the next step runs.
          StateManager.WaitFor(_scrollDownArrow.MoveTo(
              new Point(155, 700), 1000));
          break;
        case 3:
          //Continue tutorial
          _scrollDownArrow.Visible = false;
          WaitForAudio(_scrollTutorial3Audio);
          break;
        case 4:
          (_paragraphScrollPane.DownButton as IHighlightable).Highlight();
          WaitForAudio(_scrollTutorial4Audio);
          break;
        case 5:
          (_paragraphScrollPane.SliderButton as IHighlightable).Highlight();
          WaitForAudio(_scrollTutorial5Audio);
          break;
        case 6:
          //Timed out
          AudioManager.SetLastInstruction(_scrollTutorialTimeoutDownAudio);

          _question.Disable();
          _questionsScrollPane.UpButton.Disable();
          _questionsScrollPane.DownButton.Disable();
          _questionsScrollPane.SliderButton.Disable();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 4: ScrollTutorial2State

    protected const int SCROLL_TUTORIAL_2_STATE = 4;

    /// <summary>
    /// Same pattern for scrolling up. It praises the learner, moves the bold to people and clears
    /// the earlier highlights. It then animates an up arrow from y 190 to y -150 and finally
    /// highlights the up button. A press on people moves on to ScrollTutorial3State.
    /// </summary>
    [State(SCROLL_TUTORIAL_2_STATE)]
    public void ScrollTutorial2State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Setup up arrow
          DisableUserInput(true);

          _goodJobAudio = _goodJobAudio ?? InitializeAudio("goodJob", AudioType.Instruction);
          _scrollTutorial6Audio = _scrollTutorial6Audio ?? InitializeAudio("scrollTutorial6", AudioType.Instruction);
          _scrollTutorial7Audio = _scrollTutorial7Audio ?? InitializeAudio("scrollTutorial7", AudioType.Instruction);
          _scrollTutorialTimeoutUpAudio = _scrollTutorialTimeoutUpAudio ??
                                          InitializeAudio("scrollTutorialTimeoutUp", AudioType.Instruction);

          _scrollUpArrow = _scrollUpArrow ?? InitializeGraphic("arrow");
          _scrollUpArrow.Rotate(90);
          _scrollUpArrow.Visible = true;
          _scrollUpArrow.ZIndex = _scrollOverlay.ZIndex - 1;
          break;
        case 1:
          //Switch scrolling direction
          WaitForAudio(_goodJobAudio, _scrollTutorial6Audio);

          // Everything is unbolded first, so Real stops looking like a target when people is
          // bolded.
          _paragraphText.UnBoldAllText();
          _paragraphText.BoldText("people"); //Bold for 2nd time in tutorial
          _scrollDownArrow.Visible = false;

          (_paragraphScrollPane.DownButton as IHighlightable).Unhighlight();
          (_paragraphScrollPane.SliderButton as IHighlightable).Unhighlight();

          EnableUserInput();
          break;
        case 2:
          //Animate arrow to the right place
          _scrollUpArrow.Location = new Point(240, 190);
          StateManager.WaitFor(_scrollUpArrow.MoveTo(
              new Point(240, -150), 1000));
          break;
        case 3:
          //Reverse explain
          _scrollUpArrow.Visible = false;
          WaitForAudio(_scrollTutorial7Audio);
          break;
        case 4:
          //Timed out
          (_paragraphScrollPane.UpButton as IHighlightable).Highlight();
          AudioManager.SetLastInstruction(_scrollTutorialTimeoutUpAudio);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 5: ScrollTutorial3State

    protected const int SCROLL_TUTORIAL_3_STATE = 5;

    /// <summary>
    /// Ends the scroll lesson. It disposes both arrows, stops passage presses and prepares the
    /// ready button hidden at (375, 500), 50x50. It then shows Move On, which OnMoveOnButton turns
    /// into MultipleCorrectTutorial1State.
    /// </summary>
    [State(SCROLL_TUTORIAL_3_STATE)]
    public void ScrollTutorial3State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Conclude scrolling tutorial, setup ready button
          DisableUserInput(true);

          _goodJobAudio = _goodJobAudio ?? InitializeAudio("goodJob", AudioType.Instruction);
          _clickMoveOnAudio = _clickMoveOnAudio ?? InitializeAudio("clickMoveOn", AudioType.Instruction);
          _clickMoveOnTryAgainAudio = _clickMoveOnTryAgainAudio ?? InitializeAudio("clickMoveOnTryAgain", AudioType.Instruction);

          _scrollDownArrow.SafeDispose();
          _scrollUpArrow.SafeDispose();

          // Detached so that passage presses stop reaching the tutorial handler, which logs an
          // error in any later state.
          _paragraphText.Pressed -= OnParagraphPressed;
          (_paragraphScrollPane.UpButton as IHighlightable).Unhighlight();

          // OnReadyPressed is attached once here and stays attached for every later question
          // state; OnLetsGoButton detaches it.
          _readyButton = _readyButton ?? InitializeButtonSprite("ready", null, "ready_highlight");
          _readyButton.Enable();
          _readyButton.Pressed += OnReadyPressed;
          break;
        case 1:
          //Minimize ready button
          WaitForAudio(_goodJobAudio);

          _readyButton.Location = new Point(375, 500);
          _readyButton.Resize(50, 50);
          // Hidden until a question state makes it visible.
          _readyButton.Visible = false;
          break;
        case 2:
          //Tutorial on clicking ready to move on
          WaitForInstruction(_clickMoveOnAudio);
          ShowMoveOn();
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 6: MultipleCorrectTutorial1State

    protected const int MULTIPLE_CORRECT_TUTORIAL_1_STATE = 6;

    /// <summary>
    /// Demonstrates a multiple-correct question on the colors passage. It detaches the scroll
    /// handlers and rebuilds both panes and the text. It shows fake highlighting of the answer
    /// boxes and highlights the word two in the question. Finally it shows the ready button for a
    /// real, graded answer.
    /// </summary>
    [State(MULTIPLE_CORRECT_TUTORIAL_1_STATE)]
    public void MultipleCorrectTutorial1State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Setup multiple choice example
          DisableUserInput(true);

          _mcTutorial1Audio = _mcTutorial1Audio ?? InitializeAudio("mcTutorial1", AudioType.Instruction);
          _mcTutorial2Audio = _mcTutorial2Audio ?? InitializeAudio("mcTutorial2", AudioType.Instruction);
          _mcTutorial3Audio = _mcTutorial3Audio ?? InitializeAudio("mcTutorial3", AudioType.Instruction);
          _mcTutorial4Audio = _mcTutorial4Audio ?? InitializeAudio("mcTutorial4", AudioType.Instruction);
          _mcTutorial5Audio = _mcTutorial5Audio ?? InitializeAudio("mcTutorial5", AudioType.Instruction);
          _mcTutorial6Audio = _mcTutorial6Audio ?? InitializeAudio("mcTutorial6", AudioType.Instruction);
          _mcTutorial7Audio = _mcTutorial7Audio ?? InitializeAudio("mcTutorial7", AudioType.Instruction);
          _mcPracticeTimeoutAudio = _mcPracticeTimeoutAudio ?? InitializeAudio("mcPracticeTimeout", AudioType.Instruction);
          _followDirections1Audio = _followDirections1Audio ?? InitializeAudio("followDirections1", AudioType.Instruction);
          _followDirections2Audio = _followDirections2Audio ?? InitializeAudio("followDirections2", AudioType.Instruction);
          _followDirections3Audio = _followDirections3Audio ?? InitializeAudio("followDirections3", AudioType.Instruction);

          //Turn off passage scrolling
          _paragraphScrollPane.UpButton.Pressed -= OnScrollPaneMove;
          // These handlers come off the pane that GetNewScrollPane is about to dispose; the new
          // panes get no scroll handlers.
          _paragraphScrollPane.DownButton.Pressed -= OnScrollPaneMove;
          _paragraphScrollPane.SliderButton.Pressed -= OnScrollPaneMove;
          _paragraphScrollPane.SliderButton.PressBegan -= OnScrollPaneMove;

          //Get scroll panes, question and tutorial data
          _paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
          _questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);
          _paragraphText.SafeDispose();

          // Attempts restart for the new question.
          _attempts = 0;
          _question = new RAQ_MultipleCorrect(MediaSet, Factory, _multipleCorrectFactory,
                                              COLOR_Q1,
                                              COLOR_Q1_ANSWERS, COLOR_Q1_CORRECT_ANSWERS);
          StateManager.WaitFor(_question.Download());

          _paragraphText = InitializeText(COLOR_TEXT);
          _paragraphText.PassthroughEvents = true;
          _paragraphText.FontFamily = FontFamily.Courier;
          _paragraphText.FontSize = 20;

          AddItemToPane(_paragraphScrollPane, _paragraphText);
          AddItemToPane(_questionsScrollPane, _question.ContainerSprite);
          break;
        case 1:
          //Read instructions for scrolling pane
          _paragraphScrollPane.Location = new Point(30, 51);
          _questionsScrollPane.Location = new Point(419, 51);
          _question.Layout();

          WaitForAudio(_mcTutorial1Audio, _mcTutorial2Audio);
          break;
        // The type check guards the cast, because _question is declared as the base
        // ReadingAceQuestion. Fake highlighting shows selection without making the boxes
        // clickable.
        case 2:
          //Show first answer, but don't let it be clicked
          if (_question is RAQ_MultipleCorrect)
            ((RAQ_MultipleCorrect) _question).FakeHighlightBoxes();

          WaitForAudio(_mcTutorial3Audio);
          break;
        case 3:
          //Show second answer, but don't let it be clicked
          if (_question is RAQ_MultipleCorrect)
            ((RAQ_MultipleCorrect) _question).FakeUnhighlightBoxes();

          WaitForAudio(_mcTutorial4Audio, _mcTutorial5Audio);
          break;
        case 4:
          //Word tip example, highlight word "two"
          _question.Question.HighlightText("two");
          WaitForAudio(_mcTutorial6Audio);
          break;
        case 5:
          //Ready button instructions
          _question.Question.UnHighlightAllText();
          WaitForInstruction(_mcTutorial7Audio);
          break;
        case 6:
          //Let user respond using gotofinished
          _readyButton.Visible = true;
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 7: MultipleCorrectPractice1State

    protected const int MULTIPLE_CORRECT_PRACTICE_1_STATE = 7;

    /// <summary>
    /// First graded practice on the bat passage, with the 60-second timeout. It rebuilds the panes
    /// and question and hooks OnAnswerPressed to every answer for spoken hints. It resets the
    /// wrong-count counter, plays the instructions and enables input.
    /// </summary>
    [State(MULTIPLE_CORRECT_PRACTICE_1_STATE)]
    public void MultipleCorrectPractice1State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Initialize audio
          DisableUserInput(true);

          _mcPractice1Audio = _mcPractice1Audio ?? InitializeAudio("mcPractice1", AudioType.Instruction);
          _mcPractice2Audio = _mcPractice2Audio ?? InitializeAudio("mcPractice2", AudioType.Instruction);
          _mcPractice3Audio = _mcPractice3Audio ?? InitializeAudio("mcPractice3", AudioType.Instruction);
          _mcPractice4Audio = _mcPractice4Audio ?? InitializeAudio("mcPractice4", AudioType.Instruction);
          _mcPracticeTimeoutAudio = _mcPracticeTimeoutAudio ?? InitializeAudio("mcPracticeTimeout", AudioType.Instruction);

          _goFindSecondAudio = _goFindSecondAudio ?? InitializeAudio("goFindSecond", AudioType.Instruction);
          _clickCheckButtonAudio = _clickCheckButtonAudio ?? InitializeAudio("clickCheckButton", AudioType.Instruction);
          break;
        case 1:
          //Get scroll panes, question and question data
          _paragraphScrollPane = GetNewScrollPane(350, 450, _paragraphScrollPane);
          _questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);
          _paragraphText.SafeDispose();

          _attempts = 0;
          _question = new RAQ_MultipleCorrect(MediaSet, Factory, _multipleCorrectFactory,
                                              BAT_Q1,
                                              BAT_Q1_ANSWERS, BAT_Q1_CORRECT_ANSWERS);
          StateManager.WaitFor(_question.Download());

          _paragraphText = InitializeText(BAT_TEXT);
          _paragraphText.PassthroughEvents = true;
          _paragraphText.FontFamily = FontFamily.Courier;
          _paragraphText.FontSize = 20;

          AddItemToPane(_paragraphScrollPane, _paragraphText);
          AddItemToPane(_questionsScrollPane, _question.ContainerSprite);

          // Answer hints are attached only in this practice; the next state detaches them from
          // these answers.
          foreach (var a in _question.AllAnswers)
            a.Pressed += OnAnswerPressed;
          // Resets the wrong-count reminders for this question.
          _getRightNumberAttempts = 0;
          break;
        case 2:
          //Play instructions for practice 1
          _paragraphScrollPane.Location = new Point(30, 51);
          _questionsScrollPane.Location = new Point(419, 51);
          _question.Layout();
          WaitForAudio(_mcPractice1Audio);
          break;
        case 3:
          //Start practice, enable UI
          WaitForAudio(_mcPractice2Audio, _mcPractice3Audio, _mcPractice4Audio);

          AudioManager.SetLastInstruction(_mcPracticeTimeoutAudio);
          _readyButton.Visible = true;
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 8: MultipleCorrectPractice2State

    protected const int MULTIPLE_CORRECT_PRACTICE_2_STATE = 8;

    /// <summary>
    /// Second graded practice. The passage pane stays; only the question pane is replaced, with
    /// BAT_Q2, which has three correct answers. Input is then enabled with the 25-second timeout.
    /// </summary>
    [State(MULTIPLE_CORRECT_PRACTICE_2_STATE)]
    public void MultipleCorrectPractice2State()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Move scroll panes around, setup question
          DisableUserInput(true);

          // Hints are detached from the old answers before the question object is replaced.
          foreach (var a in _question.AllAnswers)
            a.Pressed -= OnAnswerPressed;
          _questionsScrollPane = GetNewScrollPane(350, 450, _questionsScrollPane);

          _havePlayedNowGet2 = false;
          _attempts = 0;
          _question = new RAQ_MultipleCorrect(MediaSet, Factory, _multipleCorrectFactory,
                                              BAT_Q2,
                                              BAT_Q2_ANSWERS, BAT_Q2_CORRECT_ANSWERS);
          StateManager.WaitFor(_question.Download());
          AddItemToPane(_questionsScrollPane, _question.ContainerSprite);

          _getRightNumberAttempts = 0;
          break;
        case 1:
          //Read second practice
          _questionsScrollPane.Location = new Point(420, 51);
          _question.Layout();
          break;
        case 2:
          //Start practice, enable UI
          AudioManager.SetLastInstruction(_mcPracticeTimeoutAudio);
          _readyButton.Visible = true;
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 9: CorrectState

    protected const int CORRECT_STATE = 9;

    /// <summary>
    /// Rewards a correct submission according to the attempt count and shows the right answers. It
    /// then routes by the question text: the color demo goes to practice one, the first bat
    /// question to practice two and the second bat question to the outro.
    /// </summary>
    [State(CORRECT_STATE)]
    public void CorrectState()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Call priority methods, setup plane banner
          DisableUserInput(true);

          _greatJobAudio = _greatJobAudio ?? InitializeAudio("greatJob", AudioType.Instruction);
          _goodJobAudio = _goodJobAudio ?? InitializeAudio("goodJob", AudioType.Instruction);
          _thatsRightAudio = _thatsRightAudio ?? InitializeAudio("thatsRight", AudioType.Instruction);
          _bannerAnim = _bannerAnim ?? InitializeAnimation("plane_banner");
          break;
        case 1:
          //Animation and audio based on number of attempts
          switch (_attempts)
          {
            // A first-try success plays the banner at three times speed along with the praise.
            case 1:
              //PlaneAnimation, GREAT JOB
              _bannerAnim.Location = new Point(0, 0);
              _bannerAnim.SpeedRatio = 3;
              StateManager.WaitFor(_bannerAnim.Play());

              WaitForAudio(_greatJobAudio);
              break;
            case 2:
              //GOOD JOB
              WaitForAudio(_goodJobAudio);
              break;
            // Three or more attempts, which happens when the answers forced in by IncorrectState
            // are submitted.
            default:
              //THATS RIGHT
              WaitForAudio(_thatsRightAudio);
              break;
          }
          // Correct sound at half volume, then the correct answers are marked.
          AudioManager.PlaySfx(_correctSfx, 0.5f);
          _question.ShowCorrectAnswers();

          //More than 2 attempts should hide the check mark
          if (_attempts > MAX_ATTEMPTS)
            _question.FinishedMark.Visible = false;
          break;
        // Routing needs GetText to return one of the three question constants exactly; any other
        // text throws.
        case 2:
          //Divert state based on question type
          switch (_question.Question.GetText())
          {
            case COLOR_Q1:
              StateManager.GoToState(MULTIPLE_CORRECT_PRACTICE_1_STATE);
              break;
            case BAT_Q1:
              StateManager.GoToState(MULTIPLE_CORRECT_PRACTICE_2_STATE);
              break;
            case BAT_Q2:
              StateManager.GoToState(OUTRO_STATE);
              break;
            default:
              throw new Exception("Reached the correct state on none of the three valid questions, " +
                                  "which should be impossible");
          }
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 10: IncorrectState

    protected const int INCORRECT_STATE = 10;

    /// <summary>
    /// Handles a wrong submission. Step 1 plays a not-quite line, a different one after the first
    /// attempt, then grades, reports and disables the question. After one miss, it queues any
    /// explanations not yet played and offers Move On for a retry. After the second miss, it plays
    /// the choose-these line and forces the correct answers. It then re-enables the question and
    /// the ready button, so the learner submits those answers as attempt three.
    /// </summary>
    [State(INCORRECT_STATE)]
    public void IncorrectState()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          //Get incorrect audio
          DisableUserInput(true);

          _notQuiteCorrectAudio = _notQuiteCorrectAudio ?? InitializeAudio("notQuiteCorrect", AudioType.Instruction);
          _notQuiteCorrectStillAudio = _notQuiteCorrectStillAudio ?? InitializeAudio("notQuiteCorrectStill", AudioType.Instruction);
          _explainMarksAudio = _explainMarksAudio ?? InitializeAudio("explainMarks", AudioType.Instruction);
          _explainScrollAudio = _explainScrollAudio ?? InitializeAudio("explainScroll", AudioType.Instruction);
          _explainChooseAllCorrectAudio = _explainChooseAllCorrectAudio ?? InitializeAudio("explainChooseAllCorrect", AudioType.Instruction);
          _chooseTheseAudio = _chooseTheseAudio ?? InitializeAudio("chooseThese", AudioType.Instruction);
          _rereadAndTryAgainAudio = _rereadAndTryAgainAudio ?? InitializeAudio("rereadAndTryAgain", AudioType.Instruction);
          _clickMoveOnTryAgainAudio = _clickMoveOnTryAgainAudio ?? InitializeAudio("clickMoveOnTryAgain", AudioType.Instruction);
          break;
        case 1:
          // _attempts was already raised in OnReadyPressed, so a value of 1 means the first miss.
          WaitForAudio(_attempts == 1 ? _notQuiteCorrectAudio : _notQuiteCorrectStillAudio);
          AudioManager.PlaySfx(_incorrectSfx, 0.5f);

          _question.GradeAndReport();
          _question.Disable();
          break;
        case 2:
          // With MAX_ATTEMPTS at 2, only a first miss takes this branch.
          if (_attempts < MAX_ATTEMPTS)
          {
            //Explain marks, scrolling and choosing all correct answers, each only once
            var explanations = new List<IAudio>();
            if (!_haveExplainedMark)
            {
              explanations.Add(_explainMarksAudio);
              _haveExplainedMark = true;
            }
            // Scroll help plays only if the question pane actually shows a scrollbar.
            if (!_haveExplainedScrolling && _questionsScrollPane.IsScrollbarVisible)
            {
              explanations.Add(_explainScrollAudio);
              _haveExplainedScrolling = true;
            }
            if (!_haveExplainedNotEnoughCorrects && _question.HasOnlyButNotEnoughCorrect())
            {
              explanations.Add(_explainChooseAllCorrectAudio);
              _haveExplainedNotEnoughCorrects = true;
            }
            // When every explanation has already played, the array is empty.
            WaitForAudio(explanations.ToArray());
            EnableUserInput();
          }
          else
          {
            WaitForInstruction(_chooseTheseAudio);
            _question.ForceCorrectAnswers();
          }
          break;
        case 3:
          if (_attempts < MAX_ATTEMPTS)
          {
            //Wait to play moveon and tryAgain audio
            WaitForInstruction(_clickMoveOnTryAgainAudio);
            // Move On leads to OnMoveOnButton, which prepares the question for another try without
            // a state change.
            ShowMoveOn();
          }
          else
          {
            _question.Enable();
            _readyButton.Visible = true;
          }
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region State 11: OutroState

    protected const int OUTRO_STATE = 11;

    [State(OUTRO_STATE)]
    public void OutroState()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _clickLetsGoAudio = _clickLetsGoAudio ?? InitializeAudio("clickLetsGo", AudioType.Instruction);
          _question.Disable();
          break;
        case 1:
          //Tell player to click lets go
          WaitForInstruction(_clickLetsGoAudio);
          NavBar.EnableButton(NavBarButton.LetsGo, false);
          NavBar.LegacyShow(false, false);
          break;
        case 2:
          EnableUserInput();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    #endregion

    #region Event Handler Functions

    /// <summary>
    /// Advances the scroll lesson when the current target word is pressed: Real in the first scroll
    /// state and people in the second. GetTextInstanceAtPoint reports the word under the press and
    /// its instance number. Only instance 1 counts, so other presses do nothing. A press in any
    /// other state is logged as an error.
    /// </summary>
    private void OnParagraphPressed(object sender, PressEventArgs e)
    {
      switch (StateManager.State)
      {
        case SCROLL_TUTORIAL_1_STATE:
          var a = _paragraphText.GetTextInstanceAtPoint(e.Point);
          if (a.Text == "Real" && a.Instance == 1)
          {
            StateManager.GoToState(SCROLL_TUTORIAL_2_STATE);
          }
          break;
        case SCROLL_TUTORIAL_2_STATE:
          var b = _paragraphText.GetTextInstanceAtPoint(e.Point);
          if (b.Text == "people" && b.Instance == 1)
          {
            StateManager.GoToState(SCROLL_TUTORIAL_3_STATE);
          }
          break;
        default:
          LoggingManager.Error("Ready button pressed from invalid state");
          break;
      }
    }

    /// <summary>
    /// Clears all three passage scroll highlights whenever one of those controls is pressed or a
    /// slider drag begins.
    /// </summary>
    private void OnScrollPaneMove(object sender, PressEventArgs e)
    {
      (_paragraphScrollPane.UpButton as IHighlightable).Unhighlight();
      (_paragraphScrollPane.DownButton as IHighlightable).Unhighlight();
      (_paragraphScrollPane.SliderButton as IHighlightable).Unhighlight();
    }

    /// <summary>
    /// Controls access to grading. In the question states and IncorrectState, IsOkayToGrade first
    /// refuses empty or wrongly sized selections. If HasAllAnswersSelected is true, it plays a
    /// directions reminder and clears the selections without counting an attempt. Otherwise it
    /// counts the attempt and awards a booster bit for a correct, unfinished question: orange for
    /// the color demo, green on attempt 1, blue on attempt 2 and None after that. It then routes to
    /// CorrectState or IncorrectState.
    /// </summary>
    private void OnReadyPressed(object sender, PressEventArgs e)
    {
      AudioManager.PlaySfx(_clickSfx, 0.5f);

      switch (StateManager.State)
      {
        case MULTIPLE_CORRECT_TUTORIAL_1_STATE:
        case MULTIPLE_CORRECT_PRACTICE_1_STATE:
        case MULTIPLE_CORRECT_PRACTICE_2_STATE:
        case INCORRECT_STATE:
          //Check to make sure it's okay to grade (not timed out or designed to have None)
          if (IsOkayToGrade())
          {
            //Check all answers have been chosen: if not, repeat question and return
            if (_question.HasAllAnswersSelected())
            {
              AudioManager.Play(_followDirections3Audio);
              _question.ResetSelections();
            }
            else
            {
              //Get number of attempts, configure car move and booster bits
              _attempts++;
              // Example: a bat question answered right on the second submission gives _attempts 2,
              // a blue bit, then CorrectState.
              if (_question.IsResponseCorrect() && !_question.Finished)
              {
                if (_question.Question.GetText() == COLOR_Q1)
                  RewardManager.AddOrangeBoosterBit(1);
                else RewardManager.AddBoosterBit(_attempts == 1 ? BoosterBitColor.Green :
                                                 _attempts <= MAX_ATTEMPTS ? BoosterBitColor.Blue :
                                                 BoosterBitColor.None);
              }

              //Go to appropriate state
              StateManager.GoToState(_question.IsResponseCorrect() ? CORRECT_STATE : INCORRECT_STATE);
            }
          }
          break;
        case CORRECT_STATE:
        default:
          LoggingManager.Error("Ready button pressed from invalid state");
          break;
      }
    }

    /// <summary>
    /// Set once the go-find-second hint has played, so the hint plays at most once until the flag
    /// is reset.
    /// </summary>
    private bool _havePlayedNowGet2;
    /// <summary>
    /// Spoken hints while answers are picked. When the selection count equals the number of correct
    /// answers, it prompts the learner to press check. When exactly one answer is selected, it
    /// plays the find-the-second hint once. Example for BAT_Q1, with 2 correct: the first pick
    /// plays the hint and the second pick plays the check prompt.
    /// </summary>
    private void OnAnswerPressed(object sender, PressEventArgs e)
    {
      int numCurrentAnswers = _question.ResponseAnswers.Count,
          numTotalAnswers = _question.CorrectAnswers.Count;
      if (numCurrentAnswers == numTotalAnswers)
        AudioManager.Play(_clickCheckButtonAudio);
      else if (numCurrentAnswers == 1 && !_havePlayedNowGet2)
      {
        AudioManager.Play(_goFindSecondAudio);
        _havePlayedNowGet2 = true;
      }
      
    }

    /// <summary>
    /// Plays the click and hides the pop-up; TimedOut also calls this to dismiss it.
    /// </summary>
    private void OnPopUpPressed(object sender, PressEventArgs e)
    {
      AudioManager.PlaySfx(_clickSfx, 0.5f);
      _popUp.Visible = false;
    }

    #endregion

    #region Utility Functions

    /// <summary>
    /// Disposes the pane passed in, then builds a fresh width-by-height vertical scroll pane. Its
    /// up, down and slider graphics each get a highlight graphic parented at (0, 0), and a
    /// backplate is added. The new pane has all three buttons enabled, scrolls 50 per step and sits
    /// at ZIndex -1. It is returned unpositioned, and callers set Location later.
    /// </summary>
    private IVerticalScrollPane GetNewScrollPane(int width, int height, IDisposable oldPane = null)
    {
      //Destroy the old item, if it was provided
      oldPane.SafeDispose();

      //Get all sprites
      var spriteNames = new[] {"up", "down", "slider"};
      var sprites = new List<IGraphic>();
      foreach (var name in spriteNames)
      {
        var g = InitializeGraphic("scroll_" + name);
        g.HighlightSprite = InitializeGraphic("scroll_" + name + "_highlight");
        g.HighlightSprite.ChangeParentTo(g);
        g.HighlightSprite.Location = new Point(0, 0);
        sprites.Add(g);
      }

      //Create scroll pane
      var sp = _scrollFactory.Create(width, height,
        sprites[0], sprites[1], sprites[2], InitializeGraphic("scroll_backplate"), false);

      sp.PaneBackgroundColor = PANE_COLOR;
      sp.UpButton.Enable();
      sp.DownButton.Enable();
      sp.SliderButton.Enable();
      sp.ScrollIncrement = 50;
      sp.ZIndex = -1;
      return sp;
    }

    /// <summary>
    /// Adds the item at x offset 5 by default, then a zero-width rectangle 40 high as padding after
    /// it in the pane.
    /// </summary>
    private void AddItemToPane(IVerticalScrollPane pane, IVisibleComponent item, int xOffset = 5, int paddingHeight = 40)
    {
      //Add in question with padding
      pane.AddItem(item, new Point(xOffset, 0));

      //Add padding to pane
      pane.AddItem(InitializeRectangleSprite(new Rect(0, 0, 0, paddingHeight)), 0, 0);
    }

    /// <summary>
    /// Decides whether a submission may be graded. With nothing selected, it shows the pop-up and
    /// refuses. A selection whose size differs from the correct count is refused on the first two
    /// tries with the directions audio, and the second refusal also highlights two and three in the
    /// question. From the third try the switch matches no case and the method returns true, so the
    /// wrongly sized answer is graded. Example: three picks on BAT_Q1 are refused, refused again
    /// with highlights, then graded.
    /// </summary>
    private bool IsOkayToGrade()
    {
      //If response is null, let the user know to select a response
      if (_question.ResponseAnswers.Count == 0)
      {
        _popUp.Visible = true;
        return false;
      }
      else if (_question.ResponseAnswers.Count != _question.CorrectAnswers.Count)
        //If the wrong number of answers has been selected, remind the user of the directions
        switch (++_getRightNumberAttempts)
        {
          case 1:
            AudioManager.Play(new AudioSequence(_followDirections1Audio, _followDirections2Audio));
            return false;
          case 2:
            AudioManager.Play(new AudioSequence(_followDirections1Audio, _followDirections2Audio));
            _question.Question.HighlightText("two");
            _question.Question.HighlightText("three");
            return false;
        }
      return true;
    }

    /// <summary>
    /// Builds the pop-up once and reapplies its layout on every call. The 400-wide text is centered
    /// in the 600x400 box. With a text height of 60, its location is (300-200, 200-30) = (100, 170)
    /// and the button goes at y 200+30 = 230. The blocker is placed at minus the pop-up's position,
    /// (-100, -100), and spans 800x600. The handler is removed before being added, so repeated
    /// calls never attach it twice.
    /// </summary>
    private void InitializePopUp(bool show = false)
    {
      _popUp = _popUp ?? InitializeRectangleSprite(new Rect(100, 100, 600, 400));
      _popUp.SetColor(Colors.White);
      _popUp.ZIndex = 200;

      _popUpText = _popUpText ?? InitializeText("You must answer all questions on the page before moving on. " +
        "You may have to scroll down to see all questions.", _popUp);
      _popUpText.Width = 400;
      _popUpText.Center();
      _popUpText.Location = new Point(_popUp.Width / 2, _popUp.Height / 2) - new Point(_popUpText.Width / 2, _popUpText.Height / 2);

      _popUpButton = _popUpButton ?? InitializeButtonSprite("ready", null, "ready_highlight", _popUp);
      _popUpButton.Enable();
      _popUpButton.Pressed -= OnPopUpPressed;
      _popUpButton.Pressed += OnPopUpPressed;
      _popUpButton.Location = new Point(_popUp.Width / 2 - _popUpButton.Width / 2,
                                        _popUp.Height / 2 + _popUpText.Height / 2);

      _popUpBlocker = _popUpBlocker ??
        InitializeRectangleSprite(new Rect(-_popUp.X, -_popUp.Y, 800, 600), parent: _popUp);
      _popUpBlocker.SetColor(Colors.White);
      _popUpBlocker.Opacity = 0.5;
      _popUpBlocker.Enable();
      _popUpBlocker.PassthroughEvents = false;
      _popUpBlocker.ZIndex = -1;
      _popUp.Visible = show;
    }

    /// <summary>
    /// Shows the Move On nav button; DisableUserInput and OnMoveOnButton hide it again through
    /// HideMoveOn.
    /// </summary>
    private void ShowMoveOn()
    {
      NavBar.EnableButton(NavBarButton.MoveOn, false);
      NavBar.LegacyShow(false, false);
    }

    private void HideMoveOn()
    {
      NavBar.DisableButton(NavBarButton.MoveOn, true);
    }
    #endregion

    #region Activity Overrides

    /// <summary>
    /// Every disable also hides the ready button and the Move On button. States must set the ready
    /// button visible again after calling this.
    /// </summary>
    public override void DisableUserInput(bool hideNavBar = true)
    {
      // The ready button is null until ScrollTutorial3State, so the states before it skip this
      // step.
      if (_readyButton != null)
        _readyButton.Visible = false;

      HideMoveOn();
      base.DisableUserInput(hideNavBar);
    }

    /// <summary>
    /// Disposes the last question and detaches the ready handler before the base class handles Lets
    /// Go.
    /// </summary>
    public override void OnLetsGoButton()
    {
      if (_question != null)
        _question.Dispose();
      if (_readyButton != null)
        _readyButton.Pressed -= OnReadyPressed;
      base.OnLetsGoButton();
    }

    /// <summary>
    /// Move On has two uses. In ScrollTutorial3State it starts the multiple-correct demonstration.
    /// In IncorrectState it resets the question for a retry without changing state: it re-enables
    /// the question, shows the ready button, hides Move On, plays the reread line and restores the
    /// practice timeout audio. In any other state it logs an error.
    /// </summary>
    public override void OnMoveOnButton()
    {
      AudioManager.PlaySfx(_clickSfx, 0.5f);
      switch (StateManager.State)
      {
        case SCROLL_TUTORIAL_3_STATE:
          StateManager.GoToState(MULTIPLE_CORRECT_TUTORIAL_1_STATE);
          break;
        case INCORRECT_STATE:
          //Prepare question for next attempt
          _question.PrepareForNextAttempt();

          //Enable ready and check
          _question.Enable();
          _readyButton.Visible = true;
          HideMoveOn();
          NavBar.LegacyShow(false, false);
          AudioManager.Play(_rereadAndTryAgainAudio);
          AudioManager.SetLastInstruction(_mcPracticeTimeoutAudio);
          break;
        default:
          LoggingManager.Error("MoveOn button pressed from invalid state");
          break;
      }
    }

    /// <summary>
    /// Picks the idle timeout by state: 60000 ms in practice one, 25000 ms in practice two and
    /// otherwise the caller's value, 15000 ms by default. IncorrectState therefore uses the default
    /// even during a practice.
    /// </summary>
    public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
    {
      int timeOutTime;
      switch (StateManager.State)
      {
        case MULTIPLE_CORRECT_PRACTICE_1_STATE:
          timeOutTime = LONG_TIMEOUT * 1000;
          break;
        case MULTIPLE_CORRECT_PRACTICE_2_STATE:
          timeOutTime = MEDIUM_TIMEOUT * 1000;
          break;
        default:
          timeOutTime = timeOutIntervalMs;
          break;
      }

      base.EnableUserInput(timeOutTime, showNavBarMinimized);
    }

    /// <summary>
    /// Dismisses the pop-up, with its click sound, before the base timeout handling runs.
    /// </summary>
    public override void TimedOut(int timedOutTimes)
    {
      OnPopUpPressed(_popUpButton, new PressEventArgs());
      base.TimedOut(timedOutTimes);
    }
    #endregion
  }
}
