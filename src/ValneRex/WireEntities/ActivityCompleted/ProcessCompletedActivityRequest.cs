/*
 * Request body that pairs a product string with one completed activity's data.
 */
using System;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class ProcessCompletedActivityRequest
    {
        public String Product { get; set; }
        public CompletedActivityData CompletedActivityData { get; set; }
    }
}
