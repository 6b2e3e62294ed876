/*
 * Drives the fiction and nonfiction book-sorting activity automatically by hiding each product
 * state method with an override that runs the base method, logs any product exception as a failed
 * test, then scripts input for the current interaction number. The shared counter
 * _automation.State sequences steps that span several calls: label clicks in the tutorial, the
 * click-then-walk drag in DragAnswer, and the four result-posting steps at the end. PlaceBooks
 * opens the current book and drags it to a cart chosen by test mode, and records in
 * _correctAnswerExpected which result state should follow. Correct_State and Incorrect_State then
 * check that value. The constructor runs SetFlow, which seeds _automation.Flow with one
 * "state.interaction" key per expected state; PlaceBooks adds the incorrect-state key only when it
 * means to answer wrongly.
 */
using System;
using System.Collections.Generic;
using Lanvania.Automation;
using ValneRex.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;


namespace SelvoVel.Test_FiccionYNoFiccionPractica
{
	/// <summary>
	/// Each override calls its base counterpart inside its own try, so a product exception marks
	/// the run failed but the scripted input for that call still runs.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.FullTest)]
	[AutomationMode(TestModes.Campaign, Language.SpanishPeru02)]
	[AutomationMode(TestModes.RandomTest, Language.SpanishPeru02)]
    [AutomationMode(TestModes.CorrectAns, 1)]
    [AutomationMode(TestModes.IncorrectAns, 1)]

	public class Test_FiccionYNoFiccionPractica : FiccionYNoFiccionPractica.FiccionYNoFiccionPractica
	{
		/// <summary>
		/// The interactions of a state, by number.
		/// </summary>
		private static class Interaction
		{
			/// <summary>
			/// Interaction numbers the state switches match on; any other interaction number passes
			/// through with only the base state method run.
			/// </summary>
			public const int Interaction0 = 0;
			public const int Interaction2 = 2;
			public const int Interaction4 = 4;
			public const int Interaction7 = 7;
			public const int Interaction10 = 10;
			public const int Interaction11 = 11;
		}

		/// <summary>
		/// Serves two roles: the tutorial sub-step that ends label clicking, and the state number
		/// of Incorrect_State in the "7.0" flow key added by PlaceBooks.
		/// </summary>
		private const int _selectionState = 7;
		readonly private IAutomation _automation;
		readonly private ILogger _logger;
		/// <summary>
		/// Stays -1 until the first state method copies StateManager.Interaction into it.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Counts answered books and becomes the key for script answers, so answers are looked up
		/// as "0", "1" and so on. It advances only when the result state matches the expected
		/// answer.
		/// </summary>
		private int _currentAnswerIndex = 0;
		/// <summary>
		/// Cursor position of the drag in progress, moved along by WalkToPoint through its ref
		/// parameter.
		/// </summary>
		private Point _startingPoint;
        private Point _endingPoint;
		/// <summary>
		/// Set once the final result has been posted; from then on every call in the end state
		/// hands control to AutomationLetsGo.
		/// </summary>
		private bool _posted = false;
		/// <summary>
		/// Overall result; it starts true and can only be cleared, except that VerifyFlowAtEnd
		/// replaces it at the end.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Written by PlaceBooks when it drops a book and read by the next Correct_State or
		/// Incorrect_State to tell whether the activity reacted as intended.
		/// </summary>
		private bool _correctAnswerExpected = true;
		/// <summary>
		/// Holds the injected script when ActivityStart_State keeps it.
		/// </summary>
		private Dictionary<string, object> listScriptString = null;
        readonly private IAutomationDetector _automationDetector;
        /// <summary>
        /// Shared timer: the tutorial and ClickSprite reset it, and both the 750 ms label delay and
        /// the 1000 ms book delay measure from it.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Tracks whether the click that opens the current book has been released; only
        /// Correct_State clears it.
        /// </summary>
        private bool _openedCurrentBook = false;
	    /// <summary>
	    /// True only on the call where DragAnswer finishes a drag; it is false on every earlier
	    /// call.
	    /// </summary>
	    private bool _bookPlaced = false;


		public Test_FiccionYNoFiccionPractica(ActivityDependencies dependencies, IAutomation auto,IAutomationDetector automationDetector, IDateTime dateTime)
			: base(dependencies)
		{
			_automation      = auto;
			_logger = dependencies.Logger;
			// Automation is set up before SetFlow runs, so _automation.Flow can receive keys.
			_automation.SetupAutomation(this, true);
			_automationDetector = automationDetector;
			_dateTime = dateTime;
			// Gives the delays a starting point before the tutorial first resets the timer.
			_startTime = _dateTime.Now;

			SetFlow();
		}

