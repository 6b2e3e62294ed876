/*
 * Turns one dataset's section of loaded JSON into a FireBallDatasetData. The provider may load the
 * JSON when constructed or be given one that already holds it. GetDatasetData then reads the
 * WordPart and fills the two demo question lists and the main question list, in that order,
 * through AddQuestionsToList.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;

namespace SelvoVel.FireBall
{
    public class FireBallDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public FireBallDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor stores the provider first, so the JSON is loaded into that same
        /// provider.
        /// </summary>
        public FireBallDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            this._dynamicDataProvider.LoadJson(json);
        }

        public FireBallDatasetData GetDatasetData(int dataset)
        {
            // The dictionary indexers below throw KeyNotFoundException if a section key is absent,
            // and the string cast throws if WordPart holds a non-string value.
            System.Collections.Generic.Dictionary<string, object> datasetJson = this._dynamicDataProvider.GetDatasetJson(dataset);

            FireBallDatasetData datasetData = new FireBallDatasetData();
            datasetData.Dataset = dataset;
            // Lists are created before filling because AddQuestionsToList only appends; an empty
            // JSON array leaves an empty list.
            datasetData.FirstDemoQuestions = new List<FireBallQuestionData>();
            datasetData.SecondDemoQuestions = new List<FireBallQuestionData>();
            datasetData.Questions = new List<FireBallQuestionData>();

            datasetData.WordPart = (string)datasetJson["WordPart"];

            System.Collections.Generic.Dictionary<string, object>[] jsonQuestions =
                this._dynamicDataProvider.ToArrayOfDictionaries(datasetJson["FirstDemoQuestions"]);

            this.AddQuestionsToList(datasetData.FirstDemoQuestions, jsonQuestions);

            jsonQuestions = this._dynamicDataProvider.ToArrayOfDictionaries(datasetJson["SecondDemoQuestions"]);

            this.AddQuestionsToList(datasetData.SecondDemoQuestions, jsonQuestions);

            jsonQuestions = this._dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"]);

            this.AddQuestionsToList(datasetData.Questions, jsonQuestions);

            return datasetData;
        }

        /// <summary>
        /// Appends to the given list in JSON order. Target and both distractors throw if their
        /// value is null.
        /// </summary>
        private void AddQuestionsToList(List<FireBallQuestionData> questionList, Dictionary<string, object>[] jsonObjects)
        {
            // Non-string values are converted with ToString, so a numeric 5 becomes "5"; a missing
            // key throws KeyNotFoundException.
            foreach (Dictionary<string, object> jsonObject in jsonObjects)
            {
                questionList.Add(new FireBallQuestionData
                {
                    Target = jsonObject["Target"].ToString(),
                    Distractor1 = jsonObject["Distractor1"].ToString(),
                    Distractor2 = jsonObject["Distractor2"].ToString()
                });
            }
        }
    }
}
