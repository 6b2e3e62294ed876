/*
 * Drives an automated play-through of the FrasesDeLugarPrueba activity by overriding each of its
 * state methods. Each override first runs the activity's own state code, then branches on
 * StateManager.Interaction to check the visited state against the expected flow and to perform
 * scripted drags. Random modes drag the correct item onto the correct hotspot; static modes first
 * drag wrong items and wrong drop locations, which walks through the wrong-answer and
 * force-correct states. _correctAnswerExpected records the outcome each drag should cause, and
 * each answer state compares it at interaction 0, clearing _passed on a mismatch.
 * ClickAndDragTarget keeps its step counter in _automation.State, which SetIncorrectDropLocation
 * and the mouse-release code also reset, so those resets must land before a new drag starts.
 * End_State posts the accumulated result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using Lanvania.Automation;
using ValneRex.Automation;
using QuaviTix;
using ValneRex.Sprites;
using SelvoVel.FrasesDeLugarPrueba;
using ValneRex.Primitives;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Attributes;

namespace SelvoVel.Test_FrasesDeLugarPrueba
{
	/// <summary>
	/// Registers the test for four modes: both self-paced modes in English and both assessment
	/// modes in Espanol. The mode chosen here decides, through SetFlow and the state methods,
	/// whether wrong answers are exercised.
	/// </summary>
	[AutomationActivityTest]
	[AutomationModeAttribute(TestModes.SelfPaceRandom, Language.English, true)]
	[AutomationModeAttribute(TestModes.SelfPaceStatic, Language.English, true)]
	[AutomationModeAttribute(TestModes.AssessmentStatic, Language.Espanol, true)]
	[AutomationModeAttribute(TestModes.AssessmentRandom, Language.Espanol, true)]
	public class Test_FrasesDeLugarPrueba: FrasesDeLugarPrueba.FrasesDeLugarPrueba
	{
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Set once in the constructor from the injected IDateTime.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Press point returned by ClickOnSprite. WalkToPoint moves it by reference toward
        /// _endingPoint on each drag step, so during a drag it holds the current pointer position.
        /// </summary>
        private QuaviTix.Point _startingPoint;
        /// <summary>
        /// Centre of the drop hotspot, computed once when a drag begins.
        /// </summary>
        private QuaviTix.Point _endingPoint;
        /// <summary>
        /// Copied from StateManager.Interaction at the start of every state method and used as the
        /// switch key.
        /// </summary>
        private int _currentInteraction = -1; //Start with invalid interaction
        /// <summary>
        /// Index into test_itemSprites. Only SetIncorrectTarget changes it, and it keeps its last
        /// value when no further wrong item is found.
        /// </summary>
        private int _currentIncorrectTarget = 0; //Start with first target
        /// <summary>
        /// Index into test_distractorHotspots. A value of -1 never equals a loop index, so
        /// SetIncorrectDropLocation takes the first candidate in its range; Correct_State puts it
        /// back to -1 for the next question.
        /// </summary>
        private int _currentIncorrectHotSpot = -1; //Start with invalid hotspot

        /// <summary>
        /// Guards End_State so that VerifyFlowAtEnd and PostFinalResult run only on the first pass
        /// through interaction 3.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Overall verdict. It starts true, is only ever cleared by the expectation checks in the
        /// answer states, and is then handed to VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Outcome the latest scripted drag should produce. True means Correct_State should come
        /// next; false means one of the wrong-answer or force-correct states should.
        /// </summary>
        private bool _correctAnswerExpected = true;

        /// <summary>
        /// Receives _automation.Script in SplashScreen_State. It stays null when no script is
        /// supplied or the run is of the Sequence type.
        /// </summary>
        private Dictionary<String, Object> listScriptString = null;

        public Test_FrasesDeLugarPrueba(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
			_logger = dependencies.Logger;
            // Hands this activity instance to the automation framework.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;

            _dateTime = dateTime;
            _startTime = _dateTime.Now;

            // Called last, after _automation is assigned, because it writes into _automation.Flow
            // and reads TestMode.
            SetFlow();
        }

        //***********************  OVERRIDDEN STATE FUNCTIONS  ***********************//
        [State(1)]
        public override void SplashScreen_State()
        {
            // When the framework signals that the activity should end, the state skips both the
            // product code and the script and moves on through LetsGo. Every state method starts
            // with this same check.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base call, so the switch below acts on the interaction the state
                // was entered with even if the base state changes it.
                _currentInteraction = StateManager.Interaction;

                try
                {
                    // The product's state code runs inside its own try. A product exception is
                    // logged as a test failure, yet the script below still runs for this pass.
                    base.SplashScreen_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            // Every state confirms at interaction 0 that its state and interaction
                            // are expected by the flow built in SetFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // The script is kept only when one is supplied and the run is not of
                            // the Sequence type.
                            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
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
            }
            catch (Exception ex)
            {
                // Outer catch for failures in the script itself, such as an index out of range. It
                // marks the test failed and asks the framework to end it.
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(2)]
        public override void Intro_State()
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
                    base.Intro_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(3)]
        public override void Question_State()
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
                    base.Question_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }

                    case 02:
                        {
                            // Static modes choose the wrong item and wrong hotspot one interaction
                            // ahead, so the indices are set before interaction 3 starts dragging.
                            if ((_automation.TestMode == TestModes.AssessmentStatic) || (_automation.TestMode ==  TestModes.SelfPaceStatic))
                            {
                                SetIncorrectTarget();
                                SetIncorrectDropLocation();
                            }
                            break;
                        }

                    case 03:
                        {
                            // Random modes answer correctly at once. Static modes drag the chosen
                            // wrong item onto a distractor hotspot and expect a wrong-answer
                            // state. The drag spans several passes, and the flag is set again on
                            // each.
                            if ((_automation.TestMode == TestModes.AssessmentRandom) || (_automation.TestMode ==  TestModes.SelfPaceRandom))
                            {
                                _correctAnswerExpected = true;
                                ClickAndDragTarget(test_correctItem.TargetGraphic, test_correctHotspot.HotspotGraphic);
                            }
                            else
                            {
                                _correctAnswerExpected = false;
                                ClickAndDragTarget(test_itemSprites[_currentIncorrectTarget].TargetGraphic, test_distractorHotspots[_currentIncorrectHotSpot].HotspotGraphic);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(4)]
        public override void FirstTryWrongItem_State()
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
                    base.FirstTryWrongItem_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // A drag can still be held when the activity reacts to the drop.
                            // Releasing the button and resetting the step counter makes the next
                            // ClickAndDragTarget start with a fresh press.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
                                _automation.State = 0;
                            }

                            // Reaching this state means the last drop was judged wrong, which
                            // fails the test if a correct answer was expected.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestion));
                                _passed = false;
                            }

                            break;
                        }

                    case 03:
                        {
                            // Looks for another enabled wrong item. When none is left, the flag is
                            // set to true and a new distractor hotspot is chosen, which steers
                            // interaction 4 into its first branch.
                            if (SetIncorrectTarget() == false)
                            {
                                _correctAnswerExpected = true;
                                SetIncorrectDropLocation();
                            }
                            break;
                        }

                    case 04:
                        {
                            // In this branch the correct item is dropped on a distractor hotspot.
                            // The flag stays true while the drag is under way and becomes false
                            // only on the pass where ClickAndDragTarget reports the release.
                            // Otherwise, in static modes, the wrong item is dragged onto the
                            // correct hotspot. Random modes with the flag false do nothing here.
                            if (_correctAnswerExpected)
                            {
                                if (ClickAndDragTarget(test_correctItem.TargetGraphic, test_distractorHotspots[_currentIncorrectHotSpot].HotspotGraphic) == true)
                                    _correctAnswerExpected = false;
                            }
                            else if (((_automation.TestMode == TestModes.AssessmentStatic) || (_automation.TestMode == TestModes.SelfPaceStatic)))
                            {
                                _logger.Info("  ############  Trying to select 2nd incorrect Target  ###########");
                                _correctAnswerExpected = false;
                                ClickAndDragTarget(test_itemSprites[_currentIncorrectTarget].TargetGraphic, test_correctHotspot.HotspotGraphic);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /***********************  FORCE CORRECT BLOCK  ***********************/
        [State(5)]
        public override void ForceCorrectItem_State()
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
                    base.ForceCorrectItem_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Only the button is released here. _automation.State is reset by
                            // SetIncorrectDropLocation at interaction 4, before the next drag
                            // starts.
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);

                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestion));
                                _passed = false;
                            }

                            break;
                        }

                    case 04:
                        {
                            // Picks a distractor hotspot other than the last one used. At
                            // interaction 5 the correct item is dragged onto it, and another
                            // wrong-place outcome is expected.
                            SetIncorrectDropLocation();
                            break;
                        }

                    case 05:
                        {
                            _correctAnswerExpected = false;
                            ClickAndDragTarget(test_correctItem.TargetGraphic, test_distractorHotspots[_currentIncorrectHotSpot].HotspotGraphic);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(6)]
        public override void FirstTryWrongPlace_State()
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
                    base.FirstTryWrongPlace_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

							if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestion));
                                _passed = false;
                            }

                            break;
                        }

                    case 05:
                        {
                            // Same pattern one interaction later: a new distractor hotspot is
                            // chosen at 5, and the correct item is dropped there at 6.
                            SetIncorrectDropLocation();
                            break;
                        }

                    case 06:
                        {
                            _correctAnswerExpected = false;
                            ClickAndDragTarget(test_correctItem.TargetGraphic, test_distractorHotspots[_currentIncorrectHotSpot].HotspotGraphic);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(7)]
        public override void ForceCorrectLocation_State()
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
                    base.ForceCorrectLocation_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", test_currQuestion));
                                _passed = false;
                            }

                            break;
                        }

                    case 03:
                        {
                            // After the forced location, the correct item goes to the correct
                            // hotspot, and Correct_State is expected next.
                            _correctAnswerExpected = true;
                            ClickAndDragTarget(test_correctItem.TargetGraphic, test_correctHotspot.HotspotGraphic);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(8)]
        public override void Correct_State()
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
                    base.Correct_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            // Cleared so that the next question's SetIncorrectDropLocation takes
                            // the first hotspot in its range instead of skipping one.
                            _currentIncorrectHotSpot = -1;
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Entering Correct_State while a wrong answer was expected fails the
                            // test. The flag is not reset here; the next drag sets it again.
                            if (_correctAnswerExpected == false)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Wrong answer was expected for Question #({0})", test_currQuestion));
                                _passed = false;
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /*******************************************/
        [State(9)]
        public override void End_State()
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
                    base.End_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 00:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }

                    case 03:
                        {
                            // The first pass at interaction 3 combines _passed with the
                            // framework's end-of-flow check and posts the result. Later passes
                            // only hand control back through AutomationLetsGo and return.
                            if (_posted == false)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: (" + _passed + "),  TestMode: (" + _automation.TestMode.ToString() + "),  Dataset: (" + DataSet + ")");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                                return;
                            }

                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        //******************************  STATE FUNCTION OVERRIDE END  ***************************//


        private bool SetIncorrectTarget()
        {
            //Want one that is not correct AND is still enabled...
            for (int i = 0; i < test_itemSprites.Count; ++i)
            {
                // Scans items in list order and takes the first that is neither the correct item
                // nor disabled. With items A (correct), B (disabled) and C, index 2 is stored and
                // true is returned. If none qualifies, it returns false and keeps the previous
                // index.
                if ((test_itemSprites[i] == test_correctItem) || (test_itemSprites[i].IsDisabled == true))
                    continue;
                _currentIncorrectTarget = i;
                _logger.Info(String.Format("@@@@@@@  RETURN ({0}) @@@@@@@", i));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Chooses the distractor hotspot for the next wrong drop. It also resets the drag step
        /// counter, so a new ClickAndDragTarget begins with a press.
        /// </summary>
        private void SetIncorrectDropLocation()
        {
            //Choose an incorrect drop location...
            _automation.State = 0;

            // The starting index depends on the question: questions 1 and 3 start at 0, and 2 and
            // 4 start at 2. Question 4 starts at 4 when there are more than four distractors, and
            // any other question starts at 0.
            int index = 0;
            if ((test_currQuestion == 1) || (test_currQuestion == 3))
                index = 0;
            else if ((test_currQuestion == 2) || (test_currQuestion == 4))
                index = 2;
            if ((test_distractorHotspots.Count > 4) && (test_currQuestion == 4))
                index = 4;

            // The first index in range that differs from the current hotspot wins. For question 2
            // with five distractors and current hotspot 2, the loop skips 2 and picks 3; with
            // current -1 it picks 2. If the start index is not below the count, the loop does not
            // run and the current hotspot is kept.
            for (int i = index; i < test_distractorHotspots.Count; ++i)
            {
                if (_currentIncorrectHotSpot == i)
                    continue;
                _currentIncorrectHotSpot = i;
                _logger.Info(String.Format("@@@@@@@  USING HOTSPOT ({0}), FOR CURRENT QUESTION ({1}) @@@@@@@", i, test_currQuestion));
                break;
            }
        }


        /***********************  START UTILITY FUNCTIONS  ***********************/
        private bool ClickAndDragTarget(IGraphic Target, IGraphic DropLocation)
        {
            // A two-step drag, driven by _automation.State and advanced by repeated calls. Step 0
            // presses on the target and computes the drop point; step 1 moves the pointer and
            // releases. It returns true only on the call that releases the button, and false for
            // any other step value.
            switch (_automation.State)
            {
                case 00:
                    {
                        _startingPoint = _automation.Controller.ClickOnSprite(Target, true);
                        _endingPoint = DropLocation.Location;
                        // Location is treated as the corner, so adding half the size gives the
                        // centre: a hotspot at (100, 200) sized 40 by 60 gives (120, 230).
                        _endingPoint.X += DropLocation.Width * 0.5;
                        _endingPoint.Y += DropLocation.Height * 0.5;
                        _automation.State++;
                        break;
                    }

                case 01:
                    {
                        float seconds = 5.0f;
                        // While the click is not being processed, nothing happens and false is
                        // returned. WalkToPoint is given 5 seconds and reports true once the
                        // pointer reaches the end point; the button is then released and the
                        // counter reset for the next drag.
                        if (_automation.Controller.IsProcessingClick == true)
                        {
                            if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, seconds, true))
                            {
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
                                _automation.State = 0;
                                return true;
                            }
                        }
                        break;
                    }
            }
            return false;
        }
        /***********************  END UTILITY FUNCTIONS  ***********************/

        private void SetFlow()
        {
            // Each entry is a state name followed by interaction 0, matching the VerifyFlow calls
            // made at interaction 0. The five states every mode visits are added first.
            _automation.Flow.Add(String.Format("{0}.0", SplashScreen.ToString()));
            _automation.Flow.Add(String.Format("{0}.0", Intro.ToString()));
            _automation.Flow.Add(String.Format("{0}.0", Question.ToString()));
            _automation.Flow.Add(String.Format("{0}.0", Correct.ToString()));
            _automation.Flow.Add(String.Format("{0}.0", EndOfActivity.ToString()));

            // Static modes also visit the four wrong-answer and force-correct states, so only
            // those runs add them to the expected flow.
            if ((_automation.TestMode == TestModes.AssessmentStatic)
               || (_automation.TestMode == TestModes.SelfPaceStatic))
            {
                _automation.Flow.Add(String.Format("{0}.0", FirstTryWrongItem.ToString()));
                _automation.Flow.Add(String.Format("{0}.0", ForceCorrectItem.ToString()));
                _automation.Flow.Add(String.Format("{0}.0", FirstTryWrongPlace.ToString()));
                _automation.Flow.Add(String.Format("{0}.0", ForceCorrectPlace.ToString()));
            }
        }
	}
}
