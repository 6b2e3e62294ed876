using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One BouncyBlends question: the skill, the target word, its distractors and the timing.
    /// </summary>
    public class BouncyBlendsQuestionData
    {
        public BouncyBlendsQuestionData()
        {
            Distractors = new List<string>();
            TimeData = new BouncyBlendsTimeData();
        }

        public string Skill { get; set; }
        public string TargetWord { get; set; }
        public List<string> Distractors { get; set; }
        public BouncyBlendsTimeData TimeData { get; set; }
    }
}
