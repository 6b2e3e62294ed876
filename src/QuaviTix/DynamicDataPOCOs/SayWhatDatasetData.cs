using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SayWhat dataset: its number and its phrase sets, in the order they are played.
    /// </summary>
    public class SayWhatDatasetData
    {
        public int DatasetNum { get; set; }
        public List<SayWhatPhraseData> Phrases { get; set; }
    }
}
