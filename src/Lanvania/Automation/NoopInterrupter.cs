using Lanvania.Automation.Interface;

namespace Lanvania.Automation
{
    /// <summary>
    /// This serves as a "do nothing" object.
    /// </summary>
    public class NoopInterrupter : IAutomationInterrupter
    {
        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void Dispose() { }
    }
}
