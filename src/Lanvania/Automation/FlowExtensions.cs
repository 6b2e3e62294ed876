using System.Collections.Generic;

namespace Lanvania.Automation
{
    public static class FlowExtensions
    {
        /// <summary>
        /// Adds a "state.interaction" entry to a test's expected flow, not yet reached.
        /// </summary>
        public static void Add(this Dictionary<string, bool> flow, string entry)
        {
            flow.Add(entry, false);
        }
    }
}
