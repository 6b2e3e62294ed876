namespace ValneRex.Enum
{
    /// <summary>
    /// Enumerates file types that may be associated with exported files.
    /// </summary>
    public enum ExportFileType
    {
        /// <summary>
        /// Starts at zero by position.
        /// </summary>
        Zip,
        Excel,
    }
}
