using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One page of a book: its number (0 for the cover), its text boxes, hotspots and find-a-word
    /// instructions. A page made in code, such as the cover, starts with no text boxes and no
    /// hotspots.
    /// </summary>
    public class PageData
    {
        public PageData()
        {
            TextBoxes = new List<TextBoxData>();
            HotSpots = new List<HotSpotData>();
        }

        public int PageNumber { get; set; }
        public Color PageNumberColor { get; set; }
        public List<TextBoxData> TextBoxes { get; set; }
        public List<HotSpotData> HotSpots { get; set; }
        public List<FindWordInstructionData> FindWordInstruction { get; set; }
    }
}
