using System;

namespace ValneRex.Sprites
{
    /// <summary>
    /// EventArs class to hold the volume of a user microphone input.
    /// </summary>
    public class MicrophoneInputChangedEventArgs : EventArgs
    {
        private int _value;
        /// <summary>
        /// Volume of the microphone.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
