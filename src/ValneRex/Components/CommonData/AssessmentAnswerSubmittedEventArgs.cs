using System;
using System.Collections.Generic;

namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// The outcome of a submitted answer: the skills and items answered right and wrong.
    /// </summary>
    public class AssessmentAnswerSubmittedEventArgs : EventArgs
    {
        public List<string> CorrectSkills { get; set; }
        public List<string> IncorrectSkills { get; set; }
        public IEnumerable<IAssessmentItem> CorrectItems { get; set; }
        public IEnumerable<IAssessmentItem> IncorrectItems { get; set; }
        /// <summary>
        /// Wrong submissions made before this one.
        /// </summary>
        public int IncorrectAttempts { get; set; }
        /// <summary>
        /// True when the component should finish after this answer.
        /// </summary>
        public bool FinishComponent { get; set; }
    }
}
