/*
 * Request that stores metadata for recordings made in one product, activity and data set.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class StoreRecordingsMetaDataRequest
    {
        public string Product { get; set; }
        public string Activity { get; set; }
        public int DataSetNum { get; set; }
        public IEnumerable<RecordingMetaData> RecordingDatas { get; set; }
    }
}
