/*
 * Implements IFile by handing each call to System.IO.File or FileInfo, so callers can work with
 * local files through IFile. Only Delete adds logic of its own, which lets it report whether a
 * file was there.
 */
using System.IO;

namespace QuaviTix
{
    /// <summary>
    /// IFile over the local file system.
    /// </summary>
    public class FileWrapper : IFile
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public bool Delete(string path)
        {
            // Returns false without touching the disk when no file exists at the path; a directory
            // at that path also counts as no file.
            if (!File.Exists(path))
            {
                return false;
            }

            File.Delete(path);
            return true;
        }

        public void Copy(string sourcePath, string destinationPath, bool overwrite)
        {
            File.Copy(sourcePath, destinationPath, overwrite);
        }

        public long GetSize(string path)
        {
            return new FileInfo(path).Length;
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public Stream OpenWrite(string path)
        {
            // File.Create truncates an existing file to zero length, so no old bytes remain past
            // the end of what is written.
            return File.Create(path);
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }
    }
}
