/*
 * Runs an activity as a chain of screens. Each screen may have an instruction set and at most one
 * assessment component, which is multiple choice, drag-and-drop or sentence builder. The
 * constructor reads the screen list and the start screen id. The NewScreen state calls
 * ChangeScreen, which disposes the previous components, finds the screen named by _nextScreenId,
 * builds its components and stores the id of the screen after it. Assessment events choose an
 * instruction set segment, record in _instructionSetReturnState which state to resume, and jump to
 * PlayInstructionSetState; when the segment completes, the instruction component's completed
 * handler goes to that recorded state. When no next screen id or no matching screen exists,
 * EndActivity disables input and either enables the Let's Go button or calls LetsGo at once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ActivityTemplates;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using static QuaviTix.DynamicDataPOCOs.ScreenActivityData;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix.Extensions;
using IInstructionComponent = ValneRex.Framework.IInstructionComponent;
using ISentenceBuilderInstructionComponent = ValneRex.Framework.ISentenceBuilderInstructionComponent;

namespace SelvoVel.ScreenBuilderTemplate
{
    /// <summary>
    /// States 1 to 5 are bound to methods through State attributes. The state methods and the event
    /// handlers share InstructionComponent, _currentAssessmentComponent, _nextScreenId and
    /// _instructionSetReturnState, so a handler that sets these decides what the next state does.
    /// </summary>
    public class ScreenBuilderTemplate : ActivityTemplate
    {
        #region StateDefinitions

        /// <summary>
        /// Constant used for identifying the NewScreen state.
        /// </summary>
        protected const int NewScreenState = 1;

        /// <summary>
        /// Constant used for identifying the PlayScreen state.
        /// </summary>
        protected const int PlayScreenState = 2;

        /// <summary>
        /// Constant used for identifying the PlayInstructionSet state.
        /// </summary>
        protected const int PlayInstructionSetState = 3;

        /// <summary>
        /// Constant used for identifying the EndInstructionSet state.
        /// </summary>
        protected const int EndInstructionSetState = 4;

        /// <summary>
        /// Constant used for identifying the EndActivity state.
        /// </summary>
        protected const int EndActivityState = 5;

        #endregion StateDefinitions

        #region Public Events

        /// <summary>
        /// Fires when the current question set is completed and the user has input enabled.
        /// </summary>
        public event EventHandler UserInputEnabled
        {
            // Subscribers are stored in _userInputEnabled, which is raised only from the
            // EnableUserInputEventHandler lambda in SetUpInstructionComponent, after
            // EnableUserInput(15000, false) has run.
            add { _userInputEnabled += value; }
            remove { _userInputEnabled -= value; }
        }

        /// <summary>
        /// Fires when the user input is disabled.
        /// </summary>
        public event EventHandler UserInputDisabled
        {
            // Subscribers are stored in _userInputDisabled, which is raised only from the
            // DisableUserInputEventHandler lambda in SetUpInstructionComponent, after
            // DisableUserInput has run.
            add { _userInputDisabled += value; }
            remove { _userInputDisabled -= value; }
        }

        #endregion Public Events

        #region Unity properties

        /// <summary>
        /// Gets a Test_instructionComponent.
        /// </summary>
        protected IInstructionComponentForTest Test_instructionComponent { get { return InstructionComponent as IInstructionComponentForTest; } }

        /// <summary>
        /// Gets a Test_currentInstructionComponent.
        /// </summary>
        protected IInstructionComponent Test_currentInstructionComponent { get { return InstructionComponent; } }

        /// <summary>
        /// Gets a test Test_ScreenDatasetData.
        /// </summary>
        protected ScreenDatasetData Test_ScreenDatasetData { get { return _screenDatasetData; } }

        /// <summary>
        /// Gets a test Test_activityScreenData.
        /// </summary>
        protected List<InstructionScreen> Test_activityScreenData { get { return _activityScreenDatas; } }

        /// <summary>
        /// Gets a test Test_currentScreenData.
        /// </summary>
        protected InstructionScreen Test_currentScreenData { get { return _currentScreenData; } }

        /// <summary>
        /// Gets a test Test_dragAndDropComponent.
        /// </summary>
        protected IDragAndDropComponent Test_dragAndDropComponent { get { return _currentAssessmentComponent as IDragAndDropComponent; } }

        /// <summary>
        /// Gets a test Test_backGround.
        /// </summary>
        protected IGraphic Test_backGround { get { return _background; } }

        #endregion Unity properties

        #region Data members

        #region Factories
        /// <summary>
        /// Builds the instruction component for each screen; SetUpInstructionComponent picks the
        /// method from the screen type.
        /// </summary>
        private readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;

        /// <summary>
        /// Only the component factories are kept; the matching data factories are used once, in the
        /// constructor, to build the ScreenDataProvider.
        /// </summary>
        private readonly IMultipleChoiceComponentFactory _multipleChoiceComponentFactory;
        private readonly IDragAndDropComponentFactory _dragAndDropComponentFactory;
        private readonly ISentenceBuilderComponentFactory _sentenceBuilderComponentFactory;
        #endregion Factories

        /// <summary>
        /// The current screen's assessment component, or null on screens of other types.
        /// ChangeScreen disposes it before each new screen, and NewScreen checks it for null to
        /// decide where the intro returns.
        /// </summary>
        private IAssessmentComponent _currentAssessmentComponent;
        /// <summary>
        /// Replaced only when a screen names a background, so a screen without one keeps showing
        /// the previous background.
        /// </summary>
        private IGraphic _background;

        /// <summary>
        /// All screen definitions, looked up by ScreenId; the flow follows NextScreen ids, not the
        /// order of this list.
        /// </summary>
        private readonly List<InstructionScreen> _activityScreenDatas;
        /// <summary>
        /// Per-screen content for each assessment type, matched to a screen by the same ScreenId.
        /// </summary>
        private readonly ScreenDatasetData _screenDatasetData;
        private InstructionScreen _currentScreenData;

        private EventHandler _userInputEnabled;
        private EventHandler _userInputDisabled;

        /// <summary>
        /// Id of the screen that ChangeScreen loads next. It starts as StartScreen, becomes the
        /// loaded screen's NextScreen, and is replaced by NextOnIncorrect after an incorrect submit
        /// when the screen sets one. A null or empty value ends the activity.
        /// </summary>
        private string _nextScreenId;

        /// <summary>
        /// State that DefaultInstructionComponentCompleted goes to after a segment finishes; each
        /// handler that sets a segment also sets this.
        /// </summary>
        private int _instructionSetReturnState;
        /// <summary>
        /// Null unless EndActivity builds it on a LetsGo screen that has audio; while it is null,
        /// EndActivity skips playback.
        /// </summary>
        private IAudio _letsGoAudio;

        #endregion Data members

        #region Construction

        /// <summary>
        /// Creates a new instance of ScreenBuilderTemplate.
        /// </summary>
        public ScreenBuilderTemplate(
            ActivityDependencies dependencies, 
            ICommonTemplateItemsFactory commonTemplateItemsFactory,
            IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory, 
            IMultipleChoiceComponentFactory multipleChoiceComponentFactory, 
            IDragAndDropComponentDataFactory dragAndDropComponentDataFactory,
            IDragAndDropComponentFactory dragAndDropComponentFactory,
            ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory,
            ISentenceBuilderComponentFactory sentenceBuilderComponentFactory)
            : base(dependencies)
        {
            _commonTemplateItemsFactory = commonTemplateItemsFactory;
            _multipleChoiceComponentFactory = multipleChoiceComponentFactory;
            _dragAndDropComponentFactory = dragAndDropComponentFactory;
            _sentenceBuilderComponentFactory = sentenceBuilderComponentFactory;

            // DynamicDataProvider and DataSet are read here, after the base constructor has run.
            var dataProvider = new ScreenDataProvider(
                DynamicDataProvider,
                multipleChoiceComponentDataFactory,
                dragAndDropComponentDataFactory,
                sentenceBuilderComponentDataFactory,
                DataSet);
            // GetActivityData supplies the screen definitions and start id; GetDatasetData
            // supplies the per-screen questions, answers and targets.
            var data = dataProvider.GetActivityData();
            _screenDatasetData = dataProvider.GetDatasetData();
            _activityScreenDatas = data.InstructionScreens;
            // For example, a StartScreen of "A" makes the first NewScreen load the screen whose
            // ScreenId is "A".
            _nextScreenId = data.StartScreen;
        }
        #endregion Construction

        #region States

        /// <summary>
        /// Interaction selects the step: 0 loads the screen, 1 sets up the intro, 2 waits for
        /// layout, 3 leaves the state; later calls only repeat.
        /// </summary>
        [State(NewScreenState)]
        public void NewScreen()
        {    
            switch (StateManager.Interaction)
            {
                // ChangeScreen may itself go to EndActivityState when no next screen exists.
                case 0:
                    // Stage current screen
                    ChangeScreen();
                    break;

                // With an assessment component, the intro returns to PlayScreenState so the user
                // can answer. On an instruction-only screen it returns to EndInstructionSetState,
                // which plays the outro and then loads the next screen.
                case 1:
                    // Start playing instruction if there is one.
                    if (InstructionComponent != null)
                    {
                        InstructionComponent.InstructionSetSegment = InstructionSetSegment.Intro;
                        _instructionSetReturnState = _currentAssessmentComponent != null 
                            ? PlayScreenState
                            : EndInstructionSetState;
                    }
                    break;

                case 2:
                    // Wait until multiple choice layout is complete
                    if (_currentAssessmentComponent != null)
                    {
                        // The multiple-choice case already waited once inside ChangeScreen; this
                        // step waits for the layout of any assessment type.
                        StateManager.WaitFor(
                            (_currentAssessmentComponent as ILayoutRequired).LayoutFinished());
                    }
                    break;

                // Without an instruction component there is no intro to play, so the screen goes
                // straight to play.
                case 3:
                    // If we're playing an instruction set, transition to that state.
                    StateManager.GoToState(InstructionComponent != null 
                        ? PlayInstructionSetState
                        : PlayScreenState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Enables input with the same 15000 value used elsewhere in this class and stays here;
        /// assessment events move the flow to another state.
        /// </summary>
        [State(PlayScreenState)]
        public void PlayScreen()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stage in current component player screen
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// PlayInstructionSet plays whatever segment was set last. This state is left through the
        /// instruction component's completed handler, not from here.
        /// </summary>
        [State(PlayInstructionSetState)]
        public void StatePlayInstructionSet()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stage in current component player screen
                    PlayInstructionSet();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndInstructionSetState)]
        public void EndInstructionSet()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stage in current component player screen
                    InstructionComponent.InstructionSetSegment |= InstructionSetSegment.Outro;
                    // After the outro, the completed handler returns to NewScreenState, so the
                    // next screen is loaded.
                    _instructionSetReturnState = NewScreenState;
                    break;
                case 1:
                    // The outro is set up in step 0 and played here, one interaction later.
                    StateManager.GoToState(PlayInstructionSetState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndActivityState)]
        public void EndActivity()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    OverrideTimeOut = false;
                    // Input is turned off first and enabled again only in step 2, after any Let's
                    // Go audio has been queued.
                    DisableUserInput();

                    // Audio is built only when a LetsGo screen has audio; the Let's Go button flashes
                    // only while it plays.
                    if (_currentScreenData != null && _currentScreenData.LetsGo && _currentScreenData.LetsGoAudio != null)
                    {
                        _letsGoAudio = InitializeAudio(
                            _currentScreenData.LetsGoAudio,
                            AudioType.VoiceOver,
                            AudioRequirement.Mandatory,
                            true);

                        // The button flashes only while the Let's Go audio plays, between its
                        // Started and Stopped events.
                        _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                        _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
                    }

                    if (_currentScreenData != null && _currentScreenData.LetsGo)
                    {
                        // On a LetsGo screen Let's Go is enabled, which waits for the audio and
                        // user; otherwise LetsGo() runs at once.
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                    }
                    else
                    {
                        LetsGo();
                    }

                    break;

                case 1:
                    // Play Lets Go audio
                    if (_letsGoAudio != null)
                    {
                        // Runs one interaction after the button was enabled, and only if audio was
                        // built in step 0.
                        AudioManager.PlayInstruction(_letsGoAudio, false);
                    }

                    break;

                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion States

        #region Actions

        /// <summary>
        /// The order matters. The old components are disposed before the lookup, so they are
        /// released even when no screen is found. The next id is advanced last, after all
        /// components are wired.
        /// </summary>
        private void ChangeScreen()
        {
            // This is reached when the last screen's NextScreen is null or empty.
            if (string.IsNullOrEmpty(_nextScreenId))
            {
                StateManager.GoToState(EndActivityState);
                return;
            }

            if (_currentAssessmentComponent != null)
            {
                _currentAssessmentComponent.Dispose();
                _currentAssessmentComponent = null;
            }

            if (InstructionComponent != null)
            {
                InstructionComponent.Dispose();
                InstructionComponent = null;
            }

            // Find returns the first screen whose ScreenId matches the id exactly, by
            // case-sensitive string equality; later duplicates are never loaded.
            _currentScreenData = _activityScreenDatas.Find(sd => sd.ScreenId.Equals(_nextScreenId));
            if (_currentScreenData == null)
            {
                StateManager.GoToState(EndActivityState);
                return;
            }

            // Load background if needed
            if (!string.IsNullOrEmpty(_currentScreenData.Background))
            {
                // The old background is disposed only when a new one replaces it.
                if (_background != null) _background.Dispose();
                _background = InitializeGraphic(_currentScreenData.Background);
                _background.Location = Point.Origin;
            }

            // Load new component
            SetUpInstructionComponent(_currentScreenData.InstructionSet, _currentScreenData.ScreenType);

            // Only if not an instruction set instruction screen
            switch (_currentScreenData.ScreenType)
            {
                // Each assessment case looks up its content in the dataset by the same screen id.
                // Only multiple choice waits for layout here; NewScreen step 2 waits for every
                // type.
                case ScreenType.MultipleChoice:
                    {
                        var componentData =
                            _currentScreenData.AssessmentComponentData as IMultipleChoiceComponentData;
                        var mcData =
                            _screenDatasetData.MultipleChoiceData.Find(
                                dd => dd.ScreenId.Equals(_nextScreenId));
                        _currentAssessmentComponent = _multipleChoiceComponentFactory.Create(
                            mcData.Question,
                            mcData.Answers,
                            mcData.Skill,
                            componentData);
                        StateManager.WaitFor(
                            (_currentAssessmentComponent as ILayoutRequired).LayoutFinished());
                    }
                    break;

                case ScreenType.DragAndDrop:
                    {
                        var componentData =
                            _currentScreenData.AssessmentComponentData as IDragAndDropComponentData;
                        var dndData =
                            _screenDatasetData.DragAndDropData.Find(
                                dd => dd.ScreenId.Equals(_nextScreenId));
                        var dndComponent = _dragAndDropComponentFactory.Create(
                            dndData.Targets,
                            dndData.Options,
                            dndData.Skill,
                            componentData);
                        _currentAssessmentComponent = dndComponent;
                    }
                    break;

                // In addition to the shared events, the sentence builder reports
                // SentenceSegmentStarted, which plays its own segment.
                case ScreenType.SentenceBuilder:
                    {
                        var componentData =
                            _currentScreenData.AssessmentComponentData as ISentenceBuilderComponentData;
                        var sbData =
                            _screenDatasetData.SentenceBuilderData.Find(
                                dd => dd.ScreenId.Equals(_nextScreenId));
                        var sbComponent = _sentenceBuilderComponentFactory.Create(
                            sbData.SentenceBuilderSegments, sbData.Skill, componentData);
                        sbComponent.SentenceSegmentStarted += SentenceBuilderComponentOnSentenceSegmentStarted;
                        _currentAssessmentComponent = sbComponent;
                    }
                    break;
            }

            // Screens with no assessment type leave the component null, so nothing is wired and
            // NewScreen skips the layout wait.
            if (_currentAssessmentComponent != null)
            {
                _currentAssessmentComponent.ComponentFinished += AssessmentComponentOnFinished;
                _currentAssessmentComponent.AnswerSelected += AssessmentComponentOnAnswerSelected;
                _currentAssessmentComponent.IncorrectSubmitted += AssessmentComponentOnIncorrectSubmitted;
                _currentAssessmentComponent.CorrectSubmitted += AssessmentComponentOnCorrectSubmitted;
                _currentAssessmentComponent.CompleteAnswerSelected += AssessmentComponentCompleteAnswerSelected;
                _currentAssessmentComponent.BeginForceCorrect += AssessmentComponentBeginForceCorrectMode;
                _currentAssessmentComponent.EndForceCorrect += AssessmentComponentEndForceCorrectMode;

                var assInstComponent = InstructionComponent as IAssessmentInstructionComponent;
                // Gives the assessment component to the instruction component through the
                // IAssessmentInstructionComponent interface.
                assInstComponent.AssessmentComponent = _currentAssessmentComponent;
            }

            // Set after loading, so an incorrect submit on this screen can still replace it with
            // NextOnIncorrect before the next ChangeScreen.
            _nextScreenId = _currentScreenData.NextScreen;
        }

        /// <summary>
        /// With a null instruction set, InstructionComponent stays null, because ChangeScreen
        /// already cleared it. NewScreen then skips the intro and goes straight to PlayScreenState.
        /// </summary>
        private void SetUpInstructionComponent(InstructionSet instructionSet, ScreenType screenType)
        {
            if (instructionSet != null)
            {
                // The template keeps no score, so the components get a percent correct of 0.
                // The component type follows the screen type; DragAndDrop and MultipleChoice share
                // the assessment instruction component.
                switch (screenType)
                {
                    case ScreenType.InstructionSet:
                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateInstructionComponent(
                            MediaSet,
                            instructionSet,
                            0) as IInstructionComponent;
                        break;

                    case ScreenType.DragAndDrop:
                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateAssessmentInstructionComponent(
                            MediaSet,
                            instructionSet,
                            0) as IAssessmentInstructionComponent;
                        break;

                    case ScreenType.MultipleChoice:
                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateAssessmentInstructionComponent(
                            MediaSet,
                            instructionSet,
                            0) as IAssessmentInstructionComponent;
                        break;
                    case ScreenType.SentenceBuilder:
                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateSentenceBuilderInstructionComponent(
                            MediaSet,
                            instructionSet,
                            0) as ISentenceBuilderInstructionComponent;
                        break;
                    default:
                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateInstructionComponent(
                            MediaSet,
                            instructionSet,
                            0) as IInstructionComponent;
                        break;
                }
                
                // Every segment's completion goes through this handler, except during
                // force-correct mode, when it is swapped out.
                InstructionComponent.CompletedActionEventHandler += DefaultInstructionComponentCompleted;

                // Input is enabled and subscribers are notified whenever the instruction component
                // asks for input; the disable lambda below does the reverse.
                InstructionComponent.EnableUserInputEventHandler += (sender, args) => 
                    {
                        EnableUserInput(15000, false);
                        if (_userInputEnabled != null) _userInputEnabled.RaiseEvent(null, EventArgs.Empty);
                    };

                InstructionComponent.DisableUserInputEventHandler += (sender, args) =>
                    {
                        DisableUserInput();
                        if (_userInputDisabled != null) _userInputDisabled.RaiseEvent(null, EventArgs.Empty);
                    };

                // Download media
                StateManager.WaitFor(InstructionComponent.DownloadMedia());
            }
        }

        /// <summary>
        /// Resets the segment to None, so the next handler sets it from a clean value. It then goes
        /// to the recorded return state; for example, after CorrectSubmit the user returns to
        /// PlayScreenState.
        /// </summary>
        private void DefaultInstructionComponentCompleted(object sender, EventArgs eventArgs)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.None;
            StateManager.UnRegisterInterruptible(InstructionComponent);
            StateManager.GoToState(_instructionSetReturnState);
        }

        /// <summary>
        /// Finishing leads to the outro in EndInstructionSetState, then NewScreenState loads the
        /// next screen.
        /// </summary>
        private void AssessmentComponentOnFinished(object sender, EventArgs eventArgs)
        {
            StateManager.GoToState(EndInstructionSetState);
        }

        private void AssessmentComponentOnIncorrectSubmitted(object sender, EventArgs eventArgs)
        {
            // For example, with IncorrectAttempts at 1 the IncorrectSubmit segment plays; at 2 or
            // more, IncorrectSubmitFinal plays.
            InstructionComponent.InstructionSetSegment = _currentAssessmentComponent.IncorrectAttempts > 1
                ? InstructionSetSegment.IncorrectSubmitFinal
                : InstructionSetSegment.IncorrectSubmit;

            _instructionSetReturnState = PlayScreenState;

            // A screen with NextOnIncorrect branches there after a wrong answer; otherwise
            // NextScreen stays in place.
            if(_currentScreenData.NextOnIncorrect != null)
                _nextScreenId = _currentScreenData.NextOnIncorrect;

            StateManager.GoToState(PlayInstructionSetState);
        }

        private void AssessmentComponentOnCorrectSubmitted(object sender, EventArgs eventArgs)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.CorrectSubmit;
            _instructionSetReturnState = PlayScreenState;
            StateManager.GoToState(PlayInstructionSetState);
        }

        /// <summary>
        /// Like the correct, complete-answer and sentence-segment handlers, this sets a segment,
        /// returns to PlayScreenState afterwards and plays the segment now.
        /// </summary>
        private void AssessmentComponentOnAnswerSelected(object sender, PressEventArgs e)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.AnswerClicked;
            _instructionSetReturnState = PlayScreenState;
            StateManager.GoToState(PlayInstructionSetState);
        }

        private void AssessmentComponentCompleteAnswerSelected(object sender, EventArgs e)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.CompleteAnswer;
            _instructionSetReturnState = PlayScreenState;
            StateManager.GoToState(PlayInstructionSetState);
        }

        /// <summary>
        /// Swaps the completed handler, so each completion replays the ForceCorrect segment. The
        /// segment is never reset to None, and the loop lasts until EndForceCorrect.
        /// </summary>
        private void AssessmentComponentBeginForceCorrectMode(object sender, EventArgs e)
        {
            InstructionComponent.CompletedActionEventHandler -= DefaultInstructionComponentCompleted;
            InstructionComponent.CompletedActionEventHandler += ForceCorrectInstructionComponentCompleted;

            InstructionComponent.InstructionSetSegment = InstructionSetSegment.ForceCorrect;
            _instructionSetReturnState = PlayScreenState;
            StateManager.GoToState(PlayInstructionSetState);
        }

        private void AssessmentComponentEndForceCorrectMode(object sender, EventArgs e)
        {
            // Restores the default handler, so later segments return to _instructionSetReturnState
            // again. The flow then moves to the outro and the next screen.
            InstructionComponent.CompletedActionEventHandler += DefaultInstructionComponentCompleted;
            InstructionComponent.CompletedActionEventHandler -= ForceCorrectInstructionComponentCompleted;

            StateManager.GoToState(EndInstructionSetState);
        }

        /// <summary>
        /// Goes back to PlayInstructionSetState without resetting the segment, which replays
        /// ForceCorrect.
        /// </summary>
        private void ForceCorrectInstructionComponentCompleted(object sender, EventArgs e)
        {
            StateManager.GoToState(PlayInstructionSetState);
        }

        private void SentenceBuilderComponentOnSentenceSegmentStarted(object sender, EventArgs eventArgs)
        {
            // The sentence builder raises this at each segment, so the instruction set plays
            // between segments and input returns through PlayScreenState.
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.SentenceSegmentStarted;
            _instructionSetReturnState = PlayScreenState;
            StateManager.GoToState(PlayInstructionSetState);
        }

        #endregion Actions
    }
}
