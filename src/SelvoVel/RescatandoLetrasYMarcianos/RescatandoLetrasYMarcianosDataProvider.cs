/*
 * Reads one numbered dataset through the injected dynamic data provider and copies its number,
 * target letter, target audio name and four distractors into a typed object. The JSON constructor
 * loads the given text into the provider before GetDatasetData reads from it.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.RescatandoLetrasYMarcianos
{
    public class RescatandoLetrasYMarcianosDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public RescatandoLetrasYMarcianosDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public RescatandoLetrasYMarcianosDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public RescatandoLetrasYMarcianosDatasetData GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            // Each (string) cast throws on a non-string entry. The activity compares Distractor3
            // with an empty string to choose between its eight-letter and four-letter pools.
            var datasetData = new RescatandoLetrasYMarcianosDatasetData
            {
                DatasetNum = Convert.ToInt32(data["DatasetNum"]),
                TargetLetter = (string) data["TargetLetter"],
                TargetAudio = (string) data["TargetAudio"],
                Distractor1 = (string) data["Distractor1"],
                Distractor2 = (string) data["Distractor2"],
                Distractor3 = (string) data["Distractor3"],
                Distractor4 = (string)data["Distractor4"]
            };
            
            return datasetData;
        }
    }
}
