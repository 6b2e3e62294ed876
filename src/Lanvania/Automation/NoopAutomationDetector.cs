using Lanvania.Automation.Interface;

namespace Lanvania.Automation
{
    /// <summary>
    /// This serves as a "do nothing" object: no test mode is active.
    /// </summary>
    public class NoopAutomationDetector : IAutomationDetector
    {
        public bool IsAutomation
        {
            get { return false; }
        }

        public bool IsTest
        {
            get { return false; }
        }

        public bool IsGUIMode { get; set; }

        public bool IsFastMode
        {
            get { return false; }
        }
    }
}
