/*
 * Data for one test option: an id, a click count, a selection flag and a latency value.
 */
namespace ValneRex.WireEntities.ActivityCompleted
{
    public class TestOptionInstance
    {
        public string TestOptionId { get; set; }
        public int ClickCount { get; set; }
        public bool IsSelected { get; set; }
        public int ResponseLatency { get; set; }
    }
}
