/*
 * Drives the DiscoverSimilarSounds activity as an automated test. Each state method first checks
 * whether the activity should end, then runs the activity's own logic for that state, then acts on
 * the current interaction number. At interaction 0 of each state the entry is checked against the
 * flow list built in the constructor; later interactions click instruction pictures, exploration
 * items and the check button. ClickAnswers and ClickPic share a timer, the item indexes and a
 * pressed-selection flag across frames, so one answer spans several calls. The outcome of the last
 * confirmed answer is stored for the Correct and Incorrect states to check on entry, and the
 * Reward state folds in the flow check and posts the result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.DiscoverSimilarSounds;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel.Test_DiscoverSimilarSounds
{
	/// <summary>
	/// Registered for Correct and Incorrect test modes; the mode read in the constructor and in
	/// State1 decides which answers ClickAnswers submits and which flows are expected.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Correct)]
	[AutomationMode(TestModes.Incorrect)]
	internal class Test_DiscoverSimilarSounds : DiscoverSimilarSounds.DiscoverSimilarSounds
	{
		#region Member Variables

		/// <summary>
		/// The interactions of the activity's states that the test acts on: each is the step that
		/// opens input, or the step repeated while input is open.
		/// </summary>
		private enum DiscoverSimilarSoundsInteractionIndex
		{
			/// <summary>
			/// Values are interaction numbers inside their own state, so names from different
			/// states can share a value, as the two post-VO entries with 2 do.
			/// </summary>
			DiscoverSimilarSounds_Instruction = 204,
			DiscoverSimilarSounds_Instruction_Pics_Click = 205,
			DiscoverSimilarSounds_Exploration = 200,
			DiscoverSimilarSounds_Exploration_Item_Clicked = 201,
			DiscoverSimilarSounds_Correct_Answer__Post_VO = 4,
			DiscoverSimilarSounds_InCorrect_Answer__Post_VO = 2,
			DiscoverSimilarSounds_Reward__Post_VO = 2,
			DiscoverSimilarSounds_ONLY_Letsgo_Button_Active = 3
		}

		protected readonly IAutomation _automation;
		private ILogger _logger;
		private bool _passed = true;
		private bool _posted = false;

		// Every mode but Correct submits the incorrect items first, as the flow expects: only Correct
		// mode leaves the IncorrectAnswer state out.
		private bool answerCorrect = false;
		/// <summary>
		/// Outcome of the most recently confirmed answer: set by ClickAnswers once the check button
		/// click completes, and read on entry to the Correct and Incorrect states.
		/// </summary>
		private bool correctAnswerExpected = true;

		/// <summary>
		/// Indexes into test_ExplorationItems split by IsCorrect, rebuilt each time the Exploration
		/// state opens input.
		/// </summary>
		private  List<int> _correctItems;
		private List<int> _inCorrectItems;

		private readonly IDateTime _dateTime;

		/// <summary>
		/// True between the click on an item and the click on the check button, so ClickAnswers
		/// alternates item, then check.
		/// </summary>
		private bool _pressedSelection = false;

		private int _currentInteraction = -1;
		private int _currentItemIndex = 0;
		/// <summary>
		/// Positions within _correctItems and _inCorrectItems of the next answer to submit.
		/// </summary>
		private int _correctAnswerIndex = 0;
		private int _inCorrectAnswerIndex = 0;

		/// <summary>
		/// Time of the last completed click or input start; every 750 ms wait is measured from it.
		/// </summary>
		private DateTime _started = DateTime.Now;

		#endregion

		#region Constructor / Destructor

		public Test_DiscoverSimilarSounds(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
			: base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_dateTime = dateTime;
			// Replaces the field initializer's system clock with the injected clock, so all waits
			// use one time source.
			_started = _dateTime.Now;

			_automation.SetupAutomation(this);
			_logger.Info("             @@@@@@@@@@@@@@@  Language = (" + Student.L1 + "), TestMode = (" + _automation.TestMode + ")  @@@@@@@@@@@@@@");
			_dateTime = dateTime;

			_automation.Flow.Add(string.Format("{0}.0", Introduction), false);
			_automation.Flow.Add(string.Format("{0}.0", Instruction), false);
			_automation.Flow.Add(string.Format("{0}.0", HearAgain), false);
			_automation.Flow.Add(string.Format("{0}.0", SayItWithMe), false);
			_automation.Flow.Add(string.Format("{0}.0", Exploration), false);
			_automation.Flow.Add(string.Format("{0}.0", Correct), false);
			_automation.Flow.Add(string.Format("{0}.0", Reward), false);

			// Incorrect is registered only outside Correct mode, because in Correct mode
			// answerCorrect is true and ClickAnswers never submits a wrong item.
			if (_automation.TestMode != TestModes.Correct)
			{
				_automation.Flow.Add(string.Format("{0}.0", Incorrect), false);
			}

			_automation.ScoringLimiter = AutomationScoring.AnswersHalf;
		}

		#endregion

		#region Actions

		#region Initialization

		/// <summary>
		/// Validate all state/interaction pairs
		/// </summary>
		[State(Introduction)]
		public void State1_Introduction()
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
					base.State1_Introduction();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						// Test that all states have been handled
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						if (((INavBar)UtilBar).IsShowing == true)
						{
							_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
							((INavBar)UtilBar).Disable();
						}

						// Any other test mode leaves answerCorrect at its default false, so those
						// modes also submit the incorrect items first.
						if (_automation.TestMode == TestModes.Correct)
							answerCorrect = true;
						else if (_automation.TestMode == TestModes.Incorrect)
							answerCorrect = false;
						break;
				}
			}

			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// Handle State 2, Instruction graphic clicking
		/// </summary>
		[State(Instruction)]
		public void State2_Instruction()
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
					base.State2_Instruction();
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
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Instruction:
						// Starts the 750 ms wait before the first instruction picture is clicked.
						_started = _dateTime.Now;
						break;
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Instruction_Pics_Click:
						// Hack to wait 750ms to move on
						if ((_dateTime.Now - _started).TotalMilliseconds > 750)
						{
							// ClickPic returns true only on a call after it issued the click, so
							// each picture takes at least two frames before the index advances and
							// the timer restarts. With three graphics the index runs from 0 to 3,
							// after which nothing more is clicked.
							if (_currentItemIndex < test_InstructionGraphics.Count)
							{
								if (ClickPic(test_InstructionGraphics[_currentItemIndex]))
								{
									_started = _dateTime.Now;
									_currentItemIndex++;
								}
							}
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// Handle State 3, Playing of audio for instruction pics.
		/// </summary>
		[State(HearAgain)]
		public void State3_HearAgain()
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
					base.State3_HearAgain();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// Resets the shared item index on entry to HearAgain, so the next use of
						// _currentItemIndex starts from 0.
						_currentItemIndex = 0;
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// Handle State 4, Audio collection for SayItWithMe states.
		/// </summary>
		[State(SayItWithMe)]
		public void State4_SayItWithMe()
		{
			_automation.EmptyAutomationState(delegate
			{
				base.State4_SayItWithMe();
			}, StateManager.State, StateManager.Interaction);
		}

		#endregion Initialization

		#region Explore

		/// <summary>
		/// Handles State 5, exploring of the new sounds.
		/// </summary>
		[State(Exploration)]
		public void State5_Exploration()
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
					base.State5_Exploration();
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
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Exploration:
						// Example: items flagged correct, wrong, correct give _correctItems {0, 2}
						// and _inCorrectItems {1}.
						_correctItems = new List<int>();
						_inCorrectItems = new List<int>();
						// Build a list of Correct and InCorrect items based on the test_ExplorationItems
						for (int x = 0; x < test_ExplorationItems.Count; x++)
						{
							if (test_ExplorationItems[x].IsCorrect)
								_correctItems.Add(x);
							else
								_inCorrectItems.Add(x);
						}

						// Reset the correct and in correct indexes for each time in the Exploration state for all items.
						_correctAnswerIndex = 0;
						_inCorrectAnswerIndex = 0;
						// Restarts the 750 ms wait before the first exploration item is clicked.
						_started = _dateTime.Now;
						break;
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Exploration_Item_Clicked:
						ClickAnswers();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// Handles State 6, Indicating that a correct answer has been selected.
		/// </summary>
		[State(Correct)]
		public void State6_Correct()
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
					base.State6_Correct();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// Entering Correct while the last confirmed answer was a wrong one marks
						// the test as failed.
						if (correctAnswerExpected == false)
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!");
							_passed = false;
						}
						break;
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Correct_Answer__Post_VO:
						// While MoveOn is disabled the remaining items are still submitted; once
						// it is enabled the test leaves through the base MoveOn handler.
						if (NavBar.IsButtonEnabled(NavBarButton.MoveOn) == false)
							ClickAnswers();
						else
							base.OnMoveOnButton();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// Handles State 7, Indicating that an incorrect answer has been selected.
		/// </summary>
		[State(Incorrect)]
		public void State7_Incorrect()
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
					base.State7_Incorrect();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{	
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						if (correctAnswerExpected == true)
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!");
							_passed = false;
						}
						break;
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_InCorrect_Answer__Post_VO:
						// Answering resumes after the incorrect feedback; ClickAnswers moves on to
						// the correct items once every incorrect one has been used.
						ClickAnswers();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		/// <summary>
		/// State 8, Let's Go, end of activity and final result reported
		/// </summary>
		[State(Reward)]
		public void State8_Reward()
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
					base.State8_Reward();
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
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_Reward__Post_VO:
						_logger.Info("Validation");
						// Combines the flow check with the result so far, before it is posted at
						// interaction 3.
						_passed = _automation.VerifyFlowAtEnd(_passed);
						break;
					case (int) DiscoverSimilarSoundsInteractionIndex.DiscoverSimilarSounds_ONLY_Letsgo_Button_Active:
						// _posted makes PostFinalResult run only once; on later frames at this
						// interaction AutomationLetsGo is called instead.
						if (_posted == false)
						{
							_posted = true;
							_logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
							_automation.PostFinalResult(_passed);
						}
						else
						{	// Need this call for other APIs to run properly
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

		#endregion Explore

		#endregion Actions

		#region Methods

		/// <summary>
		/// Submits answers one item-plus-check sequence at a time, advancing over repeated calls;
		/// incorrect items go first unless answerCorrect is set. Trace in Incorrect mode with
		/// _inCorrectItems {1} and _correctItems {0, 2}: item 1 and the check set
		/// correctAnswerExpected false; then the incorrect index 1 reaches the count, so items 0
		/// and 2 follow, each setting it true. Returns true on every path.
		/// </summary>
		private bool ClickAnswers()
		{
			if (answerCorrect || (_inCorrectAnswerIndex >= _inCorrectItems.Count))
			{
				if (_correctAnswerIndex < _correctItems.Count)
				{
					if (!_pressedSelection)
					{
						// Hack to wait 750ms to move on
						if ((_dateTime.Now - _started).TotalMilliseconds > 750)
						{
							// After 750 ms since the last answer the item is clicked;
							// _pressedSelection is set only once ClickPic reports the click
							// completed.
							if(ClickPic(test_ExplorationItems[_correctItems[_correctAnswerIndex]].IGraphic))
								_pressedSelection = true;
						}
					}
					else
					{
						// The check click confirms the answer; only then are the expected outcome
						// recorded, the index advanced and the timer restarted.
						if (ClickPic(test_Check))
						{
							correctAnswerExpected = true;
							_correctAnswerIndex++;
							_pressedSelection = false;
							_started = _dateTime.Now;
						}
					}
				}
			}
			else
			{
				if (_inCorrectAnswerIndex < _inCorrectItems.Count)
				{
					if (!_pressedSelection)
					{
						// Hack to wait 750ms to move on
						if ((_dateTime.Now - _started).TotalMilliseconds > 750)
						{
							if(ClickPic(test_ExplorationItems[_inCorrectItems[_inCorrectAnswerIndex]].IGraphic))
								_pressedSelection = true;
						}
					}
					else
					{
						if (ClickPic(test_Check))
						{
							correctAnswerExpected = false;
							_inCorrectAnswerIndex++;
							_pressedSelection = false;
							_started = _dateTime.Now;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Two-call click: when no click is being processed it starts one on the sprite and returns
		/// false; on a later call while the click is processing it releases button 0 and returns
		/// true. Callers keep calling until true before moving on.
		/// </summary>
		private bool ClickPic(ValneRex.Sprites.ISprite IGraphic, bool centered = true)
		{
			if (!_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ClickOnSprite(IGraphic, centered);

				return false; //prevent processing state
			}
			else
			{
				_automation.Controller.ReleaseMouseButton(0, true);
				return true; //allow processing state to track progress
			}
		}
		#endregion Methods
	}
}
