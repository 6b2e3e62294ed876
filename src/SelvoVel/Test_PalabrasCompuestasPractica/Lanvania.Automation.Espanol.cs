using System;
using SelvoVel;
using SelvoVel.PalabrasCompuestasPractica;
using ValneRex.Attributes;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Automation.Interface;
using System.Diagnostics;

namespace SelvoVel.Test_PalabrasCompuestasPractica
{
	/// <summary>
	/// Two automation modes are declared: a complete run in North American Spanish, and a
	/// first-and-last run in North American English with the last argument false.
	/// </summary>
	[AutomationModeAttribute(
		TestModes.Complete,
		Language.Spanish_NorthAmerican,
		true)]

    [AutomationModeAttribute(
        TestModes.FirstAndLast,
		Language.English_NorthAmerican,
        false)]

    [AutomationActivityTest]
	public class Test_PalabrasCompuestasPractica:PalabrasCompuestasPractica.PalabrasCompuestasPractica
	{
		private readonly IAutomation _automation;
		private readonly IAutomationDetector _automationDetector;
		private readonly ILogger _logger;
		/// <summary>
		/// Set once the final result has been posted from the last state.
		/// </summary>
		private bool posted = false;
		/// <summary>
		/// Starts at -1 so that it matches no interaction case until a state handler runs.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Starts as true and is only passed through VerifyFlowAtEnd when the final result is
		/// posted.
		/// </summary>
		private bool _passed = true;
		#region boilerplate
			/// <summary>
			/// Initializes a new instance of Activity
			/// </summary>
			public Test_PalabrasCompuestasPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
				: base(dependencies) {
				_automation = auto;
				_automationDetector = automationDetector;
				_logger = dependencies.Logger;
				// The second argument enables automated testing of this activity.
				_automation.SetupAutomation(this, true);				//	enable automated testing of this activity
                _automation.State = 0;
				//	User Interaction flow within each state
				_automation.Flow.Add(state_Start+"."+0);
				_automation.Flow.Add(state_OpenFirstFlap+"."+0);
				_automation.Flow.Add(state_OpenSecondFlap+"."+0);
				_automation.Flow.Add(state_OpenDemonstration+"."+0);
				_automation.Flow.Add(state_CloseBothFlaps+"."+0);

			}		//	public Test_PalabrasCompuestasPractica
		#endregion
		/// <summary>
		/// Starting the activity
		/// </summary>
		[State(state_Start)]
		public new void ActivityStart_State() {
			// Once automation says the activity should end, LetsGo is called in place of the
			// product code and any simulated input.
			if (_automation.CheckToEndActivity()) LetsGo();
			else {
			try {
			// The interaction is captured before the base state runs, so the switch below acts on
			// the interaction this state was entered with.
			_currentInteraction = StateManager.Interaction;
			//	Call the application code
			try {
				// A product exception posts a failed result but is not rethrown, so the simulated
				// actions below still run for this interaction.
				base.ActivityStart_State();
			} catch (Exception e) {
				_logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + 
					StateManager.Interaction + " Message: " + e.Message);
				_logger.Error(e.StackTrace);
				_automation.PostFinalResult(false);
			}
			//	Insert user actions to be simulated for each interaction
			switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				// One interaction either releases a click still being processed or starts a new
				// click on the first half, so pressing and releasing take two entries to this
				// interaction.
				case 7:
					if (_automation.Controller.IsProcessingClick) 
						_automation.Controller.ReleaseMouseButton(0, true);
					else
						_automation.Controller.ClickOnSprite(test_firstHalfRectangle,true,0);
					break;

			}		//	switch interaction
			} catch (Exception e) {
			_logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
					" Automation State " + _automation.State + " : " + e.Message);
				_logger.Error(e.StackTrace);
				_automation.PostFinalResult(false);
			}
			}		//	not ended
		}		//	State_Start

	/// <summary>
	/// Opening the first flap
	/// </summary>
	[State(state_OpenFirstFlap)]
	public new void OpenFirstFlap_State() {
		if (_automation.CheckToEndActivity()) LetsGo();
		else {
		try {
		_currentInteraction = StateManager.Interaction;
		//	Call the application code
		try {
			base.OpenFirstFlap_State();
		} catch (Exception e) {
			_logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + 
				StateManager.Interaction + " Message: " + e.Message);
			_logger.Error(e.StackTrace);
			_automation.PostFinalResult(false);
		}
		//	Insert user actions to be simulated for each interaction
		switch (_currentInteraction) {
			case 0:
				_automation.VerifyFlow(StateManager.State, _currentInteraction);
				break;
			// As in the start state: release a pending click, otherwise click the second half.
			case 6:
				if (_automation.Controller.IsProcessingClick) 
					_automation.Controller.ReleaseMouseButton(0, true);
				else
					_automation.Controller.ClickOnSprite(test_secondHalfRectangle,true,0);
				break;

		}		//	switch interaction
		} catch (Exception e) {
		_logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
				" Automation State " + _automation.State + " : " + e.Message);
			_logger.Error(e.StackTrace);

			_automation.PostFinalResult(false);
		}
		}		//	not ended
	}		//	State_OpenFirstFlap

	/// <summary>
	/// Opening the second flap
	/// </summary>
	[State(state_OpenSecondFlap)]
	public new void OpenSecondFlap_State() {
		if (_automation.CheckToEndActivity()) LetsGo();
		else {
		try {
		_currentInteraction = StateManager.Interaction;
		//	Call the application code
		try {
			base.OpenSecondFlap_State();
		} catch (Exception e) {
			_logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + 
				StateManager.Interaction + " Message: " + e.Message);
			_logger.Error(e.StackTrace);
			_automation.PostFinalResult(false);
		}
		//	Insert user actions to be simulated for each interaction
		switch (_currentInteraction) {
			// Only the flow entry is checked here; this state simulates no clicks.
			case 0:
				_automation.VerifyFlow(StateManager.State, _currentInteraction);
				break;
		}		//	switch interaction
		} catch (Exception e) {
		_logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
				" Automation State " + _automation.State + " : " + e.Message);
			_logger.Error(e.StackTrace);

			_automation.PostFinalResult(false);
		}
		}		//	not ended
	}		//	State_OpenSecondFlap
