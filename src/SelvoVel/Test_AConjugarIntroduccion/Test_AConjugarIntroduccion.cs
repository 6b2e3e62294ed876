/*
 * Drives the conjugation introduction activity by subclassing it and hiding each state method with
 * one that runs the base state and then plays the user's part. Every state method has the same
 * shape. It ends the activity if the automation asks, records the interaction, and runs the base
 * state inside its own try/catch. It then acts on the recorded interaction. Interaction 0 of each
 * state is checked against the flow list built in the constructor, and the test mode decides
 * whether word links and letters are answered right or wrong. Mismatches clear _passed, which
 * End_State posts once; any exception posts a failing result at once.
 */
using System;

using UnityEngine;

using Lanvania.Data;
using ValneRex.Framework;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Enum.Automation;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Lanvania.Automation;
using ValneRex.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using QuaviTix.Extensions;

namespace SelvoVel.Test_AConjugarIntroduccion
{
    /// <summary>
    /// Marks the class as an automation activity test and enables it for the correct-answer and
    /// incorrect-answer modes in English, with the regression mode entry given false.
    /// </summary>
    [
        AutomationActivityTest,
		AutomationMode(TestModes.AutomationCorrectAnswers, Language.En, true),
		AutomationMode(TestModes.AutomationIncorrectAnswers, Language.En, true),
		AutomationMode(TestModes.RegressionTest, false)
    ]
    public class Test_AConjugarIntroduccion : SelvoVel.AConjugarIntroduccion.AConjugarIntroduccion
    {
        #region Automation

        /// <summary>
        /// Shared automation driver: its Controller sends clicks and keys, its State counts the
        /// sub-steps of SelectingWordParts, and its Flow holds the expected state order.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Reference time for the 750 ms waits in SelectingWordParts; set here at construction and
        /// reset after the link releases there.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Set once the final result is posted in End_State, so the result is posted a single time
        /// and later ticks hand control back through AutomationLetsGo.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Starts true and is set from the test mode at step 4 of SelectingWordParts.
        /// HighlightIncorrect_State fails the test while it is true, so reaching that state before
        /// any check-button click also counts as a failure.
        /// </summary>
        bool _correctAnswerExpected = true;
        bool _markerClicked = false;
		/// <summary>
		/// Set in TypeOrPressChar each time a character is chosen; CorrectLetter_State and
		/// IncorrectLetter_State compare it with the state the activity actually entered.
		/// </summary>
		bool _expectedCorrectLetter = true;
		/// <summary>
		/// Interaction captured at the start of each state tick, before the base state runs; -1
		/// until the first tick.
		/// </summary>
		int _currentInteraction = -1;
		/// <summary>
		/// Cleared by any mismatch seen in the letter or highlight states, then combined with the
		/// flow check in End_State before posting.
		/// </summary>
		bool _passed = true;

        #endregion
		
