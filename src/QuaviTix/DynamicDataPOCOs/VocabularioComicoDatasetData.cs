using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocabularioComico dataset: the comic (its name is the stem of its flashcards' names),
    /// the narrator whose voice reads the instructions, and the comic's panels in reading order.
    /// </summary>
    public class VocabularioComicoDatasetData
    {
        public int DatasetNum { get; set; }
        public string NarratorGender { get; set; }
        public string ComicGraphic { get; set; }
        public List<VocabularioComicoPanelData> Panels { get; set; }
    }
}
