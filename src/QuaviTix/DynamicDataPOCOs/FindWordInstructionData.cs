using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A find-a-word task on a book page: the word to find, the words offered beside it, and a
    /// clue.
    /// </summary>
    public class FindWordInstructionData
    {
        public WordOnPage Target { get; set; }
        public List<WordOnPage> Distractors { get; set; }
        public WordOnPage Clue { get; set; }

        /// <summary>
        /// True when the clue is a part of the word rather than a word of its own.
        /// </summary>
        public bool ClueIsWordPart { get; set; }
    }
}
