/*
 * Creates an Animation around a new UnityAnimationController built from the factory's game-object
 * factory, tweener and logger. The flash manager and media loader factory come from the shared
 * sprite dependencies, while layout, tween and state managers come from the base factory.
 */
using Uniject;
using Uniject.Impl;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Builds animations, each on its own animation controller, and registers them with the pause
    /// manager.
    /// </summary>
    public class AnimationFactory : SpriteFactoryBase, IAnimationFactory
    {
        private readonly IGameObjectFactory _gameObjectFactory;
        private readonly ITweener _tweener;
        private readonly ILogger _logger;

        public AnimationFactory(
            IGameObjectFactory gameObjectFactory,
            ITweener tweener,
            ILogger logger,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _gameObjectFactory = gameObjectFactory;
            _tweener = tweener;
            _logger = logger;
        }

        public IAnimation Create(IMediaSet mediaSet, string mediaName, ISprite parent = null)
        {
            // The Animation constructor already starts loading its media, so the load is under way
            // before AddToPauseManagerAndSetUpRemoval runs.
            var animation = new Animation(mediaSet, mediaName, parent, new UnityAnimationController(_gameObjectFactory, _tweener, _logger), LayoutManager,
                SpriteDependencies.FlashManager, TweenFactory, StateManager, SpriteDependencies.MediaElementLoaderFactory);
            AddToPauseManagerAndSetUpRemoval(animation);
            return animation;
        }
    }
}
