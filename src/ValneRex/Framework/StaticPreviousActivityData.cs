/*
 * Gives every instance the same view of previous-activity data. Each property forwards to one
 * static PreviousActivityData, which is created on first use. A value set through one instance is
 * seen through all others. ClearData empties that shared store for everyone.
 */
using System.Collections.Generic;
using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;
using ValneRex.WireEntities.UnitBasedSequencer;

namespace ValneRex.Framework
{
    public class StaticPreviousActivityData : IPreviousActivityData
    {
        /// <summary>
        /// Static, so it is shared across all instances. Once created, it is never replaced.
        /// </summary>
        private static IPreviousActivityData _previousActivityData;

        private IPreviousActivityData Instance
        {
            get
            {
                // The store is created by the first property read or write, or by ClearData, so no
                // setup call is needed.
                if (_previousActivityData == null)
                {
                    _previousActivityData = new PreviousActivityData();
                }
                return _previousActivityData;
            }
        }

        public RecordingInfo[] PreviousRecordings
        {
            get { return Instance.PreviousRecordings; }
            set { Instance.PreviousRecordings = value; }
        }

        public TestSection PlacementTestSection
        {
            get { return Instance.PlacementTestSection; }
            set { Instance.PlacementTestSection = value; }
        }

        public TestSectionInstance TestResults
        {
            get { return Instance.TestResults; }
            set { Instance.TestResults = value; }
        }

        public IEnumerable<Skill> ExpectedSkills
        {
            get { return Instance.ExpectedSkills; }
            set { Instance.ExpectedSkills = value; }
        }

        public IEnumerable<MenuElement> MenuElements
        {
            get { return Instance.MenuElements; }
            set { Instance.MenuElements = value; }
        }

        public string StudentLessonChoice
        {
            get { return Instance.StudentLessonChoice; }
            set { Instance.StudentLessonChoice = value; }
        }

        /// <summary>
        /// Clears the shared store for every instance. StudentLessonChoice survives, because the
        /// underlying ClearData leaves it set.
        /// </summary>
        public void ClearData()
        {
            Instance.ClearData();
        }
    }
}
