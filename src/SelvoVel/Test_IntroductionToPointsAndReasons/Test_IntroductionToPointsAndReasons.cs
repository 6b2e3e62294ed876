/*
 * Runs the points-and-reasons activity as an automated test: each [State] handler hides the
 * activity's own, calls it, and then acts on selected interactions. In the constructor, SetFlow
 * records the state.interaction pairs the chosen TestMode should pass through; handlers check them
 * with VerifyFlow along the way and with VerifyFlowAtEnd at the introduction's interaction 8,
 * where the result is posted once and later ticks let go. In non-guided play, DragCatOrDogImage
 * drags a picture onto the speech bubble a step per tick, keeping its progress in fields between
 * calls; in FirstSetOfPictures the dog picture is dragged first and the cat after it. The answer
 * states run unscripted through EmptyAutomationState.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Framework;
using Lanvania.Automation;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.Test_IntroductionToPointsAndReasons
{
    /// <summary>
    /// Declares the two test modes this test supports; SetFlow also has a case for
    /// OnlyODisplayCharts, which adds no flow entries.
    /// </summary>
    [AutomationModeAttribute(TestModes.AllPictures, true)]
    [AutomationModeAttribute(TestModes.FirstSetOfPictures, true)]
    [AutomationActivityTest]
    public class Test_IntroductionToPointsAndReasons : IntroductionToPointsAndReasons.IntroductionToPointsAndReasons
    {
        /// <summary>
        /// The activity's state numbers, by the names this test gives them.
        /// </summary>
        private static class States
        {
            public const int Introduction = IntroductionState;
            /// <summary>
            /// GuidedPlay is the name this test gives to NonGuidedPlayState.
            /// </summary>
            public const int GuidedPlay = NonGuidedPlayState;
            public const int CorrectAnswer = CorrectAnswerState;
            public const int InCorrectAnswer = IncorrectAnswerState;
        }

        // The interactions this test acts on: the introduction's first and its last (repeated)
        // one, non-guided play's first and its repeated one where the picture is dragged, and
        // the first of each answer state.
        private const int Intro1 = 0;
        private const int IntroFinish = 8;
        private const int ClickCatGraphicState = 0;
        private const int DragCatGraphicBehindSpeachBubbleState = 2;
        private const int CorrectInteraction = 0;
        private const int IncorrectInteraction = 0;

        /// <summary>
        /// Shared automation object: holds TestMode, the Flow list, the script and the controller
        /// used to click and drag.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// _beginPoint is the cursor position during a drag, moved toward _endPoint, the speech
        /// bubble's centre, by WalkToPoint.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;

        private bool _debug = false;
        /// <summary>
        /// _posted makes the final result post only once; later ticks at IntroFinish end the test
        /// instead.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        private int _currentInteraction = -1;
        /// <summary>
        /// Drag progress kept between ticks: _switchDragCatDog 0 means the target is not yet taken
        /// and 1 means dragging, while _mousePressed and _walkComplete tell whether the press has
        /// been made. All three are reset at the start of each round of non-guided play.
        /// </summary>
        private bool _mousePressed = false;
        private bool _walkComplete = false;
        private int _switchDragCatDog = 0;
        /// <summary>
        /// Set after the first completed drag in FirstSetOfPictures, switching later drags from the
        /// dog to the cat.
        /// </summary>
        private bool _incorrectCatDogPictureDone = false;
        /// <summary>
        /// Holds the script only when one exists and the test is not a Sequence test; otherwise
        /// stays null.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        public Test_IntroductionToPointsAndReasons(ActivityDependencies dependencies, IAutomation automation) : base(dependencies)
        {
            _automation = automation;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.Verbose = false;
            // Flow is filled after SetupAutomation, from the TestMode in effect at that point.
            SetFlow();
        }

        [State(States.Introduction)]
        public new void IntroductionState1()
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
                    base.Introduction_State1();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case Intro1:
                        // Checks that the first introduction interaction arrives where the flow
                        // expects.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        break;
                    case IntroFinish:
                        // First tick here: VerifyFlowAtEnd folds the flow check into _passed and
                        // the result is posted. Later ticks release a click still being processed,
                        // and only when none is pending hand control back with AutomationLetsGo.
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            if(_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }


        [State(States.GuidedPlay)]
        public new void NonGuidePlayState2()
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
                    base.NonGuidedPlay_State2();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case ClickCatGraphicState:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
						// Each new round of non-guided play starts the drag steps from scratch.
						_mousePressed = false;
						_walkComplete = false;
						_switchDragCatDog = 0;
						break;

					case DragCatGraphicBehindSpeachBubbleState:
						// Modes other than these two do nothing at this interaction.
						switch (_automation.TestMode)
						{
							case TestModes.AllPictures:
                                DragCatOrDogImage(test_catPicGraphic);
                                break;
							
							case TestModes.FirstSetOfPictures:
                                DragCatOrDogImage(_incorrectCatDogPictureDone == false ? test_dogPicGraphic : test_catPicGraphic);
                                break;
						}
						break;
				}
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }
	
		
        [State(States.CorrectAnswer)]
        public new void CorrectAnswerState2()
        {
            _automation.EmptyAutomationState(Correct_State3, StateManager.State, StateManager.Interaction);
        }

        [State(States.InCorrectAnswer)]
        public new void IncorrectAnswerState4()
        {
            _automation.EmptyAutomationState(Incorrect_State4, StateManager.State, StateManager.Interaction);
        }
		
        private void SetFlow()
        {
            switch (_automation.TestMode)
            {
                case TestModes.AllPictures:
                    // Each entry is the state number, a dot and the interaction number; the first
                    // is the introduction state followed by ".0".
                    _automation.Flow.Add($"{(int)States.Introduction}.{(int)Intro1}");
                    _automation.Flow.Add($"{(int)States.GuidedPlay}.{(int)ClickCatGraphicState}");
                    _automation.Flow.Add($"{(int)States.CorrectAnswer}.{(int)CorrectInteraction}");
                    break;
                case TestModes.FirstSetOfPictures:
                    _automation.Flow.Add($"{(int)States.Introduction}.{(int)Intro1}");
                    _automation.Flow.Add($"{(int)States.GuidedPlay}.{(int)ClickCatGraphicState}");
                    // The incorrect answer is expected before the correct one, matching this
                    // mode's dog-then-cat drags.
                    _automation.Flow.Add($"{(int)States.InCorrectAnswer}.{(int)IncorrectInteraction}");
                    _automation.Flow.Add($"{(int)States.CorrectAnswer}.{(int)CorrectInteraction}");
                    break;
                case TestModes.OnlyODisplayCharts:
                    break;
            }
        }
        private void DragCatOrDogImage(Interface.Sprites.ISprite catDogSprite)
        {
            // Called once per tick while interaction 2 lasts. Case 0 takes the bubble's centre as
            // the target; case 1 first presses on the picture and then walks the cursor toward the
            // target on later ticks.
            switch (_switchDragCatDog)
            {
                case 0:
                    _endPoint = _automation.Controller.GetCenterPoint(test_speechBubbleGraphic);
                    _switchDragCatDog = 1;
                    break;
                case 1:
                    if (_mousePressed == false && _walkComplete == false)
                    {
                        _beginPoint = _automation.Controller.ClickOnSprite(catDogSprite, true);
                        _mousePressed = true;
                        _walkComplete = false;
                    }
                    else if (_mousePressed && !_walkComplete)
                    {
                        // _beginPoint is passed by ref so WalkToPoint can advance it; when it
                        // returns true the button is released and the steps reset to case 0 for
                        // any further drag.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 25, true))
                        {
                            _walkComplete = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton(0, true);
                            _switchDragCatDog = 0;
                            if (_incorrectCatDogPictureDone == false && _automation.TestMode == TestModes.FirstSetOfPictures)
                            {
                                _incorrectCatDogPictureDone = true;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides the base member of the same name: logs the message and stack trace, marks the run
        /// failed and sets EndTest.
        /// </summary>
        private new void LogActivityError(Exception e)
        {
            _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {e.Message}");
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }

        /// <summary>
        /// Same as LogActivityError, but the message also gives the automation State and calls it a
        /// script error.
        /// </summary>
        private new void LogAutomationError(Exception e)
        {
            _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {e.Message}");
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }
    }
}
