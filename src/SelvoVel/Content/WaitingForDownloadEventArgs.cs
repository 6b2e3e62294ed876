/*
 * Event data reporting whether something is waiting on a download and for how long.
 */
using System;

namespace SelvoVel.Content
{
    public class WaitingForDownloadEventArgs : EventArgs
    {
        public WaitingForDownloadEventArgs()
        {
        }

        public bool Waiting { get; set; }
        public int TimeToWait { get; set; }
    }
}
