namespace ValneRex.Enum
{
    /// <summary>
    /// Constants defining the installed product; however, some
    /// these constants are also used to define versions of the product.
    /// </summary>
    /// <remarks>
    /// This is different from the <see cref="Product"/> enum which
    /// is associated with assign values to student-based content.
    /// </remarks>
    public enum InstalledProduct
    {
        /// <summary>
        /// Value 2 is reserved, so the next new member must not take it.
        /// </summary>
        Engine = 0,
        Client = 1,
        // RESERVED for future flight plan usage
        // - we'll hardcore these values
        Standalone = 3,
    }
}
