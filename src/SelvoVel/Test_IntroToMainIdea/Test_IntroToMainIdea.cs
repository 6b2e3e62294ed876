/*
 * Drives an automated run of the main-idea activity by subclassing it. For each numbered state it
 * first runs the activity's own step, then acts at chosen interaction numbers: it clicks sprites,
 * times the intro video, and checks that the activity entered the feedback state that matches the
 * answer it picked. The constructor fills _automation.Flow with the state keys the current DataSet
 * should pass through, and State16 adds more keys at run time depending on test mode. The outcome
 * of each answer choice is carried from a question state to its feedback states in
 * ds1_ExpectedCorrect or ds3_ExpectedCorrect, and any mismatch clears _passed. State20 then
 * verifies the flow, logs the result and posts it, one step per pass.
 */
using System;
using SelvoVel.IntroToMainIdea;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;

namespace SelvoVel.Test_IntroToMainIdea
{
	/// <summary>
	/// Tags the class with AutomationActivityTest and two AutomationMode attributes, for Normal and
	/// AlwaysWrong. The code below branches on _automation.TestMode, and states 16 and 17 also test
	/// for the DoubleNormal and QuadNormal values. Each StateN here calls the base StateN of the
	/// same number before adding its own steps.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Normal, true)]
	[AutomationMode(TestModes.AlwaysWrong,1, true)]
	public class Test_IntroToMainIdea : IntroToMainIdea.IntroToMainIdea
	{
		/// <summary>
		/// Supplied by the constructor and shared by every state. Flow holds the expected state
		/// keys, Controller starts sprite clicks and releases the mouse, TestMode decides which
		/// answers are picked, and State is the step counter for the final posting sequence in
		/// State20.
		/// </summary>
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		/// <summary>
		/// Set when state 1 reaches interaction 2 and read at interaction 3 to time the video.
		/// Until it is set it holds DateTime's default value, so a run that reaches interaction 3
		/// without interaction 2 measures an elapsed time far above 68000 ms.
		/// </summary>
		private DateTime _startTime;
	    /// <summary>
	    /// Injected clock; both timing reads go through it rather than DateTime.Now.
	    /// </summary>
	    private readonly IDateTime _dateTime;
		/// <summary>
		/// Its IsGUIMode flag gates the video timing check and the circleTopic graphic call in
		/// State1.
		/// </summary>
		private readonly IAutomationDetector _automationDetector;
		/// <summary>
		/// Copied from StateManager.Interaction at the start of each pass, before the base state
		/// runs, so the switch acts on the interaction that was current when the pass began even if
		/// the base call moves it on. Starts at -1, which matches no case.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Counts story-map box clicks. State8 raises it from 0 to 1 when it clicks box 1, and
		/// State9 uses the values 1 and 2 to choose boxes 2 and 3, raising it each time. It is only
		/// ever incremented, so once it reaches 3 State9 clicks nothing more.
		/// </summary>
		private int storyMapIndex = 0;

		/// <summary>
		/// Overall verdict. It starts true, every failed check sets it false, and nothing here sets
		/// it back to true. State20 passes it to VerifyFlowAtEnd, keeps the returned value, then
		/// logs and posts that value.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Set at step 3 of the posting sequence in State20. Once it is true, later passes at
		/// interaction 5 call AutomationLetsGo instead of repeating the steps.
		/// </summary>
		private bool posted = false;
		/// <summary>
		/// Whether the answer just clicked in states 2, 3, 5 or 6 should lead to a correct-answer
		/// state; states 3, 4, 6 and 7 compare it with the feedback state the activity actually
		/// entered. One flag serves both sorry questions, so each question or retry sets it again
		/// when it clicks an answer.
		/// </summary>
		private bool ds1_ExpectedCorrect = false;
		/// <summary>
		/// Same role as ds1_ExpectedCorrect for the question in states 16 to 19. It is set when an
		/// answer is clicked in 16, 17 or 18 and checked on entering 17, 18 or 19.
		/// </summary>
		private bool ds3_ExpectedCorrect = false;
		/// <summary>
		/// Two-click switch for questions that need an answer and then the check button. False
		/// means the next started click picks an answer; true means it presses check, after which
		/// the switch is cleared again. Every question shares it, so State5 clears it on entry.
		/// </summary>
		private bool answerSelected = false;

