using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One SayWhat phrase set: a still shot, the video with the phrase and the video with it left
    /// out, and the phrase buttons. The first correct phrase is the answer; the three buttons show
    /// it and two distracters.
    /// </summary>
    public class SayWhatPhraseData
    {
        public int PhraseNum { get; set; }
        public string PhraseStillShot { get; set; }
        public string TargetPhraseVideoName { get; set; }
        public string MissingPhraseVideoName { get; set; }
        public List<SayWhatPhrase> CorrectPhrase { get; set; }
        public List<SayWhatPhrase> DistracterPhrases { get; set; }
    }
}
