namespace ValneRex.Media
{
    /// <summary>
    /// Calls that older callers make on a media set.
    /// </summary>
    public static class MediaSetExtensions
    {
        /// <summary>
        /// Loads the set's records. A media set answered by a lookup already holds them (the
        /// factory adds them before the lookup completes), so nothing is left to load.
        /// </summary>
        public static void Load(this IMediaSet mediaSet)
        {
        }
    }
}
