/*
 * Event data for a press of the lets-go button, carrying the press details and an optional skip
 * type.
 */
using System;
using ValneRex.Enum;
using ValneRex.Manager;

namespace ValneRex.UI
{
    public class LetsGoButtonPressedEventArgs : EventArgs
    {
        public PressEventArgs PressEventArgs { get; set; }
        public SkipType? SkippedType { get; set; }

        public LetsGoButtonPressedEventArgs(PressEventArgs pressEventArgs, SkipType? skippedType = null)
        {
            PressEventArgs = pressEventArgs;
            // Stays null when the caller passes no skip type.
            SkippedType = skippedType;
        }
   }
}
