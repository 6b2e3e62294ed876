/*
 * Plain mutable record of one mission: its state, zone, theme art, reading graphics and item
 * texts, plus an optional placement of the item within a graphic. It has no behaviour of its own.
 */
namespace SelvoVel.DeLoreanLessonSelection
{
    using System.Collections.Generic;
    using QuaviTix;

    public class MissionData
    {
        public string Identifier { get; set; }

        public MissionState State { get; set; }

        public string Zone { get; set; }

        public string ThemeIcon { get; set; }

        public string ThemeIconGilded { get; set; }

        public string ThemeTitle { get; set; }

        public List<string> ReadingGraphics { get; set; }

        public string MissionItemName { get; set; }

        public string MissionItemBrief { get; set; }

        public string MissionItemDebrief { get; set; }

        /// <summary>
        /// May be null when no item region is set; paired with SizeOfItemInGraphic below.
        /// </summary>
        public Point? TopLeftCornerOfItemInGraphic { get; set; }

        public Dimension? SizeOfItemInGraphic { get; set; }
    }
}
