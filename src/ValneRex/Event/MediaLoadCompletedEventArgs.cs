using ValneRex.Media;

namespace ValneRex.Event
{
    /// <summary>
    /// Event called when media has been fully loaded.
    /// </summary>
    public class MediaLoadCompletedEventArgs : System.EventArgs
    {
        private MediaElement _mediaElement;

        /// <summary>
        /// Graphics, animations, or audio that has been finished loading.
        /// </summary>
        public MediaElement MediaElement
        {
            get { return _mediaElement; }
            set { _mediaElement = value; }
        }
    }
}
