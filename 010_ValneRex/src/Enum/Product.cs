namespace ValneRex.Enum
{
    /// <summary>
    /// Bit Field used for Marketing Product of a sequence/lesson.
    /// </summary>
    /// <remarks>
    /// This must match the values from ValneRex
    /// which is built from a DB enumeration and can
    /// NEVER change.
    /// </remarks>
    public enum Product
    {
        /// <summary>
        /// Values by position from 0 to 3; never insert a member in between.
        /// </summary>
        English,
        Spanish,
        Test,
        CommunicationTest,

        /// <summary>
        /// All uses int.MaxValue so it never clashes with a product added later.
        /// </summary>
        All = int.MaxValue,
    }

    // Do not use bit values; instead assign an enumeration.
    // This improves content build times, as we can precompute
    // the values since we are using out enumeration for each
    // product.
}
