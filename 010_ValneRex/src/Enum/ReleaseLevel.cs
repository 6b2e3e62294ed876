using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Identifies the levels to test releases.
    /// </summary>
    public enum ReleaseLevel
    {
        /// <summary>
        /// Identifies alpha level release testing.
        /// </summary>
        Alpha,

        /// <summary>
        /// Identifies beta level release testing.
        /// </summary>
        Beta,

        /// <summary>
        /// Identifies release level testing.
        /// </summary>
        Release
    }
}
