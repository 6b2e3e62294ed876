/*
 * Turns one numbered dataset held by an IDynamicDataProvider into a set of typed reading
 * questions. GetDatasetData reads the dataset as nested dictionaries and fills one flat
 * ReadAlongComprehensionQuestionData per question entry from its coded items.
 * GetQuestionsForDataSet then turns each flat record into a type A or type B question object and
 * copies a title onto the set. The JSON must already be in the provider, either loaded by the
 * string constructor or by the caller beforehand, before questions are requested.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.ReadAlongComprehension
{
    /// <summary>
    /// This is a utility class to take in JSON data and return a strongly typed object containing question data.
    /// </summary>
    public class ReadAlongComprehensionDataProvider
    {
        /// <summary>
        /// Shared by both constructors; every dataset lookup and dictionary conversion goes through
        /// it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// The constructor when the data is to be managed independent of the class, i.e. external.
        /// </summary>
        /// <param name="dynamicDataProvider"></param>
        public ReadAlongComprehensionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The constructor when the data is to be managed internal, i.e. internal.
        /// </summary>
        /// <param name="json"></param>
        /// <param name="dynamicDataProvider"></param>
        public ReadAlongComprehensionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // Convert the JSON to data and store it in the dynamic data provider.
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Given a dataset number, cast the JSON to a strongly typed set of data for the activity to consume.
        /// </summary>
        /// <param name="dataSetNum"></param>
        /// <returns></returns>
        public ReadAlongComprehensionDataSetData GetQuestionsForDataSet(int dataSetNum)
        {
            // The flat records come back in the order of the dataset's QuestionInfos array, and
            // that order is kept in the result.
            ReadAlongComprehensionData questions = GetDatasetData(dataSetNum);
            var question = default(ReadAlongComprehensionQuestion);
            var questionDataSet = new ReadAlongComprehensionDataSetData();
            for (int i = 0; i < questions.QuestionDatas.Count; i++)
            {
                ReadAlongComprehensionQuestionData questionData = questions.QuestionDatas[i];
                // Lowercasing lets both "A" and "a" in the data pick the type A question.
                if (questionData.QuestionType.ToLower() == "a")
                {
                    var typeA = new ReadAlongComprehensionQuestionTypeA(questionData.QuestionNumber, questionData.QuestionText, questionData.AnswerText, questionData.Distractor1, questionData.Distractor2, questionData.CompleteSentenceText, questionData.QuestionType);
                    question = typeA;
                }
                if (questionData.QuestionType.ToLower() == "b")
                {
                    // Type B differs from type A only by also carrying the story text.
                    var typeB = new ReadAlongComprehensionQuestionTypeB(questionData.QuestionNumber, questionData.QuestionText, questionData.AnswerText, questionData.Distractor1, questionData.Distractor2, questionData.CompleteSentenceText, questionData.StoryText, questionData.QuestionType);
                    question = typeB;
                }
                questionDataSet.Questions.Add(question);
            }
            // The set's title is read from the first question only, so "Book Title" values on
            // later questions have no effect here.
            questionDataSet.Title = questions.QuestionDatas[0].Title;
            return questionDataSet;
        }

        /// <summary>
        /// Converts the JSON to a strongly typed data.
        /// </summary>
        /// <param name="dataset"></param>
        /// <returns></returns>
        private ReadAlongComprehensionData GetDatasetData(int dataset)
        {
            Dictionary<string, object> datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // The "Dataset" entry must be present and convertible to an int, otherwise the lookup
            // or conversion throws.
            var questions = new ReadAlongComprehensionData { Dataset = Convert.ToInt32(datasetJson["Dataset"]) };
            Dictionary<string, object>[] questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // With no question entries, the result has the dataset number and an empty question
            // list.
            if (questionInfos == null) return questions;
            int questionNumber = 1;
            foreach (Dictionary<string, object> questionInfo in questionInfos)
            {
                var questionData = new ReadAlongComprehensionQuestionData();
                // Each question entry holds a list of items, and each item's QuestionItemType code
                // chooses which field of the record it fills.
                var headers = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                foreach (Dictionary<string, object> header in headers)
                {
                    object type = header["QuestionItemType"];
                    int typeVal = Convert.ToInt32(type);
                    switch (typeVal)
                    {
                        // 0 == QuestionText
                        case 0:
                            questionData.QuestionText = header["Text"] as string;
                            // Trimming and then collapsing runs of underscores gives one blank
                            // marker, e.g. " The ___ ran. " becomes "The _ ran.".
                            questionData.QuestionText = Regex.Replace(questionData.QuestionText.Trim(), "_+", "_");
                            break;
                        // 1 == CompleteSentenceText
                        case 1:
                            string completeText = header["Text"] as string;
                            questionData.CompleteSentenceText = completeText;
                            break;
                        // 2 == AnswerText
                        case 2:
                            questionData.AnswerText = header["Text"] as string;
                            break;
                        // 3 == IncorrectText (Distractor)
                        case 3:
                            // Distractor items are told apart only by their Description; any other
                            // description, or none, is skipped.
                            string incorrectDescription = header["Description"] as string;
                            if (incorrectDescription != null)
                            {
                                // If the same distractor label appears twice, the later item's
                                // text replaces the earlier one.
                                switch (incorrectDescription)
                                {
                                    case "Distractor 1":
                                        questionData.Distractor1 = header["Text"] as string;
                                        break;
                                    case "Distractor 2":
                                        questionData.Distractor2 = header["Text"] as string;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        // 4 == Miscellaneous Data
                        case 4:
                            // Miscellaneous items carry named values such as the title, the
                            // question type and the story text, with the Description saying which.
                            string description = header["Description"] as string;
                            if (description != null)
                            {
                                switch (description)
                                {
                                    case "Book Title":
                                        questionData.Title = header["Text"] as string;
                                        break;
                                    case "Question Number":
                                        // This value is overwritten at the end of the entry, so it
                                        // never reaches the result.
                                        questionData.QuestionNumber = Convert.ToInt32(header["Text"]);
                                        break;
                                    case "Question Type":
                                        questionData.QuestionType = header["Text"] as string;
                                        break;
                                    case "Story Text":
                                        questionData.StoryText = header["Text"] as string;
                                        break;
                                }
                            }
                            break;
                        // An item code outside 0 to 4 stops the whole conversion, e.g. a
                        // QuestionItemType of 5 throws with "QuestionItemType of 5 is not
                        // supported.".
                        default:
                            throw new ArgumentOutOfRangeException(string.Format("QuestionItemType of {0} is not supported.", typeVal));
                    }
                }
                // Questions are numbered by their place in the dataset starting at 1, so the third
                // entry gets 3 whatever its data says.
                questionData.QuestionNumber = questionNumber;
                questions.QuestionDatas.Add(questionData);
                questionNumber += 1;
            }
            return questions;
        }
    }
}
