using System;

namespace SelvoVel.GoForTheGold
{
    /// <summary>
    /// Which part of a word button was pressed: the word or its video's play button.
    /// </summary>
    public class GFGVideoButtonArgs : EventArgs
    {
        public GFGVideoButtonArgs(FireEvent fireEvent)
        {
            FireEvent = fireEvent;
        }

        public FireEvent FireEvent { get; private set; }
    }
}
