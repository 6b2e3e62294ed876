/*
 * Chooses the loader for a media record and owns the cache of loaded elements that the loaders
 * reach through this factory. Create sends a record whose Md5Url is null or empty to
 * EmbeddedMediaLoader, an AssetBundleRecord to AssetBundleDownloader, and anything else to
 * MediaElementLoader. Each loader is given this factory and the shared download services. Elements
 * are cached under media kind plus Md5Url. AddLoadedElement keeps the first element per key and
 * sums the downloaded bytes, while Remove and Dispose dispose whatever they drop.
 */
using System.Collections.Generic;
using QuaviTix;
using Uniject;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// Creates a loader per request and keeps the elements loaded so far, keyed by media kind
    /// and file, so media loaded once (the global media, a recording) loads again at once. A
    /// record without a file, such as the stub's, gets an EmbeddedMediaLoader and its blank
    /// placeholder.
    /// </summary>
    public class MediaElementLoaderFactory : IMediaElementLoaderFactory
    {
        private readonly IWebClientFactory _webClientFactory;
        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly MediaPathResolver _mediaPathResolver;
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly MediaDownloadVerifier _mediaDownloadVerifier;
        private readonly ITarAnimationParser _tarAnimationParser;
        private readonly ILogger _logger;
        /// <summary>
        /// This cache owns every element in it: Remove, Dispose and a losing AddLoadedElement each
        /// dispose the elements they drop.
        /// </summary>
        private readonly Dictionary<string, MediaElement> _elements = new Dictionary<string, MediaElement>();
        /// <summary>
        /// Sum of downloadedSize for the elements that were kept; Remove and Dispose never reduce
        /// it.
        /// </summary>
        private int _bytesDownloaded;

        public MediaElementLoaderFactory(IWebClientFactory webClientFactory, IMediaServerChooser mediaServerChooser, MediaPathResolver mediaPathResolver,
            IFile file, IDirectory directory, MediaDownloadVerifier mediaDownloadVerifier, ITarAnimationParser tarAnimationParser, ILogger logger)
        {
            _webClientFactory = webClientFactory;
            _mediaServerChooser = mediaServerChooser;
            _mediaPathResolver = mediaPathResolver;
            _file = file;
            _directory = directory;
            _mediaDownloadVerifier = mediaDownloadVerifier;
            _tarAnimationParser = tarAnimationParser;
            _logger = logger;
        }

        public IMediaElementLoader Create(MediaRecord mediaRecord)
        {
            return Create(mediaRecord, MediaElementCreationFlags.None);
        }

        public IMediaElementLoader Create(MediaRecord mediaRecord, MediaElementCreationFlags flags)
        {
            // Checked first, so a record without Md5Url never reaches either downloader, even when
            // it is an AssetBundleRecord.
            if (string.IsNullOrEmpty(mediaRecord.Md5Url))
            {
                return new EmbeddedMediaLoader(mediaRecord);
            }

            // Tested before the general case, so asset bundles get their own downloader rather
            // than MediaElementLoader.
            var assetBundleRecord = mediaRecord as AssetBundleRecord;
            if (assetBundleRecord != null)
            {
                return new AssetBundleDownloader(assetBundleRecord, flags, this, _webClientFactory, _mediaServerChooser, _mediaPathResolver, _file, _directory, _mediaDownloadVerifier, _tarAnimationParser, _logger);
            }

            return new MediaElementLoader(mediaRecord, flags, this, _webClientFactory, _mediaServerChooser, _mediaPathResolver, _file, _directory, _mediaDownloadVerifier, _tarAnimationParser, _logger);
        }

        public IMediaElementLoader Create(AudioRecord audioRecord)
        {
            // The cast sends the call to the MediaRecord overload; without it the call would bind
            // to this same overload and recurse. The typed overloads below all do the same.
            return Create((MediaRecord)audioRecord);
        }

        public IMediaElementLoader Create(AudioRecord audioRecord, MediaElementCreationFlags flags)
        {
            return Create((MediaRecord)audioRecord, flags);
        }

        /// <summary>
        /// The clip is kept as the record's element, so later loads of the record play it.
        /// </summary>
        public IMediaElementLoader CreateRecording(AudioRecord audioRecord, IAudioClip clip)
        {
            // The old element is removed and disposed first. Otherwise AddLoadedElement would find
            // it under the same key, dispose the new clip and keep the old one.
            Remove(audioRecord);
            // The recording gets an AudioElement with no cue points and adds no downloaded bytes.
            AddLoadedElement(audioRecord, new AudioElement(clip));
            return Create(audioRecord);
        }

        public IMediaElementLoader Create(GraphicRecord graphicRecord)
        {
            return Create((MediaRecord)graphicRecord);
        }

        public IMediaElementLoader Create(GraphicRecord graphicRecord, MediaElementCreationFlags flags)
        {
            return Create((MediaRecord)graphicRecord, flags);
        }

        public IMediaElementLoader Create(AnimationRecord animationRecord)
        {
            return Create((MediaRecord)animationRecord);
        }

        public IMediaElementLoader Create(AnimationRecord animationRecord, MediaElementCreationFlags flags)
        {
            return Create((MediaRecord)animationRecord, flags);
        }

        public IMediaElementLoader Create(VideoRecord videoRecord)
        {
            return Create((MediaRecord)videoRecord);
        }

        public IMediaElementLoader Create(VideoRecord videoRecord, MediaElementCreationFlags flags)
        {
            return Create((MediaRecord)videoRecord, flags);
        }

        /// <summary>
        /// Forgets and disposes the record's loaded element.
        /// </summary>
        public void Remove(MediaRecord mediaRecord)
        {
            MediaElement element;
            var key = Key(mediaRecord);
            if (_elements.TryGetValue(key, out element))
            {
                _elements.Remove(key);
                element.Dispose();
            }
        }

        /// <summary>
        /// Null when the record's media has not been loaded.
        /// </summary>
        public MediaElement GetLoadedElement(MediaRecord mediaRecord)
        {
            MediaElement element;
            _elements.TryGetValue(Key(mediaRecord), out element);
            return element;
        }

        /// <summary>
        /// Keeps the element and returns it; when the same media finished loading first elsewhere,
        /// that element is kept and returned instead.
        /// </summary>
        public MediaElement AddLoadedElement(MediaRecord mediaRecord, MediaElement element, int downloadedSize = 0)
        {
            MediaElement existing;
            var key = Key(mediaRecord);
            // Example: two loaders for the same record finish. The first call stores A; the second
            // passes B, so B is disposed, A is returned and B's bytes are not counted. Passing the
            // already stored element again falls through and counts its bytes a second time.
            if (_elements.TryGetValue(key, out existing) && existing != element)
            {
                element.Dispose();
                return existing;
            }

            _elements[key] = element;
            _bytesDownloaded += downloadedSize;
            return element;
        }

        private static string Key(MediaRecord mediaRecord)
        {
            // The kind prefix keeps records of different kinds with the same Md5Url apart, while
            // two records of one kind with the same Md5Url share one element.
            return mediaRecord.MediaType + "/" + mediaRecord.Md5Url;
        }

        public int GetBytesDownloaded()
        {
            return _bytesDownloaded;
        }

        public void Dispose()
        {
            // After Dispose the cache is empty and can be filled again; the byte count is kept.
            foreach (var element in _elements.Values)
            {
                element.Dispose();
            }
            _elements.Clear();
        }
    }
}
