/*
 * Runs the Newsbreak activity under test automation: it subclasses the activity and wraps each
 * numbered state so the base logic runs first and the automation step for the current interaction
 * runs after it. Those steps check that the expected states were reached, take screenshots for
 * image comparison, scroll the article to the bottom, and pick answers to the question according
 * to the test mode. Many helpers are step machines driven by a counter field, so each call does
 * one step, such as a press or a release, and they depend on being called again. Any failed check
 * sets _passed to false, and state 7 posts that result at the end. SetFlow registers the expected
 * states in the automation Flow dictionary when the object is built, and DDTest runs may add
 * states 5 and 6 later.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

#endregion

namespace SelvoVel.Test_Newsbreak
{
	/// <summary>
	/// Activity for Origins Test_Newsbreak test
	/// </summary>
	[AutomationActivityTest] //required for automation to find Activity
	//Different tests can be added for each mode if needed
	[AutomationMode(TestModes.Passer, true)]
	[AutomationMode(TestModes.Failer, true)]
	public class Test_Newsbreak : Newsbreak.Newsbreak
		{
			#region Automation Common

			/// <summary>
			/// Supplies the input controller, the flow tracking, screenshots and result posting
			/// used throughout.
			/// </summary>
			private readonly IAutomation _automation;
			private readonly IAutomationDetector _automationDetector;
			private readonly ILogger _logger;

			#endregion

			#region Automation Variables
			
		#endregion
		
		#region Private Variables

		/// <summary>
		/// Scroll values captured just before and just after a touch drag; the two pixel counts are
		/// compared to catch a drag that did not scroll.
		/// </summary>
		private double _currentScrollBarPercentage;
		private double _newScrollBarPercentage;
		private double _currentScrollBarPixelCount;
		private double _newScrollBarPixelCount;
		/// <summary>
		/// Label for the current screenshot, used both as the single entry in the list passed to
		/// CompareImage and in the compared file name.
		/// </summary>
		private string _imageName;

		/// <summary>
		/// Set true by ImageCompareDone and cleared by FirstScreenshotDone and by ReadArticle
		/// interaction 3. Interactions 2 and 4 keep retaking their screenshot until a comparison
		/// result has arrived.
		/// </summary>
		private bool _imageCompareDone;
		private string _imageBeingCompared;

		/// <summary>
		/// Stays -1 until a state first copies StateManager.Interaction into it.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Becomes true once state 7 has finished its four-step result sequence; after that, each
		/// call hands control to AutomationLetsGo.
		/// </summary>
		private bool _posted = false;
		/// <summary>
		/// Starts true. The checks only ever set it to false, and VerifyFlowAtEnd's return value
		/// replaces it before it is posted.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Gates the grid, the mouse indicator and the debug logging.
		/// </summary>
		private bool _debug = false;
		/// <summary>
		/// Step counters for ClickButton, MultipleChoiceSelection and DragScrollBar; each goes back
		/// to 0 when its sequence finishes.
		/// </summary>
		private int _switchClickButton = 0;
		private int _switchClickMultipleChoice = 0;
		private int _walkToPointCounter = 0;
		/// <summary>
		/// Set once the article has been scrolled to the bottom. From then on, ReadArticle
		/// interaction 7 clicks the check button instead of scrolling.
		/// </summary>
		private bool _scrollToBottomOfArticle = false;
		/// <summary>
		/// Set in state 6 just before the correct choice is picked in Failer mode, so state 4 can
		/// tell a forced correct answer from an unexpected one.
		/// </summary>
		private bool _forcedCorrect = false;
		/// <summary>
		/// Set only in DDTest, from GetAnswer("1"); true makes the question states pick and expect
		/// the correct answer.
		/// </summary>
		private bool _dataDrivenAnswer = false;

		/// <summary>
		/// Shared by the touch drag and the slider drag; WalkToPoint moves _BeginPoint by ref
		/// toward _EndPoint on each call.
		/// </summary>
		private Point _BeginPoint = new Point();
		private Point _EndPoint = new Point();
		/// <summary>
		/// Step counter for moveScrollBarByTouchScreen: 0 means press at the start point, 1 means
		/// walk and release.
		/// </summary>
		private int _moveByTouchScreenCounter = 0;
		
		#endregion

		#region Activity Flow

		/// <summary>
		/// Stores the automation services and the logger, hands this activity to SetupAutomation,
		/// then registers the expected states through SetFlow as the last step.
		/// </summary>
		public Test_Newsbreak(ActivityDependencies dependencies
			, IAutomation auto
            , IAutomationDetector automationDetector
			, IVerticalScrollPaneFactory scrollPaneFactory
			)
			: base(dependencies
				, scrollPaneFactory)
			{
				_automation = auto;
				_automationDetector = automationDetector;
				_logger = dependencies.Logger;
				_automation.SetupAutomation(this, true);

				if(_debug) 
				{
					_automation.Controller.CreateGrid(this);
					_automation.Controller.CreateMouseIndicator(this);
				}

				SetFlow();
			}

			/// <summary>
			/// Every state wrapper below has the same shape: end early if the automation has run
			/// out of sets, capture the interaction number, run the base state in its own try so
			/// activity errors are logged apart from automation errors, then act on the captured
			/// interaction.
			/// </summary>
			[State(1)]
			public void State_Introduction()
			{
				//If there are no more automation sets available, end activity
				if(_automation.CheckToEndActivity())
				{
					LetsGo();
					return;
				}

				try
				{
					// Read before the base state runs, so the switch below acts on the interaction
					// as it stood on entry, even if the base call moves it on.
					_currentInteraction = StateManager.Interaction;

					try
					{
						base.State_Introduction();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					

					switch(_currentInteraction)
					{

						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							// The script is taken only when TestType lacks the Sequence flag; the
							// bitwise mask tests that single flag.
							if(_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
							{
								_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
								listScriptString = _automation.Script;
							}
							else 
							{
								_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
							}

							// For a wrong data-driven answer, the run will pass through the
							// incorrect-answer states, which SetFlow leaves out for DDTest, so
							// keys "5.0" and "6.0" are added here. ContainsKey keeps a repeat call
							// from adding them twice.
							if (_automation.TestMode == TestModes.DDTest) 
							{
								if(_automation.GetAnswer("1"))
								{
									_dataDrivenAnswer = true;
								}
								else
								{								
									_dataDrivenAnswer = false;
									if(!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
									{
										_automation.Flow.Add(string.Format("{0}.0", 5), false);
									}

									if(!_automation.Flow.ContainsKey(string.Format("{0}.0", 6)))
									{
										_automation.Flow.Add(string.Format("{0}.0", 6), false); 
									}
								}
							}
							break;

						case 4:
							break;

					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}

			[State(2)]
			public void State_ReadArticle()
			{
				//If there are no more automation sets available, end activity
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
						base.State_ReadArticle();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{

						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Screenshot of the title and article, retaken on each call until a
						// comparison result comes back.
						case 2:
							if(!_imageCompareDone)
							{
								_imageName = "Title and Article";
								_automation.TakeScreenshot(FirstScreenshotDone);
							}
							break;

						// Clears the flag between the two screenshots so the one at interaction 4
						// can be taken.
						case 3:
							_imageCompareDone = false;
							break;

						case 4:
							if(!_imageCompareDone)
							{
								_imageName = "Article Image and button";
								_automation.TakeScreenshot(FirstScreenshotDone);
							}
							break;



						// Picks the scroll strategy by DataSet. DataSet 1 clicks the down button;
						// an even DataSet on a touch screen in GUI mode drags the pane by touch;
						// any other case drags the slider. For example, DataSet 4 on a touch
						// device in GUI mode uses touch, and DataSet 3 uses the slider. Once the
						// bottom is reached, the check button is clicked instead.
						case 7:


							if(_scrollToBottomOfArticle)
							{
								ClickButton(Test_checkButton);
							}
							else 
							{
								//if data set = 1 then use old method of scroll bar movement
								if(DataSet == 1)
								{
									MoveScrollBarBottomOfArticle();
								}
								else
								{
									//is this a touch screen device and in GUI mode (need to know device vs. test harness)
									if(DataSet % 2 == 0 && Test_isTouchScreen && _automationDetector.IsGUIMode)
									{
										Test_scrollPane.TouchScrollEnabled = true;

										// Touch drags repeat until the pane reports at least 98%;
										// only a later call, seeing that, marks the bottom as
										// reached.
										if(Test_scrollPane.ScrollPercentage < .98)
										{
											moveScrollBarByTouchScreen();
										}
										else
										{
											_scrollToBottomOfArticle = true;
										}
									}
									else
									{
										DragScrollBar();
									}
								}
							}
							break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}

			[State(3)]
			public void State_MainIdeaQuestion()
			{
				//If there are no more automation sets available, end activity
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
						base.State_MainIdeaQuestion();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{

						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;

						// Index 0 is the choice that the later states treat as correct, and index
						// 1 is a wrong one. MultipleChoiceSelection needs four calls to select and
						// submit, so this case runs once per step.
						case 5	:
							if(_automation.TestMode == TestModes.Passer || _dataDrivenAnswer){
								MultipleChoiceSelection(0);
							}
							else if(_automation.TestMode == TestModes.Failer || !_dataDrivenAnswer){
								MultipleChoiceSelection(1);
							}
							else {
								_logger.Error("***** Automation Error ***** -- MainIdeaQuestionState -- No TestMode defined --");
							}
							break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
			[State(4)]
			public void State_CorrectAnswer()
			{
				//If there are no more automation sets available, end activity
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
						base.State_CorrectAnswer();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							//Verify that the correct answer buttons were pressed during AllIncorrect
							if(_automation.TestMode == TestModes.Failer && !_forcedCorrect)
							{
								_logger.Error(string.Format("Test FAILED in TestMode = {0}. Selcted answer is correct while in AllIncorrect TestMode without being forced to choose the correct answer. State = {1} -- Dataset = {2} -- "
														,_automation.TestMode
														,StateManager.State
														,DataSet));
								_passed =false;
							}

							break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
			[State(5)]
			public void State_FirstIncorrectAnswer()
			{
				//If there are no more automation sets available, end activity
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
						base.State_FirstIncorrectAnswer();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{

						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							
							break;

						// A first wrong answer is a failure when the correct answer was expected.
						// In Failer mode, choice 2 is submitted so that a second wrong answer is
						// reached.
						case 7	:
							if(_automation.TestMode == TestModes.Passer || _dataDrivenAnswer)
							{
								_logger.Error(string.Format("Test FAILED in TestMode = {0}. Incorrect answer selected. State = {1} -- Dataset = {2} -- "
															,_automation.TestMode
															,StateManager.State
															,DataSet));
								_passed =false;
							}
							else if(_automation.TestMode == TestModes.Failer  || !_dataDrivenAnswer)
							{
								//passing in the wrong answer to trigger another wrong choice
								MultipleChoiceSelection(2);
							}
							else {
								_logger.Error("***** Automation Error ***** -- FirstIncorrectAnswerState -- No TestMode defined --");
							}

							break;

					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
			[State(6)]
			public void State_SecondIncorrectAnswer()
			{
				//If there are no more automation sets available, end activity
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
						base.State_SecondIncorrectAnswer();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{

						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;

						// _forcedCorrect is set before the correct choice 0 is submitted, so that
						// state 4 accepts the correct answer in Failer mode.
						case 4:
							if(_automation.TestMode == TestModes.Passer || _dataDrivenAnswer){
								_logger.Error(string.Format("Test FAILED in TestMode = {0}. Incorrect answer selected. State = {1} -- Dataset = {2} -- "
															,_automation.TestMode
															,StateManager.State
															,DataSet));
								_passed =false;
							}
							else if(_automation.TestMode == TestModes.Failer || !_dataDrivenAnswer){
								_forcedCorrect = true;
								MultipleChoiceSelection(0);
							}
							else {
								_logger.Error("***** Automation Error ***** -- SecondIncorrectAnswerState -- No TestMode defined --");
							}

							break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
			[State(7)]
			public void State7_LetsGo()
			{
				//If there are no more automation sets available, end activity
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
						base.State7_LetsGo();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch(_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;

						// Uses _automation.State as a step counter so that each call does one
						// step: 0 verifies the whole flow, 1 logs the result, 2 posts it, 3 marks
						// it posted. The call after that moves on through AutomationLetsGo.
						case 3:
							if(_debug)
							{
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ TURN OFF DEBUG"));
							}

							if(!_posted)
							{
								switch(_automation.State)
								{
									case 0:
										_passed = _automation.VerifyFlowAtEnd(_passed);
										_automation.State++;
										break;

									case 1:
										_logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode +", Dataset: " + (DataSet));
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
							{
								_automation.AutomationLetsGo(this);
							}
							break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
			#endregion

			/// <summary>
			/// The touch scroll path in ReadArticle is used only when this is true.
			/// </summary>
			protected bool Test_isTouchScreen = false;

			/// <summary>
			/// Receives the automation script in state 1 when the test type is not a sequence.
			/// </summary>
			private Dictionary<string, object> listScriptString = null;

			#region Automation Overrides

			#endregion
			#region Private Functions

			/// <summary>
			/// A two-step touch drag from near the bottom of the pane to near its top. Step 0
			/// records the starting scroll values and presses. Step 1 walks 10 units per call and,
			/// on arrival, releases and compares the pixel positions. For example, a pane at X 100,
			/// Y 50, width 20 and height 300 gives a start of (110, 340) and an end of (110, 60).
			/// Returns true only on the call that finishes the drag.
			/// </summary>
			private bool moveScrollBarByTouchScreen()
			{
				bool passFail = false;

				switch(_moveByTouchScreenCounter){
					case 0:
						//Begin at the bottom of the scroll bar and drag up to the top of the Scroll bar
						_BeginPoint = new Point(Test_scrollPane.X + (Test_scrollPane.Width / 2), Test_scrollPane.Y + (Test_scrollPane.Height));
						// Starts 10 pixels inside the bottom edge so that the press lands on the
						// pane, matching the 10-pixel inset at the top.
						_BeginPoint.Y = _BeginPoint.Y - 10;
						_EndPoint = new Point(Test_scrollPane.X + (Test_scrollPane.Width / 2), Test_scrollPane.Y + 10);

						_currentScrollBarPercentage = Test_scrollPane.ScrollPercentage;
						_currentScrollBarPixelCount = Test_scrollPane.ScrollLocation;

						_automation.Controller.ClickOnPoint(_BeginPoint,null,0);
						_moveByTouchScreenCounter++;

						if(_debug){
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>> moveScrollBarByTouchScreen: Beginning of case 0 <<<< "));

							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Begin Point ({0}))",_BeginPoint));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: End Point ({0}))",_EndPoint));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));

							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Starting Percentage ({0}))",_currentScrollBarPercentage));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Starting Pixel ({0}))",Test_scrollPane.ScrollLocation));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ -------------------- Test_scroll --------------------"));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.X ({0}))",Test_scrollPane.X));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Width ({0}))",Test_scrollPane.Width));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Y ({0}))",Test_scrollPane.Y));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Test_scroll.Height ({0}))",Test_scrollPane.Height));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ "));
						}

						break;
					case 1:
				
						if(_debug){
							_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>> moveScrollBarByTouchScreen: Start of case 1 <<<<<<<< "));
						}

						// While the button is not reported as pressed, nothing happens and the
						// counter stays at 1, so the next call tries again.
						if(_automation.Controller.IsMouseButtonPressed(0))
						{
							if(_debug){
								_logger.Debug(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: _BeginPoint {0}",_BeginPoint));
							}

							if(_automation.Controller.WalkToPoint(ref _BeginPoint,_EndPoint, 10f,true))
							{
								_automation.Controller.ReleaseMouseButton(0, false);

								_newScrollBarPercentage = Test_scrollPane.ScrollPercentage;
								_newScrollBarPixelCount = Test_scrollPane.ScrollLocation;

								// An exact match of the pixel position before and after the drag
								// means the touch drag did not scroll, which fails the test.
								if(_currentScrollBarPixelCount == _newScrollBarPixelCount)
								{
									_passed = false;
									_logger.Error(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Scrolling by touch did not change the pixel location of the scroll bar -- Starting Percentage ({0}) -- Ending Percentage ({1})",_currentScrollBarPixelCount, _newScrollBarPixelCount));
								}


								// Resetting the counter makes the next call begin a fresh drag
								// from the bottom of the pane.
								_moveByTouchScreenCounter = 0;
								passFail = true;
								if(_debug){
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Ending Percentage ({0}))",_newScrollBarPercentage));
								_logger.Warning(string.Format("@@@@ DEBUG @@@@ Vertical Scroll >>>>>  moveScrollBarByTouchScreen: Ending Pixel ({0}))",_newScrollBarPixelCount));	
								}
							}
						}
						break;
				}

				return passFail;
			}

			/// <summary>
			/// Four calls make one answer: press the choice, release, press submit, release.
			/// choiceIndex is used only on the first call and must index a choice whose first child
			/// exists, because the log reads Children[0].
			/// </summary>
			private void MultipleChoiceSelection(int choiceIndex)
			{
				switch(_switchClickMultipleChoice)
				{
					case 0:
						_logger.Info (string.Format("@@@@ DEBUG @@@@ MultipleChoiceSelection -- Choice index ({0}) -- Choice Text ({1})",choiceIndex,Test_questionChoiceRectangles[choiceIndex].Children[0].MediaName)) ;

						_automation.Controller.ClickOnSprite(Test_questionChoiceRectangles[choiceIndex], true, 0);
						_switchClickMultipleChoice++;

						break;

					case 1:
						_automation.Controller.ReleaseMouseButton(0, false);
						_switchClickMultipleChoice++;
						break;

					case 2:
						_automation.Controller.ClickOnSprite(Test_submitQuestionButton, true, 0);
						_switchClickMultipleChoice++;
						break;

					case 3:
						_automation.Controller.ReleaseMouseButton(0, false);
						_switchClickMultipleChoice = 0;
						break;
				}

			}

			/// <summary>
			/// Two calls make one click: press on the sprite, then release, after which the counter
			/// goes back to 0.
			/// </summary>
			private void ClickButton(ISprite buttonToClick)
			{
				switch(_switchClickButton)
				{
					case 0:	
						_automation.Controller.ClickOnSprite(buttonToClick, true, 0);
						_switchClickButton++;
						break;
					case 1:
						_automation.Controller.ReleaseMouseButton(0, false);
						_switchClickButton = 0;
						break;
				}
			}


		/// <summary>
		/// Each call either releases a click in progress and checks whether the pane is past 98%,
		/// or starts a new click on the down button. The calls therefore alternate between clicking
		/// and checking until the bottom is reached. For example, a 40 by 30 down button gives
		/// offsets of 20 and 6.
		/// </summary>
		public void MoveScrollBarBottomOfArticle()
		{
			if(_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ReleaseMouseButton(0, true);

				if(_debug){
					_logger.Warning(string.Format("@@@@ DEBUG @@@@ moveScrollBarBottomOfArticle -- Scroll Pane Percentage {0}", Test_scrollPane.ScrollPercentage));
				}

				if(Test_scrollPane.ScrollPercentage > .98)
				{
					_scrollToBottomOfArticle = true;
				}
			}
			else
			{
				float downOffsetX = (float)(Test_scrollPane.DownButton.Width * .5);
				float downOffsetY = (float)(Test_scrollPane.DownButton.Height * .2);

				_automation.Controller.ClickOnSprite(Test_scrollPane.DownButton, false, 0, downOffsetX, downOffsetY);
			}
		}

		/// <summary>
		/// Step 0 presses the slider and aims from its center to the top-right corner of the down
		/// button. Step 1 walks 10 units per call while the button is held, then releases and marks
		/// the bottom as reached without reading the scroll position.
		/// </summary>
		private void DragScrollBar()
		{
			switch (_walkToPointCounter)
			{
				case 0	:
					//Click on the Slider Button
					_automation.Controller.ClickOnSprite(Test_scrollPane.SliderButton,true,0);

					_BeginPoint = Test_scrollPane.SliderButton.ScreenRect.Center;
					_EndPoint = Test_scrollPane.DownButton.ScreenRect.TopRight;
					_walkToPointCounter = 1;
					break;

				case 1	:
					//We are moving the mouse away from the Slider Button to the bottom of the scroll bar. We are not clicking on the bottom of the scroll bar to move the slider up a bit, we explicity move the mouse on the bottom of the scroll bar
					
					if(_automation.Controller.IsMouseButtonPressed(0))
					{
						if(_automation.Controller.WalkToPoint(ref _BeginPoint,_EndPoint, 10f,true))
						{
							_automation.Controller.ReleaseMouseButton(0, false);	
							_scrollToBottomOfArticle = true;
							_walkToPointCounter = 0;
						}
					}
					break;
			}
		}


		/// <summary>
		/// Registers each expected state under the key "N.0" with the value false. Passer and
		/// DDTest expect states 1, 2, 3, 4 and 7; Failer also expects the incorrect-answer states 5
		/// and 6.
		/// </summary>
		private void SetFlow()
		{
			if(_automation.TestMode == TestModes.Passer)
			{
				_automation.Flow.Add(string.Format("{0}.0", 1), false); 
				_automation.Flow.Add(string.Format("{0}.0", 2), false); 
				_automation.Flow.Add(string.Format("{0}.0", 3), false); 
				_automation.Flow.Add(string.Format("{0}.0", 4), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false); 
			}
			
			if(_automation.TestMode == TestModes.Failer)
			{
				_automation.Flow.Add(string.Format("{0}.0", 1), false); 
				_automation.Flow.Add(string.Format("{0}.0", 2), false); 
				_automation.Flow.Add(string.Format("{0}.0", 3), false); 
				_automation.Flow.Add(string.Format("{0}.0", 4), false);
				_automation.Flow.Add(string.Format("{0}.0", 5), false);
				_automation.Flow.Add(string.Format("{0}.0", 6), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false); 
			}

			if(_automation.TestMode == TestModes.DDTest)
			{
				_automation.Flow.Add(string.Format("{0}.0", 1), false); 
				_automation.Flow.Add(string.Format("{0}.0", 2), false); 
				_automation.Flow.Add(string.Format("{0}.0", 3), false); 
				_automation.Flow.Add(string.Format("{0}.0", 4), false);
				_automation.Flow.Add(string.Format("{0}.0", 7), false); 
			}
		}
		/// <summary>
		/// Called back with the screenshot bytes. The image is compared under the name
		/// "DataSet-label.png", so DataSet 2 with "Title and Article" gives "2-Title and
		/// Article.png", and ImageCompareDone receives the result. The automation state is then
		/// stepped back and forward again.
		/// </summary>
		private void FirstScreenshotDone(byte[] image)
		{
			_imageCompareDone = false;

			if(_automation.Verbose)
				_logger.Info("Screenshot Done");

			List<string> objectsToRemove;
			List<string> list = new List<string>();
			list.Add(_imageName);
			objectsToRemove = list;

			_imageBeingCompared = string.Format("{0}-{1}.png", DataSet, _imageName);
			_automation.CompareImage(image,objectsToRemove,"Newsbreak", DataSet, ImageCompareDone);

			_automation.PreviousState();
			_automation.State++;
		}

		/// <summary>
		/// Matches the result without regard to case, so result must not be null. "fail" and any
		/// unrecognized text fail the test, and the other known results only log. The done flag is
		/// set last, which stops interactions 2 and 4 from taking their screenshot again.
		/// </summary>
		private void ImageCompareDone(string result)
		{
			if(_automation.Verbose)
				_logger.Info("Compare Image Done: " + result);
			switch (result.ToLower())
			{
				case "pass":
					_logger.Info ("Image compare passed for (" + _imageBeingCompared + ")!");
					break;
				case "fail":
					_logger.Error ("Image compare failed for (" + _imageBeingCompared + ")!");
					_passed = false;
					break;
				case "pass - new image saved":
					_logger.Warning ("New baseline image saved.");
					break;
				case "disabled":
				case "screenshots disabled":
					_logger.Info ("Image compare disabled.");
					break;
				case "not connected to automation server":
					_logger.Info ("Not Connected to Automation Server.");
					break;
				default:
					_logger.Error ("Unknown result returned from ImageCompare: " + result);
					_passed = false;
					break;
			}
			_imageCompareDone = true;
		}
		
		#endregion
	}
}
