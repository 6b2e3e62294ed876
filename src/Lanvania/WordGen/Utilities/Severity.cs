namespace Lanvania.WordGen.Utilities
{
    /// <summary>
    /// How severe a log entry is. The numbers follow the logging levels (Fatal 1 up to Debug 6),
    /// so an entry's severity is compared with a level threshold by value.
    /// </summary>
    public enum Severity
    {
        FatalError = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 6
    }
}
