using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Defines database sync sets. This MUST match DatabaseSyncSet
    /// </summary>
    public enum DataSyncSet
    {
        /// <summary>
        /// Sync all data
        /// </summary>
        All,

        /// <summary>
        /// Sync all but student identifies.
        /// </summary>
        /// <remarks>
        /// Note: in the future we may turn off sound/images.
        /// </remarks>
        ExcludeStudentIdentities,

        /// <summary>
        /// Turns off sync operations!
        /// </summary>
        None = 99
    }
}
