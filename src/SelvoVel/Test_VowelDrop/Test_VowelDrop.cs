/*
 * Drives the VowelDrop activity automatically as a test. States 1 to 6 only wrap the matching base
 * states through the automation core. State 7 adds scripted play while items fall: it picks an
 * eligible item, clicks it, then judges the click by whether the item played or changed colour.
 * State 8 checks the final count and posts a pass or fail result. The constructor sets the
 * vertical click band and registers the expected flow points before any state runs, and every
 * failed check clears the shared _passed flag.
 */
namespace SelvoVel.Test_VowelDrop
{
    using System;

    using SelvoVel.VowelDrop;
    using Lanvania.Automation;
    using ValneRex.Attributes;
    using ValneRex.Factory;
    using ValneRex.Primitives;
    using Lanvania.Automation.Interface;
    using ValneRex.Framework;
    using ValneRex.Sprites;
    using QuaviTix;

    /// <summary>
    /// Testing logic for Monkey Sloth Land.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.randomTest, true)]
    public class Test_VowelDrop : VowelDrop
    {
        //MAGIC NUMBERS
        private const int THREE = 3;

        //DEFAULTS FOR AUTOMATION
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _detector;
        private readonly ILogger _logger;    

        private IAnimation _spriteToClick;
        private string _intended;
        private string _actual;
        /// <summary>
        /// MIN_Y and MAX_Y are exclusive bounds on an item's ScreenY for it to be chosen as a click
        /// target; the constructor sets them.
        /// </summary>
        private int MIN_Y;
        private int MAX_Y;
        /// <summary>
        /// Captured from InitialColor at state 7, interaction 0; a clicked item whose colour later
        /// differs from it counts as a miss.
        /// </summary>
        private Color _regularColor;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// used for messy testing mode
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="Test_VowelDrop"/> class.
        /// </summary>
        /// <param name="dependencies">dependencies for the activity base</param>
        /// <param name="auto">the automation core</param>
        /// <param name="dateTime">source of the current time</param>
        /// <param name="detector">automation detector</param>
        /// <param name="randomFactory">random number generator</param>
        /// <param name="fallingItemsComponentFactory">falling items</param>
        /// <param name="progressTimerFactory">progress timer</param>
        public Test_VowelDrop(
            ActivityDependencies dependencies, 
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector detector, 
            IRandomFactory randomFactory, 
            IFallingItemsComponentFactory fallingItemsComponentFactory, 
            IProgressTimerFactory progressTimerFactory) 
            : base(dependencies, randomFactory, fallingItemsComponentFactory, progressTimerFactory)            
        {
            _detector = detector;
            // GUI mode lowers the bound to -100 so items still slightly above the top edge
            // qualify; an item at ScreenY -50 is eligible only in GUI mode, and one at 300 is
            // never eligible.
            if (_detector.IsGUIMode)
            {
                MIN_Y = -100;
                MAX_Y = 300;
            }
            else
            {
                MIN_Y = 0;
                MAX_Y = 300;
            }
            _dateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;

            //required for interfacing with new automation class.
            _automation.SetupAutomation(this, true);

            //set up all of the flow verificationelements
            this.setFlow();

            //set up the scripting of the activity and webinterface.
            this.setupScripting();            
        }
        /// <summary>
        /// Starts true and is only ever set to false by the checks, then handed to VerifyFlowAtEnd
        /// and posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set on the fourth step of EndActivity; after that, EndActivity only hands off to
        /// AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Counts clicks after which the item reported PlayHasBeenCalled; compared with
        /// Test_CorrectClicks in state 8.
        /// </summary>
        private int _correctCount = 0;

        //CUSTOM Initialize/states
        [State(1)]
        public void State1()
        {
            // Each of states 1 to 6 passes its base state, plus the current state and interaction
            // numbers, to EmptyAutomationState with no extra scripting.
            _automation.EmptyAutomationState(base.Initialize_State, StateManager.State, StateManager.Interaction);
        }
        
        [State(2)]
        public void State2()
        {
            _automation.EmptyAutomationState(base.FlyIn_State, StateManager.State, StateManager.Interaction);
        }
        
