/*
 * Runs the alphabet quiz activity as an automated test: each state method here hides the base
 * state, runs it, then acts on the interaction number copied from StateManager. Interaction 0 of
 * most states calls VerifyFlow against the automation's Flow map, keyed "state.0", which starts
 * with states 1, 2 and 7 and gains 3, 4, 5 and 6 as the test mode and quiz progress call for them.
 * State 2 picks the correct or an incorrect letter tile and clicks it. States 3 and 4 clear
 * _passed when the answer state reached does not match that pick. State 7 runs the end-of-run flow
 * check, posts the final result once, then ends the activity.
 */
using SelvoVel.AlphabetQuiz;
using ValneRex.Enum;
using ValneRex.Attributes;
using System;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Manager;
using Lanvania.Automation;

namespace SelvoVel.Test_AlphabetQuiz
{
    /// <summary>
    /// Registered for the Pass and Fail test modes; State2 also branches on WrongClick, where the
    /// answer for each target comes from the automation's GetAnswer instead of from the mode.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Pass, isDefault: true)]
    [AutomationMode(TestModes.Fail, isDefault: true)]
    public class Test_AlphabetQuiz : AlphabetQuiz.AlphabetQuiz
    {
        /// <summary>Automation</summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Index in test_currRowLetters of the tile equal to test_currTarget, set at State2
        /// interaction 7.
        /// </summary>
        private int correctLetterIndexNumber;
        /// <summary>
        /// Index of the last tile that differs from the target; when a row has several wrong tiles,
        /// only the highest such index is kept.
        /// </summary>
        private int inCorrectLetterIndexNumber;
        /// <summary>
        /// Tile index clicked at State2 interaction 8, chosen at interaction 7 from one of the two
        /// indexes above.
        /// </summary>
        private int currentAnswerSelection;
        /// <summary>
        /// Set after the final result is posted at State7 interaction 4, so a later call at that
        /// interaction ends the activity instead of posting again.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Holds StateManager.Interaction as read before the base state runs, so each switch acts
        /// on the interaction that was current on entry even if the base state moves it; -1 until
        /// the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Overall result; a mismatch in State3 or State4 clears it, and State7 then passes it
        /// through VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Which answer state the last pick should lead to: true for the correct tile, false for an
        /// incorrect one.
        /// </summary>
        private bool expectedAnswer = true;

        /// <summary>
        /// Registers this activity with the automation, resets its State to 0 and seeds Flow with
        /// "1.0", "2.0" and "7.0", each false; keys for states 3 to 6 are added later, only when
        /// the chosen answer or quiz progress needs them.
        /// </summary>
        public Test_AlphabetQuiz(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automation.State = 0;

            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);

        }

        /// <summary>Display of Invitation state.</summary>
        [State(1)]
        new public void State1()
        {
            // State 1 has no automation step of its own; the base state is handed to
            // EmptyAutomationState as a delegate along with the current state and interaction.
            _automation.EmptyAutomationState((Action)base.State1, StateManager.State, StateManager.Interaction);
        }

