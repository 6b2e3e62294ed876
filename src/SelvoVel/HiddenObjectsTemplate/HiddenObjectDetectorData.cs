/*
 * Describes the hidden-object detector: its media, detector and mask rectangles, a location offset
 * starting as a fresh Point, and a debug-rectangle switch.
 */
using QuaviTix;

namespace SelvoVel.HiddenObjectsTemplate
{
    public class HiddenObjectDetectorData
    {
        public string MediaName;
        public Rect DetectorArea;
        public Rect MaskArea;
        public Point LocationOffset;
        public bool ShowDebugRect;

        public HiddenObjectDetectorData()
        {
            LocationOffset = new Point();
        }
    }
}