		/// <summary>
		/// Wires the injected services, registers this instance with the automation object and
		/// builds the expected flow. Key 20 is added for every DataSet, then one block adds the
		/// keys for the current DataSet; a DataSet outside 1 to 9 gets only key 20. Each key is a
		/// state number followed by ".0": for example, state 401 gives "401.0". These are the same
		/// numbers the State attributes below carry.
		/// </summary>
		public Test_IntroToMainIdea(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
			IAutomationDetector automationDetector) : base(dependencies)
		{
			_dateTime = dateTime;
			_automationDetector = automationDetector;
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			// Starting at 0 makes the posting sequence in State20 begin with its first step,
			// VerifyFlowAtEnd.
			_automation.State = 0;


			// The end-of-activity relay, State20, belongs to every DataSet, so its key is added
			// unconditionally.
			_automation.Flow.Add(string.Format("{0}.0", 20), false);


			// DataSet 1 covers the intro, both sorry questions and the story map. In Normal mode
			// only the correct-answer feedback states 4 and 7 are listed, not 3 and 6.
			if (DataSet == 1)
			{
				_automation.Flow.Add(string.Format("{0}.0", 1), false);
				_automation.Flow.Add(string.Format("{0}.0", 2), false);
				_automation.Flow.Add(string.Format("{0}.0", 4), false);
				_automation.Flow.Add(string.Format("{0}.0", 5), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false);
				_automation.Flow.Add(string.Format("{0}.0", 8), false);
				_automation.Flow.Add(string.Format("{0}.0", 9), false);

				// AlwaysWrong answers each sorry question wrongly first, so the incorrect-answer
				// states 3 and 6 are expected as well. States 4 and 7 stay listed because the
				// retry in State3 and State6 clicks the right answer.
				if (_automation.TestMode == TestModes.AlwaysWrong)
				{
					_automation.Flow.Add(string.Format("{0}.0", 3), false);
					_automation.Flow.Add(string.Format("{0}.0", 6), false);
				}
			}
			// DataSet 2 runs states 10 to 15, which click fixed sprites and check no answers, so
			// this list does not depend on test mode.
			if (DataSet == 2)
			{
				_automation.Flow.Add(string.Format("{0}.0", 10), false);
				_automation.Flow.Add(string.Format("{0}.0", 11), false);
				_automation.Flow.Add(string.Format("{0}.0", 12), false);
				_automation.Flow.Add(string.Format("{0}.0", 13), false);
				_automation.Flow.Add(string.Format("{0}.0", 14), false);
				_automation.Flow.Add(string.Format("{0}.0", 15), false);
			}
			// DataSets 3, 7, 8 and 9 share the question in states 16 to 19. Only 16 and 19 are
			// listed here; State16 adds 17 for DoubleNormal and QuadNormal, and 18 for QuadNormal
			// only, when it is entered.
			if (DataSet == 3 || DataSet == 7 || DataSet == 8 || DataSet == 9)
			{
				_automation.Flow.Add(string.Format("{0}.0", 16), false);
				_automation.Flow.Add(string.Format("{0}.0", 19), false);
			}
			// DataSets 4, 5 and 6 each repeat the six-step DataSet 2 sequence in their own
			// numbered range (401-406, 501-506, 601-606). They differ only in the detail sprite
			// clicked in the first state.
			if (DataSet == 4)
			{
				_automation.Flow.Add(string.Format("{0}.0", 401), false);
				_automation.Flow.Add(string.Format("{0}.0", 402), false);
				_automation.Flow.Add(string.Format("{0}.0", 403), false);
				_automation.Flow.Add(string.Format("{0}.0", 404), false);
				_automation.Flow.Add(string.Format("{0}.0", 405), false);
				_automation.Flow.Add(string.Format("{0}.0", 406), false);
			}
			// DataSet 5 uses the 500 range, with the same six-step shape as DataSet 4.
			if (DataSet == 5)
			{
				_automation.Flow.Add(string.Format("{0}.0", 501), false);
				_automation.Flow.Add(string.Format("{0}.0", 502), false);
				_automation.Flow.Add(string.Format("{0}.0", 503), false);
				_automation.Flow.Add(string.Format("{0}.0", 504), false);
				_automation.Flow.Add(string.Format("{0}.0", 505), false);
				_automation.Flow.Add(string.Format("{0}.0", 506), false);
			}
			// DataSet 6 uses the 600 range, with the same six-step shape as DataSets 4 and 5.
			if (DataSet == 6)
			{
				_automation.Flow.Add(string.Format("{0}.0", 601), false);
				_automation.Flow.Add(string.Format("{0}.0", 602), false);
				_automation.Flow.Add(string.Format("{0}.0", 603), false);
				_automation.Flow.Add(string.Format("{0}.0", 604), false);
				_automation.Flow.Add(string.Format("{0}.0", 605), false);
				_automation.Flow.Add(string.Format("{0}.0", 606), false);
			}
		}




