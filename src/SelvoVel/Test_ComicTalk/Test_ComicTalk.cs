/*
 * Drives the ComicTalk activity as an automated test. Each numbered state handler runs the
 * matching activity state, then either checks the flow or hands off to ProcessPage, depending on
 * the interaction number. ProcessPage is a step machine keyed on the automation's State value.
 * Most of its steps wait about a second on the injected clock, click one sprite and go to step -1,
 * which releases the mouse and advances. Steps 100 to 102 verify the flow, post the pass or fail
 * result and end the run. The handlers and ProcessPage share the State value, the _started
 * timestamp and the character counter.
 */
using System;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel.ComicTalk;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Sprites;

namespace SelvoVel.Test_ComicTalk
{
    [AutomationActivityTestAttribute()]
    public class Test_ComicTalk : ComicTalk.ComicTalk
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        private string _imageName;
        /// <summary>
        /// Has no backing field of its own; reading or writing it goes straight to the automation's
        /// EndTest flag.
        /// </summary>
        private bool _letsGo
        {
            get
            {
                return _automation.EndTest;
            }
            set
            {
                _automation.EndTest = value;
            }
        }
        /// <summary>
        /// Time of the last click, which the delay steps in ProcessPage measure against; it starts
        /// at construction time, so the first click waits about a second after that.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Stays -1 until a state handler copies the current interaction from StateManager.
        /// </summary>
        private int _currentInteraction = -1;
		private string _imageBeingCompared = string.Empty;
		/// <summary>
		/// Starts true and is passed through VerifyFlowAtEnd at step 100, so that call decides the
		/// result posted at step 101.
		/// </summary>
		private bool _passed = true;
        /// <summary>
        /// Counts outline character clicks; steps 1 and 2 compare it with CharacterCount and
        /// DataSet to decide when to stop clicking characters.
        /// </summary>
        private int _characterIndex = 0;
        /// <summary>
        /// Lets step 59 send the run back to recording at most once.
        /// </summary>
        private bool _secondPlay = false;

		public Test_ComicTalk(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) :
            base(dependencies)
        {
			_automation = auto;
            _logger = dependencies.Logger;
            // Registers this activity with the automation before any State or Flow use, then
            // resets the step machine to step 0.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = dateTime;
            _automationDetector = automationDetector;

			// Each key is "state.interaction" and matches a pair that the state handlers below
			// pass to VerifyFlow, for example "1.10" for State1 at interaction 10 and "5.4" for
			// State5 at interaction 4; all start unvisited.
			_automation.Flow.Add("1.0", false);
			_automation.Flow.Add("1.10", false);
			_automation.Flow.Add("2.0", false);
			_automation.Flow.Add("2.3", false);
			_automation.Flow.Add("3.0", false);
			_automation.Flow.Add("3.5", false);
			_automation.Flow.Add("4.0", false);
			_automation.Flow.Add("4.5", false);
			_automation.Flow.Add("5.0", false);
			_automation.Flow.Add("5.4", false);
			_automation.Flow.Add("6.0", false);
			_automation.Flow.Add("6.7", false);
        }

