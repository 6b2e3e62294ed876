using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A StoryCircles dataset: the buttons to sort into the Venn diagram and the review tray's
    /// texts for the two stories.
    /// </summary>
    public class StoryCirclesDatasetData
    {
        public StoryCirclesDatasetData()
        {
            Buttons = new List<StoryCirclesButtonData>();
        }

        public int DatasetNumber { get; set; }
        public List<StoryCirclesButtonData> Buttons { get; set; }
        public StoryCirclesTrayData StoryCirclesTrayData { get; set; }
    }
}
