using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SyllableStory dataset: its number and one entry a pass through the book scene.
    /// </summary>
    public class SyllableStoryData
    {
        public SyllableStoryData()
        {
            Entries = new List<Entry>();
        }

        public int Dataset { get; set; }
        public List<Entry> Entries { get; set; }

        /// <summary>
        /// One pass: the sentence added to the story, its target word and the word's two
        /// syllables.
        /// </summary>
        public class Entry
        {
            public string TargetSentence { get; set; }
            public string TargetWord { get; set; }
            public string FirstSyllable { get; set; }
            public string SecondSyllable { get; set; }
        }
    }
}
