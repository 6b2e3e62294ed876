using System;
using Lanvania.Automation.Interface;
using QuaviTix.Web;
using ValneRex.Framework;
using ValneRex.Static;

namespace Lanvania.Automation
{
    /// <summary>
    /// Reports automation when the program was launched as the lab client (AutomationClientMenu)
    /// or on a test activity (Test_...), or while a test activity runs. Nothing is shown to a
    /// person, so the GUI mode is off unless set.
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
            get { return IsAutomationActivity(_launchActivity) || IsTest; }
        }

        public bool IsTest
        {
            get { return IsTestActivity(Persistent.NextActivity); }
        }

        public bool IsGUIMode { get; set; }

        public bool IsFastMode
        {
            get
            {
                string value;
                return Persistent.ActivitySpecific != null && Persistent.ActivitySpecific.TryGetValue("Auto-FastMode", out value) && value == "true";
            }
        }

        private static bool IsAutomationActivity(string activityName)
        {
            return activityName == "AutomationClientMenu" || IsTestActivity(activityName);
        }

        private static bool IsTestActivity(string activityName)
        {
            return activityName != null && activityName.StartsWith("Test_", StringComparison.Ordinal);
        }
    }
}
