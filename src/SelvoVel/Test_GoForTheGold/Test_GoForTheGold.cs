/*
 * Runs the GoForTheGold activity as an automated test by subclassing it. Each [State] handler
 * first runs the base activity step, then reacts to the interaction that step just ran: it clicks
 * sprites through the automation controller, checks timer and flow expectations, and records
 * failures in _passed. Answer clicks follow a sub-state kept in _automation.State, which the
 * question, incorrect, replay and video handlers set and ClickAnAnswer reads and advances. During
 * play, GameLoop picks a path for the current map, and GettingAllTheGold walks the kid along its
 * points over many ticks. FinishActivity posts the pass/fail result once.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using Lanvania.Data;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.UI;
using UnityEngine;
using SelvoVel.GoForTheGold;
using Lanvania.Automation;

namespace SelvoVel.Test_GoForTheGold
{
    /// <summary>
    /// Automated test variant of the activity, run in Standard and Incorrect modes. Handlers share
    /// many fields across states, so the order in which the base state machine visits states
    /// matters. For example, _automation.State must be set before ClickAnAnswer runs, and
    /// _videoPlayedIndex is reset at the start of each question.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Standard)]
    [AutomationMode(TestModes.Incorrect)]

    public class Test_GoForTheGold : Activities.GoForTheGold.GoForTheGold
    {
        #region  Test Map Data Structure
        /// <summary>
        /// Holds one click path per map. The path is an ordered list of points that the kid is
        /// walked toward, one point after another.
        /// </summary>
        public struct Test_Maps
        {
            /// <summary>
            /// Read in order through _currentPortalPointOnPath. When the index passes the end, it
            /// wraps back to 0.
            /// </summary>
            public Point[] PathToPortal1;

            public Test_Maps(Point[] pathToPortal1)
            {
                this.PathToPortal1 = pathToPortal1;
            }
        }

        /// <summary>
        /// Five paths indexed by _automationCurrentMap, which GameLoop derives from
        /// base.test_currentMap. The paths hold 7, 30, 26, 33 and 21 points. Points repeat or
        /// backtrack within a path, because each one is simply the next drag target in sequence.
        /// </summary>
        private Test_Maps[] _MapExitsAndPortals = new Test_Maps[5] { new Test_Maps(new Point[7]{
                 new Point( 150, 150), new Point (150, 50),
                 new Point( 50, 50), new Point(50, 400), 
                 new Point( 750, 450), new Point(750, 75),
                 new Point( 50, 200)}),

                 new Test_Maps(new Point[30]{ new Point(275, 150),
                 new Point(275, 250),new Point(75, 250),
                 new Point(175, 250), new Point(175, 350),
                 new Point(225, 350), new Point(75, 350),
                 new Point(75, 450), new Point(725, 450), 
                 new Point(425, 450), new Point(425, 350),
                 new Point(325, 350), new Point(425, 350),
                 new Point(425,250), new Point(375, 250),
                 new Point(375,150), new Point(525, 150),
                 new Point(425, 150), new Point(425, 50),
                 new Point(75,50), new Point(725, 50),
                 new Point(625, 50), new Point(625, 150),
                 new Point(725, 150), new Point(625, 150),
                 new Point(625, 250), new Point(725, 250),
                 new Point(525, 250), new Point(525,350),
                 new Point(725, 350)}),

               new Test_Maps(new Point[26]{ new Point(175, 150),
                 new Point(175, 275), new Point(125, 275),
                 new Point(125, 425), new Point(50, 425),
                 new Point(225, 425), new Point(125, 425),
                 new Point(125, 275), new Point(350, 250),
                 new Point(350, 450), new Point(350, 50),
                 new Point(350, 225), new Point(425, 225),
                 new Point(525, 260),  new Point(625, 275), 
                 new Point(625, 350),new Point(750, 350),
                 new Point(625 ,350), new Point(625, 425),
                 new Point(525, 425), new Point(625, 425),
                 new Point(625, 225), new Point(675, 225),
                 new Point(675, 75),new Point(575, 75), 
                 new Point(750 ,75) }),

                new Test_Maps(new Point[33]{ new Point(125, 150),
                 new Point(125, 250), new Point(250, 250),
                 new Point(250, 375), new Point(250, 175),
                 new Point(250, 250), new Point(375, 250),
                 new Point(375, 450), new Point(550, 450), 
                 new Point(150, 450), new Point(150, 350),
                 new Point(50, 350), new Point(50, 450),
                 new Point(450, 350), new Point(150,50),
                 new Point(50, 50), new Point(550, 300), 
                 new Point(725, 300),new Point(725, 250),
                 new Point(725, 450), new Point(675, 450),
                 new Point(725, 450), new Point(725, 300),
                 new Point(550, 300), new Point(550, 125),
                 new Point(625, 50), new Point(625, 125), 
                 new Point(725, 125), new Point(725, 50),
                 new Point(675, 50), new Point(550, 400), 
                 new Point(450, 400),
                 new Point(150, 50)}),

                 new Test_Maps(new Point[21]{ new Point(150, 150),
                 new Point(150, 30), new Point(350, 30),
                 new Point(325, 75), new Point(50, 25), 
                 new Point(275, 475), new Point(425, 325), 
                 new Point(425, 225), new Point(425, 325),
                 new Point(525, 325), new Point(550, 350),
                 new Point(675, 325),  new Point(725, 400), 
                 new Point(600 ,350), new Point(525, 400),
                 new Point(525, 450), new Point(775, 450),
                 new Point(550 ,30), new Point(650, 30),
                 new Point(650, 150), new Point(775, 150) })

            };
        #endregion

        #region  Fields and Properties
        private readonly ValneRex.Primitives.IDateTime _dateTime;
        /// <summary>
        /// Kid location from the previous tick. GettingAllTheGold only chooses a new target when
        /// this equals the current location, meaning the kid has stopped moving.
        /// </summary>
        private Point _gameKidPreviousLocation;
        private readonly Lanvania.Automation.IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Filled from _automation.Script by setupScripting. The shown code only logs its count.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// Starts as true and is set to false by any failed check. VerifyFlowAtEnd then folds in
        /// the flow result before the value is posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Makes sure the final result is posted only once, even though the
        /// ActivityMarkedAsFinished interaction can run again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Start point of the current drag. It is passed by ref to WalkToPoint, which can move it
        /// toward _EndPoint on each tick.
        /// </summary>
        private Point _BeginPoint;
        private Point _EndPoint;
        /// <summary>
        /// Set by ClickAnAnswer from which button it clicked. The Correct, Incorrect and
        /// SecondIncorrect states check it to confirm the activity routed to the right feedback
        /// state.
        /// </summary>
        private bool correctAnswerExpected = true;
        /// <summary>
        /// Decides whether the current question is answered correctly. It is fixed by test mode in
        /// IntroVideo, or drawn per question in Random mode.
        /// </summary>
        private bool answerCorrect = false;
        private bool clickAnswerDone = false;
        /// <summary>
        /// Interaction number captured before the base step runs. Each state's switch works from
        /// this number.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Goes 0, 1, 2 and then back to 0 on each death. It is also cleared when a path wraps.
        /// </summary>
        private int _consecutiveDeathCount = 0;
        private int _kidIndex = 0;
        /// <summary>
        /// Timer value captured at StartTimer. Later interactions compare it to check that wrong
        /// answers leave the timer unchanged and correct ones add 5.
        /// </summary>
        private int previousTimerCount = 0;
        /// <summary>
        /// Index of the next point to click on the current map's path. It is reset on death and
        /// when it runs past the path's end.
        /// </summary>
        private int _currentPortalPointOnPath = 0;
        private int _automationCurrentMap = 0;
        /// <summary>
        /// Index of the next answer button whose video gets played. It wraps from 3 back to 0 once
        /// all three have been played.
        /// </summary>
        private int _videoPlayedIndex = 0;
        /// <summary>
        /// Snapshots from GameLoop.Play. DoWhileLoopControl compares against them to detect a map
        /// change or death since the last check.
        /// </summary>
        private int _previousMapChangeCount = 0;
        private int _previousCharacterDeathCount = 0;
        private int _questionIndex = 0;
        private bool _gotAllTheGold = false;
        private bool _kidPicked = false;
        private bool _playedAllVideos = false;
        private bool _replayedIntroVideo = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Wires in the automation helper and registers the expected flow before any state runs.
        /// The base activity receives null as its fourth argument.
        /// </summary>
        public Test_GoForTheGold(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, ITime time, IProgressDotsFactory progressDotsFactory)
            : base(dependencies, time, progressDotsFactory, null)
        {
            // Stored before SetupAutomation so that every later state handler can reach the same
            // helper.
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;

            //------------- Automation Setup ---------------------
            _automation.SetupAutomation(this, true);

            // Each expected state is registered under the key "<state>.0", with false as its
            // value. The key matches interaction 0, where most handlers call VerifyFlow. States
            // that only occur conditionally, such as Death, MapTransition and Portal, are added
            // later when they happen.
            _automation.Flow.Add(string.Format("{0}.0", IntroVideo), false);
            _automation.Flow.Add(string.Format("{0}.0", InitializeQuestions), false);
            _automation.Flow.Add(string.Format("{0}.0", Questions), false);
            _automation.Flow.Add(string.Format("{0}.0", ReplayCloze), false);
            _automation.Flow.Add(string.Format("{0}.0", Correct), false);
            _automation.Flow.Add(string.Format("{0}.0", CharacterSelectionDecision), false);
            _automation.Flow.Add(string.Format("{0}.0", SelectCharacter), false);
            _automation.Flow.Add(string.Format("{0}.0", FinishSelectCharacter), false);
            _automation.Flow.Add(string.Format("{0}.0", InitializeCharacter), false);
            _automation.Flow.Add(string.Format("{0}.0", GameLoop), false);
            _automation.Flow.Add(string.Format("{0}.0", GameOver), false);
            _automation.Flow.Add(string.Format("{0}.0", FinishActivity), false);

            // Only Incorrect mode is sure to visit the wrong-answer states, so only then are they
            // expected from the start. Random mode adds them per question instead.
            if (_automation.TestMode == TestModes.Incorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", Incorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", SecondIncorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", VideoQuestion), false);
            }

            // Runs last, after the flow is set up. It only reads the script and logs.
            setupScripting();

        }
        #endregion

        #region  State Processing
        /// <summary>
        /// Every full handler below follows the same pattern. If the automation asks to end the
        /// activity, it calls LetsGo. Otherwise it captures the interaction, runs the base step in
        /// its own try, and then acts on the captured interaction.
        /// </summary>
        [State(IntroVideo)]
        public void IntroVideo_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // Captured before the base step, so the switch reacts to the interaction the
                    // base step just ran, even if that step moves StateManager.Interaction on.
                    _currentInteraction = StateManager.Interaction;
                    // Activity errors are logged separately and swallowed here, so a failing base
                    // step still lets the automation react below.
                    try
                    {
                        base.IntroVideo_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }



                    switch (_currentInteraction)
                    {
                        case 0: // IntroVideo.AllowNavigation
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Disables the utility bar when it is showing, at the point where the
                            // intro allows navigation.
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            // Fixes the answer outcome for the whole run. Standard always answers
                            // correctly and Incorrect always answers wrongly. Random mode leaves
                            // the value to Questions.
                            if (_automation.TestMode == TestModes.Standard) answerCorrect = true;
                            else if (_automation.TestMode == TestModes.Incorrect) answerCorrect = false;
                            break;
                    }

                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }

        }

        [State(InitializeQuestions)]
        public void InitializeQuestions_State()
        {
            // These states need no automation reaction. The automation helper is given the base
            // handler together with the current state and interaction.
            _automation.EmptyAutomationState(base.InitializeQuestions_State, StateManager.State, StateManager.Interaction);
        }

        [State(Questions)]
        public void Questions_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {

                        base.Questions_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Questions.Initialize
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clears the video and replay tracking so each new question starts
                            // with no videos played and the cloze replay still pending.
                            _playedAllVideos = false;
                            _videoPlayedIndex = 0;
                            _replayedIntroVideo = false;
                            break;

                        case 1: // Questions.ShowExitCurrentActivityPopup
                            // Counts questions from 1. In Random mode, this number is the key
                            // passed to GetAnswer.
                            _questionIndex++;
                            if (_automation.TestMode == TestModes.Random)
                            {
                                // In Random mode, a wrong draw makes the wrong-answer states
                                // expected. The ContainsKey guards add each state only on the
                                // first wrong question, so later wrong questions do not add it
                                // again.
                                if (!_automation.GetAnswer(_questionIndex.ToString()))
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", Incorrect))) _automation.Flow.Add(string.Format("{0}.0", Incorrect), false);
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", SecondIncorrect))) _automation.Flow.Add(string.Format("{0}.0", SecondIncorrect), false);
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", VideoQuestion))) _automation.Flow.Add(string.Format("{0}.0", VideoQuestion), false);
                                    answerCorrect = false;
                                }
                                else
                                {
                                    answerCorrect = true;
                                }
                            }

                            // Seeds the sub-state read by ClickAnAnswer. A value of 2 clicks the
                            // correct button straight away. A value of 0 clicks the first wrong
                            // button, which leads into the Incorrect state.
                            if (answerCorrect)
                            {
                                _automation.State = 2;
                            }

                            else
                            {
                                _automation.State = 0;
                            }
                            break;
                        case 13: // Questions.PlayCloze
                            // Presses the replay button once per question. ClickPic returns false
                            // on the press and true on the later release, so this runs over more
                            // than one tick. ReplayCloze then sets _replayedIntroVideo to stop it.
                            if (!_replayedIntroVideo)
                            {
                                if (ClickPic(base.test_playVideoAgain)) break;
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

        [State(Incorrect)]
        public void Incorrect_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Incorrect_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Incorrect.StartTimer
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Snapshot taken at StartTimer. ShowFunFacts checks that a wrong
                            // answer has not changed the timer.
                            previousTimerCount = base.test_timerCounter.Number; break;

                        case 1: // Incorrect.ShowFunFacts
                            // Reaching this state after ClickAnAnswer chose the correct button
                            // means the activity scored the answer wrongly.
                            if (correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In First InCorrectAnswer State when correct answer was given!");
                                _passed = false;
                            }
                            if (previousTimerCount != base.test_timerCounter.Number)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - TimerCounter is (" + base.test_timerCounter.Number + "), and should be (" + previousTimerCount + ").");
                                _passed = false;
                            }
                            // Sub-state 1 makes the next ClickAnAnswer pick the second wrong
                            // button. The test therefore gets one more wrong answer before the
                            // correct one.
                            _automation.State = 1;
                            break;

                        case 8: // Incorrect.CloseFunFactsPopup
                            // Plays the three answer videos one per visit until ClickVideo reports
                            // all of them played. After that it answers with sub-state 1.
                            if (_playedAllVideos) ClickAnAnswer();
                            else ClickVideo();
                            break;

                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }


        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SecondIncorrect_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // SecondIncorrect.StartTimer
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Snapshot taken at StartTimer. ShowRetryPopup checks that the timer
                            // is unchanged after the second wrong answer.
                            previousTimerCount = base.test_timerCounter.Number; break;

                        case 1: // SecondIncorrect.ShowRetryPopup
                            if (correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Second InCorrectAnswer State when correct answer was given!");
                                _passed = false;
                            }
                            if (previousTimerCount != base.test_timerCounter.Number)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - TimerCounter is (" + base.test_timerCounter.Number + "), and should be (" + previousTimerCount + ").");
                                _passed = false;
                            }
                            // After two wrong picks, sub-state 2 makes the next ClickAnAnswer
                            // click the correct button.
                            _automation.State = 2;
                            break;

                        case 4: // SecondIncorrect.CloseSecondRetryPopup
                            ClickAnAnswer();
                            break;

                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }


        }

        [State(VideoQuestion)]
        public void VideoQuestion_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.VideoQuestion_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // VideoQuestion.PlayVideo
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1: // VideoQuestion.StopVideo
                            // Sets the sub-state so that the next ClickAnAnswer call starts from
                            // the second wrong button.
                            _automation.State = 1;
                            break;

                        case 5: // VideoQuestion.ShowRetryPopup
                            // Keeps playing videos while some have already started in this round.
                            // With _videoPlayedIndex at 0, it answers instead.
                            if (_videoPlayedIndex > 0) ClickVideo(); else ClickAnAnswer();
                            break;


                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }

        }

        [State(ReplayCloze)]
        public void ReplayCloze_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.ReplayCloze_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // ReplayCloze.Initialize
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 13: // ReplayCloze.EndVideosRevealCorrectWords
                            // Marks the replay as done, so Questions.PlayCloze stops pressing the
                            // replay button for this question.
                            _replayedIntroVideo = true;
                            // On a wrong-answer run where a video has already played this round,
                            // the next video is played. Otherwise an answer is clicked using the
                            // current sub-state.
                            if ((!answerCorrect) && (_videoPlayedIndex > 0))
                            {
                                _logger.Info("                    #########  Playing Video  ######");
                                ClickVideo();
                            }
                            else
                            {
                                _logger.Info("                    #########  Clicking Answer  ######");
                                ClickAnAnswer();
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

        [State(Correct)]
        public void Correct_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Correct_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Correct.StartTimer
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Start value for the check at EndFunFactsPopup. Reaching this state
                            // while a wrong answer was expected is a failure.
                            previousTimerCount = base.test_timerCounter.Number;
                            if (!correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In CorrectAnswer State when wrong answer was given!");
                                _passed = false;
                            }
                            break;

                        case 9: // Correct.EndFunFactsPopup
                            if (answerCorrect)
                            {
                                // A correct answer must add exactly 5 to the timer. For example,
                                // 40 at StartTimer must read 45 here, or the test fails.
                                if (previousTimerCount + 5 != base.test_timerCounter.Number)
                                {
                                    _logger.Error("**AUTOMATION TEST FAILED** - TimerCounter is (" + base.test_timerCounter.Number + "), and should be (" + (previousTimerCount + 5) + ").");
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

        [State(CharacterSelectionDecision)]
        public void IntroToGameMechanics_State()
        {
            _automation.EmptyAutomationState(base.IntroToGameMechanics_State, StateManager.State, StateManager.Interaction);
        }

        //Select the character in the SelectCharacter Screen
        [State(SelectCharacter)]
        public void SelectCharacter_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SelectCharacter_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // SelectCharacter.AllowNavigation
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1: // SelectCharacter.Initialize
                            // Maps DataSet onto a kid highlight index in blocks. Values below 7
                            // give 0, 7 to 12 give 1, 13 to 18 give 2, 19 to 24 give 3, 25 to 29
                            // give 4, and 30 or more give 5. For example, DataSet 14 selects index
                            // 2.
                            if (base.DataSet < 7) _kidIndex = 0;
                            if ((base.DataSet > 6) && (base.DataSet < 13)) _kidIndex = 1;
                            if ((base.DataSet > 12) && (base.DataSet < 19)) _kidIndex = 2;
                            if ((base.DataSet > 18) && (base.DataSet < 25)) _kidIndex = 3;
                            if ((base.DataSet > 24) && (base.DataSet < 30)) _kidIndex = 4;
                            if (base.DataSet > 29) _kidIndex = 5;


                            break;

                        case 4: // SelectCharacter.AdvanceFrame
                            // Keeps trying until ClickPic reports the release. Nothing in the
                            // shown code resets _kidPicked, so a kid is picked only once per test
                            // instance.
                            if (!_kidPicked)
                            {
                                _logger.Info("             @@@@@@@@@@@@@@ CLICK KID @@@@@@@@@@@@@@");
                                _kidPicked = ClickPic(base.test_kidHighlights[_kidIndex]);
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

        [State(FinishSelectCharacter)]
        public void FinishSelectCharacter_State()
        {
            _automation.EmptyAutomationState(base.FinishSelectCharacter_State, StateManager.State, StateManager.Interaction);
        }

        [State(InitializeCharacter)]
        public void InitializeCharacter_State()
        {
            _automation.EmptyAutomationState(base.InitializeCharacter_State, StateManager.State, StateManager.Interaction);
        }

        [State(GameLoop)]
        public void GameLoop_State()
        {

            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.GameLoop_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // GameLoop.StartGame
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 4: // GameLoop.Play
                            // Takes snapshots at the start of play, so DoWhileLoopControl can
                            // detect movement, map changes and deaths.
                            _gameKidPreviousLocation = base.test_kid.Location;
                            _previousMapChangeCount = base.test_mapChangeCount;
                            _previousCharacterDeathCount = base.test_characterDeathCount;
                            // Converts the activity's map number into an index for
                            // _MapExitsAndPortals. For example, map 9 selects path 2. Any map
                            // number not listed keeps the previous index.
                            switch (base.test_currentMap)
                            {
                                case 6: _automationCurrentMap = 0; break;
                                case 8: _automationCurrentMap = 1; break;
                                case 9: _automationCurrentMap = 2; break;
                                case 10: _automationCurrentMap = 3; break;
                                case 13: _automationCurrentMap = 4; break;

                            }
                            _logger.Info("               ######### Current Map = (" + _automationCurrentMap + "), Game Time = (" + base.test_timerCounter.Number + ")  #########");
                            break;


                        case 5: // GameLoop.DoWhileLoopControl
                            // A change in the death count means a Death state is coming. It is
                            // registered as expected once, the first time this happens.
                            if (base.test_characterDeathCount != _previousCharacterDeathCount)
                            {
                                _previousCharacterDeathCount = base.test_characterDeathCount;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", Death)))
                                {
                                    _logger.Info("             ###############  Adding Death Flow State  ################");
                                    _automation.Flow.Add(string.Format("{0}.0", Death), false);
                                }
                            }
                            if (base.test_mapChangeCount != _previousMapChangeCount)
                            {
                                _previousMapChangeCount = base.test_mapChangeCount;
                                // A map change is registered as an expected MapTransition only
                                // when the collected gold is a multiple of 10. For example, 20
                                // qualifies and 25 does not. A count of 0 also passes this check.
                                if ((base.test_collectedGold % 10) == 0)
                                {
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", MapTransition)))
                                    {
                                        _logger.Info("             ###############  Adding MapTransition Flow State  ################");
                                        _automation.Flow.Add(string.Format("{0}.0", MapTransition), false);
                                    }
                                }
                            }
                            // GettingAllTheGold returns false on every path, so this runs the
                            // path-following step on each DoWhileLoopControl tick.
                            if (!_gotAllTheGold) _gotAllTheGold = GettingAllTheGold();
                            else _gotAllTheGold = false;
                            break;




                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }

        }

        [State(Portal)]
        public void Portal_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Portal_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Portal.PortalEntry
                            // Portal visits depend on the path taken, so the state is registered
                            // on first entry, just before VerifyFlow checks it.
                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", Portal))) _automation.Flow.Add(string.Format("{0}.0", Portal), false);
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

        [State(Death)]
        public void Death_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Death_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Death.Initialize
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // The kid restarts its path from the first point after every death.
                            // The consecutive count cycles 0, 1, 2 and back to 0, resetting on the
                            // third death in a row.
                            if (_consecutiveDeathCount < 2)
                            {
                                _currentPortalPointOnPath = 0;
                                _consecutiveDeathCount++;
                            }
                            else
                            {
                                _currentPortalPointOnPath = 0;
                                _consecutiveDeathCount = 0;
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

        [State(GameOver)]
        public void GameOver_State()
        {
            _automation.EmptyAutomationState(base.GameOver_State, StateManager.State, StateManager.Interaction);
        }

        [State(MapTransition)]
        public void MapTransition_State()
        {
            _automation.EmptyAutomationState(base.MapTransition_State, StateManager.State, StateManager.Interaction);
        }

        [State(FinishActivity)]
        public void FinishActivity_State()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Finish_State();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // FinishActivity.AllowNavigation
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        case 5: // FinishActivity.ActivityMarkedAsFinished

                            //--------------------- Automation Passed/Failed Result Post ---------------------
                            if (!_posted)
                            {
                                // Combines the running _passed with the flow check at the end.
                                // Checks already failed stay failed, because the current value is
                                // passed in.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("            ################## Collected Gold = (" + base.test_collectedGold + ") - Map (" + _automationCurrentMap + ") ##################");
                                _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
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
        #endregion

        #region Helper Methods
        /// <summary>
        /// Clicks an answer button or the checkmark according to _automation.State. Sub-state 0
        /// clicks the first wrong button, 1 the second wrong button and 2 the correct button. Each
        /// of these then leads on to 3, which clicks the checkmark. Callers set the sub-state
        /// before calling and call again on later ticks until each click finishes.
        /// </summary>
        private void ClickAnAnswer()
        {
            int index = 0;
            int incorrectInx1 = 0;
            int incorrectInx2 = 0;

            // Finds the first button flagged as correct. If none is flagged, index stays 0.
            for (int i = 0; i < base.test_wordButtons.Count; i++)
            {
                if (base.test_wordButtons[i].IsCorrectAnswer)
                {
                    index = i;
                    break;
                }
            }

            // Chooses the other two of the first three buttons as the wrong picks. For example, a
            // correct index of 1 gives wrong indices 0 and 2. If the correct index is above 2,
            // both wrong indices stay 0.
            if (index == 0)
            {
                incorrectInx1 = 1;
                incorrectInx2 = 2;
            }
            else if (index == 1)
            {
                incorrectInx1 = 0;
                incorrectInx2 = 2;
            }
            else if (index == 2)
            {
                incorrectInx1 = 0;
                incorrectInx2 = 1;
            }

            switch (_automation.State)
            {
                case 0:
                    correctAnswerExpected = false;
                    clickAnswerDone = ClickPic(base.test_wordButtons[incorrectInx1].ISprite);
                    // After a wrong pick, the sub-state jumps to 3 so the checkmark is clicked
                    // next. The state's own handler later sets the sub-state for the next pick.
                    if (clickAnswerDone) _automation.State = 3;
                    break;
                case 1:
                    correctAnswerExpected = false;
                    clickAnswerDone = ClickPic(base.test_wordButtons[incorrectInx2].ISprite);
                    if (clickAnswerDone) _automation.State = 3;
                    break;

                case 2:
                    correctAnswerExpected = true;
                    clickAnswerDone = ClickPic(base.test_wordButtons[index].ISprite);
                    // After a correct pick, the sub-state moves from 2 to 3, so the checkmark
                    // follows.
                    if (clickAnswerDone) _automation.State += 1;
                    break;
                case 3:
                    clickAnswerDone = ClickPic(base.test_checkmark);
                    // After the checkmark, the sub-state becomes 4, which matches no case. Further
                    // calls do nothing until a handler sets a new value.
                    if (clickAnswerDone) _automation.State += 1;
                    break;
            }
        }

        /// <summary>
        /// Plays the video of the answer button at _videoPlayedIndex. The index only advances once
        /// ClickPic reports the release. After the third video, index 2 becomes 3, which sets
        /// _playedAllVideos and wraps the index to 0.
        /// </summary>
        private void ClickVideo()
        {
            _logger.Info("                 ###############  Clicking To Play Video = (" + _videoPlayedIndex + ")  ###############");
            if (ClickPic(base.test_wordButtons[_videoPlayedIndex].test_play))
            {
                _videoPlayedIndex++;
                if (_videoPlayedIndex == 3)
                {
                    _playedAllVideos = true;
                    _videoPlayedIndex = 0;
                }
            }

        }

        /// <summary>
        /// Moves the kid along the current map's path, one step per call. While a click is held, it
        /// drags toward _EndPoint. Once the kid has stopped, it presses at the kid's location and
        /// takes the next path point as the drag target. It returns false on every path.
        /// </summary>
        private bool GettingAllTheGold()
        {
            if (_automation.Controller.IsProcessingClick)   //Moving
            {
                // WalkToPoint is given 1.5f as its third argument. It moves _BeginPoint toward
                // _EndPoint through the ref parameter. When it returns true, the button is
                // released, which ends this drag.
                if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 1.5f))
                {
                    _automation.Controller.ReleaseMouseButton();
                }
                // Updated while dragging, so the stop check below only passes once the kid's
                // position no longer changes between ticks.
                _gameKidPreviousLocation = base.test_kid.Location;
                return false;
            }

            else                                //Not Moving
            {
                if (_gameKidPreviousLocation == base.test_kid.Location)
                {
                    // Wraps to the first point after the last one. For example, map 0 has 7
                    // points, so index 7 goes back to 0. The consecutive death count is cleared at
                    // the same time.
                    if (_currentPortalPointOnPath >= _MapExitsAndPortals[_automationCurrentMap].PathToPortal1.Length)
                    {
                        _currentPortalPointOnPath = 0;
                        _consecutiveDeathCount = 0;

                    }
                   
                        if (_gameKidPreviousLocation == base.test_kid.Location)
                        {
                            _logger.Info("                 ###############  Following path - Clicking Location " + _MapExitsAndPortals[_automationCurrentMap].PathToPortal1[_currentPortalPointOnPath]+ " ###############");
                            _BeginPoint = base.test_kid.Location;
                            // Post-increment: the point at the current index becomes the target,
                            // and the index moves on for the next stop.
                            _EndPoint = _MapExitsAndPortals[_automationCurrentMap].PathToPortal1[_currentPortalPointOnPath++];  //next path
                            // Starts the press at the kid itself. The next ticks then take the
                            // held-click branch above and drag toward _EndPoint.
                            _automation.Controller.ClickOnPoint(base.test_kid.Location);
                        }
                        else
                        {
                            _gameKidPreviousLocation = base.test_kid.Location;
                        }
                    
                                        
                }

                // Stores the location after the decision, so the next tick can tell whether the
                // kid has moved since.
                _gameKidPreviousLocation = base.test_kid.Location;

                return false;
            }


        }

        /// <summary>
        /// Two-phase click across ticks. When no click is in progress, it presses on the sprite and
        /// returns false. On a later call, with the click in progress, it releases the button and
        /// returns true. Callers therefore keep calling until it returns true.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }

        }

        private void setupScripting()
        {
            // The script is taken only when one exists and TestType does not include the Sequence
            // flag. For example, a TestType that includes Sequence makes the masked value equal
            // Sequence, so the script is skipped.
            if ((_automation.Script != null) && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
            {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                listScriptString = _automation.Script;
            }
            else _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");

            // Only reports the script's state in the log. The entries are not read here.
            if (listScriptString != null)
            {
                if (listScriptString.Count >= 1)
                {
                    _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");

                }
            }
            else _logger.Info("**** DEBUG **** listScriptString = null");

        }

        #endregion
    }
}
