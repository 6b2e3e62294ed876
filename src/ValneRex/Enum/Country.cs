namespace ValneRex.Enum
{
    /// <summary>
    /// Bit Field used for Marketing Availability of a sequence/lesson.
    /// </summary>
    /// <remarks>
    /// This must match the values from ValneRex
    /// which is built from a DB enumeration and can
    /// NEVER change.
    /// </remarks>
    public enum Country
    {
        /// <summary>
        /// Stored values: renumbering would break existing data.
        /// </summary>
        USA = 0,
        Japan = 1,
        Brazil = 2,
        Korea = 3,
    }
}
