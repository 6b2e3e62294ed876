/*
 * Runs the comic-creation activity as an automated test. Most state methods here first let the
 * base activity run its step and log any exception it throws without stopping. Then, at chosen
 * interactions, they hand control to ProcessPage. ProcessPage is a step machine whose step number
 * is kept in _automation.State and carries across game states, so one sequence of clicks and drags
 * spans the character, props, phrase and answer pages. Each call performs at most one step, and
 * most steps wait a second after the previous action. The constructor registers flow checkpoints
 * that the state methods verify, and the final steps check them and post the pass or fail result.
 */
using System;
using SelvoVel.CreateAComic;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using Point = QuaviTix.Point;

namespace SelvoVel.Test_CreateAComic
{
    [AutomationMode(TestModes.NoHead, 3, true), AutomationActivityTest, AutomationMode(TestModes.GUI, true)]
    public class Test_CreateAComic : CreateAComic.CreateAComic
	{
		private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Extra clicks added to each character loop beyond the possible character count; set in
        /// step 0 from DataSet.
        /// </summary>
        private int _characterOffset;
        /// <summary>
        /// Clicks made on the current character sprite; reset when the left loop and the right loop
        /// each finish.
        /// </summary>
        private int _characterCounter;

        /// <summary>
        /// Write-only; the value goes straight to _automation.EndTest.
        /// </summary>
        private bool _letsGo
        {
            set { _automation.EndTest = value; }
        }
        
        /// <summary>
        /// Time of the last action, which timed steps wait 1000 ms past. Steps reset it from
        /// _dateTime.Now, so this DateTime.Now value only matters until step 0 runs.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Stays -1 until the first state method records an interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Overall result: starts true, is passed through VerifyFlowAtEnd in step 100 and posted in
        /// step 101.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Drag endpoints for step -2; _startPoint is passed by ref to WalkToPoint, so that call
        /// can change it.
        /// </summary>
        private Point _startPoint;
        private Point _endPoint;

