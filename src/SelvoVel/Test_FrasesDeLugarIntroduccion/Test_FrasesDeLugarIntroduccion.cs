using System;
using System.Collections.Generic;  // Used to handle flow sart and final ending check. (Flow c/u/results)
using SelvoVel;
using SelvoVel.FrasesDeLugarIntroduccion;
using Lanvania.Automation;
using System.Diagnostics;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;

namespace SelvoVel.Test_FrasesDeLugarIntroduccion
{
    /// <summary>
    /// Test harness over the crayon activity: each state runs the product logic, then clicks a
    /// crayon according to the test mode. The click after a wrong choice is switched to the correct
    /// crayon.
    /// </summary>
    [AutomationActivityTestAttribute()]
    [AutomationMode(TestModes.RandomDistractors, 1)]
    [AutomationMode(TestModes.NonRandomDistractors, 1)]
    [AutomationMode(TestModes.NonRandom, Language.Espanol)]     // These are to pick only one Activity for each language
    [AutomationMode(TestModes.Random, Language.Espanol)]        // The purpose is to limit the number of runs per Automation category
    public class Test_FrasesDeLugarIntroduccion : FrasesDeLugarIntroduccion.FrasesDeLugarIntroduccion
    {
        readonly IAutomation _automation;
        readonly ILogger _logger;
        readonly IAutomationDetector _automationDetector;
        DateTime _startTime;
        readonly IDateTime _dateTime;

        /// <summary>
        /// This is to capture the actual interaction score since the StateManager was
        /// incremented outside the State Block to avoid Infinite Loops due to Sprite Verification 
        /// failures (Item "FW_1.2.0 Automation - Add Try Catch in the Framework State Logic to handle application level returned behavior")
        /// </summary>
        int _currentInteraction = -1;

        /// <summary>
        /// Used to create the Expected Results for helping test the right behavior of the product
        /// </summary>
        int _currentAnswerIndex = 0;

        /// <summary>
        /// Used to create Incorrect attempt belief in order to change to the right 
        /// crayon after pre-selected (NonDistractors) amount of incorrect attempts
        /// </summary>
        int _incorrectAttemptCount = 0;

        /// <summary>
        /// Used for ClickCrayon() method when selecting a wrong distractor 
        /// im the normal instance this defauls to 0... unless all the distractors are
        /// disabled and the first one is to be selected
        /// </summary>
        int _distractorSelectionIndex = 0;

        /// <summary>
        /// Guards ActivityEnd_State so the final result is posted only once.
        /// </summary>
        bool _posted = false;
        bool _passed = true;
        bool _correctAnswerExpected = true;

        // Debug variable - do not delete
        Dictionary<string, object> listScriptString = null;

        // TEST CONSTRUCTOR
        public Test_FrasesDeLugarIntroduccion(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Runs before SetFlow, which writes into _automation.Flow.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;   // Needed to initialize the detectors

            // Capture start time to measure Flow check execution time
            _dateTime = dateTime;
            _startTime = _dateTime.Now;

            // Registers the expected voice checkpoints before any state runs.
            SetFlow();
        }

