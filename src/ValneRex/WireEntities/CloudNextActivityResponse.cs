/*
 * Cloud reply for the next activity, bundling the selected content, diagnostic data, a test
 * section and recording metadata.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class CloudNextActivityResponse
    {
        public SelectedContent SelectedContent { get; set; }

        public DiagnosticData DiagnosticData { get; set; }

        public TestSection TestSection { get; set; }

        public List<RecordingMetaData> RecordingDatas { get; set; }
    }
}
