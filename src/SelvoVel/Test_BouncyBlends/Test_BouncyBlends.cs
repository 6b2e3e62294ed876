/*
 * Drives an automated run of the BouncyBlends activity by subclassing it and overriding each
 * numbered state handler. Each handler runs the matching base state and logs any exception from it
 * as an activity error. It then acts on specific interaction numbers: verifying the flow, clicking
 * a bouncer chosen by the test mode, or checking the score. Failures in that automation code are
 * logged separately as automation errors. The constructor registers the instance with the
 * automation, and SetFlow then records which state keys the run must reach for the current mode.
 * Finish_State compares the counted correct clicks with the displayed score, then verifies, logs
 * and posts the final result, one step per call.
 */
using System;
using SelvoVel.BouncyBlends;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_BouncyBlends
{
    /// <summary>
    /// Each of the four modes changes which bouncer Start_State clicks and which states SetFlow
    /// expects to be reached.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Standard)]
    [AutomationMode(TestModes.AllIncorrect)]
    [AutomationMode(TestModes.Mixed)]
    [AutomationMode(TestModes.TimeoutTest)]
    public class Test_BouncyBlends : BouncyBlends.BouncyBlends
    {
        private const int WaitTimeBeforeAction = 60000; //60 Seconds

        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        

        /// <summary>
        /// Index of a wrong bouncer, chosen as the one after the correct index and wrapping from 2
        /// back to 0.
        /// </summary>
        private int _incorrectIndex;
        /// <summary>
        /// Incremented each time a correct bouncer is clicked, and compared in Finish_State against
        /// the score shown on screen.
        /// </summary>
        private int _correctAnswerCount;
        /// <summary>
        /// Flips between 0 and 1 on each Mixed-mode click; 0 means the next click goes to a wrong
        /// bouncer.
        /// </summary>
        private int _randomClick;
        /// <summary>
        /// Stays -1 until a state handler copies the current interaction number from the state
        /// manager.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Becomes true only after the last step of the final-result sequence, so the next
        /// interaction-7 call hands control on instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is replaced by whatever VerifyFlowAtEnd returns.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Read from the injected clock rather than the system clock, at interaction 0 of
        /// Start_State.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private bool _debug = false; // turn on to have mouse and grid displayed

        /// <summary>
        /// SetupAutomation runs before the debug overlays are created, and SetFlow runs last
        /// because it reads the automation's TestMode.
        /// </summary>
        public Test_BouncyBlends(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime) : base(dependencies)
        {
            this._automation = auto;
            this._logger = dependencies.Logger;
            this._automation.SetupAutomation(this, true);
            if (_debug)
            {
                this._automation.Controller.CreateGrid(this);
                this._automation.Controller.CreateMouseIndicator(this);
            }
            this._dateTime = datetime;
            this.SetFlow();
        }

        /// <summary>
        /// States that need no input pass their base handler, together with the current state and
        /// interaction, to EmptyAutomationState.
        /// </summary>
        [State(100)]
        public void Intro_State()
        {
            this._automation.EmptyAutomationState(base.Intro, base.StateManager.State, base.StateManager.Interaction);
        }

        [State(200)]
        public void Setup_State()
        {
            this._automation.EmptyAutomationState(base.SetupState, base.StateManager.State, base.StateManager.Interaction);
        }

        [State(300)]
        public void Start_State()
        {
            // When the automation says the activity should end, LetsGo is called and neither the
            // base state nor any click runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try
                {
                    // Kept in its own try so that a failure in the activity is logged as an
                    // activity error and the click logic below still runs.
                    base.StartState();
                }
                catch (Exception t)
                {
                    this._automation.LogActivityError(t, base.StateManager.State, base.StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Interaction 0 checks this state against the expected flow and notes the
                    // round's start time.
                    case 0:
                        this._automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        _startTime = this._dateTime.Now;
                        break;
                    // Interaction 2 makes the click. In TimeoutTest mode no branch matches, so
                    // nothing is clicked.
                    case 2:
                        if (this._automation.TestMode == TestModes.Standard)
                        {
                            this._automation.Controller.ClickOnPoint(base.test_bouncers[base.test_correctindex].Location);
                            // Counted as soon as the click is issued, not when the activity
                            // confirms it.
                            _correctAnswerCount++;
                        }
                        if (this._automation.TestMode == TestModes.AllIncorrect)
                        {
                            // Maps the correct index 0 to 1, 1 to 2 and 2 to 0. Any other index
                            // leaves _incorrectIndex at its previous value, which is 0 at first.
                            if (base.test_correctindex == 0)
                            {
                                _incorrectIndex = 1;
                            }
                            else if (base.test_correctindex == 1)
                            {
                                _incorrectIndex = 2;
                            }
                            else if (base.test_correctindex == 2)
                            {
                                _incorrectIndex = 0;
                            }
                            this._automation.Controller.ClickOnPoint(base.test_bouncers[_incorrectIndex].Location);
                        }
                        // Alternates wrong and right answers, starting with wrong. Round one sees
                        // _randomClick 0, clicks the wrong bouncer and sets it to 1; round two
                        // clicks the correct one, counts it and sets it back to 0.
                        if (this._automation.TestMode == TestModes.Mixed)
                        {
                            if (_randomClick == 0)
                            {
                                if (base.test_correctindex == 0)
                                {
                                    _incorrectIndex = 1;
                                    _randomClick = 1;
                                }
                                else if (base.test_correctindex == 1)
                                {
                                    _incorrectIndex = 2;
                                    _randomClick = 1;
                                }
                                else if (base.test_correctindex == 2)
                                {
                                    _incorrectIndex = 0;
                                    _randomClick = 1;
                                }
                                this._automation.Controller.ClickOnPoint(base.test_bouncers[_incorrectIndex].Location);
                            }
                            else
                            {
                                _randomClick = 0;
                                this._automation.Controller.ClickOnPoint(base.test_bouncers[base.test_correctindex].Location);
                                _correctAnswerCount++;
                            }
                        }
                        break;
                    case 3:
                        // Interaction 3 releases the mouse button if the click is still being
                        // held.
                        if (this._automation.Controller.IsProcessingClick)
                        {
                            this._automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                this._automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
        }

        [State(400)]
        public void Correct_State()
        {
            this._automation.EmptyAutomationState(base.CorrectState, base.StateManager.State, base.StateManager.Interaction);
        }

        /// <summary>
        /// Apart from the end-of-activity check and error logging, this handler only verifies the
        /// flow at interaction 0.
        /// </summary>
        [State(500)]
        public void Incorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try
                {
                    base.IncorrectState();
                }
                catch (Exception t)
                {
                    this._automation.LogActivityError(t, base.StateManager.State, base.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        this._automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                this._automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
        }

        [State(600)]
        public void TimeOut_State()
        {
            this._automation.EmptyAutomationState(base.TimeOutState, base.StateManager.State, base.StateManager.Interaction);
        }

        [State(700)]
        public void NextWord_State()
        {
            this._automation.EmptyAutomationState(base.NextWordState, base.StateManager.State, base.StateManager.Interaction);
        }

        /// <summary>
        /// Interaction 0 checks the score, and interaction 7 drives the final-result sequence.
        /// </summary>
        [State(900)]
        public void Finish_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try
                {
                    base.FinishState();
                }
                catch (Exception t)
                {
                    this._automation.LogActivityError(t, base.StateManager.State, base.StateManager.Interaction);
                }
                int currentScore;
                switch (_currentInteraction)
                {
                    case 0:
                        this._automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        // int.Parse throws on non-numeric score text; the outer catch logs that as
                        // an automation error.
                        currentScore = int.Parse(base.test_ScoreBox.ScoreNumber.GetText());
                        if (_correctAnswerCount != currentScore)
                            _logger.Error("Was expecting Score " + currentScore + " But got Score" + _correctAnswerCount);
                        break;
                    case 7:
                        // Each call performs one step, advances the automation's State and
                        // returns: 0 verifies the flow, 1 logs the result, 2 posts it, and 3 marks
                        // it posted. A State outside 0 to 3 matches nothing, so _posted stays
                        // false.
                        if (!_posted)
                        {
                            switch (_automation.State)
                            {
                                case 0:
                                    _passed = this._automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    return;
                                case 1:
                                    _logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + base.DataSet);
                                    _automation.State++;
                                    return;
                                case 2:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    return;
                                case 3:
                                    _posted = true;
                                    return;
                            }
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                this._automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 53 of the reward screen is the point where control is handed back to the
        /// automation.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try
                {
                    base.RewardScreenState();
                }
                catch (Exception t)
                {
                    this._automation.LogActivityError(t, base.StateManager.State, base.StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 53:
                        this._automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                this._automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
        }

        /// <summary>
        /// Adds keys of the form "state.0", for example "300.0", each with the value false,
        /// matching the interaction-0 VerifyFlow calls. States 100, 200, 300, 700 and 900 are added
        /// in every mode.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 100), false);
            _automation.Flow.Add(string.Format("{0}.0", 200), false);
            _automation.Flow.Add(string.Format("{0}.0", 300), false);
            _automation.Flow.Add(string.Format("{0}.0", 700), false);

            _automation.Flow.Add(string.Format("{0}.0", 900), false);
            // Standard adds 400, AllIncorrect adds 500, Mixed adds both, and TimeoutTest adds 600,
            // matching the states each mode should reach.
            if (_automation.TestMode == TestModes.Standard)
            {
                _automation.Flow.Add(string.Format("{0}.0", 400), false);
            }
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 500), false);
            }
            if (_automation.TestMode == TestModes.Mixed)
            {
                _automation.Flow.Add(string.Format("{0}.0", 400), false);
                _automation.Flow.Add(string.Format("{0}.0", 500), false);
            }
            if (_automation.TestMode == TestModes.TimeoutTest)
            {
                _automation.Flow.Add(string.Format("{0}.0", 600), false);
            }
        }

    }
}
