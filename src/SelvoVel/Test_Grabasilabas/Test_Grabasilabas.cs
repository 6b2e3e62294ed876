/*
 * Scripts an automated run through the Grabasilabas activity by overriding each of its state
 * methods. Every override first lets the activity's own state code run, then switches on the
 * current interaction number to drive mouse input through the automation controller and check the
 * outcome. The constructor registers the flow keys expected for the chosen test mode, and every
 * state calls VerifyFlow at interaction 0. Finish_Activity passes the pass flag through
 * VerifyFlowAtEnd and posts the final result. Placement_State picks correct or wrong letters per
 * mode, drags them into the two blanks and presses done, and the selection states then check that
 * the activity's verdict matches the expectation. _automation.State is a step counter shared by
 * the drag helper, the recording helper and the end-of-test sequence, and each of them expects it
 * to be 0 when it starts.
 */
using System;
using System.Collections.Generic;
using ValneRex;
using ValneRex.UI;
using ValneRex.Attributes;
using SelvoVel.Grabasilabas;
using ValneRex.Framework;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Static;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Primitives;

namespace SelvoVel.Test_Grabasilabas
{
	/// <summary>
	/// The modes listed here are among the values that the constructor and Placement_State branch
	/// on to decide which selection outcomes the script produces and which flow keys it expects.
	/// </summary>
	[AutomationModeAttribute(TestModes.Mode1, Language.English)]
	[AutomationModeAttribute(TestModes.Mode2, Language.English)]
	[AutomationModeAttribute(TestModes.Mode3, 1, Language.English)]
	[AutomationModeAttribute(TestModes.Mode4, 2, Language.English)]
	[AutomationModeAttribute(TestModes.Mode5, 3, Language.English)]
	[AutomationModeAttribute(TestModes.Mode6, 9, Language.English)]
	[AutomationModeAttribute(TestModes.Mode7)]
	[AutomationModeAttribute(TestModes.Mode8)]
	[AutomationModeAttribute(TestModes.Mode9, 1)]
	[AutomationModeAttribute(TestModes.Mode10, 2)]
	[AutomationModeAttribute(TestModes.Mode11, 3)]
	[AutomationModeAttribute(TestModes.Mode12, 9)]
	[AutomationActivityTestAttribute()]
	public class Test_Grabasilabas : Grabasilabas.Grabasilabas
	{

		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IAutomationDetector _automationDetector;

		/// <summary>
		/// Stays -1 until the first state call copies StateManager.Interaction into it, and every
		/// override switches on this copy.
		/// </summary>
		private int _currentInteraction = -1;

		/// <summary>
		/// Pointer position for the drag in progress. It is set from the click on the tile, then
		/// moved toward _endingPoint by WalkToPoint through ref on each tick.
		/// </summary>
		private Point _startingPoint;
		private Point _endingPoint;

		/// <summary>
		/// Phase of the placement sequence at interaction 4: 0 fills the first blank, 1 the second
		/// blank, 2 clicks the done button and 3 releases the mouse. It is reset at Placement_State
		/// interaction 0.
		/// </summary>
		private int _selectLetterState = 0;
		/// <summary>
		/// Counts entries into Correct_Selection_State. The graded modes compare it with DataSet,
		/// or with 4 for modes 6 and 12, to decide when to switch from correct to wrong letters.
		/// </summary>
		private int _correctAnswerCount = 0;

		/// <summary>
		/// Tile chosen for the current blank. It is recomputed on every tick of placement phases 0
		/// and 1.
		/// </summary>
		private IText CurrentLetter;
		/// <summary>
		/// Index into test_letterList of the last wrong letter handed out by
		/// GetNextWrongAssessmentAnswer.
		/// </summary>
		private int _currentAnswer = 0;
		/// <summary>
		/// Set once the final result has been posted. From then on, Finish_Activity interaction 4
		/// only calls AutomationLetsGo.
		/// </summary>
		private bool _posted = false;
		/// <summary>
		/// Overall verdict. Either selection state clears it when the activity's judgment disagrees
		/// with _correctAnswerExpected, and it is posted at the end.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// What the script expects the activity to decide for the word it is building.
		/// Correct-letter branches set it true, and GetNextWrongAssessmentAnswer sets it false when
		/// it hands out a wrong tile.
		/// </summary>
		private bool _correctAnswerExpected = true;

