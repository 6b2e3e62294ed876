/*
 * Creates particle systems, each with a fresh controller from the controller factory, and passes
 * on the layout manager, tween factory and state manager it keeps through its sprite factory base.
 */
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    public class ParticleSystemFactory : SpriteFactoryBase, IParticleSystemFactory
    {
        private readonly IParticleSystemControllerFactory _particleSystemControllerFactory;

        public ParticleSystemFactory(
            IParticleSystemControllerFactory particleSystemControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _particleSystemControllerFactory = particleSystemControllerFactory;
        }

        /// <summary>
        /// The particle system made from the named media.
        /// </summary>
        public IParticleSystem Create(string mediaName, ISprite parent = null)
        {
            // The same media name goes both to the controller factory and to the particle system,
            // so the controller and the sprite are built for the same media.
            return new ParticleSystem(mediaName, parent, _particleSystemControllerFactory.Create(mediaName), LayoutManager, TweenFactory, StateManager);
        }

        public IParticleSystem Create(ISprite parent = null)
        {
            // Without a media name the controller comes from the controller factory's
            // parameterless Create.
            return new ParticleSystem(parent, _particleSystemControllerFactory.Create(), LayoutManager, TweenFactory, StateManager);
        }
    }
}
