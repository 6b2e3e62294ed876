using System;
using System.Collections.Generic;

//Lanvania namespaces
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using SelvoVel;
using Lanvania.Automation.Interface;
using SelvoVel.MapaDelCuentoPractica;

namespace SelvoVel.Test_MapaDelCuentoPractica
{
    ///<summary>
    ///Automation for the Test_MapaDelCuentoPractica
    ///</summary>
    [AutomationModeAttribute(TestModes.PcIncorrectAnswer, Language.Espanol, true)]
    [AutomationModeAttribute(TestModes.Pc, Language.Espanol, true)]
    [AutomationModeAttribute(TestModes.MobileIncorrectAnswer, false)]
    [AutomationActivityTest]
    public class Test_MapaDelCuentoPractica : SelvoVel.MapaDelCuentoPractica.MapaDelCuentoPractica
    {
        #region Fields
        readonly IAutomation _automation;
        readonly ILogger _logger;
        readonly IAutomationDetector _automationDetector;
        DateTime _startTime;
        readonly IDateTime _dateTime;
        Point _startingPoint;
        Point _endingPoint;
        /// <summary>
        /// -1 marks that no interaction has been read yet; each state handler overwrites it from
        /// StateManager.
        /// </summary>
        int _currentInteraction = -1;
        int _currentAnswerIndex = 0;

        //Automation representing the case when there are incorrect initial attempts then 
        // one correct attempt proceeded by correct completion
        bool _posted = false;
        bool _passed = true;
        bool _correctAnswerExpected = true;
        bool _invalidDropLocationAttemptDone = false;

        Dictionary<String, object> listScriptString = null;

        // The activity's states, and the interactions of each that the checks below act on: the
        // state's start and the interaction where it waits for the child.
        enum TState
        {
            SetUp = MapaDelCuentoPractica.MapaDelCuentoPractica.SetUp,
            StoryMap = MapaDelCuentoPractica.MapaDelCuentoPractica.StoryMap,
            Question = MapaDelCuentoPractica.MapaDelCuentoPractica.Question,
            OrderingQuestion = MapaDelCuentoPractica.MapaDelCuentoPractica.OrderingQuestion,
            CorrectAnswer = MapaDelCuentoPractica.MapaDelCuentoPractica.Correct,
            FirstWrongAnswer = MapaDelCuentoPractica.MapaDelCuentoPractica.FirstIncorrect,
            SecondWrongAnswer = MapaDelCuentoPractica.MapaDelCuentoPractica.SecondIncorrect,
            TramaIncorrect = MapaDelCuentoPractica.MapaDelCuentoPractica.TramaIncorrect,
            End = MapaDelCuentoPractica.MapaDelCuentoPractica.End,
            WaitOnDragging = MapaDelCuentoPractica.MapaDelCuentoPractica.WaitOnDraggingState
        }

        enum SetupStates { Init = 0 }
        enum StoryMapStates { LesenTimer = 0, StoryMapClickables = 4 }
        enum QuestionStates { DisplayTimer = 0, OptionClickables = 4 }
        enum OrderingQuestionStates { IntroAudio = 0, OptionVisibility = 6 }
        enum CorrectAnswerStates { CompletionTimer = 0 }
        enum FirstIncorrectStates { DisplayTimer = 0, OptionClickables = 4 }
        enum SecondIncorrectStates { DisplayTimer = 0 }
        enum TramaIncorrectStates { AddImageTimer = 0 }
        enum EndStates { OverlayTimer = 0, IBook = 4 }
        enum WaitOnDraggingStates { WaitOnDraggingTimer = 0, OptionClickables = 3 }

        // The steps of SelectAnswerOption, kept in _automation.State: a question's and the
        // ordering question's.
        enum QuestionActions { SelectOption = 0, SubmitAnswer = 1 }
        enum OrderingQuestionActions { SelectOption = 2, DragClickable = 3 }
        #endregion

        public Test_MapaDelCuentoPractica(
            ActivityDependencies dependencies,
            IAutomation auto,
            IAutomationDetector automationDetector,
            IDateTime dateTime
        )
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // SetFlow runs last in the constructor because it reads the test mode and DataSet and
            // fills _automation.Flow after setup.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            _startTime = _dateTime.Now;
            SetFlow();
        }

