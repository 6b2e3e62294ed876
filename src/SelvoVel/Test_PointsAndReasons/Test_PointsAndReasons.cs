/*
 * Drives a PointsAndReasons activity automatically by subclassing it. Each state handler first
 * runs the activity's own handler and then acts on the current interaction. The constructor
 * registers the states expected for the chosen test mode in the automation Flow. State 3 performs
 * drags step by step across calls through two small phase machines, dragCatDog and dragPicture,
 * which share the mouse flags and the begin and end points. Which picture goes to which table leg
 * comes from paired index lists chosen by test mode and question number; states 4 and 5 judge each
 * outcome against the mode, and state 6 posts the final verdict once.
 */
namespace SelvoVel.Test_PointsAndReasons
{
    using System;
    using System.Collections.Generic;
    using SelvoVel;
    using SelvoVel.PointsAndReasons;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Framework;
    using ValneRex.Sprites;

    /// <summary>
    /// Test program for PointsAndReasons activity.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.Emulation, true)]
    [AutomationMode(TestModes.Fast, true)]
    public class Test_PointsAndReasons : PointsAndReasons
    {
        #region Private Fields

        private readonly IAutomation _automation;
        /// <summary>
        /// Passed in by the caller and only stored here; no method in this class reads it.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Current mouse position during a drag. ClickOnSprite sets it, and WalkToPoint advances it
        /// in place through its ref argument on each call.
        /// </summary>
        private Point beginPoint;
        /// <summary>
        /// Guards Fin_State6 so the final result is posted at most once; later visits to that
        /// interaction call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Overall verdict. It starts true, is only ever cleared by the checks in Correct_State4
        /// and Incorrect_State5, and is then passed through VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// When true, the constructor adds a grid, a mouse indicator and verbose output, and the
        /// drag helpers log detail; nothing changes it at run time.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Together with _mouseWalkDone, selects the step inside phase 1 of both drag helpers. Both
        /// false means press on the sprite; pressed and not done means keep walking. Both are reset
        /// to false when a walk ends.
        /// </summary>
        private bool _mousePressed = false;
        private bool _mouseWalkDone = false;
        /// <summary>
        /// Phase of dragPicture: 0 computes the drop point and 1 presses and walks. It is reset to
        /// 0 when a new question starts.
        /// </summary>
        private int _switchDragPicture = 0;
        /// <summary>
        /// Phase of dragCatDog, with the same meaning of 0 and 1; it is never reset between
        /// questions.
        /// </summary>
        private int _switchDragCatDog = 0;
        /// <summary>
        /// Position in the current pair of order lists. It goes up by one after each completed
        /// picture drag and is reset to 0 on a new question; an index past the end of a list throws
        /// and is caught in NonGuidedPlay_State3.
        /// </summary>
        private int _choiceIndex = 0;
        /// <summary>
        /// Question number last seen from test_setNum; a change of test_setNum triggers the
        /// per-question reset in NonGuidedPlay_State3.
        /// </summary>
        private int _currentQuestion = 0;
        private Point endPoint;
        /// <summary>
        /// Index into test_theChoiceBoxes of the picture to drag next.
        /// </summary>
        private int _targetPictureIndex;
        /// <summary>
        /// Index into test_tableLegGraphics of the drop target. Legs 0 and 1 get an end point at X
        /// minus half the width, legs 2 and 3 at X plus half.
        /// </summary>
        private int _targetTableLegIndex;
        
        // State
        private int _currentInteraction = -1;

        // Extras
        private bool _incorrectCatDogPictureDone = false;
        /// <summary>
        /// Becomes true when the cat-and-dog drag finishes (the second one in Fast mode). From then
        /// on, interaction 3 of state 3 drags pictures.
        /// </summary>
        private bool _completedTutorial = false;
        /// <summary>
        /// Set in Incorrect_State5 and cleared per question. Correct_State4 treats four completed
        /// drags without it as a failure in Fast mode, and likewise for scripted-incorrect
        /// questions in Sequence mode.
        /// </summary>
        private bool _firstTimeIncorrect = false;

