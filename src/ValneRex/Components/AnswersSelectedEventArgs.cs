using System;
using System.Collections.Generic;

namespace ValneRex.Components
{
    /// <summary>
    /// The answers selected when the answer was submitted.
    /// </summary>
    public class AnswersSelectedEventArgs : EventArgs
    {
        public IList<SelectedAnswer> SelectedAnswers;

        public AnswersSelectedEventArgs(IList<SelectedAnswer> selectedAnswers)
        {
            SelectedAnswers = selectedAnswers;
        }
    }
}