		#region Main Idea States /////0-19


		/// <summary>
		/// Every StateN below that drives its own steps has one shape. If CheckToEndActivity
		/// reports the run should end, LetsGo is called and nothing else runs. Otherwise the
		/// interaction is captured and the base StateN runs in its own try, so an activity
		/// exception is logged with LogActivityError and the test steps still run; any exception
		/// from the test steps is logged with LogAutomationError instead. State1 handles the intro:
		/// it checks flow and disables the util bar at interaction 0, times the video from
		/// interaction 2 to 3, and clicks the yellow text at interaction 6.
		/// </summary>
		[State(1)] // Intro audio and video
		public void State1()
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
						base.State1();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					// Only State1 checks the state again after the base call. If base.State1 moved
					// the activity to another state, the intro steps are skipped for this pass
					// instead of running against the wrong state.
					if (StateManager.State == 1)
					{
						double elapsed;
						switch (_currentInteraction)
						{
							case 0:
								// At interaction 0 each state that drives its own steps passes its
								// state number to VerifyFlow, so entering a state is checked
								// against the keys built in the constructor.
								_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow

								if (UtilBar.IsShowing == true)
								{
									//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
									_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
									UtilBar.Disable();
								}

								// Outside GUI mode the intro also calls the helper below, which
								// initializes the circleTopic graphic.
								if (!_automationDetector.IsGUIMode) AccountForSpecialAudioFilesThatAreNotUsedYet();
								break;
							case 2:
								_logger.Info("@@@@ DEBUG @@@@ - TestMode = (" + _automation.TestMode + ")");
								// The video timing starts here, and the same injected clock is
								// read again at interaction 3.
								_startTime = _dateTime.Now;
								break;
							case 3:
								//validate that the intro video takes 58 to 68 seconds to play... this is because it's stalling on GUI(Jenkins) Mode.
								elapsed = (_dateTime.Now - _startTime).TotalMilliseconds;
								// The elapsed time is in milliseconds and is judged only in GUI
								// mode. For example, a start at 10:00:00.000 and interaction 3 at
								// 10:01:05.500 gives 65500, inside 58000-68000, so the run still
								// passes; 50000 or 70000 would clear _passed. Outside GUI mode any
								// duration is accepted.
								if (_automationDetector.IsGUIMode && (elapsed < 58000 || elapsed > 68000))
								{
									_logger.Error("**AUTOMATION TEST FAILED** - Intro Video played too long or too short.  Expected time ( 58000 - 68000) milliseconds.  Actual time (" + elapsed + ").");
									_passed = false;
								}
								break;
							case 6: //Click on Yellow Text
								// A click spans passes. When the controller reports a click in
								// progress, the pass only releases mouse button 0; otherwise it
								// starts a click on the sprite. Every click step below uses the
								// same press-or-release split.
								if (_automation.Controller.IsProcessingClick)
								{
									_automation.Controller.ReleaseMouseButton(0);
								}
								else
								{
									_automation.Controller.ClickOnSprite(test_textMainIdea);
								}
								break;
						}
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// First sorry question. At interaction 14 it needs two completed clicks, an answer chosen
		/// by test mode and then the check button. The choice sets ds1_ExpectedCorrect, which
		/// State3 or State4 checks on entry.
		/// </summary>
		[State(2)] // Which describes the main idea?  prompt
		public void State2()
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
						base.State2();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							break;
						case 14://Click check button
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								// The first started click of the pair picks the answer. Normal
								// picks box 1 and expects the correct-answer state; any other mode
								// picks box 2 and expects the incorrect one.
								if (!answerSelected)
								{
									answerSelected = true;
									if (_automation.TestMode == TestModes.Normal)
									{
										ds1_ExpectedCorrect = true;
										_automation.Controller.ClickOnSprite(test_sorry1Box1); //Click on the Sorry Box1 answer (which is correct)
									}
									else
									{
										ds1_ExpectedCorrect = false;
										_automation.Controller.ClickOnSprite(test_sorry1Box2); //Click on the Sorry Box2 answer (which is not correct)
									}
								}
								else
								{
									// Second click of the pair: the switch is cleared before check
									// is pressed, so the next question starts with an answer
									// click.
									answerSelected = false;
									_automation.Controller.ClickOnSprite(test_checkButton); //Click on the Check Button
								}
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Incorrect-answer feedback for the first question. Entering it while ds1_ExpectedCorrect
		/// is true means a choice meant to be correct was judged wrong, so the run fails. At
		/// interaction 4 it clicks box 1, and no check-button press follows in this state.
		/// </summary>
		[State(3)] // Sorry incorrect answer read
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
						base.State3();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							if (ds1_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The correct Author's Topic answer was expected, but in the Incorrect answer given state.");
								_passed = false;
							}
							break;
						case 4://Click Box1 to restart Part 1 (try again)
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								// The flag is set before the retry click, so State4's entry check
								// expects the correct-answer path.
								ds1_ExpectedCorrect = true;
								_automation.Controller.ClickOnSprite(test_sorry1Box1); //Click on the Sorry Box1 answer
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Correct-answer feedback for the first question. Entering it while ds1_ExpectedCorrect is
		/// false fails the run; the retry in State3 sets the flag to true before that check can
		/// run.
		/// </summary>
		[State(4)] // Sorry correct answer read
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
						base.State4();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							if (!ds1_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The Incorrect Author's Topic answer was expected, but in the Correct answer given state.");
								_passed = false;
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Second sorry question. It uses the same answer-then-check pattern as State2 but at
		/// interaction 10, and the boxes swap roles: Normal picks box 2 as the correct answer,
		/// other modes pick box 1.
		/// </summary>
		[State(5)] // Which describes the author's purpose in "writing the text"?  prompt
		public void State5()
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
						base.State5();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							// Clears any switch value left over from earlier questions, so the
							// first started click at interaction 10 picks an answer rather than
							// pressing check.
							answerSelected = false;
							break;
						case 10://Click check button
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								if (!answerSelected)
								{
									ds1_ExpectedCorrect = false;
									answerSelected = true;
									if (_automation.TestMode == TestModes.Normal)
									{										
										ds1_ExpectedCorrect = true;
										_automation.Controller.ClickOnSprite(test_sorry2Box2); //Click on the Sorry Box2 answer (which is correct)
									}
									else
									{
										ds1_ExpectedCorrect = false;
										_automation.Controller.ClickOnSprite(test_sorry2Box1); //Click on the Sorry Box1 answer (which is not correct)
									}
								}
								else
								{
									answerSelected = false;
									_automation.Controller.ClickOnSprite(test_checkButton); //Click on the Check Button
								}
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Incorrect-answer feedback for the second question; entering it with ds1_ExpectedCorrect
		/// true fails the run. Unlike State3, the retry at interaction 4 uses the two-click
		/// pattern: box 2 first, flagged as correct, then the check button.
		/// </summary>
		[State(6)] // Sorry incorrect answer read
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
						base.State6();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							if (ds1_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The correct Author's Main Idea answer was expected, but in the Incorrect answer given state.");
								_passed = false;
							}
							break;
						case 4://Click the correct answer to restart Part 2 (try again)
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								// State5 clears answerSelected when it presses check, so the first
								// started click here picks box 2 rather than pressing check.
								if (!answerSelected)
								{
									ds1_ExpectedCorrect = true;
									answerSelected = true;
									_automation.Controller.ClickOnSprite(test_sorry2Box2); //Click on the Sorry Box2 which is correct
								}
								else
								{
									answerSelected = false;
									_automation.Controller.ClickOnSprite(test_checkButton); //Click on the Check Button
								}
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Correct-answer feedback for the second question. It fails the run when
		/// ds1_ExpectedCorrect is false, that is, when the last choice in State5 or State6 was
		/// meant to be wrong.
		/// </summary>
		[State(7)] // Sorry correct answer read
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
						base.State7();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							if (!ds1_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The Incorrect Author's Main Idea answer was expected, but in the Correct answer given state.");
								_passed = false;
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Story map prompt. At interaction 6 it clicks map box 1 and raises storyMapIndex to 1,
		/// which State9 uses to choose the next box.
		/// </summary>
		[State(8)] // Story Map prompt
		public void State8()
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
						base.State8();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							break;
						case 6://Click to Box1 Yellow Text
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								// The counter rises only on the pass that starts the click, not on
								// the release pass, so one completed click raises it by exactly
								// one.
								storyMapIndex++;
								_automation.Controller.ClickOnSprite(test_sorryMapBox1Yellow); //Click on the Map Box1
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Story map text. At interaction 2 it clicks the next map box, chosen by storyMapIndex.
		/// </summary>
		[State(9)] // Story Map text
		public void State9()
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
						base.State9();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); //Check Flow=null=CurrentFlow
							break;
						case 2://Click on text
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								// Trace: after State8 the index is 1, so the first click here goes
								// to box 2 and the index becomes 2. A later click goes to box 3
								// and the index becomes 3. At 0, or 3 and above, no sprite is
								// clicked and the index stays where it is.
								switch (storyMapIndex)
								{
									case 1:
										storyMapIndex++;
										_automation.Controller.ClickOnSprite(test_sorryMapBox2Yellow); //Click on the Map Box2
										break;
									case 2:
										storyMapIndex++;
										_automation.Controller.ClickOnSprite(test_sorryMapBox3Yellow); //Click on the Map Box3
										break;
									default:
										break;
								}
							}
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Called from State1 at interaction 0 outside GUI mode; it only passes the name
		/// circleTopic to InitializeGraphic.
		/// </summary>
		private void AccountForSpecialAudioFilesThatAreNotUsedYet()
		{
			InitializeGraphic("circleTopic");
		}

		/// <summary>
		/// First state of the DataSet 2 sequence. It checks flow and disables the util bar at
		/// interaction 0, then at interaction 17 clicks the test_seahorseMapDetail1Empty sprite.
		/// States 11 to 14 each click one fixed sprite, and State15 adds no steps.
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
						base.State10();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow

							if (UtilBar.IsShowing == true)
							{
								//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
								_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
								UtilBar.Disable();
							}
							break;
						case 17://See the Details for seahorses
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_seahorseMapDetail1Empty);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Clicks test_mostlyAbout at interaction 8. No answer flag is set or checked anywhere in
		/// this sequence.
		/// </summary>
		[State(11)]
		public void State11()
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
						base.State11();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 8://Click the Mostly Main Idea
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_mostlyAbout);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Clicks test_anotherTitle at interaction 7.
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
						base.State12();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Another Title
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_anotherTitle);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Clicks test_summary at interaction 7.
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
						base.State13();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Summary
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_summary);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Clicks test_authorsPurpose at interaction 7; the next state in the list, 15, has no
		/// steps of its own.
		/// </summary>
		[State(14)]
		public void State14()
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
						base.State14();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click author's Purpose
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_authorsPurpose);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Hands base.State15 and the current state and interaction to EmptyAutomationState instead
		/// of using the shape above, so no VerifyFlow call, click or check is added here.
		/// </summary>
		[State(15)]
		public void State15()
		{
			_automation.EmptyAutomationState(base.State15, StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// Question shared by DataSets 3, 7, 8 and 9. At interaction 0 it extends the expected flow
		/// according to test mode, and at interaction 22 it picks an answer and presses check with
		/// the two-click pattern. Normal picks the correct answer and sets ds3_ExpectedCorrect
		/// true; every other mode picks the first wrong answer and sets it false.
		/// </summary>
		[State(16)]
		public void State16()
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
						base.State16();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							// Keys added at run time: DoubleNormal gets 17, and QuadNormal gets 17
							// and 18. Normal keeps only the constructor's 16 and 19.
							if (_automation.TestMode == TestModes.DoubleNormal || _automation.TestMode == TestModes.QuadNormal) _automation.Flow.Add(string.Format("{0}.0", 17), false); //after correct answer is clicked
							if (_automation.TestMode == TestModes.QuadNormal) _automation.Flow.Add(string.Format("{0}.0", 18), false); //after reveal incorrect answers are clicked 

							if (UtilBar.IsShowing == true)
							{
								//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
								_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
								UtilBar.Disable();
							}


							break;
						case 22://Click check button
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								if (!answerSelected)
								{
									answerSelected = true;
									if (_automation.TestMode == TestModes.Normal)
									{
										ds3_ExpectedCorrect = true;
										_automation.Controller.ClickOnSprite(test_correctAnswer); //Click on Normal correct Answer
									}
									else
									{
										ds3_ExpectedCorrect = false;
										_automation.Controller.ClickOnSprite(test_incorrectAnswer1); //Click on Normal Incorrect(first) Answer
									}
								}
								else
								{
									answerSelected = false;
									_automation.Controller.ClickOnSprite(test_checkButton); //Click on the Check Button
								}
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// First incorrect-answer feedback for the question. Entering it with ds3_ExpectedCorrect
		/// true fails the run. At interaction 6 a two-click retry picks an answer and presses
		/// check.
		/// </summary>
		[State(17)]
		public void State17()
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
						base.State17();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							if (ds3_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The correct Main Idea answer was expected, but in the Incorrect answer given state.");
								_passed = false;
							}
							break;
						case 6:
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								if (!answerSelected)
								{
									answerSelected = true;
									// DoubleNormal switches to the correct answer on this retry.
									// Any other mode, QuadNormal included, picks the second wrong
									// answer, which matches the 18 key QuadNormal added in
									// State16.
									if (_automation.TestMode == TestModes.DoubleNormal)
									{
										ds3_ExpectedCorrect = true;
										_automation.Controller.ClickOnSprite(test_correctAnswer); //Click on Corect Answer
									}
									else
									{
										ds3_ExpectedCorrect = false;
										_automation.Controller.ClickOnSprite(test_incorrectAnswer2); //Click on Incorrect Answer(Second)
									}
								}
								else
								{
									answerSelected = false;
									_automation.Controller.ClickOnSprite(test_checkButton); //Click on the Check Button
								}
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Second incorrect-answer feedback, with the same entry check as State17. At interaction 4
		/// it clicks the correct answer once, without pressing check, and sets ds3_ExpectedCorrect
		/// for State19.
		/// </summary>
		[State(18)]
		public void State18()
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
						base.State18();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							if (ds3_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The correct Main Idea answer was expected, but in the Incorrect answer given state.");
								_passed = false;
							}
							break;
						case 4://Click the Correct answer after failure
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								// Trace for QuadNormal: 16 picks wrong answer 1, 17 picks wrong
								// answer 2, and this click picks the correct one, so State19 finds
								// the flag true and leaves _passed alone.
								ds3_ExpectedCorrect = true;
								_automation.Controller.ClickOnSprite(test_correctAnswer); //Click on the correct answer
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Final state of the question. Entering it with ds3_ExpectedCorrect false means the last
		/// choice was meant to be wrong, so the run fails.
		/// </summary>
		[State(19)]	// All done, circle text box popsup
		public void State19()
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
						base.State19();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							if (!ds3_ExpectedCorrect)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - The incorrect Main Idea answer was expected, but in the Correct answer given state.");
								_passed = false;
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}
		#endregion Main Idea States /////19

		#region DS4  ////400-499


		/// <summary>
		/// First state of the DataSet 4 sequence. It has the same steps as State10, but at
		/// interaction 17 it clicks test_hibernationMapDetail1Empty.
		/// </summary>
		[State(401)]
		public void State401()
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
						base.State401();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow

							if (UtilBar.IsShowing == true)
							{
								//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
								_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
								UtilBar.Disable();
							}
							break;
						case 17://See the Details for hibernation
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_hibernationMapDetail1Empty);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State11 for DataSet 4: test_mostlyAbout at interaction 8.
		/// </summary>
		[State(402)]
		public void State402()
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
						base.State402();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 8://Click the Mostly Main Idea
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_mostlyAbout);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State12 for DataSet 4: test_anotherTitle at interaction 7.
		/// </summary>
		[State(403)]
		public void State403()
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
						base.State403();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Another Title
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_anotherTitle);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State13 for DataSet 4: test_summary at interaction 7.
		/// </summary>
		[State(404)]
		public void State404()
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
						base.State404();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Summary
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_summary);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State14 for DataSet 4: test_authorsPurpose at interaction 7.
		/// </summary>
		[State(405)]
		public void State405()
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
						base.State405();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click author's Purpose
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_authorsPurpose);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Last DataSet 4 state; like State15, it adds nothing beyond EmptyAutomationState.
		/// </summary>
		[State(406)]
		public void State406()
		{
			_automation.EmptyAutomationState(base.State406, StateManager.State, StateManager.Interaction);
		}


		#endregion //DS4  ////400-499

		#region DS5 //////500-599

		/// <summary>
		/// First state of the DataSet 5 sequence. It has the same steps as State10, but at
		/// interaction 17 it clicks test_sharkMapDetail1Empty.
		/// </summary>
		[State(501)]
		public void State501()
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
						base.State501();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow

							if (UtilBar.IsShowing == true)
							{
								//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
								_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
								UtilBar.Disable();
							}
							break;
						case 17://See the Details for sharks
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_sharkMapDetail1Empty);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State11 for DataSet 5: test_mostlyAbout at interaction 8.
		/// </summary>
		[State(502)]
		public void State502()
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
						base.State502();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 8://Click the Mostly Main Idea
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_mostlyAbout);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State12 for DataSet 5: test_anotherTitle at interaction 7.
		/// </summary>
		[State(503)]
		public void State503()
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
						base.State503();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Another Title
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_anotherTitle);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State13 for DataSet 5: test_summary at interaction 7.
		/// </summary>
		[State(504)]
		public void State504()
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
						base.State504();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Summary
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_summary);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State14 for DataSet 5: test_authorsPurpose at interaction 7.
		/// </summary>
		[State(505)]
		public void State505()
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
						base.State505();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click author's Purpose
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_authorsPurpose);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Last DataSet 5 state; like State15, it adds nothing beyond EmptyAutomationState.
		/// </summary>
		[State(506)]
		public void State506()
		{
			_automation.EmptyAutomationState(base.State506, StateManager.State, StateManager.Interaction);
		}

		#endregion // DS5 //////500-599

		#region DS6  /////600-699


		/// <summary>
		/// First state of the DataSet 6 sequence. It has the same steps as State10, but at
		/// interaction 17 it clicks test_sandMapDetail1Empty.
		/// </summary>
		[State(601)]
		public void State601()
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
						base.State601();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow

							if (UtilBar.IsShowing == true)
							{
								//This is to avoid annoying but non reproduceable oddity in playback where video doesn't play if a mouse action comes through
								_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
								UtilBar.Disable();
							}
							break;
						case 17://See the Details for sand
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_sandMapDetail1Empty);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State11 for DataSet 6: test_mostlyAbout at interaction 8.
		/// </summary>
		[State(602)]
		public void State602()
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
						base.State602();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 8://Click the Mostly Main Idea
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_mostlyAbout);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State12 for DataSet 6: test_anotherTitle at interaction 7.
		/// </summary>
		[State(603)]
		public void State603()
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
						base.State603();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Another Title
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_anotherTitle);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State13 for DataSet 6: test_summary at interaction 7.
		/// </summary>
		[State(604)]
		public void State604()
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
						base.State604();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click the Summary
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_summary);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Same step as State14 for DataSet 6: test_authorsPurpose at interaction 7.
		/// </summary>
		[State(605)]
		public void State605()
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
						base.State605();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 7://Click author's Purpose
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_authorsPurpose);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}

		/// <summary>
		/// Last DataSet 6 state; like State15, it adds nothing beyond EmptyAutomationState.
		/// </summary>
		[State(606)]
		public void State606()
		{
			_automation.EmptyAutomationState(base.State606, StateManager.State, StateManager.Interaction);
		}


