/*
 * Drives the TimeSeekers activity through a scripted test run and checks the result by subclassing
 * it. Each [State(n)] method is called for one state of the activity. Most of them first call the
 * matching base state method, then act on particular interaction numbers: they verify the flow,
 * click the story's next-page button, drag a word into a sentence blank, or post the final
 * pass/fail result. The constructor registers the object with the automation service and fills
 * `_automation.Flow` with the expected state sequence for the current TestMode and DataSet. The
 * state methods share several fields. `answerCorrect`, set in State1, decides whether
 * SelectIGraphic drags the right or wrong word. `currentAnswer` records which kind of word was
 * dropped, and States 6 and 7 check it. `_timesThrough` counts finished drops, and State12
 * compares it with the sentence count before the result is posted once, guarded by `_posted`.
 */
using System;
using SelvoVel.TimeSeekers;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_TimeSeekers
{
    /// <summary>
    /// The two AutomationMode values listed here, Wrong and Right, are the only TestMode values
    /// that the code below branches on, in State1 and in SetFlow.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Wrong)]
    [AutomationMode(TestModes.Right)]
    public class Test_TimeSeekers : TimeSeekers.TimeSeekers
    {
        /// <summary>
        /// Automation service: reports errors, verifies and posts results, and exposes the
        /// Controller used for mouse clicks and drags.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// Used only to read IsGUIMode, which picks the drag speed in ClickAndWalkIGraphic.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Copied from StateManager.Interaction at the start of each scripted state, before the
        /// base state method runs; every switch below keys on it.
        /// </summary>
        private int _currentInteraction = -1; // 0 means first time through the state
        /// <summary>
        /// Index into test_blankButtons of the button to drag. If no button matches in
        /// SelectIGraphic, it keeps the value from the previous drag.
        /// </summary>
        private int _selectIGraphicIndex = 0;

        /// <summary>
        /// Starts true and is set false by any failed check in States 6, 7 and 12. When the result
        /// is posted, it is replaced by the value VerifyFlowAtEnd returns.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards against posting the final result twice. Once it is true, the posting branches in
        /// State12 and State13 call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Set from TestMode in State1. False makes SelectIGraphic pick a word other than the
        /// sentence's CorrectWord, except in State 6.
        /// </summary>
        private bool answerCorrect = true;
        /// <summary>
        /// Records whether the last word chosen by SelectIGraphic was the correct one. State6 fails
        /// the run if it is true, and State7 fails the run if it is false.
        /// </summary>
        private bool currentAnswer = true;

        /// <summary>
        /// Current mouse position during a drag. It is set to the sprite's center when the click
        /// starts, and WalkToPoint advances it by ref on every later call.
        /// </summary>
        private Point _BeginPoint = new Point();
        /// <summary>
        /// Number of completed drops; it also serves as the index of the next sentence in
        /// test_blankSentences. State6 decrements it after a wrong drop, and State12 checks it
        /// against the sentence count.
        /// </summary>
        private int _timesThrough = 0;

        /// <summary>
        /// `_automation` is assigned before SetupAutomation and SetFlow are called, because both of
        /// them use it. SetFlow also reads the TestMode and DataSet to choose which expected state
        /// list to build.
        /// </summary>
        public Test_TimeSeekers(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        #region State methods

        /// <summary>
        /// Every scripted state follows the same pattern. If CheckToEndActivity is true, it calls
        /// LetsGo and skips both the base state method and the automation steps. Otherwise it runs
        /// the base method inside an inner try, so an exception from the activity is logged as an
        /// activity error and the automation steps still run. An outer catch logs failures of those
        /// automation steps separately, as automation errors.
        /// </summary>
        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before IntroState runs, so the switch acts on the interaction the state was
                // entered with.
                _currentInteraction = StateManager.Interaction;

                try
                {
                    IntroState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 is the first pass through a state. VerifyFlow is called
                        // with this state number at that point, which matches the "N.0" entries
                        // that SetFlow adds.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Example: in Wrong mode `answerCorrect` becomes false, so the first drag
                        // in State5 takes a wrong word. If TestMode were neither value,
                        // `answerCorrect` would keep its initial true.
                        if (_automation.TestMode == TestModes.Right)
                            answerCorrect = true;
                        else if (_automation.TestMode == TestModes.Wrong)
                            answerCorrect = false;
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Story reading state. Besides the flow check, it clicks the next-page button on
        /// interaction 8.
        /// </summary>
        [State(2)]
        public void State2()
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
                    ReadAStory();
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
                    case 8:
                        // ClickPic's return value is not used. Its first call starts a click, and
                        // a call made while that click is still being processed releases the
                        // button.
                        ClickPic(test_storyNextPageButton);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Has no automation steps of its own. EmptyAutomationState is handed the base state method
        /// together with the state and interaction numbers.
        /// </summary>
        [State(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(FillInTheBlank, StateManager.State, StateManager.Interaction);
        }

        [State(4)]
        public void State4()
        {
            _automation.EmptyAutomationState(ReadLine, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Word-choice state. On interaction 3, it starts or continues dragging a word onto the
        /// current sentence's blank.
        /// </summary>
        [State(5)]
        public void State5()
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
                    ChooseAWord();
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

                    // Drag and Drop first word to blank
                    case 3:
                        // Each call moves the drag forward by one step: the first call clicks the
                        // word, and later calls walk the mouse toward the blank. `_timesThrough`
                        // goes up only on the call that drops the word.
                        SelectIGraphic();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Incorrect-answer state. It is expected only in Wrong mode; SetFlow puts state 6 in the
        /// Wrong lists only.
        /// </summary>
        [State(6)]
        public void State6()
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
                    IncorrectWord();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // `currentAnswer` still holds what the State5 drag chose. If that word was
                        // correct, reaching this state means the activity marked a right answer
                        // wrong.
                        if (currentAnswer)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - In InCorrect Answer state, when the correct answer was given!");
                            _passed = false;
                        }
                        break;

                    // Adjust for Spec. - Drop back down after incorrect answer so you can put on on top of the other.
                    case 5:
                        // The wrong drop already incremented `_timesThrough`. Stepping it back
                        // makes interaction 6 drag a word to the same sentence again. Example: the
                        // count goes 0 → 1 after the wrong drop, back to 0 here, and the redo in
                        // interaction 6 raises it to 1.
                        _timesThrough--;
                        break;

                    case 6:
                        // Because StateManager.State is 6 here, SelectIGraphic keeps the matching
                        // correct word and sets `currentAnswer` to true. The check in State7 then
                        // expects a correct answer.
                        SelectIGraphic();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Correct-answer state. It fails the run if it is reached after a wrong word was dropped.
        /// </summary>
        [State(7)]
        public void State7()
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
                    CorrectWord(); // show correct animation
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // In Wrong mode, State7 is entered after the redo in State6, which has
                        // already set `currentAnswer` to true, so this check passes there too.
                        if (!currentAnswer)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - In Correct Answer state, when the incorrect answer was given!");
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Has no automation steps; it passes the base method to EmptyAutomationState.
        /// </summary>
        [State(8)]
        public void State8()
        {
            _automation.EmptyAutomationState(DirectingToNotice, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Has no automation steps; it passes the base method to EmptyAutomationState.
        /// </summary>
        [State(9)]
        public void State9()
        {
            _automation.EmptyAutomationState(AnimateFirstText, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Has no automation steps; it passes the base method to EmptyAutomationState.
        /// </summary>
        [State(10)]
        public void State10()
        {
            _automation.EmptyAutomationState(SecondNoticeState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Has no automation steps; it passes the base method to EmptyAutomationState.
        /// </summary>
        [State(11)]
        public void State11()
        {
            _automation.EmptyAutomationState(AnimateSecondTexts, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// End-of-activity state. Interaction 6 checks that every sentence got a drop. Interaction
        /// 7 either posts the final result or, for DataSet 30, moves on; the DataSet 30 flow lists
        /// in SetFlow also contain state 13.
        /// </summary>
        [State(12)]
        public void State12()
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
                    DirectingToNoticeEnd();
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
                    case 6:
                        // Example: 3 sentences with only 2 completed drops logs the mismatch and
                        // sets `_passed` to false. More drops than sentences cannot happen,
                        // because SelectIGraphic returns early once the count is reached.
                        if (_timesThrough != test_blankSentences.Count)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - (" + test_blankSentences.Count + ") word to sentence drops exptected, but only (" + _timesThrough + ") were done!");
                            _passed = false;
                        }
                        break;

                    case 7:
                        if (DataSet != 30)
                        {
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd is given the result accumulated so far and
                                // returns the final verdict, which replaces `_passed` before it is
                                // logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;

                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);

                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // Reached when interaction 7 comes up again after the result was
                                // posted; AutomationLetsGo is called instead of posting a second
                                // time.
                                _automation.AutomationLetsGo(this);
                            }
                        }
                        else
                            OnMoveOnButton();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Video state, used by DataSet 30 after State12. On interaction 4 it posts the final
        /// result once, in the same way as State12.
        /// </summary>
        [State(13)]
        public void State13()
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
                    PronounsVideo();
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
                    case 4:
                        // I'm done now.  Wrong because of Loop state forever.
                        if (!_posted)
                        {
                            // Same sequence as in State12: VerifyFlowAtEnd decides the final
                            // value, `_posted` blocks any repeat, and later entries call
                            // AutomationLetsGo.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                            _automation.PostFinalResult(_passed);
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion State methods

        /// <summary>
        /// Automate Clicking on a Sprite.
        /// </summary>
        /// <param name="IGraphic">Button to Click on.</param>
        /// <param name="centered">Click in the center of the sprite if True.</param>
        private bool ClickPic(ISprite IGraphic, bool centered=true)
        {
            // A click takes two calls. The first call, made while no click is in progress, starts
            // it and returns false. A call made while the click is still processing releases mouse
            // button 0 and returns true.
            if (!_automation.Controller.IsProcessingClick)
                _automation.Controller.ClickOnSprite(IGraphic, centered, 0,0,0,10);
            else
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses which word button to drag for the sentence at index `_timesThrough`, then
        /// advances the drag through ClickAndWalkIGraphic. The count is incremented only when that
        /// call reports the drop finished. Once every sentence has been done, the method returns
        /// without doing anything.
        /// </summary>
        private void SelectIGraphic()
        {
            if (_timesThrough >= test_blankSentences.Count)
            {
                return;
            }

            ////////////////////////////////////////////////////////
            // Walk through IGraphics to find the one we need

            // Get next word to do
            SelvoVel.TimeSeekers.BlankSentence blankWord = test_blankSentences[_timesThrough];
            blankWord = test_blankSentences[_timesThrough];
            // The sentence's CorrectWord is the target for a right answer. It is also the word
            // excluded when a wrong answer is needed.
            var Wordtodo = blankWord.CorrectWord;

            // Find the Word 
            for (int i = 0; i < test_blankButtons.Count; i++)
            {
                // Picks the first button whose Word matches and whose Button is not grayed. If
                // none qualifies, `_selectIGraphicIndex` keeps its previous value.
                if (test_blankButtons[i].Word == Wordtodo && test_blankButtons[i].Button.IsGrayed != true)
                {
                    _selectIGraphicIndex = i;
                    break;
                }
            }

            ////////////////////////////////////////////////////////
            // Check for incorrect / correct states to make sure we pick the right one!

            // Incorrect spec requires IGraphic to be selected in the top row.
            if (StateManager.State == 6)
            {
                // In the incorrect-answer state the correct word found above is always used,
                // whatever `answerCorrect` is. This is how the Wrong-mode run completes the
                // sentence after the wrong drop.
                currentAnswer = true;
            }
            else
            {
                // If NOT answerCorrect
                if (answerCorrect == false)
                {
                    // Choose another word - Incorrect ANS
                    for (int i = 0; i < test_blankButtons.Count; i++)
                    {
                        // Exclude action action word, and grayed word.
                        if (test_blankButtons[i].Word != Wordtodo && test_blankButtons[i].Button.IsGrayed != true)
                        {
                            // Overrides the match with the first non-grayed button whose Word
                            // differs from CorrectWord. If every other button is grayed, the
                            // correct word's index stays, but `currentAnswer` is still set to
                            // false below.
                            _selectIGraphicIndex = i;
                            break;
                        }
                    }
                    currentAnswer = false;
                }
            }

            ////////////////////////////////////////////////////////
            // Found the correct IGraphic
            if (ClickAndWalkIGraphic(test_blankButtons[_selectIGraphicIndex].Button, blankWord.BlankCenterLocation))
                _timesThrough++;
        }


        /// <summary>
        /// Performs one step of a drag and returns true only on the step that releases the mouse at
        /// DestinationPoint. When no click is being processed, it presses on the sprite's center
        /// and records that point. Each later call moves `_BeginPoint` toward the destination and
        /// releases the mouse once WalkToPoint reports arrival.
        /// </summary>
        private bool ClickAndWalkIGraphic(ISprite IGraphicToMove, Point DestinationPoint)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                // The log reads `_selectIGraphicIndex`, so the method relies on SelectIGraphic
                // having set that index for the same button it passes in.
                _logger.Info("                 @@@@@@@@@@@@@@@@ Selecting (" + test_blankButtons[_selectIGraphicIndex].Text.GetText() + "), _selectIGraphicIndex = " + _selectIGraphicIndex + ", _timesThrough = " + _timesThrough + ", to Move to Sentence.");
                _automation.Controller.ClickOnSprite(IGraphicToMove, true, 0, 0, 0, 10);

                // The start point is the sprite's center, computed with integer halves. Example:
                // Location (100,200), Width 80 and Height 40 give (140,220); a Width of 81 would
                // still add 40.
                _BeginPoint.X = IGraphicToMove.Location.X + (IGraphicToMove.Width / 2);
                _BeginPoint.Y = IGraphicToMove.Location.Y + (IGraphicToMove.Height / 2); // Mouse Pointer is to the right or left (or somewhere) on the IGraphics top.
            }
            else
            {
                // Make it higher b/c MG doesn't move it's ISprite. Need mouse movement speed to be higher.
                float speed = 8;
                // Without GUI mode the step speed drops from 8 to 1. A drag then takes more calls,
                // and so more state passes, before it finishes.
                if (!_automationDetector.IsGUIMode)
                    speed = 1;
                // `_BeginPoint` is passed by ref so that each call continues from where the
                // previous step ended.
                if (_automation.Controller.WalkToPoint(ref _BeginPoint, DestinationPoint, speed))
                {
                    _logger.Info("@@@@ DEBUG @@@@ - MOUSE Release after WalkToPoint " + DestinationPoint);
                    _automation.Controller.ReleaseMouseButton(0,true);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Fills `_automation.Flow` with the expected states, in order, as "N.0" strings (for
        /// example, string.Format("{0}.0", 5) gives "5.0"). These line up with the VerifyFlow calls
        /// that each state makes on interaction 0. The DataSet conditions in each mode never
        /// overlap, so at most one list is added per mode. A DataSet outside 1–41, or a TestMode
        /// other than Right or Wrong, adds no entries.
        /// </summary>
        private void SetFlow()
        {
            // Right mode never lists state 6: every drop is expected to be correct, so the flow
            // goes from 5 straight to 7.
            if (_automation.TestMode == TestModes.Right)
            {
                /////// BLANK NOUN SUBJ //////
                if (DataSet == 1 || DataSet == 2)
                {
                    // DataSets 1 and 2 use the base sequence 1, 2, 3, 4, 5, 7, 8, 10, 12.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }

                if (DataSet == 3)
                {
                    // DataSet 3 adds state 11 between 10 and 12.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }

                if (DataSet >= 4 && DataSet <= 12)
                {
                    // DataSets 4 through 12 use the same base sequence as 1 and 2.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 13 && DataSet <= 15) // REG SENT N & ITM
                {
                    // These DataSets add both state 9 and state 11 to the base sequence.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 9));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11)); // Only When Video
                    _automation.Flow.Add(string.Format("{0}.0", 12)); // Only When Video

                }
                if (DataSet >= 16 && DataSet <= 16) // Informing Adj 1
                {
                    // The condition covers DataSet 16 only. It adds state 9 but not state 11.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 9));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 17 && DataSet <= 29)
                {
                    // DataSets 17 through 29 use the base sequence.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 30) // Pronoun Datasets
                {
                    // This is the only list ending in state 13, matching the OnMoveOnButton branch
                    // that State12 takes for DataSet 30.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                    _automation.Flow.Add(string.Format("{0}.0", 13));
                }
                if (DataSet >= 31 && DataSet <= 34)
                {
                    // DataSets 31 through 34 use the base sequence.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12)); 
                }
                /////// WHO P - ADJ ADV //////
                if (DataSet == 35)
                {
                    // DataSets 35 and 37 add state 11. DataSets 36 and 38 use the base sequence.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 36)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 37)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 38)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 39 && DataSet <= 41) //Only Reg 2,3,4 are in Build. 5 reg are in Chkpt Only
                {
                    // DataSets 39 through 41 add state 11 between 10 and 12.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11)); // Only When Video
                    _automation.Flow.Add(string.Format("{0}.0", 12)); // Only When Video
                }
            }
            // Wrong mode uses the same lists as Right mode with state 6 inserted between 5 and 7.
            // The one further difference is DataSet 30, whose Wrong list also includes states 9
            // and 11.
            if (_automation.TestMode == TestModes.Wrong)
            {
                /////// BLANK NOUN SUBJ //////
                if (DataSet == 1 || DataSet == 2)
                {
                    // Example: DataSet 2 in Wrong mode expects 1, 2, 3, 4, 5, 6, 7, 8, 10, 12;
                    // that is ten entries against nine in Right mode.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }

                if (DataSet == 3)
                {
                    // Same as the Right-mode list for DataSet 3, with state 6 added.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }

                if (DataSet >= 4 && DataSet <= 12)
                {
                    // DataSets 4 through 12 use the base sequence with state 6 added.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 13 && DataSet <= 15) // REG SENT N & ITM
                {
                    // Same as the Right-mode list for these DataSets, with state 6 added before 7.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 9));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11)); // Only When Video
                    _automation.Flow.Add(string.Format("{0}.0", 12)); // Only When Video

                }
                if (DataSet >= 16 && DataSet <= 16) // Informing Adj 1
                {
                    // DataSet 16 only, with states 6 and 9 added and no state 11.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 9));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 17 && DataSet <= 29)
                {
                    // DataSets 17 through 29 use the base sequence with state 6 added.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 30) // Pronoun Datasets
                {
                    // Unlike the Right-mode list for DataSet 30, this list also contains states 9
                    // and 11 before 12 and 13.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 9));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                    _automation.Flow.Add(string.Format("{0}.0", 13));
                }
                if (DataSet >= 31 && DataSet <= 34)
                {
                    // DataSets 31 through 34 use the base sequence with state 6 added.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                /////// WHO P - ADJ ADV //////
                if (DataSet == 35)
                {
                    // DataSets 35 and 37 keep state 11 as in Right mode; DataSets 36 and 38 do
                    // not.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11)); 
                    _automation.Flow.Add(string.Format("{0}.0", 12)); 
                }
                if (DataSet == 36)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 37)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet == 38)
                {
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
                if (DataSet >= 39 && DataSet <= 41) //Only Reg 2,3,4 are in Build. 5 reg are in Chkpt Only
                {
                    // DataSets 39 through 41 use the Right-mode list with state 6 added.
                    _automation.Flow.Add(string.Format("{0}.0", 1));
                    _automation.Flow.Add(string.Format("{0}.0", 2));
                    _automation.Flow.Add(string.Format("{0}.0", 3));
                    _automation.Flow.Add(string.Format("{0}.0", 4));
                    _automation.Flow.Add(string.Format("{0}.0", 5));
                    _automation.Flow.Add(string.Format("{0}.0", 6));
                    _automation.Flow.Add(string.Format("{0}.0", 7));
                    _automation.Flow.Add(string.Format("{0}.0", 8));
                    _automation.Flow.Add(string.Format("{0}.0", 10));
                    _automation.Flow.Add(string.Format("{0}.0", 11));
                    _automation.Flow.Add(string.Format("{0}.0", 12));
                }
            }
        }

    }
}
