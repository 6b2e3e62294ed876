/*
 * Drives the TuneIn activity as an automated test by overriding its state handlers; each handler
 * runs the activity's own handler, checks the flow on a state's first interaction, and calls
 * MasterTestFlow on the interaction that state repeats while it waits. MasterTestFlow and its
 * section methods are step machines held in the switch fields. Each call makes one mouse press,
 * one release or one bookkeeping step, and the next repeated interaction supplies the next call.
 * The constructor registers the expected "{state}.0" flow keys, the mode checks clear _passed, and
 * Final posts the result once before the reward screen ends the activity.
 */
using System;
using System.Collections.Generic;

using Lanvania.Automation;
using QuaviTix;

using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

using QuaviTix.Extensions;

namespace SelvoVel.Test_TuneIn
{
    /// <summary>
    /// The two AutomationMode attributes select AllCorrect and AllIncorrect runs. Each state method
    /// below carries the activity's own State number and calls its handler through base, so the
    /// activity still does its own work in each state before the test acts.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.AllCorrect)]
    [AutomationMode(TestModes.AllIncorrect)]
    public class Test_TuneIn : Activities.TuneIn.TuneIn
    {
        /// <summary>
        /// The reward screen's interaction this test acts on: the one it repeats once its LetsGo
        /// button is on and its time-out started (after RewardScreenInteractions.StartTimeout, 52),
        /// where the test ends the activity.
        /// </summary>
        private static class RewardInteractions
        {
            public const int DisappearTimerExpired = 53;
        }

        /// <summary>
        /// The interactions of TuneIn's states this test acts on: the first (the flow check), and the
        /// one each state repeats while it waits (WaitForInput and Final 1, Tune and FirstIncorrect
        /// 2, Question and SecondIncorrect 3), where the test answers.
        /// </summary>
        private static class Interactions
        {
            /// <summary>
            /// The value 0 is also the interaction written into every "{state}.0" key that SetFlow
            /// and QuestionSection add to _automation.Flow, and each state handler passes it to
            /// VerifyFlow.
            /// </summary>
            public const int QSequence = 0;
            public const int LoopTimerExpired = 1;
            /// <summary>
            /// Loop and LoopTimerExpired share the value 1, as the two names for 2 and the two
            /// names for 3 do; the names only tell which state handler tests for them.
            /// </summary>
            public const int Loop = 1;
            public const int TuneDone = 2;
            public const int IncorrectTimerExpired = 2;
            public const int BoxMoved = 3;
            public const int IncorrectTimerExpired_B = 3;
        }

        /// <summary>
        /// TuneIn's state numbers, by the names this test gives them; ENDSTATE is the framework's
        /// reward screen state.
        /// </summary>
        private const int STATE_Setup = SetupState;
        private const int STATE_Intro = IntroState;
        private const int STATE_Listen = ListenState;
        private const int STATE_SetupQuestion = SetupQuestionState;
        private const int STATE_Question = QuestionState;
        private const int STATE_ReadQandA = ReadQuestionAndAnswerState;
        private const int STATE_WaitForInput = WaitForInputState;
        private const int STATE_Tune = TuneState;
        private const int STATE_CorrectAnswer = CorrectAnswerState;
        private const int STATE_FirstIncorrect = FirstIncorrectState;
        private const int STATE_SecondIncorrect = SecondIncorrectState;
        private const int STATE_Final = FinalState;
        /// <summary>
        /// RewardScreenState is bound to this number through its State attribute, and that handler
        /// ends the activity on interaction 53.
        /// </summary>
        private const int ENDSTATE = -9999;

        // This is the automation suite that this activity will use for automation child class  
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the dependencies passed to the constructor; each step logs at Info level, and
        /// every check that clears _passed also logs at Error level.
        /// </summary>
        private readonly ILogger _logger;

		/// <summary>
		/// Comma-joined copies of the expected and highlighted word lists, built only when
		/// BrainSection finds a count mismatch; each starts with a comma, because the first append
		/// adds ",word" to null.
		/// </summary>
		private string _clickableWordString = null;
        private string _highlightedWordString = null;

        /// <summary>
        /// Set when Play is released in ListenSection cases 0 and 3, and in debug mode when a word
        /// is pressed; ListenSection case 1 and BrainSection case 2 measure elapsed time from it on
        /// the clock that _dateTime supplies.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;

		// What interaction we are currently at
        private int _currentInteraction = -1;

        // Flags //
        private bool _posted = false;
        /// <summary>
        /// Starts true and is only cleared by the checks below, until Final replaces it with the
        /// return value of VerifyFlowAtEnd and posts it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// When true, the constructor draws a grid and a mouse indicator, extra Warning logs are
        /// written, and BrainSection waits 500 ms before it releases each word click.
        /// </summary>
        private bool _debug = false;

