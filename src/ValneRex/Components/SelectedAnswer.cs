using ValneRex.Components.CommonData;

namespace ValneRex.Components
{
    /// <summary>
    /// One selected answer and its index in the order the answers are shown.
    /// </summary>
    public class SelectedAnswer
    {
        public IAnswer Answer;
        public int Index;

        public SelectedAnswer(IAnswer answer, int index)
        {
            Answer = answer;
            Index = index;
        }
    }
}
