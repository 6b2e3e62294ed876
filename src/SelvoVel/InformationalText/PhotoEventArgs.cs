/*
 * Event arguments that add no data of their own to System.EventArgs.
 */
using System;

namespace SelvoVel.InformationalText
{
    public class PhotoEventArgs : System.EventArgs
    {
    }
}