        /// <summary>PromptUser state.</summary>
        [State(2)]
        new public void State2()
        {

            // When the automation reports that the activity should end, LetsGo is called in place
            // of the base state and the automation steps.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The base state runs in its own try, so an exception there is logged as an
                    // activity error and the automation steps below still run; failures in those
                    // steps reach the outer catch and are logged as automation errors.
                    try
                    {
                        base.State2();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        //Sound
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:

                            // Scans the row: the index matching the target goes to
                            // correctLetterIndexNumber and every other index overwrites
                            // inCorrectLetterIndexNumber, e.g. for three letters with the target
                            // at 0 the loop sets correct = 0, then incorrect = 1, then incorrect =
                            // 2.
                            for(int i = 0; i < test_currRowLetters.Count; i++)
                            {
                                if(test_currRowLetters[i] == test_currTarget)
                                {
                                    correctLetterIndexNumber = i;
                                }
                                else
                                {
                                    inCorrectLetterIndexNumber = i;
                                }
                            }
                            // Pass mode picks the target tile and makes the correct-answer state
                            // (3) expected; the ContainsKey check keeps later rows from adding the
                            // same key again.
                            if (_automation.TestMode == TestModes.Pass)
                            {
                                _logger.Info("********** Selecting the correct answer ***** Target letter (" + test_currTarget + ") ***** Clicking on (" + test_currRowLetters[correctLetterIndexNumber] + ") **********", false);
                                currentAnswerSelection = correctLetterIndexNumber;
                                expectedAnswer = true;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                    _automation.Flow.Add(string.Format("{0}.0", 3), false);
                            }
                            else if (_automation.TestMode == TestModes.Fail)
                            {
                                // Fail mode picks a wrong tile and makes states 4 and 6 expected;
                                // both keys are added together under the single check for "4.0".
                                _logger.Info("********** Selecting the incorrect answer ***** Target letter (" + test_currTarget + ") ***** Clicking on (" + test_currRowLetters[inCorrectLetterIndexNumber] + ") **********", false);
                                currentAnswerSelection = inCorrectLetterIndexNumber;
                                expectedAnswer = false;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                    _automation.Flow.Add(string.Format("{0}.0", 6), false);
                                }
                            }
                            else if (_automation.TestMode == TestModes.WrongClick)
                            {
                                // GetAnswer decides per target: true follows the Pass path, false
                                // the Fail path, so one run can end up expecting both answer
                                // states.
                                if (_automation.GetAnswer(test_currTarget))
                                {
                                    currentAnswerSelection = correctLetterIndexNumber;
                                    expectedAnswer = true;
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                        _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                }
                                else
                                {
                                    currentAnswerSelection = inCorrectLetterIndexNumber;
                                    expectedAnswer = false;
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                    {
                                        _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                        _automation.Flow.Add(string.Format("{0}.0", 6), false);
                                    }
                                }
                            }
                            break;
                        case 8:
                                // The click spans two calls at interaction 8: while a click is
                                // still being processed the left button is released, otherwise the
                                // chosen tile is clicked with button 0.
                                if(_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(test_rowLetterTiles[currentAnswerSelection], true, buttonid: 0);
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

        /// <summary>AnswerCorrect state.</summary>
        [State(3)]
        new public void State3()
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
                        base.State3();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Reaching the correct-answer state after an incorrect pick marks the test
                        // failed.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _logger.Info( "            CORRECT  ###########  TargetLetter = (" + test_currTarget + ")  ###########", false);
                            if(!expectedAnswer)
                            {
                                _logger.Error("********** AUTOMATION TEST FAIL - In Correct Answer State and expecting to be in Incorrect Answer state. **********");
                                _passed = false;
                            }
                            break;
                        //Flashes wait to validate flow until last state
                        case 4:
                            // Makes state 5 expected once test_rownum reaches test_numLetters - 1
                            // (e.g. 4 when there are 5 letters) and test_incorrectAnswers is
                            // empty.
                            if (test_rownum >= test_numLetters - 1 && !test_incorrectAnswers.Any() && test_rownum >= test_numLetters - 1)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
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

        /// <summary>AnswerIncorrect state.</summary>
        [State(4)]
        new public void State4()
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
                        base.State4();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _logger.Info("            WRONG  ###########  TargetLetter = (" + test_currTarget + ")  ###########", false);
                            // Mirror of State3: reaching the incorrect-answer state after a
                            // correct pick marks the test failed.
                            if (expectedAnswer)
                            { 
                                _logger.Error("********** AUTOMATION TEST FAIL - In InCorrect Answer State and expecting to be in Correct Answer state. **********");
                                _passed = false;
                            }
                            break;
                         //Flashes wait to validate flow until last state
                        case 5:
                            // State 5 becomes expected here only while test_incorrectAnswers is
                            // empty, and this check runs at interaction 5 rather than at
                            // interaction 0.
                            if (!test_incorrectAnswers.Any())
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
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

        /// <summary>AnimatedSprite state.</summary>
        [State(5)]
        new public void State5()
        {
            // States 5 and 6 only run the base state through EmptyAutomationState; their Flow keys
            // are added from States 2, 3 and 4.
            _automation.EmptyAutomationState((Action)base.State5, StateManager.State, StateManager.Interaction);
        }

        /// <summary>AnimatedSprite state.</summary>
        [State(6)]
        new public void State6()
        {
            _automation.EmptyAutomationState((Action)base.State6, StateManager.State, StateManager.Interaction);
        }

        /// <summary>Summary state.</summary>
        [State(7)]
        new public void State7()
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
                        base.State7();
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
                        case 1:
                            _logger.Info("Validation", false);
                            // Interaction 1 folds the accumulated _passed into the end-of-run flow
                            // check, and the returned value is what interaction 4 posts.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            break;
                        case 4:
                            // The first call at interaction 4 posts the result; the next call at
                            // that interaction finds posted set and ends the activity, so ending
                            // always comes at least one call after posting.
                            if (!posted)
                            {
                                _logger.Info("************************************** Posting Final (" + _passed + ") Testmode = (" + _automation.TestMode + ") **************************************", false);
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
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>RewardScreen state.</summary>
        [State(-9999)]
        new public void RewardScreenState()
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

                    switch (_currentInteraction)
                    {
                        // Interaction 53 of the reward screen is where the automation ends the
                        // activity; every other interaction only runs the base reward screen.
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
    }
}