        // Lists used to pick which one to place and in which bucket
        private List<int> _correctOrder = new List<int>() { 0, 1, 2, 3 };                               // Order in which the pictures will be chosen
        /// <summary>
        /// Used in Emulation mode and for scripted-correct questions in Sequence mode. Entries pair
        /// by position, so choice n takes picture n to leg n; for example, choice 2 drags picture 2
        /// to leg 2.
        /// </summary>
        private List<int> _correctAnswerTableLegOrder = new List<int>() { 0, 1, 2, 3 };                 // Locations to place the pictures

        /// <summary>
        /// Used for questions other than the first in Fast mode and for scripted-incorrect ones in
        /// Sequence mode. Paired with the next list by position: pictures 4, 5 and 0 all go to leg
        /// 0, then pictures 1, 2 and 3 go to legs 1, 2 and 3.
        /// </summary>
        private List<int> _incorrectOrder = new List<int>() { 4, 5, 0, 1, 2, 3 };                       // Order in which the pictures will be chosen
        private List<int> _inCorrectAnswerTableLegOrder = new List<int>() { 0, 0, 0, 1, 2, 3 };         // Locations to place the pictures

        /// <summary>
        /// First-question variant, used when test_setNum is 0. Picture 0 goes to leg 0, then
        /// pictures 4, 5 and 1 all go to leg 1, then pictures 2 and 3 go to legs 2 and 3.
        /// </summary>
        private List<int> _inCorrectAnswersFirstQuestionOrder = new List<int>() { 0, 4, 5, 1, 2, 3 };   // Order in which the pictures will be chosen
        private List<int> _inCorrectAnswerFirstQuestionTableLegOrder = new List<int>() { 0, 1, 1, 1, 2, 3 }; // Locations to place the pictures  

        /// <summary>
        /// A dictionary created from a parsed string defining a script to guide testing.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Test_PointsAndReasons" /> class.
        /// </summary>
        /// <param name="dependencies">The <see cref="ActivityDependencies" /> for the activity.</param>
        /// <param name="auto">The automation instance.</param>
        public Test_PointsAndReasons(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            // Stores the automation and logger and registers this activity with the automation
            // before anything reads the test mode.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;

            // Debug aids, active only when _debug is set true in its declaration.
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
                _automation.Verbose = true;
            }

            // Registers the expected state keys for the current test mode. It must come after
            // _automation is assigned, because it reads TestMode and Flow through that field.
            SetFlow();
        }

        #endregion Public Constructors

