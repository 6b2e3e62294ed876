/*
 * Reads one dataset's JSON through an IDynamicDataProvider and turns it into AlphabetBlackoutData:
 * the dataset number, a color pattern and a map from each target to its list of strings.
 * GetDatasetData calls GetTargetData to convert the nested map.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.SilabasPractica
{
    public class SilabasPracticaDataProvider
    {
        public SilabasPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the given JSON into the provider first, so that later GetDatasetData calls read
        /// from it.
        /// </summary>
        public SilabasPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public AlphabetBlackoutData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // Dataset is the requested number rather than one read from the JSON, while
            // ColorPattern goes through Convert.ToInt32.
            AlphabetBlackoutData alphalackoutData = new AlphabetBlackoutData
            {
                Dataset = dataset,
                ColorPattern = Convert.ToInt32(datasetJson["ColorPattern"]),
                TargetAndDistractors = GetTargetData(datasetJson["TargetAndDistractors"])
            };
            return alphalackoutData;
        }

        /// <summary>
        /// Each key becomes a string and each value a List&lt;string&gt;, in the provider's order;
        /// a key that repeats after string conversion makes Add throw.
        /// </summary>
        private Dictionary<string, List<string>> GetTargetData(object rawData)
        {
            var targetAndDistractorData = new Dictionary<string, List<string>>();

            foreach (var kvp in _dynamicDataProvider.ToDictionary(rawData))
            {
                targetAndDistractorData.Add(Convert.ToString(kvp.Key),
                    _dynamicDataProvider.ToStringArray(kvp.Value).ToList());
            }
            return targetAndDistractorData;
        }

        private readonly IDynamicDataProvider _dynamicDataProvider;
    }
}
