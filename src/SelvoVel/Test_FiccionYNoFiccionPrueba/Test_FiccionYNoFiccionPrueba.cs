/*
 * Runs the fiction and non-fiction sorting activity under automation. Each state method first runs
 * the product's own state through base, then acts on the interaction number it read before that
 * call: it checks the voice flow and performs the scripted drags. The constructor seeds the
 * automation Flow with one false entry per state the run must reach, and Play_State adds the
 * wrong-answer entry only when a mode plans a wrong drop. _correctAnswerExpected and _endingPoint
 * are shared by Play_State, Wrong_State and Correct_State, so a planned wrong drop is followed by
 * a corrective drag, and only an expected correct arrival moves _currentAnswerIndex on to the next
 * label. End_State settles the whole flow and posts the verdict once.
 */
using System;
using System.Collections.Generic;  // Used to handle flow sart and final ending check. (Flow c/u/results)
using SelvoVel;
using SelvoVel.FiccionYNoFiccionPrueba;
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

namespace SelvoVel.Test_FiccionYNoFiccionPrueba
{
    [AutomationActivityTestAttribute()]
    [AutomationMode(TestModes.NonRandom, Language.Espanol)]     // These are to pick only one Activity for each language
    [AutomationMode(TestModes.Random, Language.Espanol)]        // The purpose is to limit the number of runs per Automation category
    [AutomationMode(TestModes.NonRandomDistractors, 1)]
    [AutomationMode(TestModes.RandomDistractors, 1)]
    public class Test_FiccionYNoFiccionPrueba : FiccionYNoFiccionPrueba.FiccionYNoFiccionPrueba
    {
        /// <summary>
        /// Automation service supplied by the caller; flow bookkeeping, pointer control, the pass
        /// and end flags, and the step counter used by DragAnswer all live on it.
        /// </summary>
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Current pointer position during a drag; set by the press in DragAnswer and moved in
        /// place by WalkToPoint through ref on each later step.
        /// </summary>
        Point _startingPoint;
        /// <summary>
        /// Drop target for the current label, the centre of one of the two title sprites; written
        /// by Play_State and Wrong_State and read by DragAnswer, so it carries over from a planned
        /// wrong drop to the corrective one.
        /// </summary>
        Point _endingPoint;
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
        /// Guards End_State so the final result is posted only on the first pass through the
        /// scoring interaction.
        /// </summary>
        bool _posted = false;
        /// <summary>
        /// Running verdict of this script's own checks; cleared when a state is reached against
        /// expectation and finally handed to VerifyFlowAtEnd.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// What the next drop should produce: true means Correct_State is expected, false means
        /// Wrong_State; checked on arrival at either state.
        /// </summary>
        bool _correctAnswerExpected = true;

        // Debug variable - do not delete
        Dictionary<string, object> listScriptString = null;

        // TEST CONSTRUCTOR
        public Test_FiccionYNoFiccionPrueba(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Setup runs before SetFlow below, which writes into _automation.Flow.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;   // Needed to initialize the detectors

            // Capture start time to measure Flow check execution time
            _dateTime = dateTime;
            _startTime = _dateTime.Now;

            // Seeds Flow with false entries keyed "1.0", "2.0", "4.0" and "5.0", one for
            // interaction 0 of each state the run must reach; "3.0" is left out because
            // Wrong_State is visited only when a mode plans a wrong drop, and Play_State adds it
            // then.
            SetFlow();
        }

