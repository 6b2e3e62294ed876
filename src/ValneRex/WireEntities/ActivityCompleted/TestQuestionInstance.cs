/*
 * One question taken within a test section, with its start and completion times and the option
 * instances recorded for it.
 */
using System;
using System.Collections.Generic;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class TestQuestionInstance
    {
        public string TestQuestionId { get; set; }
        public DateTime TimeStarted { get; set; }
        public DateTime TimeCompleted { get; set; }

        public ICollection<TestOptionInstance> TestOptionInstances { get; set; }
    }
}
