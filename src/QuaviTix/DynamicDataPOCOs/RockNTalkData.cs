using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A RockNTalk dataset: the conversation video with its still shot, recap and intro replay,
    /// and the phrases of the conversation, in order.
    /// </summary>
    public class RockNTalkData
    {
        public RockNTalkData()
        {
            PhraseDatas = new List<PhraseData>();
        }

        public string Dataset { get; set; }
        public string Recap { get; set; }
        public string Video { get; set; }
        public string StillShot { get; set; }
        public string IntroReplay { get; set; }
        public List<PhraseData> PhraseDatas { get; set; }

        /// <summary>
        /// One phrase: its text and number, and the names of its still shot, audio and videos
        /// (normal and slow).
        /// </summary>
        public class PhraseData
        {
            public string PhraseNum { get; set; }
            public string Phrase { get; set; }
            public string PhraseStillShot { get; set; }
            public string PhraseAudio { get; set; }
            public string LangAudio { get; set; }
            public string PhraseVideo { get; set; }
            public string PhraseVideoSlow { get; set; }
        }
    }
}
