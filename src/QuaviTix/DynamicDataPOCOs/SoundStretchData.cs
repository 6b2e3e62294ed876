namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SoundStretch word; its audio and picture are named after it.
    /// </summary>
    public class SoundStretchData
    {
        public string Word { get; set; }
    }
}