        /// <summary>
        /// Scripted State 1: ActivityStart_State.
        /// State Count :1/6
        /// Interaction Count :1/1
        /// Interaction 0:    1/1 - Voice API
        /// </summary>
        [State(1)]
        public void ActivityStart_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.ActivityStart_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // Script for in ActivityStart_State()
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // The script is copied only outside sequence runs. It is kept for
                            // debugging and drives no logic here.
                            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            {
                                // @@@@ DEBUG @@@@ - START  >>> Developer Log
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                                listScriptString = _automation.Script;
                                // @@@@ DEBUG @@@@ - END <<<<<<
                            }
                            else
                            {
                                // @@@@ DEBUG @@@@ - START  >>> Developer Log
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                                // @@@@ DEBUG @@@@ - END <<<<<<
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        #region SCRIPTED GAME LOGIC
        /// <summary>
        /// Scripted State 2: StartCrayon_State.
        /// </summary>
        [State(2)]
        public void StartCrayon_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.StartCrayon_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // Script for in StartCrayon_State() - trigger then timer
                        case 0: // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Interaction 5 is where the crayon is clicked. ClickCrayon needs two
                        // ticks (press, then release), so this case runs again while
                        // _automation.State is 1.
                        case 5:
                            // Normal 3 Crayons Instance - Correct and Incorrect crayon Click
                            if (_automation.TestMode == TestModes.NonRandom 
                                || _automation.TestMode == TestModes.NonRandomDistractors
                                // Added for Random exception when generating expected results based on what will ultimately happen
                                || (_automation.TestMode == TestModes.ScriptedAnswers && _automation.GetAnswer(_currentAnswerIndex.ToString()) == true)
                                )
                            {
                                // In this file _currentAnswerIndex is a crayon index, not a label
                                // counter. Here it is the product's correct crayon.
                                _currentAnswerIndex = base.test_crayonToSelectIndex; // correct answer

                                _correctAnswerExpected = true; // Expecting of teh Correct_State()
                            }
                            // Normal 3 Crayons Instance - Correct and Incorrect crayon Click
                            else if (_automation.TestMode == TestModes.Random 
                                || _automation.TestMode == TestModes.RandomDistractors
                                // Added for Random exception when generating expected results based on what will ultimately happen
                                || (_automation.TestMode == TestModes.ScriptedAnswers && _automation.GetAnswer(_currentAnswerIndex.ToString()) == false)
                                )
                            {
                                // Setting state to wrong answer - for 2-4
                                if (base.test_crayonToSelectIndex == 0)
                                    _currentAnswerIndex = 1; // wrong answer
                                else if (base.test_crayonToSelectIndex == 1)
                                    _currentAnswerIndex = 2; // wrong answer
                                else if (base.test_crayonToSelectIndex == 2)
                                    _currentAnswerIndex = 3; // wrong answer

                                // Creating WRONG Expectancy flow entry
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                    _automation.Flow.Add(string.Format("{0}.0", 3), false); // Voice set to false
                                _correctAnswerExpected = false; // Expecting of teh Incorrect_State()
                            }

                            // test_crayons is indexed directly whenever the correct answer is
                            // expected, or the correct index is below 3. The distractor list is
                            // used only for a wrong answer when the correct crayon index is 3 or
                            // above.
                            if (_correctAnswerExpected || (!_correctAnswerExpected && base.test_crayonToSelectIndex < 3))
                                ClickCrayon(test_crayons[_currentAnswerIndex]);
                            else
                            {
                                // Chooses the first enabled distractor. If none is enabled,
                                // _distractorSelectionIndex keeps its previous value, which starts
                                // at 0.
                                for (int i = 0; i < test_distractors.Count; i++)
                                {
                                    if (test_distractors[i].IsEnabled == true)
                                    {
                                        _distractorSelectionIndex = i;
                                        break;
                                    }
                                }
                                ClickCrayon(test_distractors[_distractorSelectionIndex]);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        /// <summary>
        /// Scripted State 3: IncorrectCrayonSelected_State.
        /// </summary>
        [State(3)]
        public void IncorrectCrayonSelected_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.IncorrectCrayonSelected_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // In Incorrect State (0) Interaction
                        case 0: // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // To catch if wrong answer is false but still comes to Wrong_State
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Crayon #({0})", _currentAnswerIndex));
                                _passed = false;
                            }
                            // Setting Correct Answer as Selection - going back to RIGHT enum state
                            else
                            {
                                // The first expected wrong result raises the count from 0 to 1 and
                                // keeps clicking wrong. On the second, the count is already 1, so
                                // the script switches to the correct crayon. That gives two wrong
                                // attempts per prompt.
                                if (_incorrectAttemptCount == 1)
                                {
                                    _correctAnswerExpected = true;
                                    _currentAnswerIndex = base.test_crayonToSelectIndex;
                                }
                                else
                                    _incorrectAttemptCount++;   
                            }
                            break;

                        // Interaction 3 is the retry click, aimed at the crayon chosen at
                        // interaction 0. This reuses the distractor index found in
                        // StartCrayon_State.
                        case 3:
                            if (_correctAnswerExpected || (!_correctAnswerExpected && base.test_crayonToSelectIndex < 3)) 
                                ClickCrayon(test_crayons[_currentAnswerIndex]); 
                            else
                                ClickCrayon(test_distractors[_distractorSelectionIndex]);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Scripted State 4: CorrectCrayonSelected_State.
        /// </summary>
        [State(4)]
        public void CorrectCrayonSelected_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.CorrectCrayonSelected_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // In Correct State (0) Interaction
                        case 0:  // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // To catch if wrong answer is false but still comes to Correct_Answer
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for Crayon #({0})", _currentAnswerIndex));
                                _passed = false;
                            }
                            // The count is reset even after a mismatch, so each prompt starts its
                            // wrong-attempt sequence from zero.
                            _incorrectAttemptCount = 0; // Resetting the Incorrect answer count
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Scripted State 5: PrepositionalZoom_State.
        /// </summary>
        [State(5)]
        public void PrepositionalZoom_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.PrepositionalZoom_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:  // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Scripted State 6: ActivityEnd_State.
        /// </summary>
        [State(6)]
        public void ActivityEnd_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is captured before the base call, which may advance it.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.ActivityEnd_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        // In ActivityEnd_State (0) Interaction
                        case 0:     // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // In ActivityEnd_State (3) Interactions - Wrap Up Screen
                        case 3: // Scoring
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: (" + _passed +
                                    "),  TestMode: (" + _automation.TestMode.ToString() + "),  Dataset: (" + DataSet + ")", false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        #endregion

        #region HELPER METHODS
        /// <summary>
        /// A two-tick click: the press happens on one call and the release on the next, using the
        /// shared _automation.State. It returns true only on the release tick.
        /// </summary>
        private bool ClickCrayon(IGraphic crayonToClick)
        {
            switch (_automation.State)
            {
                case 0:
                    _automation.Controller.ClickOnSprite(crayonToClick, true);
                    _automation.State += 1;
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton();
                    _automation.State = 0;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creating Activity Flow for Scripting improvement post-start and post-end.
        /// </summary>
        private void SetFlow()
        {
            // -- Flow check for interaction 0 in ActivityStart_State (1)
            _automation.Flow.Add(string.Format("{0}.0", 1), false); // Voice set to false

            // -- Flow check for interaction 0 in StartCrayon_State (2)
            _automation.Flow.Add(string.Format("{0}.0", 2), false); // Voice set to false

            // -- Flow check for interaction 0 in CorrectCrayonSelected_State (4)
            _automation.Flow.Add(string.Format("{0}.0", 4), false); // Voice set to false

            // -- Flow check for interaction 0 in PrepositionalZoom_State (5)
            _automation.Flow.Add(string.Format("{0}.0", 5), false); // Voice set to false

            // -- Flow check for interaction 0 in ActivityEnd_State (6)
            _automation.Flow.Add(string.Format("{0}.0", 6), false); // Voice set to false
        }

        #endregion
    }
}
