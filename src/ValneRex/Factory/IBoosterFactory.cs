/*
 * Builds a booster from a media-set factory, a state manager, a random factory, an audio manager,
 * an IFactory and a media-element loader factory.
 */
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IBoosterFactory
    {
        IBooster Create(

			IMediaSetFactory mediaSetFactory, 
			IStateManager stateManager, 
			IRandomFactory randomFactory,
            Activities.IAudioManager audioManager,
            IFactory factory,
			IMediaElementLoaderFactory mediaElementLoaderFactory

		);
    }
}
