/*
 * Parses the reward JSON into a WordSurvivorRewardDataBase once, at construction. GetData then
 * looks up one dataset from that stored result.
 */
namespace SelvoVel.WordSurvivor
{
    using System.Linq;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex;
    using ValneRex.Framework;

    public class WordSurvivorRewardsDataProvider
    {
        private readonly WordSurvivorRewardDataBase _dynamicData;

        public WordSurvivorRewardsDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicData = dynamicDataProvider.LoadJsonFile<WordSurvivorRewardDataBase>(json);
        }

        public WordSurvivorRewardData GetData(int dataset)
        {
            // First throws InvalidOperationException when no dataset matches; if several match,
            // the earliest is returned.
            return this._dynamicData.Datasets.First(d => d.Dataset == dataset);
        }
    }
}
