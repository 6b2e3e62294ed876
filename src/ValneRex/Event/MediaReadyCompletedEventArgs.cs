using ValneRex.Media;

namespace ValneRex.Event
{
    /// <summary>
    /// Event called when the media is done being pre loaded.
    /// </summary>
    public class MediaReadyCompletedEventArgs : System.EventArgs
    {
        private MediaElement _mediaElement;

        /// <summary>
        /// Graphics, animations, or audio that has been pre-loaded.
        /// </summary>
        public MediaElement MediaElement
        {
            get { return _mediaElement; }
            set { _mediaElement = value; }
        }
    }
}
