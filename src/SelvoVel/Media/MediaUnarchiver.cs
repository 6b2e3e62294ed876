/*
 * Extracts a downloaded media archive, writing to disk only the entries that DownloadHash
 * approves; the others are skipped.
 */
using System;
using System.IO;
using QuaviTix;

namespace SelvoVel.Media
{
    public class MediaUnarchiver : IMediaUnarchiver
    {
        private readonly IFile _file;
        private readonly IReaderFactory _readerFactory;
        private readonly DownloadHash _downloadHash;

        public MediaUnarchiver(IFile file, IReaderFactory readerFactory, DownloadHash downloadHash)
        {
            _file = file;
            _readerFactory = readerFactory;
            _downloadHash = downloadHash;
        }

        public void UnarchiveMedia(string pathToArchive)
        {
            // The using block closes the archive stream even when creating the reader or writing
            // an entry throws.
            using (var stream = _file.OpenRead(pathToArchive))
            {
                IReader reader;
                try
                {
                    // A failure to create a reader for the archive is rethrown unchanged to the
                    // caller.
                    reader = _readerFactory.Create(stream);
                }
                catch (Exception)
                {
                    throw;
                }

                
                while (reader.MoveToNextEntry())
                {
                    if (_downloadHash.ShouldWriteToDisk(reader.EntryFilePath))
                    {
                        reader.WriteEntry();
                    }
                }
            }

        }
    }
}
