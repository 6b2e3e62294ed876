/*
 * Holds the shared factories, audio manager and StateManager once and hands them to each new
 * AudioAssetManager or SpriteAssetManager, so an activity only passes the media set. Every call
 * makes a fresh, empty manager; nothing is cached between calls.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Media
{
    /// <summary>
    /// Builds the keyed collections of audio and sprites an activity fills from a media set.
    /// </summary>
    public class AssetManagerFactory : IAssetManagerFactory
    {
        private readonly IAudioFactory _audioFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly IButtonFactory _buttonFactory;
        private readonly IVideoFactory _videoFactory;
        private readonly IAudioManager _audioManager;
        private readonly StateManager _stateManager;

        public AssetManagerFactory(IAudioFactory audioFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, IButtonFactory buttonFactory, IVideoFactory videoFactory, IAudioManager audioManager, StateManager stateManager)
        {
            _audioFactory = audioFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _buttonFactory = buttonFactory;
            _videoFactory = videoFactory;
            _audioManager = audioManager;
            _stateManager = stateManager;
        }

        public IAudioAssetManager CreateAudioManager(IMediaSet mediaSet)
        {
            return new AudioAssetManager(mediaSet, _audioFactory, _stateManager);
        }

        public ISpriteAssetManager<T> CreateSpriteManager<T>(IMediaSet mediaSet) where T : class, ISprite
        {
            // All four sprite factories are passed whatever T is; SpriteAssetManager picks one of
            // them per T when it creates each sprite.
            return new SpriteAssetManager<T>(mediaSet, _graphicFactory, _animationFactory, _buttonFactory, _videoFactory, _audioManager, _stateManager);
        }
    }
}
