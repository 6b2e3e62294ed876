using System.Collections.Generic;

namespace SelvoVel.WordSurvivor
{
    /// <summary>
    /// The WordSurvivor rewards file (DynamicData/WordSurvivorRewards.json): the reward settings of
    /// every dataset.
    /// </summary>
    public class WordSurvivorRewardDataBase
    {
        public List<WordSurvivorRewardData> Datasets { get; set; }
    }
}
