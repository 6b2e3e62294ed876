/*
 * Builds typed question datasets for the silly animals activity from dictionary-shaped data held
 * by an injected dynamic data provider. The JSON-taking constructor loads its string into that
 * provider before any lookup; the other constructor assumes the provider already holds data.
 * GetDatasetData reads one dataset's number and maps each entry under "Questions" to a question
 * with a target word and word type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SillyAnimals
{
    public class SillyAnimalsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SillyAnimalsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the provider-only constructor first so the field is set before LoadJson is
        /// called on it.
        /// </summary>
        public SillyAnimalsDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Any missing "Dataset", "Questions", "TargetWord" or "TargetWordType" key makes the
        /// Dictionary indexer throw KeyNotFoundException, and the whole dataset fails rather than
        /// skipping one question.
        /// </summary>
        public SillyAnimalsDatasetData GetDatasetData(int dataset)
        {
            // Read once and indexed twice below, for the dataset number and for the question list.
            Dictionary<string, object> datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            return new SillyAnimalsDatasetData
                   {
                       Dataset = Convert.ToInt32(datasetJson["Dataset"]),
                       Questions =
                           (from question in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"])
                            select
                                new SillyAnimalsQuestion
                                {
                                    // A TargetWord entry that is not a string makes this cast
                                    // throw; TargetWordType is read as an int and cast to
                                    // WordType without a range check.
                                    TargetWord = (string)question["TargetWord"],
                                    TargetWordType = (WordType)Convert.ToInt32(question["TargetWordType"])
                                }).ToList()
                   };
        }
    }
}
