using System;

namespace ValneRex.Attributes
{
    /// <summary>
    /// Marks a class as an activity of the automation tools (not a learning activity).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AutomationActivityAttribute : Attribute
    {
    }
}
