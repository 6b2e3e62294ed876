using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Describes how much information to log when performance
    /// loading or saving user data.
    /// </summary>
    public enum ILELoadLoggingLevel
    {
        /// <summary>
        /// Defaults to <see cref="ILELogging.OFF"/>
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Only report if something goes wrong. Only applicable ranges are reported (6 seconds
        /// worth of messages)
        /// </summary>
        /// <remarks>
        /// Default if not set (config doesn't specify and registry doesn't have something valid
        /// and xml doesn't have a valid value.
        /// 
        /// Overrides: none
        /// </remarks>
        PARTIAL = 1,

        /// <summary>
        /// Report all information.
        /// </summary>
        /// <remarks>
        /// Note that this level is known to be half way TOO MUCH information, typically you
        /// do not want to use this level and should favor <see cref="PARTIAL"/>.
        /// 
        /// Overrides: none
        /// </remarks>
        FULL = 2
    }
}
