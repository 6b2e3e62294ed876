using System;

namespace ValneRex.Components
{
    /// <summary>
    /// Names the character index at which the separator splits the word.
    /// </summary>
    public class SeparatorMoveEventArgs : EventArgs
    {
        public int CharacterSplitIndex;

        public SeparatorMoveEventArgs(int characterSplitIndex)
        {
            CharacterSplitIndex = characterSplitIndex;
        }
    }
}
