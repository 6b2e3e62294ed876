using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Plays the particle systems of a game object: one copied from the prefab of a media name, or
    /// a new one with a particle system added. Particles take no room, so the size is 0.
    /// </summary>
    public class UnityParticleSystemController : UnitySpriteController, IParticleSystemController
    {
        public UnityParticleSystemController(string mediaName, ITweener tween, ILogger logger, IResourceLoader resourceLoader)
            : base(resourceLoader.Instantiate(mediaName), tween, logger)
        {
        }

        public UnityParticleSystemController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IResourceLoader resourceLoader)
            : base(gameObjectFactory.Create(), tween, logger)
        {
            ((GameObject)GameObject.GameObjectImpl).AddComponent<ParticleSystem>();
        }

        public override float ActualWidth
        {
            get { return 0; }
        }

        public override float ActualHeight
        {
            get { return 0; }
        }

        public void Play()
        {
            foreach (var particleSystem in ParticleSystems)
            {
                particleSystem.Play();
            }
        }

        public void Stop()
        {
            foreach (var particleSystem in ParticleSystems)
            {
                particleSystem.Stop();
            }
        }

        private ParticleSystem[] ParticleSystems
        {
            get { return ((GameObject)GameObject.GameObjectImpl).GetComponentsInChildren<ParticleSystem>(); }
        }
    }
}
