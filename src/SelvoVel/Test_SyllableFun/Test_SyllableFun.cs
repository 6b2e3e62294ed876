/*
 * Runs the SyllableFun activity under test automation through a single wrapped Intro state. Each
 * call checks whether to end, runs the base Intro while logging its errors, and checks the flow at
 * interaction 0. At interaction 3 it verifies and posts the final result once, then hands back
 * with AutomationLetsGo on later calls.
 */
using System;
using SelvoVel.SyllableFun;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;

namespace SelvoVel.Test_SyllableFun
{
	[AutomationActivityTestAttribute()]
	public class Test_SyllableFun : SyllableFun.SyllableFun
	{
		/// <summary>
		/// The test's own steps (the automation state); a run starts at IntroAudio_0.
		/// </summary>
		private static class AutomationStates
		{
			/// <summary>
			/// The constructor sets _automation.State to this, though nothing else in this class
			/// reads it.
			/// </summary>
			public const int IntroAudio_0 = 0;
		}

		/// <summary>
		/// The interaction numbers the test switches on, by name.
		/// </summary>
		private static class SequenceCounter
		{
			public const int _zero = 0;
			public const int _one = 1;
			public const int _two = 2;
			public const int _three = 3;
			public const int _four = 4;
		}

		/// <summary>
		/// SyllableFun's state numbers, by the names this test gives them.
		/// </summary>
		private static class States
		{
			public const int Intro = IntroState;
		}

		#region Private Variables
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		#endregion
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
        /// <summary>
        /// Captured before base.Intro runs, so the switch acts on the interaction at entry; -1
        /// matches no case.
        /// </summary>
        private int _currentInteraction = -1;
        private bool _posted = false;
        private bool _passed = true;
        #region Constructor
        public Test_SyllableFun(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
			//Always set the activity to 0 when starting an activity
			_automation.State = AutomationStates.IntroAudio_0;
			// SetFlow is called after SetupAutomation and the state reset, so the single flow key
			// is added to the automation already prepared for this instance.
			SetFlow();
		}
		#endregion
		#region States
		[StateAttribute((int)States.Intro)]
		public void Intro()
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
                        base.Intro();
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
                            // Unlike SyllableDrop's Final, posting happens within one call, in the
                            // order verify, mark posted, log, post. Because _posted is set before
                            // logging and posting, an exception in either is logged by the outer
                            // catch and the post is not attempted again.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);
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
		#endregion
        #region AutomationFunctions
        private void SetFlow()
        {
            // The only expected key is Intro at interaction 0, matching the VerifyFlow call above,
            // and it is added whatever the test mode.
            _automation.Flow.Add("" + (int) States.Intro + ".0", false);
        }
        #endregion
	}
}
