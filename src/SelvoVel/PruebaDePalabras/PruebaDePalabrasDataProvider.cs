using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PruebaDePalabras
{
    /// <summary>
    /// Reads one PruebaDePalabras dataset: its words in their stored order, each with its picture
    /// and audio names. The activity takes them in groups of three, a target and its two
    /// distractors.
    /// </summary>
    public class PruebaDePalabrasDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public PruebaDePalabrasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public PruebaDePalabrasDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var data = new PruebaDePalabrasDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetJson["Dataset"]),
                Words = new List<PruebaDePalabrasWordData>()
            };

            foreach (var word in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Words"]))
            {
                data.Words.Add(new PruebaDePalabrasWordData
                {
                    Word = (string)word["Word"],
                    Graphic = (string)word["Graphic"],
                    Audio = (string)word["Audio"]
                });
            }
            return data;
        }
    }
}