        public Test_AConjugarIntroduccion(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            // Because the time is taken here, the first 750 ms wait in SelectingWordParts counts
            // from construction, not from when the word-parts interaction begins.
            _startTime = _dateTime.Now;

			#region Setup Automation

			_automation.SetupAutomation(this, true);
			// Starting the sub-step counter at 0 makes SelectingWordParts begin with the left-side
			// click.
			_automation.State = 0;

			#endregion


			#region Define Flow Order

			// Registers the expected states as keys of the form state.0; for example, 9 formats to
			// "9.0". State 7 is never listed. Correct-answer mode gets 1.0 to 6.0, 8.0, 9.0, 11.0
			// and 12.0, ten entries. The other two modes replace 9.0 with 10.0 and append 13.0,
			// giving eleven.
			_automation.Flow.Add(string.Format("{0}.0", 1), false);
			_automation.Flow.Add(string.Format("{0}.0", 2), false);
			_automation.Flow.Add(string.Format("{0}.0", 3), false);
			_automation.Flow.Add(string.Format("{0}.0", 4), false);
			_automation.Flow.Add(string.Format("{0}.0", 5), false);
			_automation.Flow.Add(string.Format("{0}.0", 6), false);
			_automation.Flow.Add(string.Format("{0}.0", 8), false);
			// Only the correct-answer mode expects the CorrectLetter state to be visited.
			if (_automation.TestMode == TestModes.AutomationCorrectAnswers)
				_automation.Flow.Add(string.Format("{0}.0", 9), false);
			if (_automation.TestMode == TestModes.AutomationIncorrectAnswers || _automation.TestMode == TestModes.RegressionTest)
				_automation.Flow.Add(string.Format("{0}.0", 10), false);
			_automation.Flow.Add(string.Format("{0}.0", 11), false);
			_automation.Flow.Add(string.Format("{0}.0", 12), false);
			// HighlightIncorrect is listed after End, and only for the modes that answer wrongly.
			if (_automation.TestMode == TestModes.AutomationIncorrectAnswers || _automation.TestMode == TestModes.RegressionTest)
				_automation.Flow.Add(string.Format("{0}.0", 13), false);
			
			#endregion
        }

        #region State Mehtods

        [StateAttribute(1)]
        new public void Intro_State()
        {
            // When the automation reports that the activity should end, LetsGo runs and the base
            // state is skipped for this tick.
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					// Captured before the base state runs, so the switch acts on the interaction
					// this tick started in even if the base state advances
					// StateManager.Interaction; the log messages read StateManager live instead.
					_currentInteraction = StateManager.Interaction;
					
					// A base-state exception is logged and posted as a failure, but because it is
					// caught here the switch below still runs on the same tick.
					try
					{
						base.Intro_State();	
					}
					catch (Exception exception)
					{
						// The message goes last in the text: State and Interaction fill {1} and
						// {2}, and Message fills {0}.
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
						
						case 7:
							{
								// Alternates across ticks: a tick that finds a click in progress
								// releases the left button, and the next tick presses the intro TV
								// button again, so each full click spans two ticks.
								if (_automation.Controller.IsProcessingClick)
								{
									_automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
								}
								else
								{
									_logger.Info("              @@@@@@@@@@@  2 BellyButton Press  @@@@@@@@@@@");
									_automation.Controller.ClickOnSprite(test_introTVButton, true);
								}
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					// Catches failures in the automation code itself, including the switch, and
					// adds the automation sub-step as {3} to the log.
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        /// <summary>
        /// Only the flow check at interaction 0 is added; the base state runs with no simulated
        /// input.
        /// </summary>
        [StateAttribute(2)]
        new public void IntroVideo_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.IntroVideo_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        /// <summary>
        /// Flow check only; the base state runs unassisted.
        /// </summary>
        [StateAttribute(3)]
        new public void IntroduceConjugations_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.IntroduceConjugations_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }

        /// <summary>
        /// Flow check only; the base state runs unassisted.
        /// </summary>
        [StateAttribute(4)]
        new public void TeachConjugations_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.TeachConjugations_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }

        /// <summary>
        /// Besides the flow check, each tick spent in interaction 4 is handed to
        /// SelectingWordParts, which picks both word links and presses the check button.
        /// </summary>
        [StateAttribute(5)]
        new public void ReviewConjugationsHighlighter_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.ReviewConjugationsHighlighter_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
						
						case 4:
							{
								SelectingWordParts();
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }		
		
        /// <summary>
        /// Flow check only; typing happens later, in the WaitingToType state.
        /// </summary>
        [StateAttribute(6)]
        new public void ReviewConjugationsKeyBoard_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.ReviewConjugationsKeyBoard_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }	
		
        /// <summary>
        /// Interaction 1 is where letters are entered, one press or release per tick via
        /// TypeOrPressChar.
        /// </summary>
        [StateAttribute(8)]
        new public void WaitingToType_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.WaitingToType_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
							
