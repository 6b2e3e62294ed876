using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    /// <summary>
    /// Used for creating ButtonSprites from waypower graphics
    ///     with names (and possibly, paths)
    /// </summary>
    public interface IButtonFactory
    {
        /// <summary>
        /// When the highlight or depressed names are null, only the normal graphic is given.
        /// </summary>
        IButtonSprite Create(IMediaSet mediaSet, string mediaNameNormal, string mediaNameHighlight = null, string mediaNameDepressed = null, ISprite parent = null);

        /// <summary>
        /// Loads its graphics from resource paths instead of the media set.
        /// </summary>
        IButtonSprite CreateLocal(IMediaSet mediaSet, string mediaNameNormal, string normalResourcePath, string mediaNameDepressed = null, string depressedResourcePath = null, ISprite parent = null);
    }
}
