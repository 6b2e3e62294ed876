namespace ValneRex.Framework
{
    /// <summary>
    /// Holds the client's network timings and counts as their writers set them; all start at 0.
    /// </summary>
    public class ClientNetworkInfo : IClientNetworkInfo
    {
        public int WebGlJavascriptDownloadTime { get; set; }
        public int TotalClientDownloadTime { get; set; }
        public int ApproximateThroughput { get; set; }
        public int MediaServerLatency { get; set; }
        public int GetNextActivityRoundTripTime { get; set; }
        public int ActivityCompletedRoundTripTime { get; set; }
        public int ManagerRoundTripTime { get; set; }
        public int LoggerRoundTripTime { get; set; }
        public int LastActivityLoadTime { get; set; }
        public int PendingRecordingUploads { get; set; }
        public int NumberMediaRetries { get; set; }
        public int NumberServerRetries { get; set; }
    }
}
