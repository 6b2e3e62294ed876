using System;

namespace Lanvania.Automation.Interface
{
    /// <summary>
    /// Interrupts the running activity's state manager while automation runs; disposing it stops
    /// the interrupts.
    /// </summary>
    public interface IAutomationInterrupter : IDisposable
    {
    }
}
