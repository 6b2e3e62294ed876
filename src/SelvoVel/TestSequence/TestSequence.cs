/*
 * Runs the automated sequence test as a state-driven activity. State 1 either continues to state 2
 * or jumps to the end state 100. State 2 prepares the shared automation script, points the engine
 * preferences at the chosen server, sets the test modes and hands off to Test_Initial. State 100
 * restores the saved engine address, checks the run length, clears history and script keys, posts
 * the result and returns to AutomationClientMenu once the post finishes. Start time, previous
 * engine and pass state live on the shared automation object between visits.
 */
using Automation = Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Event;
using System.Collections.Generic;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using System;
using global::System.Collections;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.TestSequence
{
	[AutomationActivityTest]
    [ProductFeature(Product.Cornerstone)]
	public class TestSequence : Activity
	{

        private readonly Automation.IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        private readonly IPreferences _preferences;
        private readonly IServerCommunication _serverCommunication;
        private readonly IActivityLoader _activityLoader;

        public TestSequence(ActivityDependencies dependencies, Automation.IAutomation auto, IDateTime dateTime, IPreferences preferences, IServerCommunication serverCommunication, IActivityLoader activityLoader)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _activityLoader = activityLoader;
            _preferences = preferences;
            _serverCommunication = serverCommunication;
            _dateTime = dateTime;
            _automation.SetupAutomation(this, true);
        }

		[State(1)]
		public void State1()
		{
			switch (base.StateManager.Interaction)
            {
                case 0:
					base.StateManager.WaitFor(Delay(100));
				break;
				
				case 1:
                    // Check for Test End State
                    if (ActivitySpecific != null && ActivitySpecific.ContainsKey("Test") && ActivitySpecific["Test"] == "end")
                        base.StateManager.GoToState(100);
                    else
                        base.StateManager.GoToNextState();
				break;
				
                default:
                    base.StateManager.RepeatInteraction();
                break;
			}
		}
		
        [State(2)]
        public void State2()
		{
			// Only interaction 0 does the setup; every later interaction just repeats.
			int switchCheck = base.StateManager.Interaction;

            if (switchCheck == 0)
			{
                // The start time is kept on the shared automation object so that state 100, on a
                // later visit, can compute the run length from it.
                _automation.TestStarted = _dateTime.Now;
                _automation.TestType = Automation.TestTypes.Sequence;

                _logger.Info("Getting CloudSiteCode");
                bool cloudmode = !string.IsNullOrEmpty(_preferences.GetString("CloudSiteCode_sync"));

				// See if we are supposed to get the server from the script - IE we're running from server
				if (_automation.Script == null)
                {
					// With no script supplied, a local one is built: the engine comes from the
					// cloud site code when it is set, else from a fixed default. The username is
					// derived from the machine name with spaces turned into underscores, so "Lab
					// PC 2" gives "AutoTestUser_Lab_PC_2".
					_automation.Script = new Dictionary<string, object>();

					if (cloudmode)
					{
						_logger.Info("Setting CloudSiteCode to engine");
						_automation.Script["engine"] = _preferences.GetString("CloudSiteCode_sync");
					}

					if (!_automation.Script.ContainsKey ("engine") || string.IsNullOrEmpty(_automation.Script ["engine"].ToString()))
					{
						_automation.Script["engine"] = "PLACEHOLDER_SITE";
					}

					_logger.Info("Setting username and password");
					_automation.Script["username"] = "AutoTestUser_" + _automation.MachineName.Replace(' ', '_');
					_automation.Script["password"] = "PASSWORD_PLACEHOLDER";

                    _logger.Info("No Script defined.  Running test in WatchDog mode");
                    Activities.AutomationClientMenu.AutomationClientMenu.Manualmode = true;
                    _automation.Script["mode"] = TestModes.SelectOneQuickTest.ToString();
                }
                // A "server" key takes precedence over "engine"; with neither, newEngine stays
                // empty and the engine preferences are left untouched.
                string newEngine = string.Empty;
				if (_automation.Script.ContainsKey ("server")) 
				{
					newEngine = _automation.Script ["server"].ToString();
				}
				else if(_automation.Script.ContainsKey("engine"))
				{
					newEngine = _automation.Script["engine"].ToString ();
				}
                if (_automation.Script.ContainsKey("mode"))
                {
                    _logger.Info(string.Format("Setting testMode to {0} from script", _automation.Script["mode"]));
                    // The mode text is parsed case-insensitively, so "selectonequicktest" matches;
                    // text that names no TestModes member makes Enum.Parse throw.
                    _automation.SequenceTestMode = new TestModes[] { (TestModes)Enum.Parse(typeof(TestModes), _automation.Script["mode"].ToString(), true) };
                }
                else
                {
                    _logger.Info(string.Format("TestMode not set in script defaulting to {0}", TestModes.CorrectAnswersTest));
                    _automation.SequenceTestMode = new TestModes[] { TestModes.CorrectAnswersTest };
                }

				if (!string.IsNullOrEmpty (newEngine))
                {
					// The current engine address is saved first so that state 100 can restore it
					// after the run.
					_automation.PreviousEngine = _preferences.GetString ("EngineAddress_sync");
					_logger.Info (string.Format ("Removing logged in user"));
					// Log off the current user
					_preferences.SetString ("LoggedInUser", "");
					_logger.Info (string.Format ("Setting server to {0}", (object)newEngine));

					// Exactly one of the two preferences holds the new server: cloud mode writes
					// it as the site code and clears the address, and otherwise it is the reverse.
					if (cloudmode) 
					{
						_preferences.SetString ("EngineAddress_sync", string.Empty);
						_preferences.SetString ("CloudSiteCode_sync", newEngine);
					} 
					else 
					{
						_preferences.SetString ("EngineAddress_sync", newEngine);
						_preferences.SetString ("CloudSiteCode_sync", string.Empty);
					}

				}

                LetsGo("Test_Initial", 0, _automation.GetAutomationData());
			}
			else
			{
				base.StateManager.RepeatInteraction();
			}
        }

        [State(100)]
        public void State100()
        {
            switch (base.StateManager.Interaction)
            {
                case 0:
                    _automation.TestType = Automation.TestTypes.Activity;
					// The server session is ended as cancelled. Only EngineAddress_sync is
					// restored, and only when state 2 saved a non-empty previous address; that
					// address is then cleared so a second pass does not reapply it.
					_serverCommunication.TerminateSession(SessionEndingStatus.Cancel);
					if (!string.IsNullOrEmpty(_automation.PreviousEngine))
					{
						_logger.Info(string.Format("Reseting server to {0}", _automation.PreviousEngine));
						_preferences.SetString("EngineAddress_sync", _automation.PreviousEngine);
						_automation.PreviousEngine = string.Empty;
					}
					

                    double sessionTestDuration = (_dateTime.Now - _automation.TestStarted).TotalMinutes;
                    _logger.Info(string.Format("Ending Sequence Test: {0} minutes", sessionTestDuration));

                    // A run fails only when it ends more than one minute short of the script's
                    // duration. With a duration of 10, a run of 8.5 minutes fails (8.5 < 9) while
                    // 9.2 passes; longer runs pass, and an unparseable duration skips the check.
                    if (_automation.Script != null && _automation.Script.ContainsKey("duration"))
                    {
                        double result = 0;
                        if (double.TryParse(_automation.Script["duration"].ToString(), out result))
                        {
                            if (sessionTestDuration < result - 1)
                            {
                                _logger.Error(string.Format("The expected session duration was shorter then the actual test run.  {0} < {1}",
                                    sessionTestDuration, result));
                                _automation.TestPassed = false;
                            }
                            else
                            {
                                _logger.Info(string.Format("The expected session duration was within expected session length:  {0} ~ {1}",
                                    sessionTestDuration, result));
                            }
                        }
                    }

                    for (int i = 0; i < _automation.GetHistory.Count; i++)
                    {
                        _logger.Info(string.Format("{1} - Test History: {0}", _automation.GetHistory[i], i));
                    }

                    //empty history
                    _automation.GetHistory.Clear();

					// Keys whose lowercased name contains "script", such as "AutomationScript",
					// are gathered first and removed afterwards, so ActivitySpecific is not
					// changed while it is being enumerated.
					List<string> script_keys = new List<string> ();
					// Clear out keys from automation execution context
					foreach(var keyitem in ActivitySpecific)
					{
						if(keyitem.Key.ToLower().Contains("script"))
						{
							script_keys.Add (keyitem.Key);
						}
					}

					foreach(string script_key in script_keys)
					{
						ActivitySpecific.Remove (script_key);
					}

					// The script is replaced with an empty dictionary rather than null, so a later
					// state 2 does not rebuild the default script and falls back to
					// CorrectAnswersTest with no server change.
					_automation.Script = new Dictionary<string, object>();

                    _automation.PostFinalResult(_automation.TestPassed);
                break;

                case 1:
                    // Repeats while the result post is still in flight, so interaction 2 is not
                    // reached before the post completes.
                    if (_automation.IsHTTPProcessing)
                    {
                        base.StateManager.RepeatInteraction();
                    }
                break;
		
                case 2:
                    // The "previous" entry reports this run; for example, DataSet 3 with a pass
                    // gives "Test_Sequence,3 Passed". It overwrites an existing entry or adds a
                    // new one.
                    Dictionary<string, string> toSend = _automation.GetAutomationData();
                    if (toSend.ContainsKey("previous"))
					{
                        toSend["previous"] = string.Format("Test_Sequence,{0} {1}", DataSet, _automation.TestPassed ? "Passed" : "Failed");
					}
					else
					{
                        toSend.Add("previous", string.Format("Test_Sequence,{0} {1}", DataSet, _automation.TestPassed ? "Passed" : "Failed"));
                    }
					_activityLoader.GetNextActivity("AutomationClientMenu", 0, true, toSend);
				break;
            
            }
        }
		
        public override void LetsGo()
        {
            LetsGo(null);
        }

        /// <summary>
        /// The skip type is ignored; both overloads end in the automation service's LetsGo for this
        /// activity.
        /// </summary>
        public override void LetsGo(SkipType? skippedType)
        {
            _automation.LetsGo(this);
        }

	}
}
