using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One VowelExplorer question: its number, the right answer and the wrong ones, its level (1
    /// matches a picture to its word, 2 and 3 a vowel sound to its letter), the target vowel sound,
    /// whether it is the demo and the skill it scores.
    /// </summary>
    public class VowelExplorerQuestionData
    {
        public VowelExplorerQuestionData()
        {
            Distractors = new List<string>();
        }

        public int QuestionNumber { get; set; }
        public string Target { get; set; }
        public List<string> Distractors { get; set; }
        public int QuestionLevel { get; set; }
        public string TargetSound { get; set; }
        public bool IsDemo { get; set; }
        public string SkillName { get; set; }
    }
}
