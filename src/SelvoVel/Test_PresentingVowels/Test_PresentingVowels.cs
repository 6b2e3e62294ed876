/*
 * Drives the inherited activity through a scripted run: it registers the expected sequence of
 * state keys with the automation object and supplies one handler per state. Each handler first
 * asks the automation whether to end. It then records the current interaction and runs the
 * matching activity step. At chosen interaction numbers it issues clicks or mouse releases through
 * the controller. Answer-box clicks are spread over states 30 and 40 through the shared
 * _answerCount. State 60 closes the run by checking the flow and posting a single final result.
 */
namespace SelvoVel.Test_PresentingVowels
{
    #region

    using System;
    using SelvoVel.PresentingVowels;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using ValneRex.Attributes;
    using ValneRex.Framework;
    using ValneRex.Primitives;

    #endregion

    [AutomationActivityTest]
    [AutomationMode(TestModes.SingleRun, true)]
    public class Test_PresentingVowels : PresentingVowels
    {
        #region PRIVATE PROPERTIES
        private IAutomation _automation;
        /// <summary>
        /// Reads and writes go straight through to _automation.EndTest, so this property holds no
        /// value of its own.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
        private readonly ILogger _logger;

        private DateTime _started = DateTime.Now;
        private readonly IAutomationDetector _automationDetector;
        private IDateTime _dateTime;
        /// <summary>
        /// Starts at -1 so it matches no case in the state switches until a handler copies
        /// StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        private string _imageBeingCompared = String.Empty;

        /// <summary>
        /// Starts true, and only state 60 changes it, by passing it through VerifyFlowAtEnd before
        /// it is logged and posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set once the final result is posted, so a later pass through state 60 at interaction 2
        /// takes the AutomationLetsGo branch instead of posting again.
        /// </summary>
        private bool _posted = false;

        /// <summary>
        /// Counts answer-box clicks across states 30 and 40: 0 means box 1 is next, 1 means box 2,
        /// and 2 means box 3, after which it returns to 0.
        /// </summary>
        private int _answerCount = 0;
        #endregion

        public Test_PresentingVowels(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The activity is handed to the automation before its state is reset and the flow list
            // is filled.
            _automation.SetupAutomation(this, true);

            _automation.State = 0;
            _automationDetector = automationDetector;
            
            // The expected flow depends on the data set read from the base activity. With data set
            // 3 only keys 10.0, 20.0 and 60.0 are registered; otherwise all six keys from 10.0 to
            // 60.0 are registered, each with the flag false. For example, string.Format("{0}.0",
            // 30) yields "30.0".
            if (base.DataSet == 3)
            {
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 20), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
            }
            else
            {
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 20), false);
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
            }
            _dateTime = dateTime;
        }


        #region states
        [State(10)]
        public void State1()
        {
            // State 10 has no scripted input; the automation helper is given the intro step
            // together with the current state and interaction.
            _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
        }

        [State(20)]
        public void State2()
        {
            // Every handler checks this first; when it returns true, LetsGo is called and neither
            // the activity step nor any scripted input runs on this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // The activity step has its own try. An exception from it is logged as an activity
                // error, and the scripted input below still runs. Exceptions from the input itself
                // reach the outer catch and are logged as automation errors.
                try
                {
                    ShowVowels();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Interaction 0 of each state reports the state and interaction to VerifyFlow.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        // Clicks the first sprite in test_lettersToSelect; interaction 6 releases
                        // it if the controller still reports a click in progress.
                        _automation.Controller.ClickOnSprite(test_lettersToSelect[0], true, 0);
                        break;
                    case 6:
                        // The release is issued only while the controller reports a click being
                        // processed.
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }
             
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

            
        }

        [State(30)]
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

                try
                {
                    MeetLetter();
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
                    // Any click still held is released first. The _answerCount check lets box 1 be
                    // clicked only when the count is 0, and the count then moves to 1 for state
                    // 40.
                    case 4:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }

                        if (_answerCount == 0)
                        {
                            _automation.Controller.ClickOnSprite(Test_answerBox1, true, 0);
                            _answerCount++;
                        }

                        break;
                    case 5:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }

            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }

        [State(40)]
        public void State4()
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
                    OptionSelected();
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
                    // Continues the answer sequence begun in state 30. With a count of 1, box 2 is
                    // clicked and the count becomes 2. On a later pass with a count of 2, box 3 is
                    // clicked and the count resets to 0, so the next state 30 starts again at box
                    // 1. Any other count clicks nothing.
                    case 4:
                        if (_answerCount == 1)
                        {
                            _automation.Controller.ClickOnSprite(Test_answerBox2, true, 0);
                            _answerCount++;
                        }
                        else if (_answerCount == 2)
                        {
                            _automation.Controller.ClickOnSprite(Test_answerBox3, true, 0);
                            _answerCount = 0;
                        }
                        
                        break;
                    case 5:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }

            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }

        [State(50)]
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
                    FinishQuestion();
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
                        // Interaction 3 clicks the first letter sprite and interaction 4 releases
                        // it, two interactions earlier than the same click and release in state
                        // 20.
                        _automation.Controller.ClickOnSprite(test_lettersToSelect[0], true, 0);
                        break;
                    case 4:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton(0, true);
                        }
                        break;
                }


            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }

        [State(60)]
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
                    MyLetsGo();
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
                    // On the first pass through interaction 2, the pass flag is run through
                    // VerifyFlowAtEnd, then logged with the data set and posted. After that,
                    // _posted sends any later pass to AutomationLetsGo instead.
                    case 2:
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            // Set before logging and posting, so if either of those calls throws
                            // into the outer catch, a later pass does not post the result a second
                            // time.
                            _posted = true;

                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);
                            _automation.PostFinalResult(_passed);
                        }
                        else _automation.AutomationLetsGo(this);
                        break;
                }

            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }
        #endregion
    }
}