        /// <summary>
        /// State 1 handler, following the pattern shared by every handler here. If the automation
        /// says to end, it calls LetsGo. Otherwise it runs the base handler inside its own try, so
        /// a product exception is logged as an activity error and the automation steps below still
        /// run. An outer try logs failures in the automation code itself.
        /// </summary>
        [State(1)]
        public void Introduction_State1()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Read before the base handler runs, so the switch below uses the interaction
                    // value from entry into this handler.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Introduction_State1();
                    }
                    catch (Exception e)
                    {
                        // Logged with the state and interaction at the time of the failure;
                        // execution falls through to the switch.
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Interaction 0: record which entry path is expected, verify the flow, and
                        // pick up the test script.
                        case 0:
                            // Check the path taken - dependent upon the setting of the Video Playback property
                            // which is in the mft file as IntroVideoIndex = {0/1}
                            if (test_showIntroVideo)
                            {
                                // With the intro video shown, key 1.0 is registered; otherwise key
                                // 7.0 is. Keys take the form state number then ".0". The
                                // ContainsKey check keeps a repeat visit from adding the same key
                                // twice.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 1)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 1), false);
                                }
                            }
                            else
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 7)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", 7), false);
                                }
                            }

                            // Called with the current state and interaction after the entry-path
                            // key is in place.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // The script is kept only when one exists and TestType lacks the
                            // Sequence flag. The bitwise test still matches when other flags are
                            // set alongside Sequence.
                            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                // This will have an empty list if there is no script found in the media folder
                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Catches failures from the switch above so that a bad automation step is
                    // logged rather than thrown back into the activity.
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State 2 runs no automated steps. EmptyAutomationState is handed the base handler
        /// together with the current state and interaction.
        /// </summary>
        [State(2)]
        public void Tutorial_State2()
        {
            // This activity is missing the Tutorial
            // Stand in place for the missing Tutorial
            _automation.EmptyAutomationState(base.Tutorial_State2, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// State 3, non-guided play. Interaction 0 resets the per-question counters. Interaction 3
        /// advances a drag by one step per call, so a full drag spans several calls.
        /// </summary>
        [State(3)]
        public void NonGuidedPlay_State3()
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
                        base.NonGuidedPlay_State3();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Flow is verified at the start of every question, before the counters
                            // below are checked.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            _logger.Info(string.Format("@@@@ DEBUG @@@@ Question Number: {0} >> Dataset: {1} >> TestMode: {2}", test_setNum, DataSet, _automation.TestMode));

                            // Get ready for the next activity - we reset these as there are multiple activities i
                            // in the one DataSet and without a reset it will carry over the next activity
                            if (_currentQuestion != test_setNum)
                            {
                                // Only a change of test_setNum resets these. Since
                                // _currentQuestion starts at 0, entering question 0 first resets
                                // nothing, but the starting values are already 0 and false.
                                // _switchDragCatDog and _completedTutorial are left alone, so the
                                // cat-and-dog drag is not repeated on later questions.
                                _currentQuestion = test_setNum;
                                _switchDragPicture = 0;
                                _choiceIndex = 0; 
                                _targetPictureIndex = 0;
                                _targetTableLegIndex = 0;
                                _firstTimeIncorrect = false;
                            }
                            break;

                        case 3:
                            // Pictures are dragged when there is no intro video, or once the
                            // cat-and-dog drag has finished; otherwise the cat-and-dog drag comes
                            // first.
                            if (!test_showIntroVideo || _completedTutorial)
                            {
                                // Dragging the real Pictures
                                try 
                                { 
                                    // Target indices are read again on every call at interaction
                                    // 3, even partway through a drag, from the list pair selected
                                    // by mode. A mode other than these three leaves them
                                    // unchanged.
                                    if (_automation.TestMode == TestModes.Emulation)
                                    {
                                        _targetPictureIndex = _correctOrder[_choiceIndex];
                                        _targetTableLegIndex = _correctAnswerTableLegOrder[_choiceIndex];
                                    }

                                    if (_automation.TestMode == TestModes.Fast)
                                    {
                                        // Question 0 uses the first-question lists and every other
                                        // question uses the general incorrect lists. For example,
                                        // with _choiceIndex 1, question 0 gives picture 4 and leg
                                        // 1, while question 2 gives picture 5 and leg 0.
                                        if (test_setNum == 0)
                                        {
                                            _targetPictureIndex = _inCorrectAnswersFirstQuestionOrder[_choiceIndex];
                                            _targetTableLegIndex = _inCorrectAnswerFirstQuestionTableLegOrder[_choiceIndex];
                                        }
                                        else
                                        {
                                            _targetPictureIndex = _incorrectOrder[_choiceIndex];
                                            _targetTableLegIndex = _inCorrectAnswerTableLegOrder[_choiceIndex];
                                        }
                                    }
                                    
                                    if (_automation.TestMode == TestModes.Sequence)
                                    {
                                        // GetAnswer, keyed by the question number as a string,
                                        // picks the correct lists when true and an incorrect pair
                                        // when false.
                                        if (_automation.GetAnswer(_currentQuestion.ToString()))
                                        {
                                            _targetPictureIndex = _correctOrder[_choiceIndex];
                                            _targetTableLegIndex = _correctAnswerTableLegOrder[_choiceIndex];
                                        }
                                        else
                                        {
                                            if (test_setNum == 0)
                                            {
                                                _targetPictureIndex = _inCorrectAnswersFirstQuestionOrder[_choiceIndex];
                                                _targetTableLegIndex = _inCorrectAnswerFirstQuestionTableLegOrder[_choiceIndex];
                                            }
                                            else
                                            {
                                                _targetPictureIndex = _incorrectOrder[_choiceIndex];
                                                _targetTableLegIndex = _inCorrectAnswerTableLegOrder[_choiceIndex];
                                            }

                                            // A scripted-incorrect answer makes state 5 expected,
                                            // so its key is added here, once, rather than in
                                            // SetFlow.
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                            {
                                                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                            }
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                   // An exception here, such as _choiceIndex reaching 4 on the
                                   // four-entry correct lists, marks the test failed and asks it
                                   // to end. dragPicture below still runs on this call with the
                                   // targets it already had.
                                   _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                                            StateManager.State, StateManager.Interaction, ex.Message));
                                           _logger.Error(string.Format("Failure due to index out of bounds. This means at least one target was not " +
                                            "hit with a choice and we looped through one too many times. Dataset {0} >> Question {1}", DataSet, test_setNum));
                                                        _logger.Error(ex.StackTrace);
                                            _automation.Passed = false;
                                       _automation.EndTest = true;
                                }

                                // One step of the picture drag; its phase is carried across calls
                                // in _switchDragPicture.
                                dragPicture();
                            }
                            else
                            {
                                // Dragging the cat and dog
                                if (_automation.TestMode == TestModes.Emulation)
                                {
                                    // Emulation and Sequence drag the cat picture once. Fast drags
                                    // the dog picture first and the cat picture second, because
                                    // dragCatDog sets _incorrectCatDogPictureDone after the first
                                    // drag finishes.
                                    dragCatDog(test_catPicGraphic);
                                }

                                if (_automation.TestMode == TestModes.Fast)
                                {
                                    if (!_incorrectCatDogPictureDone)
                                    {
                                        dragCatDog(test_dogPicGraphic);
                                    }
                                    else
                                    {
                                        dragCatDog(test_catPicGraphic);
                                    }
                                }

                                if (_automation.TestMode == TestModes.Sequence)
                                {
                                    dragCatDog(test_catPicGraphic);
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

        /// <summary>
        /// State 4, correct outcome. It hides the base Correct_State4 with new, and the base call
        /// inside still runs the activity's own handling.
        /// </summary>
        [State(4)]
        public new void Correct_State4()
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
                        base.Correct_State4();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
            
                    switch (_currentInteraction)
                    {
                        case 0:
                            // _choiceIndex is 4 once four picture drags have completed on the
                            // current question; that count is what the checks below compare
                            // against.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // In TestMode Fast we should be getting the incorrect answer on the first time, so
                            // reaching this point with all choices made and no incorrect answer is a Fail.
                            if (_automation.TestMode == TestModes.Fast && _choiceIndex == 4 && !_firstTimeIncorrect)
                            {
                                _logger.Error(string.Format("Test FAILED in TestMode = {0}. All answers selected were correct and there should have been " +
                                    "at least one incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ", 
                                    _automation.TestMode, StateManager.State, test_setNum, DataSet));
                                
                                _passed = false;
                            }

                            // In TestMode Sequence we should be getting the incorrect answer on the first time and thereafter we
                            // wont be as it will respond with the correct answer so this is incorrect and its a Fail.
                            if (_automation.TestMode == TestModes.Sequence)
                            {
                                // Sequence mode applies the same check, but only to questions
                                // scripted as incorrect. For example, GetAnswer false, four drags
                                // done and no visit to state 5 clears _passed.
                                if (!_automation.GetAnswer(_currentQuestion.ToString()) && _choiceIndex == 4 && !_firstTimeIncorrect)
                                {
                                    _logger.Error(string.Format("Test FAILED in TestMode = {0}. All answers selected were correct and there should have been " +
                                    "at least one incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ", 
                                    _automation.TestMode, StateManager.State, test_setNum, DataSet));
                                
                                    _passed = false;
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

        /// <summary>
        /// State 5, incorrect outcome. Emulation always fails here, and Sequence fails when the
        /// question is scripted correct. _firstTimeIncorrect records the visit for Correct_State4.
        /// </summary>
        [State(5)]
        public new void Incorrect_State5()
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
                        base.Incorrect_State5();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // In TestMode Emulation we should never get the incorrect answer.
                            if (_automation.TestMode == TestModes.Emulation)
                            {
                                _logger.Error(string.Format("Test FAILED in TestMode = {0}. Incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ", 
                                _automation.TestMode, StateManager.State, test_setNum, DataSet));
                                _passed = false;
                            }

                            // In TestMode Sequence an incorrect answer is only expected when the answer for this question is set to incorrect.
                            if (_automation.TestMode == TestModes.Sequence)
                            {
                                if (_automation.GetAnswer(_currentQuestion.ToString()))
                                {
                                    _logger.Error(string.Format("Test FAILED in TestMode = {0}. Incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ", 
                                    _automation.TestMode, StateManager.State, test_setNum, DataSet));
                                    _passed = false;
                                }
                            }

                            // Set in Fast mode, or in any other mode when the current question is
                            // scripted incorrect. Because || short-circuits, GetAnswer is not
                            // called in Fast mode.
                            if ((_automation.TestMode == TestModes.Fast) || (!_automation.GetAnswer(_currentQuestion.ToString())))
                            {
                                _firstTimeIncorrect = true;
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

        /// <summary>
        /// State 6, finish: interaction 0 verifies the flow, and interaction 5 posts the result or,
        /// on later visits, moves the activity on.
        /// </summary>
        [State(6)]
        public new void Fin_State6()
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
                        base.Fin_State6();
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
                            if (!_posted)
                            {
                                // The local verdict is folded into the final flow check, and the
                                // returned value is what gets logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                // Set before posting, so a second arrival at interaction 5 takes
                                // the else branch rather than posting again.
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);

                                _automation.PostFinalResult(_passed);

                                if (_debug)
                                {
                                    _logger.Info("<>><><><><><><><><><> Ending Question Number " + test_setNum + " in Dataset " + DataSet + " <>><><><><><><><><><>");
                                }
                            }
                            else
                            {
                                // Reached only after the result has been posted once.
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

        /// <summary>
        /// State 7 runs no automated steps; the base SansIntro_State7 is handed to
        /// EmptyAutomationState. Its key 7.0 is registered by Introduction_State1 when there is no
        /// intro video.
        /// </summary>
        [State(7)]
        public new void SansIntroductionState7()
        {
            // This activity is missing the SansIntroduction Flow
            // Stand in place for the missing SansIntroduction flow
            _automation.EmptyAutomationState(base.SansIntro_State7, StateManager.State, StateManager.Interaction);
        }

        #region Private Methods

        /// <summary>
        /// Helper method to drag graphics to responses.
        /// </summary>    
        private void dragCatDog(ISprite catDogSprite)
        {
            // Two-phase drag of the given sprite onto the speech bubble, one step per call. Phase
            // 0 computes the end point. Phase 1 presses on the sprite on its first call, then
            // walks toward the end point on each later call until WalkToPoint reports arrival,
            // when it releases the button and returns to phase 0.
            switch (_switchDragCatDog)
            {
                case 0:
                        if (_debug)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragCatDog() -- Test.Mode = {0}", _automation.TestMode));
                        }
                        // End point is X plus half the width and Y plus half the height of the
                        // speech bubble. For example, X 100, width 60, Y 40 and height 20 give
                        // (130, 50).
                        endPoint = new Point(test_speechBubbleGraphic.X + test_speechBubbleGraphic.Width / 2, test_speechBubbleGraphic.Y + test_speechBubbleGraphic.Height / 2);
                        _switchDragCatDog = 1;
                    break;
                case 1:
                    if ((!_mousePressed) && (!_mouseWalkDone))
                    {
                        if (_debug)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 1 of dragCatDog() -- Setting beginning point -- Test.Mode = {0}",
                                _automation.TestMode));
                        }
                        // ClickOnSprite presses on the sprite and returns the point that becomes
                        // the start of the walk.
                        this.beginPoint = _automation.Controller.ClickOnSprite(catDogSprite);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && (!_mouseWalkDone))
                    {
                        // WalkToPoint moves beginPoint by reference toward endPoint. A false
                        // result leaves both flags as they are, so the next call continues the
                        // walk.
                        if (_automation.Controller.WalkToPoint(ref this.beginPoint, this.endPoint))
                        {
                            // Both flags go back to false so the next drag starts with a fresh
                            // press.
                            _mouseWalkDone = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton();

                            if (_debug)
                            {
                                _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 1 of dragCatDog() -- Moved graphic and releasing mouse -- Test.Mode = {0}",
                                    _automation.TestMode));
                            }
                            _switchDragCatDog = 0;

                            // In TestMode Fast we need to hit the catDog button two times - once for the incorrect that 
                            // we are interested in and one for the correct that we want for the rest of the test.
                            if (_automation.TestMode == TestModes.Fast)
                            {
                                // In Fast mode the first finished drag only marks the dog drag as
                                // done, and the second one completes the step; other modes
                                // complete it after one drag.
                                if (!_incorrectCatDogPictureDone)
                                {
                                    _incorrectCatDogPictureDone = true;
                                }
                                else
                                {
                                    _completedTutorial = true;
                                }
                            }
                            else
                            {
                                _completedTutorial = true;
                            }
                        }
                    }
                    break;
            }
        }

        private void dragPicture()
        {
            // Same two-phase pattern as dragCatDog, dragging choice box _targetPictureIndex to
            // table leg _targetTableLegIndex. A completed drag advances _choiceIndex, so the next
            // call at interaction 3 reads the next pair from the lists.
            switch (_switchDragPicture)
            {
                case 0:
                    // Get the mouse over the picture and click.
                    if (_debug)
                    {
                        _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Test.Mode = {0}", _automation.TestMode));

                        // Debug-only logging of the target leg's geometry and of the choice box
                        // with the same index as that leg, for legs 0 to 3.
                        if (_targetTableLegIndex == 0)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 0 >> Target 0 >> Table Leg 0 ===============================");
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 0 Location = {0}", test_tableLegGraphics[0].Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 0 Width = {0}", test_tableLegGraphics[0].Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 0 Height = {0}", test_tableLegGraphics[0].Height));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 0 RegPoint = {0}", test_tableLegGraphics[0].RegPoint));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 0 ScreenRect = {0}", test_tableLegGraphics[0].ScreenRect.Center));
                            _logger.Info("@@@@ DEBUG @@@@ ====================================================");

                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 Location = {0}", test_theChoiceBoxes[0].TheBox.Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 X / y = {0} , {1}", test_theChoiceBoxes[0].TheBox.X , test_theChoiceBoxes[0].TheBox.Y));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 Width = {0}", test_theChoiceBoxes[0].TheBox.Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 Height = {0}", test_theChoiceBoxes[0].TheBox.Height));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 RegPoint = {0}", test_theChoiceBoxes[0].TheBox.RegPoint));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 0 ScreenRect = {0}", test_theChoiceBoxes[0].TheBox.ScreenRect ));
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                        }
                        
                        if(_targetTableLegIndex == 1)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ ===================== Choice 1 >> " +
                                "Target 1 >> Table Leg 1 >> Dataset {0} >> Question {1}  ===============================",
                                DataSet, test_setNum));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 1 Location = {0}", test_tableLegGraphics[1].Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 1 Width = {0}", test_tableLegGraphics[1].Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 1 Height = {0}", test_tableLegGraphics[1].Height));
                            _logger.Info("@@@@ DEBUG @@@@ ====================================================");

                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 1 Location = {0}", test_theChoiceBoxes[1].TheBox.Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 1 Width = {0}", test_theChoiceBoxes[1].TheBox.Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 1 Height = {0}", test_theChoiceBoxes[1].TheBox.Height));
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                        }

                        if (_targetTableLegIndex == 2)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ ===================== Choice 2 >> Target " +
                                "2 >> Table Leg 2 >> Dataset {0} >> Question {1}  ===============================",
                                DataSet, test_setNum));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 2 Location = {0}", test_tableLegGraphics[2].Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 2 Width = {0}", test_tableLegGraphics[2].Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 2 Height = {0}", test_tableLegGraphics[2].Height));
                            _logger.Info("@@@@ DEBUG @@@@ ====================================================");

                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 2 Location = {0}", test_theChoiceBoxes[2].TheBox.Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 2 Width = {0}", test_theChoiceBoxes[2].TheBox.Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 2 Height = {0}", test_theChoiceBoxes[2].TheBox.Height));
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                        }

                        if (_targetTableLegIndex == 3)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ ===================== Choice 3 " +
                                ">> Target 3 >> Table Leg 3  >> Dataset {0} >> Question {1}  ===============================",
                                DataSet, test_setNum));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 3 Location = {0}", test_tableLegGraphics[3].Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 3 Width = {0}", test_tableLegGraphics[3].Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Table Leg 3 Height = {0}", test_tableLegGraphics[3].Height));
                            _logger.Info("@@@@ DEBUG @@@@ ====================================================");

                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 3 Location = {0}", test_theChoiceBoxes[3].TheBox.Location));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 3 Width = {0}", test_theChoiceBoxes[3].TheBox.Width));
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 0 of dragPicture() -- Choice 3 Height = {0}", test_theChoiceBoxes[3].TheBox.Height));
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                            _logger.Info("@@@@ DEBUG @@@@ ");
                        }
                    }

                    // Check if need to release the click on the picture.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        // A press still held from an earlier step is released before a new drag
                        // begins.
                        _automation.Controller.ReleaseMouseButton();
                    }

                    // Legs 0 and 1 aim at X minus half the width, and legs 2 and 3 at X plus half,
                    // both at the leg's Y. For example, X 300 and width 80 give 260 or 340.
                    if (_targetTableLegIndex <= 1)         
                    {
                        endPoint = new Point(test_tableLegGraphics[_targetTableLegIndex].X - test_tableLegGraphics[_targetTableLegIndex].Width/2, test_tableLegGraphics[_targetTableLegIndex].Y);
                    }
                    else
                    {
                        endPoint = new Point(test_tableLegGraphics[_targetTableLegIndex].X+test_tableLegGraphics[_targetTableLegIndex].Width/2, test_tableLegGraphics[_targetTableLegIndex].Y);
                    }
                    // The next call moves to phase 1 using this end point.
                    _switchDragPicture = 1;
                    break;
                case 1:
                    if ((!_mousePressed) && (!_mouseWalkDone))
                    {
                        if (_debug)
                        {
                            _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 1 of dragPicture() -- Setting beginning point -- Test.Mode = {0}",
                                _automation.TestMode));
                        }
                        // The choice box is picked by _targetPictureIndex, so the picture and the
                        // leg come from two separate lists at the same position.
                        this.beginPoint = _automation.Controller.ClickOnSprite(this.test_theChoiceBoxes[_targetPictureIndex].TheBox);
                        _mousePressed = true;
                        _mouseWalkDone = false;
                    }
                    else if (_mousePressed && (!_mouseWalkDone))
                    {
                        if (_automation.Controller.WalkToPoint(ref this.beginPoint, this.endPoint, 12))
                        {
                            _mouseWalkDone = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton();

                            if (_debug)
                            {
                                _logger.Info(string.Format("@@@@ DEBUG @@@@ CASE 1 of dragPicture() -- Moved graphic and releasing mouse -- Test.Mode = {0}", 
                                    _automation.TestMode));
                            }

                            // Counted only after the release, so an unfinished drag never advances
                            // the lists. After the fourth release, _choiceIndex is 4, the value
                            // Correct_State4 checks.
                            _choiceIndex += 1;
                            _switchDragPicture = 0;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Due to differences in Tutorial Flow we need to add the appropriate flow to the Flow Dictionary.
        /// </summary>
        private void SetFlow()
        {
            // TestModes.Emulation = Simple paths through the activity with correct responses only
            if (_automation.TestMode == TestModes.Emulation)
            {
                // Emulation expects states 2, 3, 4 and 6, each added as a key of the state number
                // plus ".0" with the value false. This runs once, from the constructor, while
                // Introduction_State1 adds 1.0 or 7.0 behind a ContainsKey guard.
                _automation.Flow.Add(string.Format("{0}.0", 2), false);

                _automation.Flow.Add(string.Format("{0}.0", 3), false);

                _automation.Flow.Add(string.Format("{0}.0", 4), false);

                // Path to End - State 6
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }

            // TestModes.Fast = Getting incorrect responses, but only once - and progressing through an easy path.
            if (_automation.TestMode == TestModes.Fast)
            {
                // Fast mode also expects state 5 from the start, since its picture drags always
                // use the incorrect-order lists.
                _automation.Flow.Add(string.Format("{0}.0", 2), false);

                _automation.Flow.Add(string.Format("{0}.0", 3), false);

                _automation.Flow.Add(string.Format("{0}.0", 4), false);

                // Incorrect response state
                _automation.Flow.Add(string.Format("{0}.0", 5), false);

                // Path to End - State 6
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }

            // TestModes.Sequence = Responses follow the scripted answers; the incorrect state is added when needed
            if (_automation.TestMode == TestModes.Sequence)
            {
                // Sequence mode leaves out state 5 here; NonGuidedPlay_State3 adds it only when a
                // question's scripted answer is incorrect.
                _automation.Flow.Add(string.Format("{0}.0", 2), false);

                _automation.Flow.Add(string.Format("{0}.0", 3), false);

                _automation.Flow.Add(string.Format("{0}.0", 4), false);

                // Path to End - State 6
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }
        }

        #endregion Private Methods
    }
}
