using ValneRex.Manager;

namespace ValneRex.Components
{
    /// <summary>
    /// EventArgs to store information about a multiple choice answer.
    /// </summary>
    public class ChoicePressEventArgs : PressEventArgs
    {
        private string _choicePressed;
        private int _choiceIndex;
        private bool _choiceSelected;
        private int _choiceOccurrence;
        
        /// <summary>
        /// Text of the chice.
        /// </summary>
        public string ChoicePressed
        {
            get { return _choicePressed; }
            set { _choicePressed = value; }
        }

        /// <summary>
        /// Index of the choice in the multiple choice object.
        /// </summary>
        public int ChoiceIndex
        {
            get { return _choiceIndex; }
            set { _choiceIndex = value; }
        }

        /// <summary>
        /// Is the choice currently selected?
        /// </summary>
        public bool ChoiceSelected
        {
            get { return _choiceSelected; }
            set { _choiceSelected = value; }
        }

        /// <summary>
        /// How many times has this choice been played in the current activity?
        /// </summary>
        public int ChoiceOccurrence
        {
            // Counts how often this choice was played within the current activity. This is not the
            // choice's position; that is ChoiceIndex.
            get { return _choiceOccurrence; }
            set { _choiceOccurrence = value; }
        }
    }
}
