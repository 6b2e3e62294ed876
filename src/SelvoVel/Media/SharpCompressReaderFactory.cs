using System.IO;
using QuaviTix;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace SelvoVel.Media
{
    public class SharpCompressReaderFactory : IReaderFactory
    {
        private readonly string _localMediaDirectory;
        private readonly IFile _file;
        private readonly IDirectory _directory;

        public SharpCompressReaderFactory(string localMediaDirectory, IFile file, IDirectory directory)
        {
            _localMediaDirectory = localMediaDirectory;
            _file = file;
            _directory = directory;
        }

        public IReader Create(Stream archive)
        {
            // LeaveStreamOpen leaves the archive stream open when the reader is done. The caller
            // that opened the stream must close it.
            return new SharpCompressReader(_localMediaDirectory, ReaderFactory.Open(archive, new ReaderOptions { LeaveStreamOpen = true }), _file, _directory);
        }
    }
}
