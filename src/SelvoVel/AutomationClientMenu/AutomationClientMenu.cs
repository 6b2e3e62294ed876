/*
 * Runs the automation client screen, which registers this device, fetches test jobs from the
 * automation server and launches the activity each job names. The constructor first sets the
 * engine or site-code preferences and the logged-in user to the automation values, disables
 * protected keys and ends any open server session. State1 builds the on-screen labels and buttons,
 * then registers the device, retrying after failures and waiting while the device is disabled.
 * State2 polls for a script, parses its activity name and dataset, may hand off to another product
 * build, logs the run and loads the activity through LoadActivity, using settings built by
 * GetMode. The Test Menu button and the popup manager's Warped event provide a manual path, and
 * the static counters carry over between menu instances.
 */
using System;
using System.Collections.Generic;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Static;
using QuaviTix;
using Color = QuaviTix.Color;
using Point = QuaviTix.Point;
using Product = ValneRex.Enum.Product;
using Lanvania.Automation;
using QuaviTix.Extensions;
using ValneRex.Enum;

namespace SelvoVel.AutomationClientMenu
{
	/// <summary>
	/// Main Automation Menu
	/// </summary>
	[AutomationActivity]
	public class AutomationClientMenu : Activity
	{
		/// <summary>
		/// Shared across menu instances. LoadActivity and the Warped handler increment it; it is
		/// shown as "Test Run Count" and, while still 0, makes State2 interaction 8 log the client
		/// start message.
		/// </summary>
		public static int ActivitiesLaunched = 0;
		/// <summary>
		/// Set by the Test Menu button and cleared once a script is checked out in State2
		/// interaction 1. While it is true, State2 interaction 0 shows the warp dialog.
		/// </summary>
		public static bool Manualmode = false;
		/// <summary>
		/// Gates the debugging labels: they are only created in State1 when this is true, so each
		/// write to Debugging elsewhere also checks it.
		/// </summary>
		public bool Debug = false;
		/// <summary>
		/// Read from the "previous" key of ActivitySpecific in the constructor and shown near the
		/// bottom-left of the screen.
		/// </summary>
		public string PreviousTest = string.Empty;
		/// <summary>
		/// Enum name parsed from the "ProductFeature" preference. It is compared in lower case with
		/// "spanish" (header colour, product hand-off) and "ile".
		/// </summary>
		public string ProductMode = string.Empty;

		/// <summary>
		/// Refers to the engine/automation server
		/// </summary>
		private const string EngineAddress = "10.10.50.9";
		/// <summary>
		/// Refers to our test client's site code that should be added to the database
		/// </summary>
		private const string CloudSiteCode = "automation@test";
		/// <summary>
		/// The stored "LoggedInUser" is compared with this in lower case, so a stored value that
		/// differs only by letter case is left unchanged.
		/// </summary>
		private const string AutomationUser = "automationclient@mail.example";
		private const bool ShowObjectData = false;
		/// <summary>
		/// The constructor replaces this with RandomFactory.Next(5, 10). It is the pause in seconds
		/// between empty job polls in State2 interaction 3.
		/// </summary>
		private readonly int _jobDelaySec = 5;
		/// <summary>
		/// End of the current pause between job polls. Interaction -1 counts down as _dt minus now,
		/// truncated to whole seconds, so 6.9 seconds left shows as 6.
		/// </summary>
		private DateTime _dt = DateTime.Now;
		/// <summary>
		/// Set when a script is requested. State2 interaction 2 gives up 60 seconds after it.
		/// </summary>
		private DateTime _getJobStart = DateTime.Now;
		/// <summary>
		/// Prefix of the retry status text, such as "Initializing Automation." or "Job query timed
		/// out.".
		/// </summary>
		private string _header = string.Empty;
		/// <summary>
		/// Parsed job from GetAutomation: index 0 is the activity name and index 1 the dataset
		/// text.
		/// </summary>
		private string[] _test;
		/// <summary>
		/// Dataset parsed from _test[1]. It is 0 when that text is not an integer; for
		/// maint_installbuild, 0 selects the latest build.
		/// </summary>
		private int _dataset = 0;
		private IText _title;
		private IText _status;
		private IText _button;
		private IText _button2;
		private IText _button3;
		private IText _activityCount;
		private IText _previousTest;
		private IText _osVersion;
		private IText _deviceIdentifier;
		private IText _memorySize;
		/// <summary>
		/// _memoryUsed displays the "Engine:" preference and _memoryChange the "SiteCode:"
		/// preference; both are placed in State1 interaction 1.
		/// </summary>
		private IText _memoryUsed;
		private IText _memoryChange;
		private IText _gameObjects;
		private IText _go2;
		private IText _go3;
		private IText _go4;
		private IText _go5;
		private IText _go6;
		private IText _go7;
		private IText _go8;
		private IText _disabled;
		private IText _cacheType;
		private IText _lab;
		/// <summary>
		/// Public debugging labels. They stay null unless Debug was true when State1 built the
		/// screen.
		/// </summary>
		public IText Debugging, DebuggingState, DebuggingInteraction, DebuggingAutomation;
		private IText _goLow;
		private int _gOLow;
		private int _gOHigh;
		private IText _goHigh;
		private IText _client;
		private IText _clientVersion;

