using System;
using Lanvania.Automation.Interface;
using QuaviTix.Web;
using ValneRex.Framework;
using ValneRex.Static;

namespace Lanvania.Automation
{
    /// <summary>
    /// Reports automation when the program was launched as the lab client (AutomationClientMenu)
    /// or on a test activity (Test_...), or when the running activity was launched as an automated
    /// one. Nothing is shown to a person, so the GUI mode is off unless set.
    /// </summary>
    public class AutomationDetector : IAutomationDetector
    {
        private readonly string _launchActivity;

        public AutomationDetector(IApplication application)
        {
            if (!string.IsNullOrEmpty(application.AbsoluteUrl))
            {
                HttpUtility.ParseQueryString(new Uri(application.AbsoluteUrl).Query).TryGetValue("activity", out _launchActivity);
            }
        }

        public bool IsAutomation
        {
            get { return IsAutomationActivity(_launchActivity) || IsTest || ActivitySpecificIs("Automated"); }
        }

        public bool IsTest
        {
            get { return IsTestActivity(Persistent.NextActivity); }
        }

        public bool IsGUIMode { get; set; }

        public bool IsFastMode
        {
            get { return ActivitySpecificIs("Auto-FastMode"); }
        }

        private static bool IsAutomationActivity(string activityName)
        {
            return activityName == "AutomationClientMenu" || IsTestActivity(activityName);
        }

        private static bool IsTestActivity(string activityName)
        {
            return activityName != null && activityName.StartsWith("Test_", StringComparison.Ordinal);
        }

        private static bool ActivitySpecificIs(string key)
        {
            string value;
            return Persistent.ActivitySpecific != null && Persistent.ActivitySpecific.TryGetValue(key, out value) && value == "true";
        }
    }
}