        [StateAttribute(1)]
        public void State1()
        {
            // Every state handler first checks for an end request, so a finished or stopped run
            // skips both the activity code and the automation steps.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				// The inner try keeps a failure in the activity's own state code from stopping the
				// automation; it is logged as an activity error and the switch below still runs,
				// while the outer catch records failures of the automation code separately.
				try { Introduction_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Resets the step machine so that ProcessPage at interaction 10 begins
                        // with the outline character click at step 0.
                        _automation.State = 0;

                        // Only in non-GUI mode with data set 1 are these neutral and pointing
                        // graphics set up ahead of time, each with a null second argument.
                        if (!_automationDetector.IsGUIMode && DataSet == 1)
                        {
                            InitializeGraphic("neutral_set_s4", null);
                            InitializeGraphic("neutral_set_s5", null);
                            InitializeGraphic("neutral_set_s6", null);
                            InitializeGraphic("neutral_set_s7", null);
                            InitializeGraphic("neutral_set_s8", null);
                            InitializeGraphic("neutral_set_s9", null);
                            InitializeGraphic("neutral_set_s10", null);
                            InitializeGraphic("neutral_set_s11", null);
                            InitializeGraphic("neutral_set_s12", null);
                            InitializeGraphic("neutral_set_s13", null);
                            InitializeGraphic("neutral_set_s14", null);
                            InitializeGraphic("pointing_prop_set_f1", null);
                            InitializeGraphic("pointing_prop_set_f2", null);
                            InitializeGraphic("pointing_prop_set_f3", null);
                            InitializeGraphic("pointing_prop_set_m1", null);
                            InitializeGraphic("pointing_prop_set_m2", null);
                            InitializeGraphic("pointing_prop_set_m3", null);
                            InitializeGraphic("pointing_prop_set_s1", null);
                            InitializeGraphic("pointing_prop_set_s2", null);
                            InitializeGraphic("pointing_prop_set_s3", null);
                        }

                        break;
                    case 10:
						// Interaction 10 is the only point in State1 where ProcessPage drives
						// clicks; other interaction numbers do nothing here.
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Same pattern as State1, but at interaction 0 it only checks the flow and leaves State
        /// untouched, so ProcessPage at interaction 3 continues from whatever step the earlier page
        /// reached.
        /// </summary>
        [StateAttribute(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { View_Character_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(3)]
        public void State3()
        { 
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { Record_Intro_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { Record_Phrase_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { Prompt_Listen_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(6)]
        public void State6()
        { 
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            Exception exception;
            try
            {
                _currentInteraction = StateManager.Interaction;
				try { Listen_State(); }
				catch (Exception e)
				{
					exception = e;
					_automation.LogActivityError(exception, StateManager.State, StateManager.Interaction);
				}

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Jumps the step machine to step 59, so ProcessPage at interaction 7
                        // starts by choosing between a second recording and finishing.
                        _automation.State = 59;
                        break;
                    case 7:
						ProcessPage(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;

                _automation.LogAutomationError(exception, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Runs one step per call, choosing it by the automation's State, and records the visited
        /// flow point first. Click steps return early until their delay has passed, so repeated
        /// calls are needed to get through a sequence. Steps with no case, such as 3 to 10, change
        /// nothing.
        /// </summary>
        private void ProcessPage(int state, int interaction)
        {
			_automation.VerifyFlow(state, interaction);

            switch (_automation.State)
            {
				// Step -4 only logs a screenshot spool message.
				case -4: _logger.Info("Screenshot spool"); break;

				case 0:
                    // Waits until at least 1000 ms have passed since the last click before
                    // clicking the outline character.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000.0)
                        return;

                    _logger.Info(string.Format("Clicking on: {0}", OutlineCharacterGraphic.MediaName));
			        _automation.Controller.ClickOnSprite(OutlineCharacterGraphic);
                    // Every click step ends at -1 and restarts the delay timer, so the next click
                    // is measured from this one.
                    _automation.State = -1;
					_started = _dateTime.Now;
                    break;

                // Steps 100, 101 and 102 run on three successive calls: verify the flow, post the
                // result, then end the activity.
                case 100: // Complete
					_passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State++;
                    break;

                case 101:
					_logger.Info("PostFinalResult");
					_automation.PostFinalResult(_passed);
					_automation.State++;
                    break;
                
                case 102:
					_automation.AutomationLetsGo(this);
                    break;

                // Releases the button pressed by the click, calls PreviousState, then adds one to
                // State, so the machine advances from the step PreviousState leaves in State.
                case -1:
                    _automation.Controller.ReleaseMouseButton();
                    _automation.PreviousState();
                    _automation.State++;
                    break;

                case 1:
                    // With CharacterCount 3 and the counter starting at 0, this goes back to step
                    // 0 while the counter is 0 to 3, raising it each time, and moves on to step 2
                    // once it reaches 4.
                    if (_characterIndex <= CharacterCount)
                    {
                        _automation.State = 0;
                        _characterIndex++;
                    }
                    else
                    {
                        _automation.State++;
                    }
                    break;

                case 2:
                    // The divisor is DataSet modulo CharacterCount, or 1 when that is 0. For
                    // DataSet 5 and CharacterCount 3 the divisor is 2, so a counter of 4 goes to
                    // step 11 (Done) and a counter of 5 clicks one more character first. With
                    // divisor 1 it always goes to step 11.
                    if (_characterIndex % (DataSet % CharacterCount == 0 ? 1 : DataSet % CharacterCount) == 0)
                    {
                        _automation.State = 11;
                    }
                    else
                    {
                        _characterIndex++;
                        _automation.State = 0; 
                    }
                    break;

                // Steps 11 to 14 click Done, Record, Stop and Play; each one goes through the -1
                // step afterwards.
                case 11:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000.0)
                        return;

                    _logger.Info(string.Format("Clicking on: {0}", DoneButton.MediaName));
                    _automation.Controller.ClickOnSprite(DoneButton);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;

                case 12:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000.0)
                        return;

                    _logger.Info(string.Format("Clicking on: {0}", RecordButton.MediaName));
                    _automation.Controller.ClickOnSprite(RecordButton);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;

                case 13:
                    // Unlike the other click steps, this one waits more than 5000 ms after the
                    // Record click before clicking Stop, so the recording runs for at least that
                    // long.
                    if ((_dateTime.Now - _started).TotalMilliseconds > 5000.0)
                    {
                        _logger.Info(string.Format("Clicking on: {0}", StopButton.MediaName));
                        _automation.Controller.ClickOnSprite(StopButton);
                        _automation.State = -1;
                        _started = _dateTime.Now;
                    }
                    break;

                case 14:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000.0)
                        return;

                    _logger.Info(string.Format("Clicking on: {0}", PlayButton.MediaName));
                    _automation.Controller.ClickOnSprite(PlayButton);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;

                case 59:
                    // Data sets divisible by 3, such as 3 or 6, record and play a second time by
                    // jumping back to step 12; a data set like 4, or any data set on its second
                    // pass, goes straight to completion.
                    if (DataSet % 3 == 0 && !_secondPlay)
                    {
                        _logger.Info("Record and Play again");
                        _automation.State = 12;
                        _secondPlay = true;
                    }
                    else
                    {
                        _automation.State = 100;
                    }
                    break;

                // Steps 60 and 61 hold the machine in place, and step 62 moves it to completion.
                case 60:
					break;

				case 61:
					break;

                case 62:
                    _automation.State = 100;
                    break;
            }
        }
    }
}
