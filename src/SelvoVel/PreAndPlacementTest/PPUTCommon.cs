/*
 * Holds the colors, Z layers, banner padding and timeout interval shared as constants by the pre-
 * and placement test screens.
 */
using QuaviTix;

namespace SelvoVel.PreAndPlacementTest
{
	public static class PPUTCommon
{
    public static readonly Color COLOR_LETTER = Colors.White;
    public static readonly Color COLOR_BG = Colors.White;
    public static readonly Color COLOR_BANNER = Colors.Purple;
    public static readonly Color COLOR_BANNER_HI = Colors.MediumPurple;

    /// <summary>
    /// Z values rise from background to banner to letter.
    /// </summary>
    public const int Z_BG = 1;
    public const int Z_BANNER = 2;
    public const int Z_LETTER = 3;

    public const int BANNER_PADDING = 20;

    public const int TIMEOUT_INTERVAL = 15000;
}
}
