using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One My Kind of Art dataset: the titles and texts of its two stories and the details sorted
    /// into the Venn diagram. StoryDetails starts empty.
    /// </summary>
    public class MyKindOfArtDatasetData
    {
        public int DatasetNumber { get; set; }

        public List<MyKindOfArtTitleData> Titles { get; set; }

        public List<MyKindOfArtStoryData> Stories { get; set; }

        public List<MyKindOfArtStoryDetailData> StoryDetails { get; set; }

        public MyKindOfArtDatasetData()
        {
            StoryDetails = new List<MyKindOfArtStoryDetailData>();
        }
    }
}
