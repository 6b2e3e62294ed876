namespace ValneRex.Enum
{
    /// <summary>
    /// Defines the content levels available for any given project.
    /// </summary>
    /// <remarks>
    /// These values are stored/read from files and database fields
    /// and the order MUST NOT CHANGE. If new levels are added, they
    /// must be added in the same order in code as all lower/existing
    /// files/content.
    /// </remarks>
    public enum ContentLevel : byte
    {
        /// <summary>
        /// These values are stored as a byte, so a new level must take the next free number after
        /// Spanish and never reuse one.
        /// </summary>
        None = 0,
        Level1 = 1,
        Level2 = 2,
        All = 3,
        /// <summary>
        /// Further language levels come after this value.
        /// </summary>
        Spanish = 4,
        Partial

        // Correlate with L1 and L2 (when new languages are added, they are ordered after Spanish)
    }
}
