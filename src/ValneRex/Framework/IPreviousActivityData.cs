/*
 * Holds settable data from earlier activities: prior recordings, a placement test section and its
 * results, expected skills, menu elements and the student's lesson choice, plus a ClearData
 * method.
 */
using System.Collections.Generic;

using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;

namespace ValneRex.Framework
{
    public interface IPreviousActivityData
    {
        /// <summary>
        /// An array, so a caller can replace the set of recordings but not grow it in place.
        /// </summary>
        RecordingInfo[] PreviousRecordings { get; set; }

        TestSection PlacementTestSection { get; set; }

        TestSectionInstance TestResults { get; set; }

        IEnumerable<Skill> ExpectedSkills { get; set; }

        IEnumerable<WireEntities.UnitBasedSequencer.MenuElement> MenuElements { get; set; }

        string StudentLessonChoice { get; set; }

        void ClearData();
    }
}
