using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// The current time, behind an interface so that it can be stood in for.
    /// </summary>
    public interface IDateTime
    {
        /// <summary>
        /// The current local time.
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// The current universal time.
        /// </summary>
        DateTime UtcNow { get; }
    }
}
