/*
 * Checks downloaded media in two steps: whether the files are on disk, using the file abstraction,
 * and whether an MD5 matches. The hash is taken per file for single-file media and over a whole
 * directory for multi-file media. The combined Valid methods short-circuit, so no hash is computed
 * unless the files exist.
 */
using QuaviTix;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel
{
    public class MediaDownloadVerifier
    {
        private readonly IFile _file;
        private readonly IMd5Utility _md5;

        public MediaDownloadVerifier(IFile file, IMd5Utility md5)
        {
            _file = file;
            _md5 = md5;
        }

        public bool SingleFileMediaIsOnDisk(string path)
        {
            return _file.Exists(path);
        }

        public bool MultiFileMediaIsOnDisk(IEnumerable<string> paths)
        {
            // An empty path list counts as fully present, because All is true when there are no
            // elements.
            return paths.All(path =>
            {
                return SingleFileMediaIsOnDisk(path);
            });
        }

        public bool SingleFileMd5IsValid(string expectedMd5, string path)
        {
            var md5 = _md5.File(path);
            // This is plain string equality, so any difference in case or format counts as a
            // mismatch.
            return md5 == expectedMd5;
        }

        public bool MultiFileMediaMd5IsValid(string expectedMd5, string path)
        {
            var md5 = _md5.Directory(path);
            return md5 == expectedMd5;
        }

        public bool SingleFileMediaIsValid(string path, string expectedMd5)
        {
            return SingleFileMediaIsOnDisk(path) && SingleFileMd5IsValid(expectedMd5, path);
        }

        public bool MultiFileMediaIsValid(string directory, List<string> paths, string expectedMd5)
        {
            // Existence is checked on the listed paths, but the MD5 covers the directory as a
            // whole.
            return MultiFileMediaIsOnDisk(paths) && MultiFileMediaMd5IsValid(expectedMd5, directory);
        }
    }
}
