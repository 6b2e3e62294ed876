/*
 * Carries a removed word and its start index as event data, both set by the constructor.
 */
using System;

namespace ValneRex.Components
{
    public class WordRemovedEventArgs : EventArgs
    {
        public string Word;
        public int StartIndex;
        public WordRemovedEventArgs(string word, int startIndex)
        {
            Word = word;
            StartIndex = startIndex;
        }
    }
}