		[State(1)]
		public new void ActivityStart_State()
		{
			// When the run is being ended, LetsGo is called and the base state method is skipped
			// entirely.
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
					base.ActivityStart_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{
					case 0:
					{
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// Sub-step 1 makes the tutorial start at the first fiction label.
						_automation.State = 1;

						// An injected script is kept only when the test type does not already
						// include the Sequence flag.
						if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
						{
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
							listScriptString = _automation.Script;
						}
						else _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");

						// The swipe graphic is only initialised outside GUI mode.
						if (!_automationDetector.IsGUIMode)
						{
							InitializeGraphic("finger_swipe");
						}

						break;
					}
                    


				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

	    [State(2)]
	    public new void StartingBook_State()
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
                        base.StartingBook_State();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }


                    switch (_currentInteraction)
                    {

                        case (int)Interaction.Interaction0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }

                        case (int)Interaction.Interaction7:
                        {
                            PlaceBooks();
                            break;
                        }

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
	    }

	    [State(3)]
		public new void Tutorial_State()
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
					base.Tutorial_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{

					case (int)Interaction.Interaction0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							break;
						}
					case (int)Interaction.Interaction10:
					    {
					         // Interaction 10 restarts the timer so the first label click waits
					         // 750 ms from here.
					         _startTime = _dateTime.Now;
					         break;
					    }
					case (int)Interaction.Interaction11:
						{
						    // Each label step waits more than 750 ms after the timer reset, which
						    // ClickSprite repeats after every release.
						    if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
						    {
						        // ClickSprite advances the sub-step only on the call that releases
						        // the button, so each label takes a press call and a release call.
						        // Example: with DataSet 2, labels 1 and 2 are clicked, sub-step 3
						        // jumps to 7, and 7 moves on to 8, which places books.
						        switch (_automation.State)
						        {
						            case 1:
						            {
						                ClickSprite(test_fictionButton1);
						                _logger.Info(string.Format("##############  Selecting Fiction Label 1  ###############"), false);
						                break;
						            }
                                    case 2:
						            {
						                ClickSprite(test_nonfictionButton1);
                                        _logger.Info(string.Format("##############  Selecting NonFiction Label 1  ###############"), false);
						                break;
						            }
                                    case 3:
						            {
                                        // Second-pair labels are only clicked when DataSet is 3 or
                                        // more; otherwise clicking stops at sub-step 7.
                                        if (DataSet < 3)
                                        {
                                            _automation.State = _selectionState;
                                        }
						                else
                                        {
                                            ClickSprite(test_fictionButton2);
                                            _logger.Info(string.Format("##############  Selecting Fiction Label 2  ###############"), false);
                                        }
						                break;
						            }
                                    case 4:
						            {
                                        if (DataSet < 3)
                                        {
                                            _automation.State = _selectionState;
                                        }
						                else
                                        {
                                            ClickSprite(test_nonfictionButton2);
                                            _logger.Info(string.Format("##############  Selecting NonFiction Label 2  ###############"), false);
                                            
                                        }
						                break;
						            }
                                    case 5:
						            {
                                        // Third-pair labels need DataSet 5 or more. With DataSet
                                        // 4, four labels are clicked and sub-step 5 jumps to 7.
                                        if (DataSet < 5)
                                        {
                                            _automation.State = _selectionState;
                                        }
						                else
                                        {
                                            ClickSprite(test_fictionButton3);
                                            _logger.Info(string.Format("##############  Selecting Fiction Label 3  ###############"), false);
                                        }
						                break;
						            }
                                    case 6:
						            {
                                        if (DataSet < 5)
                                        {
                                            _automation.State = _selectionState;
                                        }
                                        else
                                        {

                                            ClickSprite(test_nonfictionButton3);
                                            _logger.Info(string.Format("##############  Selecting NonFiction Label 3  ###############"), false);
                                        }
						                break;
						            }
                                    case 7:
						            {
						                // Moves to sub-step 8 and restarts the timer, so
						                // PlaceBooks waits its 1000 ms from the end of label
						                // clicking.
						                _automation.State++;
                                        _startTime = DateTime.Now;
						                break;
						            }
                                    case 8:
						            {
						                // Book placing repeats on every call at sub-step 8 until
						                // the state changes.
						                PlaceBooks();
						                break;
						            }

						        }
						    }
							break;
						}
					}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}
		[State(4)]
		public new void BookOpening_State()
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
					base.BookOpening_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{

					case (int)Interaction.Interaction0:
						{
							// Resetting to 0 makes the next DragAnswer start with its click step.
							_automation.State = 0;
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							break;
						}
                    case (int)Interaction.Interaction7:
                    {
                            PlaceBooks();
                            break;
					}

				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

		[State(5)]
		public new void BookClosing_State()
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
					base.BookClosing_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{
					case (int)Interaction.Interaction0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
						}
                    case (int)Interaction.Interaction4:
                    {
                        PlaceBooks();
                        break;
                    }
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

		[State(6)]
		public new void Correct_State()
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
                    base.Correct_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{

					case (int)Interaction.Interaction0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							// Reaching the correct state when PlaceBooks dropped the book in the
							// wrong cart fails the run. Otherwise the answer index moves on so
							// script mode reads the next answer.
							if (!_correctAnswerExpected)
							{
								_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for Label #({0})", test_currentBookIndex));
								_passed = false;
							}
							else
								_currentAnswerIndex++;
						    // Clearing this makes PlaceBooks open the next book before dragging
						    // it.
						    _openedCurrentBook = false;

							break;
						}

				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

		[State(7)]
		public new void Incorrect_State()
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
					base.Incorrect_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{
					case (int)Interaction.Interaction0:
                    {
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
                        
                            // The mirror of the Correct_State check: an incorrect result only
                            // counts when PlaceBooks meant to answer wrongly. _openedCurrentBook
                            // is left set here, so the next PlaceBooks call drags without
                            // reopening.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for Label #({0})", test_currentBookIndex));
                                _passed = false;
                            }
                            else
                                _currentAnswerIndex++;

                            
                            break;
                    }
					case (int)Interaction.Interaction4:
                    {
                        PlaceBooks();
                        break;
                    }

				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

		[State(8)]
		public new void ActivityEnd_State()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			
			try//to catch automation exceptions
			{
				_currentInteraction = StateManager.Interaction;
				
				try//to catch product exceptions for individual test failures plus will not interfere with the other tests
				{
					base.ActivityEnd_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest   = true;
				}

				switch (_currentInteraction)
				{
					case (int)Interaction.Interaction0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							break;
						}
					case (int)Interaction.Interaction2:
						{
							// The sub-steps run one per call: 0 verifies the flow and replaces
							// _passed, 1 logs, 2 posts, and 3 sets _posted. Every later call goes
							// to AutomationLetsGo instead.
							if (_posted == false)
							{
								switch (_automation.State)
								{
									case 0:
									{
										_passed = _automation.VerifyFlowAtEnd(_passed);
										_automation.State++;
										break;
									}

									case 1:
									{
										_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
										_automation.State++;
										break;
									}

									case 2:
									{
										_automation.PostFinalResult(_passed);
										_automation.State++;
										break;
									}

									case 3:
									{
										_posted = true;
										break;
									}
								}
							}
							else
								_automation.AutomationLetsGo(this);
							
							break;
						}
				}
				
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest   = true;
			}
		}

        public void PlaceBooks()
	    {
            // Nothing happens until more than 1000 ms have passed since the last timer reset.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
            {
                // Opening takes two calls: one clicks the book and the next sees the button still
                // held and releases it.
                if (!_openedCurrentBook)
                {
                    if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
                    {
                        _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                        _openedCurrentBook = true;
                    }
                    else
                    {
                        _logger.Info(string.Format("##############  Opening Book-({0})  ###############", test_currentBookIndex), false);
                        _automation.Controller.ClickOnSprite(test_activityBooks[test_currentBookIndex].ObjectToClick);
                    }
                }
                else if (IsOneCartGray() ||
                (_automation.TestMode == TestModes.Campaign) ||
                (_automation.TestMode == TestModes.CorrectAns) ||
                (_automation.TestMode == TestModes.FullTest) ||
                (_automation.TestMode == TestModes.Script && _automation.GetAnswer(_currentAnswerIndex.ToString())))
                {

                    // A disabled cart forces the correct drop whatever the mode. Campaign,
                    // CorrectAns and FullTest always answer correctly, and Script mode does so
                    // when the answer for _currentAnswerIndex is true. Fiction goes to the left
                    // cart and nonfiction to the right.
                    if (test_activityBooks[test_currentBookIndex].FictionBook)
                    {
                        // Aims at the cart's centre; for example, Location (100, 200) with size 80
                        // by 40 gives (140, 220).
                        _endingPoint = test_leftCartBox.Location;
                        _endingPoint.X += test_leftCartBox.Width * 0.5;
                        _endingPoint.Y += test_leftCartBox.Height * 0.5;

                        _bookPlaced = DragAnswer(test_activityBooks[test_currentBookIndex].ObjectToClick, _endingPoint);
                    }
                    else
                    {
                        _endingPoint = test_rightCartBox.Location;
                        _endingPoint.X += test_rightCartBox.Width * 0.5;
                        _endingPoint.Y += test_rightCartBox.Height * 0.5;

                        _bookPlaced = DragAnswer(test_activityBooks[test_currentBookIndex].ObjectToClick, _endingPoint);
                    }
                    if (_bookPlaced)
                        _logger.Info(string.Format("##############  Placing Book-({0}) Correctly ###############", test_currentBookIndex), false);

                    // This is set on every call through this branch, not just the one that
                    // finishes the drag.
                    _correctAnswerExpected = true;


                }
                else if (_automation.TestMode == TestModes.RandomTest ||
                         _automation.TestMode == TestModes.IncorrectAns ||
                         (_automation.TestMode == TestModes.Script && !_automation.GetAnswer(_currentAnswerIndex.ToString())))
                {

                    // Wrong answers drop each book in the other cart: fiction right, nonfiction
                    // left. Modes matching neither branch never drag.
                    if (test_activityBooks[test_currentBookIndex].FictionBook)
                    {
                        _endingPoint = test_rightCartBox.Location;
                        _endingPoint.X += test_rightCartBox.Width * 0.5;
                        _endingPoint.Y += test_rightCartBox.Height * 0.5;

                        _bookPlaced = DragAnswer(test_activityBooks[test_currentBookIndex].ObjectToClick, _endingPoint);
                    }
                    else
                    {
                        _endingPoint = test_leftCartBox.Location;
                        _endingPoint.X += test_leftCartBox.Width * 0.5;
                        _endingPoint.Y += test_leftCartBox.Height * 0.5;

                        _bookPlaced = DragAnswer(test_activityBooks[test_currentBookIndex].ObjectToClick, _endingPoint);
                    }
                    if (_bookPlaced)
                        _logger.Info(string.Format("##############  Placing Book-({0}) InCorrectly ###############", test_currentBookIndex), false);

                    // Registers that the incorrect state is expected to be reached. The
                    // ContainsKey check keeps repeated calls from adding the key twice.
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", _selectionState, 0)))
                        _automation.Flow.Add(string.Format("{0}.{1}", _selectionState, 0), false);

                    _correctAnswerExpected = false;

                }
            }

	    }

	    /// <summary>
	    /// True when either cart box is disabled, which makes PlaceBooks take the correct-answer
	    /// branch.
	    /// </summary>
	    public bool IsOneCartGray()
	    {
            if (!test_leftCartBox.IsEnabled)
                return true;

            if (!test_rightCartBox.IsEnabled)
                return true;

            return false;
	    }

        /// <summary>
        /// Works over two calls: the first clicks the sprite, and the second, finding the left
        /// button held, releases it, advances the tutorial sub-step and restarts the 750 ms timer.
        /// </summary>
        private void ClickSprite(ISprite sprite)
        {
          
            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.Left))
            {
                _automation.State++;
                _startTime = _dateTime.Now;
                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
            }
            else
                _automation.Controller.ClickOnSprite(sprite);
        }

        /// <summary>
        /// Two-step drag keyed on _automation.State. At 0 it clicks the sprite, stores the returned
        /// point as the start and moves to 1. At 1 each call walks the cursor 5 units toward the
        /// end point until WalkToPoint reports arrival. Then it releases the button, resets State
        /// to 0 and returns true. Every other call returns false.
        /// </summary>
        private bool DragAnswer(ISprite answerToDrag, Point EndPoint)
        {

            const float deltaDistance = 5.0f;

            switch (_automation.State)
            {

                case 0:
                    {

                        _endingPoint = EndPoint;
                        _startingPoint = _automation.Controller.ClickOnSprite(answerToDrag);
                        _automation.State++;

                        break;
                    }

                case 1:
                    {
                        // Walking only proceeds while the controller reports the click as still
                        // being processed; otherwise this call does nothing.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, deltaDistance, true))
                            {

                                _automation.Controller.ReleaseMouseButton((int)MouseButton.Left);
                                _automation.State = 0;

                                return true;


                            }
                        }

                        break;
                    }
            }

            return false;
        }

		private void SetFlow()
		{
			// Keys are "state.interaction" strings for interaction 0 of states 1 to 6 and 8. "7.0"
			// for Incorrect_State is left out because PlaceBooks adds it only when answering
			// wrongly.
			_automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
			_automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false); // StartingBook_State() - Begin Placing books
			_automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false); // Tutorial_State() - Choose Fiction or nonfiction
			_automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false); // BookOpening_State()
			_automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false); // BookClosing_State()
			_automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false); // Correct_State() - if answer is correct increment _currentAnswerIndex
			_automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false); // Verifies the final result of the automation
		}
	}
}
