namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The kind of evidence a section holds. Data files name it in capitals; None and NONE are
    /// one value under both spellings that callers use.
    /// </summary>
    public enum EvidenceType
    {
        None = 0,
        NONE = None,
        FACT,
        QUOTE,
        STATISTIC
    }
}
