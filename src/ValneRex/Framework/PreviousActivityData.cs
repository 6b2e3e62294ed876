/*
 * Plain mutable holder for data carried over from a previous activity: recordings, test section
 * and results, expected skills, menu elements and identifiers. ClearData resets most of it in one
 * call.
 */
using System.Collections.Generic;
using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;
using ValneRex.WireEntities.UnitBasedSequencer;

namespace ValneRex.Framework
{
    public class PreviousActivityData : IPreviousActivityData
    {
        public RecordingInfo[] PreviousRecordings { get; set; }
        public TestSection PlacementTestSection { get; set; }
        public TestSectionInstance TestResults { get; set; }
        public IEnumerable<Skill> ExpectedSkills { get; set; }
        public IEnumerable<MenuElement> MenuElements { get; set; }
        public string SequenceIdentifier { get; set; }
        public string StudentLessonChoice { get; set; }

        /// <summary>
        /// Nulls every property except StudentLessonChoice, which keeps its value across a clear.
        /// </summary>
        public void ClearData()
        {
            PreviousRecordings = null;
            PlacementTestSection = null;
            TestResults = null;
            ExpectedSkills = null;
            MenuElements = null;
            SequenceIdentifier = null;
        }
    }
}