		/// <summary>
		/// True only while State2 waits between job polls, so interaction -1 refreshes the
		/// countdown. Interaction 4 clears it.
		/// </summary>
		private bool _updateCounter;

		/// <summary>
		/// Its Automation flag is true while this menu is active, and LetsGo sets it back to false.
		/// </summary>
		private readonly IPopupWindowManager _popupWindowManager;
		private readonly IApplication _application;
		private readonly IAutomation _automation;
		private readonly AutomationTestLogger _logger;
		private readonly IPreferences _pref;
		private readonly IDateTime _dateTime;
		/// <summary>
		/// Start of the current timing window: the 1-second settle time after registering, or the
		/// 30-second wait while disabled.
		/// </summary>
		private DateTime _startTime;
		/// <summary>
		/// Time of the registration attempt that the 300-second failure retry is measured from.
		/// Interaction 3 resets it together with _startTime.
		/// </summary>
		private DateTime _regStartTime;
		private readonly ISettingsProcessor _settingsProcessor;
		private readonly IRecordingManager _recordingManager;

		public AutomationClientMenu(ActivityDependencies dependencies, IAutomation auto, IPopupWindowManager popupWindowManager, IPreferences pref, IServerCommunication server, IProtectedKeysManager pkm,
			AutomationTestLogger logger, IDateTime dt, ISettingsProcessor settingsProcessor)
			: base(dependencies)
		{
			_settingsProcessor = settingsProcessor;
			_dateTime = dt;
			_pref = pref;
			_automation = auto;
			_logger = logger;
			_application = dependencies.Application;
			_popupWindowManager = popupWindowManager;
			// Marks the popup manager as running under automation until LetsGo clears it. The
			// Warped handler stays subscribed until it runs once or an activity is loaded.
			_popupWindowManager.Automation = true;
			_popupWindowManager.Warped += _popupWindowManager_Warped;
			_automation.SetupAutomation(this);
			// No test type is set until the Warped handler or a job sets one. LoadActivity later
			// checks for the Student type.
			_automation.TestType = TestTypes.NoAutomation;
			_recordingManager = dependencies.RecordingManager;

			//disable as to not crash if accidentally enabled
			if (pkm != null && pkm.IsEnabled)
			{
				pkm.IsEnabled = false;
			}

			if (server != null)
			{
				// Ends any existing server session with the AppCrashed status before the client
				// starts polling for jobs.
				server.TerminateSession(SessionEndingStatus.AppCrashed);
			}

			// clean up history object
			_automation.GetHistory.Clear();

			//used to stage the client launch
			_jobDelaySec = RandomFactory.Next(5, 10);

			Product product;
			// ProductMode keeps the enum's name, which State1 and State2 later compare in lower
			// case.
			_pref.GetString("ProductFeature").ToEnum(out product);
			_logger.Info("            #############  productMode = (" + product + ")  ###################");
			ProductMode = product.ToString();

			if (ActivitySpecific != null && ActivitySpecific.ContainsKey("previous"))
			{
				PreviousTest = ActivitySpecific["previous"];
			}

			string url;
			// A WebGL client must point at the cloud site code; every other platform must point at
			// the engine address. Each branch blanks the other preference so only one target is
			// set. When the stored value is empty, the log shows the site-code preference as the
			// old value.
			if (_automation.Platform == "WebGL")
			{
				url = _pref.GetString("CloudSiteCode_sync");
				if (!CloudSiteCode.Equals(url))
				{
					_logger.Info(string.Format("Switching engine from {0} to {1}", string.IsNullOrEmpty(url) ? _pref.GetString("CloudSiteCode_sync") : url, CloudSiteCode));
					_pref.SetString("EngineAddress_sync", string.Empty);
					_pref.SetString("CloudSiteCode_sync", CloudSiteCode);
				}
			}
			else
			{
				url = _pref.GetString("EngineAddress_sync");
				if (!EngineAddress.Equals(url))
				{
					_logger.Info(string.Format("Switching engine from {0} to {1}", string.IsNullOrEmpty(url) ? _pref.GetString("CloudSiteCode_sync") : url, EngineAddress));
					_pref.SetString("EngineAddress_sync", EngineAddress);
					_pref.SetString("CloudSiteCode_sync", string.Empty);
				}
			}
			// change the user since we may have changed the engine
			string user = _pref.GetString("LoggedInUser");

			// Changing the target engine may invalidate the stored login, so the automation
			// account is enforced here as well.
			if (!AutomationUser.Equals(user.ToLower()))
			{
				_logger.Info(string.Format("Switching user from {0} to {1}", user, AutomationUser));
				_pref.SetString("LoggedInUser", AutomationUser);
			}
		}

		/// <summary>
		/// Write-only. Values set before State1 creates _status are dropped silently.
		/// </summary>
		string Status
		{
			set
			{
				if (_status != null)
				{
					_status.SetText(value);
				}
			}
		}