#endregion // DS6 /////600-699



		/// <summary>
		/// End-of-activity relay, listed for every DataSet. Interaction 5 runs a four-step posting
		/// sequence, one step per pass, with _automation.State as the step counter the constructor
		/// set to 0. After the last step, the next pass hands control back through
		/// AutomationLetsGo.
		/// </summary>
		[State(20)]	// End of Activity relay
		public void State20()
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
						base.State20();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction); // Check Flow=null=CurrentFlow
							break;
						case 5:
							// The order matters. The flow check must update _passed before it is
							// logged and posted, and posted must not become true until
							// PostFinalResult has returned, or posting would be skipped.
							if (!posted)
							{
								switch (_automation.State)
								{
									case 0:
										// Step 0 passes the verdict so far to VerifyFlowAtEnd and
										// keeps the value it returns as the verdict.
										_passed = _automation.VerifyFlowAtEnd(_passed);
										_automation.State++;
										break;
									case 1:
										// Step 1 logs the verdict with test mode and DataSet, for
										// example "Final result: False TestMode: AlwaysWrong,
										// Dataset: 1".
										_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + ", Dataset: " + DataSet);
										_automation.State++;
										break;
									case 2:
										// Step 2 posts the verdict. State is raised only after the
										// call, so an exception from PostFinalResult goes to the
										// outer catch, leaves State at 2, and a later pass at this
										// interaction tries again.
										_automation.PostFinalResult(_passed);
										_automation.State++;
										break;
									case 3:
										// Step 3 only sets posted. State stays at 3, and from the
										// next pass on the else branch runs instead.
										posted = true;
										break;
								}
							}
							else
							{
								// Passes this instance back to the automation object once the
								// result has been posted.
								_automation.AutomationLetsGo(this);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
			}
		}
	}
}
