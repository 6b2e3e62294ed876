using System;
using SelvoVel.PhonicsCommercials;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Enum;


namespace SelvoVel.Test_PhonicsCommercials
{
    [AutomationActivityTest]
    public class Test_PhonicsCommercials : PhonicsCommercials.PhonicsCommercials
    {
        #region Declarations

        // The time to look for if CLIPlayer is running (2 times 150 interactions, 150/50 second delay, Then a second for loading all combined(-1000).
        private const int CLI_PLAYER_TIME = 399;
        // The expected number of times something should be detected.
        private const int TEST_EXPECTED_TIMES_THROUGH = 3;
        private int _currentInteraction;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private bool _passed = true;
        private bool posted = false;
        /// <summary>
        /// This is the GUI minimum run length in milliseconds. State2 replaces it with
        /// CLI_PLAYER_TIME when running headless.
        /// </summary>
        private int video_time = 10000;
        /// <summary>
        /// The constructor overwrites this value from _dateTime, and State2 interaction 0
        /// overwrites it again.
        /// </summary>
        private DateTime _started = DateTime.Now;
        bool test_audioPlaying = false;
        int test_timesThrough = 0;
        #endregion

        #region Constructor

        public Test_PhonicsCommercials(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            // The flow is registered in the constructor, so every expected step exists before
            // State1 runs.
            SetFlow();
        }

        #endregion

        #region Intro
        [State(1)]
        public void State1()
        {
            // The intro needs no checks, so this hands the state to automation as an empty state
            // and only its flow entry "1.0" is recorded.
            _automation.EmptyAutomationState(Intro_State, StateManager.State, StateManager.Interaction);
        }

        #endregion

        #region Commercial Run

        [State(2)]
        public void State2()
        {
            // Ending takes priority over running the state, so once automation asks to end, the
            // commercial is not started again.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // Perform an action, but allow the possibility of an exception to be thrown.
                // Like a game error (spaces exceeds board size). Typically when running the automation this should 
                // throw a poison pill error and restart the activity.
                try
                {
                    // Game errors are caught here so they are logged as activity errors and the
                    // flow check below still runs.
                    Commercial_State();
                }
                catch (Exception ex)
                {
                    // Catch any game side error, send it to automation. This will log them, tell it's running automation
                    // and if it can, restart the game.
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // Only interaction 0 has checks in this state; other interactions just run the
                // activity logic above.
                switch (_currentInteraction)
                {
                    case 0:
                        /* Verify state 2, interaction 0 flow is ok. Will throw an assertion if the flow is not correctly. Next state will have to check 
                        * to see if ssertion occured. */
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        
                        //detects if we are running it in Player - if so then change the automation timing.
                        if (!_automationDetector.IsGUIMode)
                        {
                            // every second 300ms is subtracted from the regular timing ~ so it's allowing a minute of leeway so that it can 
                            // properly end the state
                            _logger.Info("***DEBUG*** - CLIPlayer detected", false);
                            video_time = CLI_PLAYER_TIME;
                        }
                        // The clock restarts after Commercial_State has run, so State3 measures
                        // from the start of this run, not from construction.
                        _started = _dateTime.Now;
                        break;
                }
            }
            catch (Exception ex)
            {
                // This outer catch reports failures in the automation's own checks separately from
                // activity errors.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Replay State
        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // Perform an action, but allow the possibility of an exception to be thrown.
                // Like a game error (spaces exceeds board size). Typically when running the automation this should 
                // throw a poison pill error and restart the activity.
                try
                {
                    Replay_State();
                }
                catch (Exception ex)
                {
                    // Catch any game side error, send it to automation. This will log them, tell it's running automation
                    // and if it can, restart the game.
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                // Interaction 0 checks the run length, and interaction 2 either replays or
                // finishes.
                switch (_currentInteraction)
                {
                    case 0:
                        /* Verify state 3, interaction 0 flow is ok. Will throw an assertion if the flow is not correctly. Next state will have to check 
                        * to see if ssertion occured. */
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        //verifies both the time is 10 seconds and that the audio was able to be replayed.
                        if (!test_audioPlaying)
                        {
                            // This is the time since State2 interaction 0. The threshold is 10000
                            // ms in the GUI and 399 ms headless, so a 350 ms headless run fails.
                            var spent = _dateTime.Now.Subtract(_started);
                            if (spent.TotalMilliseconds < video_time)
                            {
                                _passed = false;
                                _logger.Error("Activity did not run longer than 10 seconds. Actual run length (" + spent.TotalMilliseconds + ")");
                            }

                            // The handler clears test_audioPlaying when PlayAgain stops, so the
                            // next pass into interaction 0 measures the run length again. Each
                            // such pass attaches the handler again.
                            PlayAgain.Stopped += a_Stopped;
                            test_audioPlaying = true;
                        }


                        break;
                    case 2:
                        // This counts every arrival at interaction 2, including the final one
                        // where Play Again is disabled. Three arrivals means two replays plus the
                        // last run.
                        test_timesThrough++;
                        if (NavBar.IsButtonEnabled(NavBarButton.PlayAgain))
                        {
                            // The button is pressed only while the nav bar is showing. Otherwise
                            // nothing happens on this pass, although the count above has already
                            // gone up.
                            if (NavBar.IsShowing == true)
                            {
                                OnPlayAgainButton();
                            }

                        }
                        else
                        {
                            // The first pass with the button disabled posts the result, and any
                            // later pass leaves the activity instead. This keeps the result from
                            // being posted twice.
                            if (!posted)
                            {
                                // Now that the final state has finished, perform one last check to see if the flow is 
                                // ok in it's entirety, synching up both games and automation along the way. will update _passed if it fails 
                                // the flow.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                // An exact match is required, so too many runs fail just as too
                                // few do.
                                if (test_timesThrough != TEST_EXPECTED_TIMES_THROUGH)
                                {
                                    _passed = false;
                                    _logger.Error("FAILED - Number of times through activity (Expected " + TEST_EXPECTED_TIMES_THROUGH + " repeats): " + test_timesThrough);
                                }

                                // Print the final result.
                                _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);

                                // Prevent double posting.
                                posted = true;

                                // Send the final result to CLIPlayer or Warehouse.
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // Leave the activity.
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
        #endregion

        /// <summary>
        /// This clears the flag so the run-length check and the subscription in State3 interaction
        /// 0 happen again for the next run.
        /// </summary>
        private void a_Stopped(object sender, AudioEventArgs e)
        {
            test_audioPlaying = false;
        }
        /// <summary>
        /// Flow keys use the "state.interaction" form, such as "2.0", matching the pairs passed to
        /// VerifyFlow. Each starts as false until that step is verified.
        /// </summary>
        private void SetFlow()
        {
            //there's no responses to verify - as there's no validation needed for commercials. Just make sure it runs.

                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false); //set the intro state
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false); //setup the first run of the commercial and show it
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false); //ensure the time of the video/the replay button

        }
    }
}
