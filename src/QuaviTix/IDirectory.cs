namespace QuaviTix
{
    /// <summary>
    /// Directory access behind an interface, so that callers can be given another file system.
    /// </summary>
    public interface IDirectory
    {
        bool Exists(string path);

        /// <summary>
        /// Creates the directory and any missing parents; an existing directory is left as it is.
        /// </summary>
        void Create(string path);

        void Delete(string path, bool recursive);

        /// <summary>
        /// The full paths of the files directly in the directory, without its subdirectories.
        /// </summary>
        string[] GetFiles(string path);

        /// <summary>
        /// As GetFiles(path), keeping only the names that match the pattern, such as "*.iml".
        /// </summary>
        string[] GetFiles(string path, string searchPattern);
    }
}
