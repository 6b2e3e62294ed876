/*
 * Drives the Lexile activity automatically by subclassing it and overriding each numbered state.
 * Every active state method first asks the automation whether to end. If not, it runs the base
 * activity's logic for that state, then acts on the interaction number captured just before that
 * call. Errors thrown by the base activity are logged as activity errors, and errors from the
 * automation steps as automation errors, so a failing base state still lets the automation step
 * run. The constructor registers "state.0" checkpoints that interaction 0 of the active states
 * reports through VerifyFlow, and the outro settles them with VerifyFlowAtEnd before posting one
 * final result. Answers are given over several calls: clickOnAnswer and clickOnCheckBtn either
 * start a click or release a held button, and the shared _answered_MoveOn flag switches between
 * choosing an answer and pressing the ready button.
 */
using System;
using System.Collections.Generic;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;


namespace SelvoVel.Test_LexileTests
{
    [AutomationModeAttribute(TestModes.CORRECT_ONLY, true)]
    public class Test_LexileTests : SelvoVel.LexileTests.LexileTests
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;

        private readonly ILogger _logger;
        /// <summary>
        /// Holds no value of its own: reading and writing go straight to the automation's EndTest
        /// flag.
        /// </summary>
        private bool _letsGo
        {
            set { _automation.EndTest = value; }
            get { return _automation.EndTest; }
        }
        /// <summary>
        /// One generator per instance, so each wrong-answer draw continues the same random sequence
        /// rather than reseeding.
        /// </summary>
        System.Random rnd = new System.Random();
        private int num = 0;//put it here to keep random number same over FPS

        /// <summary>
        /// Starts at -1 so no switch case matches before the first state call stores a real
        /// interaction number.
        /// </summary>
        private int _currentInteraction = -1;
        
        /// <summary>
        /// Starts true and is handed to VerifyFlowAtEnd in the outro, which returns the value that
        /// gets posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Ensures the outro posts the final result once, and later calls there go to
        /// AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// False means the next step is choosing an answer, and true means the next step is the
        /// ready button. Releasing the answer click sets it, and releasing the ready-button click
        /// clears it again for the next question.
        /// </summary>
        private bool _answered_MoveOn = false;
        /// <summary>
        /// Refreshed on each question step in DATA_DRIVEN mode from GetAnswer. True selects the
        /// correct answer, and false selects a random other choice.
        /// </summary>
        private bool _dataDrivenAnswer = false;
        /// <summary>
        /// Only read in the splash state, where a null value or one with at most one entry is
        /// logged as a missing script.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// When true, adds warning-level trace logs throughout and turns on verbose mode, the grid
        /// and the mouse indicator at the splash.
        /// </summary>
        private bool printDebug = false;


