/*
 * One taken test section, identified by a string id and holding its question instances.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class TestSectionInstance
    {
        public string TestSectionInstanceId { get; set; }
        public ICollection<TestQuestionInstance> TestQuestionInstances { get; set; }
    }
}
