/*
 * Runs the CombinacionDeSilabasPractica activity under test automation by subclassing it and
 * hiding each numbered state handler with `new`. Each handler either calls LetsGo when the harness
 * reports the run should end, or runs the base state and then adds simulated input for the
 * interaction it entered with. In the assessment it chooses a correct or deliberately wrong audio
 * button according to the test mode, plays every audio button, submits the chosen one and presses
 * check. AssessmentFinish then compares the product's recorded selection with that intent, and
 * ActivityEnd reconciles the flow table, posts the result and hands control back.
 * _automation.State is one step counter shared by the multi-step sequences, so each reads the
 * value the previous one left.
 */
using System;
using System.Collections.Generic;

using SelvoVel;
using SelvoVel.CombinacionDeSilabasPractica;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.Test_CombinacionDeSilabasPractica
{
    //current activity
    //######################################################
    ////Flow
    //######################################################
    ////ActivityStart
    ////TutorialA
    ////TutorialB
    ////RecordSetup
    ////RecordStart
    ////AssessmentStart
    ////AssessmentFinish
    ////ActivityEnd
    //######################################################
    [AutomationActivityTest]
    [AutomationMode(TestModes.English, Language.English)]
    [AutomationMode(TestModes.Spanish, Language.English)]
    [AutomationMode(TestModes.SpanishSoloContinuousOverride, Language.English)]
    [AutomationMode(TestModes.EnglishSoloContinuousOverride, Language.English)]
    [AutomationMode(TestModes.EnglishWeeks, new int[] { 14, 15, 16, 17, 18, 19, 20, 21 })]
    [AutomationMode(TestModes.SpanishWeeks, new int[] { 14, 15, 16, 17, 18, 19, 20, 21 })]
    [AutomationMode(TestModes.SpanishSoloContinuousOverrideWeeks, new int[] { 14, 15, 16, 17, 18, 19, 20, 21 })]
    [AutomationMode(TestModes.EnglishSoloContinuousOverrideWeeks, new int[] { 14, 15, 16, 17, 18, 19, 20, 21 })]
    public class Test_CombinacionDeSilabasPractica : CombinacionDeSilabasPractica.CombinacionDeSilabasPractica
    {
        // Automation harness used by every handler. It supplies the mouse controller, test mode,
        // script and the flow table filled by SetFlow, plus the State step counter that the
        // sequences below advance and reset.
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        // Interaction number read at the start of each handler; -1 until the first state runs.
        private int _currentInteraction = -1;
        // _startingPoint and _endingPoint hold the drag path for DragCars; _startingPoint is moved
        // by reference as the pointer walks toward _endingPoint.
        private Point _startingPoint;
        private Point _endingPoint;
        private readonly IAutomationDetector _automationDetector;
        // _chooseAudioBtn is the index into test_audioBtnList to submit, set at assessment
        // interaction 10; _cycleThroughAudioButtons counts the audio buttons played so far in the
        // current round, from 0 to 3.
        private int _chooseAudioBtn = 0, _cycleThroughAudioButtons = 0;
        // Counts correct submissions, not rounds; the solo-continuous-override modes compare it
        // with 1 or 2 to decide when to start answering wrongly.
        private int _correctAnswerCount = 0;
        // Time of the last stage start or click release; click steps wait 600 ms past it and the
        // end sequence 750 ms.
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        // _passed starts true, is set false on an answer mismatch and is later replaced by
        // VerifyFlowAtEnd's return; _posted stops the end sequence after posting;
        // _correctAnswerExpected records which kind of answer the round submitted, for
        // AssessmentFinish.
        private bool _posted = false, _passed = true, _correctAnswerExpected = true;
        // Holds the automation script when ActivityStart accepts it; stays null otherwise.
        private Dictionary<string, object> listScriptString = null;

        // Registers this activity with the harness first, then records the start time and fills
        // the expected flow table before logging the first language and test mode.
        public Test_CombinacionDeSilabasPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory,
                                                 IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this);

            _automationDetector = automationDetector;
            _dateTime = dateTime;
            // Seeds _startTime so the elapsed-time checks have a baseline before any stage resets
            // it.
            _startTime = _dateTime.Now;
            //Flow
            //######################################################
            //ActivityStart
            //TutorialA
            //TutorialB
            //RecordSetup
            //RecordStart
            //AssessmentStart
            //AssessmentFinish
            //ActivityEnd
            //######################################################

            SetFlow();

            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  FirstLanguage = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode));
        }


        // Every state handler has this shape: if the harness says the run should end, LetsGo is
        // called and the base state is skipped; otherwise the interaction is captured, the base
        // state runs, and the switch adds automation work for that interaction.
        [State(1)]
        public new void ActivityStart_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    // Captured before the base call so the switch acts on the interaction this
                    // call entered with, even if the base state moves StateManager.Interaction on.
                    _currentInteraction = StateManager.Interaction;
                    // Product exceptions are caught apart from script errors. The run is marked
                    // failed and told to end, but the switch below still runs on this call.
                    try
                    {
                        base.ActivityStart_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Marks state 1, interaction 0 as reached in the table built by
                            // SetFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // The script is used only when one is supplied and the test type lacks
                            // the Sequence flag. TestType is treated as a bit set, so other
                            // flags may be set alongside it.
                            if (_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");

                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }

                            // These four graphics are initialized only outside GUI mode.
                            if (!_automationDetector.IsGUIMode)
                            {
                                InitializeGraphic("car4", null, false, true);
                                InitializeGraphic("car4high", null, false, true);
                                InitializeGraphic("threeCar4", null, false, true);
                                InitializeGraphic("twoCar4", null, false, true);
                            }

                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any error in the automation code itself, including the switch, is logged
                    // with the harness step; it also fails and ends the run.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Same wrapper as ActivityStart; the only automation step is recording interaction 0 in
        // the flow.
        [State(2)]
        public new void TutorialA_State()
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
                        base.TutorialA_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        // Runs the base state and records interaction 0 in the flow, as TutorialA does.
        [State(3)]
        public new void TutorialB_State()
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
                        base.TutorialB_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        // Besides the flow check, drives the record button at interaction 11.
        [State(4)]
        public new void RecordSetup_State()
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
                        base.RecordSetup_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Runs on every pass while interaction 11 lasts. A held mouse button is
                        // released, otherwise the record button is clicked, so clicks and releases
                        // alternate until the base state moves past 11.
                        case 11:
                            if (_automation.Controller.IsMouseButtonPressed(0)) _automation.Controller.ReleaseMouseButton(0, true);
                            else
                            {
                                _automation.Controller.ClickOnSprite(test_recordbtn);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Runs the base state and records interaction 0 in the flow.
        [State(5)]
        public new void RecordStart_State()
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
                        base.RecordStart_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Drives one assessment round. Interaction 10 decides which audio button to submit, and
        // interaction 11 steps through play, submit and check using _automation.State.
        [State(6)]
        public new void AssessmentStart_State()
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
                        base.AssessmentStart_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 10:

                            // English and EnglishWeeks always answer correctly, while Spanish and
                            // SpanishWeeks match no clause and always answer wrongly.
                            // SpanishSoloContinuousOverride answers only the first round correctly
                            // (count 0 < 1). EnglishSoloContinuousOverride answers the rounds at
                            // count 0 and 1 correctly, then wrongly. WordListSubset asks the
                            // harness, keyed by test_wordsSeen as text.
                            if (_automation.TestMode == TestModes.English ||
                                _automation.TestMode == TestModes.EnglishWeeks ||
                                ((_automation.TestMode == TestModes.SpanishSoloContinuousOverride || _automation.TestMode == TestModes.SpanishSoloContinuousOverrideWeeks) && _correctAnswerCount < 1) ||
                                ((_automation.TestMode == TestModes.EnglishSoloContinuousOverride || _automation.TestMode == TestModes.EnglishSoloContinuousOverrideWeeks) && _correctAnswerCount < 2) ||
                                (_automation.TestMode == TestModes.WordListSubset && _automation.GetAnswer((test_wordsSeen).ToString())))
                            {
                                _logger.Info(string.Format("              @@@@@@@@@@@@@@@  SELECTING CORRECT  - TestMode-({0}), _correctAnswerCount-({1}) @@@@@@@@@@@@@@@", _automation.TestMode, _correctAnswerCount));

                                _correctAnswerExpected = true;
                                _chooseAudioBtn = test_correctBtn;
                                // Only correct choices increment the count, so a wrong round does
                                // not move the solo-override threshold.
                                _correctAnswerCount++;
                            }
                            else
                            {
                                _logger.Info(string.Format("              @@@@@@@@@@@@@@@  SELECTING INCORRECT  - TestMode-({0}), _correctAnswerCount-({1}) @@@@@@@@@@@@@@@", _automation.TestMode, _correctAnswerCount));

                                _correctAnswerExpected = false;
                                // A wrong answer is the next button in turn: correct 0 gives 1, 1
                                // gives 2 and 2 gives 0. Any other correct index leaves
                                // _chooseAudioBtn at its previous value.
                                if (test_correctBtn == 0)
                                    _chooseAudioBtn = 1;
                                else if (test_correctBtn == 1)
                                    _chooseAudioBtn = 2;
                                else if (test_correctBtn == 2)
                                    _chooseAudioBtn = 0;
                            }

                            // Starts the 600 ms delay that gates the first click in interaction
                            // 11.
                            _startTime = _dateTime.Now;
                            break;

                        case 11:
                            // Harness step 0 plays each audio button, step 1 submits the chosen
                            // one, and step 2 presses check and returns to 0. In each step a held
                            // mouse button is released and the clock reset; otherwise a new click
                            // is made once 600 ms have passed.
                            switch (_automation.State)
                            {
                                case 0:
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));

                                        // Trace: clicks on indices 0, 1 and 2 raise the counter to
                                        // 3, and the release after the third click sees 3, resets
                                        // it and advances to step 1. test_audioBtnList therefore
                                        // needs at least three entries.
                                        if (_cycleThroughAudioButtons == 3)
                                        {
                                            _cycleThroughAudioButtons = 0;
                                            _automation.State++;
                                        }
                                        _startTime = _dateTime.Now;
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else if ((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                    {
                                        _logger.Info(string.Format("##########  SELECTING AUDIO BUTTON TO PLAY AUDIO  ({0}) ##########", _cycleThroughAudioButtons));
                                        // The post-increment moves on to the next button for the
                                        // following click.
                                        _automation.Controller.ClickOnSprite(test_audioBtnList[_cycleThroughAudioButtons++]);
                                    }
                                    break;
                                case 1:
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));

                                        // The step advances only once the submit click has been
                                        // released.
                                        _automation.State++;
                                        _startTime = _dateTime.Now;
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else if ((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                    {
                                        _logger.Info(string.Format("##########  SELECTING AUDIO BUTTON TO SUBMIT ({0}) ##########", _chooseAudioBtn));
                                        _automation.Controller.ClickOnSprite(test_audioBtnList[_chooseAudioBtn]);
                                    }
                                    break;
                                case 2:
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));

                                        // Returning to step 0 readies the sequence for the next
                                        // round and leaves _automation.State at 0, where the end
                                        // sequence starts.
                                        _automation.State = 0;
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else if ((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                    {
                                        _logger.Info("##########  SELECTING CHECK BUTTON  ##########");
                                        _automation.Controller.ClickOnSprite(test_checkbtn);
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        // Checks the submitted answer against what interaction 10 intended, using the product's
        // recorded selection test_btnSelected.
        [State(7)]
        public new void AssessmentFinish_State()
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
                        base.AssessmentFinish_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // A mismatch in either direction sets _passed to false, and nothing in
                            // the assessment sets it back to true, so one bad round is carried to
                            // the end.
                            if (_correctAnswerExpected && test_btnSelected != test_correctBtn)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - Correct answser ({0}) was expected, but answer ({1}) was given!", test_correctBtn, test_btnSelected));
                                _passed = false;
                            }
                            else if (!_correctAnswerExpected && test_btnSelected == test_correctBtn)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - InCorrect answser ({0}) was expected, but correct answer ({1}) was given!", _chooseAudioBtn, test_correctBtn));
                                _passed = false;
                            }
                            break;

                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Finishes the run: interaction 1 stamps the time, and interaction 2 waits 750 ms before
        // stepping through flow verification, result posting and handoff.
        [State(8)]
        public new void ActivityEnd_State()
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
                        base.ActivityEnd_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Baseline for the 750 ms wait at interaction 2.
                            _startTime = _dateTime.Now;
                            break;
                        case 2:
                            if (!_posted)
                            {
                                // _startTime is not reset between steps, so once 750 ms have
                                // passed each call advances one step. Step 0 verifies the flow and
                                // folds in _passed, step 1 only advances, step 2 posts the result
                                // and step 3 sets _posted.
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
                                {
                                    // Starts from step 0 only if _automation.State was left at 0,
                                    // as the check-button release in AssessmentStart leaves it.
                                    switch (_automation.State)
                                    {
                                        case 0:
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            _automation.State++;
                                            break;
                                        case 1:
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
                            }
                            else
                            {
                                // After posting, each further call hands control back through
                                // AutomationLetsGo.
                                _automation.AutomationLetsGo(this);
                            }

                            break;

                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Drags a sprite to EndPoint over repeated calls using _automation.State. Step 0 presses
        // on the sprite and stores both ends; step 1 walks the pointer toward the end while the
        // click is processing. Returns true only on the call that releases the button, after which
        // the step is back at 0.
        private bool DragCars(IButtonSprite carToDrag, Point EndPoint)
        {
            switch (_automation.State)
            {
                case 0:
                    _endingPoint = EndPoint;
                    // The press point is offset by a tenth of the sprite's Location.X and by half
                    // its height; the returned point becomes the walk's start.
                    _startingPoint = _automation.Controller.ClickOnSprite(carToDrag, false, 0, (float)(carToDrag.Location.X * .1), (float)(carToDrag.Height * .5));
                    _automation.State++;
                    break;
                case 1:
                    // Distance per call passed to WalkToPoint.
                    float speed = 5;
                    if (_automation.Controller.IsProcessingClick)
                    {
                        // WalkToPoint moves _startingPoint by reference. When it reports arrival,
                        // the button is released and the step reset. If no click is processing,
                        // the call returns false without moving.
                        if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed, true))
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _automation.State = 0;
                            return true;
                        }
                    }

                    break;

            }
            return false;
        }

        // Builds the expected flow with one key for each state 1 to 8, matching the [State(n)]
        // attributes. Each key is for interaction 0, the only interaction the handlers pass to
        // VerifyFlow, and starts as false.
        private void SetFlow()
        {
            // Keys take the form "state.interaction", for example "6.0" for AssessmentStart.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
        }

    }
}