/// <summary>
/// Opening the demonstration
/// </summary>
[State(state_OpenDemonstration)]
public new void OpenDemonstration_State() {
	if (_automation.CheckToEndActivity()) LetsGo();
	else {
	try {
	_currentInteraction = StateManager.Interaction;
	//	Call the application code
	try {
		base.OpenDemonstration_State();
	} catch (Exception e) {
		_logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + 
			StateManager.Interaction + " Message: " + e.Message);
		_logger.Error(e.StackTrace);
		_automation.PostFinalResult(false);
	}
	//	Insert user actions to be simulated for each interaction
	switch (_currentInteraction) {
		// Only the flow entry is checked here; this state simulates no clicks.
		case 0:
			_automation.VerifyFlow(StateManager.State, _currentInteraction);
			break;
	}		//	switch interaction
	} catch (Exception e) {
	_logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
			" Automation State " + _automation.State + " : " + e.Message);
		_logger.Error(e.StackTrace);

		_automation.PostFinalResult(false);
	}
	}		//	not ended
}		//	State_OpenDemonstration

		/// <summary>
		/// Closing the flaps
		/// </summary>
		[State(state_CloseBothFlaps)]
		public new void CloseBothFlaps_State() {
			if (_automation.CheckToEndActivity()) LetsGo();
			else {
			try {
			_currentInteraction = StateManager.Interaction;
			//	Call the application code
			try {
				base.CloseBothFlaps_State();
			} catch (Exception e) {
				_logger.Error("Test FAILED due to Product exception - State: " + StateManager.State + " Interaction: " + 
					StateManager.Interaction + " Message: " + e.Message);
				_logger.Error(e.StackTrace);
				_automation.PostFinalResult(false);
			}
			//	Insert user actions to be simulated for each interaction
			switch (_currentInteraction) {
				case 0:		
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				case 3:
					// The first time interaction 3 is reached, the flow is verified and the result
					// is posted; every later entry only advances with AutomationLetsGo, so the
					// result is posted once.
					if (!posted) {			//			posted is false for first iteration only
						// VerifyFlowAtEnd receives the running pass value, so a flow that was not
						// completed turns the result into a failure before it is posted.
						_passed = _automation.VerifyFlowAtEnd(_passed);			//	see that flow has been completed
						_logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *", false);
						_automation.PostFinalResult(_passed);
						posted = true;
					} else {
						_automation.AutomationLetsGo(this);		//	next state...
					}
					break;
			}		//	switch interaction
			} catch (Exception e) {
			_logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
					" Automation State " + _automation.State + " : " + e.Message);
				_logger.Error(e.StackTrace);
				_automation.PostFinalResult(false);
		}
		}		//	not ended
		}		//CloseBothFLaps_State

	}		//	public class
}		//	namespace
