/*
 * Drives the context-clues activity automatically as a test. Each state handler first runs the
 * base activity's handler for the same state, then acts according to the current interaction
 * number: it clicks, drags or checks answers, correctly or incorrectly, as the automation's test
 * mode directs. The automation's State integer is a step counter shared by the helper routines, so
 * handlers reset it to STATE_INIT before starting a multi-call action such as the magnifier sweep
 * or the answer cycle. Mouse actions span calls: one call presses on a sprite, and a later call
 * that finds the button held releases it. Flow entries registered in the constructor and by some
 * handlers sit alongside the VerifyFlow calls made at interaction 0 of each state. Any state that
 * contradicts the test mode clears _passed, which the outro verifies and posts one step per call.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.ContextClues;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace SelvoVel.Test_ContextClues
{
    /// <summary>
    /// Runs as an automation activity test in both the incorrect and correct test modes, overriding
    /// each state handler of the context-clues activity it derives from.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.TEST_MODE_INCORRECT, true)]
    [AutomationMode(TestModes.TEST_MODE_CORRECT, true)]
    public class Test_ContextClues : ContextClues.ContextClues
    {
        #region properties 

        /// <summary>
        /// Shared controller for mouse input, flow bookkeeping, step state and result posting, used
        /// by every handler and helper below.
        /// </summary>
        protected readonly IAutomation _automation;

        private ILogger _logger;

        /// <summary>
        /// Reads and writes the automation's EndTest flag directly, so this class keeps no copy of
        /// it.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Holds -1 until the first state handler runs. After that, each handler overwrites it with
        /// StateManager.Interaction before switching on it.
        /// </summary>
        int _currentInteraction = -1;

        /// <summary>
        /// Starts true. It is cleared when the activity enters a result state that contradicts the
        /// test mode, then passed through VerifyFlowAtEnd and PostFinalResult in the outro.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Becomes true once the outro's four-step posting sequence has finished. After that, the
        /// outro only calls AutomationLetsGo.
        /// </summary>
        private bool posted = false;

        /// <summary>
        /// Start of the magnifier drag. It is passed by ref to WalkToPoint, so that call can move
        /// it along the path across calls.
        /// </summary>
        private Point _BeginPoint;
        private Point _EndPoint;

        /// <summary>
        /// Zero-based indexes into Test_answerTexts. clickOnAnswer adds 1 to build the choiceBtn
        /// sprite name. For example, index 2 selects "choiceBtn3".
        /// </summary>
        int correctAnswerIndex;
        int incorrectAnswerIndex;

        /// <summary>
        /// Makes the release-and-reset at strategies interaction 14 happen only once, so later
        /// calls at that interaction just continue the magnifier sweep.
        /// </summary>
        bool secondWord = false;

        /// <summary>
        /// Maps each wrong answer's index to whether it has already been picked. It must be cleared
        /// before setAnswerIndexValues fills it again, because Add throws on a key that is already
        /// present.
        /// </summary>
        Dictionary<int, bool> wrongAnswers = new Dictionary<int, bool>();

        /// <summary>
        /// Limits setAnswerIndexValues to one run per question. It is set back to true when the
        /// correct or incorrect state moves on.
        /// </summary>
        bool useOnce = true;

        /// <summary>
        /// When true, enables debug logging and, at intro interaction 1, the grid and
        /// mouse-indicator overlays.
        /// </summary>
        bool printDebug = false;


        /// <summary>
        /// When true, force the tutorial question at strategies interaction 24 to be answered
        /// correctly or incorrectly, whatever the test mode. Both are cleared at interaction 0 of
        /// the transition and new-question states.
        /// </summary>
        bool answerCorrectly = false;
        bool answerIncorrectly = false;
        #endregion


        #region constructor

        /// <summary>
        /// Hooks the automation to this activity and sets its step counter to STATE_INIT. It then
        /// registers the expected flow entries before any state handler runs.
        /// </summary>
        public Test_ContextClues(ActivityDependencies dependencies, IAutomation auto, 
            IAudioSyncHighlighterFactory audioSyncHighlighterFactory) : base(dependencies, audioSyncHighlighterFactory) 
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.State = AutomationBase.STATE_INIT;


            // setFlow reads the test mode, so it runs after SetupAutomation.
            setFlow();

        }

        #endregion


        #region states


        // STATE INTRO
        [State(1)]
        public void State1_Intro()
        {
            // Each handler starts with this check: once the automation asks to end the activity,
            // the handler calls LetsGo and skips both the base logic and the automation.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                // The base handler is wrapped separately, so a failure in the activity itself is
                // logged as an activity error and the automation switch below still runs.
                try
                {
                    base.State1_Intro();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // At interaction 0 of every state, VerifyFlow is given the current state
                        // and interaction, the moment that corresponds to the "{state}.0" keys in
                        // the flow table.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                        if(printDebug)_logger.Warning("**** DEBUG **** listScriptString = null");

                        break;
                    case 1:
                        if(printDebug)
                        {
                            _automation.Controller.CreateGrid(this);
                            _automation.Controller.CreateMouseIndicator(this);
                        }
                        break;
                    // On the first play, the shark example and strategies states are added to the
                    // expected flow. The key check keeps repeated calls at interaction 3 from
                    // adding them again.
                    case 3:
                        if (Test_isFirsttime)
                        {
                            if (!_automation.Flow.ContainsKey(String.Format("{0}.0", STATE_SHARKEXAMPLE)))
                            {
                                _automation.Flow.Add(String.Format("{0}.0", STATE_SHARKEXAMPLE), false);
                                _automation.Flow.Add(String.Format("{0}.0", STATE_STRATEGIES), false);

                            }
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                // The outer catch logs failures in the automation code itself, such as a missing
                // sprite key or a duplicate flow entry, separately from activity errors.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }


        // STATE SHARK
        [State(2)]
        public void State2_Shark()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State2_Shark();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 7:
                        // Resets the step counter one interaction before moveMagnifyGlass is
                        // called, so the sweep starts at step 0 and presses on the glass first.
                        _automation.State = AutomationBase.STATE_INIT;
                        break;
                    case 8:
                        if(printDebug)_logger.Warning(string.Format("              <>><><><><><><><> Call moveMagnifyGlass function from State ({0}), Interaction ({1}) <><><><><><><>><>", StateManager.State, StateManager.Interaction));
                        // Called on every tick at interaction 8. moveMagnifyGlass advances one
                        // step per call, based on the automation's State.
                        moveMagnifyGlass();
                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        // STATE STRATEGIES
        [State(3)]
        public void State3_Strategies()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State3_Strategies();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // A button still held from an earlier action is released on entry, so the
                        // next click starts from a released mouse.
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                    case 3:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                    case 8:
                        // Interaction 8 resets the step counter for the first magnifier sweep at
                        // 9, and 13 does the same for the second sweep at 14.
                        _automation.State = AutomationBase.STATE_INIT;
                        break;
                    case 9:
                        if(printDebug)_logger.Warning(string.Format("              <>><><><><><><><> Call moveMagnifyGlass function from State ({0}), Interaction ({1}) <><><><><><><>><>", StateManager.State, StateManager.Interaction));
                        moveMagnifyGlass();
                        break;

                    case 13:
                        _automation.State = AutomationBase.STATE_INIT;
                        break;
                    case 14:
                        // If the glass is still held from the previous sweep, it is released and
                        // the step counter reset once. Until a call finds the button held,
                        // moveMagnifyGlass continues from its current step.
                        if (false == secondWord)
                        {
                            if (_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                                _automation.State = AutomationBase.STATE_INIT;
                                secondWord = true;
                            }
                        }
                        if(printDebug)_logger.Warning(string.Format("              <>><><><><><><><> Call moveMagnifyGlass function from State ({0}), Interaction ({1}) <><><><><><><>><>", StateManager.State, StateManager.Interaction));
                        moveMagnifyGlass();
                        break;
                    case 24:
                        // Recomputed on every call at this interaction. The correct and incorrect
                        // indexes always name the two tutorial answers, 0 and 1.
                        tutorialAnswer();

                        // The correct branch and the incorrect branch are tested independently, so
                        // a forced flag can make both run in the same call. Each one releases a
                        // held button or else presses on its chosen answer.
                        if(_automation.TestMode == TestModes.TEST_MODE_CORRECT || answerCorrectly)
                        {
                            if(printDebug)_logger.Warning(string.Format("<>><><><><><><><><><> Pick the right answer: {0} ----- Test Mode =  {1}, state {2}, Interaction {3}", Test_answerTexts[correctAnswerIndex].GetText(), _automation.TestMode.ToString(), StateManager.State, StateManager.Interaction));
                            if (_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_answerTexts[correctAnswerIndex], true, 0, 0f, 0f, 10, null);
                            }
                        }
                        if (_automation.TestMode == TestModes.TEST_MODE_INCORRECT || answerIncorrectly)
                        {
                            if(printDebug)_logger.Warning(string.Format("<*><*><*><*><*><*><*><*> Pick the wrong answer: {0} ----- Test Mode =  {1}, state {2}, Interaction {3}", Test_answerTexts[incorrectAnswerIndex].GetText(), _automation.TestMode.ToString(), StateManager.State, StateManager.Interaction));

                            if (_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_answerTexts[incorrectAnswerIndex], true, 0, 0f, 0f, 10, null);

                            }
                        }

                        break;
                    case 33:
                        if (_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        // The final strategies interaction moves on only once the nav bar has
                        // enabled the MoveOn button. Otherwise it retries on the next call.
                        if(NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        OnMoveOnButton();
                        
                        break;

                }

            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        // State4 TRANSITION
        [State(4)]
        public void State4_Transition()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            
            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State4_Transition();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                      
                }
                    
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Entering the transition clears the forced tutorial choices, so they
                        // cannot affect the graded questions that follow.
                        answerCorrectly = false;
                        answerIncorrectly = false;
                        break;
                    case 3:
                        
                        if(NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        OnMoveOnButton();

                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

            

        }

        // STATE NEW_QUESTION
        [State(5)]
        public void State5_NewQuestion()
        {

            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            
            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State5_NewQuestion();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        answerCorrectly = false;
                        answerIncorrectly = false;
                        break;
                    case 4:
                        // Builds the correct index and wrong-answer table once per question.
                        // Running it again without clearing wrongAnswers would throw on the
                        // duplicate keys.
                        if (true == useOnce)
                        {
                            setAnswerIndexValues();
                            useOnce = false;
                        }
                        break;
                    case 13:
                        // Cycles through pick, click answer and click check, one step per call,
                        // using the automation's State.
                        processTheAnswer();
                        break;
                    case 14:
                        if (printDebug)_logger.Warning(String.Format(" v v v v v v > > > > > v v v v v Check button is enabled, click it v v v v v v > > > > > v v v v v", new object[0]));
                        // Clicks check whenever the button is enabled and resets the step counter
                        // each time, whatever clickOnCheckButton returns.
                        if (Test_graphics["check_btn"].IsEnabled)
                        {
                            clickOnCheckButton();
                            _automation.State = AutomationBase.STATE_INIT;
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }

        // STATE CORRECT        
        [State(6)]
        public void State6_Correct()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            
            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State6_Correct();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        
                        // Reaching the correct state in incorrect mode marks the run as failed.
                        // The activity continues so the remaining flow is still exercised.
                        if (_automation.TestMode == TestModes.TEST_MODE_INCORRECT)
                        {
                            _logger.Error(
                                String.Format("   AUTOMATION FAIL - TestMode is ({0}), but we are in STATE_CORRECT.  Interaction ({1}), State ({2})", _automation.TestMode, StateManager.Interaction, StateManager.State));
                            _passed = false;
                        }

                        break;
                    case 4:

                        if(NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        OnMoveOnButton();


                        // The per-question reset runs on every call at interaction 4, whether or
                        // not MoveOn was enabled, so the next question starts with an empty
                        // wrong-answer table.
                        wrongAnswers.Clear();
                        useOnce = true;



                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);

            }

        }


        // STATE INCORRECT
        [State(7)]
        public void State7_Incorrect()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State7_Incorrect();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {

                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;
                    case 13:
                        // In correct mode, arriving here marks the run as failed. Otherwise,
                        // another wrong answer is chosen and submitted through the same step
                        // cycle.
                        if (_automation.TestMode == TestModes.TEST_MODE_CORRECT)
                        {
                            _logger.Error(
                                 String.Format("   AUTOMATION FAIL - TestMode is ({0}), but we are in STATE_INCORRECT.  Interaction ({1}), State ({2})", _automation.TestMode, StateManager.Interaction, StateManager.State));
                            _passed = false;
                        }
                        // Interactions 13 and 23 are the retry points after a wrong answer. Each
                        // pairs with a check-button click at 14 or 24.
                        processTheAnswer();
                        break;
                    case 14:

                        if (Test_graphics["check_btn"].IsEnabled)
                        {
                            clickOnCheckButton();
                        }

                        break;
                    case 23:


                        processTheAnswer();
                        break;
                    case 24:

                        if (Test_graphics["check_btn"].IsEnabled)
                        {
                            clickOnCheckButton();
                        }

                        break;


                    case 33:

                        // Here the per-question reset happens only when MoveOn is enabled,
                        // immediately before it is pressed.
                        if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        {
                            wrongAnswers.Clear();
                            useOnce = true;

                            OnMoveOnButton();
                        }

                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }

        // STATE OUTRO
        [State(8)]
        public void State8_Outro()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State8_Outro();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resets the step counter so the posting sequence at interaction 4 starts
                        // at STATE_INIT.
                        _automation.State = AutomationBase.STATE_INIT;
                        break;
                    case 4:
                        if (false == posted)
                        {
                            // Each call advances one step: verify the flow, log the final result,
                            // post it, then mark it posted. Later calls then hand control back
                            // through AutomationLetsGo.
                            switch (_automation.State)
                            {
                                case AutomationBase.STATE_INIT:
                                    // _passed is replaced by the flow verification's verdict, so a
                                    // missing expected state can fail a run that had no mode
                                    // contradiction.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case AutomationBase.STATE_1_NEXT_CHECK:
                                    _logger.Info(String.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()));
                                    _automation.State++;
                                    break;
                                case AutomationBase.STATE_2_NEXT_MARK_AS_DONE:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    break;
                                case AutomationBase.STATE_3_NEXT_NEXT:
                                    posted = true;
                                    break;
                            }
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;

                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        //--------------------------------------------------
        // Reward screen state
        //--------------------------------------------------
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                //Read Only
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.RewardScreenState();
                }
                catch (System.Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 53:
                        // On the reward screen, interaction 53 is the only interaction where the
                        // automation acts, handing control back to the automation.
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (System.Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }


        #endregion


        #region methods
        // Move the magnify glass
        void moveMagnifyGlass()
        {
  
            // Steps 0 to 2 use the automation's State as the step number. After the return sweep,
            // State is 3, which this switch ignores, so repeated calls do nothing until a handler
            // resets it.
            switch (_automation.State)
            {

                case 0: //STATE_INIT:
                    if(printDebug)_logger.Warning(string.Format(" >>>> moveMagnifyGlass >>>> Case 0 - Set initial begin and end points"));
                    _automation.State = 1;  // Set to NEXT ACTION first
                    _automation.Controller.ClickOnSprite(Test_glass.Test_sprite, true, 0, 0f, 0f, 10, null);
                    // Example with the text at (100,200), 500 wide, and the glass 50 high: the
                    // start is (100,220) and the end is (600,220), a left-to-right pass 0.4 glass
                    // heights below the text's top edge.
                    _BeginPoint = Test_articleText.Location;

                    // Both offsets are zero, so they leave the starting point unchanged.
                    const int verticalOffset = 0;
                    const int horizontalOffset = 0;
                    
                    _BeginPoint.Y = _BeginPoint.Y + Test_glass.Test_sprite.Height * 0.4 - verticalOffset;
                    _BeginPoint.X = _BeginPoint.X - horizontalOffset;

                    
                    
                    _EndPoint = new Point(Test_articleText.X + Test_articleText.Width, _BeginPoint.Y);

                    if(printDebug)
                    {
                        _automation.Controller.TraceSprite(this, Test_articleText);
                        _logger.Info("      ############ Test_articleText.Location = " + Test_articleText.Location + ", (W,H) = (" + Test_articleText.Width + "," + Test_articleText.Height + ")  ###########", false);
                    }
                    break;
                case 1:       //CLICK_DELAY:
                    // The sweep waits until the press from step 0 shows the button held, so the
                    // glass is dragged rather than just moved.
                    if (_automation.Controller.IsMouseButtonPressed(0))
                    {
                        if(printDebug)
                        {
                            _logger.Warning(string.Format(" >>>> moveMagnifyGlass >>>> Case 1 - Move the glass to the right"));
                            _logger.Info("      >>>>>>>>>>>>>>> Test_glass.Test_sprite = " + Test_glass.Test_sprite.Location + ", (W,H) = (" + Test_glass.Test_sprite.Width + "," + Test_glass.Test_sprite.Height + ")  >>>>>>>>>>>>>>>", false);
                            _logger.Info("      >>>>>>>>>>>>>>> Test_glass.CollidableRect = (" + Test_glass.CollidableRect + ")  >>>>>>>>>>>>>>>", false);
                        }

                        // WalkToPoint moves the ref start toward the end at speed 10 and returns
                        // true on arrival. Only then is the return leg set up.
                        if(_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10f, true))
                        {
                            _automation.State = 2;


                            // Continuing the example, Y moves by a further 22.5 to 242.5 and the
                            // end X returns to 100, so the second leg runs right to left on a new
                            // line.
                            _BeginPoint.Y = _BeginPoint.Y + Test_glass.Test_sprite.Height * 0.45;
                            _EndPoint.X = Test_articleText.X;
                            _EndPoint.Y = _BeginPoint.Y;
                        }
                    }
                    break;
                case 2:       //MOVE_DELAY:
                    if(printDebug)
                    {
                        _logger.Warning(string.Format(" >>>> moveMagnifyGlass >>>> Case 2"));
                        _logger.Info("      <<<<<<<<<<<<<<< Test_glass.Test_sprite = " + Test_glass.Test_sprite.Location + ", (W,H) = (" + Test_glass.Test_sprite.Width + "," + Test_glass.Test_sprite.Height + ")  <<<<<<<<<<<<<<<", false);
                        _logger.Info("      >>>>>>>>>>>>>>> Test_glass.CollidableRect = (" + Test_glass.CollidableRect + ")  >>>>>>>>>>>>>>>", false);
                    }
                    
                    // When the return leg finishes, the sweep ends by setting State to 3.
                    if(_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 10f, true))
                    {
                        _automation.State = 3;  
                    }
                    
                    break;
            }
        }


        // Select the correct answer for the first practice question
        private void tutorialAnswer()
        {
            // Compares only the first answer text with the example question's definition. Any
            // mismatch makes index 1 the correct answer, so exactly two choices are assumed.
            if (Test_answerTexts[0].GetText() == Test_exampleData.Questions[Test_questionNum].Definition.ToString())
            {
                correctAnswerIndex = 0;
            }
            else
            {
                correctAnswerIndex = 1;
            }


            // The incorrect index is always the other one of 0 and 1.
            if (correctAnswerIndex == 0)
            {
                incorrectAnswerIndex = 1;
            }
            else
            {
                incorrectAnswerIndex = 0;
            }
        }
        
        // Load lists with indexes for eventual correct and incorrect answer ituations
        private void setAnswerIndexValues()
        {
            for (int i = 0; i < Test_answerTexts.Count; i++)
            {
                if(printDebug)
                {
                    _logger.Warning(String.Format("  ======setAnswerIndexValues====== Test_answerTexts[i]: ({0}), Test_CurrQuestion.Definition: ({1})", Test_answerTexts[i].GetText(), Test_CurrQuestion.Definition));
                }
                // Comparison is exact string equality with the current question's definition. If
                // nothing matches, correctAnswerIndex keeps its previous value and every index
                // goes into wrongAnswers.
                if (Test_answerTexts[i].GetText().ToString() == Test_CurrQuestion.Definition.ToString())
                {
                    if(printDebug)_logger.Warning(string.Format("  ======setAnswerIndexValues====== CORRECT answer: ({0}) ==================", Test_answerTexts[i].GetText()));
                    correctAnswerIndex = i;
                }
                else
                {
                    if(printDebug)_logger.Warning(string.Format("======setAnswerIndexValues====== %%%% Adding ({0}) to the list of WRONG answers %%%%", Test_answerTexts[i].GetText()));

                    // For example, with answers A, B and C where B is correct, this leaves
                    // correctAnswerIndex at 1 and wrongAnswers as {0: false, 2: false}.
                    wrongAnswers.Add(i, false);

                }
            }
        }


        // Pick the incorrect answer not previously selected
        private void pickTheWrongAnswer()
        {
            if(printDebug)
            {
                _logger.Warning(String.Format("======pickTheWrongAnswer====== ###### Start... ######", new object[0]));
            }
            // Takes the first unpicked wrong answer in the dictionary's enumeration order and
            // marks it picked. With {0: false, 2: false}, successive calls pick 0 and then 2. Once
            // all are picked, incorrectAnswerIndex keeps its last value.
            foreach(KeyValuePair<int, bool> item in wrongAnswers)
            {
                if(false == item.Value)
                {
                    wrongAnswers[item.Key] = true;
                    incorrectAnswerIndex = item.Key;
                    // The break right after the write ends the loop before enumeration continues
                    // over the changed dictionary.
                    break;
                }
            }
        }

        // Process the current testing situation
        private void processTheAnswer()
        {
            if(printDebug)_logger.Warning(String.Format("======processTheAnswer====== -- Start -- Automation state=({0})", _automation.State));
            

            // Step 0 picks a wrong answer, step 1 repeats until clickOnAnswer releases, and step 2
            // repeats until clickOnCheckButton releases and then returns to 0 for the next
            // attempt.
            switch (_automation.State)
            {
                case 0:
                    pickTheWrongAnswer();
                    _automation.State = 1;
                    break;
                case 1:
                    if (clickOnAnswer())
                    {
                        _automation.State = 2;
                    }
                    break;
                case 2:
                    if (clickOnCheckButton())
                    {
                        _automation.State = 0;
                    }

                    break;
                case 3:
                    // State 3 is the value moveMagnifyGlass ends on. Outside correct mode, it is
                    // sent back to the start of the cycle.
                    if (_automation.TestMode != TestModes.TEST_MODE_CORRECT)
                        _automation.State = 0;

                    break;

            }
                
        }

        // Click on the answer
        private bool clickOnAnswer()
        {
            // Any test mode other than the three handled below leaves this value in place, and it
            // is used as-is in the sprite name.
            int choiceBtn = 666;

            if(printDebug)_logger.Warning(String.Format(" ======clickOnAnswer====== <*><*><*><*> testMode: ({0})  <*><*><*><*>", _automation.TestMode));                            
            // A new choice is only made when no button is held. A call that finds the button held
            // skips the choice and just releases.
            if (!_automation.Controller.IsMouseButtonPressed(0))
            {
                
                if (_automation.TestMode == TestModes.TEST_MODE_CORRECT)
                {
                    choiceBtn = correctAnswerIndex + 1;

                    _logger.Info(String.Format(" ======clickOnAnswer====== <-><-><-><-> QuestionNum: ({0}), correctAnswerIndex value: ({1}), choiceBtn value: ({2}) <-><-><-><->", Test_questionNum, correctAnswerIndex, choiceBtn));

                }
                else if (_automation.TestMode == TestModes.TEST_MODE_INCORRECT)
                {
                    choiceBtn = incorrectAnswerIndex + 1;

                    _logger.Info(String.Format(" ======clickOnAnswer====== <-><-><-><-> QuestionNum: ({0}), incorrectAnswerIndex value: ({1}), choiceBtn value: ({2}) <-><-><-><->", Test_questionNum, incorrectAnswerIndex, choiceBtn));
                }
                else if (_automation.TestMode == TestModes.TEST_MODE_RANDOM_MOIRA)
                {
                    // In random mode, GetAnswer decides the outcome per question number. Whichever
                    // result state follows is added to the expected flow unless it is already
                    // present.
                    if (_automation.GetAnswer(Test_questionNum.ToString()))
                    {
                        choiceBtn = correctAnswerIndex + 1;
                     
                        _logger.Info(String.Format(" ======clickOnAnswer====== <-><-><-><-> QuestionNum: ({0}), correctAnswerIndex value: ({1}), choiceBtn value: ({2}) <-><-><-><->", Test_questionNum, correctAnswerIndex, choiceBtn));
                        if (false == _automation.Flow.ContainsKey(String.Format("{0}.0", STATE_CORRECT)))
                        {
                            _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT), false);
                        }
                    }
                    else
                    {
                        choiceBtn = incorrectAnswerIndex + 1;
                     
                        _logger.Info(String.Format(" ======clickOnAnswer====== <-><-><-><-> QuestionNum: ({0}), incorrectAnswerIndex value: ({1}), choiceBtn value: ({2}) <-><-><-><->", Test_questionNum, incorrectAnswerIndex, choiceBtn));
                        if (false == _automation.Flow.ContainsKey(String.Format("{0}.0", STATE_INCORRECT)))
                        {
                            _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT), false);
                        }


                    }
                }
            }
            
            // Returns true only on the call that releases. The first call presses on the choice
            // sprite and returns false, so callers advance after two calls.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                if(printDebug)_logger.Warning(" ======clickOnAnswer====== <-><-><-><-> Release the mouse <-><-><-><-> ");

                _automation.Controller.ReleaseMouseButton(0, true);

                
                return true;
            }
            else
            {
                if(printDebug)_logger.Warning(" ======clickOnAnswer====== <-><-><-><-> Click on the answer <-><-><-><-> ");

                
                _automation.Controller.ClickOnSprite(Test_graphics["choiceBtn" + choiceBtn], true, 0, 0f, 0f, 10, null);

                return false;
            }  
        }

        // Click on the check button
        private bool clickOnCheckButton()
        {
            if(printDebug)_logger.Warning(String.Format("======clickOnCheckButton====== ", new object[0]));

            // Same two-call pattern as clickOnAnswer: press on check_btn and return false, then
            // release on the next call and return true.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0, true);

                
                return true;
            }
            else
            {
                _automation.Controller.ClickOnSprite(Test_graphics["check_btn"], true, 0, 0f, 0f, 10, null);

                return false;
            }


        }




        // Set automation's flow values for each timestamp
        private void setFlow()
        {

            _logger.Info(String.Format(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<", DataSet, _automation.TestMode.ToString()));

            // Each entry is keyed by a state constant plus ".0", the interaction at which that
            // state's handler calls VerifyFlow. All entries start as false.
            _automation.Flow.Add(string.Format("{0}.0", STATE_TITLE), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_TRANSITION), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_NEWQUESTION), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_OUTRO), false);

            // Only correct mode expects the correct state. Every other mode, random included,
            // expects the incorrect state here, and clickOnAnswer may add the correct state in
            // random mode.
            if (_automation.TestMode == TestModes.TEST_MODE_CORRECT)
            {
                _logger.Info(String.Format("   Adding flow check for STATE_CORRECT.  Testmode: ({0}), Interaction ({1}), State ({2})", 
                    _automation.TestMode, StateManager.Interaction, StateManager.State));
                _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT), false);
            }
            else
            {
                _logger.Info(String.Format("   Adding flow check for STATE_INCORRECT.  Testmode: ({0}), Interaction ({1}), State ({2})",
                     _automation.TestMode, StateManager.Interaction, StateManager.State));
                _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT), false);
            }

        }

        #endregion

    }
}
