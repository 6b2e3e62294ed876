/*
 * Drives an automated run through a drag-and-drop sorting activity, checks that the sorting
 * results match the active test mode, and reports a pass or fail at the end. Each [State] method
 * first lets the base template run. It then advances its own step counters (_dragCount, _moveBall,
 * _automation.State), so each call does one small step and only makes progress if it is called
 * again. In Play, every option is first collected and clicked once. Enabled balls are then dragged
 * one at a time, from the last index downward: SelectBalls handles InBasket and
 * SelectIncorrectBalls handles OutBasket. Any failure clears _passed, and EndActivity verifies the
 * flow, logs the result and posts it before handing control back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.AssessmentTemplate;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Primitives;
using ValneRex.Framework;
using UnityEngine;
using Random = System.Random;

namespace SelvoVel.Test_SortCourtTemplate
{
    /// <summary>
    /// Registers the class as an automation activity test that can run in both the InBasket and
    /// OutBasket modes; TestMode decides which sorting routine Play uses.
    /// </summary>
    [AutomationModeAttribute(TestModes.InBasket, true), AutomationModeAttribute(TestModes.OutBasket, true), AutomationActivityTest]
    public class Test_SortCourtTemplate : AssessmentTemplate.AssessmentTemplate
    {
        /// <summary>
        /// Queue of every test option, filled in Play step 0 and drained one option per call by
        /// GetNextDragAndDropOption.
        /// </summary>
        public List<IDragAndDropOption> ClickEachOptionList;
        public List<IDragAndDropOption> BallOptionsList;
        /// <summary>
        /// Options whose IsEnabled was true when Play collected them; _currentBall is an index into
        /// this list, counting down from its last element.
        /// </summary>
        public List<IDragAndDropOption> EnabledOptionsList;
        private DateTime _startTime;
        /// <summary>
        /// Play's phase counter for interaction 4: 0 collects options, 1 takes the next option, 2
        /// clicks it, 3 sorts the balls.
        /// </summary>
        private int _dragCount;
        /// <summary>
        /// True from pressing on a ball until the button is released at the target; while it is
        /// set, the Select methods take their walking branch instead of choosing a new ball.
        /// </summary>
        private bool _movingBall;
        private IDragAndDropOption _currentOption;
        /// <summary>
        /// Both end points are cached by SetTargetEndPoints from targets 0 and 1.
        /// </summary>
        private Point _endPointLeft;
        private Point _endPointRight;
        private IDragAndDropOption _allcurrentOptions;
        private IDragAndDropTarget _currentTargets;
        /// <summary>
        /// Mirrors the UserInputEnabled and UserInputDisabled events; Play's interaction-4 work
        /// only runs while it is true.
        /// </summary>
        private bool _waitForEnabled;
        private bool _waitForAnswer;
        /// <summary>
        /// Number of options clicked in phase 2; Play compares it with TestOptions.Count to decide
        /// when clicking is finished and sorting begins.
        /// </summary>
        private int _boxCount;
        /// <summary>
        /// Current pointer position while dragging; WalkToPoint updates it by reference on each
        /// call until it reaches _endPoint.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;
        private bool _correctAnswerExpected;
        /// <summary>
        /// Outcome code checked by Play's result step: 1 in OutBasket mode or 2 in InBasket mode is
        /// logged as a failure, and 0 is never flagged.
        /// </summary>
        private int _answer;
        /// <summary>
        /// Used only by SelectIncorrectBalls: 0 means the current ball has not been grabbed yet, 1
        /// means its first drag is done and the second drag is pending.
        /// </summary>
        private int _firstPass;

        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// -1 until a state method first reads StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once the end-of-activity sequence has posted the result; after that, EndActivity
        /// hands control back on each call.
        /// </summary>
        private bool _posted;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Starts true and is only ever set to false, either by a failed result check or by
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Left false, so the debug grid and mouse indicator in the constructor are not created
        /// unless this value changes.
        /// </summary>
        private bool _debug;
        private DateTime _started = DateTime.Now;
        private bool _isFinished = false;
        private IDateTime _dateTime;
        private int _waitTimeBeforeNextAnswer = 8000;
        private int _waitTime = 6000;
        private bool posted = false;

        public Test_SortCourtTemplate(ActivityDependencies dependencies, IAutomation auto, ICommonTemplateItemsFactory commonTemplateItemsFactory, IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory, IMultipleChoiceComponentFactory multipleChoiceComponentFactory, IDragAndDropComponentDataFactory dragAndDropComponentDataFactory, IDragAndDropComponentFactory dragAndDropComponentFactory, ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory, IReviewComponentDataFactory reviewComponentDataFactory, ISentenceBuilderComponentFactory sentenceBuilderComponentFactory, IReviewComponentFactory reviewComponentFactory,
            IProgressComponentFactory progressFactory, IAutomationDetector automationDetector, IDateTime dateTime, ILogger logger)
            : base(dependencies, commonTemplateItemsFactory, multipleChoiceComponentDataFactory, multipleChoiceComponentFactory, dragAndDropComponentDataFactory, dragAndDropComponentFactory, sentenceBuilderComponentDataFactory, reviewComponentDataFactory, sentenceBuilderComponentFactory, reviewComponentFactory, progressFactory)
        {
            // The automation is set up with this instance before SetFlow fills its flow table, so
            // SetFlow relies on _automation.Flow already existing.
            _automation = auto;
            _logger = logger;
            _automationDetector = automationDetector;
            _automation.SetupAutomation(this);
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            SetFlow();
            _dateTime = dateTime;
            // Reset from the injected clock so that the start time follows IDateTime rather than
            // the field initializer's system time.
            _started = _dateTime.Now;
        }


        private bool _ballsAreAllOnScreen = false;
        /// <summary>
        /// Index of the ball being sorted; it starts at the last enabled option and is decremented
        /// after each ball, so sorting stops once it drops below zero.
        /// </summary>
        private int _currentBall = 0;
        /// <summary>
        /// Sorting sub-step inside Play phase 3: 0 picks the first ball and caches the targets, 1
        /// drags, 2 checks the answer and returns to 1.
        /// </summary>
        private int _moveBall = 0;
        /// <summary>
        /// Records a deliberate misplacement: 1 means a target-0 ball went to target 1, 2 means the
        /// reverse. SelectIncorrectBalls reads it to choose where the second drag goes, and resets
        /// it to 0 afterwards.
        /// </summary>
        private int Target = 0;

        [State(1)]
        public void Intro()
        {
            // When the automation says the activity should end, the state is skipped entirely by
            // calling LetsGo.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The inner try separates failures in the template itself, logged as activity
                    // errors, from failures in the automation code, which the outer catch logs; a
                    // base failure does not stop the flow check below.
                    try
                    {
                        base.Intro();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 is where each state reports itself to the automation's
                            // flow check.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(2)]
        public void Play()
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
                        base.Play();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Keeps _waitForEnabled in step with whether the activity currently
                            // accepts user input, so the automation only acts while a real user
                            // could.
                            UserInputEnabled += (sender, args) => _waitForEnabled = true;
                            UserInputDisabled += (sender, args) => _waitForEnabled = false;
                            break;
                        case 4:
                            if (_waitForEnabled)
                            {
                                switch (_dragCount)
                                {
                                     case 0:
                                        // Snapshots all test options once; the later phases work
                                        // only on these lists, not on the live component list.
                                        ClickEachOptionList = new List<IDragAndDropOption>();
                                        EnabledOptionsList = new List<IDragAndDropOption>();
                                        foreach (IDragAndDropOption option in Test_dragAndDropComponent.TestOptions)
                                        {
                                            ClickEachOptionList.Add(option);
                                            if (option.IsEnabled)
                                            {
                                                EnabledOptionsList.Add(option);
                                            }
                                        }
                                        _dragCount = 1;
                                        break;
                                     case 1:
                                        // Removes and returns the next queued option, or null once
                                        // the queue is empty. With 3 options, _boxCount is 0, 1
                                        // and 2 on the clicking passes and reaches 3; the next
                                        // pass gets null, the 3 < 3 test fails, and sorting
                                        // begins.
                                        _currentOption = GetNextDragAndDropOption();
                                        if (_boxCount < Test_dragAndDropComponent.TestOptions.Count)
                                        {
                                            _dragCount = 2;
                                        }
                                        else
                                        {
                                            _dragCount = 3;
                                        }
                                        break;
                                    case 2:
                                        // If a click is still in progress, the button is released
                                        // and the click on the option waits for a later call.
                                        if (_automation.Controller.IsProcessingClick)
                                        {
                                            _automation.Controller.ReleaseMouseButton(0);
                                        }
                                        else
                                        {
                                            if (_boxCount <= Test_dragAndDropComponent.TestOptions.Count)
                                            {
                                                _automation.Controller.ClickOnSprite(_currentOption.Sprite);
                                                _dragCount = 1;
                                                _boxCount++;
                                            }
                                        }
                                        break;
                                    case 3:
                                        //Send the balls to a box
                                        _startTime = _dateTime.Now;
                                        // Sorting waits until the component reports that movement
                                        // has started, or until an incorrect answer has been
                                        // flagged for the automation.
                                        if (Test_dragAndDropComponent.MovementStarted || Test_automationIncorrect)
                                        {
                                            switch (_moveBall)
                                            {
                                                case 0:
                                                    if (_automation.TestMode == TestModes.InBasket)
                                                    {
                                                        // Both modes start at the last enabled ball, so
                                                        // balls are sorted from the end of the list toward
                                                        // index 0.
                                                        _currentBall = EnabledOptionsList.Count - 1;
                                                    }
                                                    else
                                                    {
                                                        _currentBall = (EnabledOptionsList.Count) - 1;
                                                    }
                                                    _moveBall = 1;
                                                    SetTargetEndPoints();
                                                    break;
                                                case 1:
                                                    if (_automation.TestMode == TestModes.InBasket)
                                                    {
                                                        // InBasket drags each ball to the target matching
                                                        // its TargetID; OutBasket uses the two-pass routine
                                                        // in SelectIncorrectBalls.
                                                        SelectBalls();
                                                    }
                                                    if (_automation.TestMode == TestModes.OutBasket)
                                                    {
                                                        SelectIncorrectBalls();
                                                    }
                                                    break;
                                                case 2:
                                                    // Checks the code left by the last drag; the ball
                                                    // number and TargetID in the message come from
                                                    // TestOptions at the same index as _currentBall.
                                                    if (_answer == 1 && _automation.TestMode == TestModes.OutBasket)
                                                    {
                                                        _logger.Error(
                                                            string.Format("**AUTOMATION TEST FAILED** - Correct Answer when Incorrect answer was expected for Ball #({0}), ({1})", (_currentBall), (Test_dragAndDropComponent.TestOptions[_currentBall].TargetID)));
                                                        _passed = false;
                                                    }
                                                    if (_answer == 2 && _automation.TestMode == TestModes.InBasket)
                                                    {
                                                        _logger.Error(
                                                            string.Format("**AUTOMATION TEST FAILED** - In Wrong Answer when Correct answer was expected for Ball #({0}), ({1})", (_currentBall), (Test_dragAndDropComponent.TestOptions[_currentBall].TargetID)));
                                                        _passed = false;
                                                    }
                                                    // Only InBasket steps to the previous ball here;
                                                    // OutBasket decrements inside SelectIncorrectBalls
                                                    // when it starts its second drag.
                                                    if (_automation.TestMode == TestModes.InBasket)
                                                    {
                                                        _currentBall--;
                                                    }
                                                    // Returning to 1 starts the next ball; once
                                                    // _currentBall is below zero, SelectBalls' guard
                                                    // makes later calls do nothing.
                                                    _moveBall = 1;
                                                    break;
                                            }
                                        }
                                        break;
                                }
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

        [State(3)]
        public void Review()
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
                        // The Review, Reward and EndActivity states share Intro's pattern: the
                        // base runs first, and interaction 0 reports the state to the flow check.
                        base.Review();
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
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(4)]
        public void Reward()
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
                        base.Reward();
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
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State(5)]
        public void EndActivity()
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
                        base.EndActivity();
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
                        // Interaction 3 runs a four-step sequence across successive calls, keyed
                        // by _automation.State: it first verifies the flow (which may turn _passed
                        // false), then logs, then posts, then marks the result as posted.
                        case 3:
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode + ", Dataset: " + DataSet, false);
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
                                // After posting, every later call at this interaction hands
                                // control back to the automation.
                                _automation.AutomationLetsGo(this);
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


        [State(-9999)]
        public void RewardScreenState()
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
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // The reward screen only hands control back when it reaches interaction
                        // 53; other interactions just let the base run.
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Removes and returns the first element of ClickEachOptionList, or returns null when the
        /// list is empty. Removing inside the foreach does not trip the list enumerator's
        /// modification check, because the method returns before the enumerator advances again.
        /// </summary>
        public IDragAndDropOption GetEnabledBalls()
        {
            foreach (var option in ClickEachOptionList)
            {
                ClickEachOptionList.Remove(option);
                return option;
            }
            return null;
        }

        /// <summary>
        /// Same logic as GetEnabledBalls; this is the version Play uses to take options one per
        /// call in phase 1.
        /// </summary>
        public IDragAndDropOption GetNextDragAndDropOption()
        {
            foreach (var option in ClickEachOptionList)
            {
                ClickEachOptionList.Remove(option);
                return option;
            }
            return null;
        }

        public IDragAndDropOption GetOptionFromStringId(string stringId)
        {
            // Returns the first option whose TargetID equals the given string, or null for a null
            // argument or when nothing matches.
            return stringId == null ? null : Test_dragAndDropComponent.TestOptions.Find((d) => d.TargetID == stringId);
        }

        public IDragAndDropTarget GetTargetFromStringId(string stringId)
        {
            // Returns the first target whose ID matches, or null for a null argument or when
            // nothing matches.
            return stringId == null ? null : Test_dragAndDropComponent.TestTargets.Find((d) => d.ID == stringId);
        }


        private bool AllBallsOnScreen()
        {
            // Uses the same inclusive 0–800 by 0–600 bounds as IsBallOnScreen; an empty list
            // counts as all on screen.
            for (int i = 0; i < EnabledOptionsList.Count; i++)
            {
                Point location = EnabledOptionsList[i].Location;
                if (location.X < 0 || location.X > 800 || location.Y < 0 || location.Y > 600)
                    return false;
            }
            return true;
        }

        private static bool IsBallOnScreen(Point ballLocation)
        {
            // The bounds are inclusive, so (800, 600) counts as on screen and (801, 0) does not.
            return !(ballLocation.X < 0) && !(ballLocation.X > 800) && !(ballLocation.Y < 0) && !(ballLocation.Y > 600);
        }

        private void SetTargetEndPoints()
        {
            // Requires at least two targets; the code treats index 0 as the left target and index
            // 1 as the right one.
            _endPointLeft = Test_dragAndDropComponent.TestTargets[0].Location;
            _endPointRight = Test_dragAndDropComponent.TestTargets[1].Location;
        }

        public void SelectBalls()
        {
            // Each call does one step: on the first call for a ball it chooses the drop point and
            // presses on the ball, and on later calls it walks the pointer until the drop
            // completes.
            if (_currentBall >= 0 && Test_dragAndDropComponent.MovementStarted)
            {
                if (!_automation.Controller.IsProcessingClick && !_movingBall)
                {
                    // A ball belonging to target 0 goes to target 0 in InBasket mode and to target
                    // 1 in OutBasket mode.
                    if (EnabledOptionsList[_currentBall].TargetID == Test_dragAndDropComponent.TestTargets[0].ID)
                    {
                        if (_automation.TestMode == TestModes.InBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[0].Location;
                            _correctAnswerExpected = true;
                        }
                        if (_automation.TestMode == TestModes.OutBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[1].Location;
                            _correctAnswerExpected = false;
                            Target = 1;
                        }
                    }
                    else
                    {
                        // The two if/else pairs both run, so for a ball of the other target
                        // InBasket ends with _answer 0 (its 1 is replaced by the second pair's
                        // else) and OutBasket ends with 2.
                        if (_automation.TestMode == TestModes.InBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[1].Location;
                            _answer = 1;
                        }
                        else
                        {
                            _answer = 0;
                        }
                        if (_automation.TestMode == TestModes.OutBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[0].Location;
                            _answer = 2;
                            Target = 2;
                        }
                        else
                        {
                            _answer = 0;
                        }
                    }

                    // Aims at the centre of the drop target using target 0's size. For example, a
                    // target at (100, 200) that is 80 wide and 60 high gives (140, 230).
                    _endPoint.Y += Test_dragAndDropComponent.TestTargets[0].Height*0.5D;
                    _endPoint.X += Test_dragAndDropComponent.TestTargets[0].Width*0.5D;
                    // If the ball is off screen, nothing is pressed and the same ball is tried
                    // again on the next call.
                    if (IsBallOnScreen(EnabledOptionsList[_currentBall].Location))
                    {
                        EnabledOptionsList[_currentBall].StopMovement();
                        // The ball is stopped and sent to the fixed spot (50, 20). The press lands
                        // at its centre, so a 40 by 40 ball gives (70, 40).
                        Point location = new Point {X = 50, Y = 20};
                        EnabledOptionsList[_currentBall].InputSprite.MoveTo(location, 10f, EaseType.Linear);
                        EnabledOptionsList[_currentBall].Highlight(.3f);
                        _beginPoint = new Point(location.X + (EnabledOptionsList[_currentBall].Width/2),
                                                location.Y + (EnabledOptionsList[_currentBall].Height/2));
                        _automation.Controller.ClickOnPoint(_beginPoint);
                        _movingBall = true;
                    }
                }
                else
                {
                    // WalkToPoint is repeated on each call until it returns true; the button is
                    // then released over the target and the result check runs next.
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2))
                    {
                        _automation.Controller.ReleaseMouseButton(0);
                        _movingBall = false;
                        // A handler is added after every completed drop; it sets _waitForAnswer
                        // when the component raises IncorrectSubmitted.
                        Test_dragAndDropComponent.IncorrectSubmitted += (sender, args) => _waitForAnswer = true;
                        _moveBall = 2;
                    }
                }
            }
        }

        public void SelectIncorrectBalls()
        {
            // Because && binds tighter than ||, the test reads (_currentBall >= 0 &&
            // MovementStarted) || Test_automationIncorrect.
            if (_currentBall >= 0 && Test_dragAndDropComponent.MovementStarted || Test_automationIncorrect)
            {
                if (!_automation.Controller.IsProcessingClick && !_movingBall)
                {
                    // Pass one sends a ball to the wrong target: target-0 balls go to target 1
                    // with Target = 1, and the others go to target 0 with Target = 2.
                    if (EnabledOptionsList[_currentBall].TargetID == Test_dragAndDropComponent.TestTargets[0].ID)
                    {
                        if (_automation.TestMode == TestModes.InBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[0].Location;
                            _answer = 1;
                        }
                        else
                        {
                            _answer = 0;
                        }
                        if (_automation.TestMode == TestModes.OutBasket && _firstPass == 0)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[1].Location;
                            _answer = 2;
                            Target = 1;
                        }
                    }
                    else
                    {
                        if (_automation.TestMode == TestModes.InBasket)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[1].Location;
                            _correctAnswerExpected = true;
                        }
                        if (_automation.TestMode == TestModes.OutBasket && _firstPass == 0)
                        {
                            _endPoint = Test_dragAndDropComponent.TestTargets[0].Location;
                            _correctAnswerExpected = false;
                            Target = 2;
                        }
                        else
                        {
                            _answer = 0;
                        }
                    }

                    // This centre offset matters only on the first pass; the second pass sets
                    // _endPoint again from the highlighted target's own size.
                    _endPoint.Y += Test_dragAndDropComponent.TestTargets[0].Height * 0.5D;
                    _endPoint.X += Test_dragAndDropComponent.TestTargets[0].Width * 0.5D;
                    if (IsBallOnScreen(EnabledOptionsList[_currentBall].Location))
                    {
                        // The first pass only runs while no incorrect answer is flagged, and it
                        // sets _firstPass to 1 so the next flagged answer triggers pass two.
                        if (!Test_automationIncorrect && _firstPass == 0)
                        {
                            EnabledOptionsList[_currentBall].StopMovement();
                            Point location = new Point { X = 50, Y = 20 };
                            EnabledOptionsList[_currentBall].InputSprite.MoveTo(location, 10f, EaseType.Linear);
                            EnabledOptionsList[_currentBall].Highlight(.3f);
                            _beginPoint = new Point(location.X + (EnabledOptionsList[_currentBall].InputSprite.Width / 2),
                                                    location.Y + (EnabledOptionsList[_currentBall].InputSprite.Height / 2));
                            _automation.Controller.ClickOnPoint(_beginPoint);
                            _movingBall = true;
                            _firstPass = 1;
                        }
                        if (Test_automationIncorrect && _firstPass == 1)
                        {
                            // Pass two starts once Test_automationIncorrect is set and the ball's
                            // proper target is highlighted. It presses at (330, 180) plus half the
                            // sprite's size and carries the ball to that target's centre.
                            if (Test_dragAndDropComponent.TestTargets[0].IsHighlighted && Target == 1)
                            {
                                EnabledOptionsList[_currentBall].StopMovement();
                                Point location = new Point { X = 330, Y = 180 };
                                EnabledOptionsList[_currentBall].Highlight(.3f);
                                _beginPoint = new Point(location.X + (EnabledOptionsList[_currentBall].InputSprite.Width / 2),
                                                        location.Y + (EnabledOptionsList[_currentBall].InputSprite.Height / 2));
                                _automation.Controller.ClickOnPoint(_beginPoint);
                                _movingBall = true;
                                _endPoint = new Point(Test_dragAndDropComponent.TestTargets[0].Location.X + (Test_dragAndDropComponent.TestTargets[0].Width / 2),
                                                Test_dragAndDropComponent.TestTargets[0].Location.Y + (Test_dragAndDropComponent.TestTargets[0].Height / 2));
                                // The counters are reset and the next ball is selected before this
                                // drag finishes; the walking branch below completes the drop.
                                _firstPass = 0;
                                Target = 0;
                                _currentBall--;
                            }
                            if (Test_dragAndDropComponent.TestTargets[1].IsHighlighted && Target == 2)
                            {
                                EnabledOptionsList[_currentBall].StopMovement();
                                Point location = new Point { X = 330, Y = 180 };
                                EnabledOptionsList[_currentBall].Highlight(.3f);
                                _beginPoint = new Point(location.X + (EnabledOptionsList[_currentBall].InputSprite.Width / 2),
                                                        location.Y + (EnabledOptionsList[_currentBall].InputSprite.Height / 2));
                                _automation.Controller.ClickOnPoint(_beginPoint);
                                _movingBall = true;
                                _endPoint = new Point(Test_dragAndDropComponent.TestTargets[1].Location.X + (Test_dragAndDropComponent.TestTargets[1].Width / 2),
                                                Test_dragAndDropComponent.TestTargets[1].Location.Y + (Test_dragAndDropComponent.TestTargets[1].Height / 2));
                                _firstPass = 0;
                                Target = 0;
                                _currentBall--;
                            }
                        }
                    }
                }
                else
                {
                    // Completing the drop clears Test_automationIncorrect, so the second pass for
                    // a ball can only start after the flag is set again.
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2))
                    {
                        _automation.Controller.ReleaseMouseButton(0);
                        Test_automationIncorrect = false;
                        _movingBall = false;
                        _moveBall = 2;
                    }
                }
            }
        }

        private void SetFlow()
        {
            // Fills the flow table with four entries, each starting as false; Reward's state
            // number 4 has no entry.
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2.0", false);
            _automation.Flow.Add("3.0", false);
            _automation.Flow.Add("5.0", false);
        }
    }
}
