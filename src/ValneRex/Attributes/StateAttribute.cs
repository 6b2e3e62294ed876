using System;

namespace ValneRex.Attributes
{
    /// <summary>
    /// Marks an activity method as the handler of one state; the state manager calls it once per
    /// interaction while that state is current.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class StateAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute for the given state id.
        /// </summary>
        /// <param name="state">The state id, as passed to GoToState.</param>
        public StateAttribute(int state)
        {
            State = state;
        }

        /// <summary>
        /// The state id the method handles.
        /// </summary>
        public int State { get; private set; }
    }
}
