using QuaviTix.Effects;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Something that can be grayed out. GrayableExtensionMethods drives it: the flag is kept here
    /// and the underscored methods do the visual work.
    /// </summary>
    public interface IGrayable
    {
        bool IsGrayed { get; set; }

        IEffect GrayEffect { get; set; }

        void _Gray();

        void _Ungray();
    }
}
