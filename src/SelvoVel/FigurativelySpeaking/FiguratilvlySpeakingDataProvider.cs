/*
 * Builds a FigurativelySpeakingDataset of key/value pairs for a numbered dataset. The two-argument
 * constructor loads JSON into the injected dynamic data provider. GetDatasetData asks that
 * provider for the dataset's JSON, turns its "Data" entry into dictionaries, and maps each
 * dictionary's "Key" and "Value" to a datum.
 */
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FigurativelySpeaking
{
    public class FiguratilvlySpeakingDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public FiguratilvlySpeakingDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The JSON is loaded into the injected provider, so that state lives in the provider and
        /// not in this class.
        /// </summary>
        public FiguratilvlySpeakingDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public FigurativelySpeakingDataset GetDatasetData(int datasetNumber)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(datasetNumber);
            // "as string" gives null for a non-string value instead of throwing.
            var dataset = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Data"]).Select(datum => new FigurativelySpeakingDatum()
                                                        {
                                                            Key = datum["Key"] as string,
                                                            Value = datum["Value"] as string,
                                                        }).ToList();

            var gameDataset = new FigurativelySpeakingDataset()
                                  {
                                    DatasetNumber = datasetNumber,
                                    Data = dataset
                                  };

            return gameDataset;
        }
    }
}