        public Test_CreateAComic( ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
		{
			_automation = auto;
            _logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			// State 0 makes ProcessPage's first call the reset step.
			_automation.State = 0;
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            // Each key matches a state and interaction pair where a state method calls VerifyFlow,
            // e.g. "3.4" is ChooseCharactersState at interaction 4 and "6.14" is ChoosePhraseState
            // at interaction 14.
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("3.0", false);
            _automation.Flow.Add("3.4", false);
			// Checkpoints 4.0 and 4.1, the ChooseAnotherCharacterState call sites, are registered
			// only for data set 3 in NoHead mode; the IsFirstTimeEver flag is set in that case
			// too.
			if (DataSet == 3 && _automation.TestMode == Interface.Attributes.TestModes.NoHead)
			{
				_automation.Flow.Add("4.0", false);
				_automation.Flow.Add("4.1", false);
                // Assigns when the key exists and adds otherwise, so it ends up "true" either way;
                // Add alone would throw on an existing dictionary key.
                if (ActivitySpecific.ContainsKey("IsFirstTimeEver"))
                    ActivitySpecific["IsFirstTimeEver"] = "true";
                else
				    ActivitySpecific.Add("IsFirstTimeEver", "true");
			}
            _automation.Flow.Add("5.0", false);
            _automation.Flow.Add("5.2", false);
            _automation.Flow.Add("6.0", false);
            _automation.Flow.Add("6.14", false);
            _automation.Flow.Add("7.0", false);
            _automation.Flow.Add("7.7", false);
            _automation.Flow.Add("8.0", false);
            _automation.Flow.Add("8.4", false);
        }

	    [State(1)]
		public void InitializeMediaState()
		{
			// Once the automation reports the activity should end, the method only calls LetsGo
			// and skips the base step.
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				// Captured before the base step runs, so the switch below acts on the interaction
				// this call started with even if the base step moves StateManager on.
				_currentInteraction = StateManager.Interaction;
				// The inner try keeps faults in the activity's own step (LogActivityError) apart
				// from faults in the test code after it (LogAutomationError in the outer catch).
				try
				{
					base.InitializeMediaState();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}
				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// The graphics below are preloaded only for data set 3 outside GUI mode.
						if (!_automationDetector.IsGUIMode && DataSet == 3)
						{
							InitializeGraphic("neutral_set_f3", null, false, true);
							InitializeGraphic("neutral_set_m1", null, false, true);
							InitializeGraphic("neutral_set_m2", null, false, true);
							InitializeGraphic("neutral_set_m3", null, false, true);
							InitializeGraphic("neutral_set_s1", null, false, true);
							InitializeGraphic("neutral_set_s11", null, false, true);
							InitializeGraphic("neutral_set_s12", null, false, true);
							InitializeGraphic("neutral_set_s13", null, false, true);
							InitializeGraphic("neutral_set_s14", null, false, true);
							InitializeGraphic("neutral_set_s4", null, false, true);
							InitializeGraphic("neutral_set_s5", null, false, true);
							InitializeGraphic("neutral_set_s6", null, false, true);
							InitializeGraphic("neutral_set_s7", null, false, true);
							InitializeGraphic("neutral_set_s8", null, false, true);
							InitializeGraphic("pointing_prop_set_f2", null, false, true);
							InitializeGraphic("pointing_prop_set_f3", null, false, true);
							InitializeGraphic("pointing_prop_set_m2", null, false, true);
							InitializeGraphic("pointing_prop_set_m3", null, false, true);
							InitializeGraphic("pointing_prop_set_s2", null, false, true);
							InitializeGraphic("pointing_prop_set_s3", null, false, true);
							InitializeGraphic("question_set_f2", null, false, true);
							InitializeGraphic("question_set_f3", null, false, true);
							InitializeGraphic("question_set_m2", null, false, true);
							InitializeGraphic("question_set_m3", null, false, true);
							InitializeGraphic("question_set_s2", null, false, true);
							InitializeGraphic("question_set_s3", null, false, true);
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
		public void IntroductionState()
		{
			// Introduction has no test actions; EmptyAutomationState is given
			// base.IntroductionState along with the current state and interaction.
			_automation.EmptyAutomationState(base.IntroductionState, StateManager.State, StateManager.Interaction);
		}

        [State(3)]
		public void ChooseCharactersState()
		{
			
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			try
			{
				// Recorded before base.ChooseCharactersState so the switch sees the entry
				// interaction.
				_currentInteraction = StateManager.Interaction;
				try
				{
					base.ChooseCharactersState();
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
					// Interaction 4 of state 3 drives ProcessPage, matching checkpoint "3.4".
					case 4:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

        [State(4)]
		public void ChooseAnotherCharacterState()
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
					base.ChooseAnotherCharacterState();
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
					// Matches checkpoint "4.1", which exists only for data set 3 in NoHead mode.
					case 1:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}


        [State(5)]
		public void PropsAndCharactersState()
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
					base.PropsAndCharactersState();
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
					// Matches checkpoint "5.2".
					case 2:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

        [State(6)]
		public void ChoosePhraseState()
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
					base.ChoosePhraseState();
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
					// Matches checkpoint "6.14".
					case 14:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}
		
		[State(7)]
		public void CorrectAnswerState()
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
					base.CorrectAnswerState();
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
					// Matches checkpoint "7.7".
					case 7:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}
		
		[State(8)]
		public void FirstIncorrectState()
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
					base.FirstIncorrectState();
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
					// Matches checkpoint "8.4".
					case 4:
						ProcessPage(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}
		/// <summary>
		/// Verifies the flow for the calling state and interaction, then runs one step of the
		/// shared sequence and returns. The step number lives in _automation.State and survives
		/// between calls and game states. Negative steps are short-lived: -1 releases the mouse
		/// after a click and -2 carries on a drag. Steps 1 to 17 click in order: left character,
		/// right character, props with three drags, done button, a distractor drag and the correct
		/// bubble. Steps 100 to 102 finish the test.
		/// </summary>
		private void ProcessPage(int state, int interaction)
	    {
	        _automation.VerifyFlow(state, interaction);

	        switch (_automation.State)
	        {
                case -2:
                    // WalkToPoint moves _startPoint toward _endPoint with 2f on each call. Until
                    // it returns true the step stays at -2 and the mouse button is not released.
                    if (_automation.Controller.WalkToPoint(ref _startPoint, _endPoint, 2f, true))
                    {
                        // _started is reset only when the drag ends, so the next wait counts from
                        // the drop. Step 15 relies on this because it does not set _started
                        // itself.
                        _started = _dateTime.Now;
                        _automation.Controller.ReleaseMouseButton(0);
                        _automation.PreviousState();
                        _automation.State++;
                    }
                    break;
                case -1:
	                _automation.Controller.ReleaseMouseButton(0);
                    // Both -1 and -2 rely on PreviousState followed by State++ landing on the step
                    // after the one that parked here; the counting loops in steps 2 and 4 depend
                    // on that.
                    _automation.PreviousState();
                    _automation.State++;
                    break;
                case 0:
                    _characterCounter = 0;
                    _automation.State++;
                    // Integer division: DataSet 2 gives 0, DataSet 3 or 5 gives 1, and DataSet 6
                    // gives 2.
                    _characterOffset = DataSet / 3;
                    _started = _dateTime.Now;
                    break;
                case 1:
                    // Too soon after the last action, so the step is retried on a later call.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", LeftCharAccessor.MediaName));
                    _automation.Controller.ClickOnSprite(LeftCharAccessor);
                    _automation.State = -1;
                    // Counted at click time, before step -1 hands control to step 2.
                    _characterCounter++;
                    _started = _dateTime.Now;
                    break;
                case 2:
                    // Example: with PossibleLeftCharacterCount 4 and DataSet 3 the offset is 1, so
                    // the left sprite is clicked 5 times (1, -1, 2, back to 1) before step 3
                    // starts.
                    if (_characterCounter >= PossibleLeftCharacterCount + _characterOffset)
                    {
                        _characterCounter = 0;
                        _automation.State++;
                    }
                    else
                        _automation.State = 1;
                    break;
                case 3:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", RightCharAccessor.MediaName));
                    _automation.Controller.ClickOnSprite(RightCharAccessor);
                    _automation.State = -1;
                    _characterCounter++;
                    _started = _dateTime.Now;
                    break;
                case 4:
                    // Same loop as step 2 for the right character; the counter was reset to 0 when
                    // the left loop ended.
                    if (_characterCounter >= PossibleRightCharacterCount + _characterOffset)
                    {
                        _characterCounter = 0;
                        _automation.State++;
                    }
                    else
                        _automation.State = 3;
                    break;
                // Steps 5 to 13 repeat one pattern for Prop1, Prop2 and Prop3: click Props, click
                // the prop, then press the prop again and drag it from its midpoint to x 300, 400
                // or 500 at y 300.
                case 5:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Props.MediaName));
                    _automation.Controller.ClickOnSprite(Props);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 6:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop1.MediaName));
                    _automation.Controller.ClickOnSprite(Prop1);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 7:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop1.MediaName));
                    _startPoint = Prop1.GetMidPoint();
                    _endPoint = new Point(300, 300);
                    _automation.Controller.ClickOnSprite(Prop1);
                    // -2 keeps the button pressed for the drag, where -1 would release it at once.
                    _automation.State = -2;
                    _started = _dateTime.Now;
                    break;
                case 8:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Props.MediaName));
                    _automation.Controller.ClickOnSprite(Props);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 9:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop2.MediaName));
                    _automation.Controller.ClickOnSprite(Prop2);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 10:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop2.MediaName));
                    _startPoint = Prop2.GetMidPoint();
                    _endPoint = new Point(400, 300);
                    _automation.Controller.ClickOnSprite(Prop2);
                    _automation.State = -2;
                    _started = _dateTime.Now;
                    break;
                case 11:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Props.MediaName));
                    _automation.Controller.ClickOnSprite(Props);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 12:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop3.MediaName));
                    _automation.Controller.ClickOnSprite(Prop3);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 13:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", Prop3.MediaName));
                    _startPoint = Prop3.GetMidPoint();
                    _endPoint = new Point(500, 300);
                    _automation.Controller.ClickOnSprite(Prop3);
                    _automation.State = -2;
                    _started = _dateTime.Now;
                    break;
                case 14:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", DoneButton.MediaName));
                    _automation.Controller.ClickOnSprite(DoneButton);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 15:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;

		            // An even DataSet uses the first distractor and an odd one the second; DataSet
		            // 3 uses SecondDistractor.
		            var distractor = DataSet % 2 == 0 ? FirstDistractor : SecondDistractor;
                    _logger.Info(string.Format("Clicking on: {0}", distractor.MediaName));
                    _endPoint = AnswerPoint;
                    // Here the drag starts from the point ClickOnSprite returns and ends at
                    // AnswerPoint.
                    _startPoint = _automation.Controller.ClickOnSprite(distractor);
                    _automation.State = -2;
                    break;
                case 16:
                    // Moves on to step 17 with no action.
                    _automation.State++;
                    break;
                case 17:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        break;
                    _logger.Info(string.Format("Clicking on: {0}", CorrectBubbleChoice.MediaName));
                    _automation.Controller.ClickOnSprite(CorrectBubbleChoice);
                    _automation.State = -1;
                    _started = _dateTime.Now;
                    break;
                case 18:
                        // Leaves the click sequence for the finishing steps at 100.
                        _automation.State = 100;
                    break;
				case 100:
					// VerifyFlowAtEnd gets the current result, and its return value replaces it.
					_passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State++;
					break;
				case 101:
					_logger.Info("PostFinalResult");
					_automation.PostFinalResult(_passed);
                    _automation.State++;
					break;
				case 102:
					// Step 102 never advances, so AutomationLetsGo is called again on every later
					// call.
					_automation.AutomationLetsGo(this);
					break;
			}
		}
		
	}
}