        [State(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(base.FirstVowel_State, StateManager.State, StateManager.Interaction);
        }
        
        [State(4)]
        public void State4()
        {
            _automation.EmptyAutomationState(base.SecondVowel_State, StateManager.State, StateManager.Interaction);
        }
        
        [State(5)]
        public void State5()
        {
            _automation.EmptyAutomationState(base.ThirdVowel_State, StateManager.State, StateManager.Interaction);
        }
        
        [State(6)]
        public void State6()
        {
            _automation.EmptyAutomationState(base.FourthVowel_State, StateManager.State, StateManager.Interaction);
        }
        
        /// <summary>
        /// Reference time for every WAIT_TIME delay; reset at state 7 interaction 0, on the release
        /// frame in ClickPic, and on every frame spent judging a click.
        /// </summary>
        DateTime _startTime;
        private int _activitySwitcher = 0;
        /// <summary>
        /// Kind of item to aim for next, either "correct" or "incorrect".
        /// </summary>
        private string _result = "correct";
        /// <summary>
        /// Counts hits where Play was called since the last reset; on reaching THREE it resets and
        /// switches the target to "incorrect".
        /// </summary>
        private int _incorrectTracker = 0;
        /// <summary>
        /// Delay in milliseconds before choosing and before clicking.
        /// </summary>
        private int WAIT_TIME = 3000;
        
        [State(7)]
        public void State7()
        {
            // The end check comes first, so once it fires the base state no longer runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {                
                // Captured before Drop_State runs, so the switch below acts on the interaction
                // that was current when this frame began.
                _currentInteraction = StateManager.Interaction;   
                try
                {
                    // Base activity failures are logged on their own so the scripted steps below
                    // still run in the same frame.
                    Drop_State();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _regularColor = this.Test_FallingItems.InitialColor; 
                        _startTime = _dateTime.Now;
                        break;
                    case 3:
                        switch (_activitySwitcher)
                        {
                            case 0:
                                // Stays in step 0 until WAIT_TIME has passed and an eligible
                                // sprite is found; if none is found the choice is retried on the
                                // next frame.
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > WAIT_TIME)
                                {
                                    if (_result == "correct")
                                        ChooseCorrect(ref _spriteToClick, ref _intended);
                                    else if (_result == "incorrect")
                                        ChooseIncorrect(ref _spriteToClick, ref _intended);

                                    //found an item to click on, wait for movement to complete
                                    if (_spriteToClick != null)
                                        _activitySwitcher = 1;
                                }
                                break;
                            case 1:
                                // ClickPic returns false on the frame that issues the click and
                                // true on the frame that releases it, so step 2 starts only after
                                // the release.
                                if (ClickPic(_spriteToClick.Children[Test_FallingItems._clickableAreaIndex]))
                                    _activitySwitcher = 2;
                                break;
                            case 2:
                                // While neither played nor dimmed, the sprite keeps step 2 running
                                // on later frames, and the timer is restarted on each of them.
                                _startTime = _dateTime.Now;
                                // A played sprite counts as correct even when an incorrect one was
                                // intended, and IntendedGuessTest then records the mismatch.
                                if (_spriteToClick.PlayHasBeenCalled)
                                {
                                    _correctCount++;
                                    _actual = "correct";
                                    IntendedGuessTest(_actual, _intended, _correctCount);
                                    _spriteToClick = null;
                                    _activitySwitcher = 0;
                                    _incorrectTracker++;
                                    // Example: after the third played click the tracker goes 1, 2,
                                    // 3, then resets to 0, and the next choice targets an
                                    // incorrect item.
                                    if (_incorrectTracker == THREE)
                                    {
                                        _incorrectTracker = 0;
                                        _result = "incorrect";
                                    }
                                }
                                else if (_spriteToClick.GetColor() != _regularColor)
                                {//changed colors to dimmed, thats a miss
                                    // A dimmed sprite counts as a miss, and targeting returns to
                                    // correct items.
                                    _actual = "incorrect";
                                    _result = "correct";
                                    IntendedGuessTest(_actual, _intended, _correctCount);
                                    _spriteToClick = null;
                                    _activitySwitcher = 0;
                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures in the scripted steps are logged as automation errors, separate from
                // activity errors.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        //Append to common events
        [State(8)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Same capture-before-run order as in state 7.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    End_State();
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
                        // At interaction 1 the total of played clicks is checked.
                        CorrectNumberTest(_correctCount);
                        break;
                    case 2:
                        // Called on every frame spent at interaction 2 and advances one step per
                        // call.
                        EndActivity();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// A four-step sequence driven by _automation.State, one step per call: verify flow, log,
        /// post the result, mark as posted. Example: calls one to four do these steps in turn, and
        /// the fifth call reaches AutomationLetsGo.
        /// </summary>
        void EndActivity()
        {
            if (!(_posted))
                switch (_automation.State)
                {
                    case 0:
                        // The value returned by VerifyFlowAtEnd, given the current _passed,
                        // replaces _passed.
                        _passed = _automation.VerifyFlowAtEnd(_passed);//_automation.VerifyFlowAtEnd(_passed) returns a variable
                        _automation.State++;
                        break;

                    case 1:
                        // Logged one call before the post actually happens.
                        _logger.Info("Final result posted");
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
            else
                _automation.AutomationLetsGo(this);
        }

        /// <summary>
        /// Registers one "state.interaction" key per state, all at interaction 0 and all false;
        /// states 7 and 8 call VerifyFlow with matching numbers at interaction 0.
        /// </summary>
        void setFlow()
        {
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            // When DataSet is 5, no "6.0" entry is registered.
            if (DataSet != 5)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            }
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 8, 0), false);
        }

        /// <summary>
        /// Sets up the scripting of the activity.
        /// </summary>
        private void setupScripting()
        {
        }

        /// <summary>
        /// Takes the first item in FallingItems order whose name is in CorrectNames, lies inside
        /// the Y band, has not played and is not dimmed; if none matches, both refs keep their
        /// previous values.
        /// </summary>
        void ChooseCorrect(ref IAnimation spriteToClick, ref string intendedGuess)
        {
            foreach (IAnimation fallingGraphic in Test_FallingItems.FallingItems)
            {

                if (Test_FallingItems.CorrectNames.Contains(fallingGraphic.Vars["name"].ToString()) 
                    && fallingGraphic.ScreenY > MIN_Y 
                    && fallingGraphic.ScreenY < MAX_Y 
                    && fallingGraphic.PlayHasBeenCalled == false
                    && fallingGraphic.GetColor() != Test_FallingItems.DimmedColor)
                {
                    intendedGuess = "correct";
                    spriteToClick = fallingGraphic;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of ChooseCorrect, but takes items whose names are not in CorrectNames.
        /// </summary>
        void ChooseIncorrect(ref IAnimation spriteToClick, ref string intendedGuess)
        {
            foreach (IAnimation fallingGraphic in Test_FallingItems.FallingItems)
            {
                string name = fallingGraphic.Vars["name"].ToString();
                if (Test_FallingItems.CorrectNames.Contains(name)
                    == false
                    && fallingGraphic.ScreenY > MIN_Y
                    && fallingGraphic.ScreenY < MAX_Y
                    && fallingGraphic.PlayHasBeenCalled == false
                    && fallingGraphic.GetColor() != Test_FallingItems.DimmedColor)
                {
                    intendedGuess = "incorrect";
                    spriteToClick = fallingGraphic;
                    break;
                }
            }
        }

        bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            // Before WAIT_TIME has elapsed, nothing is done and false is returned.
            if ((_dateTime.Now - _startTime).TotalMilliseconds > WAIT_TIME)
            {
                if (_automation.Controller.IsProcessingClick == false)
                {
                    // First phase: the click starts and false is returned, so the caller tries
                    // again on the next frame.
                    _automation.Controller.ClickOnSprite(IGraphic, centered);
                    return false;
                }
                else
                {
                    // Once the controller reports a click in progress, the button is released, the
                    // timer restarts, and true tells the caller to move on.
                    _automation.Controller.ReleaseMouseButton(0);
                    _startTime = _dateTime.Now;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// checks correct number wit howmany had Play called
        /// </summary>
        /// <param name="numberCorrect">the actual number of playhascalled.</param>
        void CorrectNumberTest(int numberCorrect)
        {
            // A count that differs from Test_CorrectClicks fails the run and logs both numbers.
            if (numberCorrect != Test_CorrectClicks)
            {
                _passed = false;
                _logger.Error("Activity ended with " + numberCorrect + ", rather than the expected " + Test_CorrectClicks);
            }
        }

        /// <summary>
        /// The questionNumber passed in is the running count of played clicks, so the message gives
        /// an approximate position rather than an exact question index.
        /// </summary>
        void IntendedGuessTest(string actual, string intended, int questionNumber)
        {
            if (actual != intended)
            {
                _passed = false;
                _logger.Error("Intended to get the question " + intended + ", instead clicked a(n) " + actual + " around question #" + questionNumber);
            }
        }
    }
}
