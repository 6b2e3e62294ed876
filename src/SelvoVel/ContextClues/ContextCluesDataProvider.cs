/*
 * Turns dictionary-shaped dataset data from an injected dynamic data provider into typed
 * context-clues dataset and question objects. The JSON constructor assigns the provider through
 * the other constructor and then loads the JSON into it, so later dataset reads see that JSON.
 * GetDatasetData maps one dataset's fields and question list. GetExampleData reuses dataset 0 and
 * trims its questions by grade.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.ContextClues
{
    public class ContextCluesDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        

        public ContextCluesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chaining to the single-argument constructor first ensures the field is set before
        /// LoadJson is called on it.
        /// </summary>
        public ContextCluesDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ContextCluesDatasetData GetDatasetData(int dataset)
        {
            // Each key read below uses the dictionary indexer, so a dataset missing any of these
            // keys throws KeyNotFoundException.
            Dictionary<string, object> data = _dynamicDataProvider.GetDatasetJson(dataset);

            var dataForActivity = new ContextCluesDatasetData
                            {
                                   Dataset = Convert.ToInt32(data["Dataset"]),
                                   Assessment = Convert.ToBoolean(data["Assessment"]),
                                   FirstInGrade = Convert.ToBoolean(data["FirstInGrade"]),
                                   Grade = Convert.ToInt32(data["Grade"])
                            };
            
            // Each element is one question's own key/value dictionary, mapped field by field
            // below.
            var questions = _dynamicDataProvider.ToEnumberableOfDictionaries(data["Questions"]);

            foreach (var questionData in questions)
            {
                // Enum.Parse matches the Strategy text to a member name and throws
                // ArgumentException for an unknown name.
                dataForActivity.Questions.Add(new ContextCluesQuestionData {
                                                        Strategy = (Strategy)Enum.Parse(typeof(Strategy), questionData["Strategy"].ToString()),
                                                        Passage = questionData["Passage"].ToString(),
                                                        TargetWord = questionData["TargetWord"].ToString(),
                                                        ContextClues =   _dynamicDataProvider.ToStringList(questionData["ContextClues"]), 
                                                        Definition = questionData["Definition"].ToString(),
                                                        Distractors =  _dynamicDataProvider.ToStringList(questionData["Distractors"])
                                                 });
            }
            
            return dataForActivity;
        }

        public ContextCluesDatasetData GetExampleData(int grade)
        {
            // Dataset 0 serves as the example set for every grade.
            ContextCluesDatasetData cxExampleData = GetDatasetData(0);
            var listOfCxQuestionDatas = cxExampleData.Questions;

            // With six questions q0 to q5, grades 2 and 3 keep q0 and q1, and grade 5 keeps q0, q4
            // and q5. Any other grade keeps all six. A shorter list makes RemoveRange throw.
            switch (grade)
            {
                case 2:
                case 3:
					listOfCxQuestionDatas.RemoveRange(2, 4);
                    break;
                case 4:
					// Removal shifts indices, so q0,q2,q3,q4,q5 remains, and RemoveRange(3, 2)
					// then drops q4 and q5, leaving q0, q2 and q3.
					listOfCxQuestionDatas.RemoveAt(1);
					listOfCxQuestionDatas.RemoveRange(3, 2);
                    break;
                case 5:
					listOfCxQuestionDatas.RemoveRange(1, 3);
                    break;
            }

            cxExampleData.Questions = listOfCxQuestionDatas;

            return cxExampleData;
        }
    }
}
