using QuaviTix;
using QuaviTix.Effects;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A number drawn with one digit graphic per place.
    /// </summary>
    public interface IGraphicalCounter : IHighlightable, IDownloadable
    {
        int Number { get; set; }

        Point Location { get; set; }

        bool Visible { get; set; }

        int ZIndex { get; set; }

        void Resize(double scaleFactor);

        void SetParent(ISprite parent);

        /// <summary>
        /// Sets the highlight effect of every digit.
        /// </summary>
        void SetHighlightEffect(IEffect effect);

        void FlashHighlight();

        void FlashHighlightStop();
    }
}
