/*
 * Builds MatchItUpDatasetData by hand from the dataset's JSON dictionary rather than by
 * deserializing it. The dataset number is converted, then each entry of "Words" becomes one
 * MatchItUpWordData, kept in the same order.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.MatchItUp
{
    /// <summary>
    /// Reads a Match It Up dataset: its words, each with its definition, its example sentences and
    /// its skill name, in data order.
    /// </summary>
    public class MatchItUpDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MatchItUpDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public MatchItUpDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new MatchItUpDatasetData
            {
                Dataset = Convert.ToInt32(datasetJson["Dataset"]),
                Words = new List<MatchItUpWordData>()
            };

            foreach (var word in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Words"]))
            {
                datasetData.Words.Add(new MatchItUpWordData
                {
                    Word = word["Word"] as string,
                    WordDefinition = word["WordDefinition"] as string,
                    WordExamples = _dynamicDataProvider.ToStringList(word["WordExamples"]),
                    WordSkillName = word["WordSkillName"] as string
                });
            }

            return datasetData;
        }
    }
}
