/*
 * Runs the What Should You Say activity automatically for testing. Each method tagged with a state
 * number runs the activity's own step for that state. Then, at chosen interaction numbers, it does
 * the clicks or bookkeeping a user would do. The constructor registers the flow keys expected for
 * the active test mode, each state's interaction 0 reports to VerifyFlow, and EndActivity checks
 * the flow and posts one final result. Clicks are spread over many calls: ClickPic presses on one
 * call and releases on a later one, and SelectAndClickAnswer keeps its step in a field that states
 * 3, 31, 32 and 6 share.
 */
using System;
using System.Collections.Generic;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using SelvoVel.WhatShouldYouSay;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_WhatShouldYouSay
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.forcedCorrect, true)]
    [AutomationMode(TestModes.forcedIncorrect, true)]
    public class Test_WhatShouldYouSay : WhatShouldYouSay.WhatShouldYouSay
    {
        private const int TWO = 2;
        private const int THREE = 3;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Sprite that SetResult chose for the current answer selection; it is reassigned on every
        /// call of step 0 until that click completes.
        /// </summary>
        private ISprite _spriteToClick;
        private readonly Random _randomInt = new Random();

        #region Automation variable and lists

        /// <summary>
        /// Time of the last completed ClickPic release. It starts at DateTime's default value, so
        /// Now minus it is far above waitTime and the first ClickPic call never waits.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Step of the three-part answer sequence: 0 selects a thumbnail, 1 clicks the big screen,
        /// 2 clicks the decision button, and then it returns to 0.
        /// </summary>
        private int selectAndClickAnswer_Switch;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Position of the thumbnail State21 clicks next; State2 resets it to 0 and State22
        /// advances it.
        /// </summary>
        private int _videoIndex;
        /// <summary>
        /// Copy of StateManager.Interaction taken at the start of each state method; it is -1 until
        /// the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Positions of the thumbnails other than the correct one, filled by ChooseIncorrect and
        /// emptied by SetupBetweenQuestions.
        /// </summary>
        private List<int> indexList = new List<int>();

        /// <summary>
        /// Overall result: SetResult clears it on an unknown test mode, and EndActivity replaces it
        /// with the value VerifyFlowAtEnd returns.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the final result is posted, so EndActivity posts at most once.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Keeps ForceMediaDownload to a single run.
        /// </summary>
        private bool _mockedMediaDone = false;
        /// <summary>
        /// Entry of indexList used for the wrong answer: 1 on the first attempt at a question, 0
        /// once State5 has marked an attempt.
        /// </summary>
        private int incorrectIndex = 0;
        /// <summary>
        /// Question counter starting at 1; its text is the key passed to GetAnswer in assessment
        /// mode.
        /// </summary>
        private int _numQuestions = 1;
        /// <summary>
        /// Set true at State5's interaction 0 and cleared by SetupBetweenQuestions for the next
        /// question.
        /// </summary>
        private bool _attemptedOnce = false;

        /// <summary>
        /// Milliseconds ClickPic waits after a completed click before it presses again.
        /// </summary>
        private int waitTime = 1500;

        #endregion

        #region Automation constructor and methods

        /// <summary>
        /// Hands this activity to the automation and registers flow keys for the chosen test mode.
        /// Each key is a state number followed by .0, so $"{21}.0" gives "21.0", the same state and
        /// interaction 0 that each state passes to VerifyFlow.
        /// </summary>
        public Test_WhatShouldYouSay(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
            IAutomationDetector automationDetector, IProgressDotsFactory progressDotsFactory) : base(dependencies, progressDotsFactory)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);

            // States 1, 2, 21, 22, 3, 31 and 32 are registered in every mode; the keys for the
            // outcome states depend on the mode below.
            _automation.Flow.Add($"{1}.0", false);
            _automation.Flow.Add($"{2}.0", false);
            _automation.Flow.Add($"{21}.0", false);
            _automation.Flow.Add($"{22}.0", false);
            _automation.Flow.Add($"{3}.0", false);
            _automation.Flow.Add($"{31}.0", false);
            _automation.Flow.Add($"{32}.0", false);

            // Set for correct attempt, no repeat question
            if (_automation.TestMode == TestModes.forcedCorrect)
            {
                _automation.Flow.Add($"{4}.0", false);
            }

            // Set for incorrect attempt, then correct attempt, with repeat question
            if (_automation.TestMode == TestModes.forcedIncorrect)
            {
                _automation.Flow.Add($"{5}.0", false);
                _automation.Flow.Add($"{6}.0", false);
            }

            // Test both correct, and incorrect then correct, all in one take
            if (_automation.TestMode == TestModes.mixed)
            {
                // Mixed mode adds nothing with Add; it sets keys 4.0, 5.0 and 6.0 through the
                // indexer to true, where the other modes add them as false.
                _automation.Flow[$"{4}.0"] = true;
                _automation.Flow[$"{5}.0"] = true;
                _automation.Flow[$"{6}.0"] = true;
            }
        }

        #region Standard states

        /// <summary>
        /// Passes the base Intro step to the automation's empty state handler; this state adds no
        /// clicks of its own.
        /// </summary>
        [StateAttribute(1)]
        public void State1()
        {
            _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region Activity states

        /// <summary>
        /// Every state below has the same shape. If CheckToEndActivity is true, LetsGo runs instead
        /// of the step. Otherwise the activity's own step runs, and then the switch acts on the
        /// interaction number.
        /// </summary>
        [StateAttribute(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Read before the step runs, so the switch acts on the interaction this call
                    // started in, even if the step moves StateManager on.
                    _currentInteraction = StateManager.Interaction;
                    // The inner catch logs failures in the activity's own step as activity errors
                    // and still lets the switch run. The outer catch logs failures in the
                    // automation code as automation errors.
                    try
                    {
                        WatchVideos();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Only in non-GUI runs, and only the first time State2 reaches
                            // interaction 0, all media is initialized up front.
                            if(!_automationDetector.IsGUIMode && _mockedMediaDone == false)
                            {
                            	_mockedMediaDone = true;
                            	ForceMediaDownload();
                            }
                            // Restarts the thumbnail walk that State21 and State22 perform.
                            _videoIndex = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(21)]
        public void State21()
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
                        WatchVideosClick();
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
                            // Only thumbnails 0, 1 and 2 are clicked; once _videoIndex reaches 3
                            // this interaction does nothing. ClickPic is called again on each call
                            // here, so the click completes over several calls.
                            if(_videoIndex < 3)
                                ClickPic(Test_Thumbnails[_videoIndex]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(22)]
        public void State22()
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
                        WatchVideosPlay();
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
                    
                        case 1:
                            // Moves to the next thumbnail, so a later pass through State21 at
                            // interaction 5 clicks index 1 after 0, then 2.
                            _videoIndex++;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(3)]
        public void State3()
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
                        PickVideo();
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

                        case 1:
                            // Starts the answer sequence at the selection step for this question.
                            selectAndClickAnswer_Switch = 0;
                            break;

                        case 3:
                            // The step field is shared, so a sequence begun here carries on
                            // wherever State31, State32 or State6 calls SelectAndClickAnswer next.
                            SelectAndClickAnswer(false);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(31)]
        public void State31()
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
                        PickVideoPicked();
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

                        case 3:
                            SelectAndClickAnswer(false);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(32)]
        public void State32()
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
                        PickVideoPlay();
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

                        case 2:
                            SelectAndClickAnswer(false);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(4)]
        public void State4()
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
                        CorrectAnswer();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Counts the finished question and clears the per-question state, so
                            // the next answer is chosen afresh.
                            SetupBetweenQuestions();
                            break;

                        case 4:
                            // On its first call EndActivity posts the result; on later calls it
                            // calls AutomationLetsGo.
                            EndActivity();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(5)]
        public void State5()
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
                        IncorrectAnswer();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Marks that a wrong answer was given, so the next ChooseIncorrect
                            // call picks the other wrong thumbnail.
                            _attemptedOnce = true;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(6)]
        public void State6()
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
                        ForceCorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            SetupBetweenQuestions();
                            break;

                        case 2:
                            // Passes true, so SetResult returns the correct thumbnail whatever the
                            // test mode.
                            SelectAndClickAnswer(true);
                            break;

                        case 7:
                            EndActivity();
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(-9999)]
        public void RewardScreenState()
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
                        // The base qualifier is required here: an unqualified call would run this
                        // same method again.
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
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
        #endregion
        #region Helpers

        /// <summary>
        /// Random.Next excludes the upper bound, so max 2 with the default min gives 0 or 1.
        /// </summary>
        private int RandomHelper(Random range, int max, int min = 0)
        {
            return range.Next(min, max);
        }

        /// <summary>
        /// A two-phase click that is called again on each call. Once waitTime has passed since the
        /// last completed click, the first call presses on the sprite and returns false. A later
        /// call, once the controller reports a click in progress, releases the button, restarts the
        /// timer and returns true. Example: a release at t = 0 blocks any new press until more than
        /// 1500 ms have passed.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!((_dateTime.Now - _startTime).TotalMilliseconds > waitTime)) return false;
            if (_automation.Controller.IsProcessingClick == false)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            }
            _automation.Controller.ReleaseMouseButton();
            _startTime = _dateTime.Now;
            return true;
        }

        /// <summary>
        /// Same press-then-release pattern as ClickPic, but on a screen point and without the wait.
        /// </summary>
        private bool ClickLocation(Point location)
        {
            if (_automation.Controller.IsProcessingClick == false)
            {
                _automation.Controller.ClickOnPoint(location);
                return false;
            }
            _automation.Controller.ReleaseMouseButton();
            return true;
        }

        /// <summary>
        /// Each call does at most one step's work, and the step advances only when ClickPic returns
        /// true. The full select, play and decide sequence therefore takes many calls.
        /// </summary>
        private void SelectAndClickAnswer(bool forcedCorrect = false)
        {
            switch (selectAndClickAnswer_Switch)
            {
                //Select Answer
                case 0:
                    // SetResult runs on every call in this step until the click completes, so in
                    // mixed mode the random choice is drawn again on each of those calls.
                    _spriteToClick = SetResult(forcedCorrect);
                    if (ClickPic(_spriteToClick))
                        selectAndClickAnswer_Switch = 1;
                    break;

                //Play Audio
                case 1:
                    if (ClickPic(Test_BigScreen))
                        selectAndClickAnswer_Switch = 2;
                    break;

                //Click Decision Button
                case 2:
                    if (ClickPic(Test_DecisionButton))
                        selectAndClickAnswer_Switch = 0;
                    break;
            }
        }

        /// <summary>
        /// Picks the thumbnail to click. The forcedCorrect mode or the flag is checked first, then
        /// forcedIncorrect, mixed and assessment in that order. Any other mode clears _passed, logs
        /// an error and returns null.
        /// </summary>
        private ISprite SetResult(bool forcedCorrect = false)
        {
            if (_automation.TestMode == TestModes.forcedCorrect || forcedCorrect)
            {
                return ChooseCorrect();
            }
            if (_automation.TestMode == TestModes.forcedIncorrect)
            {
                return ChooseIncorrect();
            }
            if (_automation.TestMode == TestModes.mixed)
            {
                // RandomHelper returns 0 or 1, and 0 picks the correct thumbnail.
                return RandomHelper(_randomInt, TWO) == 0 ? ChooseCorrect() : ChooseIncorrect();
            }
            if (_automation.TestMode == TestModes.assessment)
            {
                // Asks the automation for the planned answer to the current question, keyed by its
                // number as text, for example "1" for the first question.
                if (_automation.GetAnswer(_numQuestions.ToString()))
                {
                    // This runs on every selection call, so the ContainsKey checks keep Add from
                    // being called again for a key already registered.
                    if (!_automation.Flow.ContainsKey($"{4}.0"))
                    {
                        _automation.Flow.Add($"{4}.0", false);
                    }
                    return ChooseCorrect();
                }
                // On a planned wrong answer the keys for states 5 and 6 are registered, each only
                // if it is missing.
                if (!_automation.Flow.ContainsKey($"{5}.0"))
                {
                    _automation.Flow.Add($"{5}.0", false);
                }
                if (!_automation.Flow.ContainsKey($"{6}.0"))
                {
                    _automation.Flow.Add($"{6}.0", false);
                }
                return ChooseIncorrect();
            }
            _passed = false;
            _logger.Error("Test mode was invalid. Didn't return a sprite to click.");
            return null;
        }

        private ISprite ChooseCorrect()
        {
            return Test_Thumbnails[Test_CorrectIndex];
        }

        private ISprite ChooseIncorrect()
        {
            // Appends every thumbnail position except the correct one. indexList is cleared only
            // between questions, so repeated calls append the same positions again in the same
            // order, and entries 0 and 1 still name the first two wrong thumbnails.
            for (var x = 0; x < Test_Thumbnails.Count; x++)
            {
                if (!(x == Test_CorrectIndex))
                    indexList.Add(x);
            }
            // Example: with 3 thumbnails and the correct one at 1, indexList starts as 0, 2. The
            // first attempt takes entry 1, which is thumbnail 2; after State5 the retry takes
            // entry 0, which is thumbnail 0. Entry 1 exists only if there are at least three
            // thumbnails.
            if (_attemptedOnce)
                incorrectIndex = 0;
            else
                incorrectIndex = 1;
            return Test_Thumbnails[indexList[incorrectIndex]];
        }

        /// <summary>
        /// Called at interaction 0 of State4 and State6.
        /// </summary>
        private void SetupBetweenQuestions()
        {
            _numQuestions++;
            indexList.Clear();
            _attemptedOnce = false;
        }
        /// <summary>
        /// The first call logs and posts the final result, including the question counter. Any
        /// later call only calls AutomationLetsGo.
        /// </summary>
        private void EndActivity()
        {
            if (!_posted)
            {
                // The posted result is whatever VerifyFlowAtEnd returns for the current _passed
                // value.
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _logger.Info($"Final result: {_passed} TestMode: {_automation.TestMode} Dataset: {DataSet}, Total Questions = {_numQuestions}");
                _posted = true;
                _automation.PostFinalResult(_passed);
            }
            else
                _automation.AutomationLetsGo(this);
        }

        /// <summary>
        /// Initializes the sounds, thumbnails and videos of the data sets named below, disposing
        /// each video right after it is created. Which sets are loaded depends on DataSet.
        /// </summary>
        private void ForceMediaDownload()
        {
        	IVideo vid = null;

            //Sounds
            InitializeAudio("Reward10", AudioType.Other, AudioRequirement.Optional, true);

            // Set8 assets are skipped when DataSet is 1, 3 or 5, and Set6 and Set7 are skipped
            // only when it is 5. Example: DataSet 3 loads Set1 to Set7 but not Set8.
            if(DataSet != 1 && DataSet != 3 && DataSet != 5)
            {
            	InitializeGraphic("Set8ThumbnailFGN");				
				vid = InitializeVideo("Set8Vid1FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set8Vid2FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set8Vid3FGN");
            	vid.Dispose();
            }
            
            if(DataSet != 5)
            {
            	InitializeGraphic("Set6ThumbnailFGN");
            	InitializeGraphic("Set7ThumbnailFGN");
    
				vid = InitializeVideo("Set6Vid1FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set6Vid2FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set6Vid3FGN");
            	vid.Dispose();

				vid = InitializeVideo("Set7Vid1FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set7Vid2FGN");
            	vid.Dispose();
				vid = InitializeVideo("Set7Vid3FGN");
            	vid.Dispose();
            }
            // These two sounds and the Set1 to Set5 assets are initialized for every DataSet.
            InitializeAudio("Instruct6", AudioType.Other, AudioRequirement.Optional, true);
            InitializeAudio("Instruct8MoveOn", AudioType.Other, AudioRequirement.Optional, true);

            //Set 1-5
            InitializeGraphic("Set1ThumbnailFGN");
            InitializeGraphic("Set2ThumbnailFGN");
            InitializeGraphic("Set3ThumbnailFGN");
            InitializeGraphic("Set4ThumbnailFGN");
            InitializeGraphic("Set5ThumbnailFGN");

            // Each video is released right after it is initialized, so this method holds none of
            // them when it returns.
            vid = InitializeVideo("Set1Vid1FGN");
            vid.Dispose();
            vid = InitializeVideo("Set1Vid2FGN");
            vid.Dispose();
            vid = InitializeVideo("Set1Vid3FGN");
            vid.Dispose();

            vid = InitializeVideo("Set2Vid1FGN");
            vid.Dispose();
            vid = InitializeVideo("Set2Vid2FGN");
            vid.Dispose();
            vid = InitializeVideo("Set2Vid3FGN");
            vid.Dispose();

            vid = InitializeVideo("Set3Vid1FGN");
            vid.Dispose();
            vid = InitializeVideo("Set3Vid2FGN");
            vid.Dispose();
            vid = InitializeVideo("Set3Vid3FGN");
            vid.Dispose();

            vid = InitializeVideo("Set4Vid1FGN");
            vid.Dispose();
            vid = InitializeVideo("Set4Vid2FGN");
            vid.Dispose();
            vid = InitializeVideo("Set4Vid3FGN");
            vid.Dispose();

            vid = InitializeVideo("Set5Vid1FGN");
            vid.Dispose();
            vid = InitializeVideo("Set5Vid2FGN");
            vid.Dispose();
            vid = InitializeVideo("Set5Vid3FGN");
            vid.Dispose();
        }
        #endregion
        #endregion
    }
}
