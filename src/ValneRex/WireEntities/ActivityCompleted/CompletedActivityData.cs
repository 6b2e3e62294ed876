/*
 * Wire record for one finished activity: its name, data set number, time taken, scores, saved
 * data, test section, menu choice, lesson choice, sequence and client version strings.
 */
using System;
using System.Collections.Generic;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class CompletedActivityData
    {
        public string Activity { get; set; }
        public int DataSetNum { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        /// <summary>
        /// Per-skill results; each Score may also hold its individual question responses.
        /// </summary>
        public IEnumerable<Score> Scores { get; set; }
		public IEnumerable<ActivitySavedData> ActivitySavedDataCollection { get; set; }
        public TestSectionInstance TestSectionInstance { get; set; }
        public ActivityMenuChoice ActivityMenuChoice { get; set; }
        public string StudentLessonChoice { get; set; }
        public string SequenceIdentifier { get; set; }
        public string ClientVersion { get; set; }
    }
}
