/*
 * Runs the ConectandoLaLectura activity under automated test by overriding each of its states.
 * Every override first runs the activity's own state code, then acts on chosen interaction
 * numbers: it reports visits to the automation's flow check or simulates the learner's clicks for
 * the current test mode. The constructor fills the automation's Flow table with the states each
 * mode should pass through, and the Reward state settles, logs and posts the verdict at the end.
 * Answers are clicked through ClickWord, which does one mouse step per call, so completing an
 * answer takes four calls from the same User interaction. Test-logic failures are gathered in
 * _passed, while exceptions set the automation's Passed and EndTest directly.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ConectandoLaLectura;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_ConectandoLaLectura
{
	/// <summary>
	/// Script class for the Conectando La Lectura activity.
	/// </summary>
	[AutomationActivityTest]
    [AutomationMode(TestModes.AllCorrect, Common.Language.Spanish, true)]
    [AutomationMode(TestModes.AllIncorrect, Common.Language.Spanish, true)]
    [AutomationMode(TestModes.Interactivity, Common.Language.Spanish, true)]
    [AutomationMode(TestModes.AutomaticallyVerifyCorrect, 1, true)]
    [AutomationMode(TestModes.AutomaticallyVerifySounds, 1, true)]
    [AutomationMode(TestModes.Verify, 1, true)]
    [AutomationMode(TestModes.RequireInteraction, false)]
    public class Test_ConectandoLaLectura 
        : ConectandoLaLectura.ConectandoLaLectura
	{
        /// <summary>
        /// The interactions of ConectandoLaLectura's states that this test acts in: each state's
        /// first (Setup), the one where a state waits for the answer after enabling input (User),
        /// and the reward's wait for the Next button (PostRewardTime).
        /// </summary>
        private static class IntroInteractions
        {
            public const int Setup = 0;
        }

        private static class QuestionInteractions
        {
            public const int Setup = 0;
            /// <summary>
            /// Interaction 4 is the User step in Question and in both incorrect states, where the
            /// answer is clicked.
            /// </summary>
            public const int User = 4;
        }

        private static class CorrectInteractions
        {
            public const int Setup = 0;
        }

        private static class FirstIncorrectInteractions
        {
            public const int Setup = 0;
            public const int User = 4;
        }

        private static class SecondIncorrectInteractions
        {
            public const int Setup = 0;
            public const int User = 4;
        }

        private static class RewardInteractions
        {
            public const int Setup = 0;
            /// <summary>
            /// Reward's interaction 5 is where the verdict is settled and posted, one step per
            /// entry; see Reward_State.
            /// </summary>
            public const int PostRewardTime = 5;
        }

        /// <summary>
		/// The automation handler.
		/// </summary>
		private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the dependencies that are also passed to the base activity.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Positions in test_targetBoxes that the test clicks for the correct, first wrong and
        /// second wrong answer; Question's Setup sets them to 0, 1 and 2 for every question.
        /// </summary>
        private int _correctIndexValue;
        private int _firstIncorrectIndexValue;
        private int _secondIncorrectIndexValue;

        /// <summary>
        /// Set once all four reward steps have run; after that, PostRewardTime only calls
        /// AutomationLetsGo.
        /// </summary>
        private bool _posted;
        /// <summary>
        /// Interaction number read at the start of each state; -1 matches no case before the first
        /// state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// The test's own verdict. Mode mismatches set it false, VerifyFlowAtEnd may replace it,
        /// and PostFinalResult posts it. Exceptions set _automation.Passed instead.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Step of ClickWord's sequence, from 0 to 4; reset to 0 at the Setup of Question and of
        /// both incorrect states so each answer starts with the word press.
        /// </summary>
        private int _switchClickWord;

        private Dictionary<string,object> _listScriptString = null;
        /// <summary>
        /// True once SecondIncorrect has pushed the correct answer, so Correct's Setup can tell a
        /// forced correct answer from one the all-wrong modes should not reach on their own.
        /// </summary>
        private bool _forcedCorrect;

        public Test_ConectandoLaLectura(ActivityDependencies dependencies,
            ISpanishRewardScreenFactory spanishRewardScreen, IProgressDotsFactory progressDots, 
            IAutomation auto)
            : base(dependencies, spanishRewardScreen, progressDots)
		{
            _automation = auto;
            _logger = dependencies.Logger;
            
            // Runs before SetFlow, which reads the handler's TestMode and adds to its Flow table.
            _automation.SetupAutomation(this, true);

            SetFlow();

            _logger.Info(String.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
                        ValneRex.Static.Student.L1, _automation.TestMode));
		}

        [State(Intro)]
        public void Intro_State()
        {
            // When the automation says the activity should end, the state's own code is skipped
            // and LetsGo moves on; every state below opens with the same check.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // Exceptions from the activity's own state code are counted as a product
                    // failure and end the test, yet the switch below still runs for the same
                    // interaction.
                    try
                    {
                        base.Intro_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)IntroInteractions.Setup:
                            // Reports this state's first interaction to the automation's flow
                            // check; SetFlow registered a "{state}.0" entry for each state the
                            // mode expects.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // A supplied script is kept only outside sequence runs. In sequence
                            // runs it is ignored even when present.
                            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                            {
                                _logger .Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                _listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // Catches errors in the test code itself. The format's arguments put the
                    // message at index 2 and the automation state at index 3, so the text shows
                    // the automation state last.
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(Question)]
        public void Question_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Question_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        
                        case (int)QuestionInteractions.Setup:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Resets the answer positions and the click step for each new
                            // question, and clears _forcedCorrect so a previous question's forced
                            // answer can't excuse this one.
                            _correctIndexValue = 0;
                            _firstIncorrectIndexValue = 1;
                            _secondIncorrectIndexValue = 2;
                            _switchClickWord = 0;
                            _forcedCorrect = false;
                            break;
                        // Each mode picks which box to answer with; since ClickWord does one mouse
                        // step per call, this interaction must run four times to press the word,
                        // release, press done and release. Example: AllIncorrect clicks box 1,
                        // which leads to FirstIncorrect.
                        case (int)QuestionInteractions.User:
                            
                            if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AutomaticallyVerifyCorrect ||
                                _automation.TestMode == TestModes.RequireInteraction)
                            {
                                ClickWord(_correctIndexValue);
                            }
                            if (_automation.TestMode == TestModes.AllIncorrect || _automation.TestMode == TestModes.AutomaticallyVerifySounds)
                            {
                                ClickWord(_firstIncorrectIndexValue);
                            }

                            if (_automation.TestMode == TestModes.Interactivity || _automation.TestMode == TestModes.Verify)
                            {
                                ClickWord(_firstIncorrectIndexValue);
                            }

                            // Script mode asks the automation whether this question should be
                            // answered right, keyed by the question number as text. A wrong answer
                            // adds FirstIncorrect.0 to the expected flow, since SetFlow gives
                            // script runs only the correct path; ContainsKey keeps repeated calls
                            // and later questions from adding it twice.
                            if (_automation.TestMode == TestModes.AutomaticallyVerifyScript)
                            {
                                if (_automation.GetAnswer(test_currQuestion.ToString()))
                                    ClickWord(_correctIndexValue);
                                else
                                {
                                    ClickWord(_firstIncorrectIndexValue);

                                    if (!_automation.Flow.ContainsKey (String .Format ("{0}.0", FirstIncorrect)))
                                        _automation.Flow.Add(String .Format ("{0}.0", FirstIncorrect), false);
                                }
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(Correct)]
        public void Correct_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Correct_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)CorrectInteractions.Setup:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // In the two all-wrong modes, Correct is expected only after
                            // SecondIncorrect forces it; arriving with _forcedCorrect still false
                            // marks the run failed.
                            if ((_automation.TestMode == TestModes.AllIncorrect && !_forcedCorrect) ||
                                (_automation.TestMode == TestModes.AutomaticallyVerifySounds && !_forcedCorrect))
                            {
                                _logger.Error("In AllIncorrect test mode and answered correctly without being forced to the correct answer in state 5.4.");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.FirstIncorrect_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)FirstIncorrectInteractions.Setup:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Restarts ClickWord so the next answer begins with a fresh word
                            // press.
                            _switchClickWord = 0;
                            
                            break;
                        case (int)FirstIncorrectInteractions.User:
                            // Modes that always answer correctly should not reach this User step,
                            // so arriving here fails the run and no click is made for them.
                            if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AutomaticallyVerifyCorrect ||
                                _automation.TestMode == TestModes.RequireInteraction)
                            {
                                _logger.Error("Test mode is AllCorrect and we have selected an incorrect answer. In State 4 - First Incorrect.");
                                _passed = false;
                            }
                            // All-wrong modes take the third box for a second miss; Interactivity
                            // and Verify recover with the correct box and go on to Correct.
                            if (_automation.TestMode == TestModes.AllIncorrect || _automation.TestMode == TestModes.AutomaticallyVerifySounds)
                            {
                                ClickWord(_secondIncorrectIndexValue);
                            }

                            if (_automation.TestMode == TestModes.Interactivity || _automation.TestMode == TestModes.Verify)
                            {
                                ClickWord(_correctIndexValue);
                            }

                            if (_automation.TestMode == TestModes.AutomaticallyVerifyScript)
                            {
                                // If the script wanted this question answered right, being here is
                                // a failure. Otherwise the second wrong answer is clicked and
                                // SecondIncorrect.0 is added to the expected flow, guarded against
                                // repeats as in Question.
                                if (_automation.GetAnswer(test_currQuestion.ToString()))
                                {
                                    _logger.Error("Test mode is AllCorrect and we have selected an incorrect answer. In State 4 - First Incorrect.");
                                    _passed = false;
                                }
                                else
                                {
                                    ClickWord(_secondIncorrectIndexValue);

                                    if (!_automation.Flow.ContainsKey (String .Format ("{0}.0", SecondIncorrect)))
                                        _automation.Flow.Add(String .Format ("{0}.0", SecondIncorrect), false);
                                }
                                    
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SecondIncorrect_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)SecondIncorrectInteractions.Setup:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            _switchClickWord = 0;

                            break;
                        case (int)SecondIncorrectInteractions.User:
                            // Correct-answer modes that get here have missed twice and fail.
                            if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AutomaticallyVerifyCorrect ||
                                _automation.TestMode == TestModes.RequireInteraction)
                            {
                                _logger.Error("Test mode is AllCorrect and we have selected an incorrect answer twice. In State 5 - Second Incorrect.");
                                _passed = false;
                            }

                            // Every mode ends this state by clicking the correct box. The flag is
                            // set first so that Correct's Setup accepts the answer in the
                            // all-wrong modes.
                            _forcedCorrect = true;
                            ClickWord(_correctIndexValue);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(Reward)]
		public void Reward_State()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Reward_State();
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, exc.Message));
                        _logger.Error(exc.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }
                    switch (_currentInteraction)
                    {
                        case (int)RewardInteractions.Setup:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        case (int)RewardInteractions.PostRewardTime:
                            // Settles the result over successive entries of this interaction, one
                            // step per entry chosen by _automation.State: 0 runs the end-of-run
                            // flow check, 1 logs the verdict, 2 posts it, and 3 sets _posted.
                            // Example: starting from State 0, four entries post the result and a
                            // fifth calls AutomationLetsGo.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // The current verdict goes in and the return value
                                        // replaces it, so the logged and posted result includes
                                        // the end-of-run flow check.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        ++_automation.State;
                                        break;

                                    case 1:
                                        _logger.Info("Final result: (" + _passed + "),  TestMode: (" +
                                                    _automation.TestMode.ToString() + "),  Dataset: (" +
                                                    DataSet + ")");
                                        ++_automation.State;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        ++_automation.State;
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
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc.Message, _automation.State));
                    _logger.Error(exc.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
		}

        /// <summary>
        /// Performs one step of an answer per call, chosen by _switchClickWord: press on the target
        /// box at indexValue, release mouse button 0, press on the done button, then release again.
        /// After the last step the counter is 4, and further calls do nothing until a Setup resets
        /// it. indexValue is read only on the first step, so later calls finish that step's box
        /// even if they pass another index.
        /// </summary>
        private void ClickWord(int indexValue)
        {
            switch (_switchClickWord)
            {
                case 0:
                    _automation.Controller.ClickOnSprite(test_targetBoxes[indexValue], true);
                    ++_switchClickWord;
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    ++_switchClickWord;
                    break;
                case 2:
                    _automation.Controller.ClickOnSprite(test_doneButton, true);
                    ++_switchClickWord;
                    break;
                case 3:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    ++_switchClickWord;
                    break;
            }
        }

        /// <summary>
        /// Adds "{state}.0" entries, each starting false, for the states the current test mode
        /// should pass through. A single mode matches only one branch, so no key is added twice
        /// here. Script mode starts with the correct path only, and its incorrect states are added
        /// when its answers go wrong.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AutomaticallyVerifyCorrect ||
                _automation.TestMode == TestModes.RequireInteraction)
            {
                _automation.Flow.Add(String.Format("{0}.0", Intro), false);
                _automation.Flow.Add(String.Format("{0}.0", Question), false);
                _automation.Flow.Add(String.Format("{0}.0", Correct), false);

                _automation.Flow.Add(String .Format("{0}.0", Reward), false);
            }
            if (_automation.TestMode == TestModes.AllIncorrect || _automation.TestMode == TestModes.AutomaticallyVerifySounds)
            {
                _automation.Flow.Add(String.Format("{0}.0", Intro), false);
                _automation.Flow.Add(String.Format("{0}.0", Question), false);
                // Correct is expected here too, because SecondIncorrect always ends by forcing the
                // correct answer.
                _automation.Flow.Add(String.Format("{0}.0", Correct), false);
                _automation.Flow.Add(String.Format("{0}.0", FirstIncorrect), false);
                _automation.Flow.Add(String .Format("{0}.0", SecondIncorrect), false);

                _automation.Flow.Add(String .Format("{0}.0", Reward), false);
            }
            if (_automation.TestMode == TestModes.Interactivity || _automation.TestMode == TestModes.Verify)
            {
                _automation.Flow.Add(String.Format("{0}.0", Intro), false);
                _automation.Flow.Add(String.Format("{0}.0", Question), false);
                _automation.Flow.Add(String.Format("{0}.0", Correct), false);
                // These modes miss once and then answer correctly, so SecondIncorrect is not
                // expected.
                _automation.Flow.Add(String.Format("{0}.0", FirstIncorrect), false);

                _automation.Flow.Add(String.Format("{0}.0", Reward), false);
            }
            if (_automation.TestMode == TestModes.AutomaticallyVerifyScript)
            {
                _automation.Flow.Add(String.Format("{0}.0", Intro), false);
                _automation.Flow.Add(String.Format("{0}.0", Question), false);
                _automation.Flow.Add(String.Format("{0}.0", Correct), false);

                _automation.Flow.Add(String .Format("{0}.0", Reward), false);
            }
        }
	}
}
