/*
 * Builds a blend-game dataset record from JSON obtained through an injected dynamic-data provider.
 * The two-argument constructor first loads the given JSON into that provider. GetDatasetData then
 * fetches the dataset's JSON, turns its "Questions" value into an array of dictionaries, and
 * AddQuestionsToList makes a question from each entry.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.MonsterBlend
{
    public class MonsterBlendDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        public MonsterBlendDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public MonsterBlendDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // This runs after the chained constructor has assigned _dynamicDataProvider, so the
            // field is set before any JSON is loaded.
            _dynamicDataProvider.LoadJson(json);
        }

        public MonsterBlendDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var monsterBlendDatasetData = new MonsterBlendDatasetData
            {
                DatasetNumber = dataset,
                Questions = new List<MonsterBlendQuestionData>()
            };

            // The Questions list is filled in place by AddQuestionsToList, so the returned object
            // carries whatever questions survive filtering.
            var questionsJsonObjects = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"]);

            AddQuestionsToList(monsterBlendDatasetData.Questions, questionsJsonObjects);

            return monsterBlendDatasetData;
        }

        private void AddQuestionsToList(List<MonsterBlendQuestionData> questionList, IDictionary<string, object>[] jsonObjects)
        {
            foreach (var jsonObject in jsonObjects)
            {
                // The "as" cast gives null when the value is not a string, and such entries are
                // skipped without an error.
                var targetText = jsonObject["TargetText"] as string;

                if (targetText != null)
                {
                    questionList.Add(new MonsterBlendQuestionData()
                    {
                        QuestionNumber = System.Convert.ToInt32(jsonObject["QuestionNumber"]),
                        TargetText = targetText,
                        Distractor1Text = jsonObject["Distractor1Text"] as string,
                        Distractor2Text = jsonObject["Distractor2Text"] as string,
                        PhonemeTexts = _dynamicDataProvider.ToStringList(jsonObject["PhonemeTexts"])
                    });
                }
            }
        }
    }
}
