/*
 * Drives the start-up activity's engine-address and login screens as an automated test, by hiding
 * Initial's state handlers with versions that first run the product handler and then take one
 * scripted step. Each tick reads _automation.State, acts on the screen's sprites (click, type,
 * compare text) and sets the next step, so a run advances one step per call while the screen stays
 * on the same interaction. Click steps park State at -1 so the next tick can release the mouse and
 * step on through PreviousState. Waits compare _dateTime.Now with _started, which a step resets
 * before the wait it starts. The script supplies engineAddress, username and password; a missing
 * address or username, a timeout, an error text or used-up username retries fail the test, and the
 * run ends either through TestSequence with Test set to "end" or by posting the result and letting
 * go.
 */
using System;
using SelvoVel.Framework;
using Lanvania.Automation;
using Lanvania.Framework;
using ValneRex.Attributes;
using ValneRex.Enum.Automation;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_Initial
{
    [AutomationActivityTest]
    public class Test_Initial : Initial.Initial
    {
        /// <summary>
        /// Initial's state numbers, by the names this test gives them.
        /// </summary>
        private static class States
        {
            public const int Intro = IntroState;
            public const int EngineAuthenticationScreen = EngineAuthenticationScreenState;
            public const int CacheMedia = CacheMediaState;
            public const int RequestMicrophonePermission = RequestMicrophonePermissionState;
            public const int LoginScreen = LoginScreenState;
        }

        /// <summary>
        /// The test's own steps (the automation state), one after the other from where a screen's
        /// scripted entry starts (98) to the clean-up after a failed attempt (108, after step 107);
        /// a run starts at Begin. The address screen's steps share the numbers of the login
        /// screen's.
        /// </summary>
        private static class Steps
        {
            public const int Begin = 0;
            public const int ClickedOnEngine = 98;
            public const int ClickedOnUsername = 98;
            public const int WaitingForScreenToLoad = 99;
            public const int ClickedOnLoginVerifyUsername = 100;
            public const int EngineTextHasFocus = 101;
            public const int UsernameTextHasFocus = 101;
            public const int WaitForScreenToLoad2 = 102;
            public const int WaitForWindowToCloseBeforeEnteringPassword = 102;
            public const int ClickedOnPassword = 103;
            public const int WaitForPasswordTextbox = 104;
            public const int PasswordTextHasFocus = 105;
            public const int LoginAttemptStarted = 106;
            public const int CleanUp = 108;
            /// <summary>
            /// 109 and 110 are used only by LoginScreen: 109 once the username retries run out, 110
            /// as the step after it.
            /// </summary>
            public const int UsernameFieldDidNotTypeCorrn = 109;
            public const int LogOut = 110;
        }

        /// <summary>
        /// Holds the scripted step number (State) and the shared run flags; the Steps constants are
        /// values of _automation.State, not of StateManager.State.
        /// </summary>
        private IAutomation _automation;
        /// <summary>
        /// Wraps _automation.EndTest, so reading or setting it acts on the automation object and
        /// keeps no value in this class.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
        /// <summary>
        /// Copy of StateManager.Interaction taken at the start of each tick, before the base
        /// handler runs, so the switch acts on the interaction the tick began in even if the base
        /// handler moves on; -1 until the first tick.
        /// </summary>
        private int _currentInteraction = -1;
        private ILogger _logger;
        private IDateTime _dateTime;
        /// <summary>
        /// Counts retries of whichever text field the current step checks.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Start of the current wait. Until first set it holds the default DateTime, so a wait
        /// checked before any reset has already run out.
        /// </summary>
        private DateTime _started;

        /// <summary>
        /// Every dependency except automation goes to Initial's constructor; the logger used here
        /// is dependencies.Logger, while the log argument only reaches the base.
        /// </summary>
        public Test_Initial(ActivityDependencies dependencies,
                            AuthenticationManager authenticationManager,
                            IPreGameAction downloadMediaAction,
                            IApplication application,
                            IPreferences preferences,
                            IServerLogin serverLogin,
                            IResourceLoader resourceLoader,
                            IDateTime dateTime,
                            ITeacherSessionData teacherSessionData,
                            ILogger log,
                            ISingleSignOnDetails singleSignOnDetails,
                            ISingleSignOnLoginDetails singleSignOnLoginDetails,
                            IAutomation automation,
                            ISettingsProcessor settingsProcessor,
                            IDemoAuthorization demoAuthorization,
                            Interface.Media.IMediaServerChooser mediaServerChooser,
                            ISessionData sessionData,
                            IProblemNotifier problemNotifier,
                            IErrorMessage errorMessage,
                            Interface.Manager.IPopupWindowManager popupWindowManager)
            : base(dependencies,
                   authenticationManager,
                   downloadMediaAction,
                   application,
                   preferences,
                   serverLogin,
                   resourceLoader,
                   dateTime,
                   teacherSessionData,
                   log,
                   singleSignOnDetails,
                   singleSignOnLoginDetails,
				   settingsProcessor,
                   demoAuthorization,
                   mediaServerChooser,
                   sessionData,
                   problemNotifier,
                   errorMessage,
                   popupWindowManager)
		{
            _automation = automation;
            _logger = dependencies.Logger;
	        _automation.SetupAutomation(this, false);
	        // State is set to 0 only after SetupAutomation(this, false), so the run starts at
	        // Steps.Begin whatever that call left in State.
	        _automation.State = 0;
            _dateTime = dateTime;
	    }

        [State(States.Intro)]
        public new void Intro()
        {
            // No scripted steps: EmptyAutomationState is handed base.Intro with the current state
            // and interaction in place of a scripted switch.
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }

        [State(States.EngineAuthenticationScreen)]
        public new void EngineAuthenticationScreen()
        {
            // Checked first on each tick; when it reports the activity should end, LetsGo() is
            // called and the method returns without running the base handler or any step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // The inner try keeps a product exception from skipping the test's step: it is
                // logged as an activity error and the switch below still runs, while the outer
                // catch logs failures of the test's own steps as automation errors.
                try
                {
                    base.EngineAuthenticationScreen();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    // Only interaction 4 of this screen is scripted; any other interaction just
                    // runs the base handler.
                    case 4:
                        switch (_automation.State)
                        {
                            // Click steps set State to -1; on the next tick this case releases the
                            // mouse, calls PreviousState and then increments State, so the flow
                            // goes on from there instead of repeating the click.
                            case -1:
                                _automation.Controller.ReleaseMouseButton();
                                _automation.PreviousState();
                                _automation.State++;
                                break;

                            // This 4 is a step value, not the interaction. Sequence tests go
                            // straight to 98, Student tests first put a fixed engine address into
                            // the script, and other test types move to 5, which has no case in
                            // this switch. A test type with both flags takes the Sequence branch
                            // and keeps the script's own address.
                            case 4:
                                if ((_automation.TestType & TestTypes.Sequence) == TestTypes.Sequence) _automation.State = Steps.ClickedOnEngine;
                                else if ((_automation.TestType & TestTypes.Student) == TestTypes.Student)
                                {
                                    _automation.Script["engineAddress"] = "automation@Test";
                                    _automation.State = Steps.ClickedOnEngine;
                                }
                                else _automation.State++;
                                break;

                            // 98 only resets the retry count before the wait step; retries jump
                            // back to 99, not 98, so the count is kept across them.
                            case Steps.ClickedOnEngine:
                                _retryCount = 0;
                                _automation.State++;
                                break;

                            case Steps.WaitingForScreenToLoad:
                                // Returns without change until 1000 ms have passed since _started;
                                // each retry resets _started, so every retry waits a full second
                                // before clicking again.
                                if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                {
                                    break;
                                }
                                _automation.State++;
                                break;

                            case Steps.ClickedOnLoginVerifyUsername:
                                // Clicks the address text box; State -1 hands the next tick to the
                                // release case above.
                                _automation.Controller.ClickOnSprite(test_EngineTextInput, true, 0, 0, 0, 10);
                                _automation.State = -1;
                                break;

                            case Steps.EngineTextHasFocus:
                                // A missing address fails the test and ends the run through
                                // TestSequence with Test set to "end". State still advances
                                // below, so the following steps can run on later ticks.
                                if (_automation.Script != null && _automation.Script.ContainsKey("engineAddress"))
                                {
                                    // The script value is logged and then sent as keystrokes
                                    // through ToString, so a non-string value is typed in its
                                    // string form.
                                    _logger.Info(string.Format("Typing engine address: {0}", _automation.Script["engineAddress"]));
                                    _automation.Controller.SendString(_automation.Script["engineAddress"].ToString(), KeyboardEvent.Changed);
                                }
                                else
                                {
                                    _logger.Error("No Address - FAIL");
                                    _automation.TestPassed = false;
                                    var data = _automation.GetAutomationData();
                                    // GetAutomationData's dictionary gets Test set to "end",
                                    // replacing an existing entry or adding one, before it is
                                    // passed to TestSequence.
                                    if (data.ContainsKey("Test"))
                                    {
                                        data["Test"] = "end";
                                    }
                                    else
                                    {
                                        data.Add("Test", "end");
                                    }
                                    LetsGo("TestSequence", 0, data);
                                }
                                _automation.State++;
                                // Starts the one-second wait that step 102 checks before comparing
                                // the typed text.
                                _started = _dateTime.Now;
                                break;

                            case Steps.WaitForScreenToLoad2:
                                if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                {
                                    break;
                                }

                                // A mismatch loops back to the wait step after clearing the box,
                                // up to 11 retries. When the text matches, or the retries are used
                                // up, State moves on to the Connect click step.
                                if (!string.Equals(test_EngineTextInput.Text, (string)_automation.Script["engineAddress"]) && _retryCount < 11)
                                {
                                    // _retryCount counts from 0: mismatches at counts 0 through 10
                                    // each retry and raise it, so after the eleventh retry it is
                                    // 11 and the next comparison moves on even if the text still
                                    // differs.
                                    _automation.State = Steps.WaitingForScreenToLoad;
                                    _retryCount++;
                                    _logger.Info(string.Format("Engine address Field did not type in correctly ({0} != {1}).. Retrying", test_EngineTextInput.Text, _automation.Script["engineAddress"]));
                                    // Empties the box so the next attempt types into an empty
                                    // field.
                                    test_EngineTextInput.SetText("");
                                    _started = _dateTime.Now;
                                }
                                else
                                {
                                    // Jumps over 104 and 105, which only the login screen uses, to
                                    // 103; on this screen 103 clicks Connect after one second.
                                    _automation.State = Steps.ClickedOnPassword;
                                    _started = _dateTime.Now;
                                }
                                break;

                            case Steps.ClickedOnPassword:
                                if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                {
                                    break;
                                }
                                // Clicks Connect and parks State at -1 for the release case.
                                _automation.Controller.ClickOnSprite(test_ConnectButton, true, 0, 0, 0, 10);
                                _automation.State = -1;
                                break;

                            case Steps.LoginAttemptStarted:
                                // Waits until an error text appears or 30000 ms pass from
                                // _started, whichever is first. Example: an error text at 5 s ends
                                // the wait then and is logged; no text for 30 s logs a timeout.
                                // Both outcomes set TestPassed false and move to 107.
                                if ((_dateTime.Now - _started).TotalMilliseconds < 30000 && string.IsNullOrEmpty(test_ErrorText.GetText()))
                                {
                                    break;
                                }
                                if (string.IsNullOrEmpty(test_ErrorText.GetText()))
                                {
                                    _logger.Error("30 seconds passed since engine authentication attempt.  It didn't happen so failing test.");
                                }
                                else
                                {
                                    _logger.Error("Unable to authenticate with server");
                                    _logger.Error(test_ErrorText.GetText());
                                }

                                _automation.TestPassed = false;
                                _automation.State++;
                                break;

                            // Step 107 has no work of its own; it only passes on to CleanUp.
                            case 107:
                                _automation.State++;
                                break;

                            case Steps.CleanUp:
                                // CleanUp leaves State unchanged, so if the handler runs again at
                                // this step it repeats the same LetsGo call.
                                var data2 = _automation.GetAutomationData();
                                if (data2.ContainsKey("Test"))
                                {
                                    data2["Test"] = "end";
                                }
                                else
                                {
                                    data2.Add("Test", "end");
                                }
                                // Ends the run by going to TestSequence with Test set to "end".
                                LetsGo("TestSequence", 0, data2);
                                break;
						}
					    break;
				}
            }
            catch (Exception ex)
            {
                // Exceptions from the test's own steps are logged with the current state and
                // interaction.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
		}
		
        [State(States.CacheMedia)]
        public new void CacheMedia()
        {
            _automation.EmptyAutomationState(base.CacheMedia, StateManager.State, StateManager.Interaction);
        }

        [State(States.RequestMicrophonePermission)]
        public new void RequestMicrophonePermission()
        {
            _automation.EmptyAutomationState(base.RequestMicrophonePermission, StateManager.State, StateManager.Interaction);
        }

        [State(States.LoginScreen)]
        public new void LoginScreen()
        {
            // Same end check and nested error handling as EngineAuthenticationScreen.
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
                    base.LoginScreen();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    // Only interaction 6 is scripted. Unlike the address screen, the entry step is
                    // Begin (0), the value the constructor sets.
                    case 6:
                        switch (_automation.State)
                        {
                            case -1:
                                _automation.Controller.ReleaseMouseButton();
                                _automation.PreviousState();
                                _automation.State++;
                                break;
                            case Steps.Begin:
                                // Sequence and Student tests both start the scripted login at 98;
                                // no username is filled in for Student tests, so the script has to
                                // hold one or step 101 fails the test. Other test types go to step
                                // 1, which has no case here.
                                if ((_automation.TestType & TestTypes.Sequence) == TestTypes.Sequence || (_automation.TestType & TestTypes.Student) == TestTypes.Student)
                                    _automation.State = Steps.ClickedOnUsername;
                                else
                                    _automation.State++;
                                break;
                            case Steps.ClickedOnUsername:
                                {
                                    _retryCount = 0;
                                    _automation.State++;
                                }
                                break;
                            case Steps.WaitingForScreenToLoad:  // wait for login screen to load
                                {
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                    {
                                        break;
                                    }
                                    _automation.State++;
                                }
                                break;
                            case Steps.ClickedOnLoginVerifyUsername:  // press username textbox
                                {
                                    // The click targets the username input's parent sprite, not
                                    // the input itself.
                                    _automation.Controller.ClickOnSprite(test_UsernameTextInput.ParentSprite, true, 0, 0, 0, 10);
                                    _automation.State = -1;
                                }
                                break;
                            case Steps.UsernameTextHasFocus:  // insert username
                                // A missing username fails the test and ends the run through
                                // TestSequence. State still advances below.
                                if (_automation.Script != null && _automation.Script.ContainsKey("username"))
                                {
                                    _logger.Info(string.Format("Typing username: {0}", _automation.Script["username"]));
                                    _automation.Controller.SendString(_automation.Script["username"].ToString(), KeyboardEvent.Changed);
                                }
                                else
                                {
                                    _logger.Error("No Username - FAIL");
                                    _automation.TestPassed = false;
                                    var data = _automation.GetAutomationData();
                                    if (data.ContainsKey("Test"))
                                    {
                                        data["Test"] = "end";
                                    }
                                    else
                                    {
                                        data.Add("Test", "end");
                                    }
                                    LetsGo("TestSequence", 0, data);
                                }
                                _automation.State++;
                                _started = _dateTime.Now;
                                break;
                            case Steps.WaitForWindowToCloseBeforeEnteringPassword:
                                {
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                    {
                                        break;
                                    }

                                    // After one second the typed text is compared with the script
                                    // value: a mismatch retries from 99 while _retryCount is under
                                    // 11 and goes to 109 after that; a match clicks the password
                                    // box's parent sprite.
                                    if (!string.Equals(test_UsernameTextInput.Text, (string)_automation.Script["username"]))
                                    {
                                        if (_retryCount < 11)
                                        {
                                            _automation.State = Steps.WaitingForScreenToLoad;
                                            _retryCount++;
                                            _logger.Info(string.Format("Username Field did not type in correctly ({0} != {1}).. Retrying", test_UsernameTextInput.Text, _automation.Script["username"]));
                                            test_UsernameTextInput.SetText("");
                                            _started = _dateTime.Now;
                                        }
                                        else
                                            _automation.State = Steps.UsernameFieldDidNotTypeCorrn;
                                    }
                                    else
                                    {
                                        _automation.Controller.ClickOnSprite(test_PasswordTextInput.ParentSprite, true, 0, 0, 0, 10);
                                        _automation.State = -1;
                                                                                // _started is reset as the click is made, so step
                                                                                // 103's one-second wait counts from the click.
                                                                                _started = _dateTime.Now;
                                    }
                                }
                                break;
                            case Steps.ClickedOnPassword:  // waiting for popup to close before typing password
                                {
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                    {
                                        break;
                                    }
									_automation.State++;
                                    // Restarting the count here gives the password its own 11
                                    // retries, counted apart from the username's.
                                    _retryCount = 0;
                                }
                                break;
                            case Steps.WaitForPasswordTextbox:
                                {
                                    // Only a 100 ms pause here. A missing password key is logged
                                    // and skipped, and the flow still goes on to the login click.
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 100)
                                    {
                                        break;
                                    }

                                    if (_automation.Script.ContainsKey("password"))
                                    {
                                        _logger.Info("Typing Password");
                                        _automation.Controller.SendString(_automation.Script["password"].ToString(), KeyboardEvent.Changed);
                                        _started = _dateTime.Now;
                                    }
                                    else
                                    {
                                        _logger.Info("No Password");
                                    }
									_automation.State++;
                                    // Set again after either branch, starting step 105's
                                    // one-second wait.
                                    _started = _dateTime.Now;
                                }
                                break;
                            case Steps.PasswordTextHasFocus:  // press click button
                                {
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                                    {
                                        break;
                                    }
                                    // Retries only a present password whose typed text differs, up
                                    // to 11 times. Going back to 104 leaves _started alone; since
                                    // a second has already passed, 104's 100 ms pause is met at
                                    // once and the password is retyped on the next tick.
                                    if (_automation.Script.ContainsKey("password") && !string.Equals(test_PasswordTextInput.Text, (string)_automation.Script["password"]) && _retryCount < 11)
                                    {
                                        _logger.Info("Password Field did not type in correctly .. Retrying");
                                        _automation.State = Steps.WaitForPasswordTextbox;
                                        _retryCount++;
                                        test_PasswordTextInput.SetText("");
                                    }
                                    else
                                    {
                                        // With no password key, a match, or the retries used up,
                                        // the Login button is clicked and State parked at -1.
                                        _automation.Controller.ClickOnSprite(test_LoginButton, true, 0, 0, 0, 10);
                                        _automation.State = -1;
                                    }
                                }
                                break;
                            case Steps.LoginAttemptStarted:  // login attempt
                                {
                                    // As on the address screen: up to 30000 ms or until an error
                                    // text shows, and either way the test is marked failed.
                                    if ((_dateTime.Now - _started).TotalMilliseconds < 30000 && string.IsNullOrEmpty(test_ErrorText.GetText()))
                                    {
                                        break;
                                    }
                                    if (string.IsNullOrEmpty(test_ErrorText.GetText()))
                                    {
                                        _logger.Error("30 seconds passed since login attempt.  It didn't happen so failing test.");
                                    }
                                    else
                                    {
                                        _logger.Error("Unable to log into server");
                                        _logger.Error(test_ErrorText.GetText());
                                    }

                                    _automation.TestPassed = false;
                                    _automation.State++;
                                }
                                break;
                            case 107:
                                _automation.State++;
                                break;
                            case Steps.CleanUp:
                                {
                                    var data = _automation.GetAutomationData();
                                    if (data.ContainsKey("Test"))
                                    {
                                        data["Test"] = "end";
                                    }
                                    else
                                    {
                                        data.Add("Test", "end");
                                    }
                                    LetsGo("TestSequence", 0, data);
                                }
                                break;
                            case Steps.UsernameFieldDidNotTypeCorrn:
                                {
                                    // Posts a failed final result directly with PostFinalResult
                                    // instead of routing through TestSequence, then steps on to
                                    // LogOut.
                                    _logger.Error("Unable to type in username at login.  Failing test.");
                                    _automation.PostFinalResult(false);
                                    _automation.State++;
                                }
                                break;
                            case Steps.LogOut:
                                {
                                    // The return leaves the method at once, so the break after
                                    // this switch is not reached.
                                    LetsGo();
                                    return;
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

    }
}
