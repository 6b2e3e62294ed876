/*
 * Runs an automated state test over the screen-builder template activity. Each state-numbered
 * override first runs the matching base template step, then checks the recorded flow, times the
 * instruction video, or posts the final result, depending on the current interaction. The
 * constructor registers the activity with the automation service and seeds the flow table with the
 * states expected to be visited. A start time stamped in PlayInstructionSet is compared in
 * EndInstructionSet against the component's video duration, and a mismatch clears _passed.
 * EndActivity then steps through a short sequence across repeated calls: verify flow, log, post
 * the result, then hand control back.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components.CommonData;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Factory.MultipleChoiceComponent;
using SelvoVel.ScreenBuilderTemplate;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.SentenceBuilderComponent;

namespace SelvoVel.Test_CompoundBreakdownTemplate
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.StateTest, true)]
    public class Test_CompoundBreakdownTemplate : ScreenBuilderTemplate.ScreenBuilderTemplate
    {
        /// <summary>
        /// Allowed error either side of the expected video duration, in milliseconds; with an
        /// expected 60000 ms, any measured time from 45000 to 75000 ms passes.
        /// </summary>
        private const double BUFFER = 15000; // in milliseconds

        #region Variable Declaration

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Stamped on interaction 0 of PlayInstructionSet and read on interaction 1 of
        /// EndInstructionSet, only when the instruction set has at least one video.
        /// </summary>
        private DateTime _startTime;

        private IDateTime _dateTime;

        //Audio 
        private double _videoPlayTime;
        /// <summary>
        /// Both values are in milliseconds; the logs divide by 1000 to show seconds.
        /// </summary>
        private double _expectedVideoTime;

        private int _firstTime;
        private Point _Start;
        private Point _End;
        int _dragCount;

        private IDragAndDropOption _currentOptions;

        private IDragAndDropTarget _currentTargets;

        int _incorrectCount;

        /// <summary>
        /// Holds -1 until the first state override copies in StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        bool _posted = false;
        /// <summary>
        /// Starts true; the video timing check can set it false, and VerifyFlowAtEnd later replaces
        /// it with its own result.
        /// </summary>
        bool _passed = true;
        bool _debug = false;

        /// <summary>
        /// Follows the template's input enable and disable events, which are hooked up on
        /// interaction 0 of PlayInstructionSet.
        /// </summary>
        bool _waitForEnabled;
        int _spriteIndexToUse = default(int);

        int _numSelectedIncorrect = 0;

        /// <summary>
        /// The initializer uses the system clock; the constructor overwrites it with the injected
        /// clock's time.
        /// </summary>
        DateTime _started = DateTime.Now;

        #endregion

        public Test_CompoundBreakdownTemplate(
            ActivityDependencies dependencies,
            IAutomation auto,
            ICommonTemplateItemsFactory commonTemplateItemsFactory,
            IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory,
            IMultipleChoiceComponentFactory multipleChoiceComponentFactory,
            IDragAndDropComponentDataFactory dragAndDropComponentDataFactory,
            IDragAndDropComponentFactory dragAndDropComponentFactory,
            ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory,
            ISentenceBuilderComponentFactory sentenceBuilderComponentFactory,
            IAutomationDetector automationDetector,
            IDateTime dateTime,
            ILogger logger)
            : base(dependencies, commonTemplateItemsFactory, multipleChoiceComponentDataFactory,
                multipleChoiceComponentFactory, dragAndDropComponentDataFactory,
                dragAndDropComponentFactory, sentenceBuilderComponentDataFactory, sentenceBuilderComponentFactory)
        {
            _automation = auto;
            _logger = logger;
            _automationDetector = automationDetector;
            // Registers this activity with the automation service before the flow table is filled
            // in.
            _automation.SetupAutomation(this, true);
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            // SetFlow runs before _dateTime is assigned, which works because it only touches the
            // automation flow table.
            SetFlow();
            _dateTime = dateTime;
            _started = _dateTime.Now;
        }

        [State(1)]
        public new void NewScreen()
        {
            // Lets the automation service run the base step, passing it the current state and
            // interaction.
            _automation.EmptyAutomationState(base.NewScreen, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public new void PlayScreen()
        {
            _automation.EmptyAutomationState(base.PlayScreen, StateManager.State, StateManager.Interaction);
        }

        [State(3)]
        public new void PlayInstructionSet()
        {
            // Once automation signals the end, LetsGo takes the place of all normal state work.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base step runs, so the switch below acts on the
                    // interaction current at entry even if the base step changes it.
                    _currentInteraction = StateManager.Interaction;
                    // The inner catch logs template failures as activity errors and still lets the
                    // verification below run; the outer catch reports failures in the automation
                    // code itself.
                    try
                    {
                        StatePlayInstructionSet();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Keeps _waitForEnabled in step with whether the template currently
                            // accepts user input.
                            UserInputEnabled += (sender, args) => _waitForEnabled = true;
                            UserInputDisabled += (sender, args) => _waitForEnabled = false;
                            //Audio
                            if (Test_currentScreenData.InstructionSet.Videos.Count >= 1)
                            {   //Start Time
                                // The time is taken from the injected clock, so elapsed time in
                                // EndInstructionSet is measured on the same clock.
                                _startTime = _dateTime.Now;
                                if (_debug)
                                {
                                    _logger.Info($"@@@@ DEBUG @@@@ Dataset({DataSet}) -- StartTime = {_startTime}");
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(4)]
        public new void EndInstructionSet()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.EndInstructionSet();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 only records the flow; the timing check waits for
                            // interaction 1.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            //Audio
                            if (Test_currentScreenData.InstructionSet.Videos.Count >= 1)
                            {   //Actual Video play time
                                // Elapsed milliseconds since the stamp taken in
                                // PlayInstructionSet.
                                _videoPlayTime = (_dateTime.Now - _startTime).TotalMilliseconds;

                                //Expected Video play time 
                                _expectedVideoTime = Test_currentInstructionComponent.VideoDuration();

                                // Timing is checked only in GUI mode; in other modes the
                                // measurement is taken but never judged.
                                if (_automationDetector.IsGUIMode)
                                {
                                    if (_debug)
                                    {
                                        _logger.Info($"@@@@ DEBUG @@@@ Dataset({DataSet}) -- Actual video play time = {_videoPlayTime / (double)1000} seconds.");
                                        _logger.Info($"@@@@ DEBUG @@@@ Dataset({DataSet}) -- Excpected video play time = {_expectedVideoTime / (double)1000} seconds.");
                                        _logger.Info($"@@@@ DEBUG @@@@ Dataset({DataSet}) -- Buffer time plus or minus {BUFFER / (double)1000} seconds.");
                                    }

                                    //Check _videoPlayTime
                                    if ((_videoPlayTime < (_expectedVideoTime - BUFFER)) || (_videoPlayTime > (_expectedVideoTime + BUFFER)))
                                    {
                                        _logger.Error($"**AUTOMATION TEST FAILED** - Video Play Time ({_videoPlayTime / 1000}) was not within the buffer of {BUFFER / 1000} seconds. Either too Short or too long then expected play time of ({_expectedVideoTime / 1000}).");
                                        // The failure carries forward because _passed is the input
                                        // to VerifyFlowAtEnd in EndActivity.
                                        _passed = false;
                                    }
                                }

                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)]
        public new void EndActivity()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.EndActivity();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // Each call on interaction 3 advances _automation.State by one step,
                            // so the result is posted on the third call and _posted is set on the
                            // fourth.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // Folds the flow check into the result, taking the timing
                                        // outcome as its input.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        // Logging comes before posting, so the printed result is
                                        // the one that gets posted.
                                        _logger.Info($"Final result: {_passed}, TestMode: {_automation.TestMode}, Dataset: {DataSet}");
                                        _automation.State++;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Each key pairs a state number with interaction 0, matching the State attributes above;
        /// state 2 has no entry, and every entry starts as false.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add("1.0", false); // NewScreen
            _automation.Flow.Add("3.0", false); // PlayInstructionSet
            _automation.Flow.Add("4.0", false); // EndInstructionSet
            _automation.Flow.Add("5.0", false); // EndActivity
        }

        private void ForceDownloadRarelyUsedIGraphics()
        {
            // The graphic is loaded only when not running in GUI mode.
            if (!_automationDetector.IsGUIMode)
            {
                InitializeGraphic("fnl_targetbox_hi", null, false, true);
            }
        }

        #region Dirty Code

        /// <summary>
        /// Has the same effect as the enable lambda registered in PlayInstructionSet.
        /// </summary>
        private void OnUserInputEnabled(object sender, EventArgs args)
        {
            _waitForEnabled = true;
        }

        private void OnUserInputDisabled(object sender, EventArgs args)
        {
            _waitForEnabled = false;
        }

        #endregion

    }
}
