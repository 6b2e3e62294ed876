namespace Lanvania.Business.Model
{
    /// <summary>
    /// The mastery and percentage scores of one finished activity, one entry a skill.
    /// </summary>
    public class ScoringData
    {
        public MasteryData[] MasteryDataCollection { get; set; }

        public PercentageData[] PercentageDataCollection { get; set; }
    }
}
