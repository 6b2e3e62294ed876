/*
 * Creates video sprites. Each one gets a new movie controller and shares the flash manager, media
 * loader factory and base-class services. Unlike the other factories here, it registers each video
 * with the pause manager, which lets go of it again when the video is disposed.
 */
using SelvoVel.Media;
using QuaviTix;
using Uniject;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public class VideoFactory : SpriteFactoryBase, IVideoFactory
    {
        protected readonly IMovieControllerFactory _movieControllerFactory;
        protected readonly FlashManager _flashManager;
        protected readonly MediaElementLoaderFactory _mediaElementLoaderFactory;

        public VideoFactory(
            IMovieControllerFactory movieControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            PauseManager pauseManager,
            FlashManager flashManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            MediaElementLoaderFactory mediaElementLoaderFactory): base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _movieControllerFactory = movieControllerFactory;
            _flashManager = flashManager;
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
        }

        /// <summary>
        /// Virtual so that a derived factory can replace how videos are built.
        /// </summary>
        public virtual IVideo Create(IAudioManager audioManager, IMediaSet mediaSet, string videoName, ISprite parent = null)
        {
            var imageController= _movieControllerFactory.Create();
            var sprite = new Video(mediaSet, videoName, parent, imageController, LayoutManager, _flashManager, TweenFactory, audioManager, StateManager, _mediaElementLoaderFactory);
            // If the video is IPausable, it is registered here and removed from the pause manager
            // again on Dispose.
            AddToPauseManagerAndSetUpRemoval(sprite);
            return sprite;
        }
    }
}
