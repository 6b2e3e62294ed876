/*
 * Creates particle systems, either from a named media item or without one, under an optional
 * parent.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IParticleSystemFactory
    {
    	IParticleSystem Create(string mediaName, ISprite parent = null);
        IParticleSystem Create(ISprite parent = null);
    }
}
