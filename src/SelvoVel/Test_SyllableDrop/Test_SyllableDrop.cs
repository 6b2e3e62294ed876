/*
 * Drives the SyllableDrop activity under test automation by wrapping its state handlers. Each
 * wrapper first asks the automation whether to end. Otherwise it runs the activity's own handler,
 * logging its errors without rethrowing them, and then acts on the current interaction number. At
 * interaction 0 it checks the expected flow, and at later interactions it clicks chutes, the
 * package or the check mark. The chute clicked depends on the test mode: active picks the correct
 * answer, passive picks a distractor, AccuracyMode follows a counter shared by the answer states,
 * and Randomized asks the automation using a per-question key built in QuestionSetup. Final then
 * verifies the recorded flow and posts a pass/fail result in a fixed order of steps.
 */
using System;
using SelvoVel.SyllableDrop;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_SyllableDrop
{
	[AutomationModeAttribute(TestModes.active, true)]
	[AutomationModeAttribute(TestModes.AccuracyMode, true)]
	[AutomationActivityTestAttribute()]
    [AutomationModeAttribute(TestModes.passive, true)]
    public class Test_SyllableDrop : SyllableDrop.SyllableDrop
	{
        /// <summary>
        /// The test's own steps (the automation state); a run starts at IntroAudio_0.
        /// </summary>
        private static class AutomationStates
        {
            /// <summary>
            /// The constructor resets _automation.State to this value, and Final later reads the
            /// same _automation.State as its posting step (0 to 3), so a run starts posting from
            /// step 0.
            /// </summary>
            public const int IntroAudio_0 = 0;
        }

        /// <summary>
        /// The interaction numbers the test switches on, by name.
        /// </summary>
        private static class SequenceCounter
        {
            /// <summary>
            /// These are interaction numbers, not counts: each handler's switch acts only on the
            /// values it names, and any other interaction runs just the base handler.
            /// </summary>
            public const int _zero = 0;
            public const int _one = 1;
            public const int _two = 2;
            public const int _three = 3;
            public const int _four = 4;
        }

        /// <summary>
        /// SyllableDrop's state numbers, by the names this test gives them.
        /// </summary>
        private static class States
        {
            /// <summary>
            /// These alias the base class's state constants, so the StateAttribute tags, the
            /// VerifyFlow calls and the flow keys built in SetFlow all use the base activity's own
            /// numbers.
            /// </summary>
            public const int Correct = CorrectState;
            public const int FinalAndProgress = FinalState;
            public const int FirstIncorrect = FirstIncorrectState;
            public const int FirstQuestionInstruction = FirstQuestionInstructionState;
            public const int FirstQuestionInstruction2 = FirstQuestionInstruction2State;
            public const int Instruction = InstructionState;
            public const int Intro = IntroState;
            public const int QuestionSetup = QuestionSetupState;
            public const int SecondIncorrect = SecondIncorrectState;
        }

		#region Private Variables
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
        /// <summary>
        /// This is the Randomized-mode key passed to GetAnswer: the question's correct answer as
        /// text followed by a per-question letter. It is set at interaction 0 of QuestionSetup and
        /// read by the answer states of that question.
        /// </summary>
        private string _CorrectPlusCurrentWord;
        /// <summary>
        /// The letter taken for the current question from QuestionSetup's seven-letter list.
        /// </summary>
        private string _dataDrivenCount;
		#endregion
        /// <summary>
        /// Reads and writes the automation's EndTest flag directly and holds no value of its own.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
        /// <summary>
        /// Captured before the base handler runs, so each switch acts on the interaction at entry
        /// rather than on whatever StateManager holds after the base call; the starting value -1
        /// matches no case.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once the final result has been posted; from then on Final only calls
        /// AutomationLetsGo at interaction 2.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Overall verdict. It starts true and is replaced by VerifyFlowAtEnd's answer before it is
        /// logged and posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// AccuracyMode step counter shared by FirstQuestion2Instruction, Instruction,
        /// FirstIncorrect and SecondIncorrect. The transitions are: 0→1 on a wrong click in an
        /// instruction state, 1→2 on a correct click in FirstIncorrect, 2→3 on a wrong click in
        /// Instruction, 3→4 on a correct click in SecondIncorrect, and 4→0 on a correct click in
        /// Instruction.
        /// </summary>
        private int _RandomCount = 0;
        /// <summary>
        /// Index into QuestionSetup's letter list, advanced once per Randomized question setup: the
        /// first question gets "a", the second "b".
        /// </summary>
        private int letterCount = 0;
        #region Constructor
        /// <summary>
        /// SetFlow runs last and branches on _automation.TestMode, so the automation is set up with
        /// this instance and its state reset before the expected flow is filled.
        /// </summary>
        public Test_SyllableDrop(ActivityDependencies dependencies, IAutomation auto, IProgressDotsFactory progressDotsFactory) : base(dependencies, progressDotsFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			//Always set the activity to 0 when starting an activity
			_automation.State = AutomationStates.IntroAudio_0;
			SetFlow();
		}
		#endregion
		#region States
		[StateAttribute((int)States.Intro)]
		public void Intro()
		{
            // Intro takes no scripted input, so the base handler is handed to EmptyAutomationState
            // together with the current state and interaction, instead of using the wrapper
            // pattern of the other states.
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
		}
		[StateAttribute((int)States.QuestionSetup)]
		public void QuestionSetup()
		{
            // When the automation says the activity should end, the base handler is skipped and
            // LetsGo is called instead; the same guard opens each wrapper except Intro and
            // Correct.
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // Errors from the activity's own handler are logged as activity errors and
                    // swallowed, so the scripted input below still runs; the outer catch only logs
                    // failures in the automation steps themselves.
                    try
                    {
                        base.QuestionSetup();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            // Each wrapped state checks the flow at interaction 0, passing the
                            // same state number that SetFlow used for its "state.0" key.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Randomized only: this builds the question's GetAnswer key. With
                            // test_correctAnswer printing as 12 and letterCount at 0,
                            // _dataDrivenCount is "a" and the key is "12a"; letterCount then
                            // becomes 1, so the next setup uses "b".
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                string[] _letterglue = new [] { "a", "b", "c", "d", "e", "f", "g" };
                                _dataDrivenCount = _letterglue[letterCount];
                                _CorrectPlusCurrentWord = test_correctAnswer.ToString() + _dataDrivenCount;
                                letterCount++;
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
		[StateAttribute((int)States.FirstQuestionInstruction)]
		public void FirstQuestionInstruction()
		{
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.FirstQuestionInstruction();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The package sprite is pressed at interaction 3, and at interaction 4 any
                        // press still being processed is released on mouse button 0.
                        case SequenceCounter._three:
                            _automation.Controller.ClickOnSprite(test_package, true);
                            break;
                        case SequenceCounter._four:
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
		}
        [StateAttribute((int)States.FirstQuestionInstruction2)]
        public void FirstQuestion2Instruction()
        {
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.FirstQuestion2Instruction();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The chute is picked by mode: active takes the correct answer and passive
                        // takes distractors[1]. AccuracyMode takes distractors[0] only while
                        // _RandomCount is 0, moving it to 1. Randomized takes the correct answer
                        // or distractors[0], as GetAnswer decides for this question's key.
                        // TestMode holds one value, so at most one click is made, and none in
                        // AccuracyMode at other counter values.
                        case SequenceCounter._three:
                            if (_automation.TestMode == TestModes.active)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                            }
                        
                            if (_automation.TestMode == TestModes.passive)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[1]), true);
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 0)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                                _RandomCount=1;
                            }
                        
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                if (_automation.GetAnswer(_CorrectPlusCurrentWord))
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                                }
                            }
                            break;
                        case SequenceCounter._four:
                            // Interaction 4 submits through ClickCheckMark, which releases a held
                            // press instead of clicking if one is still in progress.
                            ClickCheckMark();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        [StateAttribute((int)States.Instruction)]
        public void Instruction()
        {
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Instruction();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case SequenceCounter._three:
                            // The mode choice matches FirstQuestion2Instruction, except that
                            // AccuracyMode acts at three counter values: 0 clicks distractors[0]
                            // (to 1), 2 clicks distractors[0] (to 3) and 4 clicks the correct
                            // answer (back to 0). The ifs are tested in sequence, and each new
                            // value is one that no later if matches, so one call makes one click.
                            if (_automation.TestMode == TestModes.active)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                            }
                        
                            if (_automation.TestMode == TestModes.passive)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[1]), true);
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 0)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                                _RandomCount=1;
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 2)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                                _RandomCount=3;
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 4)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                _RandomCount=0;
                            }
                        
                            // In Randomized mode a wrong pick here uses distractors[1], whereas
                            // FirstQuestion2Instruction uses distractors[0].
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                if (_automation.GetAnswer(_CorrectPlusCurrentWord))
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[1]), true);
                                }
                            }
                            break;
                        case SequenceCounter._four:
                            ClickCheckMark();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
		}
		[StateAttribute((int)States.Correct)]
		public void Correct()
		{
            // Correct, like Intro, has neither a switch nor the end-activity guard here;
            // everything goes through EmptyAutomationState.
            _automation.EmptyAutomationState(base.Correct, StateManager.State, StateManager.Interaction);
		}
		[StateAttribute((int)States.FirstIncorrect)]
		public void FirstIncorrect()
		{
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.FirstIncorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Passive clicks distractors[0] and active makes no click. AccuracyMode
                        // clicks the correct answer at count 1 (to 2) or distractors[1] at count
                        // 3, where the count stays 3 for SecondIncorrect. Randomized clicks
                        // distractors[0] only when GetAnswer returns false for the key.
                        case SequenceCounter._three:
                            if (_automation.TestMode == TestModes.passive)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 1)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                _RandomCount=2;
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 3)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[1]), true);
                            }
                        
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                if (!_automation.GetAnswer(_CorrectPlusCurrentWord))
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_distractors[0]), true);
                                }
                            }
                            break;
                        case SequenceCounter._four:
                            ClickCheckMark();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
		}
		[StateAttribute((int)States.SecondIncorrect)]
		public void SecondIncorrect()
		{
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SecondIncorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The answer click here comes at interaction 1 rather than 3, and the
                        // release at interaction 2, with no check-mark click. Passive clicks the
                        // correct answer. AccuracyMode also clicks it at count 2, leaving the
                        // count unchanged, or at count 3, moving it to 4, the value at which
                        // Instruction clicks the correct answer and resets to 0. Randomized clicks
                        // it only when GetAnswer returns false.
                        case SequenceCounter._one:
                            if (_automation.TestMode == TestModes.passive)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 2)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                            }
                        
                            if (_automation.TestMode == TestModes.AccuracyMode && _RandomCount == 3)
                            {
                                _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                _RandomCount=4;
                            }
                        
                            if (_automation.TestMode == TestModes.Randomized)
                            {
                                if (!_automation.GetAnswer(_CorrectPlusCurrentWord))
                                {
                                    _automation.Controller.ClickOnSprite(GetChuteByNumber(test_correctAnswer), true);
                                }
                            }
                            break;
                        case SequenceCounter._two:
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
		}
		[StateAttribute((int)States.FinalAndProgress)]
		public void Final()
		{
            if (_automation.CheckToEndActivity())
                this.LetsGo();
            else
            {
                try
                {   
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Final();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case SequenceCounter._zero:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Posting runs as a step machine on _automation.State, starting from the 0
                        // the constructor set, with one step per call at interaction 2. Step 0
                        // replaces _passed with VerifyFlowAtEnd's verdict, 1 logs it with mode and
                        // dataset, 2 posts it, and 3 sets _posted. This order puts the verified
                        // verdict, not the initial true, into both the log and the post.
                        case SequenceCounter._two:
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet, false);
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
                                // Once posting is done, every later call at interaction 2 hands
                                // back through AutomationLetsGo.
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
        /// <summary>
        /// Tagged with state -9999 rather than a States alias, and it has no key in SetFlow and no
        /// VerifyFlow call. It runs the base reward screen and calls AutomationLetsGo only at
        /// interaction 53.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                this.LetsGo();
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
        #endregion
        #region AutomationFunctions
        /// <summary>
        /// Builds the expected flow as "state.interaction" keys, all for interaction 0 and all
        /// starting false; a state numbered 7 would give "7.0". Active lists seven states, without
        /// FirstIncorrect and SecondIncorrect, while passive, AccuracyMode and Randomized list the
        /// same nine. Only the branch for the single TestMode runs, so each key is added once, and
        /// any other mode leaves the flow empty.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.active)
            {
                _automation.Flow.Add("" + (int) States.Intro + ".0", false);
                _automation.Flow.Add("" + (int) States.QuestionSetup + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstQuestionInstruction + ".0", false);
                _automation.Flow.Add("" + (int)States.FirstQuestionInstruction2 + ".0", false);
                _automation.Flow.Add("" + (int) States.Instruction + ".0", false);
                _automation.Flow.Add("" + (int) States.Correct + ".0", false);
                _automation.Flow.Add("" + (int) States.FinalAndProgress + ".0", false);
            }

            if (_automation.TestMode == TestModes.passive)
            {
                _automation.Flow.Add("" + (int) States.Intro + ".0", false);
                _automation.Flow.Add("" + (int) States.QuestionSetup + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstQuestionInstruction + ".0", false);
                _automation.Flow.Add("" + (int)States.FirstQuestionInstruction2 + ".0", false);
                _automation.Flow.Add("" + (int) States.Instruction + ".0", false);
                _automation.Flow.Add("" + (int) States.Correct + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.SecondIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.FinalAndProgress + ".0", false);
            }

            if (_automation.TestMode == TestModes.AccuracyMode)
            {
                _automation.Flow.Add("" + (int) States.Intro + ".0", false);
                _automation.Flow.Add("" + (int) States.QuestionSetup + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstQuestionInstruction + ".0", false);
                _automation.Flow.Add("" + (int)States.FirstQuestionInstruction2 + ".0", false);
                _automation.Flow.Add("" + (int) States.Instruction + ".0", false);
                _automation.Flow.Add("" + (int) States.Correct + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.SecondIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.FinalAndProgress + ".0", false);
            }

            if (_automation.TestMode == TestModes.Randomized)
            {
                _automation.Flow.Add("" + (int) States.Intro + ".0", false);
                _automation.Flow.Add("" + (int) States.QuestionSetup + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstQuestionInstruction + ".0", false);
                _automation.Flow.Add("" + (int)States.FirstQuestionInstruction2 + ".0", false);
                _automation.Flow.Add("" + (int) States.Instruction + ".0", false);
                _automation.Flow.Add("" + (int) States.Correct + ".0", false);
                _automation.Flow.Add("" + (int) States.FirstIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.SecondIncorrect + ".0", false);
                _automation.Flow.Add("" + (int) States.FinalAndProgress + ".0", false);
            }
        }
        /// <summary>
        /// Each call either releases or presses, never both: a press still being processed is
        /// released, and the check mark sprite is pressed only when no click is in progress.
        /// </summary>
        private void ClickCheckMark()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_checkMark, true);
            }
        }
        #endregion
	}
}