		// Switches //
        private int _switchMasterFlow = 0;
        /// <summary>
        /// Step indexes for the three sections; MasterTestFlow case 0 sets all three to 0 before
        /// each question, so every section restarts from its first step.
        /// </summary>
        private int _switchListenSection = 0;
        private int _switchBrainSection = 0;
        private int _switchQuestionSection = 0;

		// _sectionDone //
		private bool _listenSectionDone = false;
		/// <summary>
		/// Each is set by the last step of its section, and _pressedCheckButtonDone by the release
		/// in ClickCheckButton; MasterTestFlow reads them to move to its next case, and its case 0
		/// clears them all.
		/// </summary>
		private bool _brainSectionDone = false;
		private bool _questionSectionDone = false;
		private bool _pressedCheckButtonDone = false;

		// Other flags //
		private bool _submitAnswer = false;
		/// <summary>
		/// Set when the waiting interaction of SecondIncorrect arrives. From then on
		/// QuestionSection clicks the first correct choice, leaves _workingAnswerList unchanged and
		/// finishes after that click. CorrectAnswer accepts a correct pick in AllIncorrect mode
		/// only while this flag is set.
		/// </summary>
		private bool _forcedToAnswerCorrects = false;

		// Points //
		private Point _beginPoint = new Point();   // Pevious point where we left off
        /// <summary>
        /// Target of the slider drag in ListenSection case 2. _beginPoint starts at the point
        /// returned by the press on the slider and is passed by ref, so WalkToPoint can move it
        /// toward this point from call to call.
        /// </summary>
        private Point _endPoint = new Point();     // Point to move the mouse to
		private Point _wordToClickPoint = new Point(); // gets remapped for every word we click on

		// Lists //
		private List<int> _correctAnswerIndex = new List<int>();   // Used to hold the index of the correct answer.
		/// <summary>
		/// Filled in QuestionSection case 0 by comparing each choice's text with the correct
		/// answer's text; the indexes point into Test_questionChoices.
		/// </summary>
		private List<int> _inCorrectAnswerIndex = new List<int>(); // Used to hold the index of the incorrect answers.
		/// <summary>
		/// Consumed from the front: QuestionSection clicks _workingAnswerList[0] and removes that
		/// entry after each release that is not forced.
		/// </summary>
		private List<int> _workingAnswerList = new List<int>();    // Depending on the test mode, it fills with either index of correct, incorrect, or combination.
		/// <summary>
		/// _clickableWords is the to-do list that BrainSection shortens as each word click is
		/// released; _clickableWordsOriginalList keeps the full list, so it can be compared with
		/// the selected choices once the to-do list is empty.
		/// </summary>
		private List<string> _clickableWords = new List<string>();
		private List<string> _clickableWordsOriginalList = new List<string>();
        /// <summary>
        /// Filled from Test_selectableQuestion.GetSelectedChoices() after every word has been
        /// clicked.
        /// </summary>
        private List<string> _highlightedWords = new List<string>();

		// Timing //
		private int _waitTimeBeforeAction = 3500;  // Wait 3.5 seconds before we release the mouse button.

        /// <summary>
        /// Hands the factories to the TuneIn base and keeps the automation suite, the logger and
        /// the clock. SetFlow comes last, so _automation is assigned before SetFlow reads Flow,
        /// TestMode and DataSet at construction time.
        /// </summary>
        public Test_TuneIn(ActivityDependencies dependencies,
                           IAutomation auto,
                           IDateTime dateTime,
                           IBlurSliderFactory imageBlurrerFactory,
						   IAudioPlayerFactory audioPlayerFactory,
                           ISelectableTextFactory selectableTextFactory,
                           IProgressDotsFactory progressDotsFactory) : base(dependencies, imageBlurrerFactory, 
                                                                            audioPlayerFactory, selectableTextFactory, 
                                                                            progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _dateTime = dateTime;
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
				_automation.Controller.CreateMouseIndicator(this);
            }
			SetFlow();
        }

        // State functions to handle entering into each state of the activity

        [State(STATE_Setup)]
        public void Setup()
        {
            // The test takes no action in Setup; base.Setup is handed to EmptyAutomationState as a
            // delegate rather than called here, so running it is left to EmptyAutomationState.
            _automation.EmptyAutomationState(base.Setup, StateManager.State, StateManager.Interaction);
        }

        [State(STATE_Intro)]
        public void Intro()
        {
            // Intro, Listen, SetupQuestion and ReadQandA follow the same pattern as Setup, because
            // the test takes no action in those states.
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }

        [State(STATE_Listen)]
        public void Listen()
        {
            _automation.EmptyAutomationState(base.Listen, StateManager.State, StateManager.Interaction);
        }

        [State(STATE_SetupQuestion)]
        public void SetupQuestion()
        {
			_automation.EmptyAutomationState(base.SetupQuestion, StateManager.State, StateManager.Interaction);
        }

