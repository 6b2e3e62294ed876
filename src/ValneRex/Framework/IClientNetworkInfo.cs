/*
 * Holds client network measurements as settable integers. They cover download times, throughput,
 * media server latency, round-trip times for each kind of request, the last activity load time,
 * pending recording uploads, and media and server retry counts.
 */
namespace ValneRex.Framework
{
    [QuaviTix.Serialization.ClassFileName("Preferences")]
    public interface IClientNetworkInfo
    {
        int WebGlJavascriptDownloadTime { get; set; }
        int TotalClientDownloadTime { get; set; }
        int ApproximateThroughput { get; set; }
        int MediaServerLatency { get; set; }
        int GetNextActivityRoundTripTime { get; set; }
        int ActivityCompletedRoundTripTime { get; set; }
        int ManagerRoundTripTime { get; set; }
        int LoggerRoundTripTime { get; set; }
        int LastActivityLoadTime { get; set; }
        int PendingRecordingUploads { get; set; }
        int NumberMediaRetries { get; set; }
        int NumberServerRetries { get; set; }
    }
}
