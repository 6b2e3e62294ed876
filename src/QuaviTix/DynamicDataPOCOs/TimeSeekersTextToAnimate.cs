namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A word TimeSeekers animates onto the screen, with the audio that says it.
    /// </summary>
    public class TimeSeekersTextToAnimate
    {
        public string Word { get; set; }
        public string Audio { get; set; }
    }
}
