namespace QuaviTix
{
    /// <summary>
    /// The two forms of a media lookup file: the binary IML and its CSV listing.
    /// </summary>
    public enum LookupFileType
    {
        IML,
        CSV
    }
}
