using System;
using System.IO;
using QuaviTix;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace SelvoVel.Media
{
    /// <summary>
    /// Writes archive entries into the local media directory and skips any entry that would resolve
    /// outside it.
    /// </summary>
    public class SharpCompressReader : IReader
    {
        private readonly string _localMediaDirectory;
        private readonly SharpCompress.Readers.IReader _reader;

        public SharpCompressReader(string localMediaDirectory, SharpCompress.Readers.IReader reader, IFile file, IDirectory directory)
        {
            _localMediaDirectory = localMediaDirectory;
            _reader = reader;
        }

        public bool MoveToNextEntry()
        {
            return _reader.MoveToNextEntry();
        }

        public string EntryFilePath
        {
            get
            {
                return _reader.Entry.Key;
            }
        }

        public void WriteEntry()
        {
            // Entries that resolve outside the media directory, for example through "../", are
            // skipped without an error.
            if (!IsInsideMediaDirectory(_reader.Entry.Key))
            {
                return;
            }

            // Existing files are overwritten, and the entry's folder structure is recreated under
            // the media directory.
            _reader.WriteEntryToDirectory(_localMediaDirectory, new ExtractionOptions { Overwrite = true, ExtractFullPath = true });
        }

        private bool IsInsideMediaDirectory(string entryKey)
        {
            var baseDirectory = Path.GetFullPath(string.IsNullOrEmpty(_localMediaDirectory) ? "." : _localMediaDirectory);
            // The trailing separator stops a sibling such as "media2" from passing as being inside
            // "media".
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }

            var targetPath = Path.GetFullPath(Path.Combine(baseDirectory, entryKey));
            // Both paths are fully resolved first, so ".." segments cannot get past this prefix
            // check.
            return targetPath.StartsWith(baseDirectory, StringComparison.Ordinal);
        }
    }
}
