namespace ValneRex.Sprites
{
    /// <summary>
    /// A particle emitter.
    /// </summary>
    public interface IParticleSystem : ISprite
    {
        void Play();

        void Stop();
    }
}
