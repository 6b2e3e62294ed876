using ValneRex.Manager;

namespace ValneRex.Sprites
{
    /// <summary>
    /// EventArgs class used to get data on a letter press.
    /// </summary>
    public class LetterPressEventArgs : PressEventArgs
    {
        private int _index;
        private string _letter;

        /// <summary>
        /// Index of the letter that was pressed.
        /// </summary>
        public int Index
        {
            // Position of the pressed letter. Letter holds its text.
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Text of the letter.
        /// </summary>
        public string Letter
        {
            get { return _letter; }
            set { _letter = value; }
        }
    }
}