        /// <summary>
        /// Scripted State 1: Intro State.
        /// State Count :1/5
        /// Interaction Count :1/1
        /// Interaction 0:    1/1 - Voice API
        /// </summary>
        [State(1)]
        public void Intro_State()
        {
            // When the automation reports the activity should end, control goes to LetsGo and
            // neither the product state nor the script runs on this pass.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base call so the switch acts on the interaction this
                    // pass started in, even if the product state moves StateManager.Interaction
                    // on.
                    _currentInteraction = StateManager.Interaction;

                    // A product exception is logged and fails the test with EndTest set, but the
                    // script switch below still runs for this pass.
                    try
                    {
                        base.Intro_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    // Only interaction 0 has script here; other interactions run the product state
                    // alone.
                    switch (_currentInteraction)
                    {
                        // Script for in Intro_State()
                        case 0:
                            // Called with the state and interaction 0, matching the "{state}.0"
                            // keys seeded by SetFlow.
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
                    // Catches failures in the script itself, including the debug step and
                    // VerifyFlow; it also logs the automation step counter and ends the test as
                    // failed.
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
        /// Scripted State 2: Play_State.
        /// </summary>
        [State(2)]
        public void Play_State()
        {
            // Same end guard and two-level error handling as Intro_State; only the switch differs.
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
                        base.Play_State();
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
                        case 0: // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 1 chooses a drop target for the label at _currentAnswerIndex
                        // and drives the drag toward it.
                        case 1:
                            // Correct to drag option is either to the Fiction sprite or Non-Fiction sprite
                            if (!test_labels[_currentAnswerIndex].OnCart)
                            {
                                // Non-random modes, or a scripted answer of true for this label
                                // index, drop the label on its matching title and expect
                                // Correct_State.
                                if (_automation.TestMode == TestModes.NonRandom 
                                    || _automation.TestMode == TestModes.NonRandomDistractors
                                    // Added for Random exception when generating expected results based on what will ultimately happen
                                    || (_automation.TestMode == TestModes.ScriptedAnswers && _automation.GetAnswer(_currentAnswerIndex.ToString()) == true)
                                    )
                                {
                                    if (test_labels[_currentAnswerIndex].IsFiction == true)
                                    {
                                        // Centre of the title sprite: for Location (100, 50),
                                        // Width 200 and Height 80 the drop point becomes (200,
                                        // 90).
                                        _endingPoint = test_fictionTitle.Location;
                                        _endingPoint.X += test_fictionTitle.Width * 0.5;
                                        _endingPoint.Y += test_fictionTitle.Height * 0.5;
                                    }
                                    else
                                    {
                                        _endingPoint = test_nonfictionTitle.Location;
                                        _endingPoint.X += test_nonfictionTitle.Width * 0.5;
                                        _endingPoint.Y += test_nonfictionTitle.Height * 0.5;
                                    }
                                    _correctAnswerExpected = true;
                                }
                                else if (_automation.TestMode == TestModes.Random 
                                    || _automation.TestMode == TestModes.RandomDistractors
                                    // Added for Random exception when generating expected results based on what will ultimately happen
                                    || (_automation.TestMode == TestModes.ScriptedAnswers && _automation.GetAnswer(_currentAnswerIndex.ToString()) == false)
                                    )
                                {
                                    // Random modes, or a scripted answer of false, drop on the
                                    // opposite title so that the product's wrong-answer path is
                                    // exercised.
                                    if (test_labels[_currentAnswerIndex].IsFiction == true)
                                    {
                                        _endingPoint = test_nonfictionTitle.Location;
                                        _endingPoint.X += test_nonfictionTitle.Width * 0.5;
                                        _endingPoint.Y += test_nonfictionTitle.Height * 0.5;
                                    }
                                    else
                                    {
                                        _endingPoint = test_fictionTitle.Location;
                                        _endingPoint.X += test_fictionTitle.Width * 0.5;
                                        _endingPoint.Y += test_fictionTitle.Height * 0.5;
                                    }

                                    // Creating WRONG Expectancy flow entry
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                        _automation.Flow.Add(string.Format("{0}.0", 3), false); // Voice set to false
                                    // Wrong_State is now expected; its interaction 0 flips this
                                    // back to true and moves _endingPoint to the matching title.
                                    // The ContainsKey guard above adds "3.0" only once, however
                                    // many labels take this path.
                                    _correctAnswerExpected = false;
                                }
                            }
                            // Runs even when the label is already on the cart, in which case
                            // _endingPoint keeps its value from the previous pass. DragAnswer
                            // writes the target back into the same field, so each call continues
                            // the same drag until it returns true.
                            DragAnswer(test_labels[_currentAnswerIndex].LabelSprite, _endingPoint);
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
        /// Scripted State 3: Wrong_State.
        /// </summary>
        [State(3)]
        public void Wrong_State()
        {
            // Same structure as Play_State, reached after a drop that the product judged wrong.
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
                        base.Wrong_State();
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
                        case 0: // Voice API
                            // If Correct_State was expected, arriving here fails the script
                            // verdict. Otherwise this is the planned wrong drop, and the target is
                            // switched to the matching title for the retry.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // To catch if wrong answer is false but still comes to Wrong_State
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Label #({0})", _currentAnswerIndex));
                                _passed = false;
                            }
                            // Setting the opposite endpoint due to this being a correct answer scenario
                            else
                            {
                                // Resets the expectation so the corrective drop must land in
                                // Correct_State, where _currentAnswerIndex then advances.
                                _correctAnswerExpected = true;

                                // Correct to drag option is either to the Fiction sprite or Non-Fiction sprite
                                if (test_labels[_currentAnswerIndex].IsFiction == true)
                                {
                                    _endingPoint = test_fictionTitle.Location;
                                    _endingPoint.X += test_fictionTitle.Width * 0.5;
                                    _endingPoint.Y += test_fictionTitle.Height * 0.5;
                                }
                                else
                                {
                                    _endingPoint = test_nonfictionTitle.Location;
                                    _endingPoint.X += test_nonfictionTitle.Width * 0.5;
                                    _endingPoint.Y += test_nonfictionTitle.Height * 0.5;
                                }
                            }
                            break;
                        // Interaction 5 drags the same label again toward the point set above; the
                        // wrong drop did not advance _currentAnswerIndex.
                        case 5:
                            DragAnswer(test_labels[_currentAnswerIndex].LabelSprite, _endingPoint);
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
        /// Scripted State 4: Correct_State.
        /// </summary>
        [State(4)]
        public void Correct_State()
        {
            // Reached after a drop that the product judged correct; this is the only place
            // _currentAnswerIndex advances.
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
                        base.Correct_State();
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
                            // An expected correct arrival moves on to the next label. An
                            // unexpected arrival fails the verdict and keeps the index, so later
                            // drags reuse the same label.
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for Label #({0})", _currentAnswerIndex));
                                _passed = false;
                            }
                            else
                                _currentAnswerIndex++;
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
        /// Scripted State 5: End_State.
        /// </summary>
        [State(5)]
        public void End_State()
        {
            // Final state: interaction 0 checks the voice step and interaction 2 settles and posts
            // the result.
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
                        base.End_State();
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
                        case 0:    // Voice API
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Script for "Puntos=Scoring"
                        case 2:
                            // Post Result once
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd takes the script's own verdict and returns the
                                // final one posted below; the test mode and DataSet are logged
                                // with it.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed +
                                    " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // Later passes through interaction 2 only let the automation
                                // advance the activity, since the result has already been posted.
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
        /// This method is used to drag the answer to the given location.
        /// </summary>
        /// <param name="answerToDrag"></param>
        /// <param name="EndPoint"></param>
        /// <returns></returns>
        private bool DragAnswer(IButtonSprite answerToDrag, Point EndPoint)
        {
            // Two-step drag driven by _automation.State: step 0 presses on the sprite and records
            // where the press landed, and step 1 walks the pointer toward the target and releases
            // on arrival. The counter lives on the automation, so it has to be back at 0 before
            // another click helper starts.
            switch (_automation.State)
            {
                case 0:
                    _endingPoint = EndPoint;
                    _startingPoint = _automation.Controller.ClickOnSprite(answerToDrag, true);
                    _automation.State += 1;
                    break;
                case 1:
                    // Walking happens only while the controller reports the press is still being
                    // processed; otherwise the call returns false and stays at step 1.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        const float speed = 5f;
                        // WalkToPoint updates _startingPoint in place and reports true once the
                        // target is reached; only then is the button released and the counter
                        // reset to 0 for the next drag.
                        if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed, true))
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _automation.State = 0;
                            return true;
                        }
                    }
                    break;
            }
            // False means the drag is still under way or waiting on the press.
            return false;
        }

        /// <summary>
        /// Creating Activity Flow for Scripting improvement post-start and post-end.
        /// </summary>
        private void SetFlow()
        {
            // -- Flow check for interaction 0 in Intro_State (1)
            _automation.Flow.Add(string.Format("{0}.0", 1), false); // Voice set to false
            
            // -- Flow check for interaction 0 in Play_State (2)
            _automation.Flow.Add(string.Format("{0}.0", 2), false); // Voice set to false
            
            // -- Flow check for interaction 0 in Correct_State (4)
            _automation.Flow.Add(string.Format("{0}.0", 4), false); // Voice set to false
            
            // -- Flow check for interaction 0 in End_State (5)
            _automation.Flow.Add(string.Format("{0}.0", 5), false); // Voice set to false
        }

        #endregion
    }
}
