using QuaviTix;
using Uniject;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// The loader of an asset bundle; its element is an AssetBundleElement that a scene can
    /// unload early.
    /// </summary>
    public class AssetBundleDownloader : MediaElementLoader
    {
        public AssetBundleDownloader(AssetBundleRecord record, MediaElementCreationFlags flags, MediaElementLoaderFactory factory,
            IWebClientFactory webClientFactory, IMediaServerChooser mediaServerChooser, MediaPathResolver mediaPathResolver,
            IFile file, IDirectory directory, MediaDownloadVerifier mediaDownloadVerifier, ITarAnimationParser tarAnimationParser, ILogger logger)
            : base(record, flags, factory, webClientFactory, mediaServerChooser, mediaPathResolver, file, directory, mediaDownloadVerifier, tarAnimationParser, logger)
        {
        }
    }
}
