namespace SelvoVel.WordVideos
{
    /// <summary>
    /// enum for the types of word videos
    /// </summary>
    public enum VocabType
    {
        /// <summary>
        /// Noun is zero and therefore the default when nothing is set.
        /// </summary>
        Noun,
        Verb,
        Prep
    }
}