        [State(STATE_Question)]
        public void Question()
        {
			// When the automation suite reports that the activity should end, LetsGo replaces the
			// normal handling; the same guard opens every state handler that takes action.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					// The interaction is saved before base.Question runs, so the switch below acts
					// on the interaction this call entered even if the base handler moves
					// StateManager.Interaction on.
					_currentInteraction = StateManager.Interaction;
					// The inner try keeps an exception in the activity's own handler from skipping
					// the test step, and logs it as an activity error; exceptions from the test
					// code reach the outer catch and are logged as automation errors.
					try
					{
						base.Question();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Interaction 3 of Question is one of the repeated waiting interactions,
						// and each time it arrives it advances MasterTestFlow by one step.
						case (int)Interactions.BoxMoved:
							MasterTestFlow();
							break;
						default:
							break;
					}

				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        [State(STATE_ReadQandA)]
        public void ReadQandA()
        {
            _automation.EmptyAutomationState(base.ReadQandA, StateManager.State, StateManager.Interaction);
        }

        [State(STATE_WaitForInput)]
        public void WaitForInput()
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
						base.WaitForInput();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// WaitForInput waits on interaction 1. Every waiting interaction drives
						// the same MasterTestFlow, so the sequence continues wherever the switch
						// fields left it, whichever state is current.
						case (int)Interactions.LoopTimerExpired:
							MasterTestFlow();
							break;
						default:
							break;
					}

				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        [State(STATE_Tune)]
        public void Tune()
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
						base.Tune();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Reaching the first interaction of Tune clears _passed in every test
							// mode, so a run that enters Tune carries a failed result into Final.
							_logger.Error(string.Format("@@@@ Automation Failure @@@@ TuneState has been added back into code and needs to be automated (Blur Image -- Give to Jordan Reyes)"));
							_passed = false;
							break;
						case (int)Interactions.TuneDone:
							// The waiting interaction of Tune only logs in debug mode;
							// MasterTestFlow is not advanced here.
							if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ TuneState -- Adjust Image")); }
							break;
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        [State(STATE_CorrectAnswer)]
        public void CorrectAnswer()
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
						base.CorrectAnswer();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							// Other checks
							if ((_automation.TestMode == TestModes.AllIncorrect) && !_forcedToAnswerCorrects)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ <state> -- FAILED -- TestMode: {0} -- A correct answer was picked without missing the question first  -- question {1}", _automation.TestMode, Test_currQuestionNum));
								_passed = false;
							}
							break;
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
		}

        [State(STATE_FirstIncorrect)]
        public void FirstIncorrect()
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
						base.FirstIncorrect();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							// Other checks
							if (_automation.TestMode == TestModes.AllCorrect)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ <state> -- FAILED -- TestMode: {0} -- An incorrect answer was picked while and should not have been -- quesiton {1}", _automation.TestMode, Test_currQuestionNum));
								_passed = false;
							}
							break;
						// Steps arriving here after a first miss continue the same sequence; in
						// AllIncorrect mode that leads to a click on the next entry of
						// _workingAnswerList.
						case (int)Interactions.IncorrectTimerExpired:
							MasterTestFlow();
							break;
						default:
							break;
					}

				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        [State(STATE_SecondIncorrect)]
        public void SecondIncorrect()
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
						base.SecondIncorrect();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						case (int)Interactions.IncorrectTimerExpired_B:
							// Set before the step, so the next answer click in QuestionSection
							// targets the first correct choice; MasterTestFlow case 0 clears it
							// for the next question.
							_forcedToAnswerCorrects = true;
							MasterTestFlow();
							break;
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        [State(STATE_Final)]
        public void Final()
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
						base.Final();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						case (int)Interactions.QSequence:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						case (int)Interactions.Loop:
							if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ TURN OFF DEBUG")); }
							// _posted makes the result post happen once: the first Loop
							// interaction verifies the flow and posts, and each later one calls
							// AutomationLetsGo instead.
							if (!_posted)
							{
								// VerifyFlowAtEnd receives the accumulated _passed, and its return
								// value becomes the posted result.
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
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

        // Custom states //

        [State(ENDSTATE)]
        public void RewardScreenState()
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
						base.RewardScreenState();
					}
					catch (Exception ex)
					{
						_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
					}
					switch (_currentInteraction)
					{
						// Reward screen interactions other than 53 fall through with no test
						// action, including the QSequence flow check that the other states make.
						case (int)RewardInteractions.DisappearTimerExpired:
							_automation.AutomationLetsGo(this);
							break;
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
				}
			}
        }

		// Test functions

		#region Test Functions

		// Order of automation flow to go through each section and question.   
		private void MasterTestFlow()
		{
			// Runs one step per call. Case 0 resets the state of each question, cases 1 and 2 call
			// their section until its done flag is set, and case 3 alternates answer clicks with
			// Check button presses. A finished section costs one extra call that only advances the
			// case; the call after ListenSection sets _listenSectionDone, for example, makes no
			// mouse action.
			switch (_switchMasterFlow)
			{
				// Case 0 makes no mouse action, so the first step of each question only clears the
				// fields and lists that the previous question filled.
				case 0:
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ MasterTestFlow Case 0 -- Reset variables for next test"), false);
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ MasterTestFlow Case 0 -- Running question {0}", Test_currQuestionNum), false);

					// Reset "Switches" to zero.
					_switchListenSection = 0;
					_switchBrainSection = 0;
					_switchQuestionSection = 0;

					// Reset "Done" flags to false.
					_listenSectionDone = false;
					_brainSectionDone = false;
					_questionSectionDone = false;
					_pressedCheckButtonDone = false;

					// Other flags //
					_forcedToAnswerCorrects = false;

					// Clear all the lists. //
					_correctAnswerIndex.Clear();
					_inCorrectAnswerIndex.Clear();
					_workingAnswerList.Clear();
					_clickableWords.Clear();
					_clickableWordsOriginalList.Clear();
					_highlightedWords.Clear();

					_switchMasterFlow++;
					break;
				case 1:
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ MasterTestFlow Case 1 -- Call ListenSection()"), false);
					// ListenSection sets _listenSectionDone in its own last step; the case number
					// moves on only at the following call.
					if (!_listenSectionDone)
					{
						ListenSection();
					}
					else
					{
						_switchMasterFlow++;
					}
					break;
				case 2:
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ MasterTestFlow Case 2 -- Call BrainSection()"), false);
					if (!_brainSectionDone)
					{
						BrainSection();
					}
					else
					{
						_switchMasterFlow++;
					}
					break;
				case 3:
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ MasterTestFlow Case 3 -- Call QuestionSection()"), false);
					// _submitAnswer is set when QuestionSection releases an answer, and while it
					// is set the calls go to the Check button. One call presses Check, the next
					// releases it and sets _pressedCheckButtonDone, the third clears both flags,
					// and the call after that returns to QuestionSection.
					if (_submitAnswer)
					{
						// Click on check button to submit answer
						if (!_pressedCheckButtonDone)
						{
							ClickCheckButton();
						}
						else
						{
							_submitAnswer = false;
							_pressedCheckButtonDone = false;
						}
					}
					else
					{
						if (!_questionSectionDone)
						{
							QuestionSection();
						}
						else
						{
							// Once the question section is done and no submit is pending, the flow
							// wraps to case 0, so the next waiting interaction starts the reset
							// for the next question.
							_switchMasterFlow = 0;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Works the audio player in four steps: play, pause once more than 500 ms have passed,
		/// drag the slider, then play again. IsMouseButtonPressed decides whether a call presses or
		/// releases, so each step takes at least two calls.
		/// </summary>
		private void ListenSection()
		{
			switch (_switchListenSection)
			{
				case 0:
					// PROCESS a click on the play button //
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ ListenSection Case 0 -- Push Play Button"), false);

					// Release mouse button if processing a press
                    if (_automation.Controller.IsMouseButtonPressed())
					{
                        _automation.Controller.ReleaseMouseButton();
                        if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 0 -- Release Play Button ")); }
						// Marks the start of playback; case 1 times its pause press from here.
						_startTime = _dateTime.Now;
						_switchListenSection++;
					}
					else
					{
						// PRESS mouse button to push audio player Play button.
						if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 0 -- Click on Play Button")); }
						_automation.Controller.ClickOnSprite(Test_audioPlayer.PlayButton);
					}
					break;
				case 1:
					// PAUSE audio .5 seconds into playing and before the slider bar is moved. 
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ ListenSection Case 1 -- Pause Play"), false);
					// Before 500 ms have passed the call does nothing and the step waits for the
					// next interaction; the pause is made by pressing the Play button again.
					if ((_dateTime.Now - _startTime).TotalMilliseconds > 500)  
					{
                        if (_automation.Controller.IsMouseButtonPressed())
						{
							if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 0 -- Release Pause Button ")); }
                            _automation.Controller.ReleaseMouseButton();
                            _switchListenSection++;
						}
						else
						{
							if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 0 -- Click on Pause Button")); }
                            _automation.Controller.ClickOnSprite(Test_audioPlayer.PlayButton);
						}
					}
					break;
				case 2:
					// MOVE slider bar centered on the slider handle 
					// Release mouse button if processing a press
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ ListenSection Case 2 -- Move Slider Bar"), false);
                    if (_automation.Controller.IsMouseButtonPressed())
					{
						// While the button is held, each call passes 2 to WalkToPoint and lets it
						// move _beginPoint toward _endPoint; the release happens only on a call
						// where WalkToPoint returns true and a click is still being processed.
						if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2))
						{
							if (_automation.Controller.IsProcessingClick)
							{
                                if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 0 -- Release Pause Button ")); }
                                _automation.Controller.ReleaseMouseButton();
								_switchListenSection++;
							}
						}
					}
					else
					{
						// Define point to click on
						if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 2 -- Click on Slider Bar")); }
                        _beginPoint = _automation.Controller.ClickOnSprite(Test_audioPlayer.Slider);
						// The drag target is 45 pixels in from the right end of the backdrop, at
						// the backdrop's ScreenLocation Y: a backdrop at X 100 with a width of 300
						// gives a target X of 355.
						_endPoint = new Point(Test_audioPlayer.SliderBackdrop.ScreenLocation.X + (Test_audioPlayer.SliderBackdrop.Width - 45),
												Test_audioPlayer.SliderBackdrop.ScreenLocation.Y);
					}
					break;
				case 3:
					// UNPAUSE audio  //
					// Release mouse button if processing a press
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ ListenSection Case 3"), false);
                    if (_automation.Controller.IsMouseButtonPressed())
					{
                        _automation.Controller.ReleaseMouseButton();
                        if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 3 -- Release Play Button ")); }
						// Setting _listenSectionDone in the same call that releases Play lets
						// MasterTestFlow case 1 move on at its next call; the refreshed _startTime
						// is what BrainSection later measures its word releases from.
						_startTime = _dateTime.Now;
						_switchListenSection++;
						_listenSectionDone = true;
					}
					else
					{
						// PRESS mouse button to push audio player Play button.
						if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ListenSection Case 3 -- Click on Play Button")); }
                        _automation.Controller.ClickOnSprite(Test_audioPlayer.PlayButton);
					}

					break;
			}
		}

		/// <summary>
		/// Clicks the question word and the important words in the selectable sentence, then
		/// compares the selected choices with that list. Case 0 jumps to case 3 when there is no
		/// selectable question, case 1 builds the lists, case 2 alternates press and release for
		/// each word, and case 3 marks the section done.
		/// </summary>
		private void BrainSection()
		{
			switch (_switchBrainSection)
			{
				case 0:
					// CHECK to see if the question type is "SelectableText" -->  checking to see if Test_selectableQuestion is null or not
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ BrainSection Case 0 -- Determine is question type is clickable in Brain Section"), false);
					if (_debug)
					{
						if (Test_selectableQuestion != null)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection  -- Number of selectable choices {0}", Test_selectableQuestion.NumChoices));
						}
						else
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection  -- Number of selectable choices is (null)"));
						}
					}

					// If question type is not "SelectableText", then skip this section and move to QuestionSection.
					if (Test_selectableQuestion == null)
					{
						// Jumping straight to 3 skips building the lists and clicking, so for a
						// question that is not selectable the section ends at the next call.
						_switchBrainSection = 3;
					}
					else
					{
						_switchBrainSection++;
					}
					break;
				case 1:
					// PROCESS = Create list of words that need to be clicked on.
					// PROCESS = Words in the 'question' need to be added into a working list, so as we click on the words, we can keep track of what has been clicked.  
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ BrainSection Case 1 -- Create list of clickable words"), false);
					// The question word comes first in both lists, followed by Test_importantWords
					// in order; only _clickableWords is used up as clicks complete.
					_clickableWords.Add(Test_tuneInData.QuestionDatas[Test_currQuestionNum].QuestionWord);
					_clickableWordsOriginalList.Add(Test_tuneInData.QuestionDatas[Test_currQuestionNum].QuestionWord);
					for (int i = 0; i < Test_importantWords.Count; i++)
					{
						_clickableWords.Add(Test_importantWords[i]);
						_clickableWordsOriginalList.Add(Test_importantWords[i]);
					}
					_switchBrainSection++;
					if (_debug)
					{
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection -- Test_questionText {0}", Test_questionText.GetText()));
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection -- Test_selectableQuestion {0}", Test_selectableQuestion.TextObject.GetText()));
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection -- Test_tuneInData Question Word {0}", Test_tuneInData.QuestionDatas[Test_currQuestionNum].QuestionWord));
						for (int i = 0; i < Test_importantWords.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection -- Test_importantWords {0}", Test_importantWords[i]));
						}
						for (int i = 0; i < _clickableWords.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ BrainSection -- _clickableWords list {0}" , _clickableWords[i]));
						}

					}
					break;
				case 2:
					// PROCESS = Click each word in sentence
					// PROCESS = After all the words in the working list have been clicked on, check which words are highlighted.
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ BrainSection Case 2 -- Click each word in sentence of Brain Section"), false);
					
					// Each word is pressed at the character position two past the start of its
					// first whole-word match, converted to a location, shifted by the text
					// object's Location and moved down by a tenth of the text height. A word found
					// at index 10 is pressed at position 12, and a text height of 40 moves the
					// point down 4. While words remain, calls alternate between that press and its
					// timed release.
					if (_clickableWords.Count > 0)
					{
						// Release mouse button if processing a press --> (_automation.Controller.IsProcessingClick)
						if (_automation.Controller.IsProcessingClick)
						{
							// The release waits until more than _waitTimeBeforeAction ms have
							// passed since _startTime. Outside debug mode the press sets that wait
							// to 0 without resetting _startTime, so the release comes at the next
							// call; in debug mode the press restarts _startTime and the release
							// waits 500 ms.
							if ((_dateTime.Now - _startTime).TotalMilliseconds > _waitTimeBeforeAction)
							{
                                _automation.Controller.ReleaseMouseButton();
								// The word is removed only after its release, so
								// _clickableWords[0] stays the word being pressed until its click
								// is finished.
								_clickableWords.RemoveAt(0);
								if (_debug)
								{
									if(_clickableWords.Count != 0)
									{
										_logger.Warning(string.Format("@@@@ DEBUG @@@@ Next word to click -- {0}", _clickableWords[0]));
									}
								}
							}
						}
						else
						{
							// Click on the first word in the list //  Get location of mouse point for the WORD
							_wordToClickPoint = Test_selectableQuestion.TextObject.ConvertPositionToLocation(Test_selectableQuestion.TextObject.GetText().WholeWordIndexOf(_clickableWords[0], 0) + 2) +
                                Test_selectableQuestion.TextObject.Location;
							// Offset the mouse point for Y by a tenth of the text height
								 _wordToClickPoint.Y = _wordToClickPoint.Y + (Test_selectableQuestion.TextObject.Height / 10);


							if (_debug)
							{
								_startTime = _dateTime.Now;  // Store time now
                                _waitTimeBeforeAction = 500; // Wait this amount of time before releasing the mouse. 
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Clicking on Word -- {0}", _clickableWords[0]));

								_logger.Warning(string.Format("@@@@ DEBUG @@@@ _wordToClickPoint ({0}), {1})", _wordToClickPoint.X, _wordToClickPoint.Y));
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Test_selectableQuestion Screen Location ({0})", Test_selectableQuestion.TextObject.ScreenLocation));
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Test_selectableQuestion ({0}, {1})", Test_selectableQuestion.TextObject.X, Test_selectableQuestion.TextObject.Y));
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Test_selectableQuestion Height ({0})", Test_selectableQuestion.TextObject.Height));
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Test_selectableQuestion Width ({0})", Test_selectableQuestion.TextObject.Width));
							}
							else
							{
                                _waitTimeBeforeAction = 0;  // Set to zero so we can click on another word.
							}

							// The PUSH the mouse down on the screen with screen location.
							_automation.Controller.ClickOnPoint(_wordToClickPoint);
						}
					}
					else
					{
						// Put highlighted words in list of "Test_selectableQuestion.GetSelectedChoices()"

						if (_debug)
						{
							foreach (var word in Test_selectableQuestion.GetSelectedChoices())
							{
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Test_selectableQuestion.GetSelectedChoices() ({0})", word));
							}
						}

						// The selected choices are copied into _highlightedWords so they can be
						// compared with the original list.
						foreach (var word in Test_selectableQuestion.GetSelectedChoices())
						{
							_highlightedWords.Add(word);
						}

						// Counts are compared first: a mismatch fails the run and logs both lists.
						// With equal counts, each expected word must appear among the selected
						// ones; expected {dog, ran} with selected {dog, sat} passes the count
						// check and then fails on "ran".
						if (_clickableWordsOriginalList.Count != _highlightedWords.Count)
						{
							_logger.Error(string.Format("@@@@ Automation Failure @@@@ BrainSection Case 2 -- Not all words that should be highlighted are highlighted -- TestMode ({0}) -- Question ({1})", _automation.TestMode, Test_currQuestionNum));
							_logger.Error(string.Format("@@@@ Automation Failure @@@@ BrainSection Case 2 -- Sentence is ({0}) -- TestMode ({1}) -- Question ({2})", Test_questionText.GetText(), _automation.TestMode, Test_currQuestionNum));
                            _passed = false;

							for ( int i = 0; i < _clickableWordsOriginalList.Count; i++)
							{
								// Each append puts a comma before the word, so the joined string
								// begins with a comma.
								_clickableWordString = _clickableWordString + "," + _clickableWordsOriginalList[i];
							}

							for (int i = 0; i < _highlightedWords.Count; i++)
							{
								_highlightedWordString = _highlightedWordString + "," + _highlightedWords[i];
							}

							_logger.Error(string.Format("@@@@ DEBUG @@@@ BrainSection -- -- TestMode ({0}) -- (_clickableWords list -- ({1})", _automation.TestMode, _clickableWordString));
							_logger.Error(string.Format("@@@@ DEBUG @@@@ BrainSection -- TestMode ({0}) --_highlightedWords list -- ({1})", _automation.TestMode, _highlightedWordString));
						}
						else
						{
							for (int i = 0; i < _clickableWordsOriginalList.Count; i++)
							{
								if (!_highlightedWords.Contains(_clickableWordsOriginalList[i]))
								{
									_logger.Error(string.Format("@@@@ Automation Failure @@@@ BrainSection Case 2 -- Incorrect word highlighted -- TestMode ({0}) -- Question ({1})", _automation.TestMode, Test_currQuestionNum));
									_logger.Error(string.Format("@@@@ Automation Failure @@@@ BrainSection Case 2 -- Sentence is ({0}) -- TestMode ({1}) -- Question ({2})", Test_questionText.GetText(), _automation.TestMode, Test_currQuestionNum));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ Automation Failure @@@@ BrainSection Case 2 -- ({0}) Should not be highlighted", _clickableWordsOriginalList[i]));
                                    _passed = false;
								}
							}
						}

						// The case advances whatever the check found, so case 3 runs at the
						// following call.
						_switchBrainSection++;
					}

					break;
				case 3:
					// END Brain Section //
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ BrainSection Case 2 -- End Brain Section"), false);
					// Case 3 leaves _switchBrainSection as it is; MasterTestFlow stops calling
					// BrainSection once this flag is set.
					_brainSectionDone = true;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Case 0 splits the choices into correct and incorrect indexes and fills
		/// _workingAnswerList for the test mode; case 1 alternates pressing an answer and releasing
		/// it. After each release, _submitAnswer sends MasterTestFlow to the Check button before
		/// the next answer.
		/// </summary>
		private void QuestionSection()
		{
			switch (_switchQuestionSection)
			{
				case 0:
					// PROCESS = Create List of Answers BEFORE we start randomly clicking on answers. -- (Correct and InCorrect lists)
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ QuestionSection Case 0 -- Create working list of answers (Correct / Incorrect)"), false);
					for (int i = 0; i < Test_questionChoices.Count; i++)
					{
						// Text equality decides correctness, so every choice whose text matches
						// the correct answer counts as correct: choices "cat", "dog", "cat" with
						// the correct answer "cat" give correct {0, 2} and incorrect {1}.
						if (Test_questionChoices[i].GetText() == Test_correctAnswer.GetText())
						{
							_correctAnswerIndex.Add(i);
						}
						else
						{
							_inCorrectAnswerIndex.Add(i);
						}
					}

					// TestMode -- AllCorrect -- Put the CorrectAnswer Index into the work list //
					if (_automation.TestMode == TestModes.AllCorrect)
					{
						for (int i = 0; i < _correctAnswerIndex.Count; i++)
						{
							_workingAnswerList.Add(_correctAnswerIndex[i]);
						}
					}

					// TestMode -- AllIncorrect -- Put the InCorrectAnswer Indexes into the work list //
					if (_automation.TestMode == TestModes.AllIncorrect)
					{
						for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
						{
							_workingAnswerList.Add(_inCorrectAnswerIndex[i]);
						}
					}

					 // TestMode -- MixedTrueFalse -- Put the either the CorrectAnswer or InCorrectAnswer Indexes into the work list
					if (_automation.TestMode == TestModes.MixedTrueFalse)
					{
						// Get the correct answer for Mixed test
						if (_automation.GetAnswer(Test_currQuestionNum.ToString()))
						{
							for (int i = 0; i < _correctAnswerIndex.Count; i++)
							{
								_workingAnswerList.Add(_correctAnswerIndex[i]);
							}
						}
						else
						{
							for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
							{
								_workingAnswerList.Add(_inCorrectAnswerIndex[i]);
							}

							// Add Failure flows for this case //
							if (!_automation.Flow.ContainsKey(string.Format("{0}.0", STATE_FirstIncorrect)))
							{
								_automation.Flow.Add(string.Format("{0}.0", STATE_FirstIncorrect), false);
							}

							if (!_automation.Flow.ContainsKey(string.Format("{0}.0", STATE_SecondIncorrect)))
							{
								_automation.Flow.Add(string.Format("{0}.0", STATE_SecondIncorrect), false);
							}

						}
					}

					if (_debug)
					{
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ QuestionSection -- Output  Test_questionChoices"));
						for ( int i = 0; i < Test_questionChoices.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ All Answers Text = ({0})", Test_questionChoices[i].GetText()));
						}

						_logger.Warning(string.Format("@@@@ DEBUG @@@@ QuestionSection -- Correct answer --  Test_correctAnswer Text ({0})", Test_correctAnswer.GetText()));

						for (int i = 0; i < _correctAnswerIndex.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ _correctAnswerIndex list value = {0} --> Used in TestMode AllCorrect.", _correctAnswerIndex[i]));
						}

						for (int i = 0; i < _inCorrectAnswerIndex.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ _inCorrectAnswerIndex list value = {0} --> Used in TestMode AllIncorrect.", _inCorrectAnswerIndex[i]));
						}

						for (int i = 0; i < _workingAnswerList.Count; i++)
						{
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ _workingAnswerList list value = {0} --> This should match the list from the running TestMode. ({1})", _workingAnswerList[i], _automation.TestMode));
						}
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ Number of Correct Answers = {0}", _correctAnswerIndex.Count));
						_logger.Warning(string.Format("@@@@ DEBUG @@@@ Number of Incorrect Answers = {0}", _inCorrectAnswerIndex.Count));
					}
					// The case moves on once the lists are built; no answer is pressed in this
					// call.
					_switchQuestionSection++;

					break;
				case 1:
					// PROCESS = Click on answers that are in the working list
					_logger.Info(string.Format("@@@@ Automation INFO @@@@ QuestionSection Case 0 -- Click on answer"), false);
					// Release mouse button if processing a press --> (_automation.Controller.IsProcessingClick)
					if (_automation.Controller.IsProcessingClick)
					{
						if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ QuestionSection Case 0 -- Release Mouse From Answer ")); }
                        _automation.Controller.ReleaseMouseButton();
						// Each unforced click consumes one entry. In AllIncorrect mode the next wrong
						// choice is used after each miss, until SecondIncorrect forces the correct
						// answer.
						if (!_forcedToAnswerCorrects)
						{
							_workingAnswerList.RemoveAt(0);
						}
						_submitAnswer = true;

						// AllCorrect needs one click per question; in AllIncorrect mode the
						// section ends only on the forced correct click.
						if (_automation.TestMode == TestModes.AllCorrect || _forcedToAnswerCorrects)
						{
							_questionSectionDone = true;
						}

						// Mixed test --> done once the correct answer has been picked
						if (_automation.TestMode == TestModes.MixedTrueFalse)
						{
							// Mixed mode ends after one click when GetAnswer is true; when it is
							// false, the section ends only on the forced correct click through the
							// check above.
							if (_automation.GetAnswer(Test_currQuestionNum.ToString()))
							{
								_questionSectionDone = true;
							}
						}
					}
					else
					{
						if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ QuestionSection Case 0 -- Click On Selected Answer -- Question Number ({0})", Test_currQuestionNum)); }
						// PUSH mouse button to choose answer //
						
						if (_forcedToAnswerCorrects)
						{
							// The forced click uses the first correct index and leaves
							// _workingAnswerList untouched.
							_automation.Controller.ClickOnSprite(Test_questionChoices[_correctAnswerIndex[0]]);
						}
						else
						{
							_automation.Controller.ClickOnSprite(Test_questionChoices[_workingAnswerList[0]]);
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Presses on one call and releases on the next; the release sets _pressedCheckButtonDone,
		/// which MasterTestFlow case 3 uses to clear the submit flags at the call after that.
		/// </summary>
		private void ClickCheckButton()
		{
			if (_automation.Controller.IsProcessingClick)
			{
				if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ClickCheckButton -- Release Check Button ")); }
                _automation.Controller.ReleaseMouseButton();
				_pressedCheckButtonDone = true;
			}
			else
			{
				if (_debug) { _logger.Warning(string.Format("@@@@ DEBUG @@@@ ClickCheckButton -- Press Check Button ")); }
                _automation.Controller.ClickOnSprite(Test_checkButton);
			}
		}
		#endregion  // End of Test functions

        // Set up the flow that describes what interactions we are going to touch and check
        // Call from the constructor

        private void SetFlow()
        {
            // Add flow checks
            if (DataSet < 7)
			{
				// The ReadQandA check is registered only for DataSet values below 7. Each key has
				// the form "{state}.0" and starts as false.
				_automation.Flow.Add(string.Format("{0}.0", STATE_ReadQandA), false);
			}
			
            // These keys are registered in every test mode, CorrectAnswer included.
            _automation.Flow.Add(string.Format("{0}.0", STATE_Setup), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_Intro), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_Listen), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_SetupQuestion), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_Question), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_WaitForInput), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_CorrectAnswer), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_Final), false);

            // Add failure checks for the test mode
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                // Add flows in constructor
                _automation.Flow.Add(string.Format("{0}.0", STATE_FirstIncorrect), false);
                // AllIncorrect answers wrong twice before the forced correct click, so both
                // miss-state keys are registered here; in MixedTrueFalse they are added in
                // QuestionSection only when GetAnswer is false.
                _automation.Flow.Add(string.Format("{0}.0", STATE_SecondIncorrect), false);
            }
        }

	}
}
