/*
 * Loads one GalacticGoal dataset by number: it fetches the dataset's JSON through the dynamic data
 * provider, passes that through GetJson, and parses the result into GalacticGoalDatasetData with
 * GetFromJson.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.GalacticGoal
{
    /// <summary>
    /// Reads one GalacticGoal dataset: its "Sentences" and "SpellingGameBlanks".
    /// </summary>
    public class GalacticGoalDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public GalacticGoalDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public GalacticGoalDatasetData GetDatasetData(int dataset)
        {
            return _dynamicDataProvider.GetFromJson<GalacticGoalDatasetData>(_dynamicDataProvider.GetJson(_dynamicDataProvider.GetDatasetJson(dataset)));
        }
    }
}
