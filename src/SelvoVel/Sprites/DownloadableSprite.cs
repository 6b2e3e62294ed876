using SelvoVel.Media;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A sprite whose art comes from a media record of its media set, through a media element
    /// loader; it counts as downloaded once the loader has completed.
    /// </summary>
    public abstract class DownloadableSprite : Sprite
    {
        private IMediaElementLoader _mediaElementLoader;
        private bool _loaded;

        protected DownloadableSprite(IMediaSet mediaSet, string mediaName, ISprite parentSprite, ISpriteController spriteController, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager, MediaElementLoaderFactory mediaElementLoaderFactory)
            : base(mediaName, parentSprite, spriteController, layoutManager, tweenFactory, stateManager)
        {
            MediaSet = mediaSet;
            MediaElementLoaderFactory = mediaElementLoaderFactory;
        }

        protected IMediaSet MediaSet { get; private set; }

        protected MediaElementLoaderFactory MediaElementLoaderFactory { get; private set; }

        /// <summary>
        /// The loader of the sprite's art; its completion marks the sprite downloaded.
        /// </summary>
        protected IMediaElementLoader MediaElementLoader
        {
            get { return _mediaElementLoader; }
            set
            {
                if (_mediaElementLoader != null)
                {
                    _mediaElementLoader.LoadCompleted -= OnLoaderCompleted;
                }

                _loaded = false;
                _mediaElementLoader = value;

                if (_mediaElementLoader != null)
                {
                    _mediaElementLoader.LoadCompleted += OnLoaderCompleted;
                }
            }
        }

        /// <summary>
        /// Once the art has loaded.
        /// </summary>
        public override bool IsDownloaded
        {
            get { return _mediaElementLoader == null || _loaded; }
        }

        private void OnLoaderCompleted(object sender, MediaLoadCompletedEventArgs e)
        {
            _loaded = true;
        }
    }
}
