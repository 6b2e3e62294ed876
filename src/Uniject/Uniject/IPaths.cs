namespace Uniject
{
    /// <summary>
    /// The folders the application reads and writes.
    /// </summary>
    public interface IPaths
    {
        string DataPath { get; }

        string PersistentDataPath { get; }

        string StreamingAssetsPath { get; }

        /// <summary>
        /// A new file path in the persistent data folder with the given extension.
        /// </summary>
        string GetTempFilePath(string extension);
    }
}
