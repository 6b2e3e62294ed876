/*
 * Holds data from a previous activity as plain settable properties; ClearData is its only
 * behavior.
 */
using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;
using ValneRex.WireEntities.UnitBasedSequencer;
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public class NoopPreviousActivityData : IPreviousActivityData
    {
        public RecordingInfo[] PreviousRecordings { get; set; }
        public TestSection PlacementTestSection { get; set; }
        public TestSectionInstance TestResults { get; set; }
        public IEnumerable<Skill> ExpectedSkills { get; set; }
        public IEnumerable<MenuElement> MenuElements { get; set; }
        public string StudentLessonChoice { get; set; }
        public string SequenceIdentifier { get; set; }

        /// <summary>
        /// Sets all seven properties to null, so after the call the object looks as if nothing had
        /// been stored.
        /// </summary>
        public void ClearData()
        {
            this.PreviousRecordings = null;
            this.PlacementTestSection = null;
            this.TestResults = null;
            this.ExpectedSkills = null;
            this.MenuElements = null;
            this.SequenceIdentifier = null;
            this.StudentLessonChoice = null;
        }
    }
}
