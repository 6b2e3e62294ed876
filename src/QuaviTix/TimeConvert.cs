namespace QuaviTix
{
    /// <summary>
    /// Factors between units of time, e.g. seconds * SECONDS_TO_MILLISECONDS gives milliseconds.
    /// </summary>
    public static class TimeConvert
    {
        public const double SECONDS_TO_MILLISECONDS = 1000;
    }
}
