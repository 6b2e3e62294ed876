namespace Lanvania.Framework.Rest
{
    /// <summary>
    /// One recording as it goes to the engine: the audio and the name and address the activity
    /// gave it.
    /// </summary>
    public class RecordingData
    {
        public byte[] RawAudioData { get; set; }

        public string RecordingName { get; set; }

        public string Url { get; set; }
    }
}
