using System;
using System.Text.RegularExpressions;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Framework
{
    /// <summary>
    /// What the login screen knows before anyone types: whether this device runs as the automation
    /// lab's client, whether demo mode was activated on it, and the credentials given on the program's
    /// command line ("Student=name Password=secret", as the launch URL comes in "Uri=...").
    /// </summary>
    public class AuthenticationManager
    {
        /// <summary>
        /// The user the automation client menu signs the device in as.
        /// </summary>
        public const string AutomationClientUser = "automationclient@mail.example";

        /// <summary>
        /// The user of the offline demo login, stored as the logged-in user after it.
        /// </summary>
        public const string DemoUser = "demo";

        private static readonly Regex StudentArgument = new Regex(@"(?:^|\s)Student=(\S+)");
        private static readonly Regex PasswordArgument = new Regex(@"(?:^|\s)Password=(\S*)");

        private readonly IPreferences _preferences;
        private readonly IAutomationDetector _automationDetector;

        public AuthenticationManager(IPreferences preferences, IApplication application, IAutomationDetector automationDetector)
        {
            _preferences = preferences;
            _automationDetector = automationDetector;

            var arguments = application.Arguments ?? string.Empty;
            var student = StudentArgument.Match(arguments);
            if (student.Success)
            {
                var password = PasswordArgument.Match(arguments);
                CommandLineStudentName = student.Groups[1].Value;
                CommandLineStudentPwd = password.Success ? password.Groups[1].Value : string.Empty;
            }
        }

        /// <summary>
        /// True only after a demo code was validated on this device (Initial stores that).
        /// </summary>
        public bool IsDemoAuthorized
        {
            get { return _preferences.GetBoolean("DemoActivated"); }
        }

        /// <summary>
        /// The device was last used through the demo login, so it opens on the menu again.
        /// </summary>
        public bool IsSalesDemo
        {
            get { return string.Equals(_preferences.GetString("LoggedInUser"), DemoUser, StringComparison.OrdinalIgnoreCase); }
        }

        public bool CommandLineCredentialsProvided
        {
            get { return !string.IsNullOrEmpty(CommandLineStudentName); }
        }

        public string CommandLineStudentName { get; private set; }

        public string CommandLineStudentPwd { get; private set; }

        /// <summary>
        /// The command-line credentials are tried once.
        /// </summary>
        public void ClearCommandLineCredentials()
        {
            CommandLineStudentName = null;
            CommandLineStudentPwd = null;
        }

        /// <summary>
        /// The program runs for the automation lab, signed in as its client, and the activity is the
        /// login itself, not an automation test of it (Test_Initial logs in as its script says).
        /// </summary>
        public bool IsAutomationClient(string activityName)
        {
            return _automationDetector.IsAutomation && activityName != null && !activityName.StartsWith("Test_", StringComparison.Ordinal) &&
                   string.Equals(_preferences.GetString("LoggedInUser"), AutomationClientUser, StringComparison.OrdinalIgnoreCase);
        }
    }
}
