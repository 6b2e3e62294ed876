/*
 * Plain mutable holder pairing an affix string with a Point location.
 */
using QuaviTix;

namespace SelvoVel.AffixAction
{
    public class AffixSample
    {
        public string Affix { get; set; }
        public Point Location { get; set; }
    }
}
