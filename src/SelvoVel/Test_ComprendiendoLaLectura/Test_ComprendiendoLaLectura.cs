using System;
using System.Collections.Generic;
using SelvoVel.ComprendiendoLaLectura;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using UnityEngine;

//  The Class name MUST be 'Test_' plus the game name.
//  Ex: The game 'Call Response' will be 'Test_CallResponse'

namespace SelvoVel.Test_ComprendiendoLaLectura
{
    /// <summary>
    /// Each attribute registers one test mode this class can run under. The modes listed here
    /// decide which branches of the state overrides below are taken.
    /// </summary>
    [AutomationModeAttribute(TestModes.AlternatingStartWrongCorrect, false)]
    [AutomationModeAttribute(TestModes.AllCorrect, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.AllInCorrect, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.AllIncorrectStartWrongCorrect, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Alternating, false)]
    [AutomationModeAttribute(TestModes.AlternatingStartCorrectWrong, 1, false)]
    [AutomationActivityTest]
    //  The Class name MUST be the game name (without the 'Test_' prefix).
    //  Ex: The game 'Call Response' will be 'CallResponse'
    public class Test_ComprendiendoLaLectura : ComprendiendoLaLectura.ComprendiendoLaLectura
    {
        //  These are the standard private members for all Automation tests:
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        //  Game specific private member variables:
        private bool _posted;

        //  Game specific private member variables used in the methods:
        private int _correctIndexValue;
        private int _firstIncorrectIndexValue;
        private int _secondIncorrectIndexValue;
        private int _switchClickWord;
        private int _pageToUse;
        private int _switchBookPages;
        private bool _mouseReleased;
        private bool _nextToLastPageComplete;
        private bool _lastPageComplete;
        private bool _forcedCorrect;
        private int _currentInteraction = -1;
        private bool _passed = true;
        private bool _debug = false;
        private Dictionary<string, object> _listScriptString = null;


        //  This is the standard constructor for all Automation Tests and will take the specific Game name:
        public Test_ComprendiendoLaLectura(ActivityDependencies dependencies, IAutomation auto, ISpanishRewardScreenFactory spanishRewardScreen, IProgressDotsFactory progressDots)
            : base(dependencies, spanishRewardScreen, progressDots)
        {
            // SetupAutomation must run before SetFlow, because SetFlow reads _automation.TestMode
            // and fills _automation.Flow for that mode.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Fills the expected state list once per test run. Each later state entry is checked
            // against it with VerifyFlow.
            SetFlow();
        }

        #region State Overrides

        //  Each of these states is the 'Automation' Tester. It will call the Product state,
        //  have the Automation base test perform its tasks and then add any individual 
        //  test requirements from the QA Sheet. Please see other games for more examples.

