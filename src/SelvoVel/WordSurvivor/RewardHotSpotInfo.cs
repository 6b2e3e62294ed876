using System.Collections.Generic;

namespace SelvoVel.WordSurvivor
{
    /// <summary>
    /// One hotspot of the WordSurvivor reward scene: its graphic, where it stands and its Z above
    /// the scene, and the sounds and animations a press plays.
    /// </summary>
    public class RewardHotSpotInfo
    {
        public string Image { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public int Z { get; set; }
        public List<RewardData> Rewards { get; set; }
    }
}
