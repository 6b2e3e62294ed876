namespace Lanvania.Business.Model
{
    /// <summary>
    /// Whether a skill was mastered, with the responses that decided it.
    /// </summary>
    public class MasteryData
    {
        public string SkillName { get; set; }

        public bool Mastered { get; set; }

        /// <summary>
        /// Null when no responses were recorded.
        /// </summary>
        public ResponseData[] Responses { get; set; }
    }
}
