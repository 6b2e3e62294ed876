using SelvoVel.Media;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// The helpers that the sprites of every factory share: blinking, flashing and the loaders of
    /// their media.
    /// </summary>
    public class SpriteDependencies
    {
        public SpriteDependencies(BlinkManager blinkManager, FlashManager flashManager, MediaElementLoaderFactory mediaElementLoaderFactory)
        {
            BlinkManager = blinkManager;
            FlashManager = flashManager;
            MediaElementLoaderFactory = mediaElementLoaderFactory;
        }

        public BlinkManager BlinkManager { get; private set; }

        public FlashManager FlashManager { get; private set; }

        public MediaElementLoaderFactory MediaElementLoaderFactory { get; private set; }
    }
}
