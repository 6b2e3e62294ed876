/*
 * Implements IDirectory by passing each call straight to System.IO.Directory, so code written
 * against IDirectory works on the local file system; results and exceptions are Directory's own.
 */
using System.IO;

namespace QuaviTix
{
    /// <summary>
    /// IDirectory over the local file system.
    /// </summary>
    public class DirectoryWrapper : IDirectory
    {
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public void Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void Delete(string path, bool recursive)
        {
            // With recursive false, Directory.Delete throws when the directory still holds files
            // or subdirectories.
            Directory.Delete(path, recursive);
        }

        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public string[] GetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern);
        }
    }
}
