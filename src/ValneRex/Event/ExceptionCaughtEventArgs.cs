/*
 * Event data pairing a caught exception with a descriptive string.
 */
namespace ValneRex.Event
{
    public class ExceptionCaughtEventArgs : System.EventArgs
    {
        public System.Exception Exception;
        public string ExceptionInfo;
    }
}