        #region Base State Overrides
        [State((int)TState.SetUp)]
        public override void SetUp_State()
        {
            // Each state handler first checks whether the automation asked to end the activity,
            // and then skips both the product logic and the test steps.
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // The product state runs inside its own try so a product exception is
                        // reported apart from a script error, and the test is ended with a failure
                        // result.
                        base.SetUp_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    // The test step runs after the product state, so it acts on the interaction
                    // the product has just set up.
                    switch (_currentInteraction)
                    {
                        case (int)SetupStates.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            //Input the script
                            if (_automation.Script != null && !_automation.TestType.HasFlag(TestTypes.Generate))
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                listScriptString = _automation.Script;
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
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.StoryMap)]
        public override void StoryMap_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.StoryMap_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)StoryMapStates.LesenTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)StoryMapStates.StoryMapClickables:
                            // Clicks the story-map item for the current question number.
                            ClickSprite(test_storyMapClickables[test_currQuestionNum]);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.Question)]
        public override void Question_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Question_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)QuestionStates.DisplayTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Setting the automation state here starts option selection at
                            // SelectOption each time the question is shown.
                            _automation.State = (int)QuestionActions.SelectOption;
                            break;

                        case (int)QuestionStates.OptionClickables:
                            SelectAnswerOption();
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.OrderingQuestion)]
        public override void OrderingQuestion_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.OrderingQuestion_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)OrderingQuestionStates.IntroAudio:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The ordering question uses its own action set, so the automation
                            // state is switched to OrderingQuestionActions before any drag begins.
                            _automation.State = (int)OrderingQuestionActions.SelectOption;
                            break;

                        case (int)OrderingQuestionStates.OptionVisibility:
                            SelectAnswerOption();
                            break;

                        default:
                            break;
                    }
                }

                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.CorrectAnswer)]
        public override void Correct_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Correct_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)CorrectAnswerStates.CompletionTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Reaching the correct state while a wrong answer was expected marks
                            // the test failed, but the run continues so the final result still
                            // gets posted at End.
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - " +
                                "In Correct Answer State when Incorrect answer was expected for Crayon #({0})",
                                _currentAnswerIndex));
                                _passed = false;
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.FirstWrongAnswer)]
        public override void FirstIncorrect_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.FirstIncorrect_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)FirstIncorrectStates.DisplayTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The wrong-answer states check the opposite condition, failing the
                            // test when a correct answer was expected.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - " +
                                "In First Wrong Answer State when Correct answer was expected for object #({0})",
                                _currentAnswerIndex));
                                _passed = false;
                            }
                            break;

                        case (int)FirstIncorrectStates.OptionClickables:
                            SelectAnswerOption();
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.SecondWrongAnswer)]
        public override void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SecondIncorrect_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)SecondIncorrectStates.DisplayTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - " +
                                "In Second Wrong Answer State when Correct answer was expected for object #({0})",
                                _currentAnswerIndex));
                                _passed = false;
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.TramaIncorrect)]
        public override void TramaIncorrect_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.TramaIncorrect_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)TramaIncorrectStates.AddImageTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - " +
                                "In TramaIncorrect Answer State when Correct answer was expected for object #({0})",
                                _currentAnswerIndex));
                                _passed = false;
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.End)]
        public override void End_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.End_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)EndStates.OverlayTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)EndStates.IBook:
                            // The result is posted only once; later passes through IBook only let
                            // the activity advance.
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd combines the local result with whether every
                                // flow entry was visited.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                _posted = true;
                                _logger.Info("Final result: (" + _passed + "),  TestMode: (" + _automation.TestMode.ToString() + "),  Dataset: (" + DataSet + ")");
                                _automation.PostFinalResult(_passed);
                            } else _automation.AutomationLetsGo(this);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State((int)TState.WaitOnDragging)]
        public override void WaitOnDragging_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.WaitOnDragging_State();
                    }
                    catch (Exception productException)
                    {
                        _logger.Error(String.Format(
                          "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, productException.Message));
                        _logger.Error(productException.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case (int)WaitOnDraggingStates.WaitOnDraggingTimer:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case (int)WaitOnDraggingStates.OptionClickables:
                            SelectAnswerOption();
                            break;                            

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Chooses an option to select during a question
        /// </summary>
        public void SelectAnswerOption()
        {
            switch (_automation.State)
            {
                case (int)QuestionActions.SelectOption:
                    // In MouseReplayForCollision mode the recorded answer for the current index
                    // decides whether the right or a wrong option is chosen.
                    if (_automation.TestMode == TestModes.Pc || _automation.TestMode == TestModes.AutoGenerate ||
                       (_automation.TestMode == TestModes.MouseReplayForCollision && _automation.GetAnswer(_currentAnswerIndex.ToString())))
                    {
                        _currentAnswerIndex = test_rightOptionIndex;
                        _correctAnswerExpected = true;
                    }
                    else if (_automation.TestMode == TestModes.PcIncorrectAnswer || _automation.TestMode == TestModes.MobileIncorrectAnswer ||
                            (_automation.TestMode == TestModes.MouseReplayForCollision && !_automation.GetAnswer(_currentAnswerIndex.ToString())))
                    {
                        //*** Below Assumes answer is in second position ***
                        //Test incorrect flow - Will flow to firstincorrectanswer_state
                        if (test_rightOptionIndex == 0)
                        {
                            // With the right option at index 0, the next option is picked, falling
                            // back to index 2 when index 1 is disabled; this assumes at least
                            // three options.
                            if (test_optionClickables[test_rightOptionIndex + 1].IsEnabled)
                                _currentAnswerIndex = test_rightOptionIndex + 1;
                            else
                                _currentAnswerIndex = test_rightOptionIndex + 2;
                        }
                        else if (test_rightOptionIndex == 1)
                        {
                            // With the right option at index 1, index 2 is tried first and index 0
                            // is the fallback.
                            if (test_optionClickables[test_rightOptionIndex + 1].IsEnabled)
                                _currentAnswerIndex = test_rightOptionIndex + 1;
                            else
                                _currentAnswerIndex = 0;
                        }
                        else if (test_rightOptionIndex == 2)
                        {
                            // Barrel Roll Test
                            if (test_optionClickables[0].IsEnabled)
                                _currentAnswerIndex = 0;
                            else
                                _currentAnswerIndex = test_rightOptionIndex - 1;
                        }

                        // When selecting an incorrect answer, change flow to match sequence of events
                        if (!_automation.Flow.ContainsKey((((int)TState.FirstWrongAnswer) + ".0")))
                        {
                            // Add the first and second incorrect answer states, as we know they will 
                            // be visited for an incorrect answer
                            _automation.Flow.Add((((int)TState.FirstWrongAnswer) + ".0"), false);
                            // Both wrong-answer states are added together and only once, guarded
                            // by the FirstWrongAnswer key, because Flow.Add on a key already
                            // present would throw on a Dictionary-style collection.
                            _automation.Flow.Add((((int)TState.SecondWrongAnswer) + ".0"), false);
                        }
                        _correctAnswerExpected = false;
                    }
                    // ClickSprite returns true only on the call that releases the button, so the
                    // state moves to SubmitAnswer one frame after the press, not on the press
                    // itself.
                    if (ClickSprite(test_optionClickables[_currentAnswerIndex]))
                        _automation.State = (int)QuestionActions.SubmitAnswer;
                    break;
                case (int)QuestionActions.SubmitAnswer:
                    // The checkmark submits the chosen option; the state returns to SelectOption
                    // only after the release, so a repeated question picks a fresh option.
                    if (ClickSprite(test_checkmark))
                        _automation.State = (int)QuestionActions.SelectOption;
                    break;
                case (int)OrderingQuestionActions.SelectOption:
                    // In the incorrect-answer modes the ordering question switches to the right
                    // option once test_numTries reaches 2, so the test can finish; the matching
                    // CorrectAnswer entry is added to the flow in SetFlow for datasets above 13.
                    if (_automation.TestMode == TestModes.Pc || _automation.TestMode == TestModes.AutoGenerate ||
                       (_automation.TestMode == TestModes.MouseReplayForCollision && _automation.GetAnswer(_currentAnswerIndex.ToString())) ||
                       ((_automation.TestMode == TestModes.PcIncorrectAnswer || _automation.TestMode == TestModes.MobileIncorrectAnswer) && test_numTries == 2))
                    {
                        _currentAnswerIndex = test_rightOptionIndex;
                        _correctAnswerExpected = true;
                    }
                    else if (_automation.TestMode == TestModes.PcIncorrectAnswer || _automation.TestMode == TestModes.MobileIncorrectAnswer ||
                            (_automation.TestMode == TestModes.MouseReplayForCollision && !_automation.GetAnswer(_currentAnswerIndex.ToString())))
                    {
                        //*** Below Assumes answer is in second position ***
                        //Test incorrect flow - Will flow to firstincorrectanswer_state
                        if (test_rightOptionIndex == 0)
                        {
                            // The same wrong-option choice as the multiple-choice branch, but
                            // checked against test_tramaClickables, since the ordering question
                            // draws its options from that list.
                            if (test_tramaClickables[test_rightOptionIndex + 1].IsEnabled)
                                _currentAnswerIndex = test_rightOptionIndex + 1;
                            else
                                _currentAnswerIndex = test_rightOptionIndex + 2;
                        }
                        else if (test_rightOptionIndex == 1)
                        {
                            if (test_tramaClickables[test_rightOptionIndex + 1].IsEnabled)
                                _currentAnswerIndex = test_rightOptionIndex + 1;
                            else
                                _currentAnswerIndex = 0;
                        }
                        else if (test_rightOptionIndex == 2)
                        {
                            // Barrel Roll Test
                            if (test_tramaClickables[0].IsEnabled)
                                _currentAnswerIndex = 0;
                            else
                                _currentAnswerIndex = test_rightOptionIndex - 1;
                        }

                        // When selecting an incorrect answer, change flow to match sequence of events
                        if (!_automation.Flow.ContainsKey((((int)TState.TramaIncorrect) + ".0")))
                        {
                            // Add the trama incorrect state, as we know it will 
                            // be visited for an incorrect answer
                            _automation.Flow.Add((((int)TState.TramaIncorrect) + ".0"), false);
                        }
                        _correctAnswerExpected = false;
                    }

                    // Select first clickable, drag that clickable to a target (always select first clickable to verify clickable numbers)
                    if (_invalidDropLocationAttemptDone)
                    {
                        // Targets are indexed by test_numTries, so each retry drops on the next
                        // target; the point is shifted by half the width and height to land on the
                        // target's centre, e.g. a target at (200,300) sized 80x40 gives (240,320).
                        _endingPoint = test_tramaTargets[test_numTries].Location;
                        _endingPoint.X += test_tramaTargets[test_numTries].Width / 2;
                        _endingPoint.Y += test_tramaTargets[test_numTries].Height / 2;
                    } else {
                        // The first drag of each run is aimed at a fixed screen point rather than
                        // a target, so one invalid drop is attempted before any real placement;
                        // the flag makes this happen only once per test instance.
                        _endingPoint.X = 100;
                        _endingPoint.Y = 500;
                        _invalidDropLocationAttemptDone = true;
                    }
                    // Only the press happens here; the returned point is the drag's starting
                    // position, which DragClickable then walks toward _endingPoint while the
                    // button stays held.
                    _startingPoint = _automation.Controller.ClickOnSprite(test_tramaClickables[_currentAnswerIndex], true);
                    _automation.State = (int)OrderingQuestionActions.DragClickable;
                    break;

                case (int)OrderingQuestionActions.DragClickable:
                    float walkSpeed = 10;
                    // If the controller is no longer processing the click, nothing happens and the
                    // state stays DragClickable, so the drag resumes on a later frame rather than
                    // restarting.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        // WalkToPoint moves _startingPoint by reference at 10 units per call, so
                        // this branch runs over several frames until the point arrives, and only
                        // then is the button released and the next option selection allowed.
                        if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, walkSpeed, true))
                        {
                            _automation.Controller.ReleaseMouseButton();
                            _automation.State = (int)OrderingQuestionActions.SelectOption;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts over two calls: the first presses on the sprite and returns false, and the next
        /// call sees the button held, releases it and returns true.
        /// </summary>
        private bool ClickSprite(ISprite spriteToClick)
        {
            //Release the Mouse Click
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }
            // Click the first clickable sprite associated with option #.
            else
            {
                _automation.Controller.ClickOnSprite(spriteToClick, true);
                return false;
            }
        }

        /// <summary>
        /// Define the States that have to be verified
        /// </summary>
        private void SetFlow()
        {
            // Visit Setup at least once
            _automation.Flow.Add((((int)TState.SetUp) + ".0"), false);
            // Visit storymap at least once
            _automation.Flow.Add((((int)TState.StoryMap) + ".0"), false);
            // Visit question at least once
            _automation.Flow.Add((((int)TState.Question) + ".0"), false);
            // Visit ordering question state for datasets 14-16
            if(DataSet > 13)
            {
                _automation.Flow.Add((((int)TState.OrderingQuestion) + ".0"), false);
                _automation.Flow.Add((((int)TState.WaitOnDragging) + ".0"), false);
            }
            // Visit correct state for correct answer path. Test will not reach End without visiting this state
            if (_automation.TestMode == TestModes.Pc || _automation.TestMode == TestModes.AutoGenerate)
                _automation.Flow.Add((((int)TState.CorrectAnswer) + ".0"), false);
            // Visit correct state after the ordering question is finally answered correctly
            if ((_automation.TestMode == TestModes.PcIncorrectAnswer ||
                _automation.TestMode == TestModes.MobileIncorrectAnswer) &&
                 DataSet > 13)
                _automation.Flow.Add((((int)TState.CorrectAnswer) + ".0"), false);
            // Visit end at least once
            _automation.Flow.Add((((int)TState.End) + ".0"), false);
        }
        #endregion
    }
}
