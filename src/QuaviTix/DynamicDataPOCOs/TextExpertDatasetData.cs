using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TextExpert data set: the text book's single values and its sections, one a list entry.
    /// </summary>
    public class TextExpertDatasetData
    {
        public int Dataset { get; set; }
        public TextExpertNonlistData TextbookNonlistData { get; set; }
        public List<TextExpertListData> TextbookListData { get; set; }
    }
}
