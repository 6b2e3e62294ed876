using QuaviTix.Effects;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Something that can be highlighted and flashed. HighlightableHelperMethods drives it: the
    /// flags are kept here and the underscored methods do the visual work.
    /// </summary>
    public interface IHighlightable
    {
        bool IsHighlighted { get; set; }

        bool IsFlashing { get; set; }

        IEffect HighlightEffect { get; set; }

        void _Highlight();

        void _Unhighlight();

        void AddToFlashManager();

        void RemoveFromFlashManager();
    }
}
