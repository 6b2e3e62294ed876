using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One My Kind of Art story: its glossary words and its text blocks, one per text position of
    /// its pages in page order. Both lists start empty.
    /// </summary>
    public class MyKindOfArtStoryData
    {
        public int StoryNumber { get; set; }

        public List<MyKindOfArtGlossaryData> GlossaryWords { get; set; }

        public List<string> StoryText { get; set; }

        public MyKindOfArtStoryData()
        {
            GlossaryWords = new List<MyKindOfArtGlossaryData>();
            StoryText = new List<string>();
        }
    }
}