		/// <summary>
		/// Reset at Placement_State interaction 2 and set when the first drop completes. Mode14's
		/// first-blank branch checks it.
		/// </summary>
		private bool _firstLetterSelected = false;
		/// <summary>
		/// Reference time for the 750 ms wait in Finish_Activity. It is set at construction and
		/// again at Finish_Activity interaction 3.
		/// </summary>
		private DateTime _startTime;
		private readonly IDateTime _dateTime;
		
		/// <summary>
		/// Indices of letter tiles that match neither correct letter, each mapped to whether it has
		/// already been used as a wrong answer.
		/// </summary>
		private Dictionary<int, bool> _incorrectLetterAnswers = new Dictionary<int, bool>();

		private Dictionary<string, Object> _listScriptString = null;

		/// <summary>
		/// Constructor for Automation Test Mode
		/// </summary>
		/// <param name="dependencies"></param>
		/// <param name="auto"></param>
		public Test_Grabasilabas(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime)
			: base(dependencies)
		{
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automationDetector = automationDetector;
            _dateTime = dateTime;

			// Gives Finish_Activity a start time even if its interaction 3 never runs.
			_startTime = _dateTime.Now;

            _logger.Info("             @@@@@@@@@@@@@@@  Language = (" + Student.L1 + "), TestMode = (" + _automation.TestMode + ")  @@@@@@@@@@@@@@");

            //Always
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("5.0", false);
            _automation.Flow.Add("6.0", false);
            _automation.Flow.Add("7.0", false);
            _automation.Flow.Add("8.0", false);
            _automation.Flow.Add("9.0", false);
            _automation.Flow.Add("10.0", false);

			// Modes that can reach Correct_Selection_State expect key "3.0". All of them except
			// Mode1 and Mode7 later switch to wrong letters, so they also expect "4.0". The keys
			// follow the StateAttribute numbers of the overrides below.
			if (_automation.TestMode == TestModes.Mode1 ||
				_automation.TestMode == TestModes.Mode3 ||
				_automation.TestMode == TestModes.Mode4 ||
				_automation.TestMode == TestModes.Mode10 ||
				_automation.TestMode == TestModes.Mode5 ||
				_automation.TestMode == TestModes.Mode11 ||
				_automation.TestMode == TestModes.Mode6 ||
				_automation.TestMode == TestModes.Mode12 ||
				_automation.TestMode == TestModes.Mode7 ||
				_automation.TestMode == TestModes.Mode9)
			{

				if (_automation.TestMode == TestModes.Mode1 ||
					_automation.TestMode == TestModes.Mode7)
				{
					_automation.Flow.Add("3.0", false);
				}
				else
				{
					_automation.Flow.Add("3.0", false);
					_automation.Flow.Add("4.0", false);
				}

			}

			// Modes 2 and 8 only ever place wrong letters, so only the incorrect-selection key is
			// expected. Mode14 gets no selection key here, because Placement_State adds "3.0" or
			// "4.0" as its answers are chosen.
			if (_automation.TestMode == TestModes.Mode2 ||
				_automation.TestMode == TestModes.Mode8)
			{
				_automation.Flow.Add("4.0", false);
			}
		}

		/// <summary>
		///  Override State Functions for Automation
		/// </summary>

