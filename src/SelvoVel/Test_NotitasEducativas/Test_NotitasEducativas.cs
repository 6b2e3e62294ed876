/*
 * Automates the NotitasEducativas video activity through its single state, running the product
 * step first and then acting on the current interaction. Interaction 1 records a start time, and
 * interaction 3 compares the elapsed time with the video's duration. Interaction 5 posts the final
 * result once and hands control back on later calls. Failures set the automation's Passed and
 * EndTest, after which CheckToEndActivity at the top of the state ends the activity.
 */
using SelvoVel.NotitasEducativas;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_NotitasEducativas
{
    [AutomationActivityTest]
	[AutomationMode(TestModes.ProductIntegration)]
	[AutomationMode(ValneRex.Attributes.TestModes.Normal, QuaviTix.Language.Spanish)]
    public class Test_NotitasEducativas : NotitasEducativas.NotitasEducativas
    {
        /// <summary>
        /// Example: a 60000 ms video passes when the measured time is between 45000 and 75000 ms
        /// inclusive.
        /// </summary>
        private const double BUFFER = 15000;    // Buffer time in milliseconds       
		readonly IAutomation _automation;
		readonly IAutomationDetector _automationDetector;
		readonly ILogger _logger;
        DateTime _startTime;
        readonly IDateTime _dateTime;
        int _currentInteraction = -1;
        bool _posted = false;
        bool _passed = true;
        /// <summary>
        /// Gates the DEBUG timing log lines in interactions 1 and 3.
        /// </summary>
        bool _debug = false;
        private DateTime _started = System.DateTime.Now;

        /// <summary>
        /// Registers the single expected flow entry "1.0" through SetFlow and logs the student's
        /// language and the test mode.
        /// </summary>
        public Test_NotitasEducativas(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
			: base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            _started = _dateTime.Now;
			SetFlow();
            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode),false);
		}

		[State(1)]
		public void Activity_State()
		{
			// Returns right after LetsGo once the automation reports that the activity should end,
			// so no step runs after a failure.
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
				    base.Activity_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

				switch(_currentInteraction)
				{
				case 0:
					//Verify Animation Flow
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					break;
				case 1:
					_startTime = _dateTime.Now;
                    if (_debug) _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- StartTime = " + _startTime);
					break;
                case 3:

                    // Check the duration of play time
                    double elapsedTime = (_dateTime.Now - _startTime).TotalMilliseconds;
                    double expectedTime = test_video.Duration.TotalMilliseconds;
                    if (_automationDetector.IsGUIMode)
                    {
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Actual video play time = " + elapsedTime / 1000 + " seconds.");
                            _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Excpected video play time = " + expectedTime / 1000 + " seconds.");
                            _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Buffer time plus or minus " + BUFFER / 1000 + " seconds.");
                        }

                        if (elapsedTime < expectedTime - BUFFER || elapsedTime > expectedTime + BUFFER)
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + elapsedTime / 1000 + ") was not within the buffer of " + BUFFER / 1000 + " seconds. Either too Short or too long then expected play time of (" + test_video.Duration.TotalMilliseconds / 1000 + ").");
                            _passed = false;
                        }
                    }
					break;
                case 5:
                    // The first call verifies the flow and posts the result; any later call at
                    // this interaction calls AutomationLetsGo.
                    if (_posted == false)
					{					    
                        _passed = _automation.VerifyFlowAtEnd(_passed);
						_posted = true;
                        _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                        _automation.PostFinalResult(_passed);
					}
					else
					{
						_automation.AutomationLetsGo(this);
					}
				break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}	

		void SetFlow()
		{
            _automation.Flow.Add(string.Format("{0}.0", 1), false);		    
		}		
    }    
}
