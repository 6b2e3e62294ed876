using System;
using ValneRex.Framework;

namespace ValneRex.Components
{
    /// <summary>
    /// Names the answer that was selected and its index among the answers.
    /// </summary>
    public class AnswerSelectedEventArgs : EventArgs
    {
        public Answer AnswerSelected;
        public int Index;

        public AnswerSelectedEventArgs(Answer answerSelected, int index)
        {
            AnswerSelected = answerSelected;
            Index = index;
        }
    }
}