        [State(1)]
        public void Intro_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                // When the automation asks to end, the lesson is told to proceed and no product
                // state or checks run for this call.
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    // Runs the lesson's own state first. A product exception fails the test and
                    // asks it to end, but the automation checks below still run for this call.
                    base.Intro_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The script is taken only when the run is not a sequence run.
                        // Otherwise _listScriptString stays null.
                        if (_automation.Script != null && (_automation.TestType & 
                            TestTypes.Sequence) != 
                            TestTypes.Sequence)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            _listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(2)]
        public void Question_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Question_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0 which is the question for this dataset
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if(_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ Current question = " + test_currQuestion);
                            _logger.Info("@@@@ DEBUG @@@@ Setting correct, incorrect index values and resetting _switchClickWord case counter to 0.");
                        } 
                        // The slot indices are reset for every new question: 0 is treated as the
                        // correct box, and 1 and 2 as the two wrong ones. The word-click counter
                        // and the page-completion flags are reset here too, so nothing carries
                        // over from the previous question.
                        _correctIndexValue = 0;
                        _firstIncorrectIndexValue = 1;
                        _secondIncorrectIndexValue = 2;
                        _switchClickWord = 0;
                        // Cleared here and set only in SecondIncorrect_State. Correct_State uses
                        // it to tell a correct answer the lesson forced after two misses from one
                        // that was picked freely.
                        _forcedCorrect = false;
                        _nextToLastPageComplete = false;
                        _lastPageComplete = false;
                        break;
                    //  interactionNum 7 has target words on it:
                    case 7:
                        // The answer is chosen by mode. The AllCorrect-style modes pick the
                        // correct slot. Every other scripted mode picks the first wrong slot, so
                        // the lesson goes to FirstIncorrect.
                        if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AlternatingStartWrongCorrect)
                        {
                            ClickWord(_correctIndexValue);
                        }
                        if (_automation.TestMode == TestModes.AllInCorrect || _automation.TestMode == TestModes.Alternating)
                        {
                            ClickWord(_firstIncorrectIndexValue);
                        }
                        if (_automation.TestMode == TestModes.AllIncorrectStartWrongCorrect || _automation.TestMode == TestModes.AlternatingStartCorrectWrong)
                        {
                            ClickWord(_firstIncorrectIndexValue);
                        }

                        // In data-driven mode, the script's answer for this question decides the
                        // click.
                        if (_automation.TestMode == TestModes.Datadriven)
                        {
                            if (_automation.GetAnswer(test_currQuestion.ToString()))
                            {
                                ClickWord(_correctIndexValue);
                            }
                            else
                            {
                                // A wrong answer sends the lesson through states 4 to 8. Those
                                // states are added to the expected flow only now, because SetFlow
                                // registers just 1, 2, 3 and 9 for this mode. The ContainsKey
                                // guards stop the same key from being added again on later
                                // questions.
                                ClickWord(_firstIncorrectIndexValue);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                    _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 6)))
                                    _automation.Flow.Add(string.Format("{0}.0", 6), false);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 7)))
                                    _automation.Flow.Add(string.Format("{0}.0", 7), false);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 8)))
                                    _automation.Flow.Add(string.Format("{0}.0", 8), false);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(3)]
        public void Correct_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Correct_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // In the all-wrong modes, the only correct answer should be the one
                        // SecondIncorrect_State forces. Reaching Correct without _forcedCorrect
                        // set means the lesson accepted an answer the test never meant to give
                        // correctly.
                        if ((_automation.TestMode == TestModes.AllInCorrect || _automation.TestMode == TestModes.Alternating) && !_forcedCorrect)
                        {
                            _logger.Error("Test failure. In AllIncorrect mode and answered a question correctly without being forced to the correct answer after missing twice. Dataset: (" + DataSet + ") -- Test question: (" + test_currQuestion + ")");
                            _passed = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(4)]
        public void FirstIncorrect_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.FirstIncorrect_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // In the correct-first modes, the test never clicks a wrong slot, so
                        // reaching FirstIncorrect is itself a failure.
                        if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AlternatingStartWrongCorrect)
                        {
                            _logger.Error("Test failure. In AllCorrect mode and answered a question incorrectly. Dataset: (" + DataSet + ") -- Test question: (" + test_currQuestion + ")");
                            _passed = false;
                        }
                        // Resets the click sequence so the next ClickWord call, in TryAgain or
                        // elsewhere, starts with a press.
                        _switchClickWord = 0;
                        break;
                    // interactionNum 5 (part of dataset #5) this is the locator arrow. Indicates the area of the page box that contains the word searched for
                    case 5:
                        if (_debug) { _logger.Info("@@@@ DEBUG @@@@  In First Incorrect **********"); }
                        // Called on each update of interaction 5. One call presses the top arrow.
                        // The next call, seeing the click in progress, releases it and resets the
                        // page walk to case 0.
                        ClickOnDownArrowSprite();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(5)]
        public void Review_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Review_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // interactionNum 5 (part of dataset #5) this is to click on the book pages
                    case 5:
                        if(_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ State 5 -- Case 5");
                            _logger.Info("@@@@ DEBUG @@@@ _switchBookPages = " + _switchBookPages);
                        } 
                        // Pages through the book, one BookPages step per call. State 6 interaction
                        // 2 runs the same walk.
                        BookPages();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(6)]
        public void MovePage_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.MovePage_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    //  interactionNum 2 this is to click on the book pages
                    case 2:
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ State 5 -- Case 5");
                            _logger.Info("@@@@ DEBUG @@@@ _switchBookPages = " + _switchBookPages);
                        }
                        BookPages();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(7)]
        public void TryAgain_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.TryAgain_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _switchClickWord = 0;
                        break;
                    // interactionNum 3
                    case 3:
                        // The second pick for the all-wrong modes uses the other wrong slot (2),
                        // so the lesson reaches SecondIncorrect. The start-wrong-then-correct
                        // modes now pick the correct slot.
                        if (_automation.TestMode == TestModes.AllInCorrect || _automation.TestMode == TestModes.Alternating)
                        {
                            ClickWord(_secondIncorrectIndexValue);
                        }
                        if (_automation.TestMode == TestModes.AllIncorrectStartWrongCorrect || _automation.TestMode == TestModes.AlternatingStartCorrectWrong)
                        {
                            ClickWord(_correctIndexValue);
                        }
                        if (_automation.TestMode == TestModes.Datadriven)
                        {
                            // A script that wants this question correct should never reach
                            // TryAgain, because the correct answer was clicked in Question_State.
                            if (_automation.GetAnswer(test_currQuestion.ToString()))
                            {
                                _logger.Error("Test mode is DataDriven and answer set to correct and we have selected an incorrect answer. In State 7 - Try Again.");
                                _passed = false;
                            }
                            else
                            {
                                // Picking the second wrong slot leads to SecondIncorrect. State 8
                                // is added to the expected flow only when that path is taken.
                                ClickWord(_secondIncorrectIndexValue);
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 8)))
                                    _automation.Flow.Add(string.Format("{0}.0", 8), false);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(8)]
        public void SecondIncorrect_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.SecondIncorrect_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _switchClickWord = 0;
                        break;
                    // interactionNum 4
                    case 4:
                        // Set before clicking, so that Correct_State knows the following correct
                        // answer was forced after two misses.
                        _forcedCorrect = true;
                        ClickWord(_correctIndexValue);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(9)]
        public void Reward_State()
        {
            //  Check to see if the Automation needs to end while we're testing
            //  and bail if it does.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            //  Call the Product's state to see what the game does
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Reward_State();
                }
                catch (Exception passEx)
                {
                    //  Track Exceptions and halt the Automation on Product errors and get out of here.
                    _logger.Error(
                        string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, passEx.Message));
                    _logger.Error(passEx.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                //  Now call it as an Automation Test.
                //  Check the interaction numbers you want to test, call your 'Test' handling
                //  and then call 'base' so the Automation does its thing.
                switch (_currentInteraction)
                {
                    // interactionNum 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    //  interactionNum 5 -- Final interaction for every instance of the game.
                    case 5:
                        // The final report runs over several calls, one step per call: verify the
                        // whole flow, log the result, post it, then mark it posted.
                        // _automation.State counts the steps. The result is posted only once, and
                        // after that each call hands control back through AutomationLetsGo.
                        if (!_posted)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    // VerifyFlowAtEnd combines the running _passed with the flow
                                    // check, so a flow mismatch can only turn a pass into a fail
                                    // here.
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 1:
                                    _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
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
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception autoEx)
            {
                //  Track Exceptions and halt the Automation on Product errors and get out of here.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction,
                    autoEx.Message, _automation.State));
                _logger.Error(autoEx.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion //  State Overrides

        #region Game Specific Methods
        /// <summary>
        /// Drives one answer selection as a four-step sequence, one step per call: press the target
        /// box, release, press Done, release. Callers invoke it on successive updates of the same
        /// interaction. Once _switchClickWord reaches 4, no case matches and further calls do
        /// nothing. It stays idle until a state's interaction 0 resets the counter to 0. indexValue
        /// selects the entry in test_targetBoxes, so it must be a valid index into that list.
        /// </summary>
        private void ClickWord(int indexValue)
        {
            // The counter is shared across states. Any state that clicks a word must first reset
            // it to 0, or the sequence will not start again.
            switch ( _switchClickWord)
            {
                case 0:
                    if (_debug) { _logger.Info("@@@@ DEBUG @@@@ ClickWord() -- CASE 0 -- Clicking word"); }
                    _automation.Controller.ClickOnSprite(test_targetBoxes[indexValue], true);
                    _switchClickWord++;
                    break;
                case 1:
                    if (_debug) { _logger.Info("@@@@ DEBUG @@@@ ClickWord() -- CASE 1 -- Releasing mouse"); }
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _switchClickWord++;
                    break;
                case 2:
                    _automation.Controller.ClickOnSprite(test_doneButton, true);
                    _switchClickWord++;
                    break;
                case 3:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _switchClickWord++;
                    break;
            }
        }

        private void ClickOnDownArrowSprite()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Clicking on top arrow to move story pane down"); }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _mouseReleased = true;
                // Resetting to 0 makes the next BookPages call start a new walk from page 0.
                _switchBookPages = 0;
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_topArrow, true);
            }
        }

        private void ClickOnUpArrowSprite()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Clicking on bottom arrow to move story pane up **********"); }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                // 999 matches no case in BookPages, so the page walk stops here.
                _switchBookPages = 999; // 999 is an indicator that the test is complete so the book pages aren't clicked on
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_bottomArrow, true);
            }
        }

        private void ClickToMaximizeBookPage()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ clickToMaximizeBookPage"); }

            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug) { _logger.Info("@@@@ DEBUG @@@@ clickToMaximizeBookPage -- released mouse click"); }
                _automation.Controller.ReleaseMouseButton(0, true);
                _mouseReleased = true;
            }
            else
            {
                if (_debug) 
                { 
                    _logger.Info("@@@@ DEBUG @@@@ BEFORE CHECK TO SEE IF NEXT TO LAST PAGE ");
                     _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                    _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                    };

                // After the next-to-last page, this adds 1 so the click targets the last page
                // instead of repeating the previous one. _pageToUse must stay a valid index into
                // test_bookPages.
                if (_nextToLastPageComplete) { _pageToUse++; } // if we have already been to the next to last page we are going from it to the last page so we need +1 to the _pageToUse

                if (_debug) 
                { 
                    _logger.Info("@@@@ DEBUG @@@@ ADJUSTED VALUE IF NEXT TO LAST PAGE");
                     _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                    _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                    };

                _automation.Controller.ClickOnSprite(test_bookPages[_pageToUse], true); // click on _pageToUse
            }
        }

        private void ClickToMinimizeBookPage()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ clickToMinimizeBookPage"); }

            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug) { _logger.Info("@@@@ DEBUG @@@@ clickToMinimizeBookPage -- released mouse click"); }
                _automation.Controller.ReleaseMouseButton(0, true);
                _mouseReleased = true;
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_bookPages[_pageToUse], true);
            }
        }

        private void ClickRightArrow()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Releasing right arrow"); }
                _automation.Controller.ReleaseMouseButton(0, true);
                _mouseReleased = true;
                // Sends the walk to maximize the page just reached.
                _switchBookPages = 1;
                // A right-arrow release lands on a new minimized page. Here _pageToUse catches up
                // before case 1 clicks it. The left arrow changes no index because case 8 reads
                // the page number directly.
                _pageToUse++;   // page is now minimized so increment before clicking on page (ALL right arrows need this +1  LEFT arrow does not because it sets at case 1 above)
            }
            else
            {
                if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Clicking right arrow"); }
                _automation.Controller.ClickOnSprite(test_rightArrow, true);
                _mouseReleased = false;
            }
        }

        private void ClickLeftArrow()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _mouseReleased = true;
            }
            else
            {
                if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Clicking left arrow"); }
                _automation.Controller.ClickOnSprite(test_leftArrow, true);
                _mouseReleased = false;
            }
        }

        private void VerifyMax()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Verify page has been maximized"); }
            // test_isMaximized is read one step after the release, which gives the lesson an
            // update to apply the size change.
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ IsMaximized = " + test_isMaximized); }

            // check to make sure page is indeed maximized
            if (!test_isMaximized)
            {
                _logger.Error("Book was not maximized when clicking on page " + _pageToUse + " --- Dataset: " + DataSet);
                _passed = false;
            }
        }

        private void VerifyMin()
        {
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ Verify page has been minimized"); }
            if (_debug) { _logger.Info("@@@@ DEBUG @@@@ IsMaximized = " + test_isMaximized); }

            // check to make sure page is indeed minimized
            if (test_isMaximized)
            {
                _logger.Error("Book was not minimized when clicking on page " + _pageToUse + " --- Dataset: " + DataSet);
                _passed = false;
            }

            // _lastPageComplete is set only when _pageToUse equals test_numPages. Case 7 relies on
            // this flag to choose between running the last page and returning left.
            if (_pageToUse == test_numPages) { _lastPageComplete = true; }
        }         

        /// <summary>
        /// Walks the story book as a state machine, advancing at most one step per call. Cases 1 to
        /// 6 maximize the current page, verify it, minimize it and verify again. Case 7 moves right
        /// to the next page until the last page is reached. Case 8 moves left back to page 0 and
        /// then presses the bottom arrow. That arrow sets _switchBookPages to 999, a value no case
        /// matches, so later calls do nothing until ClickOnDownArrowSprite resets it to 0.
        /// </summary>
        private void BookPages()
        {
            switch (_switchBookPages)
            {
                //  first test will be a reset to the first page of the story - 
                //  p.s. case 0 will be called immediately after case 3 so there is no 
                //  need to duplicate the case 0 and instead can be just incremented to case 1
                case 0:
                    if(_debug) { _logger.Info("@@@@ DEBUG @@@@@@@@@@@@@@@@@@@@@@@@@@@@ Test Question Number: " + test_currQuestion + " @@@@@@@@@@@@@@@@@@@@@@@@@@@@ DEBUG @@@@"); 
                        _logger.Info("@@@@ DEBUG @@@@ CASE 0 of bookPages()"); }
                    // A press left over from the arrow click is released first. The walk starts at
                    // page 0 only once no click is in progress.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton(0, true);
                    }
                    else
                    {
                        _switchBookPages = 1;
                        _pageToUse = 0;
                    }
                    break;

                //  1.  click to exapand to widen - pass
                //  2.  release mouse - pass
                //  3.  verify the book page has indeed widened
                //  4.  click to return to original size page - pass
                //  5.  release mouse - pass
                //  6.  verify the book page has indeed minimized
                case 1:
                    // When the minimized page reads 10, this logs page details outside the _debug
                    // switch.
                    if (TestCurrPageMinimized == 10)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- Current Book Page: " + TestCurrPageMinimized);
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- _pageToUse: " + _pageToUse);
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- test_bookPages.Count: " + test_bookPages.Count);
                        _logger.Info("bp");
                    }

                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- Current Book Page: " + TestCurrPageMinimized);
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- _pageToUse: " + _pageToUse);
                    }
                    ClickToMaximizeBookPage();
                    // The next case is always releasing the press. The click was issued in the
                    // previous call, so that step waits one update.
                    _switchBookPages = 2;
                    break;
                case 2:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (_debug) 
                        {
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 --  of bookPages() -- released mouse click");
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- Current Book Page: " + TestCurrPageMinimized);
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- _pageToUse: " + _pageToUse);
                        }
                        _automation.Controller.ReleaseMouseButton(0, true);
                    }
                    // The walk moves on even when no click was in progress, so one missed press
                    // does not stall it.
                    _switchBookPages = 3;
                    break;
                case 3:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 3 -- bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 3 -- Verify page was maximized ");
                    }
                    VerifyMax();
                    _switchBookPages = 4;
                    // continues with click to minmize in the next case
                    break;
                case 4:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 4 -- bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 4 -- Current Book Page: " + TestCurrPageMaximized);
                        _logger.Info("@@@@ DEBUG @@@@ CASE 4 -- _pageToUse: " + _pageToUse);
                    }
                    ClickToMinimizeBookPage();
                    _switchBookPages = 5;
                    break;
                case 5:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (_debug) 
                        { 
                            _logger.Info("@@@@ DEBUG @@@@ CASE 5 -- of bookPages() -- released mouse click");
                            _logger.Info("@@@@ DEBUG @@@@ CASE 5 -- Current Book Page: " + TestCurrPageMaximized);
                            _logger.Info("@@@@ DEBUG @@@@ CASE 5 -- _pageToUse: " + _pageToUse);
                        }
                        _automation.Controller.ReleaseMouseButton(0, true);
                        // Marks the next-to-last page as done, counting from the end of
                        // test_bookPages. For example, with 6 pages this happens on page 4. After
                        // that, ClickToMaximizeBookPage adds 1 to _pageToUse so the last page is
                        // clicked.
                        if (TestCurrPageMaximized == test_bookPages.Count-2 ) { _nextToLastPageComplete = true; }
                    }
                    _switchBookPages = 6;
                    // return to minimized page and continue with verification in the next step
                    break;
                case 6:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 6 -- of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 6 -- Verify page was minimized ");
                    }
                    VerifyMin();
                    _switchBookPages = 7;
                    break;

                //  Next tests will be towards the remaining pages in the book
                //  7.  click right arrow to move to next page
                //  8.  release mouse - pass
                //  9.  if _pageToUse is less than test_numPages then go back to step 1 (else go to last case 8)
                //  10.  if last page then end cases and get out of here
                // 7 & 9 combined
                case 7:
                    if (_debug) 
                    { _logger.Info("@@@@ DEBUG @@@@ CASE 7 -- of bookPages()");
                    _logger.Info("@@@@ DEBUG @@@@ CASE 7 -- Current Book Page: " + TestCurrPageMinimized);
                    _logger.Info("@@@@ DEBUG @@@@ CASE 7 -- _pageToUse: " + _pageToUse);
                    _logger.Info("@@@@ DEBUG @@@@ CASE 7 -- Move to next page if _pageToUse (" + _pageToUse + ") < test_numPages (" + test_numPages + ") || _mouseReleased == false (" + _mouseReleased + ")");
                    }

                   // The walk keeps pressing the right arrow while pages remain, or while a press
                   // is still held (_mouseReleased false). In that second case, the next call
                   // releases it. ClickRightArrow releases the press, adds 1 to _pageToUse and
                   // jumps back to case 1 for the new page.
                   if (_pageToUse < test_numPages - 1 || _mouseReleased == false)
                    {
                        ClickRightArrow();
                    }
                    else
                    {  // if we have already completed the last or next to last page we cannot reset the test back to 0
                        // On the final page, the first arrival sends the walk back to case 1 so
                        // that page is also maximized and minimized. Once VerifyMin has set
                        // _lastPageComplete, the walk goes to the leftward return in case 8
                        // instead.
                        if (_lastPageComplete == false)
                        {      
                            // at this point we are on the last page so we need to go back and run case 1 to maximize the last page in the story
                            _switchBookPages = 1;
                        }
                        else
                        {   // we are on the last page and it is complete so we should to go to case 8 to go back to first page
                            _switchBookPages = 8;
                        }
                    }
                    break;
                case 8:
                    if (_debug) 
                    { 
                        _logger.Info("@@@@ DEBUG @@@@ CASE 8 -- of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 8 -- test_currPage = " + TestCurrPageMinimized);
                    }

                    // click left arrow while the test_currPage is not 0 (minimized) check needed because when we maximied it in case 7 we don't want to continue clicking
                    // the left arrow repeatedly on the last page of the story
                    if (TestCurrPageMinimized != 0 || _mouseReleased == false)
                    {
                        ClickLeftArrow();
                    }
                    else
                    {
                        // we've back to first page then stop
                       ClickOnUpArrowSprite();
                    }
                    break;
            }
        } // end bookPages()

        /// <summary>
        /// Registers the "state.0" keys each mode is expected to reach. The wrong-answer states (4
        /// to 8) appear only for the modes that miss. The start-wrong-then-correct modes leave out
        /// 8 because they answer correctly at TryAgain. Data-driven mode starts from the
        /// all-correct path and adds the rest per question in Question_State and TryAgain_State.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AlternatingStartWrongCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
            }
            if (_automation.TestMode == TestModes.AllInCorrect || _automation.TestMode == TestModes.Alternating)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
            }
            // The second try is correct in these modes, so SecondIncorrect (8) is not expected.
            if (_automation.TestMode == TestModes.AllIncorrectStartWrongCorrect || _automation.TestMode == TestModes.AlternatingStartCorrectWrong)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 7), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
            }
            if (_automation.TestMode == TestModes.Datadriven)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
            }
        }
        #endregion //  Game Specific Methods
    }
}
