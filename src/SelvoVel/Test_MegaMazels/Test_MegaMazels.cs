#region Namespaces

using System;
using System.Collections.Generic;
using SelvoVel.MegaMazels;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Factory;
using ValneRex.Primitives;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.Test_MegaMazels
{
	/// <summary>
	/// "Test_MegaMazels" is the test automation class to allow testing Megamazels only.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.AllCorrect, true)]
	[AutomationMode(TestModes.TwoIncorrect, true)]
	[AutomationMode(TestModes.AllIncorrect, true)]
	public class Test_MegaMazels : MegaMazels.MegaMazels
	{		
		/// <summary>
		/// MegaMazels' state numbers, by the names this test gives them.
		/// </summary>
		private static class StateEnum
		{
		    public const int Correct = CorrectState;
		    public const int FirstIncorrect = FirstIncorrectState;
		    public const int SecondIncorrect = SecondIncorrectState;
		}

		#region Data Members

		/// <summary>
		/// Used to automate the Megamazels Activity
		/// </summary>
		private readonly IAutomation _automation;

		/// <summary>
		/// Used to check whether the automation runs in GUI mode
		/// </summary>
		private readonly IAutomationDetector _automationDetector;

		/// <summary>
		/// Record logging data
		/// </summary>
		private readonly ILogger _logger;

		/// <summary>
		/// The script of the current automation run
		/// </summary>
		private Dictionary<string, object> listScriptString = null;

		/// <summary>
		/// The time of the last tap or walk, used to pace the next action
		/// </summary>
		private DateTime _startTime;

		private readonly IDateTime _dateTime;

		/// <summary>
		/// Used to mark the "from" point where the mazel is being moved.
		/// </summary>
		private Point fromPoint;

		/// <summary>
		/// Used to mark the "to" point where the mazel is moved to
		/// </summary>
		private Point toPoint;

		/// <summary>
		///  Helps to flag the walking of the target mazel
		/// </summary>
		private bool _mousePressed = false;

		/// <summary>
		///  Flags whether the mazel walk was done successfully or not
		/// </summary>
		private bool _mouseWalkDone = false;

		/// <summary>
		///  Counter for the number of times through each state that is "safe" for a passthrough
		/// </summary> 
		private int _timesThrough_setResult;

		/// <summary>
		/// Helps in achieving a 2nd incorrect for the "two incorrect" mode of the test run
		/// </summary>
		private int _resultIndex;

		/// <summary>
		///  Number of walks made for the current word
		/// </summary>
		private int _numberOfTries;

		/// <summary>
		///  Index of the next mazel to tap, so that the mazels are tapped in order before one is walked.
		/// </summary>
		private int _clickMazelsIndex = 0;		

		/// <summary>
		///  Used to set the current interaction for the machine
		/// </summary>
		private int _currentInteraction = -1;

		/// <summary>
		/// Whether the audio of a tapped mazel is playing
		/// </summary>
		private bool _audioPlaying = false;

		/// <summary>
		///  Used to mark if the answer has been set or not
		/// </summary> 
		private bool answerSet = false;
		
		/// <summary>
		/// <para>
		/// Used to signal if the final logic failed at any 
		/// given time during the automation run
		/// </para>
		/// <para>Initialized to true.</para>
		/// </summary>
		private bool _passed = true;

		/// <summary>
		/// Whether the final result has been posted
		/// </summary>
		private bool _posted = false;

		/// <summary>
		///  Used to generate different result indexes (which set of answers to click on  correct/incorrect, first/second incorrect <see cref="SetResult(ref int)"/>)
		/// </summary> 
		private readonly Random _randomInt = new Random();

		#endregion

		#region Initialization

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dependencies"></param>
		/// <param name="auto"></param>
		public Test_MegaMazels(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
			: base(dependencies, progressDotsFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_dateTime = dateTime;

			_automation.SetupAutomation(this, true);

			_automationDetector = automationDetector;

			// setFlow uses _automation and _logger, so it must run after they are assigned.
			setFlow();
		}

		#endregion

		#region STATES
		
		/// <summary>
		/// Welcome State
		/// </summary>
		[State(1)]
		public void State1()
		{
			// Once the automation asks to end the activity, each state skips its checks and calls
			// LetsGo.
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;

					try
					{
						State1_Introduction();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					#region .0
					switch (_currentInteraction)
					{
						#region 0
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);

							#region RETRIEVING EXTERNAL DATA
							// The external script is used only when the test type does not carry
							// the Sequence flag. Otherwise listScriptString stays as it was.
							if (_automation.Script != null &&
								(_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
							{
								_logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL", false);
								listScriptString = _automation.Script;
							}
							else
								_logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);

							if (listScriptString != null)
							{
								if (listScriptString.Count > 1)
								{
									_logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
								}
							}
							else
								_logger.Info("**** DEBUG **** listScriptString = null", false);

							#endregion
							break;
						#endregion
					}
					#endregion
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// Blending State
		/// </summary>
		[State(2)]
		public void State2()
		{
			// States with no checks of their own are run through EmptyAutomationState with their
			// activity method.
			_automation.EmptyAutomationState(new Action(State2_Blending), StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// Choosing the correct/incorrect Mazel State
		/// </summary>
		[State(3)]
		public void State3()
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
						// Errors thrown by the activity's own state logic are logged apart from
						// automation errors. The automation steps in the switch below still run
						// after such an error.
						State3_ChooseTheMazel();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{	
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							ResetAnswerSet();
							SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);					
							_startTime = _dateTime.Now;								
							break;
						#region 1
						case 1:
							// Actions are paced at least 850 ms after _startTime. The timer is
							// reset when the state starts, when a tap is released and when a walk
							// is dropped, so each tap or walk waits out the previous one.
							if ((_dateTime.Now - _startTime).TotalMilliseconds > 850)
							{
								// Tap the mazels in order first, then walk the chosen one
								if (_clickMazelsIndex < 3)
								{	
									TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
								}
								else
								{	
									// This guard lets SetResult run once per walk. WalkMazel sets
									// the counter back to 0 after a drop, and State6 does the same
									// on entry, so the next walk can choose again.
									if (_timesThrough_setResult < 1)
									{
										_timesThrough_setResult++;
										SetResult(ref _resultIndex);
									}								
											
									/// Helps in finding out whether the mode is random flip
									if (_automation.TestMode == TestModes.RandomFlip)
									{
										// Get First Answer.
										if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
											_resultIndex = 0;
										else
											_resultIndex = 1;
									}

									WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
								}
							}
							break;
						#endregion
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}	
			}	
		}

        /// <summary>
        /// Tutorial State
        /// </summary>
        [State(30)]
		public void State30()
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
						State30_FullTutorialForChoosingTheMazel();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;
						case 4:
							// Tap mazel in correct sequence
							if (_clickMazelsIndex < 3)
								TapMazel(Test_MazelChoices[_clickMazelsIndex], ref _clickMazelsIndex);
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// Tutorial State
		/// </summary>
		[State(31)]
		public void State31()
		{
			_automation.EmptyAutomationState(new Action(State31_PartialTutorialForChoosingTheMazel), StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// State - Every Correct Answer State (has: logic/answer set resets/second incorrect/passthrough)
		/// </summary>
		[State(4)]
		public void State4()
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
						State4_Correct();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;
						case 1:
							_logger.Info("@@@@ DEBUG @@@@ - " +
								"(" + this.StateManager.State +
								"," + _resultIndex +
								"," + _passed +
								").", false);
							Result_Test(this.StateManager.State, _resultIndex, ref _passed);

							Passthrough_Test(this.StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);

							// The try count and tap index are reset for the next word, after both
							// checks have read the count.
							_numberOfTries = 0;
							_clickMazelsIndex = 0;
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}	
		}

		/// <summary>
		/// State - Wrap Up Question State
		/// </summary>
		[State(5)]
		public new void State5_WrapUpQuestion()
		{
			_automation.EmptyAutomationState(new Action(base.State5_WrapUpQuestion), StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// State - First Incorrect State
		/// </summary>
		[State(6)]
		public void State6()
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
						State6_1stIncorrect();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);

							_logger.Info("@@@@ DEBUG @@@@ - " +
								"(" + this.StateManager.State +
								"," + _resultIndex +
								"," + _passed +
								").", false);

							// The answer flag is cleared on entering the first incorrect state, so
							// the walk from interaction 4 can choose a new index.
							ResetAnswerSet();
							Result_Test(this.StateManager.State, _resultIndex, ref _passed);

							Passthrough_Test(this.StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);

							// Setting the counter back to 0 lets SetResult choose the index for
							// the next walk in interaction 4.
							_timesThrough_setResult = 0;
							SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);

							break;
						case 4:
							if (_timesThrough_setResult < 1)
							{
								_timesThrough_setResult++;
								SetResult(ref _resultIndex);
							}

							/// Helps in finding out whether the mode is random flip
							if (_automation.TestMode == TestModes.RandomFlip)
							{
								// Get First Answer.
								if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
									_resultIndex = 0;
								else
									_resultIndex = 2;
							}

							WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// State - Second Incorrect State
		/// </summary>
		[State(7)]
		public void State7()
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
						State7_2ndIncorrect();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;
						case 3:
							_logger.Info("@@@@ DEBUG @@@@ - " +
								"(" + this.StateManager.State +
								"," + _resultIndex +
								"," + _passed +
								").", false);

							// The flags are reset after the second incorrect result is checked, so
							// the interaction 4 walk starts with a fresh press.
							ResetAnswerSet();
							Result_Test(this.StateManager.State, _resultIndex, ref _passed);

							Passthrough_Test(this.StateManager.State, _automation.TestMode, ref _passed, _numberOfTries);

							SetupForNextWalk(ref _mousePressed, ref _mouseWalkDone);
							break;
						case 4:

							/// Helps in finding out whether the mode is random flip
							if (_automation.TestMode == TestModes.RandomFlip)
							{
								// Get First Answer.
								if (_automation.GetAnswer(Test_CurrentWordData.TargetWord))
									_resultIndex = 0;
								else
									_resultIndex = 1;
							}

							// Whatever the mode, a walk from the second incorrect state always
							// uses index 0, the correct mazel. In "all incorrect" mode this makes
							// the third try the correct one, as Passthrough_Test expects.
							_resultIndex = 0;

							WalkMazel(Test_MazelChoices[_resultIndex], Test_Target, ref _resultIndex, ref _numberOfTries, ref _mousePressed, ref _mouseWalkDone);
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}	
		}

		/// <summary>
        /// State - Review Words State
		/// </summary>
		[State(8)]
		public void State8()
		{
			_automation.EmptyAutomationState(new Action(State8_ReviewWords), StateManager.State, StateManager.Interaction);
		}	

		/// <summary>
		/// State - Translation State
		/// </summary>
		[State(9)]
		public void State9()
		{
			// Empty State
			_automation.EmptyAutomationState(new Action(this.State9_Translation), StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// State - Mazel Shelf State
		/// </summary>
		[State(10)]
		public void State10()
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
						State10_MazelShelf();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;
						case 3:
							/// Test for the "two incorrect" mode		 	
							if ((Test_overallIncorrectCount < 2) &&
								(_automation.TestMode == TestModes.TwoIncorrect))
							{
								// If 2 incrorrect test type - Animation will happen next
								if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
									_automation.Flow.Add(string.Format("{0}.0", 11), false);
							}
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}	
		}

		/// <summary>
		/// State - New Mazel Animation
		/// </summary>
		[State(11)]
		public void State11()
		{
			// Empty State
			_automation.EmptyAutomationState(new Action(State11_AnimateNewMazels), StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// State - Level Up State
		/// </summary>
		[State(12)]
		public void State12()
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
						State12_LevelUp();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0: /// If the number of mazels earned is greater than or equal to 22 and the mega mazels are less than 7, the level up is expected in the flow.
							// Level up is expected only with at least 22 mazels earned and fewer
							// than 7 mega mazels. Its key is added before VerifyFlow so this state
							// is part of the expected flow when it is checked.
							if (Test_mazelsEared >= 22 && Test_megaMazelsEarned < 7)
							{
								if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 12)))
									_automation.Flow.Add(string.Format("{0}.0", 12), false);


								_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							}
							break;
					}

				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}	
		}

		/// <summary>
		/// State - Populate Mazels & Let's Go!
		/// </summary>
		[State(13)]
		public void State13()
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
						State13_LetsGo();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);

							/// Outside GUI mode, initialize the graphics that are not used yet.
							if (!_automationDetector.IsGUIMode)
							{
								// Account for Special Audio Files that are not being used, yet
								AccountForSpecialAudioFilesThatAreNotUsedYet();
							}
							break;
						case 3:
							// The final result is posted only once. Later passes through this
							// interaction move the activity on instead.
							if (!_posted)
							{								
								// The flow check at the end is combined with the pass flag
								// gathered by the state checks.
								_passed = _automation.VerifyFlowAtEnd(_passed);		
								_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
								_posted = true;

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
		}

		/// <summary>
		/// State - End Of Activity & Mazel Reward Screen
		/// </summary>
		[State(-9999)]
		public new void RewardScreenState()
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
						base.RewardScreenState();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						// Only interaction 53 of the reward screen moves the automation on.
						case 53:
							_automation.AutomationLetsGo(this);
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
		}



		#endregion

		#region Methods

		/// <summary>
		/// Chooses the index of the mazel to walk (0 is the correct one) according to the test mode.
		/// </summary>
		/// <param name="index"></param>
		private void SetResult(ref int index)
		{
			// answerSet makes SetResult choose only once per question. It is cleared only by
			// ResetAnswerSet in State3, State6 and State7. Without that, the index would keep
			// cycling on every frame.
			if (!answerSet)
			{
				answerSet = true;

				//the index conveys the choice of the correct answer

				switch (_automation.TestMode)
				{
					case TestModes.AllCorrect:
					/// Marks the mazel in the bottom center position to be the correct answer/ target
						{
						    index = 0; //only one that really matters at this point
						    break;
						}

					// The index steps 0 -> 1 -> 2 -> 1. So the first walk picks index 1 (first
					// incorrect) and the walk from State6 picks index 2 (second incorrect).
					case TestModes.AllIncorrect:
						//walk to second mazel
						{
							//go for the incorrect mazel at the 1st attempt
					    	if (index == 0)
						    	index = 1;
					    	//go for the second incorrect mazel at the 2nd try
						    else if (index == 1)
						    	index = 2;
					    	//from the 2nd incorrect to the next incorrect
							else if (index == 2)
						    	index = 1;
							break;
						}

					case TestModes.TwoIncorrect:
						//this differs from all incorrect because we only want the 2nd incorrect to be picked so some times we reset to out 1st index
						{
					    	// Next(0, 2) returns 0 or 1, each about half the time. On 0 the
					    	// correct mazel is walked; otherwise the index steps to the next
					    	// incorrect one, as in "all incorrect" mode.
					    	if (RandomHelper(_randomInt, 2, 0) == 0)
						    {
						    	index = 0;
						    }
					    	else
						    {
						    	//go from 1st to 2nd incorrect
								if (index == 0)
								{
							    	index = 1;
								}
							    else if (index == 1)
						    		index = 2;
						    	else if (index == 2)
						    		index = 1;
						    }

							break;
						}
				}
			}
		}

		/// <summary>
		/// <para>
		/// Random number generator with a parameter of random object for it to generate
		/// </para>
		/// 
		/// Generates a random integer from min (inclusive) to max (exclusive) each time this is called.
		/// </summary>
		/// 
		/// <param name="random">The random object used to generate the number</param>
		/// <returns>A random number to pick the appropriate index</returns>
		private int RandomHelper(Random random, int max, int min = 0)
		{

			// min is inclusive and max is exclusive, so (2, 0) yields only 0 or 1.
			return random.Next(min, max);
		}

		/// <summary>
		/// Initilizing the required basic flag for the activity to run Megamazels
		/// </summary>
		private void setFlow()
		{
			_logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);
			
			// These are the states required  in the flow of MegaMazels
			_automation.Flow.Add(string.Format("{0}.0", 1), false);
			_automation.Flow.Add(string.Format("{0}.0", 2), false);
			_automation.Flow.Add(string.Format("{0}.0", 3), false);
			_automation.Flow.Add(string.Format("{0}.0", 4), false);
			_automation.Flow.Add(string.Format("{0}.0", 5), false);
			_automation.Flow.Add(string.Format("{0}.0", 8), false);
			_automation.Flow.Add(string.Format("{0}.0", 10), false);
			_automation.Flow.Add(string.Format("{0}.0", 13), false);

			///For the tutorial part
			//     - First time activity.  Should start at the full tutorial.
			if (DataSet == 1)
			{
				_automation.Flow.Add(string.Format("{0}.0", 30), false);
				_automation.Flow.Add(string.Format("{0}.0", 11), false);
			}
			else//     - Subsequent passes use the partial tutorial.
			{
				_automation.Flow.Add(string.Format("{0}.0", 31), false);
			}

			///For the "All Correct" mode of the test run
			if (_automation.TestMode == TestModes.AllCorrect)
			{
				// This adds state 11 only for data sets 2 and above, so it never adds the same key
				// as the DataSet == 1 branch above.
				if (DataSet >= 2)
				{
					_automation.Flow.Add(string.Format("{0}.0", 11), false);
				}

			}

			///For the "all incorrect" mode of the test run
			if (_automation.TestMode == TestModes.AllIncorrect)
			{
				// In "all incorrect" and random flip modes, both incorrect states are expected
				// from the start.
				_automation.Flow.Add(string.Format("{0}.0", 6), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false);
			}

			///For the random flip mode of the test run
			if (_automation.TestMode == TestModes.RandomFlip)
			{
				_automation.Flow.Add(string.Format("{0}.0", 6), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false);
			}
		}

		
		/// <summary>
		///  Marks the audio of the tapped mazel as stopped
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Audio_Stopped(object sender, AudioEventArgs e)
		{
			_audioPlaying = false;
		}
		
		/// <summary>
		///  Marks the audio of the tapped mazel as playing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void Audio_Started(object sender, AudioEventArgs e)
        {
			 _audioPlaying = true;
		}

		/// <summary>
		///  Taps the mazels in order, as required before a mazel is walked
		/// </summary>
		/// <param name="mazel"> Mazel to be tapped on</param>
		/// <param name="index"> Index of the mazel being tapped, moved on once the tap is released</param>
		private void TapMazel(Mazel mazel, ref int index)
		{
			///  Setting the flags  instead of waiting for response from the ambient audios
			mazel.Audio.Stopped += new AudioEventHandler(Audio_Stopped);
			mazel.Audio.Started += new AudioEventHandler(Audio_Started);

			/// Proceeds only while the mazel audio is not playing
			if (!_audioPlaying)
			{
				// The first call presses on the mazel. The next call, seeing the click still being
				// processed, moves the index on, restarts the pacing timer and releases. So each
				// tap takes two calls.
				if (!_automation.Controller.IsProcessingClick)
				{
					_automation.Controller.ClickOnSprite(mazel.ButtonSprite, true);
				}
				else
				{
					index++;
					_startTime = _dateTime.Now;

					/// Release the click to move forward into the activity
					_automation.Controller.ReleaseMouseButton();
				}
			}
		}

		/// <summary>
		/// Walks the Target Mazel to its eligible position once selected from the mazel rack.
		/// </summary>
		/// <param name="mazel">Mazel to be walked to its default position</param>
		/// <param name="dropZone">The drop zone where the mazel is to walked to</param>
		/// <param name="index">Using the index to find out which mazel to be walked to</param>
		/// <param name="numberOfTries">Increments the counter being used</param>
		/// <param name="mousePressed">Helps to verify if the mouse has been pressed</param>
		/// <param name="mouseWalkDone">Helps to verify if the Mazel has walked</param>
		private void WalkMazel(Mazel mazel, ISprite dropZone, ref int index, ref int numberOfTries, ref bool mousePressed, ref bool mouseWalkDone)
		{
			/// Helps us to see whether the selected mazel is the first inorrect answer
			if (index == 1 &&
				_automation.TestMode == TestModes.TwoIncorrect)
			{
				if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 6)))
					_automation.Flow.Add(string.Format("{0}.0", 6), false);
			}

			/// Helps us to see whether the selected mazel is the second inorrect answer
			if (index == 2 &&
				_automation.TestMode == TestModes.TwoIncorrect)
			{
				if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 7)))
					_automation.Flow.Add(string.Format("{0}.0", 7), false);				
			}


 			/// Fake click and drag of the mazel to the drop zone
			if (!mousePressed &&
				!mouseWalkDone)
			{
				/// Release a pending click first
				/// <seealso cref="TapMazel"/>
				if (_automation.Controller.IsProcessingClick)
					_automation.Controller.ReleaseMouseButton(0, false);

				//Start and end points of the walk.
				fromPoint = new Point(mazel.X + (mazel.Width / 2), mazel.Y + (mazel.Height / 2));
				toPoint = new Point(dropZone.X + (dropZone.Width / 2), dropZone.Y + (dropZone.Height / 2));
				_automation.Controller.ClickOnSprite(mazel, true);
				mousePressed = true;
			}
			else
				/// Waits for the Mazel to be dropped into the appropriate drop zone
				if (mousePressed &&
					!mouseWalkDone)
				{
					// fromPoint is passed by ref and advanced in steps of 10 on each call. True
					// means it has reached toPoint, and only then is the mazel dropped.
					if (_automation.Controller.WalkToPoint(ref fromPoint, toPoint, 10, true))
					{
						mouseWalkDone = true;
						_startTime = _dateTime.Now;

						/// Release the click, dropping the Mazel at the appropriate spot
						_automation.Controller.ReleaseMouseButton();

						// Each completed drop counts as one try. Passthrough_Test compares the
						// count with 3 in "all incorrect" mode, and State4 sets it back to 0.
						numberOfTries++;

						// To let it go another time, if necessary.
						_timesThrough_setResult = 0;
					}
				}
		}

		/// <summary>
		/// Resets the mouse pressing and mouse release flags so as to record the flags of the next move
		/// </summary>
		/// <param name="mousePressed">Helps to verify if the mouse has been pressed</param>
		/// <param name="mouseWalkDone">Helps to verify whether the selected mazel is walked or not</param>
		private void SetupForNextWalk(ref bool mousePressed, ref bool mouseWalkDone)
		{
			mousePressed = false;
			mouseWalkDone = false;
		}

		/// <summary>
		/// Clears the answer set flag so as allow new answer to be set at the new state
		/// </summary>
		private void ResetAnswerSet()
		{
			answerSet = false;
		}

		/// <summary>
		/// Checks the state reached against the test mode
		/// </summary>
		/// <param name="currentState">The state at which the answer is at, whether all correct, 1st incorrect, or second incorrect</param>
		/// <param name="mode">Helps to mark in which mode the Megamazels activity is rolling (All Correct, 2 Incorrect, All Incorrect)</param>
		/// <param name="passed">Records if the pass thru has been successful or not</param>
		/// <param name="attemptNumber">Number of attempts to click the right Mazel, this will lead to fail if it go beyond desired range</param>
		private void Passthrough_Test(int currentState, TestModes mode, ref bool passed, int attemptNumber)
		{
			if (mode == TestModes.AllCorrect)
			{
				if (currentState == (int)StateEnum.FirstIncorrect || currentState == (int)StateEnum.SecondIncorrect)
				{
					_logger.Error("Chose an incorrect answer on an \"all correct\" passthrough.");
					passed = false;
				}
			}
			else if (mode == TestModes.AllIncorrect)
			{
				// In "all incorrect" mode the correct state is allowed only on the third try, for
				// example after walks with index 1, then 2, then 0.
				if (attemptNumber != 3)
				{
					if (currentState == (int)StateEnum.Correct)
					{
						_logger.Error("Should only get correct answer on third try, but instead got it on attempt #" + attemptNumber);
						passed = false;
					}
				}
			}
		}

		/// <summary>
		///  Checks that the state reached matches the intended answer, setting the pass to false otherwise
		/// </summary>
		/// <param name="currentState">The state at which the answer is at, whether all correct, 1st incorrect, or second incorrect</param>
		/// <param name="index">The index of the walked mazel, "0" being the correct one</param>
		/// <param name="passed">Records if the pass thru has been successful or not</param>
		private void Result_Test(int currentState, int index, ref bool passed)
		{
			if (currentState == (int)StateEnum.Correct)
			{
				// Index 0 is always the correct mazel. Reaching the correct state with any other
				// index, or an incorrect state with index 0, fails the run.
				if (index != 0)
				{
					_logger.Error("Intended to click on incorrect answer, but went to correct state");
					passed = false;
				}
			}
			else if (currentState == (int)StateEnum.FirstIncorrect || currentState == (int)StateEnum.SecondIncorrect)
			{
				if (index == 0)
				{
					_logger.Error("Intended to click on correct answer, but went to incorrect state");
					passed = false;
				}
			}
		}

		/// <summary>
		/// Account for Special Audio Files that are not being used, yet.
		/// </summary>
		private void AccountForSpecialAudioFilesThatAreNotUsedYet()
		{
			List<string> keysABTest = new List<string>();
			keysABTest.Add("translate_button");
			keysABTest.Add("translate_button_clicked");

			// Outside GUI mode these graphics are set up here, so they are accounted for even
			// though the activity does not use them.
			for (int i = 0; i < keysABTest.Count; i++) 
				InitializeGraphic(keysABTest[i], null);
		}


		#endregion
	}
}