		[StateAttribute(1)]
		public new void Intro_State()
		{
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                // Read before the base call, so the switch below acts on the interaction this tick
                // began with.
                _currentInteraction = StateManager.Interaction;

                // Product errors are caught apart from script errors, so they get their own
                // message. The test is failed and marked to end, but the script's own step below
                // still runs for this tick.
                try
                {
                    base.Intro_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The script is taken only when this is not a sequence run; otherwise
                        // _listScriptString stays null.
                        if( _automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence )
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            _listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        
                        if(UtilBar.IsShowing==true)
                        {
                           _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                           UtilBar.Disable ();
                        }
                        break;
                    default:
                        break;
                }
		    }
		    catch (Exception exception)
		    {
		        // Any error in the script's own steps fails the test and sets EndTest.
		        _logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
		            " Automation State " + _automation.State + " : " + exception.Message);
		        _logger.Error(exception.StackTrace);

		        _automation.Passed = false;
		        _automation.EndTest = true;
		    }
		}

		[StateAttribute(2)]
		public new void Placement_State()
		{
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Placement_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                Point point;
                int index;

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Interaction 0 resets the placement phase and clears the wrong-letter
                        // table for a new word, so the Add calls at interaction 2 meet no
                        // duplicate key.
                        _selectLetterState = 0;
                        _incorrectLetterAnswers.Clear();
                        break;
                    case 2:
                        _firstLetterSelected = false;

                        // Example: tiles reading c, a, t, p with correct letters c and a give
                        // entries {2: false, 3: false}. A tile repeating a correct letter's text
                        // is never listed.
                        for (var i = 0; i < test_letterList.Count; i++)
                        {
                            if (test_letterList[i].GetText() != test_correctFirstLetter.GetText() &&
                                test_letterList[i].GetText() != test_correctSecondLetter.GetText())
                            {
                                _incorrectLetterAnswers.Add(i, false);
                            }
                        }

                        break;
                    case 4:
                        // Each call performs at most one step of the current phase. Phases 0 and 1
                        // repeat across ticks until their drag completes.
                        switch (_selectLetterState)
                        {
                            case 0:

                                // Correct letters are used in modes 1 and 7 always, and in the
                                // graded modes until _correctAnswerCount reaches DataSet (or 4 for
                                // modes 6 and 12). With DataSet 3 and all answers correct, words 1
                                // to 3 get correct letters, and later words fall to the final else
                                // and get wrong ones.
                                if (_automation.TestMode == TestModes.Mode1 ||
                                    _automation.TestMode == TestModes.Mode7 ||
                                    (_automation.TestMode == TestModes.Mode3 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode9 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode4 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode10 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode5 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode11 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode6 && _correctAnswerCount < 4) ||
                                    (_automation.TestMode == TestModes.Mode12 && _correctAnswerCount < 4)
                                    )
                                {
                                    _correctAnswerExpected = true;
                                    // The target letter's own tile, first in the list; the
                                    // product's copy of it takes no presses.
                                    CurrentLetter = test_letterList[0];
                                }
                                else if (_automation.TestMode == TestModes.Mode2 || 
                                         _automation.TestMode == TestModes.Mode8)
                                {
                                    // Modes 2 and 8 use wrong letters in both blanks.
                                    // CurrentLetter then comes from the index just stored in
                                    // _currentAnswer.
                                    GetNextWrongAssessmentAnswer();
                                    CurrentLetter = test_letterList[_currentAnswer];
                                }
                                else if (_automation.TestMode == TestModes.Mode14)
                                {
                                    // Mode14 takes the first blank's choice from the script's
                                    // answer for key "0". A correct choice adds "3.0" to the
                                    // expected flow and a wrong one adds "4.0", each only if not
                                    // yet present.
                                    if (_automation.GetAnswer("0") && !_firstLetterSelected)
                                    {
                                        _correctAnswerExpected = true;
                                        CurrentLetter = test_letterList[0];

                                        if (!_automation.Flow.ContainsKey("3.0"))
                                        {
                                            _automation.Flow.Add("3.0", false);
                                        }

                                    }
                                    else
                                    {
                                        GetNextWrongAssessmentAnswer();
                                        CurrentLetter = test_letterList[_currentAnswer];

                                        if (!_automation.Flow.ContainsKey("4.0"))
                                        {
                                            _automation.Flow.Add("4.0", false);
                                        }

                                    }

                                }
                                else
                                {
                                    GetNextWrongAssessmentAnswer();
                                    CurrentLetter = test_letterList[_currentAnswer];
                                }

                                // The blank location is read on every tick, but
                                // SelectAndDragLetterToBlank keeps the target and tile only from
                                // the tick that presses the tile. Only a completed drop moves on
                                // to the second blank.
                                if (SelectAndDragLetterToBlank(CurrentLetter, test_targetAssessmentBlank.GetFirstBlankLocation())) 
                                {
                                    _selectLetterState++;
                                    _firstLetterSelected = true;
                                }
                                break;
                            case 1:
                                // Aims at the second blank shifted right by half its letter width.
                                // For example, a blank at X 200 with width 40 gives a drop X of
                                // 220.
                                point = test_targetAssessmentBlank.GetSecondBlankLocation();
                                point.X = point.X + test_targetAssessmentBlank.GetSecondBlankLetterWidth() / 2d;

                                if (_automation.TestMode == TestModes.Mode1 ||
                                    _automation.TestMode == TestModes.Mode7 ||
                                    (_automation.TestMode == TestModes.Mode3 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode9 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode4 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode10 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode5 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode11 && _correctAnswerCount < DataSet) ||
                                    (_automation.TestMode == TestModes.Mode6 && _correctAnswerCount < 4) ||
                                    (_automation.TestMode == TestModes.Mode12 && _correctAnswerCount < 4)
                                    )
                                {
                                    _correctAnswerExpected = true;
                                    // The second correct tile is found by text, searching from
                                    // index 1.
                                    CurrentLetter = test_letterList[FindIndexOfSecondCorrectAnswer()];
                                }
                                else if (_automation.TestMode == TestModes.Mode2 ||
                                    _automation.TestMode == TestModes.Mode8)
                                {
                                    GetNextWrongAssessmentAnswer();
                                    CurrentLetter = test_letterList[_currentAnswer];
                                }
                                else if (_automation.TestMode == TestModes.Mode14)
                                {
                                    // Mode14 asks the script about the second blank, using the
                                    // correct tile's index as the key. For example, the key is "2"
                                    // when that tile sits at index 2.
                                    index = FindIndexOfSecondCorrectAnswer();

                                    if (_automation.GetAnswer(index.ToString()))
                                    {
                                        // A correct second letter keeps the first blank's
                                        // expectation: the word is correct only if both are.
                                        CurrentLetter = test_letterList[index];

                                        if (_correctAnswerExpected && !_automation.Flow.ContainsKey("3.0"))
                                        {
                                            _automation.Flow.Add("3.0", false);
                                        }

                                    }
                                    else
                                    {
                                        GetNextWrongAssessmentAnswer();
                                        CurrentLetter = test_letterList[_currentAnswer];

                                        if (!_automation.Flow.ContainsKey("4.0"))
                                        {
                                            _automation.Flow.Add("4.0", false);
                                        }
                                    }
                                }
                                else
                                {
                                    GetNextWrongAssessmentAnswer();
                                    CurrentLetter = test_letterList[_currentAnswer];
                                }

                                // Phase 2 follows only after the second drop completes.
                                if (SelectAndDragLetterToBlank(CurrentLetter, point)) 
                                {
                                    _selectLetterState++;
                                }

                                break;
                            case 2:
                                // The done button is clicked once, and the phase advances right
                                // away.
                                _automation.Controller.ClickOnSprite(test_doneButtonRect);
                                _selectLetterState++;
                                break;
                            case 3:
                                // Phase 3 never advances, so it releases the mouse on every later
                                // tick of interaction 4 until the state changes.
                                _automation.Controller.ReleaseMouseButton(0);
                                break;
                        }
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
		}

		[StateAttribute(3)]
		public new void Correct_Selection_State()
		{
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Correct_Selection_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Counted whether or not a correct answer was expected. The count feeds
                        // the graded-mode thresholds in Placement_State.
                        _correctAnswerCount += 1;

                        if (!_correctAnswerExpected)
                        {
                            _passed = false;
                            _logger.Error("FAIL - In the Correct Answer State when an incorrect answer was given.");
                        }

                        break;
                    case 3:
                        // Presses move-on when the navigation bar is up at interaction 3.
                        // Incorrect_Selection_State does the same at interaction 10.
                        if (NavBar.IsShowing == true)
                                OnMoveOnButton();

                        break;
                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
		}

		[StateAttribute(4)]
		public new void Incorrect_Selection_State()
		{
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Incorrect_Selection_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Mirrors the check in Correct_Selection_State: reaching this state while
                        // a correct word was expected clears _passed.
                        if (_correctAnswerExpected)
                        {
                            _passed = false;
                            _logger.Error("FAIL - In the InCorrect Answer State when a correct answer was given.");
                        }

                        break;
                    case 10:
                        if (NavBar.IsShowing == true)
                            OnMoveOnButton();

                        break;
                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
		}

        [StateAttribute(5)]
        public new void Set_Up_Recording_State()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Set_Up_Recording_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);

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
            catch (Exception exception)
            {
                _logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
                    " Automation State " + _automation.State + " : " + exception.Message);
                _logger.Error(exception.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }

        [StateAttribute(6)]
        public new void Recording_A_State()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Recording_A_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Resets the shared step counter so SelectRecordStopPlayBack starts with
                        // the record click, whatever the drag steps left in it.
                        _automation.State = 0;
                        break;
                    case 8:
                        // Interaction 8 runs the record, stop and play cycle. Recording_B_State,
                        // Click_Play_Button and Listen_To_Recording call the same helper at
                        // interactions 2, 3 and 4.
                        SelectRecordStopPlayBack();
                        break;
                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
        }

        [StateAttribute(7)]
        public new void Recording_B_State()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Recording_B_State();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0: 
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2: 
                        SelectRecordStopPlayBack();
                        break;

                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
        }

        [StateAttribute(8)]
        public new void Click_Play_Button()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Click_Play_Button();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        SelectRecordStopPlayBack();
                        break;
                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
        }

        [StateAttribute(9)]
        public new void Listen_To_Recording()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Listen_To_Recording();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);
                
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        SelectRecordStopPlayBack();
                        break;
                    default:
                        break;
                }
		    }
		    catch ( Exception exception )
		    {
		        _logger.Error( "Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction
		            + " Automation State " + _automation.State + " : " + exception.Message );
		        _logger.Error( exception.StackTrace );

                _automation.Passed = false;
                _automation.EndTest = true;
		    }
        }

        [StateAttribute(10)]
        public new void Finish_Activity()
        {
		    // If the script is in the final stages of ending the activity and the activity services are no-longer available, stop running activity code.
		    if( _automation.CheckToEndActivity() )
		    {
                LetsGo();
                return;
		    }

		    try
		    {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Finish_Activity();
                }
                catch(Exception exception)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + exception.Message);
                    _logger.Error(exception.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 3:
                        // Restarts the 750 ms wait at interaction 3, so the end sequence at
                        // interaction 4 begins only after that delay.
                        _startTime = _dateTime.Now;
                        break;
                    case 4:
                        if (!_posted)
                        {
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > 750)
                            {
                                // _automation.State steps once per tick. State 0 folds the flow
                                // check into _passed, 1 leaves one idle tick, 2 posts the result
                                // and 3 sets _posted, after which later calls take the else
                                // branch.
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
                                    default:
                                        break;
                                }
                            }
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
            catch (Exception exception)
            {
                _logger.Error("Script error in State: " + StateManager.State + " Interaction: " + StateManager.Interaction +
                    " Automation State " + _automation.State + " : " + exception.Message);
                _logger.Error(exception.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        public void SelectRecordStopPlayBack()
        {

            // A held button is released before anything else, so a click and its release land on
            // separate calls.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0);
                // Releasing after the play click (State 3) wraps the counter to 0. The full trace
                // is: State 0 clicks record and goes to 1, release, 1 clicks stop and goes to 2,
                // release, 2 clicks play and goes to 3, release, back to 0.
                if (_automation.State == 3)
                    _automation.State = 0;
            }
            else
            {
                switch (_automation.State)
                {
                    case 0:
                        _automation.Controller.ClickOnSprite(test_startAndPlayRecordingRec);
                        _automation.State++;
                        break;
                    case 1:
                        // Stop and play wait while user input is disabled. The counter holds, so
                        // the click is retried on the next call.
                        if(UserInput.IsEnabled==true)
                        {
	                        _automation.Controller.ClickOnSprite(test_stopRecordingRec);
	                        _automation.State++;
						}
						break;
                    case 2:
                        if(UserInput.IsEnabled==true)
                        {
	                        _automation.Controller.ClickOnSprite(test_startAndPlayRecordingRec);
	                        _automation.State++;
	                        break;
                        }
                        break;
                    default:
                        break;
                }
            }

        }

		/// <summary>
		/// Drags a sprite to a point over several calls using _automation.State. State 0 presses on
		/// the sprite and stores the target. State 1 moves the pointer toward the target on each
		/// call, and on arrival releases the button, resets State to 0 and returns true. Every
		/// other call returns false, and Answer and EndPoint are used only on the State 0 call.
		/// </summary>
		public bool SelectAndDragLetterToBlank(ISprite Answer, Point EndPoint)
		{

			switch (_automation.State)
			{
				case 0:
					_endingPoint = EndPoint;
					_startingPoint = _automation.Controller.ClickOnSprite(Answer);
					_automation.State++;
					break;
				case 1:
					float totalDistanceTime = 10f;
					// Movement proceeds only while the controller still reports the click as
					// processing. Otherwise the call returns false and tries again next time.
					if (_automation.Controller.IsProcessingClick)
					{
						// _startingPoint is advanced in place through ref, and a true result means
						// the pointer has reached _endingPoint.
						if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, totalDistanceTime))
						{
							_automation.Controller.ReleaseMouseButton(0);
							_automation.State = 0;
							return true;
						}
					}
					break;
				default:
					break;
			}

			return false;

		}

		/// <summary>
		/// Hands out the first unused wrong tile in dictionary enumeration order, marks it used and
		/// sets the expectation to incorrect. The loop stops right after the write, so the
		/// enumerator is not moved on after the dictionary changes. With {2: false, 3: false}, the
		/// first call gives 2 and the second gives 3. Once every entry is used, neither
		/// _currentAnswer nor _correctAnswerExpected changes.
		/// </summary>
		public void GetNextWrongAssessmentAnswer()
		{
			foreach (KeyValuePair<int, bool> answer in _incorrectLetterAnswers)
			{
				if (!answer.Value)
				{
					_incorrectLetterAnswers[answer.Key] = true;
					_currentAnswer = answer.Key;
					_correctAnswerExpected = false;
					break;
				}
			}
		}

		/// <summary>
		/// Searches from index 1 for the letter whose text matches the correct second letter; falls
		/// back to 1 when none matches. The result picks the tile dragged into the second blank,
		/// and is the key passed to GetAnswer in Mode14.
		/// </summary>
		private int FindIndexOfSecondCorrectAnswer()
		{
			// Starting at 1 keeps index 0, the first letter's tile, from being returned when both
			// letters have the same text. For example, tiles p, p, a with second letter p return
			// 1.
			for (int i = 1; i < test_letterList.Count; i++)
			{
				if (test_letterList[i].GetText() == test_correctSecondLetter.GetText())
				{
					return i;
				}
			}

			// The fallback of 1 is a valid index only when the list holds at least two tiles.
			return 1;
		}
    }
}
