using System.Collections.Generic;

namespace SelvoVel.WordSurvivor
{
    /// <summary>
    /// The reward settings of one WordSurvivor dataset: its number, the game background with the
    /// reward overlay and scene (three graphics, in that order), the signs at the trail's start and
    /// end, and the hotspots of the reward scene.
    /// </summary>
    public class WordSurvivorRewardData
    {
        public int Dataset { get; set; }
        public List<string> Background { get; set; }
        public string TrailStartSign { get; set; }
        public string TrailEndSign { get; set; }
        public List<RewardHotSpotInfo> Hotspots { get; set; }
    }
}
