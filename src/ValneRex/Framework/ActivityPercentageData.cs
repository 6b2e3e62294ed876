/*
 * Holds correct and possible counts as shorts, which range up to 32767, plus the list of question
 * responses.
 */
using System.Collections.Generic;
using QuaviTix;

namespace ValneRex.Framework
{
    /// <summary>
    /// Logging for recording the students percentage correct per question (used to determine mastery).
    /// </summary>
    public class ActivityPercentageData
    {
        private short _numCorrect;
        private short _numPossible;

        private List<ActivityQuestionInfo> _responses;
 
        public short NumCorrect
        {
            get { return _numCorrect; }
            set { _numCorrect = value; }
        }

        public short NumPossible
        {
            get { return _numPossible; }
            set { _numPossible = value; }
        }
        public List<ActivityQuestionInfo> Responses
        {
            get { return _responses; }
            set { _responses = value; }
        }

        public ActivityPercentageData(): base ()
        {
            NumCorrect = 0;
            // NumPossible starts at 1 and NumCorrect at 0, so NumCorrect / NumPossible on a fresh
            // record is 0 / 1 = 0, not a division by zero.
            NumPossible = 1;
            // Starts empty rather than null, so responses can be added directly.
            Responses = new List<ActivityQuestionInfo>();
        }

    }
}
