using QuaviTix;

namespace SelvoVel.AffixAction
{
    /// <summary>
    /// Where the move icons sit: in the pop-up box, on the belt and in the new-word box, each
    /// relative to its parent sprite.
    /// </summary>
    public class AffixActionPoints
    {
        public Point PopupBoxHiddenPoint { get; set; }
        public Point PopupBoxInitialPoint { get; set; }
        public Point[] ActionIconPoints { get; set; }
        public Point[] DisplayActionIconPoints { get; set; }
        public Point[] MiniActionIconPoints { get; set; }
    }
}
