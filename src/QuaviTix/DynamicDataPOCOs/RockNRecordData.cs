using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A RockNRecord dataset: the phrases the learner hears, watches and records, in order.
    /// </summary>
    public class RockNRecordData
    {
        public RockNRecordData()
        {
            PhraseDatas = new List<PhraseData>();
        }

        public string Dataset { get; set; }
        public List<PhraseData> PhraseDatas { get; set; }

        /// <summary>
        /// One phrase: its text and number, and the names of its audio, still shot and videos
        /// (normal and slow).
        /// </summary>
        public class PhraseData
        {
            public string PhraseNum { get; set; }
            public string Phrase { get; set; }
            public string PhraseAudio { get; set; }
            public string LangAudio { get; set; }
            public string PhraseStillShot { get; set; }
            public string PhraseAudioFromVideo { get; set; }
            public string PhraseVideo { get; set; }
            public string PhraseVideoSlow { get; set; }
        }
    }
}
