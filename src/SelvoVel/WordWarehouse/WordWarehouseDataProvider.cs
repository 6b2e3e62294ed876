/*
 * Builds a WordWarehouseDatasetData for one numbered dataset from the injected dynamic data
 * provider. GetDatasetData fetches that dataset's JSON, converts its Questions entry into an array
 * of dictionaries, and hands them to AddQuestionsToList, which appends question objects in input
 * order. The JSON-taking constructor calls LoadJson on the provider before any dataset is read.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.WordWarehouse
{
    public class WordWarehouseDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordWarehouseDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public WordWarehouseDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public WordWarehouseDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var result = new WordWarehouseDatasetData
            {
                DatasetNumber = dataset,
                Questions = new List<WordWarehouseQuestionData>()
            };

            var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"]);
            // The list is filled in place, so result.Questions ends up holding every accepted
            // entry.
            AddQuestionsToList(result.Questions, questions);
            return result;
        }

        private void AddQuestionsToList(List<WordWarehouseQuestionData> questionList, Dictionary<string, object>[] jsonObjects)
        {
            foreach (Dictionary<string, object> question in jsonObjects)
            {
                var targetText = question["TargetText"] as string;
                // An entry whose TargetText is null or not a string is skipped; a missing
                // TargetText key throws KeyNotFoundException instead.
                if (targetText != null)
                {
                    // All four remaining keys must be present. Non-string definitions become null,
                    // and Convert.ToInt32 turns a null WordNumber into 0.
                    questionList.Add(new WordWarehouseQuestionData
                    {
                        WordNumber = Convert.ToInt32(question["WordNumber"]),
                        TargetText = targetText,
                        TargetDefinition = question["TargetDefinition"] as string,
                        Distractor1Definition = question["Distractor1Definition"] as string,
                        Distractor2Definition = question["Distractor2Definition"] as string,
                    });
                }
            }
        }

    }
}
