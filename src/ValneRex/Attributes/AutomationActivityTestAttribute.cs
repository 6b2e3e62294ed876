using System;

namespace ValneRex.Attributes
{
    /// <summary>
    /// Marks a class as an automated test of an activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AutomationActivityTestAttribute : Attribute
    {
    }
}
