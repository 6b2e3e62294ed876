/*
 * Drives the fables-and-folktales activity automatically by subclassing it. Each
 * [StateAttribute(n)] method first lets the automation end the run, then calls the base activity's
 * own state method, then clicks or releases through the controller on chosen interaction numbers.
 * Sound mode takes the yes path and answers correctly. Logic mode takes the no path and clicks two
 * wrong answers before the right one, with incorrectCount carrying that sequence across states
 * 401, 404 and 405. SetFlow registers the expected "state.interaction" keys for each mode, each
 * state checks its key at interaction 0, and state 500 posts the final verdict.
 */
using System;
using System.Collections.Generic;
using SelvoVel.IntroToFablesAndFolktales;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_IntroToFablesAndFolktales
{
    /// <summary>
    /// Both modes are declared, and SetFlow, State1 and State8 branch on _automation.TestMode:
    /// sound takes the yes/correct path and logic takes the no/incorrect path.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.sound)]
    [AutomationMode(TestModes.logic)]
    public class Test_IntroToFablesAndFolktales : Activities.IntroToFablesAndFolktales.IntroToFablesAndFolktales
    {
        private IAutomation _automation;
        private readonly ILogger _logger;
        private string _imageBeingCompared;
        private string _imageName;

        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Starts at -1 so no switch case matches before a state has run; each state overwrites it
        /// from StateManager.Interaction before calling the base method, so its switch acts on the
        /// interaction read at entry.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set after the first post in state 500 so PostFinalResult runs once; later visits to that
        /// interaction call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is passed through VerifyFlowAtEnd, whose return value becomes the posted
        /// verdict.
        /// </summary>
        private bool _passed = true;
        private Dictionary<string, object> listScriptString = null;

        //determines how many question boxes there are
        private List<ISprite> boxes;
        //determines what the correct answer is 
        private int correct;
        //determines the incorrect answer, which must be determined after the correct
        //answer is determined
        private int incorrect;

        //for adding incorrect answers
        private List<int> incorrectList;
        //for counting the number of boxes
        private int boxesCount = 0;
        //for counting the number of incorrect answers
        private int incorrectCount = 0;

        /// <summary>
        /// SetFlow is called last so the expected keys go into _automation.Flow after
        /// SetupAutomation has run and the state has been reset to 0; if TestMode is neither sound
        /// nor logic, only the 100, 250 and 300 keys are registered.
        /// </summary>
        public Test_IntroToFablesAndFolktales(ActivityDependencies dependencies, IAutomation auto, IAudioSyncHighlighterFactory iAudioSyncHighlighterFactory, IMultipleChoiceFactory multipleChoiceFactory)
            : base(dependencies, iAudioSyncHighlighterFactory, multipleChoiceFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            SetFlow();
        }

        #region INTRO
        /// <summary>
        /// Intro state: interaction 0 records the flow check, interaction 6 answers the yes/no
        /// prompt according to mode, and interaction 7 lets go of the mouse if that click is still
        /// being processed.
        /// </summary>
        [StateAttribute(100)]
        public void State1()
        {
            // Checked before anything else, so an ended run hands over to LetsGo without calling
            // the base state method; every driven state below starts the same way.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try keeps an exception from Intro from skipping the switch below and
                // logs it as an activity error, while the outer catch logs failures of the
                // automation's own steps as automation errors.
                try
                {
                    Intro();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        // Sound mode picks yes, matching the 101.0 key SetFlow registers for
                        // sound; logic mode picks no, matching the 102.0 key registered for logic.
                        if (_automation.TestMode == TestModes.sound)
                        {
                            _automation.Controller.ClickOnSprite(test_yesButton, true);
                        }
                        if (_automation.TestMode == TestModes.logic)
                        {
                            _automation.Controller.ClickOnSprite(test_noButton, true);
                        }
                        break;
                    case 7:
                        // The release is sent only while the press from interaction 6 is still
                        // being processed, so nothing is released when no click is pending.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0,true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Runs YesAnswerChoice with no automated input; its 101.0 key is registered only for sound
        /// mode.
        /// </summary>
        [StateAttribute(101)]
        public void State2()
        {
            _automation.EmptyAutomationState(YesAnswerChoice, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Runs NoAnswerChoice with no automated input; its 102.0 key is registered only for logic
        /// mode.
        /// </summary>
        [StateAttribute(102)]
        public void State3()
        {
            _automation.EmptyAutomationState(NoAnswerChoice, StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region BACKGROUND
        /// <summary>
        /// Background state, expected as 200.0 in both modes.
        /// </summary>
        [StateAttribute(200)]
        public void State4()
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
                    Background();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Advances by calling the base OnMoveOnButton directly rather than clicking a
                    // sprite through the controller.
                    case 8:
                        OnMoveOnButton();
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region READING
        /// <summary>
        /// Runs ReadingState under state 250 without input; State6 calls the same method under
        /// state 300, and SetFlow expects both 250.0 and 300.0.
        /// </summary>
        [StateAttribute(250)]
        public void State5()
        {
            _automation.EmptyAutomationState(ReadingState, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(300)]
        public void State6()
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
                    ReadingState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 6 of the reading state advances through OnMoveOnButton, as the
                    // background state does at interaction 8.
                    case 6:
                        OnMoveOnButton();
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region ANSWER
        /// <summary>
        /// Runs QuestionComponent with no input; 400.0 is expected in both modes.
        /// </summary>
        [StateAttribute(400)]
        public void State7()
        {
            _automation.EmptyAutomationState(QuestionComponent, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Answer state: at interaction 7 it chooses and clicks a box, and at interaction 8 it
        /// releases that click if it is still being processed.
        /// </summary>
        [StateAttribute(401)]
        public void State8()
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
                    ReadAnswers();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 7:
                        // The answers list is stored here and not refreshed later, so the
                        // follow-up clicks in states 404 and 405 index this same list.
                        boxes = test_multipleChoice.Answers ( );
                        //sets the correct answer
                        if (_automation.TestMode == TestModes.sound)
                        {
                            correct = test_multipleChoice.CorrectAnswer();
                            _automation.Controller.ClickOnSprite(boxes[correct], true);
                        }
                        //sets an incorrect answer
                        if (_automation.TestMode == TestModes.logic)
                        {
                            // Logic mode collects every index except the correct one, in ascending
                            // order. With four boxes and correct = 2, incorrectList is [0, 1, 3],
                            // so the first wrong click goes to box 0.
                            correct = test_multipleChoice.CorrectAnswer();
                            incorrectList = new List<int>();
                            for (int i = 0; i < boxes.Count; i++)
                            {
                                if (correct != i)
                                {
                                    incorrectList.Add(i);
                                }
                            }
                            // Clicks only when no wrong answer has been tried in this round. The
                            // count goes from 0 to 1 here, from 1 to 2 in state 404 and back to 0
                            // in state 405, so each of those states fires its click once. With a
                            // single box incorrectList is empty, and the outer catch logs the
                            // index error.
                            if (incorrectCount == 0)
                            {
                                incorrect = incorrectList[0];
                                _automation.Controller.ClickOnSprite(boxes[incorrect], true);
                                incorrectCount = 1;
                            }
                        }
                        break;
                    // Releases the button pressed at interaction 7 if that click is still in
                    // progress.
                    case 8:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0,true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Runs after an answer has been selected: interaction 1 presses the check button and
        /// interaction 2 releases it if it is still held; 402.0 is expected in both modes.
        /// </summary>
        [StateAttribute(402)]
        public void State9()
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
                    SelectedButton();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        //clicks the check button
                        _automation.Controller.ClickOnSprite(test_checkbutton, true);
                        break;
                    case 2:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Runs Correct with no input; 403.0 is expected in both modes, because logic mode also
        /// finishes its question with a correct click in state 405.
        /// </summary>
        [StateAttribute(403)]
        public void State10()
        {
            _automation.EmptyAutomationState(Correct, StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region INCORRECT
        /// <summary>
        /// Timed-out state 407 has no key in SetFlow; at interaction 1 it adds its own 407.0 key
        /// with the same false value SetFlow uses.
        /// </summary>
        [StateAttribute(407)]
        public void State11()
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
                    TimedOutWithoutInput();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // The ContainsKey check lets the state reach interaction 1 more than once
                    // without adding the key a second time.
                    case 1:
                        //as there is no check button in this state 
                        //adds the interaction to test that this state works
                        if (!(_automation.Flow.ContainsKey(string.Format("{0}.{1}", 407, 0))))
                            _automation.Flow.Add(string.Format("{0}.{1}", 407, 0), false);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// First incorrect-feedback state, 404, registered only for logic mode; after the flow
        /// check at interaction 0 it clicks the second wrong box while incorrectCount is 1.
        /// </summary>
        [StateAttribute(404)]
        public void State12()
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
                    First_Incorrect();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // incorrectList[1] needs at least two wrong answers, so three or more
                        // boxes: with [0, 1, 3] this clicks box 1. With fewer boxes the index
                        // throws, and the outer catch logs it.
                        if (incorrectCount == 1)
                        {
                            //sets incorrect to the next incorrect answer
                            incorrect = incorrectList[1];
                            //clicks on the next incorrect box
                            _automation.Controller.ClickOnSprite(boxes[incorrect], true);
                            //ensures that we move onto the next incorrect answer and not a 
                            //correct or move on button, which would lead to automation showing
                            //the game is incomplete and thus timing out
                            incorrectCount = 2;
                        }
                        break;
                    // Releases the second wrong click if the controller is still processing it.
                    case 1:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0,true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Second incorrect-feedback state, 405, registered only for logic mode; once both wrong
        /// clicks are done, interaction 0 clicks the correct box so the question can finish.
        /// </summary>
        [StateAttribute(405)]
        public void State13()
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
                    Second_Incorrect();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (incorrectCount == 2)
                        {
                            // Any still-processing press is released before the new click; correct
                            // is read again from test_multipleChoice rather than reusing the value
                            // stored in state 401.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            //clicks the correct box to continue the automation
                            correct = test_multipleChoice.CorrectAnswer();
                            _automation.Controller.ClickOnSprite(boxes[correct], true);
                            // Resetting to 0 reopens the guard in state 401, so a later question
                            // starts again with a wrong click.
                            incorrectCount = 0;
                        }
                        break;
                    case 1:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion

        #region WRAPUP
        /// <summary>
        /// Wrap-up state, expected as 500.0 in both modes; its interaction 8 ends the test.
        /// </summary>
        [StateAttribute(500)]
        public void State14()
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
                    WrapUp();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        // The first visit runs VerifyFlowAtEnd over the accumulated flow, logs the
                        // verdict with DataSet and posts it; _posted makes every later visit call
                        // AutomationLetsGo instead of posting again.
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion

        #region OTHER
        /// <summary>
        /// States call this when CheckToEndActivity reports that the run should end; it passes the
        /// activity itself to the automation's LetsGo.
        /// </summary>
        public override void LetsGo()
        {
            _automation.LetsGo(this);
        }

        //creates the flow for each of the test modes
        private void SetFlow()
        {
            //ensure that these are in the flow for each list
            //order doesn't matter
            _automation.Flow.Add(string.Format("{0}.{1}", 100, 0), false);
            // Keys use the "state.interaction" format, so state 300 at interaction 0 becomes
            // "300.0"; these three keys are expected in every mode.
            _automation.Flow.Add(string.Format("{0}.{1}", 300, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 250, 0), false);
            // Sound mode expects the yes branch (101) and goes straight from 402 to 403, without
            // 404 or 405.
            if(_automation.TestMode == TestModes.sound)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 101, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 200, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 400, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 401, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 402, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 403, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 500, 0), false);
            }
            // Logic mode expects the no branch (102) and both incorrect states, 404 and 405,
            // alongside 403; 407 is absent here and is added only at run time by State11.
            if(_automation.TestMode == TestModes.logic)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 102, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 200, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 400, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 401, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 402, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 404, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 403, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 405, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 500, 0), false);
            }
        }
        #endregion
    }
}
