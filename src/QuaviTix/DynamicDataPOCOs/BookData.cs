using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A book as its data file describes it: its numbers, the title page layout, the words it
    /// treats specially, its glossary and its pages.
    /// </summary>
    public class BookData
    {
        public string BookName { get; set; }
        public int BookNumber { get; set; }
        public int LessonNumber { get; set; }

        /// <summary>
        /// The pages where the middle and the end part of the book begin.
        /// </summary>
        public int MidStartPage { get; set; }
        public int EndStartPage { get; set; }

        public bool IsReadable { get; set; }

        /// <summary>
        /// Phrases of the story that an activity shows and reads after the book.
        /// </summary>
        public List<string> Phrases { get; set; }

        public List<string> StretchWords { get; set; }
        public List<string> SightWords { get; set; }

        public Point TitleLoc { get; set; }
        public Point AuthorLoc { get; set; }
        public Point IllustratorLoc { get; set; }
        public List<string> AuthorAudioFiles { get; set; }
        public List<string> IllustratorAudioFiles { get; set; }

        public List<IndividualWordCase> IndividualWordCases { get; set; }
        public List<GlossaryEntryData> Glossary { get; set; }

        /// <summary>
        /// The pages in order; page n is at index n - 1.
        /// </summary>
        public List<PageData> Pages { get; set; }
    }
}
