using ValneRex.Primitives;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// An engine particle system.
    /// </summary>
    public interface IParticleSystemController : ISpriteController
    {
        void Play();

        void Stop();
    }
}
