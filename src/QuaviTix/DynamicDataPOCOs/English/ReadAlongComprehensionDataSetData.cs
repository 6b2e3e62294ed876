using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// The questions of one ReadAlongComprehension dataset, ready to ask, and the book's title.
    /// </summary>
    public class ReadAlongComprehensionDataSetData
    {
        public ReadAlongComprehensionDataSetData()
        {
            Questions = new List<ReadAlongComprehensionQuestion>();
        }

        public string Title { get; set; }

        public List<ReadAlongComprehensionQuestion> Questions { get; private set; }
    }
}
