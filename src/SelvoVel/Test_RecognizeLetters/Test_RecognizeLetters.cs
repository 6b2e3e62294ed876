/*
 * Runs the letter-recognition activity under automation by subclassing it and wrapping each
 * numbered state handler: every State method first asks whether the activity should end, otherwise
 * runs the base handler for that state and then, on specific interaction numbers, checks what is
 * on screen, clicks a letter hot spot or reports the result. The constructor hands this object to
 * the automation service and fills its Flow table with "state.interaction" keys for the active
 * test mode, and each state reports its interaction 0 to VerifyFlow. ClickLeaf picks the letter,
 * records it in currentClickedLetter and PressedCorrectLetter, and State4 and State5 later check
 * those fields. Any failed check sets _passed to false. The final result is sent over several
 * calls, one step per call, from State7 or RewardScreenState.
 */
using SelvoVel.RecognizeLetters;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Factory;

namespace SelvoVel.Test_RecognizeLetters
{
    using System;
    using System.Linq;
    using System.Timers;
    using QuaviTix;
    using ValneRex.Framework;
    using ValneRex.UI;

    [AutomationActivityTest]
    [AutomationMode(TestModes.AutomatedExitTest)]
    [AutomationMode(TestModes.AutomatedVisitAllInteractionsTest)]
    public class Test_RecognizeLetters : RecognizeLetters.RecognizeLetters
    {
        /// <summary>
        /// Automation service used for the Flow table, mouse control through Controller, error
        /// logging and posting the final result.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays at -1 until a state handler copies StateManager.Interaction into it at the start
        /// of a call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Only the checks in this class set this to false; at the end it is replaced by the value
        /// VerifyFlowAtEnd returns.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// True from the moment ClickSprite starts a click until the sprite's PressEnded handler
        /// runs; ClickLeaf does nothing while it is true, so only one click is in progress at a
        /// time.
        /// </summary>
        private bool _mousePressed = false;
        /// <summary>
        /// Set by ClickLeaf to whether the clicked letter equals CorrectLetter; State4 expects it
        /// true and State5 expects it false.
        /// </summary>
        private bool PressedCorrectLetter = true;
        /// <summary>
        /// Text sprite taken from the clicked hot spot's "LetterSprite" var; State4 and State5 read
        /// its IsGrayed flag and its "Letter" var.
        /// </summary>
        private IText currentClickedLetter;
        /// <summary>
        /// Set once the four-step result sequence reaches its last step; after that, the end
        /// interaction calls AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Counts questions as State3 interaction 0 is reached, so the first question is 1;
        /// multi-game mode passes it as a string key to GetAnswer.
        /// </summary>
        private int _questionNum = 0;
        public Test_RecognizeLetters(ActivityDependencies dependencies, IAutomation auto, IProgressDotsFactory progressDotsFactory, IActivityTimerFactory timerFactory)
            : base(dependencies, progressDotsFactory, timerFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // SetFlow runs after setup and reads the test mode to choose which Flow keys to add.
            _automation.SetupAutomation(this); // setup automation.
            SetFlow();
        }

