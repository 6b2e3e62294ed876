namespace ValneRex.Framework
{
    /// <summary>
    /// One recording of the student's voice and where it is stored.
    /// </summary>
    public class RecordingInfo
    {
        public RecordingInfo()
        {
        }

        public RecordingInfo(byte[] rawAudioData, string recordingName, string url)
        {
            RawAudioData = rawAudioData;
            RecordingName = recordingName;
            Url = url;
        }

        /// <summary>
        /// The recorded audio; converting it replaces it with the converted bytes.
        /// </summary>
        public byte[] RawAudioData { get; set; }

        public string RecordingName { get; set; }

        /// <summary>
        /// Where the recording is stored; conversion sets it to the audio format.
        /// </summary>
        public string Url { get; set; }
    }
}
