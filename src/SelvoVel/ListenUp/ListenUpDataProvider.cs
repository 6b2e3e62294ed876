/*
 * Turns dataset JSON held by an injected dynamic data provider into a ListenUpDataPOCOs object
 * with a dataset number and a list of question records. The JSON-taking constructor loads a string
 * into the provider before any other call. GetDatasetData reads a dataset's JSON from the provider
 * and hands its "QuestionData" entries to GetQuestionData, which maps each entry's keys onto a
 * ListenUpQuestionData.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ListenUp
{
    public class ListenUpDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Overwritten on each GetDatasetData call for dataset 7 or above.
        /// </summary>
        private Dictionary<string, object>[] _questionData;

        public ListenUpDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public ListenUpDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }


        /// <summary>
        /// Counts are fixed by number: datasets 1 to 6 give 6, 7 to 9 give 10, and any other value,
        /// such as 0 or 12, gives 0.
        /// </summary>
        public int GetNumberOfQuestions(int dataset)
        {
            var numberOfQuestions = 0;
            switch (dataset)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    numberOfQuestions = 6;
                    break;

                case 7:
                case 8:
                case 9:
                    numberOfQuestions = 10;
                    break;
            }

            return numberOfQuestions;
        }

        public ListenUpDataPOCOs GetDatasetData(int dataset)
        {
            // Below 7 the provider is never queried, so dataset 3 yields a POCO with default
            // fields.
            if(dataset < 7)
                return new ListenUpDataPOCOs();

            var dataSetNumber = 0;

            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            // The stored "Dataset" value is used, not the argument.
            dataSetNumber = Convert.ToInt32(data["Dataset"]);

            _questionData = _dynamicDataProvider.ToArrayOfDictionaries(data["QuestionData"]);

            var ListenUpData = new ListenUpDataPOCOs
            {
                Dataset = dataSetNumber,
                QuestionData = GetQuestionData(_questionData)
            };

            return ListenUpData;
        }

        List<ListenUpQuestionData> GetQuestionData(Dictionary<string, object>[] targets)
        {
            var qData = new List<ListenUpQuestionData>();
            // The list keeps the array's order, and each dictionary must hold all six keys or the
            // indexer throws KeyNotFoundException.
            foreach (var dictionary in targets)
            {
                qData.Add(new ListenUpQuestionData
                {
                    QuestionNum = Convert.ToInt32(dictionary["QuestionNum"]),
                    QuestionText = Convert.ToString(dictionary["QuestionText"]),
                    AnswerText = Convert.ToString(dictionary["AnswerText"]),
                    DistractorOne = Convert.ToString(dictionary["DistractorOne"]),
                    DistractorTwo = Convert.ToString(dictionary["DistractorTwo"]),
                    PassInfo = Convert.ToString(dictionary["PassInfo"])
                });
            }

            return qData;
        }
    }
}
