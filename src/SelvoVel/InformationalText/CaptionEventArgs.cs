/*
 * Event arguments that carry one settable IAudio value, CaptionAudio, to handlers.
 */
using ValneRex.Sprites;

namespace SelvoVel.InformationalText
{
    public class CaptionEventArgs : System.EventArgs
    {
        public IAudio CaptionAudio { get; set; }
    }
}
