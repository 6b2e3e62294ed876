using System;

namespace ValneRex.Attributes
{
    /// <summary>
    /// The name the sequencer knows an activity by, where it differs from the class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ActivitySequenceNameAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute for the given sequence name.
        /// </summary>
        public ActivitySequenceNameAttribute(string sequenceActivityName)
        {
            SequenceActivityName = sequenceActivityName;
        }

        /// <summary>
        /// The activity's name in the sequence.
        /// </summary>
        public string SequenceActivityName { get; private set; }
    }
}
