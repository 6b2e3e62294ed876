namespace ValneRex.Framework
{
    /// <summary>
    /// Identifies which localized string names the current task.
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
        DownloadingBundle
    }

    /// <summary>
    /// Reports how far along work is, together with the task in progress.
    /// </summary>
    public interface IProgress
    {
        float PercentDone { get; }

        LanguageString CurrentTask { get; }
    }
}
