/*
 * Holds a mastery flag and the list of question responses behind it.
 */
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public class ActivityMasteryData
    {
        private bool _mastered;
        private List<ActivityQuestionInfo> _responses;

        public bool Mastered
        {
            get { return _mastered; }
            set { _mastered = value; }
        }
        public List<ActivityQuestionInfo> Responses
        {
            get { return _responses; }
            set { _responses = value; }
        }

        public ActivityMasteryData():base()
        {
            // A new record starts as mastered until something sets Mastered to false.
            Mastered = true;
            // Responses starts empty rather than null, so callers can add to it at once, though
            // the setter still accepts null.
            Responses = new List<ActivityQuestionInfo>();
        }
    }
}
