using System;
using System.IO;
using System.Text.RegularExpressions;

namespace QuaviTix
{
    /// <summary>
    /// A utility class that knows how to parse the debug file path of a file that is stored using the Lanvania media path
    /// convention.  This is used through out the automation test engine to inspect methods are being called by the
    /// app.
    /// </summary>
    public class LanvaniaMediaPathUtilities
    {
        // With thanks to http://rubular.com/ . :)
        private const string MD5_PATH_REGEX = @"[/\\](?<firstTwoLetters>[a-fA-F0-9]{2})[/\\](?<md5>(\2)[a-fA-F0-9]+)\.[a-zA-Z0-9]+";
        /// <summary>
        /// This is MD5_PATH_REGEX anchored at the end. The unnamed group is numbered 1, so \2
        /// refers to firstTwoLetters, and the hash must start with its folder's two characters. For
        /// example, "/ab/ab12cd.mp3" matches with md5 "ab12cd".
        /// </summary>
        private const string MD5_SINGLE_FILE_REGEX = @"[/\\](?<firstTwoLetters>[a-fA-F0-9]{2})[/\\](?<md5>(\2)[a-fA-F0-9]+)\.[a-zA-Z0-9]+$";
        /// <summary>
        /// The path must end in a name.extension segment, optionally followed by slashes.
        /// </summary>
        private const string END_WITH_FILE_NAME_REGEX = @"[/\\][a-zA-Z0-9]+\.[a-zA-Z0-9]+[/\\]*$";

        /// <summary>
        /// Given a server media path return the MD5 of the embedded media.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string ParseMediaMd5FromPath(string path)
        {
            if (!LanvaniaMediaPathUtilities.IsValidMediaPath(path))
            {
                throw new ArgumentException(string.Format("Invalid media path: '{0}'.", path));
            }

            var m = Regex.Matches(path, LanvaniaMediaPathUtilities.MD5_PATH_REGEX);

            // A second hash-shaped segment anywhere in the path is rejected rather than choosing
            // one of them.
            if (m.Count == 0)
            {
                throw new ArgumentException(string.Format("Invalid media path: '{0}'.  No md5s found.", path));
            }
            else if (m.Count > 1)
            {
                throw new ArgumentException(string.Format("Invalid media path: '{0}'.  Multiple md5s found.", path));
            }

            return m[0].Groups["md5"].Value;
        }

        /// <summary>
        /// Return true if the path is to a multi-file media url.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsMultiFileMediaPath(string path)
        {
            if (!LanvaniaMediaPathUtilities.IsValidMediaPath(path))
            {
                throw new ArgumentException(string.Format("Invalid media path: '{0}'.", path));
            }

            // Throws ArgumentException when the path holds zero or several hash segments.
            var md5 = LanvaniaMediaPathUtilities.ParseMediaMd5FromPath(path);
            if (string.IsNullOrEmpty(md5))
            {
                return false;
            }

            // The path is multi-file when more path follows the hash segment. For example,
            // "/ab/ab12.tar/page1.png" yields md5 "ab12" and is multi-file.
            return !Regex.IsMatch(path, LanvaniaMediaPathUtilities.MD5_SINGLE_FILE_REGEX);
        }

        /// <summary>
        /// True if the path is to a media file path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsValidMediaPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return Regex.IsMatch(path, LanvaniaMediaPathUtilities.END_WITH_FILE_NAME_REGEX);
        }

        public static string GetDirectoryForMedia(string path)
        {
            if (!LanvaniaMediaPathUtilities.IsValidMediaPath(path))
            {
                throw new ArgumentException(string.Format("Invalid media path: '{0}'.", path));
            }

            path = path.TrimEnd('/', '\\');
            var fileName = Path.GetFileName(path);
            // Removes every occurrence of the file name text and keeps the trailing separator. For
            // example, "/mediafiles/05/0512.png" becomes "/mediafiles/05/".
            var directory = path.Replace(fileName, string.Empty);

            // For multi-file media, the folder is returned unchanged with its trailing separator,
            // e.g. "/m/ab/ab12.tar/".
            if (IsMultiFileMediaPath(path))
            {
                return directory;
            }

            // Removes the trailing '/' and the two-character directory.
            // For example /mediafiles/05/ will become /mediafiles
            return directory.Substring(0, directory.Length - 3);
        }
    }
}
