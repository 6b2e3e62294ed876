using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A sentence of TimeSeekers' story: its text, illustration and audio, and for the
    /// fill-in-the-blank part the sentence with "____" for its CorrectWord ("n/a": no blank), the
    /// audio of that word on its button and the words to highlight when noticing.
    /// </summary>
    public class TimeSeekersStoryPage
    {
        public string Illustration { get; set; }
        public string Text { get; set; }
        public string SentenceAudio { get; set; }
        public string TextWithBlank { get; set; }
        public string CorrectWord { get; set; }
        public string WordListAudio { get; set; }
        public List<string> WordsToHighlight { get; set; }
    }
}
