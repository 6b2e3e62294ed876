/*
 * Drives the balloon word-rain activity under automation by overriding its five states, each of
 * which runs the product's own state logic first and then does automation steps for the current
 * interaction. In the game loop the test finds a balloon in the playable band and clicks it. The
 * balloon is correct or wrong depending on the test mode and on how many correct clicks the game
 * has counted. The test counts its own correct clicks in _automationCorrectCount and compares that
 * with the game's count at the conclusion. The final result is then posted across several frames,
 * starting 750 ms after that check.
 */
using System;
using SelvoVel;
using Lanvania.Automation;
using ValneRex.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_LluviaDePalabras
{
    [AutomationMode(TestModes.Testing, Language.English, true)]
    [AutomationMode(TestModes.CDCapture, 1, Language.English, true)]
    [AutomationMode(TestModes.SpanishReview, true)]
    [AutomationActivityTest()]
    [AutomationMode(TestModes.SpanishSuperReview, true)]
    [AutomationMode(TestModes.ResetState, Language.English, true)]
    [AutomationMode(TestModes.Submission, true)]
    public class Test_LluviaDePalabras : LluviaDePalabras.LluviaDePalabras
	{
		#region Private Attributes

		/// <summary>
		/// Correct-click limit for the CDCapture and SpanishSuperReview modes: in these modes the
		/// test picks correct balloons only while the game's count is below 6, then switches to
		/// wrong ones.
		/// </summary>
		private const int SPECIALCASE1Totalcorrect = 6;
		/// <summary>
		/// Correct clicks made by the test; it is raised in the game loop and lowered in State2 and
		/// State5 whenever it runs ahead of the game's own count.
		/// </summary>
		private int _automationCorrectCount;
		#region Automation Attributes
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private bool _posted;
		private IGraphic _balloonGraphic;
		/// <summary>
		/// Position in test_movingItems that FindBalloon checks next; it only moves forward, and
		/// State4 sets it back to 0.
		/// </summary>
		private int _currBalloonIndex;
		/// <summary>
		/// Reference time for the 750 ms wait in State5; it is set here and set again at conclusion
		/// interaction 4.
		/// </summary>
		private DateTime _startTime;
		private readonly IDateTime _dateTime;
		#endregion

		#endregion 

		private int _currentInteraction = -1;
		private bool _passed = true;

		public Test_LluviaDePalabras( ActivityDependencies dependencies,
				IAutomation auto,
				IProgressTimerFactory progressTimerFactory,
				ISpanishRewardScreenFactory rewardFactory,
				IDateTime dateTime)
			: base(dependencies, progressTimerFactory, rewardFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation( this , true);
			_dateTime = dateTime;
			_startTime = _dateTime.Now;

			// Keys are the state number followed by ".0", matching the VerifyFlow(State, 0) call
			// at interaction 0 of each state.
			_automation.Flow.Add(string.Format("{0}.0", 1), false);	// INTRODUCTION
			_automation.Flow.Add(string.Format("{0}.0", 2), false);	// NEXT WORD
			_automation.Flow.Add(string.Format("{0}.0", 3), false);	// GAME LOOP
			_automation.Flow.Add(string.Format("{0}.0", 4), false);	// FADE OUT
			_automation.Flow.Add(string.Format("{0}.0", 5), false);	// CONCLUSION
		}


		#region State Machine Methods ////////////////////////////////////////////////////////////

		#region State 1 //////////////////////////////////////////////////////////////

		[State(1)]		// INTRODUCTION
		public void State1()
		{
			// When the activity is being ended, LetsGo is called and none of the product or
			// automation steps run for this frame.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			// The inner catch covers exceptions from the product's state method and the outer
			// catch covers the test's own steps; both mark the test failed and end it, so a
			// product failure still lets this frame's automation switch run.
			try
			{
				_currentInteraction = StateManager.Interaction;

				try
				{
					Intro();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
							StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);

					// IsShowing is nullable, so the utility bar is disabled only when the value is
					// present and true.
					var audioOff = UtilBar.IsShowing;
					if (audioOff != null && audioOff.Value)
					{
						_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
						UtilBar.Disable();
					}

					break;

				default:
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		#endregion  

		#region State 2 //////////////////////////////////////////////////////////////

		[State(2)]		// NEXT WORD
		public void State2()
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
					NextWord();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
							StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;

				case 2:
					// If the test counted more correct clicks than the game registered, the count
					// is lowered by one so the two can match at the conclusion.
					if(_automationCorrectCount > test_numCorrectClicks)
						_automationCorrectCount--;
					break;

				default:
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		#endregion   

		#region State 3 //////////////////////////////////////////////////////////////

		[State(3)]		// GAME LOOP
		public void State3()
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
					GameLoopState();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
							StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);

					// Automation should do only stuff within this switch
					switch (_automation.State)  
					{
						case -1:
						{
							// wait for the mouse button to be released 
							if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
							{
								_automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
								_automation.PreviousState();	
							}
							break;
						}

						case 0:
						{
							// FindBalloon returns null until a balloon of the wanted kind is
							// inside the band, so this case can repeat for several frames before
							// it clicks.
							_balloonGraphic = FindBalloon();
							if (_balloonGraphic != null && _balloonGraphic.ElementVisible && _balloonGraphic.IsEnabled)
							{
								// Same mode test as in FindBalloon, so the count rises only when
								// the balloon being clicked is a correct one.
								if (_automation.TestMode == TestModes.Testing || _automation.TestMode == TestModes.Submission ||
									(_automation.TestMode == TestModes.CDCapture && test_numCorrectClicks < SPECIALCASE1Totalcorrect) ||
									(_automation.TestMode == TestModes.SpanishSuperReview && test_numCorrectClicks < SPECIALCASE1Totalcorrect))
								{
									_logger.Info(string.Format("       ##########  SELECTING THE CORRECT BALLOON - AutomationClicks ({0}), GameClicks - ({1}) #########",
										_automationCorrectCount, test_numCorrectClicks));
									_automationCorrectCount++;
								}

								_automation.State = -1;
								// The click lands at 20% of the width and 90% of the height; for a
								// 200 by 100 balloon that is an offset of 40, 90.
								_automation.Controller.ClickOnSprite(_balloonGraphic, false, (int)MouseButton.Left, 
									(float)(_balloonGraphic.Width * 0.20), (float)(_balloonGraphic.Height * 0.90), 10);

							}
							break;
						}
					}
					break;

				default:
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		#endregion   

		#region State 4 //////////////////////////////////////////////////////////////

		[State(4)]		// FADE OUT
		public void State4()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				// Reset the current balloon index for the next round of activities
				_currBalloonIndex = 0;
				_currentInteraction = StateManager.Interaction;

				try
				{
					FadeOutState();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
							StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;

				default:
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		#endregion    

		#region State 5 //////////////////////////////////////////////////////////////

		[State(5)]		// CONCLUSION
		public void State5()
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
					ConclusionState();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
							StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					// A button still held from the last game-loop click is released here, and the
					// count is reconciled the same way as in State2.
					if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
					{
						_automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
						if(_automationCorrectCount > test_numCorrectClicks)
							_automationCorrectCount--;
					}
					break;

				case 4:
					// Mismatch only clears _passed; the test continues so that the result is still
					// posted in interaction 5.
					if (_automationCorrectCount != test_numCorrectClicks)
					{
						_passed = false;
						_logger.Error(string.Format("FAIL - Number of automation correct clicks {0} NOT equal to the number activity correct clicked {1}.",
							_automationCorrectCount, test_numCorrectClicks));
					}
					_startTime = _dateTime.Now;
					break;

				case 5:
					if (!_posted)
					{
						// Each frame after the 750 ms wait moves automation state 0 to 3: state 0
						// checks the flow, state 1 only passes a frame, state 2 posts the result,
						// and state 3 sets _posted. After that, every later frame calls
						// AutomationLetsGo.
						if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
						{
							switch (_automation.State)
							{
								case 0:
									_passed = _automation.VerifyFlowAtEnd(_passed);
									_automation.State++;
									break;
								case 1:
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
					}
					else
					{
						_automation.AutomationLetsGo( this);
					}
					break;

				default:
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}

		#endregion         

		#endregion

		/// <summary>
		/// Checks at most one item per call, the one at _currBalloonIndex. The item counts only if
		/// its background spans the band between y 125 and 350. For example, Y 300 with height 100
		/// qualifies (300 &lt; 350 and 400 &gt; 125), while Y 20 with height 100 does not (120 is
		/// not above 125). A qualifying item advances the index even if it is not the wanted kind,
		/// and in that case null is returned. An item outside the band holds the index until it
		/// moves in.
		/// </summary>
		public IGraphic FindBalloon()
		{
			IGraphic balloonGraph = null;

			if(_currBalloonIndex < test_movingItems.Count)
			{
				if (test_movingItems[_currBalloonIndex].BackgroundImage.Y < 350 && 
					(test_movingItems[_currBalloonIndex].BackgroundImage.Y + test_movingItems[_currBalloonIndex].BackgroundImage.Height) > 125)
				{
					// Testing and Submission always want correct balloons, CDCapture and
					// SpanishSuperReview want correct ones until the game has counted 6, and every
					// other mode wants wrong ones.
					if (_automation.TestMode == TestModes.Testing || _automation.TestMode == TestModes.Submission ||
						(_automation.TestMode == TestModes.CDCapture && test_numCorrectClicks < SPECIALCASE1Totalcorrect) ||
						(_automation.TestMode == TestModes.SpanishSuperReview && test_numCorrectClicks < SPECIALCASE1Totalcorrect))
					{
						if (test_movingItems[_currBalloonIndex].IsCorrect)
							balloonGraph = test_movingItems[_currBalloonIndex].BackgroundImage;
					}
					else
					{
						if (!test_movingItems[_currBalloonIndex].IsCorrect)
							balloonGraph = test_movingItems[_currBalloonIndex].BackgroundImage;
					}

					_currBalloonIndex++;
				}
			}
			return balloonGraph;
		}

	}

}
