/*
 * Builds an AlphabetQuizData for one dataset from loosely typed dictionaries supplied by an
 * injected dynamic data provider. GetDatasetData reads the dataset's "Dataset" number and
 * "Targets" entry, and GetTargets turns each target dictionary into a letter plus its distractor
 * strings. A missing key makes the dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AlphabetQuiz
{
    public class AlphabetQuizDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public AlphabetQuizDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the shared provider before returning, so later GetDatasetData calls
        /// read that data.
        /// </summary>
        public AlphabetQuizDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json); 
        }

        public AlphabetQuizData GetDatasetData(int dataset)
        {
            Dictionary<string, object> datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var phoneticToppingData = new AlphabetQuizData
            {
                Dataset = Convert.ToInt32(datasetJson["Dataset"]),
                Targets = GetTargets(datasetJson["Targets"])

            };
            return phoneticToppingData;
        }
        /// <summary>
        /// Keeps targets in the order the provider returns them; an empty sequence yields an empty
        /// list.
        /// </summary>
        private List<AQ_TargetData> GetTargets(object targets)
        {
            var targetData = new List<AQ_TargetData>();
            foreach (var targetDict in _dynamicDataProvider.ToArrayOfDictionaries(targets))
            {
                targetData.Add(new AQ_TargetData
                {
                    TargetLetter = Convert.ToString(targetDict["TargetLetter"]),
                    Distractors = _dynamicDataProvider.ToStringList(targetDict["Distractors"])
                });
            }
            return targetData;
        }
    }
}
