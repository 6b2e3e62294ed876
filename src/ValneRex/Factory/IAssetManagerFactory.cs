/*
 * Creates audio managers and typed sprite asset managers, each bound to one media set.
 */
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IAssetManagerFactory
    {
        IAudioAssetManager CreateAudioManager(IMediaSet mediaSet);
        ISpriteAssetManager<T> CreateSpriteManager<T>(IMediaSet mediaSet) where T : class, ISprite;
    }
}
