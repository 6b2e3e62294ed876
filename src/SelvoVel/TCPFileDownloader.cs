/*
 * Downloads one file over a raw TCP connection for callers that poll for progress.
 * BeginFileDownload starts an asynchronous connect to the URL's host and port. The connect
 * callback then creates the destination directory, opens the file and hands both streams to
 * HttpStreamDownloader. Progress comes from that downloader, and IsDone with Error report the
 * outcome. The factory gives each download its own instance, because the client is closed when a
 * download ends.
 */
using System;
using System.IO;
using System.Net.Sockets;
using QuaviTix;

namespace SelvoVel {
    public class TcpFileDownloader : IDisposable, IFileDownloader {
        private readonly TcpClient _tcpClient = new TcpClient();
        private readonly IDirectory _directory;
        private readonly IFile _file;
        private Uri _url;
        private string _destination;
        private HttpStreamDownloader _downloader;

        public TcpFileDownloader(IDirectory directory, IFile file) {
            _directory = directory;
            _file = file;
        }

        public bool IsDone { get; private set; }
        public object Error { get; private set; }

        /// <summary>
        /// Reads 0 until the connect callback has created the downloader.
        /// </summary>
        public int BytesDownloaded {
            get { return _downloader == null ? 0 : _downloader.BytesDownloaded;}
        }

        public int TotalBytes {
            get { return _downloader == null ? 0 : _downloader.TotalBytes;}
        }

        public void Dispose() {
            _tcpClient.Close();
        }

        public void BeginFileDownload(Uri url, string destination) {
            _url = url;
            _destination = destination;
            try {
                // A synchronous failure, such as a null URL, ends the download here and
                // OnConnectComplete never runs.
                _tcpClient.BeginConnect(url.DnsSafeHost, url.Port, OnConnectComplete, null);
            }
            catch (Exception ex) {
                Error = ex.ToString();
                IsDone = true;
            }
        }

        /// <summary>
        /// Runs on the connect's callback thread, not the caller's. On any failure the partly
        /// written file is removed, ignoring errors from that delete, and the exception text
        /// becomes Error. IsDone is set last, after the client is closed, so a poller that sees it
        /// also sees Error.
        /// </summary>
        private void OnConnectComplete(IAsyncResult ar) {
            try {
                _tcpClient.EndConnect(ar);
                _directory.Create(Path.GetDirectoryName(_destination));
                using (var output = _file.OpenWrite(_destination)) {
                    using (var networkStream = _tcpClient.GetStream()) {
                        _downloader = new HttpStreamDownloader(networkStream, output);
                        _downloader.DownloadStream(_url);
                    }
                }
            } catch (Exception ex) {
                try {
                    _file.Delete(_destination);
                } catch (Exception) { }
                Error = ex.ToString();
            } finally {
                _tcpClient.Close();
            }
            IsDone = true;
        }
    }

    public class TcpFileDownloaderFactory : IFileDownloaderFactory {
        private readonly IDirectory _directory;
        private readonly IFile _file;

        public TcpFileDownloaderFactory(IDirectory directory, IFile file) {
            _directory = directory;
            _file = file;
        }

        public IFileDownloader Create() {
            return new TcpFileDownloader(_directory, _file);
        }
    }
}