        [State(1)]
        public void State1()
        {
            // Interaction checks and clicks are skipped here; the introduction is passed to
            // EmptyAutomationState to run.
            _automation.EmptyAutomationState(Introduction, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity() == true)
            {
                // When the automation says the activity should end, the base handler is not run at
                // all on this call.
                LetsGo();
            }
            else
            {
                try
                {

                    // The interaction is captured before the base handler runs, so the switch
                    // below acts on the interaction this call started in even if BeginGame moves
                    // StateManager on.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        BeginGame();
                        
                    }
                    catch (Exception e)
                    {

                        // Exceptions thrown by the activity's own code are logged apart from those
                        // thrown by the checks, and the checks still run afterwards.
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports key "2.0" as reached, then turns on automated input and
                            // hides the util bar if it is showing.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _automation.Controller.EnableAutomation();
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            break;
                        case 1:
                            
                            // On interaction 1 the game background must sit at the origin; a
                            // mismatch stops automated input and marks the test failed.
                            if (GameBackground.Location != new Point(0,0))
                            {
                                _automation.Controller.DisableAutomation();
                                _logger.Error("**AUTOMATION TEST FAILED** - Game Background location (" + GameBackground.Location + ") Should be (" + new Point(0, 0) + ").");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - Game Background location (" + GameBackground.Location + ") is correct.");

                            break;
                    }

                }
                catch (Exception m)
                {
                    // Catches failures in the checks themselves, for example a null sprite, so one
                    // bad check does not end the state handler.
                    _automation.LogAutomationError(m, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity() == true)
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
                        // Base handler for the new-letter state runs first; the checks below
                        // depend on the interaction captured just before it.
                        NewLetterState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The question counter moves up once per new letter, at interaction 0,
                            // before any leaf is clicked for that letter.
                            _questionNum++;
                            break;
                        case 3:
                            // Interaction 3 is where a letter is picked and clicked for the
                            // current question.
                            ClickLeaf();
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
        public void State4()
        {
            if (_automation.CheckToEndActivity() == true)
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
                        // Base handler for the state entered after a correct letter is clicked.
                        CorrectClickState();

                    }
                    catch (Exception e)
                    {

                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _logger.Info("****AUTOMATION DEBUG**** - State 2.7");

                            // If no leaf has been clicked yet, currentClickedLetter is null and
                            // the resulting exception lands in the outer catch as an automation
                            // error.
                            if (currentClickedLetter.IsGrayed == true)
                            {
                                _automation.Controller.DisableAutomation();
                                _logger.Error("**AUTOMATION TEST FAILED** - Correct Letter was set to Gray when pressed.  It was not supposed to be. - Correct Letter(" + currentClickedLetter.Vars["Letter"] + ").");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - Correct Letter was left as not Gray when pressed. - Correct Letter(" + currentClickedLetter.Vars["Letter"] + ").");

                            // PressedCorrectLetter is still the value ClickLeaf gave it for the
                            // last click.
                            if (PressedCorrectLetter == false)
                            {
                                _automation.Controller.DisableAutomation();
                                _logger.Error("**AUTOMATION TEST FAILED** - Correct Letter was expected to be pressed and wasn't. - Correct Letter(" + CorrectLetter + ").");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - Correct Letter was expected to be pressed and was. - Correct Letter(" + CorrectLetter + ").");
                            break;
                        case 1:
                            // Interaction 1 clicks again, so more letters can be tried while the
                            // activity stays in this state.
                            ClickLeaf();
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
        public void State5()
        {
            if (_automation.CheckToEndActivity() == true)
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The state is saved before IncorrectClickState runs, so the Flow key reported
                    // below is "5.0" even if the base handler moves to another state.
                    int _tmpState = StateManager.State;

                    try
                    {
                        IncorrectClickState();

                    }
                    catch (Exception e)
                    {

                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                        case 0:
                            _automation.VerifyFlow(_tmpState, _currentInteraction);
                            _logger.Info("****AUTOMATION DEBUG**** - State 2.9");

                            // After a wrong letter is pressed it is expected to be grayed, the
                            // opposite of the check in State4.
                            if (currentClickedLetter.IsGrayed == false)
                            {
                                _automation.Controller.DisableAutomation();
                                _logger.Error("**AUTOMATION TEST FAILED** - InCorrect Letter was not set to Gray when pressed. - InCorrect Letter(" + currentClickedLetter.Vars["Letter"] + ").");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - InCorrect Letter was set to Gray when pressed. - InCorrect Letter(" + currentClickedLetter.Vars["Letter"] + ").");

                            // This state is reached after a wrong click, so a true
                            // PressedCorrectLetter counts as a failure.
                            if (PressedCorrectLetter == true)
                            {
                                _automation.Controller.DisableAutomation();
                                _logger.Error("**AUTOMATION TEST FAILED** - InCorrect Letter was expected to be pressed and wasn't. - InCorrect Letter(" + currentClickedLetter.Vars["Letter"] + ").");
                                _passed = false;
                            }
                            else
                                _logger.Info("**AUTOMATION TEST PASSED** - InCorrect Letter was expected to be pressed and was. - InCorrect Letter(" + currentClickedLetter.Vars["Letter"] + ").");
                            break;
                        case 1:
                            ClickLeaf();
                            break;
                    }
                }
                catch (Exception e)
                {

                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(6)]
        public void State6()
        {
            // The letter-complete state has no checks here; EmptyAutomationState runs it.
            _automation.EmptyAutomationState(LetterCompleteState, StateManager.State, StateManager.Interaction);
        }

        [State(7)]
        public void State7()
        {
            if (_automation.CheckToEndActivity() == true)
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
                        // Base handler for the exit animation; the result is reported on its
                        // interaction 4.
                        ButterFlyExit();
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
                            if (posted == false)
                            {
                                // Each call does one step and advances _automation.State: 0 checks
                                // the flow at the end, 1 logs the result, 2 posts it, 3 sets
                                // posted. With State at 0, the fifth call made in interaction 4 is
                                // the first to reach AutomationLetsGo.
                                switch (_automation.State)
                                {
                                    case 0:
                                        // The flow check combines the reached keys with the result
                                        // gathered so far and its value becomes the final result.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 1:
                                        // Dispay the test result in the Logger.
                                        _automation.AutomationInfo("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 3:
                                        posted = true;
                                        break;
                                }
                            }
                            else {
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
        /// Wraps the base reward-screen handler the same way; the result sequence runs on its
        /// interaction 53.
        /// </summary>
        [State(-9999)]
        public  void RewardScreenState()
        {
            if (_automation.CheckToEndActivity() == true)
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
                        // Calls the base version of this method explicitly; calling
                        // RewardScreenState here without base would call this wrapper again.
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {

                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 53:
                            if (posted == false)
                            {
                                // Uses the same _automation.State counter and posted flag as
                                // State7, so whichever of the two runs the sequence first leaves
                                // it advanced or finished for the other.
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 1:
                                        // Dispay the test result in the Logger.
                                        _automation.AutomationInfo("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 3:
                                        posted = true;
                                        break;
                                }
                            }
                            else {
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
        /// Scans the leaf hot spots from the last to the first and looks only at those that are
        /// clickable. In exit mode it clicks the first clickable one whose letter matches
        /// CorrectLetter and skips the rest; in visit-all mode it clicks the first clickable one
        /// whatever its letter; in multi-game mode GetAnswer for the current question chooses
        /// between those two behaviours.
        /// </summary>
        private void ClickLeaf()
        {
            // No new click starts while the previous one has not raised PressEnded.
            if (_mousePressed == false)
            {
                for (int i = LeafLetterHotSpots.Length - 1; i >= 0; i--)
                {
                    ISprite letterHotSpot = LeafLetterHotSpots[i];

                    // Pick that one that is clickable.
                    if (letterHotSpot.IsClickable == true)
                    {
                        // Set for every clickable spot examined, so in exit mode with no matching
                        // letter it ends as the last clickable spot looked at, and nothing is
                        // clicked.
                        currentClickedLetter = letterHotSpot.Vars["LetterSprite"] as IText;

                        // In exit mode a clickable spot with a wrong letter falls through the
                        // checks below without a click, and the loop moves on.
                        if (_automation.TestMode == TestModes.AutomatedExitTest)
                        {
                            if ((string)currentClickedLetter.Vars["Letter"] == CorrectLetter)
                            {
                                PressedCorrectLetter = true;
                                ClickSprite(letterHotSpot);
                                break;

                            }

                        }

                        if (_automation.TestMode == TestModes.AutomatedVisitAllInteractionsTest)
                        {
                            if ((string)currentClickedLetter.Vars["Letter"] == CorrectLetter)
                                PressedCorrectLetter = true;
                            else
                                PressedCorrectLetter = false;
                            // Visit-all mode clicks whichever clickable letter comes first from
                            // the end, so both correct and incorrect click states can be reached.
                            ClickSprite(letterHotSpot);
                            break;
                        }

                        if (_automation.TestMode == TestModes.AutomatedMultiGameTest)
                        {
                            // A true answer for this question means only the correct letter is
                            // clicked, as in exit mode.
                            if (_automation.GetAnswer(_questionNum.ToString()) == true)
                            {
                                if ((string)currentClickedLetter.Vars["Letter"] == CorrectLetter)
                                {
                                    PressedCorrectLetter = true;
                                    ClickSprite(letterHotSpot);
                                    break;
                                }
                            }
                            else {
                                if ((string)currentClickedLetter.Vars["Letter"] == CorrectLetter)
                                    PressedCorrectLetter = true;
                                else
                                    PressedCorrectLetter = false;

                                // A wrong answer can lead to the incorrect-click state, so key
                                // "5.0" is added to the expected flow; the check keeps it from
                                // being added twice across questions.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 5, 0)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
                                }
                                ClickSprite(letterHotSpot);
                                break;
                            }
                            

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the three press handlers before the click so they receive the events the click
        /// raises, then marks a click as in progress. center defaults to true.
        /// </summary>
        private void ClickSprite(ISprite sprite, bool center = true)
        {
            if(_automation.Verbose) this._logger.Debug("****DEBUG**** - ClickSprite Called");
            sprite.PressBegan += Test_RecognizeLetters_PressBegan;
            sprite.Pressed += sprite_Pressed;
            sprite.PressEnded += Test_RecognizeLetters_PressEnded;
            _mousePressed = true;
            _automation.Controller.ClickOnSprite(sprite, center);
        }

        void sprite_Pressed(object sender, PressEventArgs e)
        {
            var sprite = sender as ISprite;
            // Only removes itself; a new delegate built from the same method and target compares
            // equal, so the earlier subscription is removed.
            sprite.Pressed -= new EventHandler<PressEventArgs>(sprite_Pressed);
        }

        void Test_RecognizeLetters_PressBegan(object sender, Interface.Manager.PressEventArgs e)
        {
            var sprite = sender as ISprite;
            // Removes itself so later presses on this sprite do not trigger it, then releases
            // mouse button 0, turning the automated press into a full click.
            sprite.PressBegan -= Test_RecognizeLetters_PressBegan;
            _automation.Controller.ReleaseMouseButton(0);
        }

        void Test_RecognizeLetters_PressEnded(object sender, Interface.Manager.PressEventArgs e)
        {
            var sprite = sender as ISprite;
            sprite.PressEnded -= Test_RecognizeLetters_PressEnded;
            // Clearing the flag lets the next ClickLeaf call start another click.
            _mousePressed = false;
        }

        /// <summary>
        /// Sets the Flow for each Automation mode.
        /// </summary>
        private void SetFlow()
        {
            //The keys are state.interaction.
            // -- Automated test to exit (one valid tick from the start of the activity to every interaction.
            if (_automation.TestMode == TestModes.AutomatedExitTest)
            {
                // Exit mode leaves out "5.0", since in this mode ClickLeaf only clicks the correct
                // letter and the incorrect-click state is not expected.
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            }

            // -- Automated test to each unique interaction.
            if (_automation.TestMode == TestModes.AutomatedVisitAllInteractionsTest)
            {
                // Visit-all mode expects every state from 1 to 7, including the incorrect-click
                // state 5, because any clickable letter may be clicked.
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            }

            //  -- Automated test to interact with some parts and exit.
            if (_automation.TestMode == TestModes.AutomatedMultiGameTest)
            {
                // Multi-game mode starts without "5.0"; ClickLeaf adds that key when GetAnswer
                // calls for a wrong answer.
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            }
        }
        


    }
}
