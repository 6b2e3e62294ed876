/*
 * Shared constants for page size, page corner positions and text color.
 */
using QuaviTix;

namespace SelvoVel.InformationalText
{
    public static class PageDefaults
    {
        public const double DEFAULT_PAGE_WIDTH = 355;
        public const double DEFAULT_PAGE_HEIGHT = 547;
        public static readonly Point DEFAULT_LEFT_PAGE_UL = new Point(35, 13);
        /// <summary>
        /// Sits 375 right of the left page: its 355 width plus a 20 gap.
        /// </summary>
        public static readonly Point DEFAULT_RIGHT_PAGE_UL = new Point(410, 13);
        public static readonly Color TEXT_COLOR = new Color(255, 145, 0, 255);
    }
}
