/*
 * Drives the SilabasPicaPica syllable activity through scripted test runs by wrapping its state
 * methods. Each wrapper calls the base state, then switches on the interaction number read before
 * that call to check the flow, pick an answer to play and drag it to a blank. The constructor
 * fills _automation.Flow with the states the chosen TestMode should visit, each state's
 * interaction 0 is passed to VerifyFlow, and the reward state's last interaction calls
 * VerifyFlowAtEnd and posts _passed. An answer is picked in one interaction and dragged in a later
 * one, so the pick is carried in _currentAnswer and _correctAnswerExpected, which the next state's
 * intro reads to check that the activity branched to the matching correct or incorrect state.
 * _automation.State is shared as a step counter by the drag helper and the final posting sequence.
 */
using SelvoVel.SilabasPicaPica;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace SelvoVel.Test_SilabasPicaPica
{
	/// <summary>
	/// The TestModes listed here are the same values the constructor and the state methods branch
	/// on; SPP421 and SPP422 are the only ones given with just a mode and false.
	/// </summary>
	[AutomationModeAttribute(TestModes.SPP422,false)]
	[AutomationModeAttribute(TestModes.SPP421,false)]
	[AutomationModeAttribute(TestModes.SPP402_402,3,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP32_32,1,true)]
	[AutomationModeAttribute(TestModes.SPP401_401,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP101_101,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP502_502,1,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP302_302,2,QuaviTix.Language.English,true)]
	[AutomationActivityTestAttribute()]
	[AutomationModeAttribute(TestModes.SPP312_312,4,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP322_322,5,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP332_332,6,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP342_342,7,QuaviTix.Language.English,true)]
	[AutomationModeAttribute(TestModes.SPP442,1,true)]
	public class Test_SilabasPicaPica : SelvoVel.SilabasPicaPica.SilabasPicaPica
	{
		/// <summary>
		/// _automation.State is used as a per-call step counter by both SelectAndDragLetterToBlank
		/// and the reward state's posting sequence, so a drag must finish and reset it to 0 before
		/// posting starts at step 0.
		/// </summary>
		private readonly IAutomation _automation = null;
		private readonly ILogger _logger = null;
		/// <summary>
		/// Read only for IsGUIMode, which sets the drag speed in SelectAndDragLetterToBlank.
		/// </summary>
		private readonly IAutomationDetector _automationDetector = null;
		/// <summary>
		/// Snapshot of StateManager.Interaction taken before the base state call, so each switch
		/// acts on the interaction current on entry even if the base call changes
		/// StateManager.Interaction; it starts at -1, which matches no case.
		/// </summary>
		private int _currentInteraction = -1;

		/// <summary>
		/// Set once the reward posting sequence reaches its last step; after that, later calls hand
		/// control back with AutomationLetsGo instead of posting again.
		/// </summary>
		bool _posted = false;
		/// <summary>
		/// Accumulates this test's own check failures, a correct or incorrect state reached against
		/// _correctAnswerExpected; it is separate from _automation.Passed, which the exception
		/// handlers clear, and is reported only at the end through VerifyFlowAtEnd and
		/// PostFinalResult.
		/// </summary>
		bool _passed = true;

		/// <summary>
		/// Drag endpoints kept between calls of SelectAndDragLetterToBlank: both are set at step 0,
		/// then _startingPoint is passed by ref to WalkToPoint on each later step, so its value may
		/// change between calls.
		/// </summary>
		QuaviTix.Point _startingPoint;
		QuaviTix.Point _endingPoint;

		/// <summary>
		/// Whether the last picked answer was a correct one; set by every pick and read at the next
		/// state's interaction 0, where correct-answer states fail the test if it is false and
		/// incorrect-answer states fail it if it is true.
		/// </summary>
		bool _correctAnswerExpected = true;
		/// <summary>
		/// Index in test_answers of the vowel answer whose text matched the expected first-part
		/// syllable; if several match the last index wins, and if none match it keeps its previous
		/// value.
		/// </summary>
		int _correctAnswer = 0;
		/// <summary>
		/// Index of the answer to drag next; it points into test_answers during the vowel states
		/// and into test_assessmentAnswers during the assessment states, so it must be picked in
		/// the same phase that drags it.
		/// </summary>
		int _currentAnswer = 0;
		/// <summary>
		/// Counts correct answers given in modes 502, 302, 402, 312 and 322 before they switch to
		/// wrong answers; reset to 0 at the assessment intro, so the vowel phase and the assessment
		/// phase each get up to DataSet correct answers.
		/// </summary>
		int _specialCaseCorrectAnswerCounter = 0;

		/// <summary>
		/// Keys are indexes into test_answers that are not the correct vowel; the value turns true
		/// once that answer has been played, so each wrong answer is used at most once until the
		/// next DisplayVowel intro clears the map.
		/// </summary>
		Dictionary<int, bool> _incorrectVowelAnswers = new Dictionary<int, bool>();
		/// <summary>
		/// Same scheme for test_assessmentAnswers: wrong letters here, and in _correctLetterAnswers
		/// the letters matching the second part's consonant or vowel; both maps are cleared at the
		/// AssessmentPractice intro.
		/// </summary>
		Dictionary<int, bool> _incorrectLetterAnswers = new Dictionary<int, bool>();
		Dictionary<int, bool> _correctLetterAnswers = new Dictionary<int, bool>();

		/// <summary>
		/// The interactions of SilabasPicaPica's states that this test acts on: each state's start,
		/// the step where the answers are on the screen and input is turned on, and the step where
		/// the state waits for the answer dragged to its blank.
		/// </summary>
		private static class InteractionStates
		{
			/// <summary>
			/// Every state's intro is interaction 0; the values are only compared inside their own
			/// state's switch, so equal numbers across states do not clash.
			/// </summary>
			public const int INTERACTION_INTRODUCTION_INTRO = 0;
			public const int INTERACTION_DISPLAYVOWEL_INTRO = 0;
			/// <summary>
			/// DisplayVowel picks its answer at interaction 5 and drags it at 6; every other state
			/// that drags also picks first, either at its intro or at a lower-numbered interaction
			/// than the drag.
			/// </summary>
			public const int INTERACTION_DISPLAYVOWEL_ONCORRECTANSWER = 5;
			public const int INTERACTION_DISPLAYVOWEL_ONSYLLABLEDCORRECTLY = 6;
			public const int INTERACTION_CORRECTSYLLABLE_INTRO = 0;
			public const int INTERACTION_FIRSTINCORRECTSYLLABLE_INTRO = 0;
			public const int INTERACTION_FIRSTINCORRECTSYLLABLE_ONINCORRECTANSWER = 4;
			public const int INTERACTION_FIRSTINCORRECTSYLLABLE_ONSYLLABLEDCORRECTLY = 5;
			public const int INTERACTION_SECONDINCORRECTSYLLABLE_INTRO = 0;
			public const int INTERACTION_ASSESSMENTINTRO_INTRO = 0;
			public const int INTERACTION_ASSESSMENTPRACTICE_INTRO = 0;
			public const int INTERACTION_ASSESSMENTPRACTICE_ONCORRECTANSWER = 5;
			public const int INTERACTION_ASSESSMENTPRACTICE_ONSYLLABLEDCORRECTLY = 6;
			public const int INTERACTION_ASSESSMENTCORRECTLETTER_INTRO = 0;
			public const int INTERACTION_ASSESSMENTCORRECTLETTER_ONSYLLABLEDCORRECTLY = 3;
			public const int INTERACTION_ASSESSMENTFIRSTINCORRECTLETTER_INTRO = 0;
			public const int INTERACTION_ASSESSMENTFIRSTINCORRECTLETTER_ONINCORRECTANSWER = 2;
			public const int INTERACTION_ASSESSMENTSECONDINCORRECTLETTER_INTRO = 0;
			public const int INTERACTION_ASSESSMENTSECONDINCORRECTLETTER_ONINCORRECTANSWER = 4;
			public const int INTERACTION_ASSESSMENTTHIRDINCORRECTLETTER_INTRO = 0;
			public const int INTERACTION_ASSESSMENTTHIRDINCORRECTLETTER_ONINCORRECTANSWER = 4;
			public const int INTERACTION_ASSESSMENTFORCEDCORRECTLETTER_INTRO = 0;
			public const int INTERACTION_ASSESSMENTFORCEDCORRECTLETTER_ONSYLLABLEDCORRECTLY = 2;
			public const int INTERACTION_ASSESSMENTCOMPLETEDWORD_INTRO = 0;
			public const int INTERACTION_REWARD_INTRO = 0;
			/// <summary>
			/// Interaction where the reward state verifies the whole flow and posts the result.
			/// </summary>
			public const int INTERACTION_REWARD_LASTINTERACTION = 6;
		}

		/// <summary>
		/// Hooks this instance into the automation driver, then lists in _automation.Flow the
		/// states the current TestMode is expected to visit, each as the state number and
		/// interaction 0 joined by a dot, such as "&lt;state&gt;.0".
		/// </summary>
		public Test_SilabasPicaPica(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
			: base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automationDetector = automationDetector;

			// These six states are expected in every mode, and a mode in neither list below gets
			// only these; the branches add the states that depend on right or wrong answers.
			_automation.Flow.Add(string.Format("{0}.{1}", (int)IntroductionState, 0));
			_automation.Flow.Add(string.Format("{0}.{1}", (int)DisplayVowelState, 0));
			_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentIntroState, 0));
			_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentPracticeState, 0));
			_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentCompletedWordState, 0));
			_automation.Flow.Add(string.Format("{0}.{1}", (int)RewardState, 0));

			// Modes that always answer correctly expect both correct-answer states and no
			// incorrect ones.
			if(_automation.TestMode == TestModes.SPP401_401 ||
				_automation.TestMode == TestModes.SPP442 ||
				_automation.TestMode == TestModes.SPP421)
			{
				//Correct Answer Test Runs
				_automation.Flow.Add(string.Format("{0}.{1}", (int)CorrectSyllableState, 0));
				_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentCorrectLetterState, 0));
			}
			else if( _automation.TestMode == TestModes.SPP502_502 ||
				_automation.TestMode == TestModes.SPP302_302 ||
				_automation.TestMode == TestModes.SPP402_402 ||
				_automation.TestMode == TestModes.SPP312_312 ||
				_automation.TestMode == TestModes.SPP322_322 ||
				_automation.TestMode == TestModes.SPP332_332 ||
				_automation.TestMode == TestModes.SPP342_342 ||
				_automation.TestMode == TestModes.SPP101_101 ||
				_automation.TestMode == TestModes.SPP32_32 ||
				_automation.TestMode == TestModes.SPP422)
			{
				//Incorrect Answer Test Runs
				if(_automation.TestMode != TestModes.SPP322_322)
				{
					// Reached for every wrong-answer mode but 322, which expects no
					// incorrect-syllable state; 332 and 342 skip SecondIncorrectSyllable and
					// AssessmentForcedCorrect, matching their correct retry at
					// FirstIncorrectSyllable's interaction 4.
					if(_automation.TestMode != TestModes.SPP332_332 &&
						_automation.TestMode != TestModes.SPP342_342)
					{
						_automation.Flow.Add(string.Format("{0}.{1}", (int)SecondIncorrectSyllableState, 0));
						_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentForcedCorrectState, 0));
					}
					_automation.Flow.Add(string.Format("{0}.{1}", (int)FirstIncorrectSyllableState, 0));
				}

				// 101, 32 and 422 play a wrong vowel from the first pick and on every retry, so
				// they expect no correct-answer states; the other wrong-answer modes give a
				// correct vowel at some point and do.
				if(_automation.TestMode != TestModes.SPP101_101 &&
					_automation.TestMode != TestModes.SPP32_32 &&
					_automation.TestMode != TestModes.SPP422)
				{
					_automation.Flow.Add(string.Format("{0}.{1}", (int)CorrectSyllableState, 0));
					_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentCorrectLetterState, 0));
				}

				// Every wrong-answer mode expects all three incorrect-letter states; the third one
				// always switches to a correct letter.
				_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentFirstIncorrectState, 0));
				_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentSecondIncorrectState, 0));
				_automation.Flow.Add(string.Format("{0}.{1}", (int)AssessmentThirdIncorrectState, 0));
			}
		}

		#region STATE_INTRODUCTION
		/// <summary>
		/// Wraps the base introduction state; at its intro it checks the flow and turns off the
		/// UtilBar if it is showing. Like every wrapper here, it first asks CheckToEndActivity and,
		/// when that is true, calls LetsGo without running the base state or any test logic.
		/// </summary>
		[StateAttribute((int)IntroductionState)]
		public void Introduction_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					// The inner try separates failures thrown by the activity itself, logged as a
					// product exception, from errors in this test's own code, caught by the outer
					// handler; both mark the run failed and set EndTest, and after a product
					// exception execution still continues into the switch.
					try
					{
						base.Introduction_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_INTRODUCTION_INTRO:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								bool? hasUtilBar = UtilBar.IsShowing;
								// IsShowing is a nullable bool; null counts as not showing, so
								// Disable is called only for an explicit true.
								if (hasUtilBar.HasValue && hasUtilBar.Value == true)
								{
									_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
									UtilBar.Disable();
								}
							}
							break;
					}
				}
				catch (Exception han)
				{
					// The placeholders run {3} before {2}, so the log shows the automation step
					// before the exception message.
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_DISPLAYVOWEL
		/// <summary>
		/// Wraps the vowel state: interaction 0 clears the wrong-vowel map, interaction 5 sorts the
		/// answers and picks one by mode, and interaction 6 drags the pick onto
		/// test_targetWordBlank.
		/// </summary>
		[StateAttribute((int)DisplayVowelState)]
		public void DisplayVowel_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.DisplayVowel_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_DISPLAYVOWEL_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Must run before interaction 5, since Add there throws for an index
							// already in the map.
							_incorrectVowelAnswers.Clear();
							break;
						case (int)InteractionStates.INTERACTION_DISPLAYVOWEL_ONCORRECTANSWER:
							// Each index whose text equals the expected first-part syllable for
							// test_currentVowel becomes _correctAnswer, and every other index is
							// entered as an unused wrong answer; with three answers where only
							// index 1 matches, _correctAnswer is 1 and the map holds 0 and 2, both
							// false.
							for (int i = 0; i < test_answers.Length; i++)
							{
								if (test_answers[i].GetText() == test_dataProvider.GetPart1Syllable(test_data, test_currentVowel))
								{
									_correctAnswer = i;
								}
								else
								{
									_incorrectVowelAnswers.Add(i, false);
								}
							}

							// Correct-answer modes always play the matching vowel.
							if( _automation.TestMode == TestModes.SPP401_401 ||
								_automation.TestMode == TestModes.SPP442 ||
								_automation.TestMode == TestModes.SPP421 )
							{
								_currentAnswer = _correctAnswer;
								_correctAnswerExpected = true;
							}
							else
							if( _automation.TestMode == TestModes.SPP502_502 ||
								_automation.TestMode == TestModes.SPP302_302 ||
								_automation.TestMode == TestModes.SPP402_402 ||
								_automation.TestMode == TestModes.SPP312_312 ||
								_automation.TestMode == TestModes.SPP322_322 )
							{
								// These modes answer correctly while the counter is below DataSet,
								// then fall back to wrong answers; with DataSet 2, the first two
								// vowel picks are correct and the third takes the first unused
								// wrong index.
								if(_specialCaseCorrectAnswerCounter < DataSet)
								{
									_specialCaseCorrectAnswerCounter++;
									_currentAnswer = _correctAnswer;
									_correctAnswerExpected = true;
								}
								else
								{
									GetNextWrongVowelAnswer();
								}
							}
							else
							{
								// Every other mode, including 332, 342, 101, 32 and 422, plays a
								// wrong vowel from the first pick.
								GetNextWrongVowelAnswer();
							}
							break;
						case (int)InteractionStates.INTERACTION_DISPLAYVOWEL_ONSYLLABLEDCORRECTLY:
							// Drags whichever index the interaction 5 pick chose, correct or
							// wrong.
							SelectAndDragLetterToBlank(test_answers[_currentAnswer], test_targetWordBlank.Location);
							break;

						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_CORRECTSYLLABLE
		/// <summary>
		/// Wraps the correct-syllable state; its only test logic is at interaction 0, where
		/// reaching this state after a wrong pick marks _passed false but does not end the run.
		/// </summary>
		[StateAttribute((int)CorrectSyllableState)]
		public void CorrectSyllable_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.CorrectSyllable_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_CORRECTSYLLABLE_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( !_correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the Correct Answer State when an incorrect answer was given."));
							}
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_FIRSTINCORRECTSYLLABLE
		/// <summary>
		/// Wraps the first incorrect-syllable state: interaction 0 checks that a wrong vowel was
		/// played, interaction 4 picks the retry answer and interaction 5 drags it onto the word
		/// blank.
		/// </summary>
		[StateAttribute((int)FirstIncorrectSyllableState)]
		public void FirstIncorrectSyllable_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.FirstIncorrectSyllable_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_FIRSTINCORRECTSYLLABLE_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( _correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the InCorrect Answer State when a correct answer was given."));
							}
							break;
						case (int)InteractionStates.INTERACTION_FIRSTINCORRECTSYLLABLE_ONINCORRECTANSWER:
							// These modes play another unused wrong vowel from the same map; all
							// others, 332 and 342 among them, retry with the correct vowel saved
							// at DisplayVowel's interaction 5.
							if(_automation.TestMode == TestModes.SPP101_101 ||
								_automation.TestMode == TestModes.SPP502_502 ||
								_automation.TestMode == TestModes.SPP302_302 ||
								_automation.TestMode == TestModes.SPP402_402 ||
								_automation.TestMode == TestModes.SPP312_312 ||
								_automation.TestMode == TestModes.SPP322_322 ||
								_automation.TestMode == TestModes.SPP32_32 ||
								_automation.TestMode == TestModes.SPP422)
							{
								GetNextWrongVowelAnswer();
							}
							else
							{
								_currentAnswer = _correctAnswer;
								_correctAnswerExpected = true;
							}
							break;
						case (int)InteractionStates.INTERACTION_FIRSTINCORRECTSYLLABLE_ONSYLLABLEDCORRECTLY:
							SelectAndDragLetterToBlank(test_answers[_currentAnswer], test_targetWordBlank.Location);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_SECONDINCORRECTSYLLABLE
		/// <summary>
		/// Wraps the second incorrect-syllable state and only checks, at interaction 0, that the
		/// last pick was a wrong one; no answer is picked or dragged here.
		/// </summary>
		[StateAttribute((int)SecondIncorrectSyllableState)]
		public void SecondIncorrectSyllable_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.SecondIncorrectSyllable_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_SECONDINCORRECTSYLLABLE_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if (_correctAnswerExpected)
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the InCorrect Answer State when a correct answer was given."));
							}
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTINTRO
		/// <summary>
		/// Wraps the assessment intro; besides the flow check it restarts the correct-answer
		/// counter for the assessment phase.
		/// </summary>
		[StateAttribute((int)AssessmentIntroState)]
		public void AssessmentIntro_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentIntro_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTINTRO_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Lets modes 502, 302, 402, 312 and 322 give up to DataSet correct
							// letters in the assessment, counted separately from the vowel phase.
							_specialCaseCorrectAnswerCounter = 0;
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTPRACTICE
		/// <summary>
		/// Wraps assessment practice: interaction 0 clears both letter maps, interaction 5 sorts
		/// test_assessmentAnswers into correct and wrong letters and picks one, and interaction 6
		/// drags it to the first blank of test_targetAssessmentBlank.
		/// </summary>
		[StateAttribute((int)AssessmentPracticeState)]
		public void AssessmentPractice_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentPractice_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTPRACTICE_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Clearing here keeps the Add calls at interaction 5 from throwing on
							// indexes left from an earlier word.
							_incorrectLetterAnswers.Clear();
							_correctLetterAnswers.Clear();
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTPRACTICE_ONCORRECTANSWER:
							// An answer is correct if its text equals the second part's consonant
							// or its vowel for test_timesThroughPractice; the else-if puts each
							// index into exactly one of the two maps.
							for(int i = 0; i < test_assessmentAnswers.Length; i++)
							{
								if(test_assessmentAnswers[i].GetText() == test_data.Part2Consonant)
								{
									_correctLetterAnswers.Add(i, false);
								}
								else if(test_assessmentAnswers[i].GetText() == test_dataProvider.GetPart2Vowel(test_data, test_timesThroughPractice))
								{
									_correctLetterAnswers.Add(i, false);
								}
								else
								{
									_incorrectLetterAnswers.Add(i, false);
								}
							}

							// Correct-answer modes take the first unused correct letter and mark
							// it used, leaving any remaining ones for later picks.
							if( _automation.TestMode == TestModes.SPP401_401 ||
								_automation.TestMode == TestModes.SPP442 ||
								_automation.TestMode == TestModes.SPP421 )
							{
								// The break right after writing to the map ends the foreach before
								// the enumerator moves again, which matters because advancing a
								// Dictionary enumerator after a write can throw.
								foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
								{
									if(item.Value == false)
									{
										_correctLetterAnswers[item.Key] = true;
										_currentAnswer = item.Key;
										_correctAnswerExpected = true;
										break;
									}
								}
							}
							else
							if( _automation.TestMode == TestModes.SPP502_502 ||
								_automation.TestMode == TestModes.SPP302_302 ||
								_automation.TestMode == TestModes.SPP402_402 ||
								_automation.TestMode == TestModes.SPP312_312 ||
								_automation.TestMode == TestModes.SPP322_322 )
							{
								// Same counter rule as the vowel pick: a correct letter while
								// below DataSet, otherwise a wrong one; the counter rises only
								// when an unused correct letter was found.
								if(_specialCaseCorrectAnswerCounter < DataSet)
								{
									foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
									{
										if(item.Value == false)
										{
											_specialCaseCorrectAnswerCounter++;
											_correctLetterAnswers[item.Key] = true;
											_currentAnswer = item.Key;
											_correctAnswerExpected = true;
											break;
										}
									}
								}
								else
								{
									GetNextWrongAssessmentAnswer();
								}
							}
							else
							{
								GetNextWrongAssessmentAnswer();
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTPRACTICE_ONSYLLABLEDCORRECTLY:
							// The practice answer goes into the blank at _firstBlank; the
							// correct-letter and forced-correct states use _secondBlank.
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._firstBlank].Location);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTCORRECTLETTER
		/// <summary>
		/// Wraps the correct-letter state: interaction 0 checks that a correct letter was played
		/// and picks the next answer by the same mode rules as practice, and interaction 3 drags it
		/// to the second blank.
		/// </summary>
		[StateAttribute((int)AssessmentCorrectLetterState)]
		public void AssessmentCorrectLetter_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentCorrectLetter_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTCORRECTLETTER_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( !_correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the Correct Answer State when an incorrect answer was given."));
							}

							// In correct-answer modes this takes the next correct letter not
							// already marked by practice.
							if( _automation.TestMode == TestModes.SPP401_401 ||
								_automation.TestMode == TestModes.SPP442 ||
								_automation.TestMode == TestModes.SPP421 )
							{
								foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
								{
									if(item.Value == false)
									{
										_correctLetterAnswers[item.Key] = true;
										_currentAnswer = item.Key;
										_correctAnswerExpected = true;
										break;
									}
								}
							}
							else
							if( _automation.TestMode == TestModes.SPP502_502 ||
								_automation.TestMode == TestModes.SPP302_302 ||
								_automation.TestMode == TestModes.SPP402_402 ||
								_automation.TestMode == TestModes.SPP312_312 ||
								_automation.TestMode == TestModes.SPP322_322 )
							{
								if(_specialCaseCorrectAnswerCounter < DataSet)
								{
									foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
									{
										if(item.Value == false)
										{
											_specialCaseCorrectAnswerCounter++;
											_correctLetterAnswers[item.Key] = true;
											_currentAnswer = item.Key;
											_correctAnswerExpected = true;
											break;
										}
									}
								}
								else
								{
									GetNextWrongAssessmentAnswer();
								}
							}
							else
							{
								GetNextWrongAssessmentAnswer();
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTCORRECTLETTER_ONSYLLABLEDCORRECTLY:
							// Whatever was picked, correct or wrong, goes to the blank at
							// _secondBlank.
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._secondBlank].Location);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTFIRSTINCORRECTLETTER
		/// <summary>
		/// Wraps the first incorrect-letter state: interaction 0 checks that a wrong letter was
		/// played and picks the next answer, and interaction 2 drags it.
		/// </summary>
		[StateAttribute((int)AssessmentFirstIncorrectState)]
		public void AssessmentFirstIncorrect_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentFirstIncorrect_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					QuaviTix.Point endPoint;
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTFIRSTINCORRECTLETTER_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( _correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the Assessment First InCorrect Answer State when a correct answer was given."));
							}

							// Mode 332 switches to a correct letter here; every other mode plays
							// another unused wrong letter.
							if( _automation.TestMode != TestModes.SPP332_332 )
							{
								GetNextWrongAssessmentAnswer();
							}
							else
							{
								foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
								{
									if(item.Value == false)
									{
										_correctLetterAnswers[item.Key] = true;
										_currentAnswer = item.Key;
										_correctAnswerExpected = true;
										break;
									}
								}
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTFIRSTINCORRECTLETTER_ONINCORRECTANSWER:
							// The target is the first blank unless PartiallyFilledWord1 is
							// visible, in which case it is the second; the second and third
							// incorrect-letter states use the same rule.
							endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._firstBlank].Location;
							if(this.test_targetAssessmentBlank.PartiallyFilledWord1.Visible == true)
								endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._secondBlank].Location;
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], endPoint);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTSECONDINCORRECTLETTER
		/// <summary>
		/// Same pattern as the first incorrect-letter state, with its drag at interaction 4 and
		/// mode 342 as the one that switches to a correct letter.
		/// </summary>
		[StateAttribute((int)AssessmentSecondIncorrectState)]
		public void AssessmentSecondIncorrect_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentSecondIncorrect_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					QuaviTix.Point endPoint;
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTSECONDINCORRECTLETTER_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( _correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the Assessment Second InCorrect Answer State when a correct answer was given."));
							}

							// 342 is the only mode that gives a correct letter here.
							if( _automation.TestMode != TestModes.SPP342_342 )
							{
								GetNextWrongAssessmentAnswer();
							}
							else
							{
								foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
								{
									if(item.Value == false)
									{
										_correctLetterAnswers[item.Key] = true;
										_currentAnswer = item.Key;
										_correctAnswerExpected = true;
										break;
									}
								}
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTSECONDINCORRECTLETTER_ONINCORRECTANSWER:
							endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._firstBlank].Location;
							if(this.test_targetAssessmentBlank.PartiallyFilledWord1.Visible == true)
								endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._secondBlank].Location;
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], endPoint);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTTHIRDINCORRECTLETTER
		/// <summary>
		/// Third incorrect-letter state: after checking that a wrong letter was played, every mode
		/// switches to the next unused correct letter, and interaction 4 drags it.
		/// </summary>
		[StateAttribute((int)AssessmentThirdIncorrectState)]
		public void AssessmentThirdIncorrect_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentThirdIncorrect_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					QuaviTix.Point endPoint;
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTTHIRDINCORRECTLETTER_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if( _correctAnswerExpected )
							{
								_passed = false;
								_logger.Error(String.Format("FAIL - In the Assessment Third InCorrect Answer State when a correct answer was given."));
							}

							// If no unused correct letter is left, neither _currentAnswer nor
							// _correctAnswerExpected changes, so the last wrong letter is dragged
							// again.
							foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
							{
								if(item.Value == false)
								{
									_correctLetterAnswers[item.Key] = true;
									_currentAnswer = item.Key;
									_correctAnswerExpected = true;
									break;
								}
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTTHIRDINCORRECTLETTER_ONINCORRECTANSWER:
							endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._firstBlank].Location;
							if(this.test_targetAssessmentBlank.PartiallyFilledWord1.Visible == true)
								endPoint = this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._secondBlank].Location;
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], endPoint);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTFORCEDCORRECTLETTER
		/// <summary>
		/// Wraps the forced-correct state: interaction 0 picks the next unused correct letter in
		/// every mode and interaction 2 drags it to the second blank.
		/// </summary>
		[StateAttribute((int)AssessmentForcedCorrectState)]
		public void AssessmentForcedCorrect_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentForcedCorrect_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTFORCEDCORRECTLETTER_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							foreach(KeyValuePair<int, bool> item in _correctLetterAnswers)
							{
								if(item.Value == false)
								{
									_correctLetterAnswers[item.Key] = true;
									_currentAnswer = item.Key;
									_correctAnswerExpected = true;
									break;
								}
							}
							break;
						case (int)InteractionStates.INTERACTION_ASSESSMENTFORCEDCORRECTLETTER_ONSYLLABLEDCORRECTLY:
							SelectAndDragLetterToBlank(this.test_assessmentAnswers[_currentAnswer], this.test_targetAssessmentBlank.IndividualLetters[this.test_targetAssessmentBlank._secondBlank].Location);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_ASSESSMENTCOMPLETEDWORD
		/// <summary>
		/// Only the flow check at interaction 0; no answer is picked or dragged in this state.
		/// </summary>
		[StateAttribute((int)AssessmentCompletedWordState)]
		public void AssessmentCompletedWord_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.AssessmentCompletedWord_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_ASSESSMENTCOMPLETEDWORD_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion
		#region STATE_REWARD
		/// <summary>
		/// Wraps the reward state: interaction 0 checks the flow, and interaction 6 runs a
		/// four-step posting sequence on _automation.State, one step per call, then hands control
		/// back with AutomationLetsGo.
		/// </summary>
		[StateAttribute((int)RewardState)]
		public void Reward_State()
		{
			if( _automation.CheckToEndActivity() == true )
				this.LetsGo();
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.Reward_State();
					}
					catch (Exception ex)
					{
						_logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
						_logger.Error(ex.StackTrace);
						_automation.Passed = false;
						_automation.EndTest = true;
					}
					switch (_currentInteraction)
					{
						case (int)InteractionStates.INTERACTION_REWARD_INTRO:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						case (int)InteractionStates.INTERACTION_REWARD_LASTINTERACTION:
							// Until _posted is set, each call advances one step: verify the whole
							// flow and fold the result into _passed, an idle step, post _passed,
							// then mark posted; later calls go to AutomationLetsGo.
							if(_posted == false)
							{
								switch (_automation.State)
								{
									// Assumes _automation.State is 0 on arrival, which the drag
									// helper leaves it at after a finished drag.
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
							else
								_automation.AutomationLetsGo(this);
							break;
						default:
							break;
					}
				}
				catch (Exception han)
				{
					_logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, han.Message, _automation.State));
					_logger.Error(han.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Drags Answer to EndPoint across calls, using _automation.State as its step: step 0
		/// presses on the sprite and stores both points, and step 1 walks the pointer toward the
		/// end point while the click is held, then on arrival releases the button and resets the
		/// step to 0. It does one step per call, so the drag finishes only if the caller's
		/// interaction is handled again; Answer and EndPoint are read only at step 0.
		/// </summary>
		public void SelectAndDragLetterToBlank( ISprite Answer, QuaviTix.Point EndPoint )
		{
			switch (_automation.State)
			{
				case 0:
					_endingPoint = EndPoint;
					// ClickOnSprite returns the point it pressed, which becomes the walk's start.
					_startingPoint = _automation.Controller.ClickOnSprite(Answer, true);
					_automation.State++;
					break;
				case 1:
					float speed = 10.0f;
					if(!_automationDetector.IsGUIMode)
						speed = 0.5f;
					// If the controller is no longer processing the click, this call does nothing
					// and the drag stays at step 1.
					if (_automation.Controller.IsProcessingClick)
					{
						// WalkToPoint gets _startingPoint by ref, so progress is kept in the field
						// between calls; once it reports true, the button is released.
						if(_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed, true))
						{
							_automation.Controller.ReleaseMouseButton(0, true);
							// Resetting to 0 lets the next drag or the reward posting sequence
							// start from its first step.
							_automation.State = 0;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Picks the first wrong vowel index in enumeration order whose value is still false, marks
		/// it used and records that a wrong answer is expected. If every entry is used or the map
		/// is empty, nothing changes, so _currentAnswer and _correctAnswerExpected keep their
		/// previous values.
		/// </summary>
		public void GetNextWrongVowelAnswer()
		{
			//Find the next value that hasn't been set to true, indicating that answer has been done before
			foreach(KeyValuePair<int, bool> item in _incorrectVowelAnswers)
			{
				if(item.Value == false)
				{
					_incorrectVowelAnswers[item.Key] = true;
					_currentAnswer = item.Key;
					_correctAnswerExpected = false;
					break;
				}
			}
		}

		/// <summary>
		/// Same selection over _incorrectLetterAnswers, so the chosen index points into
		/// test_assessmentAnswers; with entries 2:true, 0:false, 3:false in that enumeration order,
		/// it picks 0 and marks it true.
		/// </summary>
		public void GetNextWrongAssessmentAnswer()
		{
			//Find the next value that hasn't been set to true, indicating that answer has been done before
			foreach(KeyValuePair<int, bool> item in _incorrectLetterAnswers)
			{
				if(item.Value == false)
				{
					_incorrectLetterAnswers[item.Key] = true;
					_currentAnswer = item.Key;
					_correctAnswerExpected = false;
					break;
				}
			}
		}
	}
}
