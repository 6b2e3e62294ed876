using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TimeSeekers data set: the story, read a group of pages at a time (each group's text
    /// width, font size and place on the screen at its index in Widths, FontSizes and
    /// TextLocations), the texts on Leo's two signs and the words that fly out as the learner is
    /// shown what to notice (none: null).
    /// </summary>
    public class TimeSeekersDatasetData
    {
        public int Dataset { get; set; }
        public string LeoSignString1 { get; set; }
        public string LeoSignString2 { get; set; }
        public List<TimeSeekersStoryPageGroup> StoryPageGroups { get; set; }
        public List<double[]> Widths { get; set; }
        public List<double[]> FontSizes { get; set; }
        public List<Point[]> TextLocations { get; set; }
        public List<TimeSeekersTextToAnimate> TextsToAnimate1 { get; set; }
        public List<TimeSeekersTextToAnimate> TextsToAnimate2 { get; set; }
    }
}
