namespace ValneRex.Media
{
    /// <summary>
    /// Where media and media lists live: on this machine and on the default media server.
    /// </summary>
    public interface IMediaPathResolver
    {
        /// <summary>
        /// The folder the program keeps its own files in, such as a local settings file.
        /// </summary>
        string DefaultLocalPath { get; }

        /// <summary>
        /// The media server used when no other answers.
        /// </summary>
        string DefaultRemoteMediaPrefix { get; }
    }
}
