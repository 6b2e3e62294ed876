using ValneRex.WireEntities.ActivityCompleted;

namespace Lanvania.Business.Model
{
    /// <summary>
    /// The engine's older form of a finished activity's results: its scoring and its saved data.
    /// </summary>
    public class CompletedActivityData
    {
        public ScoringData ScoringData { get; set; }

        public ActivitySavedData[] ActivitySavedDataCollection { get; set; }
    }
}
