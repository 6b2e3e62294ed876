using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.UnderwaterAdventure
{
    /// <summary>
    /// Reads an UnderwaterAdventure dataset: its "LetterSets", each a target letter with the
    /// audio that names it and four distractor letters.
    /// </summary>
    public class UnderwaterAdventureDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public UnderwaterAdventureDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public UnderwaterAdventureDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            return new UnderwaterAdventureDatasetData
            {
                Dataset = dataset,
                LetterSets = _dynamicDataProvider.GetFromJson<List<UnderwaterAdventureLetterSetData>>(datasetJson["LetterSets"])
            };
        }
    }
}
