/*
 * Automated test subclass that drives the place-phrase practice activity by overriding each state
 * method. Every state wrapper runs the same steps: it lets the automation end the activity,
 * records the current interaction, runs the base state, and then acts on particular interactions.
 * _automation.State is a sub-step counter shared by ClickAndDragTarget and End_State, so a drag or
 * the final posting finishes over several calls. The answer chosen when dragging sets
 * _correctAnswerExpected, Correct_State and Incorrect_State check it against the state actually
 * reached, and End_State verifies and posts the resulting _passed.
 */
using System;
using System.Collections.Generic;
using ValneRex.Attributes;
using SelvoVel.FrasesDeLugarPractica;
using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel.Test_FrasesDeLugarPractica
{
	[AutomationActivityTest]
	[AutomationMode(TestModes.Default, Language.Espanol, true)]
	[AutomationMode(TestModes.Spanish, Language.Espanol, true)]
	[AutomationMode(TestModes.Correct, 1, true)]
	[AutomationMode(TestModes.SubLevel, 1, true)]
	[AutomationMode(TestModes.VerifyImages, new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }, true)]
	[AutomationMode(TestModes.VerifyAudioImages, new int[] {1, 2, 3, 4, 5, 6, 7, 8}, Language.Espanol, true)]
	public class Test_FrasesDeLugarPractica : FrasesDeLugarPractica.FrasesDeLugarPractica
	{
		#region Data members

		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IAutomationDetector _automationDetector;
		private DateTime _startTime;
		private readonly IDateTime _dateTime;

		//Attributes required for mouse animation:

		Point _startingPoint;
		Point _endingPoint;
		
		//Attributes to keep track of test flow

		private int _currentInteraction = -1;
		// One-based question number; it is only incremented in Correct_State, is passed as a
		// string to GetAnswer, and appears in failure messages.
		private int _questionsCount = 1;
		// Index into test_distractors: reset to 0 after a correct answer, advanced after a wrong
		// one when there are several distractors, and forced to the last one in the image
		// verification modes.
		private int _distractorSelectionIndex = 0;
		private bool _posted = false;
		// Starts true and is only cleared by a mismatch between the expected and the reached
		// answer state; End_State feeds it through VerifyFlowAtEnd before posting.
		private bool _passed = true;
		private bool _correctAnswerExpected = true;
		// Filled only at interaction 0 of the start state, and only when the run is not a sequence
		// run.
		private Dictionary<string, object> listScriptString = null;

		#endregion Data members

		#region constructor
		public Test_FrasesDeLugarPractica(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
			: base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automationDetector = automationDetector;
			_dateTime = dateTime;
			_startTime = _dateTime.Now;

			//Populate Automation flow dictionary:
			SetFlow();
		}
		#endregion constructor

		#region States
		[State(1)]
		public void ActivityStart_State()
		{
			// When the automation asks to end, LetsGo is called and none of the state logic below
			// runs.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;

				// The inner try keeps a failure in the activity itself apart from a script
				// failure, so the interaction switch still runs after the base state throws; both
				// paths mark the test failed and ended.
				try
				{
					base.ActivityStart_State();
				}
				catch (Exception Product)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, Product.Message));
					_logger.Error(Product.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						//Verify states and interactions
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// The script is kept only when the run is not a sequence run.
						if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
						{
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
							listScriptString = _automation.Script;
						}
						else
						{
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
						}
						break;
				}
			}
			catch (Exception Script)
			{
				// The placeholders are ordered {3} then {2} in the text, so the automation state
				// prints before the exception message.
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, Script.Message, _automation.State));
				_logger.Error(Script.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		[State(2)]
		public void CreateObjectToPlace_State()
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
					base.CreateObjectToPlace_State();
				}
				catch (Exception Product)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, Product.Message));
					_logger.Error(Product.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						//Verify states and interactions
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						break;
						
					case 7:
						// The target is dragged in Default and Correct modes, and in All mode when
						// GetAnswer for the current question number, e.g. "1" for the first,
						// returns true; every other case drags a distractor.
						if (_automation.TestMode == TestModes.Default || _automation.TestMode == TestModes.Correct || (_automation.TestMode == TestModes.All && _automation.GetAnswer(_questionsCount.ToString())))
						{
							_correctAnswerExpected = true;
							ClickAndDragTarget(test_targetArea);

						}
						else
						{
							// A wrong answer will lead to state 4, interaction 0, so that key is
							// registered in Flow; the ContainsKey check keeps it from being added
							// a second time on a later question.
							if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 4, 0))) _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);

							if (_automation.TestMode == TestModes.VerifyImages || _automation.TestMode == TestModes.VerifyAudioImages)
							{
								// In the verification modes the last distractor is always used;
								// with three distractors the index becomes 2.
								_distractorSelectionIndex = test_distractors.Count - 1;
							}

							_correctAnswerExpected = false;
							// ClickAndDragTarget advances _automation.State on each call, so one
							// drag needs several calls of this interaction to complete.
							ClickAndDragTarget(test_distractors[_distractorSelectionIndex]);
						}

						break;
				}
			}
			catch (Exception Script)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, Script.Message, _automation.State));
				_logger.Error(Script.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		[State(3)]
		public void Correct_State()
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
					base.Correct_State();
				}
				catch (Exception Product)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, Product.Message));
					_logger.Error(Product.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						//Verify states and interactions
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						


						// A correct result when a wrong one was planned clears _passed but lets
						// the run continue to the end.
						if (!_correctAnswerExpected)
						{
							_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when InCorrect answer was expected for Question #({0})", _questionsCount));
							_passed = false;
						}

						// The next question starts again from the first distractor.
						_distractorSelectionIndex = 0;

						_questionsCount++;
						break;
				}
			}
			catch (Exception Script)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, Script.Message, _automation.State));
				_logger.Error(Script.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		[State(4)]
		public void Incorrect_State()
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
					base.Incorrect_State();
				}
				catch (Exception Product)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, Product.Message));
					_logger.Error(Product.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						//Verify states and interactions
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

                        if (_correctAnswerExpected)
                        {
                            _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for Question #({0})", _questionsCount));
                            _passed = false;
                        }

                        // With a single distractor the index stays 0, so the same distractor is
                        // reused on the next attempt.
                        if (test_distractors.Count > 1)
                            _distractorSelectionIndex++;

						break;
						
					case 5:
						// While Test_numOfIncorrectTimes is 0 or 1, another distractor is dragged;
						// from the third attempt on, or at once in the verification modes, the
						// target is dragged so the question can finish.
						if (Test_numOfIncorrectTimes < 2 && (_automation.TestMode != TestModes.VerifyImages && _automation.TestMode != TestModes.VerifyAudioImages))
						{
							_logger.Info(string.Format("Test_numOfIncorrectTimes-({0}), test_distractors.Count-({1}), _distractorSelectionIndex-({2})", Test_numOfIncorrectTimes, test_distractors.Count, _distractorSelectionIndex));
							//If this is the first or second attempt, take a distractor path
							_correctAnswerExpected = false;
							ClickAndDragTarget(test_distractors[_distractorSelectionIndex]);
						}
						else
						{
							//Otherwise take the correct path
							_correctAnswerExpected = true;
							ClickAndDragTarget(test_targetArea);
							
						}

						break;
				}
			}
			catch (Exception Script)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, Script.Message, _automation.State));
				_logger.Error(Script.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		[State(5)]
		public void End_State()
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
					base.End_State();
				}
				catch (Exception Product)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, Product.Message));
					_logger.Error(Product.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						//Verify states and interactions
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;

					case 2:
						// Each call performs one step selected by _automation.State: 0 verifies
						// the flow, 1 logs the result, 2 posts it, and 3 marks it posted; after
						// that, further calls hand control back through AutomationLetsGo.
						if (_posted == false)
						{
							switch (_automation.State)
							{
								case 0:
									// The current result goes in and the combined result with the
									// end-of-run flow check comes back.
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

								default:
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
			catch (Exception Script)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, Script.Message, _automation.State));
				_logger.Error(Script.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
		#endregion States

		// Drag-and-drop in two phases keyed on _automation.State: phase 0 presses on
		// test_targetObject and computes the drop point, and phase 1 walks the pointer toward that
		// point while the click is being processed, then releases it and resets the phase. The
		// return value is always false.
		private bool ClickAndDragTarget(IGraphic DropLocation)
		{
			switch (_automation.State)
			{
				case 0:
					_startingPoint = _automation.Controller.ClickOnSprite(test_targetObject, true);
					_endingPoint = DropLocation.Location;

					//Shift the drop location inside the target sprite
					if (DataSet != 2 && DataSet != 4)
					{
						// Except for datasets 2 and 4, the drop point moves up and left by 15
						// percent of the drop sprite's size; for a width of 200 the X value drops
						// by 30.
						_endingPoint.X = _endingPoint.X - (DropLocation.Width * 0.15);
						_endingPoint.Y = _endingPoint.Y - (DropLocation.Height * 0.15);
					}

					_automation.State++;
					break;

				case 1:
					float pace = 10;

					// Wait for the click down to complete
					if (_automation.Controller.IsProcessingClick)
					{
						// Walk the mouse
						if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, pace, true))
						{
							// Can release the mouse to the target
							_automation.Controller.ReleaseMouseButton();
							// Resetting to 0 readies the counter for the next drag and for the
							// sub-steps in End_State, which read the same counter.
							_automation.State = 0;
						}
					}

					break;
			}

			return false;
		}

		// Registers the state.interaction keys "1.0", "2.0", "3.0" and "5.0" as not yet reached;
		// "4.0" is added only when a wrong answer is planned, because the incorrect state is not
		// part of every run.
		private void SetFlow()
		{
			_automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
			_automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
			_automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
			_automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
		}
	}
}
