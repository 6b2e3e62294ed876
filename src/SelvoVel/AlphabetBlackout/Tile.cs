using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.AlphabetBlackout
{
    /// <summary>
    /// One square of the game board: its back graphic, the graphic of the letter it shows, its
    /// place on the board and whether it is locked or blacked out.
    /// </summary>
    public class Tile
    {
        public IGraphic TileNormal { get; set; }
        public IGraphic TileWithTarget { get; set; }
        public int Index { get; set; }
        public bool Locked { get; set; }
        public bool IsBlackedOut { get; set; }
        public string TileText { get; set; }
        public Point OrigLocation { get; set; }
    }
}
