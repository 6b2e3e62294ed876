using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace QuaviTix
{
    public class LanvaniaMd5Utility : IMd5Utility
    {
        private readonly IFile _file;
        private readonly IDirectory _directory;

        public LanvaniaMd5Utility(IFile file, IDirectory directory)
        {
            _file = file;
            _directory = directory;
        }

        public string Bytes(byte[] bytes)
        {
            return GetHashFromByteArray(bytes);
        }

        /// <summary>
        /// From example online: http://msdn.microsoft.com/en-us/library/System.Security.Cryptography.MD5.ComputeHash%28v=vs.100%29.aspx
        /// </summary>
        public string Stream(Stream stream)
        {
            var sb = new StringBuilder();

            // Instantiate the hashing object.
            var md5 = MD5.Create();

            // Hashes from the stream's current position to its end.
            var rslt = md5.ComputeHash(stream);

            // Step 5, convert byte array to string format
            foreach (var mdbyte in rslt)
            {
                // "x2" already gives lowercase, so the result is 32 lowercase hex characters.
                sb.Append(mdbyte.ToString("x2").ToLower());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the calculated MD5 value of a file in lowercase.
        /// </summary>
        public string File(string path)
        {
            using (var stream = _file.OpenRead(path))
            {
                return Stream(stream);
            }
        }

        /// <summary>
        /// Helper method for tests.
        /// </summary>
        public string String(string str)
        {
            // ASCII encoding replaces non-ASCII characters with '?' before hashing.
            return GetHashFromByteArray(Encoding.ASCII.GetBytes(str));
        }

        private static string GetHashFromByteArray(byte[] bytes)
        {
            var sb = new StringBuilder();

            // Instantiate the hashing object.
            var md5 = MD5.Create();

            var rslt = md5.ComputeHash(bytes);

            // Step 5, convert byte array to string format
            foreach (var mdbyte in rslt)
            {
                sb.Append(mdbyte.ToString("x2").ToLower());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the combined MD5 for a directory, sorted by file name.  This only does the single folder, no recursion.
        /// </summary>
        public string Directory(string path)
        {
            var files = _directory.GetFiles(path).ToList();
            // The default string sort is culture-sensitive, so the order, and therefore the hash,
            // can depend on the current culture.
            files.Sort();

            var md5s = files.Select(f => File(f)).ToList();

            // Hashes the concatenated per-file hex hashes. File names affect the result only
            // through their sort order.
            return String(string.Join(string.Empty, md5s.ToArray()));
        }
    }
}
