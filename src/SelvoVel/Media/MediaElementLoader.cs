using System;
using System.IO;
using QuaviTix;
using QuaviTix.Extensions;
using Uniject;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// Loads the media of one record: from the factory's cache when it is already loaded, else
    /// from the local media cache when the file there passes verification, else from the chosen
    /// media server into the local media cache. A file is named by its MD5 (e.g. "ab12cd.PNG"), and
    /// a download that fails verification (short or corrupt) is fetched again, up to
    /// DownloadAttempts times, then reported. Each load ends with LoadCompleted, the element also
    /// going into the factory's cache.
    /// </summary>
    public class MediaElementLoader : IMediaElementLoader
    {
        private const int DownloadAttempts = 3;

        private readonly MediaRecord _record;
        private readonly MediaElementCreationFlags _flags;
        private readonly MediaElementLoaderFactory _factory;
        private readonly IWebClientFactory _webClientFactory;
        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly MediaPathResolver _mediaPathResolver;
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly MediaDownloadVerifier _mediaDownloadVerifier;
        private readonly ITarAnimationParser _tarAnimationParser;
        private readonly ILogger _logger;
        private bool _loading;

        public event EventHandler<MediaLoadCompletedEventArgs> LoadCompleted;

        public MediaElementLoader(MediaRecord record, MediaElementCreationFlags flags, MediaElementLoaderFactory factory,
            IWebClientFactory webClientFactory, IMediaServerChooser mediaServerChooser, MediaPathResolver mediaPathResolver,
            IFile file, IDirectory directory, MediaDownloadVerifier mediaDownloadVerifier, ITarAnimationParser tarAnimationParser, ILogger logger)
        {
            _record = record;
            _flags = flags;
            _factory = factory;
            _webClientFactory = webClientFactory;
            _mediaServerChooser = mediaServerChooser;
            _mediaPathResolver = mediaPathResolver;
            _file = file;
            _directory = directory;
            _mediaDownloadVerifier = mediaDownloadVerifier;
            _tarAnimationParser = tarAnimationParser;
            _logger = logger;
        }

        public MediaElement MediaElement { get; private set; }

        public int DownloadedSize { get; private set; }

        public bool Disposed { get; private set; }

        /// <summary>
        /// A second Load while the first still runs does nothing; its handlers hear the first.
        /// </summary>
        public void Load()
        {
            if (_loading) return;

            var cached = _factory.GetLoadedElement(_record);
            if (cached != null)
            {
                Complete(cached);
                return;
            }

            _loading = true;
            var fileName = Path.GetFileName(_record.Md5Url);
            var localPath = _mediaPathResolver.GetLocalPath(fileName);
            if (_mediaDownloadVerifier.SingleFileMediaIsValid(localPath, Md5))
            {
                _logger.InfoFormat("Loading {0} {1} from the media cache: {2}", _record.MediaType, _record.Name, fileName);
                Download(new Uri(localPath).AbsoluteUri, null, 0);
                return;
            }

            if (_file.Exists(localPath))
            {
                _logger.WarnFormat("Media in the cache failed verification, fetching it again: {0}", localPath);
                _file.Delete(localPath);
            }
            // On the server, as in the cache, the file is in the folder of its first two characters.
            var serverPath = fileName.Substring(0, 2) + "/" + fileName;
            _mediaServerChooser.GetBestMediaServer(serverPath, server => Download(new Uri(server, serverPath).AbsoluteUri, localPath, DownloadAttempts));
        }

        /// <summary>
        /// The MD5 of the record's file, which names it.
        /// </summary>
        private string Md5
        {
            get { return Path.GetFileNameWithoutExtension(_record.Md5Url); }
        }

        /// <summary>
        /// With a local path, the bytes go into the media cache there and are verified before the
        /// element is made.
        /// </summary>
        private void Download(string url, string localPath, int attemptsLeft)
        {
            var webClient = _webClientFactory.Create(url, CallFlags.Retry);
            webClient.CompletionTask.ContinueWith(task =>
            {
                var client = task.Result;
                if (Disposed) return;
                if (client.Error != null)
                {
                    _loading = false;
                    _logger.ErrorFormat("Failed to load {0} {1} from {2}: {3}", _record.MediaType, _record.Name, url, client.Error);
                    return;
                }

                DownloadedSize = client.Bytes.Length;
                if (localPath != null)
                {
                    if (!Store(client.Bytes, localPath))
                    {
                        if (attemptsLeft > 1)
                        {
                            _logger.WarnFormat("Download of file '{0}' failed verification test. Retrying...", Path.GetFileName(localPath));
                            Download(url, localPath, attemptsLeft - 1);
                        }
                        else
                        {
                            _loading = false;
                            _logger.ErrorFormat("Download of file '{0}' failed verification test after maximum download attempts.", Path.GetFileName(localPath));
                        }
                        return;
                    }
                    _logger.InfoFormat("Downloaded and verified {0} {1} from {2} ({3} bytes)", _record.MediaType, _record.Name, url, DownloadedSize);
                }
                CreateElement(client, url);
            });
        }

        /// <summary>
        /// Writes the bytes to the media cache; a file that fails verification is removed.
        /// </summary>
        private bool Store(byte[] bytes, string localPath)
        {
            _directory.Create(Path.GetDirectoryName(localPath));
            _file.WriteAllBytes(localPath, bytes);
            if (_mediaDownloadVerifier.SingleFileMediaIsValid(localPath, Md5))
            {
                return true;
            }

            _logger.WarnFormat("Media was corrupt on download: {0}", localPath);
            _file.Delete(localPath);
            return false;
        }

        /// <summary>
        /// Makes the element of the record's kind from the finished request.
        /// </summary>
        protected virtual void CreateElement(IWebClient client, string url)
        {
            switch (_record.MediaType)
            {
                case MediaType.Graphic:
                    var readable = (_flags & (MediaElementCreationFlags.ReadableTexture | MediaElementCreationFlags.TexturePixelReadAccess)) != 0;
                    Complete(new GraphicElement(readable ? client.Texture : client.NonReadableTexture));
                    break;
                case MediaType.Audio:
                    Complete(new AudioElement(client.AudioClip));
                    break;
                case MediaType.Video:
                    Complete(new VideoElement(client.Movie, url));
                    break;
                case MediaType.Animation:
                    // An animation is a tar of its frame JSON, its atlas and its sound.
                    _tarAnimationParser.Parse(client.Bytes, IMLFile.AudioCompressionType.ToString())
                        .ContinueWith(task => Complete(new AnimationElement(task.Result.JSON, task.Result.Atlas, task.Result.Sound)));
                    break;
                case MediaType.AssetBundle:
                    Complete(new AssetBundleElement(client.AssetBundle));
                    break;
            }
        }

        protected void Complete(MediaElement element)
        {
            _loading = false;
            MediaElement = _factory.AddLoadedElement(_record, element, DownloadedSize);
            LoadCompleted.RaiseEvent(this, new MediaLoadCompletedEventArgs { MediaElement = MediaElement });
        }

        /// <summary>
        /// The next Load fetches the media again instead of taking the cached element.
        /// </summary>
        public void MarkForRedownload()
        {
            _factory.Remove(_record);
            MediaElement = null;
        }

        public bool CheckDownloadStatus()
        {
            return MediaElement != null;
        }

        public void ClearLoadCompleted()
        {
            LoadCompleted = null;
        }

        /// <summary>
        /// The element stays in the factory's cache for other loaders of the same media.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
            LoadCompleted = null;
        }
    }
}
