/*
 * Checks the introductory video activity under automation. Its single state handler lets the base
 * activity run its step, then reports interactions 0 to 4 through VerifyFlow and posts the result
 * at interaction 5. It also compares the wall-clock time between interactions 3 and 4, read
 * through the injected clock, with the video's duration, but only when the automation runs with a
 * GUI. Posting is spread over successive calls using the automation's State counter.
 */
using System;
using Activity=SelvoVel.Activity;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.Sprites;
using Lanvania.Services;

namespace SelvoVel.Test_FiccionYNoFiccionIntroduccion
{

	[AutomationMode( TestModes.AllCorrect,Language.Spanish,  true)]

	[AutomationMode( TestModes.AllCorrect_Level3, true)]



	[AutomationActivityTest]
	
	public class Test_FiccionYNoFiccionIntroduccion : Activities.FiccionYNoFiccionIntroduccion.FiccionYNoFiccionIntroduccion
	{
		#region Fields

		/// <summary>
		/// Allowed difference between measured and expected play time, in milliseconds (15 seconds
		/// either way).
		/// </summary>
		private const double BUFFER = 15000; 
		
	   	private int _currentInteraction = -1;  
		
		private bool _posted = false; 
		private bool _passed = true;
		private readonly IAutomation _automation;
		private readonly IAutomationDetector _automationDetector;	
		private readonly ILogger _logger;
		
		private DateTime _started = DateTime.Now;
		
		private DateTime _startTime;
		private readonly IDateTime _dateTime;
		private double _expectedVideoTime;
		
		/// <summary>
		/// Turns on the extra timing logs at interaction 4.
		/// </summary>
		private bool _debug = false;

		#endregion
		
		#region Constructor

		public Test_FiccionYNoFiccionIntroduccion(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
		{         		
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automationDetector = automationDetector;
			_dateTime = dateTime;
			_started = _dateTime.Now;			
			SetFlow();
			
			
				_logger.Info(string.Format(@"             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode), false);
			
		}
		
		#endregion
		

		
		#region Script Methods


		#region State 1
		[State( 1 )]
		public void State_PlayVideo(  )
		{
			// When the activity should end, only LetsGo runs and the handler returns.
			if(_automation.CheckToEndActivity())
			{
				LetsGo();
                return;
            }else{

				try{
					_currentInteraction = StateManager.Interaction;
						// Product exceptions from the base step are logged and end the test, but
						// the switch below still runs.
						try
						{
							base.State_PlayVideo();
						}
						catch(Exception ex)
						{
							_logger.Error(string.Format(@"Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message));
							_logger.Error(ex.StackTrace);
							_automation.Passed = false;
							_automation.EndTest = true;
						}
						
						switch( _currentInteraction )
						{                 
							case 0:
							{
								
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
				
								break;
							}

							case 1:
							{				
								
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								break;
							}

							case 2:
							{
								
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								break;
							}

							case 3:
							{
								
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								// Start of timing and expected length, both in milliseconds, taken
								// when interaction 3 is reached.
								_startTime = _dateTime.Now;
								
								_expectedVideoTime = test_vid.Duration.TotalMilliseconds;
								
								break;
							}

							case 4:
							{
								_automation.VerifyFlow(StateManager.State, _currentInteraction);
								
								_logger.Info("@@@@ DEBUG @@@@ - Automation State 2.1 ", false);
				
								var actualVideoTime = (_dateTime.Now - _startTime).TotalMilliseconds; 
								
              
               					// Timing is checked only in GUI mode; otherwise the measured time
               					// is ignored.
               					if (_automationDetector.IsGUIMode)
								{
									if(_debug){
										_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet  +") -- Actual video play time = " + actualVideoTime/1000 + " seconds." , false);
										_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet  +") -- Excpected video play time = " + _expectedVideoTime/1000 + " seconds." , false);
										_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet  +") -- Buffer time plus or minus " + BUFFER/1000 + " seconds." , false);
									}
									
									// Fails when the measured time is outside expected ± BUFFER.
									// Example: a 120000 ms video passes for measured times from
									// 105 to 135 seconds.
									if ( actualVideoTime/1000 < ((_expectedVideoTime/1000) - (BUFFER/1000))|| actualVideoTime/1000 > ((_expectedVideoTime/1000) + (BUFFER/1000))) 
									{
										_logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoTime/1000 + ") was not within the buffer of " + BUFFER/1000 + " seconds. Either too Short or too long then expected play time of (" + _expectedVideoTime/1000 + ")." );
										_passed = false;
									}
								}		
					

								break;
							}

							//***********Results**********
							case 5:
							{
								
								// Each call does one step and advances _automation.State: check
								// the flow, log, post, then mark the result posted. The next call
								// after that hands control back with AutomationLetsGo.
								if(!_posted){
									switch(_automation.State)
									{
										case 0:
											_passed = _automation.VerifyFlowAtEnd(_passed);
											_automation.State++;
											break;
										case 1:
											_logger.Info(@"Final result: " + _passed.ToString() + ", TestMode: "+ _automation.TestMode.ToString() + ", Dataset: " + DataSet, false);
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
						              
								} else {
									_automation.AutomationLetsGo(this);
								}
								
								break;
							} 
											
						} // End of Interaction Switch
					} catch(Exception e) {
							_logger.Error(string.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, 
							StateManager.Interaction, e.Message, _automation.State));
							_logger.Error(e.StackTrace);
							_automation.Passed = false;
							_automation.EndTest = true;
						} // End of State Catch
			} // End of Else for CheckToEndActivity
		} // End of State_PlayVideo
		#endregion State 1
		
		#region Methods

	    private void SetFlow()
		{
				// Keys "1.0" to "1.4", one for each interaction of state 1 that calls VerifyFlow,
				// all starting false. The same keys are registered in every test mode.
				_automation.Flow.Add(string.Format("{0}.0", 1), false);
				_automation.Flow.Add(string.Format("{0}.1", 1), false);
				_automation.Flow.Add(string.Format("{0}.2", 1), false);
				_automation.Flow.Add(string.Format("{0}.3", 1), false);
				_automation.Flow.Add(string.Format("{0}.4", 1), false);			
		}
		#endregion	
		#endregion
		
	}
}
