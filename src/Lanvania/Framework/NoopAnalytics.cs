using ValneRex.Framework;

namespace Lanvania.Framework
{
    /// <summary>
    /// Sends no analytics: events, dimensions and timings are dropped.
    /// </summary>
    public class NoopAnalytics : IAnalytics
    {
        public void Event(string category, string action, string label = null, int value = 0, bool interactive = true)
        {
        }

        public void AddDimension(AnalyticsDimension dimension, string text)
        {
        }

        public void Timing(string category, string name, int time, string label = null)
        {
        }
    }
}
