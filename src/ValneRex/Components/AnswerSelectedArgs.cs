using System;

namespace ValneRex.Components
{
    /// <summary>
    /// Names the item that was dropped and the drop location it landed on, both by index.
    /// </summary>
    public class AnswerSelectedArgs : EventArgs
    {
        public int ItemIndex;
        public int DropLocationIndex;

        public AnswerSelectedArgs(int itemIndex, int dropLocationIndex)
        {
            ItemIndex = itemIndex;
            DropLocationIndex = dropLocationIndex;
        }
    }
}
