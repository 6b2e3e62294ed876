using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One cloze passage: its title, its text with a "#n" marker at each blank, and one item per
    /// blank, in the markers' order.
    /// </summary>
    public class ClozePassageDatasetData
    {
        public string Title { get; set; }
        public string Passage { get; set; }
        public List<ClozePassageOptionsData> ItemInfo { get; set; }
    }
}
