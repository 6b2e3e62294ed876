/*
 * Drives the Spanish word game through automated play by subclassing it and wrapping each of its
 * five state handlers. Each State method first checks whether the activity should end, then runs
 * the game's own step, and at interaction 0 passes its state number to VerifyFlow against the flow
 * registered in the constructor. In the balloon state it alternates between picking a balloon
 * through FindBalloon and clicking it, counting each click aimed at a correct balloon. The
 * conclusion state compares that count with the game's own correct-click total, then posts the
 * final result one step per call. Exceptions from the game or from the script mark the run failed
 * and end the test.
 */
using System;
using System.Collections.Generic;
using Lanvania.Automation;
using SelvoVel.JuegoDePalabras;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Factory;

namespace SelvoVel.Test_JuegoDePalabras
{
    /// <summary>
    /// Each AutomationModeAttribute registers a test mode for this class; these are the modes that
    /// the TestMode checks in State3 and FindBalloon branch on, where Basic, Smoke, Specialcase1
    /// and Specialcase2 can aim at correct balloons and the rest aim at wrong ones.
    /// </summary>
    [AutomationModeAttribute(TestModes.Basic, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Specialcase1, 1, true)]
    [AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.Random, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Specialcase2, 1, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.Smoke, 1, true)]
    [AutomationModeAttribute(TestModes.Performance, 1, true)]
    public class Test_JuegoDePalabras : JuegoDePalabras.JuegoDePalabras
    {
        /// <summary>
        /// Cap on correct balloons in Specialcase1: once the game's test_numCorrectClicks reaches
        /// 6, that mode switches to wrong balloons.
        /// </summary>
        private const int Specialcase1Totalcorrect = 6;
        /// <summary>
        /// Correct-balloon clicks made by this script; at conclusion interaction 4 it must equal
        /// the game's test_numCorrectClicks or the run is marked failed.
        /// </summary>
        private int _automationCorrectCount = 0;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Set once the four-step posting sequence in State5 has run; after that each call hands
        /// control back through AutomationLetsGo.
        /// </summary>
        bool _posted;
        IGraphic _balloonGraphic;
        /// <summary>
        /// Index into test_movingItems that FindBalloon examines next; State4 resets it to 0 on
        /// every call.
        /// </summary>
        int _currBalloonIndex;
        /// <summary>
        /// Captured before the game step runs, so each switch acts on the interaction the step
        /// started with, even if the game step changes StateManager.Interaction.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Script-level verdict fed to VerifyFlowAtEnd and PostFinalResult; the exception handlers
        /// set _automation.Passed instead and leave this field unchanged.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// SetupAutomation receives this instance before the flow list is filled in, and the logger
        /// is taken from the same dependencies passed to the base game.
        /// </summary>
        public Test_JuegoDePalabras(ActivityDependencies dependencies, IAutomation auto, IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory rewardFactory)
            : base(dependencies, progressTimerFactory, rewardFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            // setup the automation
            _automation.SetupAutomation(this);

            // setup flow
            _automation.Flow.Add(string.Format("{0}.0", 1));
            // With the entry above, the flow holds the strings 1.0 through 5.0, one per state,
            // since string.Format with 2 yields 2.0; each State method calls VerifyFlow with its
            // own state number at interaction 0.
            _automation.Flow.Add(string.Format("{0}.0", 2));
            _automation.Flow.Add(string.Format("{0}.0", 3));
            _automation.Flow.Add(string.Format("{0}.0", 4));
            _automation.Flow.Add(string.Format("{0}.0", 5));
        }

        ///  Intro State
        [State(1)]
        public void State1()
        {
            // When the automation reports the activity should end, the game step is skipped and
            // LetsGo is called instead; every State method starts this way.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The inner try isolates failures in the game's own step: they are logged as
                    // product exceptions and fail the test, yet the interaction switch below still
                    // runs.
                    try
                    {
                        Intro();
                    }
                    catch(Exception exc1)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc1.Message));
                        _logger.Error(exc1.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch(_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            var utilBarState = UtilBar.IsShowing;

                            // IsShowing is nullable; GetValueOrDefault is true only when a value
                            // is present and true, so a null or false reading leaves the bar
                            // alone.
                            if((utilBarState.GetValueOrDefault()) && utilBarState.HasValue)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }

                            break;
                    }
                }
                catch(Exception exc2)
                {
                    // Script errors from the switch land here; placeholder 3 is the automation
                    // state and 2 is the message, so the text order differs from the argument
                    // order.
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc2.Message, _automation.State));
                    _logger.Error(exc2.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }


        //  NextWord State
        [State(2)]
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
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        NextWord();
                    }
                    catch (Exception exc1)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc1.Message));
                        _logger.Error(exc1.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch(_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exc2)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc2.Message, _automation.State));
                    _logger.Error(exc2.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // balloon game state
        [State(3)]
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
                        // The game step runs on every call in this state, so the click logic below
                        // interleaves with the game's balloon updates.
                        GameLoopState();          // Go to the Balloon game
                    }
                    catch (Exception exc1)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc1.Message));
                        _logger.Error(exc1.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch( _currentInteraction )
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);      // Verify we transition to GameLoopState state

                            // Automation state 0 searches and clicks, then moves to -1; -1 waits
                            // until mouse button 0 reads as pressed, releases it and calls
                            // PreviousState.
                            switch (_automation.State)
                            {
                                case -1:      // Reset
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                        _automation.PreviousState();
                                    }

                                    break;
                                case 0:      // Find the next correct or wrong balloon to go up
                                    _balloonGraphic = FindBalloon();
                                    // FindBalloon examines one balloon per call and often returns
                                    // null, so several calls can pass before a click happens.
                                    if( _balloonGraphic != null && _balloonGraphic.ElementVisible && _balloonGraphic.IsEnabled ) 
                                    {
                                        // We are counting correct balloon clicks
                                        if (_automation.TestMode == TestModes.Basic || _automation.TestMode == TestModes.Smoke || 
                                        (_automation.TestMode == TestModes.Specialcase2 || _automation.TestMode == TestModes.Specialcase1 
                                        && test_numCorrectClicks < Specialcase1Totalcorrect))
                                        {
                                            // Uses the same mode test as FindBalloon in the same
                                            // call, so a count is added only when a correct
                                            // balloon was chosen; the log shows the counts from
                                            // before this increment.
                                            _logger.Info(String.Format("       ##########  SELECTING THE CORRECT BALLOON - AutomationClicks ({0}), GameClicks - ({1}) #########", 
                                                _automationCorrectCount, test_numCorrectClicks), false);
                                            _automationCorrectCount++; 
                                        }

                                        // State moves to -1 before the click is issued, so the
                                        // next call waits for and releases the press rather than
                                        // searching again.
                                        _automation.State = -1;
                                        // Clicks horizontally centred, a tenth of the way down the
                                        // sprite; for a 80 by 120 balloon that is offset (40, 12).
                                        _automation.Controller.ClickOnSprite(_balloonGraphic, false, 0, (float)_balloonGraphic.Width/2, 
                                            (float)_balloonGraphic.Height/10);
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception exc2)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc2.Message, _automation.State));
                    _logger.Error(exc2.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }


        // FadeOut state
        [State(4)]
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
                    // Resetting the index here means the next balloon round scans test_movingItems
                    // from the first item.
                    _currBalloonIndex = 0;
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        FadeOutState();
                    }
                    catch (Exception exc1)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc1.Message));
                        _logger.Error(exc1.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch(_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exc2)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc2.Message, _automation.State));
                    _logger.Error(exc2.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        // Conclusion state
        [State(5)]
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
                        ConclusionState();
                    }
                    catch (Exception exc1)
                    {
                        _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc1.Message));
                        _logger.Error(exc1.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // A mismatch only clears _passed; the run continues so the posting
                            // sequence at interaction 5 still reports the failure.
                            if (_automationCorrectCount != test_numCorrectClicks)
                            {
                                _passed = false;

                                _logger.Error(String.Format("FAIL - Number of automation correct clicks {0} NOT equal to the number activity correct clicked {1}.", 
                                    _automationCorrectCount, test_numCorrectClicks));
                            }
                            break;
                        case 5:
                            // Each call advances one step: verify the flow, log the result with
                            // mode and dataset, post it, then set _posted, so the final result is
                            // posted once.
                            if (!_posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // The verdict returned from the end-of-flow check replaces
                                        // _passed, and that value is what gets logged and posted
                                        // next.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 1:
                                        _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet, false);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State = _automation.State + 1;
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
                catch (Exception exc2)
                {
                    _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exc2.Message, _automation.State));
                    _logger.Error(exc2.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// Returns the current balloon's graphic when it is on screen and of the wanted kind,
        /// otherwise null, and advances the index only past on-screen balloons.
        /// </summary>
        public IGraphic FindBalloon()
        {
            IGraphic retBalloonGraphic = null;

            // Once the index reaches the item count, every call returns null until State4 resets
            // it.
            if (_currBalloonIndex < test_movingItems.Count)  // Go thru all balloons
            {
                // On-screen means Y strictly between 25 and 500; a balloon outside that band keeps
                // the index where it is, so the same balloon is checked again next call.
                if (test_movingItems[_currBalloonIndex].BackgroundImage.Y < 500 && 
                    test_movingItems[_currBalloonIndex].BackgroundImage.Y > 25)  // If not off the screen
                {
                    // Because && binds tighter than ||, Specialcase2 always takes this branch
                    // while Specialcase1 takes it only while fewer than 6 correct clicks are
                    // recorded; Random and Performance take the else branch.
                    if (_automation.TestMode == TestModes.Basic || _automation.TestMode == TestModes.Smoke || 
                        (_automation.TestMode == TestModes.Specialcase2 || _automation.TestMode == TestModes.Specialcase1 
                        && test_numCorrectClicks < Specialcase1Totalcorrect))
                    {
                        if (test_movingItems[_currBalloonIndex].IsCorrect)
                            retBalloonGraphic = test_movingItems[_currBalloonIndex].BackgroundImage;
                    }
                    else
                    {
                        if (!test_movingItems[_currBalloonIndex].IsCorrect)
                            retBalloonGraphic = test_movingItems[_currBalloonIndex].BackgroundImage;
                    }
                    // The index moves on even when the balloon was the wrong kind and null is
                    // returned, so each on-screen balloon is offered at most once per round.
                    _currBalloonIndex++;
                }
            }

            return retBalloonGraphic;
        }
    }
}
