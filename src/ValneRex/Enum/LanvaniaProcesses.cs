namespace ValneRex.Enum
{
    /// <summary>
    /// System executables belonging to the product.
    /// </summary>
    public enum LanvaniaProcesses
    {
        /// <summary>
        /// New or generic process that is not
        /// currently handled by the monitoring constructs.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Main client and associated processes and dependencies
        /// </summary>
        Client,

        /// <summary>
        /// Unityplayer
        /// </summary>
        ILE1,

        /// <summary>
        /// COM Launcher executable
        /// </summary>
        Engine,

        /// <summary>
        /// Manager executable (.Net)
        /// </summary>
        Manager,

        /// <summary>
        /// Engine tray icon and menu system.
        /// </summary>
        EngineTray,

        /// <summary>
        /// Bookmark related utiltiy
        /// </summary>
        BookmarkUtility = 7,

        /// <summary>
        /// Client simulation for testing
        /// </summary>
        SimClient,

        /// <summary>
        /// Content network request - media serving etc
        /// </summary>
        MediaServer,

        /// <summary>
        /// Exclude from monitoring - e.g. used for Unit testing only.
        /// </summary>
        UnitTest = 11,

        /// <summary>
        /// Lanvania Log Viewer Utility.
        /// </summary>
        LogViewer,

        /// <summary>
        /// Manager Express Utility.
        /// </summary>
        ManagerExpress,

        /// <summary>
        /// Content network request - media serving etc
        /// </summary>
        MediaClient,
    };
}
