using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SillyAnimals dataset: its number and its questions, in the order they are asked.
    /// </summary>
    public class SillyAnimalsDatasetData
    {
        public int Dataset { get; set; }
        public List<SillyAnimalsQuestion> Questions { get; set; }
    }
}
