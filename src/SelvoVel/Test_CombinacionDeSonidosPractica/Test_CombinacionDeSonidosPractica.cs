/*
 * Drives the Combinacion de Sonidos practice activity through an automated test by overriding each
 * numbered state handler, running the activity's own handler and then performing scripted mouse
 * input for the current interaction. Each handler first checks whether the test should end.
 * Product exceptions are logged as test failures, and the handler's scripted part still runs. At
 * interaction 0 every handler checks the flow with VerifyFlow against the keys that SetFlow
 * registers. In the assessment, interaction 10 picks a right or wrong answer from the test mode,
 * and interaction 11 plays all three audio buttons, picks the answer and presses Check, pausing
 * 600 ms between clicks. AssessmentFinish compares the submitted answer with that expectation, and
 * ActivityEnd posts the combined result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.CombinacionDeSonidosPractica;
using Lanvania.Automation;
using ValneRex.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Factory;

namespace SelvoVel.Test_CombinacionDeSonidosPractica
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.CheckOut_CORRECT, Language.Sp, true)]
    [AutomationMode(TestModes.Retry, Language.En, true)]
    [AutomationMode(TestModes.CheckOut, Language.Sp, true)]
    [AutomationMode(TestModes.Retry_3, Language.En, true)]
    [AutomationMode(TestModes.CheckOut_ALLNEW, Language.En, true)]
    [AutomationMode(TestModes.Retry_2, Language.En, true)]
    [AutomationMode(TestModes.Resume, Language.Sp, true)]
    [AutomationMode(TestModes.Play, Language.Sp, true)]
    public class Test_CombinacionDeSonidosPractica : CombinacionDeSonidosPractica.CombinacionDeSonidosPractica
    {
        /// <summary>
        /// Shared driver used by every handler for flow checks, mouse control, pass/fail flags and
        /// the State sub-step counter that the multi-click sequences advance across calls.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Drag endpoints used only by DragCars; WalkToPoint takes _startingPoint by ref and
        /// advances it toward _endingPoint on each call.
        /// </summary>
        private Point _startingPoint;
        private Point _endingPoint;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Holds -1 until the first handler runs; each handler then overwrites it with
        /// StateManager.Interaction before its switch.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into test_audioBtnList of the button submitted as the answer, chosen at assessment
        /// interaction 10 and read at interaction 11 and in the AssessmentFinish failure log.
        /// </summary>
        private int _chooseAudioBtn = 0;
        /// <summary>
        /// Counts audio buttons clicked in sub-step 0 of interaction 11; it reaches 3 after the
        /// third click and is then reset to 0.
        /// </summary>
        private int _cycleThroughAudioButtons = 0;
        /// <summary>
        /// Counts questions answered correctly on purpose, across all questions, so Retry_3 and
        /// CheckOut_ALLNEW can limit how many are right.
        /// </summary>
        private int _correctAnswerCount = 0;
        private bool _posted = false;
        /// <summary>
        /// Starts true and is only ever set to false, by an unexpected answer in AssessmentFinish;
        /// it feeds VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set at interaction 10 for the current question and checked at AssessmentFinish
        /// interaction 0.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Baseline for the 600 ms wait between a mouse release and the next click in interaction
        /// 11.
        /// </summary>
        private DateTime _startTime;
        private readonly ValneRex.Primitives.IDateTime _dateTime;
        
        private Dictionary<string, object> listScriptString = null;

        public Test_CombinacionDeSonidosPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory,
            IAutomation auto, IAutomationDetector automationDetector, ValneRex.Primitives.IDateTime dateTime) : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The activity is handed to SetupAutomation, CreateGrid and CreateMouseIndicator.
            // SetFlow runs last in the constructor, so the flow keys exist before any state
            // handler can call VerifyFlow.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            _startTime = _dateTime.Now;

            _automation.Controller.CreateGrid(this);
            _automation.Controller.CreateMouseIndicator(this);

            SetFlow();
        }

        /// <summary>
        /// Every state handler follows one pattern: end check, then the base handler in an inner
        /// try, then an interaction switch in an outer try. Both catch blocks set Passed false and
        /// EndTest true.
        /// </summary>
        [State(1)]
        public void ActivityStart_State()
        {
            // When the driver reports the activity should end, LetsGo is called and neither the
            // base handler nor the script runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try separates product failures from script failures, so the switch
                // below still runs in this call after a base handler throws.
                try
                {
                    base.ActivityStart_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
            
                        // A script is taken only outside sequence runs. In a sequence run, listScriptString
                        // stays null.
                        if (_automation.Script != null && 
                            (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");  
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");   
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the scripted part lands here and is logged with the driver's
                // current sub-step State.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,  StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Tutorial A needs no input from the script; only the flow check at interaction 0 runs.
        /// </summary>
        [State(2)]
        public void TutorialA_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.TutorialA_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Tutorial B is handled like Tutorial A: base handler, then the flow check at interaction
        /// 0 only.
        /// </summary>
        [State(3)]
        public void TutorialB_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.TutorialB_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Besides the flow check, this handler presses the record button at interaction 11.
        /// </summary>
        [State(4)]
        public void RecordSetup_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.RecordSetup_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 11:
                        // The record button is pressed on one tick and released on the next tick
                        // that sees the button held, so a press is never left held down. Interaction
                        // 11 is the one that waits for it, once 10 has enabled the input (as in
                        // Test_CombinacionDeSilabasPractica).
                        if(_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                        else{
                            _automation.Controller.ClickOnSprite(this.test_recordbtn, true, (int)MouseButton.Left);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Recording start needs no scripted input; only the flow check at interaction 0 runs.
        /// </summary>
        [State(5)]
        public void RecordStart_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.RecordStart_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Chooses and submits one answer per question: interaction 10 decides which button, and
        /// interaction 11 performs the clicks over many calls.
        /// </summary>
        [State(6)]
        public void AssessmentStart_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.AssessmentStart_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 10:

                        // Resume, Retry, CheckOut and CheckOut_CORRECT always answer correctly.
                        // Retry_3 does so only while the count is 0, so only its first question.
                        // CheckOut_ALLNEW does so for its first two, and CheckOut_MUTE when
                        // GetAnswer for test_wordsSeen is true. Retry_2, Play and any other mode
                        // fall to the wrong-answer branch.
                        if ((_automation.TestMode == TestModes.Resume) ||
                            (_automation.TestMode == TestModes.Retry) ||
                            (_automation.TestMode == TestModes.CheckOut) ||
                            ((_automation.TestMode == TestModes.Retry_3) && (_correctAnswerCount < 1)) ||
                            (_automation.TestMode == TestModes.CheckOut_CORRECT) ||
                            ((_automation.TestMode == TestModes.CheckOut_MUTE) && 
                            (_automation.GetAnswer(test_wordsSeen.ToString()) == true)) ||
                            ((_automation.TestMode == TestModes.CheckOut_ALLNEW) && (_correctAnswerCount < 2)))
                        {
                            _correctAnswerExpected = true;
                            _chooseAudioBtn = test_correctBtn;
                            _correctAnswerCount++;
                        }
                        else
                        {
                            // The wrong choice rotates to the next button: correct 0 picks 1,
                            // correct 1 picks 2, and correct 2 picks 0. If test_correctBtn is
                            // outside 0 to 2, _chooseAudioBtn keeps its previous value.
                            _correctAnswerExpected = false;
                            if (test_correctBtn == 0) _chooseAudioBtn = 1;
                            else if (test_correctBtn == 1) _chooseAudioBtn = 2;
                            else if (test_correctBtn == 2) _chooseAudioBtn = 0;
                        }

                        // Restarting the timer here makes the first click of interaction 11 wait
                        // 600 ms after the answer is chosen.
                        _startTime = _dateTime.Now;
                        break;

                    // The driver's State selects the sub-step: 0 plays each audio button, 1 clicks
                    // the chosen one, and 2 clicks Check. A click and its release always fall on
                    // separate calls.
                    case 11:
                        switch(_automation.State)
                        {
                            case 0: // play audio button sequence: 0, 1, 2
                                if(_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
                                {
                                    _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));
                                    
                                    // Trace: click button 0 (counter 1), release; click 1 (counter
                                    // 2), release; click 2 (counter 3). On that release the
                                    // counter equals 3, so it is reset and State moves to 1.
                                    if (_cycleThroughAudioButtons == 3) {
                                        _cycleThroughAudioButtons = 0;
                                        _automation.State += 1;
                                    }

                                    // The wait is measured from each release, so consecutive
                                    // clicks are at least 600 ms apart.
                                    _startTime = _dateTime.Now;
                                   _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                                }
                                else if((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                {
                                    _logger.Info(string.Format("##########  SELECTING AUDIO BUTTON TO PLAY AUDIO  ({0}) ##########", _cycleThroughAudioButtons));
                                    // The post-increment indexes buttons 0, 1 and 2 in turn, so
                                    // test_audioBtnList must hold at least three entries.
                                    _automation.Controller.ClickOnSprite(this.test_audioBtnList[_cycleThroughAudioButtons++], true, (int)MouseButton.Left);
                                }
                                break;
                            
                            case 1: // select the chosen Audio button
                                if(_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
                                {
                                    _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));
                                    // Advancing State and restarting the timer on release makes
                                    // the Check click wait another 600 ms.
                                    _automation.State += 1;
                                    _startTime = _dateTime.Now;
                                   _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                                }
                                else if((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                {
                                    _logger.Info(string.Format("##########  SELECTING AUDIO BUTTON TO SUBMIT ({0}) ##########", _chooseAudioBtn));
                                    _automation.Controller.ClickOnSprite(this.test_audioBtnList[_chooseAudioBtn], true, (int)MouseButton.Left);
                                }
                                break;
                            
                            case 2: // select the Check Button
                                if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
                                {
                                    _logger.Info(string.Format("##########  RELEASEMOUSE - _automation.State = ({0})  ##########", _automation.State));
                                    // State returns to 0 so the next question starts again with
                                    // the audio sequence. The timer is not restarted here;
                                    // interaction 10 of the next question restarts it.
                                    _automation.State = 0;
                                    _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                                }
                                else if((_dateTime.Now - _startTime).TotalMilliseconds > 600)
                                {
                                    _logger.Info("##########  SELECTING CHECK BUTTON  ##########");
                                    _automation.Controller.ClickOnSprite(this.test_checkbtn, true, (int)MouseButton.Left);
                                }
                                break;
                        }
                        break;

               }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// After each submitted answer, checks the activity's recorded selection against what
        /// interaction 10 intended.
        /// </summary>
        [State(7)]
        public void AssessmentFinish_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.AssessmentFinish_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The test fails if a correct answer was intended and another button was
                        // recorded, or if a wrong one was intended and the correct button was
                        // recorded. An intended answer that matches the outcome leaves _passed
                        // unchanged.
                        if ((_correctAnswerExpected == true) && (test_btnSelected != test_correctBtn))
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - Correct answser ({0}) was expected, but answer ({1}) was given!", test_correctBtn, test_btnSelected));
                            _passed = false;
                        }
                        else if ((_correctAnswerExpected == false) && (test_btnSelected == test_correctBtn))
                        {
                            // In this case the intended button is _chooseAudioBtn, so that value
                            // is reported as the expected wrong answer.
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - InCorrect answser ({0}) was expected, but correct answer ({1}) was given!", _chooseAudioBtn, test_correctBtn));
                            _passed = false;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Ends the run: at interaction 2 it posts the result on the first call and continues the
        /// activity on later calls.
        /// </summary>
        [State(8)]
        public void ActivityEnd_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.ActivityEnd_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: // at interaction 0 verify or adapt to flow this will always run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // _posted makes sure PostFinalResult is called only once, even though this
                        // interaction is handled on repeated calls.
                        if (!_posted)
                        {
                            // The script's own verdict is passed through VerifyFlowAtEnd, and that
                            // result replaces _passed before posting.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            // Once the result has been posted, later calls at this interaction
                            // hand control to AutomationLetsGo.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #region DATA COLLECTION METHODS

        /// <summary>
        /// Drags a sprite to EndPoint over several calls and returns true only on the call that
        /// releases it. It shares the driver's State counter, using 0 and 1, and leaves it at 0
        /// when it finishes.
        /// </summary>
        private bool DragCars(IButtonSprite carToDrag, Point EndPoint)
        {
            switch (_automation.State)
            {
                case 0:
                    double l = carToDrag.Location.X;
                    double Maxht = carToDrag.Height;
                    // Grab offsets: for a sprite with Location.X of 200 and Height of 80, xf is 20
                    // and yf is 40.
                    float xf = (float)((float)l * 0.1);
                    float yf = (float)((float)Maxht * 0.5);
                    _endingPoint = EndPoint;
                    // The click is made without the release flag used elsewhere, so the button
                    // stays down for the walk. The returned point becomes the walk's start.
                    _startingPoint = _automation.Controller.ClickOnSprite(carToDrag, false, (int)MouseButton.Left, xf, yf);

                    _automation.State++;
                    break;

                case 1:
                    float speed = 5f;
                    if (_automation.Controller.IsProcessingClick)
                    {
                        // Runs only while the controller is processing the click, moving 5 units
                        // per call; when WalkToPoint reports arrival, the button is released and
                        // State is reset.
                        if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed, true))
                        {
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                            _automation.State = 0;
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }
 
        #endregion

        #region Set Flow

        /// <summary>
        /// Registers one flow key for each state 1 through 8, formatted as "state.interaction", for
        /// example "1.0". This is the same state and interaction 0 pair that each handler passes to
        /// VerifyFlow.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
        }
        #endregion
    }
}