		/// <summary>
		/// The first state
		/// </summary>
		[State(1)]
		public void State1()
		{
			// Interaction 0 waits for the settings bundle, 1 builds the screen, 2 asks WebGL for
			// recording permission, 3 starts registration, 4 polls its result and 5 waits while
			// the device is disabled.
			UpdateDebuggingInfo(StateManager.State.ToString(), StateManager.Interaction.ToString(), _automation.State.ToString());
			switch (StateManager.Interaction)
			{
				case 0:
					// Wrapping the task in a wait event holds the state machine until the settings
					// bundle has been fetched and processed.
					StateManager.WaitFor(new TaskWaitEvent(_settingsProcessor.GetAndProcessSettingsBundle()));
					break;
				case 1:
					StateManager.WaitFor(Delay(100));
					var header = new Color(25, 150, 25);
					// Spanish builds draw every header label in red, other builds in green.
					if (ProductMode.ToLower() == "spanish") header = new Color("FF0000");

					// Title
					_client = InitializeText(string.Format("{0}", _automation.MachineName));
					_client.Location = new Point(10, 10);
					_client.FontSize = 30;
					_client.SetColor(header);
					_client.Visible = true;
					_client.Enable();

					// Title
					_title = InitializeText(string.Format("Automation Client Menu ({0})", _automation.Platform));
					_title.Location = new Point(10, 50);
					_title.FontSize = 30;
					_title.SetColor(header);
					_title.Visible = true;
					_title.Enable();

					// OS Version
					_osVersion = InitializeText(string.Format("{0}", _automation.OperatingSystem));
					_osVersion.Location = new Point(10, 90);
					_osVersion.FontSize = 10;
					_osVersion.SetColor(header);
					_osVersion.Visible = true;
					_osVersion.Enable();

					if (Debug)
					{
						// Debugging
						Debugging = InitializeText(string.Format("{0}", _automation.Xml));
						Debugging.Location = new Point(10, 105);
						Debugging.Width = 750;
						Debugging.Height = 100;
						Debugging.WordWrap = true;
						Debugging.FontSize = 10;
						Debugging.SetColor(new Color(125, 200, 125));
						Debugging.Visible = true;
						Debugging.Enable();

						// DebuggingState
						DebuggingState = InitializeText("State: ");
						DebuggingState.Location = new Point(600, 155);
						DebuggingState.FontSize = 15;
						DebuggingState.SetColor(header);
						DebuggingState.Visible = true;
						DebuggingState.Enable();

						// DebuggingInteraction
						DebuggingInteraction = InitializeText("Interaction: ");
						DebuggingInteraction.Location = new Point(600, 175);
						DebuggingInteraction.FontSize = 15;
						DebuggingInteraction.SetColor(header);
						DebuggingInteraction.Visible = true;
						DebuggingInteraction.Enable();

						// DebuggingAutomation
						DebuggingAutomation = InitializeText("Automation Interaction: ");
						DebuggingAutomation.Location = new Point(600, 195);
						DebuggingAutomation.FontSize = 15;
						DebuggingAutomation.SetColor(header);
						DebuggingAutomation.Visible = true;
						DebuggingAutomation.Enable();
					}

					// Status
					_status = InitializeText(("Waiting for job"));
					_status.Location = new Point(10, 125);
					_status.FontSize = 20;
					_status.SetColor(header);
					_status.Visible = true;
					_status.Enable();


					// Client Version
					_clientVersion = InitializeText("Client Version: " + _automation.Version);
					_clientVersion.Location = new Point(10, 150);
					_clientVersion.FontSize = 20;
					_clientVersion.SetColor(header);
					_clientVersion.Visible = true;
					_clientVersion.Enable();

					_lab = InitializeText("Lab identifier:");
					_lab.Location = new Point(10, 215);
					_lab.FontSize = 15;
					_lab.SetColor(header);
					_lab.Visible = true;
					_lab.Enable();

					// Reassigns the _clientVersion field, so afterwards it refers to this Product
					// Mode label at y 175 rather than the version label.
					_clientVersion = InitializeText("Product Mode: " + ProductMode);
					_clientVersion.Location = new Point(10, 175);
					_clientVersion.FontSize = 20;
					_clientVersion.SetColor(header);
					_clientVersion.Visible = true;
					_clientVersion.Enable();

					_cacheType = InitializeText("Cache Type: " + _pref.GetString("CachingMode"));
					_cacheType.FontSize = 20;
					// Right-aligns the label against x 800 with a 20-pixel margin. For example, a
					// label 200 wide starts at x 580.
					_cacheType.Location = new Point(800 - _cacheType.Width - 20, 175);
					_cacheType.SetColor(header);
					_cacheType.Visible = true;
					_cacheType.Enable();

					// Device Identifier
					_deviceIdentifier = InitializeText("Device Identifier: " + _automation.GetDeviceIdentifier());
					_deviceIdentifier.Location = new Point(10, 200);
					_deviceIdentifier.FontSize = 10;
					_deviceIdentifier.SetColor(header);
					_deviceIdentifier.Visible = true;
					_deviceIdentifier.Enable();

					_button = InitializeText("Test Menu");
					// Opens manual test selection. LoadActivity and LetsGo unsubscribe this
					// handler.
					_button.Pressed += _button_Pressed;
					_button.Location = new Point(800 - _button.Width - 20, 50);
					_button.FontSize = 20;
					_button.SetColor(header);
					_button.Visible = true;
					_button.Enable();

					_button2 = InitializeText("Refresh DeviceId");
					_button2.Pressed += _cleanDeviceId;
					_button2.Location = new Point(800 - _button2.Width - 20, 500);
					_button2.FontSize = 20;
					_button2.SetColor(header);
					_button2.Visible = true;
					_button2.Enable();

					_button3 = InitializeText("OnScreenLogger Toggle");
					_button3.Pressed += _onScreenLoggerToggle;
					// Placed 50 pixels above the Refresh DeviceId button and 5 pixels from the
					// right edge.
					_button3.Location = new Point(800 - _button3.Width - 5, _button2.Location.Y - 50);
					_button3.FontSize = 20;
					_button3.SetColor(header);
					_button3.Visible = true;
					_button3.Enable();

					_activityCount = InitializeText("Test Run Count: " + ActivitiesLaunched);
					_activityCount.Location = new Point(800 - _activityCount.Width - 20, 125);
					_activityCount.FontSize = 20;
					_activityCount.SetColor(header);
					_activityCount.Visible = true;
					_activityCount.Enable();

					// PreviousTest
					_previousTest = InitializeText((PreviousTest));
					// The bottom-left labels stack upwards. With a height of 30, the previous test
					// sits at y 475, the site code at 435 and the engine at 395.
					_previousTest.Location = new Point(10, 525 - _previousTest.Height - 20);
					_previousTest.FontSize = 20;
					_previousTest.SetColor(header);
					_previousTest.Visible = true;
					_previousTest.Enable();

					_disabled = InitializeText("Automation Disabled!");
					_disabled.FontSize = 75;
					// Centred on (400, 300) and hidden. Interaction 4 shows it when registration
					// reports Disabled.
					_disabled.Location = new Point(400 - _disabled.Width / 2, 300 - _disabled.Height / 2);
					_disabled.SetColor(Colors.Red);
					_disabled.Visible = false;

					_memoryChange = InitializeText("SiteCode: " + _pref.GetString("CloudSiteCode_sync"));
					_memoryChange.Location = new Point(10, _previousTest.Y - _previousTest.Height - 10);
					_memoryChange.FontSize = 20;
					_memoryChange.SetColor(header);
					_memoryChange.Visible = true;
					_memoryChange.Enable();

					_memoryUsed = InitializeText("Engine: " + _pref.GetString("EngineAddress_sync"));
					_memoryUsed.Location = new Point(10, _memoryChange.Y - _previousTest.Height - 10);
					_memoryUsed.FontSize = 20;
					_memoryUsed.SetColor(header);
					_memoryUsed.Visible = true;
					_memoryUsed.Enable();

					// Clears the per-job automation values before the device registers.
					_automation.LogFileName = "";
					_automation.TestCaseID = 0;
					_automation.State = 0;
					UtilBar.Disable();
					break;
				case 2:
					// Only WebGL waits for recording permission here; other platforms pass
					// straight through.
					if (Application.IsWebGL)
					{
						StateManager.WaitFor(RecordingManager.RequestPermission());
					}
					break;
				case 3:             // Register this device as an automation device
					Status = "Registering this device for automation";
					// Registration runs in the background, and interaction 4 reads its outcome
					// from Registered.
					_automation.RegisterDevice();
					_startTime = _regStartTime = _dateTime.Now;
					break;
				case 4:             // See if this device registered okay
					// Waits 1 second after each registration request before reading the result.
					if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
					{
						// Good registration
						if (_automation.Registered == AutomationRegistering.Success)
						{
							_disabled.Visible = false;
							_disabled.Disable();
							_lab.SetText(string.Format("Lab identifier: {0}", _automation.Lab ?? "<Not assigned to a Lab>"));
							_automation.LogSystemToClientDb();
							// Success moves on to State2, the job loop.
							StateManager.GoToNextState();
							_client.SetText(_automation.GetMachineName());
						}

						// Bad registration
						if (_automation.Registered == AutomationRegistering.Failed)
						{
							if (!UserInput.IsEnabled) UserInput.Enable();
							// Example: 120 seconds after the first attempt the status reads
							// "Retrying in 180 seconds". Once more than 300 seconds have passed,
							// interaction 3 registers again and resets both timers.
							var total = (int)(_dateTime.Now - _regStartTime).TotalSeconds;
							Status = string.Format("Device Registration Failed.  Retrying in {0} seconds.", 300 - total);
							if (total > 300) StateManager.GoToInteraction(3);
						}

						// Search for disabled
						if (_automation.Registered == AutomationRegistering.Disabled)
						{
							// A disabled device shows the red banner and waits 30 seconds in
							// interaction 5 before registering again.
							StateManager.GoToInteraction(5);
							_disabled.Visible = true;
							_disabled.Enable();
							_startTime = _dateTime.Now;
							_client.SetText(_automation.GetMachineName());
						}
					}
					// Keeps polling while Registered has none of the three outcomes checked above.
					StateManager.RepeatInteraction();
					break;
				case 5:				// Wait
					if ((_dateTime.Now - _startTime).TotalMilliseconds > 30000) //30 seconds
					{
						StateManager.GoToInteraction(3);
					}
					StateManager.RepeatInteraction();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Start the automation activity
		/// </summary>
		[State(2)]
		public void State2()
		{

			// UpdateMemoryStat has an empty body.
			UpdateMemoryStat();
			UpdateDebuggingInfo(StateManager.State.ToString(), StateManager.Interaction.ToString(), _automation.State.ToString());

			switch (StateManager.Interaction)
			{
				// Only has an effect while a pause between job polls is running.
				case -1:	// Dummy node for just updating the time while it waits between trys
					if (_updateCounter)
					{
						var total = (int)(_dt - DateTime.Now).TotalSeconds;
						Status = string.Empty + _header + "  Retrying in " + total + " seconds";
					}
					break;
				case 0:		// Make sure the automation endpoints are okay
					// Logs how many activities have run so far this session, then goes to
					// interaction 6.
					_logger.LogToClient(string.Format("Activities Launched this session: {0}", ActivitiesLaunched), _automation.MachineName, true, true);
					if (Manualmode)
					{
						_popupWindowManager.ShowWarpDialog(); // showing a warp dialog just to get it instantiated
					}
					_header = "Initializing Automation.";
					StateManager.GoToInteraction(6);
					break;
				case 1:		// Get Script
					// The normal path runs when the previous test did not time out or has no test
					// case ID. The timed-out path first calls CleanUpPreviousTest once, marked by
					// incrementing _automation.State. It then repeats until no HTTP request is
					// processing and clears TimedOut, so the next call takes the normal path.
					if (!_automation.TimedOut || _automation.TestCaseID == 0)	// normal (not timed out)
					{
						_automation.TimedOut = false;
						Manualmode = false;
						Status = "Checking out automation script";
						_getJobStart = DateTime.Now;
						_automation.GetAutomationScript();
					}
					else						// timed out so close everything
					{
						if (_automation.State == 0)
						{
							Status = "Cleaning up previous test.";
							_automation.CleanUpPreviousTest(false);
							_automation.State++;
						}
						else
						{
							// Here we should give the automation Central time to receive our xml log and update its database
							if (!_automation.IsHTTPProcessing)
							{
								// We are done timing out
								_automation.TimedOut = false;
							}
							else
							{
								if (Debug) Debugging.SetText("http still processing");
							}
						}
						StateManager.RepeatInteraction();
					}
					break;
				case 2:		// Wait for Server
					// After 60 seconds without a reply, interaction 3 shows "Job query timed out."
					// and waits before polling again.
					if ((DateTime.Now - _getJobStart).TotalMilliseconds > 60000)	// 60 seconds
					{
						_header = "Job query timed out.";
						StateManager.GoToInteraction(3);
					}
					else
					{
						Status = string.Format("Waiting for server to reply. {0:F0} seconds.", (DateTime.Now - _getJobStart).TotalSeconds);
					}
					// Once the script XML has arrived it is parsed into _test. Until then this
					// interaction repeats and shows the elapsed seconds.
					if (!string.IsNullOrEmpty(_automation.Xml))
					{
						Status = "Parsing job";
						_test = _automation.GetAutomation();
						if (Debug) Debugging.SetText(_automation.Xml);
					}
					else
					{
						StateManager.RepeatInteraction();
					}
					break;

				case 3:		// Get the dataset for the activity
					// A job is present when _test[0] has text. A numeric dataset jumps to
					// interaction 5. A non-numeric one sets _dataset to 0 without that jump.
					if (_test != null && !string.IsNullOrEmpty(_test[0]))
					{
						Status = "Parsing Dataset";
						if (!int.TryParse(_test[1], out _dataset))
						{
							_dataset = 0;
						}
						else
						{
							StateManager.GoToInteraction(5);
						}
					}
					else		// Wait and then get a new job
					{
						// With no job, it enables input so Test Menu can be pressed, hides the
						// legacy nav button and sets _dt. Example: with _jobDelaySec 7 it waits
						// 7000 ms, and interaction -1 counts down from 7.
						_updateCounter = true;
						Status = string.Empty + _header + "  Trying in " + _jobDelaySec + " seconds";
						UserInput.Enable();
						NavBar.EnableButton(NavBarButton.LegacyToggle, false);
						NavBar.LegacyShow(false);
						_dt = DateTime.Now + new TimeSpan(0, 0, _jobDelaySec);
						StateManager.WaitFor(Delay(_jobDelaySec * 1000, false));
					}
					break;

				case 4:		// Try again
					// Stops the countdown and requests a script again.
					_updateCounter = false;
					StateManager.GoToInteraction(1);
					break;

				case 5:		// Check for multiple apps
					bool res = false;
					// If the job needs a different product than the one running, the other product
					// is opened. For Spanish on the web player or in the editor, the address is
					// opened and this menu is reloaded; on iPad the app link opens directly. For
					// "ile" every platform opens its target directly. Whenever the product
					// differed, CrashCurrentApp is loaded. Install-build jobs skip this check.
					if (_test[0].ToLower() != "maint_installbuild")
					{
						string url = string.Empty;
						if (_automation.ProductModeJob.ToLower() == "spanish" && ProductMode.ToLower() != "spanish")
						{
							res = true;
							if (Application.IsWebPlayer) url = "http://tablet.example/spanish/?automationclientmenu";
							if (Application.IsIPad) Application.OpenUrl("tabletappespanol://");
							if (Application.IsEditor) url = "http://tablet.example/spanish/?automationclientmenu";
						}
						else if (_automation.ProductModeJob.ToLower() == "ile" && ProductMode.ToLower() != "ile")
						{
							res = true;
							if (Application.IsWebPlayer) Application.OpenUrl("http://tablet.example/AutomationTest/?automationclientmenu");
							if (Application.IsIPad) Application.OpenUrl("tabletapp://");
							if (Application.IsEditor) Application.OpenUrl("http://tablet.example/AutomationTest/?automationclientmenu");

						}
						if (url != string.Empty)
						{
							Application.OpenUrl(url);
							LoadActivity("AutomationClientMenu", 0, GetMode());
							StateManager.GoToInteraction(10);
						}
					}
					if (res)
					{
						LoadActivity("CrashCurrentApp", 0, GetMode());
					}
					// Runs whether or not a hand-off happened, then moves to interaction 8.
					_status.SetText("Running job: " + _test[0] + " - " + _dataset);
					StateManager.GoToInteraction(8);
					break;
				case 6:		// Register device as an automation device
					// Holds here while the manual warp dialog is open. Once it closes, a failed
					// registration goes back to State1 interaction 4; otherwise interaction 3
					// checks for a job.
					if (_popupWindowManager.WarpWindowShowing)
					{
						_status.SetText("Manual test selection mode");
						StateManager.RepeatInteraction();
					}
					else
					{
						if (_automation.Registered == AutomationRegistering.Failed)
						{
							StateManager.GoToState(1, 4);
						}
						else
						{
							StateManager.GoToInteraction(3);
						}
					}
					break;
				case 8:		// Want to log out our client activity
					// The start-of-client message is logged only before the first activity of the
					// session.
					if (ActivitiesLaunched == 0) _logger.LogToClient("Automation Client Started on build " + _automation.Version, _automation.MachineName, true, true);
					_logger.LogToClient(string.Format("Loading: {0} - {1}", _test[0], _dataset), _automation.MachineName, true, true);
					StateManager.GoToInteraction(9);
					break;
				case 9:		// Load the activity
					// maint_installbuild opens the install page, passing the dataset as the build
					// number or "latest" when it is 0. maint_openurl opens the script's "url"
					// value. Any other name waits until HTTP processing ends, then loads that
					// activity with settings from GetMode.
					if (_test[0].ToLower() == "maint_installbuild")
					{
						Application.OpenUrl(_dataset == 0 ? "http://qa-automation2.example/InstallApp.php?buildnumber=latest" : string.Format("http://qa-automation2.example/InstallApp.php?buildnumber={0}", _dataset));
					}
					else if (_test[0].ToLower() == "maint_openurl")
					{
						Application.OpenUrl((string)_automation.Script["url"]);
					}
					else if (!_automation.IsHTTPProcessing)
					{
						LoadActivity(_test[0], _dataset, GetMode(_dataset));
					}
					else
					{
						StateManager.RepeatInteraction();
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Given someone is visiting the url
		/// </summary>
		[State(100)]
		public void State100()
		{
			// Interaction 0 requests the machine name for this platform. Interaction 1 repeats
			// until it has arrived, shows it and moves to State2.
			UpdateDebuggingInfo(StateManager.State.ToString(), StateManager.Interaction.ToString(), _automation.State.ToString());
			switch (StateManager.Interaction)
			{
				case 0:
					_automation.GetMachineName(_automation.Platform);
					Status = "Getting Machine Name";
					break;
				case 1:
					if (_automation.HaveMachineName)
					{
						_client.SetText(_automation.GetMachineName());
						StateManager.GoToState(2);
					}
					else
					{
						StateManager.RepeatInteraction();
					}
					break;
			}
		}

		private void _button_Pressed(object sender, PressEventArgs e)
		{
			// Clears pending waits, such as the pause between job polls, so State2 interaction 6
			// can react to the open dialog at once.
			Manualmode = true;
			_popupWindowManager.ShowWarpDialog();
			StateManager.ClearWaitEvents();
			StateManager.GoToState(2, 6);
		}
		private void _cleanDeviceId(object sender, PressEventArgs e)
		{
			// Removes the stored AutomationID, shows the identifier GetDeviceIdentifier now
			// returns and restarts registration at State1 interaction 3.
			_pref.DeleteKey("AutomationID");
			_deviceIdentifier.SetText("Device Identifier: " + _automation.GetDeviceIdentifier());
			StateManager.GoToState(1, 3);
		}

		private void _onScreenLoggerToggle(object sender, PressEventArgs e)
		{
			// Flips the stored "LogOnScreen" flag; nothing else on this screen changes.
			_pref.SetBoolean("LogOnScreen", !_pref.GetBoolean("LogOnScreen"));
		}
		/// <summary>
		/// Called by the system mock; ensure that this button will create the correct experience
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _popupWindowManager_Warped(object sender, PopupWindowButtonClickEventArgs e)
		{
			// ensure these values are set correctly
			_automation.TestPassed = true;
			_automation.EndTest = false;
			_automation.TestType = TestTypes.Activity;

			// Builds settings for the manually chosen activity. AutomationInterruptMedia is passed
			// as fast mode.
			var mode = GetMode(e.DataSet, e.Activity, e.AutomationInterruptMedia);
			
			// Merges the settings into the event's dictionary, with GetMode values replacing
			// existing keys. For example, an existing "Mode" of "X" becomes "ReadStory" for a
			// ReadOnYourOwn activity.
			if (e.ActivitySpecific == null)
			{
				e.ActivitySpecific = mode;
			}
			else
			{
				foreach (var item in mode)
				{
					if (e.ActivitySpecific.ContainsKey(item.Key))
					{
						e.ActivitySpecific[item.Key] = item.Value;
					}
					else
					{
						e.ActivitySpecific.Add(item.Key, item.Value);
					}
				}
			}

			_logger.LogToClient(string.Format("Loading: {0} - {1} (Manual Run)", e.Activity, e.DataSet.ToString(System.Globalization.CultureInfo.InvariantCulture)), _automation.MachineName, true, true);

			// Unsubscribes so a later warp does not run this handler a second time.
			_popupWindowManager.Warped -= _popupWindowManager_Warped;
			ActivitiesLaunched++;
		}

		private void UpdateMemoryStat()
		{
		}
		
		/// <summary>
		/// Builds the activity specific settings for an automated run
		/// </summary>
		/// <param name="dataset"></param>
		/// <param name="activityName"></param>
		/// <param name="fastMode"></param>
		private Dictionary<string, string> GetMode(int dataset = 0, string activityName = null, bool fastMode = false)
		{
			// Starts from the job's automation data, or an empty dictionary when there is none.
			// Dictionary.Add throws ArgumentException if that data already contains a key added
			// below.
			var activitySpecific = _automation.GetAutomationData();
			if (activitySpecific == null)
			{
				activitySpecific = new Dictionary<string, string>();
			}
			if (string.IsNullOrEmpty(activityName))
			{
				// With no name given, the current job's activity is used, so _test must already be
				// set.
				activityName = _test[0];
			}
			if (activityName.Contains("__"))
			{
				// Only the second "__" segment is used. For "Books__FindAWord__2", test is
				// "FindAWord", which adds Mode = FindWord.
				var split = System.Text.RegularExpressions.Regex.Split(activityName, "__");
				var test = split[1];
				switch (test)
				{
					case "ReadOnYourOwn":
						activitySpecific.Add("Mode", "ReadStory");
						break;
					case "FindAWord":
						activitySpecific.Add("Mode", "FindWord");
						break;
					case "ListenToStory":
					case "Listen":
					case "Record":
					case "Standalone":
						activitySpecific.Add("Mode", test);
						break;
					case "Arabic":
						// Language suffixes set the student's first-language preference instead of
						// adding a setting.
						_pref.SetString("MenuModeStudentL1", Language.Arabic.ToString());
						break;
					case "Cantonese":
						_pref.SetString("MenuModeStudentL1", Language.Cantonese.ToString());
						break;
					case "French":
						_pref.SetString("MenuModeStudentL1", Language.French.ToString());
						break;
					case "HaitianCreole":
						_pref.SetString("MenuModeStudentL1", Language.HaitianCreole.ToString());
						break;
					case "Hmong":
						_pref.SetString("MenuModeStudentL1", Language.Hmong.ToString());
						break;
					case "Japanese":
						_pref.SetString("MenuModeStudentL1", Language.Japanese.ToString());
						break;
					case "Korean":
						_pref.SetString("MenuModeStudentL1", Language.Korean.ToString());
						break;
					case "Spanish":
						_pref.SetString("MenuModeStudentL1", Language.Spanish.ToString());
						break;
					case "Mandarin":
						_pref.SetString("MenuModeStudentL1", Language.Mandarin.ToString());
						break;
					case "Marshallese":
						_pref.SetString("MenuModeStudentL1", Language.Marshallese.ToString());
						break;
					case "PortugueseBrazil":
						_pref.SetString("MenuModeStudentL1", Language.PortugueseBrazil.ToString());
						break;
					case "Russian":
						_pref.SetString("MenuModeStudentL1", Language.Russian.ToString());
						break;
					case "Somali":
						_pref.SetString("MenuModeStudentL1", Language.Somali.ToString());
						break;
					case "Tagalog":
						_pref.SetString("MenuModeStudentL1", Language.Tagalog.ToString());
						break;
					case "Vietnamese":
						_pref.SetString("MenuModeStudentL1", Language.Vietnamese.ToString());
						break;

					case "Cloud":
						activitySpecific.Add("CloudTest", "CloudTest");
						break;

					default:
						// Any other suffix is passed on under the "Test" key.
						activitySpecific.Add("Test", split[1]);
						break;
				}
			}
			else if (activityName.Contains("PreAndPlacementTest"))
			{
				// Placement-test datasets preset the visited locations and skip the intro. Any
				// other dataset adds nothing.
				switch (dataset)
				{
					case 1001:
						activitySpecific.Add("VisitedLocations", "Seashore,Lighthouse,Cave");
						activitySpecific.Add("intro", "false");
						break;
					case 2001:
						activitySpecific.Add("VisitedLocations", "Seashore,Snowy,Cave");
						activitySpecific.Add("intro", "false");
						break;
					case 3001:
						activitySpecific.Add("VisitedLocations", "Seashore,IceCrevasse,Cave");
						activitySpecific.Add("intro", "false");
						break;
					case 4001:
						activitySpecific.Add("VisitedLocations", "Seashore,Ruins,Cave");
						activitySpecific.Add("intro", "false");
						break;
					case 5001:
						activitySpecific.Add("VisitedLocations", "Seashore,Lighthouse,Cave,Ruins");
						activitySpecific.Add("intro", "false");
						break;
					case 6001:
						activitySpecific.Add("VisitedLocations", "Seashore,Lighthouse,Forest,Ruins");
						activitySpecific.Add("intro", "false");
						break;
					case 6002:
						activitySpecific.Add("VisitedLocations", "Seashore,Lighthouse,GoblinRock,Ruins");
						activitySpecific.Add("intro", "false");
						break;
					case 7001:
						activitySpecific.Add("VisitedLocations", "Seashore,Lighthouse,CoralReef,Ruins");
						activitySpecific.Add("intro", "false");
						break;
					case 30000:
						activitySpecific.Add("VisitedLocations", "Seashore,Finale");
						activitySpecific.Add("intro", "false");
						break;
					default:
						break;
				}
			}
			// Always marks the run as automated. Fast mode also adds Auto-FastMode.
			activitySpecific.Add("Automated", "true");
			if (fastMode)
			{
				activitySpecific.Add("Auto-FastMode", "true");
			}

			return activitySpecific;
		}

		public override void LetsGo()
		{
			LetsGo(null);
		}

		public override void LetsGo(SkipType? skippedType)
		{
			// Leaving the menu undoes the automation setup: it clears the flags, detaches the
			// button, removes the WebGL site code and the automation login, then continues with
			// the base navigation.
			_popupWindowManager.Automation = false;
			_automation.IsActive = false;
			_button.Pressed -= _button_Pressed;
			if (_automation.Platform == "WebGL")
				_pref.DeleteKey("CloudSiteCode_sync");
			_pref.DeleteKey("LoggedInUser");
			base.LetsGo(skippedType);
		}

		private void LoadActivity(string activity, int dataSet, Dictionary<string, string> activitySpecific = null, Guid? reviewableActivityNode = null)
		{
			// Counts the launch and detaches both handlers so this menu stops reacting to input
			// once it hands off.
			ActivitiesLaunched++;
			_button.Pressed -= _button_Pressed;
			_popupWindowManager.Warped -= _popupWindowManager_Warped;

			// A Student test type always starts Test_Initial with dataset 0. It blanks the engine
			// address and login and points the site code at the student test site.
			if (_automation.TestType == TestTypes.Student)
			{
				activity = "Test_Initial";
				dataSet = 0;

				_pref.SetString("EngineAddress_sync", string.Empty);
				_pref.SetString("CloudSiteCode_sync", "automation@Test_http");
				_pref.SetString("LoggedInUser", string.Empty);
			}
			base.LetsGo(activity, dataSet, activitySpecific, reviewableActivityNode);
		}

		/// <summary>
		///		Update the debugging neo text
		/// </summary>
		/// <param name="state"></param>
		/// <param name="interaction"></param>
		/// <param name="automation"></param>
		public void UpdateDebuggingInfo(string state, string interaction, string automation)
		{
			// Does nothing until State1 has created the debugging labels while Debug is true. Each
			// state calls it on every pass.
			if (DebuggingState == null || !Debug) return;
			DebuggingState.SetText(string.Format("State: {0}", state));
			DebuggingInteraction.SetText(string.Format("Interaction: {0}", interaction));
			DebuggingAutomation.SetText(string.Format("Automation State: {0}", automation));
		}
	}
}
