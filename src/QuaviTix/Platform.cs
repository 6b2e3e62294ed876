namespace QuaviTix
{
    /// <summary>
    /// The platform a client runs on: PC takes the desktop media when IML files are split, and
    /// log entries record the platform they came from.
    /// </summary>
    public enum Platform
    {
        Unknown,
        PC,
        Standalone,
        Editor,
        Osx,
        Web,
        WebGL,
        Metro,
        Ios,
        Android,
        Chromebook
    }
}
