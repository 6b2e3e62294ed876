/*
 * Response that lists the identifiers assigned to stored recordings.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class StoreRecordingsMetaDataResponse
    {
        public IEnumerable<string> RecordingIds { get; set; }
    }
}
