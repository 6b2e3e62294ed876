using System;
using System.Diagnostics;
using SelvoVel;
using SelvoVel.FluentReader;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_FluentReader
{
    /// <summary>
    /// Runs in several test modes, each mode attribute carrying a language.
    /// </summary>
    [AutomationActivityTest()]
	[AutomationMode((TestModes.Normal), true)]
	[AutomationMode((TestModes.Challenge), Language.French, true)]
	[AutomationMode((TestModes.Grammar), Language.Chinese, true)]
	[AutomationMode((TestModes.Student), Language.Spanish, true)]
    public class Test_FluentReader : FluentReader.FluentReader
    {
		/// <summary>
		/// Allowed video timing error either way: 15000 ms means a 60 s video passes between 45 s
		/// and 75 s.
		/// </summary>
		private const double BUFFER = 15000; // value in milliseconds (ex. 1000 = 1 second)
		private readonly IAutomation _automation;
		private readonly IAutomationDetector _automationDetector;
		private readonly ILogger _logger;
		private IDateTime _dateTime;
		private DateTime _startTime;

		/// <summary>
		/// Backed by the shared automation EndTest flag, not a local field.
		/// </summary>
		private bool _letsGo {
			get {
				return _automation.EndTest;
			}
			set {
				_automation.EndTest = value;
			}
		}

		private int _currentInteraction = -1;
		private bool _posted = false;
		private bool _passed = true;
		private bool _debug = false;
		/// <summary>
		/// Overwritten from the injected clock in the constructor.
		/// </summary>
		private DateTime _started = DateTime.Now;
		private int _count = 0;
		private Stopwatch _stopWatch = new Stopwatch();
        
        public Test_FluentReader(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector, IResourceLoader resourceLoader)
            :base(dependencies, resourceLoader)
        {
			_automation = auto;
			_logger = dependencies.Logger;
			_automationDetector = automationDetector;

			_automation.SetupAutomation(this, true);  //----  ** - Do not remove: This passes in the delegate containing the TestMode value from the test wfp
			if (_debug)
			{
				_automation.Controller.CreateGrid(this);
				_automation.Controller.CreateMouseIndicator(this);
			}
			_dateTime = dateTime;
			_started = _dateTime.Now;

			SetFlow();
        }

		#region States
		[State(1)]
		public void State1()
		{
			_automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
		}

		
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
						base.State2();						
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);

							// ** - This determines what Activity Module we are currently in and allows us to perform module specific tasks
							if( GetCurrentModule().ModuleID == "m_ShowLetsGoBtn") // ** - This finds the Show Let's Go Button Module
							{

								if (!GetCurrentModule().Done) // ** - This allows us to only perform the action once.
								{
									AutomationPost();
								}
							}

							// Counts interaction 0 visits across all modules; the video check
							// relies on visits 10 and 12 landing in the video module.
							_count++;
							if (GetCurrentModule().ModuleID == "m_PlayVideo")
							{
								if (_count == 10 && _automationDetector.IsGUIMode) //If in GUI mode and this is the 10th time through module
								{
									_startTime = _dateTime.Now;
									if (_debug) _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- StartTime = " + _startTime);
								}
							}
						}
							break;
						case 1:
						{
							if (GetCurrentModule().ModuleID == "m_PlayVideo")
							{
								if (_count == 12 && _automationDetector.IsGUIMode) //If in GUI mode and this is the 12th time through module
								{
									// Measured only in GUI mode, since start time is only recorded
									// there; otherwise _startTime stays default.
									double endTime = (_dateTime.Now - _startTime).TotalMilliseconds;
									double playTime = (Test_ModuleDeserializer.VideoDuration()); 
									if (_automationDetector.IsGUIMode) 
									{
										if (_debug) 
										{
											_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Actual video play time = " + (endTime / 1000) + " seconds.");
											_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Excpected video play time = " + (playTime / 1000)+ " seconds.");
											_logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Buffer time plus or minus " + (BUFFER / 1000) + " seconds.");
										}

										if ((endTime < playTime - BUFFER) || 
											(endTime > playTime + BUFFER))
										{
											_logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + (endTime / 1000) + ") was not within the buffer of " + (BUFFER / 1000) + " seconds. Either too Short or too long then expected play time of (" + (Test_ModuleDeserializer.VideoDuration() / 1000) + ").");
											_passed = false;
										
										}
									}
								}
							}
						}
							break;
						case 2:
						{
							// Releases any press still held from an earlier click before acting on
							// this interaction.
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}

							if( GetCurrentModule().ModuleID == "m_PressEnvelopeBtn" ) // ** - This finds the Press Envelope Button Module
							{
								if( !GetCurrentModule().Done ) // ** - This allows us to only perform the action once.
								{
									_automation.Controller.ClickOnSprite(GetCurrentModule().Clickables["Button"], true);
								}
							}
						}
							break;
						case 3:
						{
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
							}
						}
							break;
						case 4:
						{
							if( GetCurrentModule().ModuleID == "m_PressRecordBtn" ) // ** - This finds the Press Record Button Module
							{
								if( !GetCurrentModule().Done ) // ** - This allows us to only perform the action once.
								{
									_automation.Controller.ClickOnSprite(GetCurrentModule().Clickables["Button"], true);
								}
							}
						}
							break;
						case 5:
						{
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton(0, true);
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
		#endregion

		public override void LetsGo()
		{
			_automation.LetsGo(this);
		}

		public void AutomationPost() //**-- Do not modify: required function to end and post the results
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					// Posts the result once; later calls exit the activity instead.
					if (!_posted)
					{
						_posted = true;

						_logger.Info(string.Format( " [*][*][*][*][*][*]  Final Result = ({0})" +
													", Dataset = ({1})" +
													", Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString() ));
						_automation.PostFinalResult(_passed);
					}
					else
					{
						LetsGo();
					}
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					// Any failure while posting is reported as a failed test and ends the test.
					_automation.PostFinalResult(false);
					_letsGo = true;
				}
			}
		}

		private IAutomationActivityModule GetCurrentModule() // ** - Do Not Modify Just allows you to access the current module
		{
			// Returns null when the module does not implement the automation interface; callers
			// read ModuleID from it directly.
			var curMod = _currModule as IAutomationActivityModule;
			if (curMod == null)
			{
				LoggingManager.Warning("_currModule is not an instance of IAutomationActivityModule.");
			}
			return curMod;
		}

		/// <summary>
		/// Overriden from the FluentReader activity to add stopwatch functionality.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			//If audio is the beep for timer for the For Every Minute module
			if (e.Audio.AudioName == "beep")
			{
				//Start the timer
				_stopWatch.Start();
			}
			//if audio is the last beep for the timer for the For Every Minute module
			if (e.Audio.AudioName == "instruct9")
			{				
				//Stop the timer
				_stopWatch.Stop();

				//If we are in 3D mode
				if (_automationDetector.IsGUIMode)
				{
					//Get the total minutes the timer covered
					int time = (int)TimeSpan.FromMilliseconds(_stopWatch.ElapsedMilliseconds).TotalMinutes;
					//If the time covered were less then a full minute, log an error
				    if (time < 1)
					{
						_logger.Error("Timer ended before a minute: Expected 1 minute: Actual " + time + " minute(s)");
					}
					//If the time covered were greater then a full minute, log an error
				    else if (time > 1)
					{
						_logger.Error("Timer went over a minute: Expected 1 minute: Actual " + time + " minute(s)");
					}
				}
			}
		}
			/// <summary>
        /// Adding Flow style automation to Fluent Reader
        /// </summary>
        private void SetFlow()
        {
			// Every mode listed by the class attributes gets the same two required stages; Add
			// throws if SetFlow runs twice.
			if (_automation.TestMode == TestModes.Normal || _automation.TestMode == TestModes.Student || _automation.TestMode == TestModes.Challenge || _automation.TestMode == TestModes.Grammar)
			{
				// Flow Foundation: fills in the Flow dictionary with a false default to make the flow valid
				//             string: "State.Interaction"
				//             bool: start with false
            
				_automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
				// Flow Foundation: fills in the Flow dictionary with a false default to make the flow valid
				//             string: "State.Interaction"
				//             bool: start with false
                    
				_automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
                
			}
        }
	}
}
