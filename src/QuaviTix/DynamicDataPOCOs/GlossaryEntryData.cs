using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One glossary word of a book: the text of its card and the base name of its media.
    /// </summary>
    public class GlossaryEntryData
    {
        public string Word { get; set; }

        /// <summary>
        /// The word as its card shows it.
        /// </summary>
        public string Display { get; set; }
        public WordType PartOfSpeech { get; set; }
        public string Definition { get; set; }
        public ExtraWordInfo ExtraWordInfo { get; set; }

        /// <summary>
        /// True when the card shows an icon.
        /// </summary>
        public bool Icon { get; set; }

        /// <summary>
        /// The base name of the entry's media, such as its icon and its word and definition audio.
        /// </summary>
        public string FileName { get; set; }
        public string AudioIntroFileName { get; set; }
        public string WordInTextFileName { get; set; }

        /// <summary>
        /// The pages the word is a glossary word on; null or empty means every page.
        /// </summary>
        public List<int> Pages { get; set; }
    }
}
