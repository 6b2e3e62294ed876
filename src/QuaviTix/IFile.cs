using System.IO;

namespace QuaviTix
{
    /// <summary>
    /// File access behind an interface, so that callers can be given another file system.
    /// </summary>
    public interface IFile
    {
        bool Exists(string path);

        /// <summary>
        /// True when the file was there and has been deleted, false when there was no file.
        /// </summary>
        bool Delete(string path);

        void Copy(string sourcePath, string destinationPath, bool overwrite);

        /// <summary>
        /// The size of the file in bytes.
        /// </summary>
        long GetSize(string path);

        Stream OpenRead(string path);

        /// <summary>
        /// Creates the file, or empties it when it already exists, and opens it for writing.
        /// </summary>
        Stream OpenWrite(string path);

        byte[] ReadAllBytes(string path);

        string ReadAllText(string path);

        void WriteAllBytes(string path, byte[] bytes);
    }
}
