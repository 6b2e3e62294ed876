/*
 * Request body that saves progress for one activity as a sequence of saved-data records.
 */
using ValneRex.WireEntities.ActivityCompleted;
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class SaveActivityProgressRequest
    {
        public string Activity { get; set; }
        public IEnumerable<ActivitySavedData> ActivitySavedDataCollection { get; set; }
    }
}