						case 1:
							{
								TypeOrPressChar();
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        /// <summary>
        /// Listed in the flow only for correct-answer mode.
        /// </summary>
        [StateAttribute(9)]
        new public void CorrectLetter_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.CorrectLetter_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);

								// Reaching this state after a deliberately wrong character means
								// the activity accepted it, so the test is marked failed but keeps
								// running to the end.
								if (!_expectedCorrectLetter)
								{
									// Logs the letter at test_currentLetterIndex next to
									// charToType, the last character chosen by TypeOrPressChar.
									_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In CorrectLetter Answer State when IncorrectLetter answer was expected!  Letter Expected - ({0}),  Letter Typed - ({1})", test_wordToType[test_currentLetterIndex], charToType));
                                    _passed = false;
								}
					
								break;
							}
					
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        /// <summary>
        /// Listed in the flow only for the incorrect-answer and regression modes.
        /// </summary>
        [StateAttribute(10)]
        new public void IncorrectLetter_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.IncorrectLetter_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								// Reaching this state after the expected character was sent means
								// a correct letter was rejected, so the test is marked failed.
								if (_expectedCorrectLetter)
								{
									_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In CorrectLetter Answer State when IncorrectLetter answer was expected!  Letter Expected - ({0}),  Letter Typed - ({1})", test_wordToType[test_currentLetterIndex], charToType));
                                    _passed = false;
								}
					
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        /// <summary>
        /// Flow check only; moving to the next word is left to the base state.
        /// </summary>
        [StateAttribute(11)]
        new public void NextWordToType_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.NextWordToType_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        [StateAttribute(12)]
        new public void End_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.End_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								break;
							}
						
						case 2:
							{
								// The first tick at interaction 2 folds the flow check into
								// _passed through VerifyFlowAtEnd and posts the result. Every
								// later tick calls AutomationLetsGo instead.
								if (!posted)
								{
									_passed = _automation.VerifyFlowAtEnd(_passed);
									_logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *");
                                    _automation.PostFinalResult(_passed);
									posted = true;
								}
								else
								{
									_automation.AutomationLetsGo(this);
								}
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }

        /// <summary>
        /// Listed in the flow only for the modes that give wrong answers.
        /// </summary>
        [StateAttribute(13)]
        new public void HighlightIncorrect_State()
        {
            if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						base.HighlightIncorrect_State();	
					}
					catch (Exception exception)
					{
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", exception.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(exception.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								// The activity highlighted an error although both links were
								// chosen to be correct, so the test is marked failed.
								if (_correctAnswerExpected)
								{
									_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Incorrect Answer State when Correct answer was expected for word parts!"));
									_passed = false;
								}
								break;
							}
					}
				
				}
				catch (Exception exception)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, exception.Message, _automation.State));
                    _logger.Error(exception.StackTrace);
					_automation.PostFinalResult(false);
				}
			}
        }
		
        #endregion		

        
		
        #region Custom

		/// <summary>
		/// Six-step state machine on _automation.State, one step per call. Step 0 waits, then
		/// presses the left link; step 1 releases and restarts the timer. Step 2 waits, then
		/// presses the right link; step 3 releases and restarts the timer. Step 4 waits, then
		/// presses the check button; step 5 releases and returns to 0. For example, with calls
		/// every 16 ms, the first 46 calls at step 0 do nothing, and the 47th, at 752 ms, clicks.
		/// </summary>
		private void SelectingWordParts()
        {
            switch(_automation.State)
			{
				case 0:
					{
						if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
						{
							// Correct-answer mode clicks index 1 of each side's links; the other
							// modes click index 0.
							if (_automation.TestMode == TestModes.AutomationCorrectAnswers)
							{
								_logger.Info("              @@@@@@@@@@@  Left side word - Correct  @@@@@@@@@@@");
								_automation.Controller.ClickOnSprite(test_wordLinkLeft[1], true);
							}
							else
							{
								_logger.Info("              @@@@@@@@@@@  Left side word - InCorrect  @@@@@@@@@@@");
								_automation.Controller.ClickOnSprite(test_wordLinkLeft[0], true);
							}
							_automation.State++;
						}
						break;
					}
					
				case 1:
					{
						_automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
						_automation.State++;
						// Restarting the timer after the release makes the next wait count from
						// the release, not from the press.
						_startTime = _dateTime.Now;
						break;
					}
						
				case 2:
					{
						if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
						{
							if (_automation.TestMode == TestModes.AutomationCorrectAnswers)
							{
								_logger.Info("              @@@@@@@@@@@  Right side word - Correct  @@@@@@@@@@@");
								_automation.Controller.ClickOnSprite(test_wordLinkRight[1], true);
							}
							else
							{
								_logger.Info("              @@@@@@@@@@@  Right side word - InCorrect  @@@@@@@@@@@");
								_automation.Controller.ClickOnSprite(test_wordLinkRight[0], true);
							}
							_automation.State++;
						}
						break;
					}
					
				case 3:
					{
						_automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
						_automation.State++;
						_startTime = _dateTime.Now;
						break;
					}

				case 4:
					{
						if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
						{
						    // Set just before the check click so that HighlightIncorrect_State can
						    // judge the activity's response.
						    if (_automation.TestMode == TestModes.AutomationCorrectAnswers)
							   _correctAnswerExpected = true;
						    else
							   _correctAnswerExpected = false;
							
							_logger.Info("              @@@@@@@@@@@  CheckButton selection  @@@@@@@@@@@");
							
							_automation.Controller.ClickOnSprite(test_doneButton, true);
							
							// Unlike steps 1 and 3, this step leaves the timer alone. If this
							// method is called again after step 5, step 0 clicks without waiting
							// because _startTime still holds the time from step 3.
							_automation.State++;
						}
						break;
					}
						
				case 5:
					{
						_automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
						// Returning to 0 lets the whole sequence repeat if interaction 4 is
						// reached again.
						_automation.State = 0;
						break;
					}
			}
        }
        
        /// <summary>
        /// Last character chosen for typing, kept so the letter states can log it on a mismatch; it
        /// starts as 'x'.
        /// </summary>
        private char charToType = 'x';

        /// <summary>
        /// Alternates like the intro button: a tick with a click in progress only releases it.
        /// Otherwise the method chooses a character for the test mode, records whether it should be
        /// judged correct, and sends it.
        /// </summary>
        private void TypeOrPressChar()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left, true);
            }
            else
            {
                if(_automation.TestMode == TestModes.AutomationCorrectAnswers)
				{
					_expectedCorrectLetter = true;
					charToType = test_wordToType[test_currentLetterIndex];
					// Correct mode sends plain 'o' whenever the expected letter is 'ó'.
					if (charToType == '\u00f3')
						charToType = 'o';
				}
				else
				{
					_expectedCorrectLetter = false;
					// Wrong mode sends 'x', or 'z' when the expected letter is itself 'x', so the
					// character sent never equals the expected one.
					charToType = 'x';
                    if (test_wordToType[test_currentLetterIndex] == charToType)
						charToType ='z';
				}

                // The decimal cast also logs the character code; for example, 'x' logs 120.
                _logger.Info(string.Format("     @@@@@@@@@@  IsTouchScreen = ({0}), character is ({1},{2}), Current Word Letter - ({3})  @@@@@@@@@", IsTouchScreen, charToType, (decimal)charToType, test_currentLetterIndex));

                // On touch screens the matching key sprite of the on-screen keyboard is clicked,
                // and a later tick releases it through the branch above; otherwise a key press is
                // sent directly.
                if (IsTouchScreen)
                    _automation.Controller.ClickOnSprite(test_keyboardSprite.GetKeyButton(charToType.ToLanvaniaKeyCode()), true);
                else
                    _automation.Controller.SendKey(charToType, KeyboardEvent.Press);
            }
        }
        #endregion
    }
}
