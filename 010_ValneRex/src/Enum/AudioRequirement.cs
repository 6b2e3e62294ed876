using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// The media required for this audio sequence.
    /// </summary>
    public enum AudioRequirement
    {
        /// <summary>
        /// Dependent on the current language for the child.
        /// </summary>
        Required,
        /// <summary>
        /// Play whatever is available.
        /// </summary>
        Optional,
        /// <summary>
        /// Play L1 if available, otherwise play L2.
        /// </summary>
        AB
    }
}
