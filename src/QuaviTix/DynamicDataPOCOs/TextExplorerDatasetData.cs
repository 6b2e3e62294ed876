using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TextExplorer data set: the text book's single values and its sections, one a list entry.
    /// </summary>
    public class TextExplorerDatasetData
    {
        public int Dataset { get; set; }
        public TextExplorerNonlistData TextbookNonlistData { get; set; }
        public List<TextExplorerListData> TextbookListData { get; set; }
    }
}
