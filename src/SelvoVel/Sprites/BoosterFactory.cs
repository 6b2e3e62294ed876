/*
 * Creates a Booster by passing every argument straight to its constructor; the factory keeps no
 * state, so one instance can serve any number of calls.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    public class BoosterFactory : IBoosterFactory
    {
        public IBooster Create(IMediaSetFactory mediaSetFactory, IStateManager stateManager, IRandomFactory randomFactory, IAudioManager audioManager, IFactory factory,
            IMediaElementLoaderFactory mediaElementLoaderFactory)
        {
            return new Booster(mediaSetFactory, stateManager, randomFactory, audioManager, factory, mediaElementLoaderFactory);
        }
    }
}
