using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A component placed on screen as a whole.
    /// </summary>
    public interface IVisibleComponent
    {
        Point Location { get; set; }

        bool Visible { get; set; }

        int ZIndex { get; set; }
    }
}
