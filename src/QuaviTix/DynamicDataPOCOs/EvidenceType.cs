namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The kind of evidence a section holds. Each value has two spellings that callers use: data
    /// files and the activity name it in capitals, its test reads its name (ToString) as Fact,
    /// Quote or Statistic; the first spelling of a value is the name it prints.
    /// </summary>
    public enum EvidenceType
    {
        None = 0,
        NONE = None,
        Fact,
        FACT = Fact,
        Quote,
        QUOTE = Quote,
        Statistic,
        STATISTIC = Statistic
    }
}
