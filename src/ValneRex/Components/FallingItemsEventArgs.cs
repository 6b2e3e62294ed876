using System;

namespace ValneRex.Components
{
    /// <summary>
    /// Names the falling word that was clicked.
    /// </summary>
    public class FallingItemsEventArgs : EventArgs
    {
        public string WordClicked;

        public FallingItemsEventArgs(string wordClicked)
        {
            WordClicked = wordClicked;
        }
    }
}
