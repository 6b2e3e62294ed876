/*
 * Overrides each state of the daily conversation activity so that the activity logic runs first
 * and automated input follows it on the same frame. The constructor registers the expected
 * "state.interaction" checkpoints. States 1, 2, 4, 5 and 10 call VerifyFlow when they reach those
 * interactions, and the conclusion then checks the whole flow, posts the result and hands control
 * over. Clicks use _automation.State as a two-frame toggle: pressing sets it to -1, and on the
 * next frame the button is released and the step is restored and advanced. States 3 and 6 to 9
 * only pass their base method to EmptyAutomationState. The fields keep the interaction, the
 * recording flags, the recording start time and the running pass result across frames.
 */
using System;
using SelvoVel.DailyConversation2;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_DailyConversation2
{
    /// <summary>
    /// Test that drives the daily conversation activity: it clicks through the videos, makes one
    /// recording and reports pass or fail in the conclusion.
    /// </summary>
    [AutomationActivityTest]
	public class Test_DailyConversation2 : DailyConversation2.DailyConversation2
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// The initial value is overwritten with _dateTime.Now when Record is pressed, so the
        /// five-second check measures from that click on the injected clock.
        /// </summary>
        private DateTime _started = DateTime.Now;
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is passed into VerifyFlowAtEnd, whose return value replaces it and
        /// becomes the result that is posted.
        /// </summary>
        private bool _passed = true;
        private bool _recordStarted;
        private bool _recordStopped;

        public Test_DailyConversation2(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automation.State = 0;
		    _dateTime = dateTime;
		    _automationDetector = automationDetector;
            // Expected checkpoints in "state.interaction" form, for example "2.5" is interaction 5
            // of the recording room. VerifyFlowAtEnd judges the run against these.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.8", 1), false);

            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.5", 2), false);

            _automation.Flow.Add(string.Format("{0}.0", 3), false);

            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.5", 4), false);

            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.5", 5), false);

            _automation.Flow.Add(string.Format("{0}.0", 6), false);

            _automation.Flow.Add(string.Format("{0}.0", 7), false);

            _automation.Flow.Add(string.Format("{0}.0", 8), false);

            _automation.Flow.Add(string.Format("{0}.0", 9), false);

            _automation.Flow.Add(string.Format("{0}.0", 10), false);
		}

		
        [State(1)]
		public void Introduction()
		{
			// When the activity is being ended, control is handed to LetsGo and the rest of the
			// state is skipped, so neither the base logic nor any click runs on this frame.
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				// The interaction is captured before the base state runs, so the switch below acts
				// on the interaction the frame started with even if the base call moves it on.
				_currentInteraction = StateManager.Interaction;
				// The inner try keeps failures in the activity's own code apart from automation
				// failures: they are logged with LogActivityError and the automation switch still
				// runs.
				try
				{
					base.Introduction();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}
				switch (_currentInteraction)
				{
					case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
					    // The automation step counter is reset at the start of the activity. This
					    // lets the -1 release handling in later states start from a known value.
					    _automation.State = 0;
                            // The UtilBar is disabled when the activity starts so that it stays
                            // hidden while the automated run continues.
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                        break;
                    case 8:
					    _automation.VerifyFlow(StateManager.State, _currentInteraction);

					    // Interaction 8 alternates across frames between clicking the first
					    // graphic, which sets -1, and releasing the button, which restores the
					    // earlier step.
					    if (_automation.State == -1)
					    {
					        // The button is released before the step is restored; State++ then
					        // moves one past the restored step, so the next frame takes the click
					        // branch again.
					        _automation.Controller.ReleaseMouseButton(0);
					        _automation.PreviousState();
					        _automation.State++;
					    }
					    else
					    {
					        // Setting -1 right after the click makes the next frame take the
					        // release branch, so every press is paired with a release.
					        _automation.Controller.ClickOnSprite(DailyConGraphics[0]);
					        _automation.State = -1;
					    }
                        break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

        [State(2)]
		public void RecordingRoomState()
		{
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					base.RecordingRoomState();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}
				switch (_currentInteraction)
				{
					case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
					    // Both flags are cleared on every entry to the recording room, so each
					    // visit records once and stops once.
					    _recordStarted = false;
					    _recordStopped = false;
						break;
					case 5:
					    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // A click made on the previous frame is released first. The record or stop
                        // logic below still runs in the same frame.
                        if (_automation.State == -1)
					    {
					        _automation.Controller.ReleaseMouseButton(0);
					        _automation.PreviousState();
					        _automation.State++;
					    }
                        // The first pass presses Record and starts the clock. Later passes press
                        // Stop only once more than 5000 ms have passed, giving a recording of at
                        // least five seconds. _recordStarted stays true after Stop, so Record is
                        // never pressed twice in one visit.
                        if (_recordStarted)
					    {
                            // For example, with Record pressed at t = 0, a frame at 4990 ms does
                            // nothing and a frame at 5010 ms presses Stop. After that
                            // _recordStopped blocks any further click for the rest of this visit.
                            if (!_recordStopped && (_dateTime.Now - _started).TotalMilliseconds > 5000)
					        {
                                _automation.Controller.ClickOnSprite(StopButton);
                                _recordStopped = true;
                                _automation.State = -1;
					            _recordStarted = true;
					        }
					    }
                        else
					    {
                            _automation.Controller.ClickOnSprite(RecordButton);
					        _automation.State = -1;
					        _recordStarted = true;
					        // The start time is taken on the same frame as the Record click, and
					        // the five-second Stop check is measured from it.
					        _started = _dateTime.Now;
					    }
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}


        [State(3)]
		public void FirstVideoState()
		{
			// The test adds no input here; the base state, the state number and the interaction
			// are passed together so the automation helper can run and watch this state.
			_automation.EmptyAutomationState(base.FirstVideoState, StateManager.State, StateManager.Interaction);
		}

        [State(4)]
		public void SecondVideoState()
		{
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					base.SecondVideoState();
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
					case 5:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Uses the same press-and-release toggle as interaction 8 of the
                        // introduction, this time on the second graphic.
                        if (_automation.State == -1)
						{
							_automation.Controller.ReleaseMouseButton(0);
							_automation.PreviousState();
							_automation.State++;
						}
						else
						{
                            _automation.Controller.ClickOnSprite(DailyConGraphics[1]);
							_automation.State = -1;
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

        [State(5)]
		public void ThirdVideoState()
		{
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					base.ThirdVideoState();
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
					case 5:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Uses the same toggle on the third graphic; after the release the step
                        // advances, and the next frame clicks again while the interaction stays at
                        // 5.
                        if (_automation.State == -1)
						{
							_automation.Controller.ReleaseMouseButton(0);
							_automation.PreviousState();
							_automation.State++;
						}
						else
						{
                            _automation.Controller.ClickOnSprite(DailyConGraphics[2]);
							_automation.State = -1;
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

        [State(6)]
		public void RecordState()
		{
			// Recording is driven from RecordingRoomState, so this state only passes through
			// EmptyAutomationState.
			_automation.EmptyAutomationState(base.RecordState, StateManager.State, StateManager.Interaction);
		}

        [State(7)]
		public void Playback_State()
		{
			_automation.EmptyAutomationState(base.Playback_State, StateManager.State, StateManager.Interaction);
		}

        [State(8)]
		public void PlayVideo2State()
		{
			_automation.EmptyAutomationState(base.PlayVideo2State, StateManager.State, StateManager.Interaction);
		}

        [State(9)]
		public void PlayVideo3State()
		{
			_automation.EmptyAutomationState(base.PlayVideo3State, StateManager.State, StateManager.Interaction);
		}
		
        [State(10)]
		public void ConclusionState()
		{
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					base.ConclusionState();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}
				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// The end sequence is armed on entry, but it only advances once
						// interaction 3 is reached.
						_automation.State = 100;
						break;
					case 3:
						// Verification, result posting and handover happen on three successive
						// frames, in that order.
						switch (_automation.State)
						{
							case 100:
								// The flow check has to finish before PostFinalResult reads
								// _passed on the next frame.
								_passed = _automation.VerifyFlowAtEnd(_passed);
								_automation.State++;
								break;
							case 101:
								_logger.Info("PostFinalResult");
								_automation.PostFinalResult(_passed);
								_automation.State++;
								break;
							case 102:
								// State is not advanced here, so this branch runs again on any
								// later frame that is still at interaction 3.
								_automation.AutomationLetsGo(this);
								break;
						}
						break;
				}

			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

    }

}
