using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocrabIsland word: the word, its definition and the wrong definitions offered with it,
    /// its other forms, its part of speech, a sentence with the word as it is clicked there, how it
    /// is illustrated (icon, video or animation), its two skills (glossary, then self-report) and
    /// the dataset's name.
    /// </summary>
    public class VocrabIslandWordInfo
    {
        public VocrabIslandWordInfo()
        {
            SkillNames = new List<string>();
            Distractors = new List<string>();
            AltWordForms = new List<string>();
        }

        public List<string> SkillNames { get; set; }
        public string TargetWord { get; set; }
        public string CorrectDefinition { get; set; }
        public List<string> Distractors { get; set; }
        public List<string> AltWordForms { get; set; }
        public string PartOfSpeech { get; set; }
        public string Sentence { get; set; }
        public string WordInSentence { get; set; }
        public string IllustrationType { get; set; }
        public string DatasetName { get; set; }
    }
}
