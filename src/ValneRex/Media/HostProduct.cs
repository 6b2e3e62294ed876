namespace ValneRex.Media
{
    /// <summary>
    /// The product whose media host serves a media set.
    /// </summary>
    public enum HostProduct
    {
        /// <summary>
        /// The English product.
        /// </summary>
        EL1
    }
}
