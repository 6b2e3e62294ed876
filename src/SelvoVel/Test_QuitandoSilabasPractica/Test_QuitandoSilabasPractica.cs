/*
 * Drives the syllable-removal practice activity through an automated test by overriding each state
 * handler. Each override first asks the automation harness whether to end, and otherwise records
 * the interaction. It then runs the base handler inside a try/catch that posts a failed result on
 * a product exception, and checks the expected flow at interaction 0. The constructor registers
 * the sequence of states the run must pass through. During interaction 1 of WaitForUser, a step
 * machine held in _automation.State clicks the on-screen controls and records whether a correct or
 * incorrect outcome should follow. The outcome states compare that expectation against where the
 * product went, and EndActivity posts the combined result once.
 */
using System;
using System.Linq;
using UnityEngine;
using SelvoVel.QuitandoSilabasPractica;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Primitives;
using ValneRex.Factory;
using ValneRex.Framework;
using Lanvania.Automation;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_QuitandoSilabasPractica
{
    /// <summary>
    /// Registers the class as an activity test for the automation framework and lists the test
    /// modes it runs in; the meaning of the remaining attribute arguments is defined by that
    /// framework.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.ALL, 1, false)]
    [AutomationMode(TestModes.NEW_USER, Common.Language.SPANISH, true)]
    [AutomationMode(TestModes.RETURNING_NOWORDS_USER, Common.Language.SPANISH, true)]
    public class Test_QuitandoSilabasPractica : QuitandoSilabasPractica.QuitandoSilabasPractica
    {
        /// <summary>
        /// Steps of the click sequence run during WaitForUser interaction 1, stored as plain ints
        /// in _automation.State and advanced with ++, so the numeric order of these members is the
        /// order they run in.
        /// </summary>
        private enum AutomationSteps
        {
            CLICK_STARS = 0,
            CLICK_ANSWER_CHOICES = 1,
            PICK_ANSWER = 2,
            CLICK_DONE = 3
        }

        /// <summary>
        /// Harness that supplies the expected-flow list, the click controller, the test mode and
        /// the current step value, and that receives the final result.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Set once the final result has been posted from EndActivity interaction 2, so later
        /// visits hand control back instead of posting again.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Written in PICK_ANSWER and read in CLICK_DONE and by the Correct and Incorrect handlers
        /// to judge whether the product reached the right outcome state; starts true so a first
        /// Correct state with no pick is not flagged.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Holds -1 until the first handler runs, then the interaction each handler was entered
        /// with.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into test_stars for the CLICK_STARS step; wraps to 0 after the last star so the
        /// next question starts from the first one.
        /// </summary>
        private int _currentStar = 0;
        /// <summary>
        /// Serves two roles: the sweep index in CLICK_ANSWER_CHOICES, then the index of the choice
        /// clicked in PICK_ANSWER, where its value also decides whether a correct answer is
        /// expected.
        /// </summary>
        private int _currentAnswerChoice = 0;
        /// <summary>
        /// Cleared by any outcome state that disagrees with _correctAnswerExpected, and fed into
        /// VerifyFlowAtEnd at the end, so a single mismatch fails the whole run.
        /// </summary>
        private bool _passed = true;

        public Test_QuitandoSilabasPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IRandomFactory randomFactory)
            : base(dependencies, randomFactory)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            // Attaches this activity to the harness before any state runs, and starts the click
            // step machine at CLICK_STARS.
            _automation.SetupAutomation(this, true);
            _automation.State = (int)AutomationSteps.CLICK_STARS;

            // Expected flow entries take the form "state.interaction". All of them use interaction
            // 0, which matches the VerifyFlow calls made only in each handler's interaction 0
            // case.
            _automation.Flow.Add((int)ActivitySetup + ".0");
            // The demo state is only expected for data set 1, so other data sets must not pass
            // through Demo.
            if (DataSet == 1)
                _automation.Flow.Add((int)Demo + ".0");
            _automation.Flow.Add((int)SetupQuestion + ".0");
            _automation.Flow.Add((int)Question + ".0");
            _automation.Flow.Add((int)WaitForUser + ".0");
            _automation.Flow.Add((int)Correct + ".0");

            // In new-user mode every pick is the expected-correct choice, so the two incorrect
            // states are expected only in the other modes.
            if (_automation.TestMode != TestModes.NEW_USER)
            {
                _automation.Flow.Add((int)FirstIncorrect + ".0");
                _automation.Flow.Add((int)SecondIncorrect + ".0");
            }

            _automation.Flow.Add((int)DisplayNewWord + ".0");
            _automation.Flow.Add((int)EndActivity + ".0");
        }

        /// <summary>
        /// Hides the base handler with new, and the State attribute binds it to ActivitySetup. The
        /// same wrapper pattern is repeated in every state handler below.
        /// </summary>
        [State(ActivitySetup)]
        public new void ActivitySetup_State()
        {
            // When the harness says the activity should end, the base handler and all checks are
            // skipped and LetsGo moves the activity on.
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base handler runs, so the switch below acts on the
                    // interaction this call was entered with even if the base handler changes
                    // StateManager.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // Product failures are caught separately from script failures. This catch
                        // logs and posts a failed result but does not return, so flow verification
                        // still runs for this call.
                        base.ActivitySetup_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    // Only interaction 0 is checked, because the constructor registered only ".0"
                    // entries.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the test's own code is reported as a script error, with the
                    // automation step as the fourth format argument, and the handler returns after
                    // posting a failed result.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same wrapper applied to the demo state, which the constructor expects only when
        /// DataSet is 1.
        /// </summary>
        [State(Demo)]
        public new void Demo_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Demo_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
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
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }

        /// <summary>
        /// The same wrapper for SetupQuestion; its interaction 0 entry is checked on every question
        /// because the flow check is per visit.
        /// </summary>
        [State(SetupQuestion)]
        public new void SetupQuestion_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.SetupQuestion_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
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
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same wrapper for Question, with only the interaction 0 flow check.
        /// </summary>
        [State(Question)]
        public new void Question_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Question_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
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
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// Besides the usual wrapper, interaction 1 of this state is where the test acts as the
        /// user. The step machine makes one click per call, so reaching the answer takes several
        /// calls.
        /// </summary>
        [State(WaitForUser)]
        public new void WaitForUser_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.WaitForUser_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1:
                            // If the previous click is still being processed, this call only
                            // releases mouse button 0 and returns without advancing any step, so
                            // the next call resumes from the same step.
                            if(_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                                return;
                            } 

                            switch (_automation.State)
                            {
                                // pick answer stars
                                case (int)AutomationSteps.CLICK_STARS:
                                    // Clicks the star at the current index, then increments it.
                                    // For example, with 3 stars, three calls click stars 0, 1 and
                                    // 2, and the third call wraps the index and advances to
                                    // CLICK_ANSWER_CHOICES.
                                    _automation.Controller.ClickOnSprite(test_stars[_currentStar++].Graphic);
                                    if(_currentStar == test_stars.Count) 
                                    {
                                        _currentStar = 0;
                                        _automation.State++;
                                    }
                                    break;

                                // pick each answer choice one at a time 
                                case (int)AutomationSteps.CLICK_ANSWER_CHOICES:
                                    // Clicks each answer choice in turn, one per call, in the same
                                    // way as the stars. After the last one the index is back at 0
                                    // and the step moves to PICK_ANSWER.
                                    _automation.Controller.ClickOnSprite(test_answerChoices[_currentAnswerChoice++].Button);
                                    if(_currentAnswerChoice == test_answerChoices.Count) 
                                    {
                                        _currentAnswerChoice = 0;
                                        _automation.State++;
                                    }
                                    break;

                                // mark if we expect correct or incorrect, then click next answer choice
                                case (int)AutomationSteps.PICK_ANSWER:
                                    // Choice 0 is treated as the answer expected to be correct. In
                                    // new-user mode it is always picked. In the other modes,
                                    // starting from index 0, successive passes pick choice 1, then
                                    // choice 2, both expected incorrect. The pass after that finds
                                    // index 2, resets it to 0 and expects correct, matching the
                                    // FirstIncorrect, SecondIncorrect and Correct entries in the
                                    // flow.
                                    if(_automation.TestMode == TestModes.NEW_USER || ((_automation.TestMode == TestModes.RETURNING_NOWORDS_USER || _automation.TestMode == TestModes.ALL) && _currentAnswerChoice == 2))
                                    {
                                        _currentAnswerChoice = 0;
                                        _correctAnswerExpected = true;
                                    }
                                    else 
                                    {
                                        _currentAnswerChoice++;
                                        _correctAnswerExpected = false;
                                    }
                                    // The pick is clicked before the step moves to CLICK_DONE, so
                                    // the choice is selected when Done is pressed on the next
                                    // call.
                                    _automation.Controller.ClickOnSprite(test_answerChoices[_currentAnswerChoice].Button);
                                    _automation.State++;
                                    break;
                                
                                // click Done button
                                case (int)AutomationSteps.CLICK_DONE:
                                    _automation.Controller.ClickOnSprite(test_doneButton);
 
                                    // After an expected-correct submission the machine restarts at
                                    // CLICK_STARS for the next question. After an
                                    // expected-incorrect one in the non-new-user modes, with index
                                    // 1 or 2, it returns to PICK_ANSWER to try the next choice.
                                    // Otherwise the step is left at CLICK_DONE.
                                    if(_correctAnswerExpected)
                                    {
                                        _automation.State = (int)AutomationSteps.CLICK_STARS;
                                    }
                                    else if ((_automation.TestMode == TestModes.RETURNING_NOWORDS_USER || _automation.TestMode == TestModes.ALL) && _currentAnswerChoice < 3)
                                    {
                                        _automation.State = (int)AutomationSteps.PICK_ANSWER;
                                    }

                                    break;

                                default:
                                    break;
                            }

                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }    



        /// <summary>
        /// The same wrapper for Correct, which also checks that a correct outcome was the one the
        /// last pick expected.
        /// </summary>
        [State(Correct)]
        public new void Correct_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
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
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Reaching Correct while an incorrect answer was expected is logged
                            // and recorded in _passed. The run continues, and the failure is
                            // reported only when the final result is posted.
                            if(!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for question ({0}), TestMode ({1})!", 
                                                             test_currQuestionNum, _automation.TestMode.ToString()));
                                _passed = false;
                            }
                                
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same wrapper for FirstIncorrect, which also checks that the last pick was expected
        /// to be wrong.
        /// </summary>
        [State(FirstIncorrect)]
        public new void FirstIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.FirstIncorrect_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Reaching a wrong-answer state after a pick expected to be correct
                            // marks the run failed without stopping it.
                            if(_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for question ({0}), TestMode ({1})!", 
                                                             test_currQuestionNum, _automation.TestMode.ToString()));
                                _passed = false;
                            }
                                
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same check as FirstIncorrect, applied to SecondIncorrect, which in the other modes
        /// follows the second wrong pick (choice 2).
        /// </summary>
        [State(SecondIncorrect)]
        public new void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.SecondIncorrect_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Reaching the second wrong-answer state after an expected-correct
                            // pick marks the run failed without stopping it.
                            if(_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for question ({0}), TestMode ({1})!", 
                                                             test_currQuestionNum, _automation.TestMode.ToString()));
                                _passed = false;
                            }
                                
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same wrapper for DisplayNewWord, with only the interaction 0 flow check.
        /// </summary>
        [State(DisplayNewWord)]
        public new void DisplayNewWord_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.DisplayNewWord_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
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
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


        /// <summary>
        /// The same wrapper for EndActivity, where interaction 2 also posts the run's final result.
        /// </summary>
        [State(EndActivity)]
        public new void EndActivity_State()
        {
            if (_automation.CheckToEndActivity())
            {
                this.LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.EndActivity_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                    }  

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // On the first visit to interaction 2 the result is computed and posted.
                        // Any later visit calls AutomationLetsGo to let the activity continue,
                        // because posted is already set.
                        case 2:
                            if (!posted)
                            {
                                // Combines the outcome-state checks held in _passed with the
                                // harness's end-of-run flow check, and the returned value is what
                                // gets posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *");
                                _automation.PostFinalResult(_passed);
                                posted = true;
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    return;
                }
            }
        }


    }
}
