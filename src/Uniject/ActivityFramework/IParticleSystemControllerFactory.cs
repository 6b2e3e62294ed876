namespace Uniject.ActivityFramework
{
    public interface IParticleSystemControllerFactory
    {
        /// <summary>
        /// The particle system made from the named media.
        /// </summary>
        IParticleSystemController Create(string mediaName);

        IParticleSystemController Create();
    }
}
