namespace Lanvania.Business.Model
{
    /// <summary>
    /// How many of a skill's questions were answered correctly, with the responses.
    /// </summary>
    public class PercentageData
    {
        public string SkillName { get; set; }

        public short NumCorrect { get; set; }

        public short NumPossible { get; set; }

        /// <summary>
        /// Null when no responses were recorded.
        /// </summary>
        public ResponseData[] Responses { get; set; }
    }
}
