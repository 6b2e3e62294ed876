/*
 * Settings WordBox reads in its constructor: rectangle, highlight and audio media names, and the
 * word.
 */
using QuaviTix;

namespace SelvoVel.SillyAnimals
{
    public class WordBoxData
    {
        public Rect BoxRect { get; set; }
        public string WordBoxHighlightName { get; set; }
        public string WordText { get; set; }
        public string WordAudioName { get; set; }
    }
}
