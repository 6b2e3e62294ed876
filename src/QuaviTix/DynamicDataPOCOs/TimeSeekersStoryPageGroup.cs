using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The story pages shown together on one screen of TimeSeekers' story.
    /// </summary>
    public class TimeSeekersStoryPageGroup
    {
        public List<TimeSeekersStoryPage> StoryPages { get; set; }
    }
}
