namespace ValneRex.Enum
{
    /// <summary>
    /// Describes the customer/consumer of the product.
    /// </summary>
    public enum Distributor
    {
        /// <summary>
        /// Explicit values keep stored numbers stable.
        /// </summary>
        BrideVik = 0,
        GrapeCity = 1,
        Welvalix = 2,
    }
}