        /// <summary>
        /// The dependencies and factory go to the base activity. The automation, detector and
        /// logger are kept for the state overrides.
        /// </summary>
        public Test_LexileTests(ActivityDependencies dependencies,IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IMultipleCorrectFactory mcFactory) : base(dependencies, mcFactory)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this,true);
            _automation.State = 0;
            // Must run after _logger and _automation are assigned, because setFlow logs and writes
            // into the automation's Flow.
            setFlow();
        }    

        //Splash
        [State(1)]
        public void SplashState()
        {
            // Once the automation reports the activity should end, LetsGo runs in place of the
            // state's normal work. The same check opens every active state below.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Taken before the base call, so if the base logic changes
                    // StateManager.Interaction, the switch still uses the value this frame began
                    // with.
                    _currentInteraction = StateManager.Interaction;
                    // This inner try keeps a base-activity exception from skipping the automation
                    // step below, and logs it separately from automation errors.
                    try
                    {
                        base.SplashState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                if (printDebug) _logger.Warning($"   %%%%%%%%%%%%%%%%%%%% State ({StateManager.State}.{StateManager.Interaction}) %%%%%%%%%%%%%%%%%%%%");

                                if (printDebug)
                                {
                                    _automation.Verbose = true;
                                    _automation.Controller.CreateGrid(this);
                                    _automation.Controller.CreateMouseIndicator(this);
                                    _logger.Info($"    ++++++++     State: ({StateManager.State}.{StateManager.Interaction})     ++++++++", false);
                                }

                                // In DATA_DRIVEN mode, only a script with two or more entries is
                                // reported by count. For example, a count of 1 is logged the same
                                // way as null.
                                if(_automation.TestMode == TestModes.DATA_DRIVEN)
                                {
                                    if (listScriptString != null && listScriptString.Count > 1)
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
                                        if (printDebug) _logger.Warning("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + ")");
                                    }
                                    else
                                    {
                                        _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);
                                    }
                                }
                                else
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - Datadriven mode disabled", false);
                                    if (printDebug) _logger.Warning($"**** DEBUG **** listScriptString = null");
                                }

                                // Outside GUI mode, the returning and tooLong videos are created
                                // by InitializeVideo and disposed at once by the empty using
                                // blocks.
                                if (!_automationDetector.IsGUIMode)
                                {
                                    using (IVideo returningVideo = InitializeVideo("returning"))
                                    { }
                                    using (IVideo tooLongVideo = InitializeVideo("tooLong"))
                                    { }
                                }

                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(2)]
        public void FirstTimeIntroState()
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
                        base.FirstTimeIntroState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);//VERIFY THE STATE STUFF
                                break;
                            }
                        // The sample question is always answered correctly. Each call at
                        // interaction 5 does one mouse step, so a full answer takes about four
                        // calls: press answer, release it (sets _answered_MoveOn), press ready,
                        // release it (clears the flag).
                        case 5:
                            {
                                if (printDebug) _logger.Warning($"   %%%%%%%%%%%%%%%%%%%% State ({StateManager.State}.{StateManager.Interaction}) %%%%%%%%%%%%%%%%%%%%");
                                // CorrectAnswer is used directly as an index into AllAnswers, so
                                // it must lie within 0..Count-1 or the indexer throws, which is
                                // caught and logged as an automation error.
                                int _sampleChoiceIndex = Test_currentQuestion.CorrectAnswer;
                                ISprite _answer = Test_currentQuestion.AllAnswers[_sampleChoiceIndex];

                                if (!_answered_MoveOn)
                                {
                                    if (printDebug) _logger.Warning($"   --------- ######  Answer the sample question correctly ");


                                    if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                    clickOnAnswer(_answer);
                                    
                                }
                                else
                                {
                                    if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}, if true, clicking the check button");
                                    clickOnCheckBtn();
                                }

                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)]
        public void FirstTimeFeedbackState()
        {
            // No automation action here: the base state is passed as a delegate to
            // EmptyAutomationState along with the current state and interaction. The next three
            // states follow the same pattern.
            _automation.EmptyAutomationState(base.FirstTimeFeedbackState, StateManager.State, StateManager.Interaction);
        }

        [State(4)]
        public void ReturningState()
        {
            _automation.EmptyAutomationState(base.ReturningState, StateManager.State, StateManager.Interaction);
        }

        [State(5)]
        public void TooLongState()
        {
            _automation.EmptyAutomationState(base.TooLongState, StateManager.State, StateManager.Interaction);
        }

        [State(6)]
        public void InstructionsState()
        {
            _automation.EmptyAutomationState(base.InstructionsState, StateManager.State, StateManager.Interaction);
        }

        [State(7)]
        public void QuestionState()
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
                        base.QuestionState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);//VERIFY THE STATE STUFF
                                break;
                            }
                        case 5:
                            {
                                if(printDebug) _logger.Warning($"   %%%%%%%%%%%%%%%%%%%% State ({StateManager.State}.{StateManager.Interaction}) %%%%%%%%%%%%%%%%%%%%");
                                if (printDebug) _logger.Warning($"\t\t------------########### Test_currentQuestionIndex ({Test_currentQuestionIndex})###########------------");
                                int _sampleChoiceIndex = Test_currentQuestion.CorrectAnswer;
                                ISprite _answer = Test_currentQuestion.AllAnswers[_sampleChoiceIndex];
                                // Used as the exclusive upper bound of the random draw below.
                                int allAnswersCount = Test_currentQuestion.AllAnswers.Count;

                               
                                
                                if(_automation.TestMode == TestModes.DATA_DRIVEN)
                                {//pass the stuff
                                    // The expected answer is looked up by the question index as a
                                    // string. For example, question index 3 is looked up as "3".
                                    if (_automation.GetAnswer(Test_currentQuestionIndex.ToString()))
                                    {
                                        _dataDrivenAnswer = true;
                                    }
                                    else
                                    {
                                        _dataDrivenAnswer = false;
                                    }
                                }

                                //generate a random incorrect number
                                num = rnd.Next(0, allAnswersCount);
                                    
                                 // Random.Next excludes its upper bound, so draws fall in
                                 // 0..count-1 and are repeated until they differ from the correct
                                 // index. With 4 answers and correct index 2, a first draw of 2 is
                                 // redrawn until 0, 1 or 3 comes up. With only one answer the loop
                                 // is skipped and num stays equal to the correct index.
                                 while (num == _sampleChoiceIndex && allAnswersCount > 1)
                                 {
                                     num = rnd.Next(0, allAnswersCount);
                                 }
                              
                                // Odd question indices get the correct answer, and even indices
                                // get the random other choice. For example, index 0 is answered
                                // wrongly and index 1 correctly.
                                if(_automation.TestMode == TestModes.CORRECT_ONLY)
                                {
                                    if (isOdd(Test_currentQuestionIndex))
                                    {
                                        if (!_answered_MoveOn)
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnAnswer(_answer);
                                        }
                                        else
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnCheckBtn();
                                        }
                                       
                                    }
                                    else 
                                    {
                                        if (!_answered_MoveOn)
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            if (printDebug) _logger.Warning($"\t\t*********   Random index number = ({num}), correctanswer index is: ({_sampleChoiceIndex})   *********");
                                            clickOnAnswer(Test_currentQuestion.AllAnswers[num]);
                                        }
                                        else
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnCheckBtn();
                                        }
                                        
                                    }
                                }

                                // Only CORRECT_ONLY and DATA_DRIVEN perform clicks. Under any
                                // other mode this interaction computes the indices but never
                                // clicks.
                                if(_automation.TestMode == TestModes.DATA_DRIVEN)
                                {
                                    if (_dataDrivenAnswer)
                                    {
                                        if (!_answered_MoveOn)
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnAnswer(_answer);
                                        }
                                        else
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnCheckBtn();
                                        }
                                    
                                    }
                                    else
                                    {
                                        if (!_answered_MoveOn)
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            if (printDebug) _logger.Warning($"\t\t*********   Random index number = ({num}), correctanswer index is: ({_sampleChoiceIndex})   *********");
                                            clickOnAnswer(Test_currentQuestion.AllAnswers[num]);
                                        }
                                        else
                                        {
                                            if (printDebug) _logger.Warning($"   --------- _answered_MoveOn: {_answered_MoveOn}");
                                            clickOnCheckBtn();
                                        }
                                        
                                    }
                                }
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(8)]
        public void OutroState()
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
                         base.OutroState();
                     }
                     catch (Exception e)
                     {
                         _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                     }
                     switch (_currentInteraction)
                     {
                         case 0:
                             {
                                 _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                 break;
                             }
                         case 4:
                             {
                                if (printDebug) _logger.Warning($"   %%%%%%%%%%%%%%%%%%%% State ({StateManager.State}.{StateManager.Interaction}) %%%%%%%%%%%%%%%%%%%%");
                                // The first call at interaction 4 verifies the flow and posts the
                                // result. Every later call at interaction 4 calls AutomationLetsGo
                                // instead.
                                if (!posted)
                                {
                                    // The value going in is the _passed field, which starts true.
                                    // Whatever VerifyFlowAtEnd returns replaces it and is what
                                    // gets logged and posted.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    posted = true;
                                    if (printDebug) _logger.Info($"<><><><><><><><><><> Final state, exiting program - State: ({StateManager.State}) Interaction: ({StateManager.Interaction})", false);
                                    _logger.Info($" [*][*][*][*][*][*]  Final Result = ({_passed}), Dataset = ({DataSet}), Test mode: ({_automation.TestMode.ToString()}) [*][*][*][*][*][*]", false);
                                    _automation.PostFinalResult(_passed);
                                }
                                else _automation.AutomationLetsGo(this);

                                break;
                             }
                     }
                 }
                 catch (Exception e)
                 {
                     _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                 }
             }

        }

        [State(-9999)]
        public void RewardScreenState()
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
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    // Only interaction 53 calls AutomationLetsGo. Every other interaction in this
                    // state just runs the base logic.
                    switch (_currentInteraction)
                    {
                        case 53:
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

        #region helper methods
        /// <summary>
        /// Keys follow the "state.interaction" form with interaction 0, the same pair the active
        /// states pass to VerifyFlow at interaction 0. Each checkpoint starts as false.
        /// </summary>
        private void setFlow()
        {
            _logger.Info($">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);
            //Intro
            _automation.Flow.Add($"{SPLASH_STATE}.0",false);//splash state
            _automation.Flow.Add($"{FIRST_TIME_INTRO_STATE}.0", false);//first
            _automation.Flow.Add($"{FIRST_TIME_FEEDBACK}.0", false);//first **blank****
            _automation.Flow.Add($"{INSTRUCTIONS_STATE}.0", false);//instructions
            _automation.Flow.Add($"{QUESTION_STATE}.0", false);//question
            _automation.Flow.Add($"{OUTRO_STATE}.0", false);//Outro
        }


        /// <summary>
        /// One mouse step per call. If button 0 is reported as held, it is released and the answer
        /// counts as given, so the next step becomes the ready button. Otherwise a click is started
        /// on the chosen answer sprite. A press alone does not change _answered_MoveOn, so a later
        /// call must perform the release.
        /// </summary>
        private void clickOnAnswer(ISprite _answer)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                if(printDebug) _logger.Warning($"\t@@@@@@----- Release the click for answer selection ------@@@@@@");
                _automation.Controller.ReleaseMouseButton(0, true);
                _answered_MoveOn = true;
            }
            else
            {
                if(printDebug) _logger.Warning($"\t@@@@@@----- Click on the answer ------@@@@@@");
                _automation.Controller.ClickOnSprite(_answer, true,0,0,0,10,null);
            }
        }

        /// <summary>
        /// Uses the remainder, so negative values work as well: -3 % 2 is -1, which is not 0, so -3
        /// counts as odd. For example, 0 gives false and 3 gives true.
        /// </summary>
        private bool isOdd(int value)
        {
            return !(value % 2 == 0);
        }

        /// <summary>
        /// Mirrors clickOnAnswer but targets Test_readyButton. Its release clears _answered_MoveOn,
        /// so the next question starts again with an answer click.
        /// </summary>
        private void clickOnCheckBtn()
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                if(printDebug) _logger.Warning($"\t@@@@@@----- Release the click for the ready button ------@@@@@@");
                _automation.Controller.ReleaseMouseButton(0, true);
                _answered_MoveOn = false;
            }
            else
            {
                if(printDebug) _logger.Warning($"\t@@@@@@----- Click on the ready button ------@@@@@@");
                _automation.Controller.ClickOnSprite(Test_readyButton, true, 0,0,0,10,null);
            }
        }


        #endregion

    }

}
