using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One VocabDash question of the "TheList" data: the question, its answer words (the right
    /// one first), the skill it scores and its dataset (as text).
    /// </summary>
    public class VocabDashQuestion
    {
        public List<string> WordList { get; set; }
        public string Question { get; set; }
        public string Dataset { get; set; }
        public string Skill { get; set; }
    }
}
