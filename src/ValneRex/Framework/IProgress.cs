/*
 * Lists text identifiers as LanguageString, and exposes progress as a float PercentDone plus the
 * current task as one of those identifiers.
 */
namespace ValneRex.Framework
{
    /// <summary>
    /// LoadingScreen is value 0, so an unset LanguageString reads as LoadingScreen rather than
    /// Empty (10).
    /// </summary>
    public enum LanguageString
    {
        LoadingScreen,
        ConnectingScreen,
        PauseScreenVersion,
        PrivacyPolicy,
        LoadingServer,
        LoadingData,
        DownloadingAudio,
        DownloadingImages,
        DownloadingVideo,
        DownloadingBundle,
        Empty,
        Connecting,
        Loading,
        ClientVersion,
        ConnectingToCloudServer,
        Delayed_connecting,
        Download_audio,
        Download_data,
        Download_images,
        Download_media,
        Download_video,
        DownloadingContent,
        DownloadingImage,
        DownloadingMedia,
        Encrypted,
        LoadingInformation,
        Pause_Version,
        Version
    }

    public interface IProgress
    {
        /// <summary>
        /// This type does not fix the scale of the float, such as 0 to 1 or 0 to 100.
        /// </summary>
        float PercentDone { get; }

        LanguageString CurrentTask { get; }
    }
}
