/*
 * Builds an IntroToLiteralQuestionsData for one dataset from the loosely typed dictionaries an
 * IDynamicDataProvider returns. The provider is either passed in already loaded, or loaded from a
 * JSON string by the second constructor. GetDatasetData then reads the dataset's number, walks its
 * QuestionInfos, and turns each question's QuestionItems into one
 * IntroToLiteralQuestionsQuestionData. It picks the target field by item type and, for type 4, by
 * the item's Description text.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.IntroToLiteralQuestions
{
    public class IntroToLiteralQuestionsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public IntroToLiteralQuestionsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the first constructor so the field is assigned before LoadJson is called on
        /// it.
        /// </summary>
        public IntroToLiteralQuestionsDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public IntroToLiteralQuestionsData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var result = new IntroToLiteralQuestionsData
            {
                Dataset = Convert.ToInt32(datasetJson["Dataset"])
            };

            var questionJsons = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);

            // With no QuestionInfos the result still carries its Dataset number but holds no
            // questions.
            if (questionJsons == null)
            {
                return result;
            }
            foreach (var questionJson in questionJsons)
            {
                var questionData = new IntroToLiteralQuestionsQuestionData();
                var questionItemJsons = _dynamicDataProvider.ToArrayOfDictionaries(questionJson["QuestionItems"]);
                foreach (var questionItemJson in questionItemJsons)
                {
                    object questionItemType = questionItemJson["QuestionItemType"];
                    // Convert.ToInt32 accepts any boxed numeric or numeric string, so a value of
                    // 1L or "1" both give 1 and select the Answer case.
                    int intQuestionItemType = Convert.ToInt32(questionItemType);
                    switch (intQuestionItemType)
                    {
                        // For single-valued fields a later item of the same kind overwrites an
                        // earlier one. CorrectFeedback can be set both here by type 2 and by a
                        // type 4 "Correct Feedback" item, and whichever comes last in the list
                        // wins.
                        case 0: // QuestionPrompt
                            questionData.QuestionText = questionItemJson["Text"] as string;
                            break;
                        // Answers accumulate in item order, so the list keeps the order the JSON
                        // gives, not any letter order.
                        case 1: // Answer
                            var answer = questionItemJson["Text"] as string;
                            questionData.Answers.Add(answer);
                            break;
                        case 2: // Feedback
                            questionData.CorrectFeedback = questionItemJson["Text"] as string;
                            break;
                        // Type 4 items choose their field by Description. A description not listed
                        // here is ignored without error, while a type outside 0, 1, 2 and 4 (for
                        // example 3) reaches the default case and throws.
                        case 4:
                            switch (questionItemJson["Description"] as string)
                            {
                                case "Correct Answer Letter":
                                    questionData.CorrectAnswerLetter = (questionItemJson["Text"] as string);
                                    break;
                                case "Hint Line":
                                    questionData.HintLine = (questionItemJson["Text"] as string);
                                    break;
                                case "Hint Line Target":
                                    questionData.HintLineTarget = (questionItemJson["Text"] as string);
                                    break;
                                case "Question Prompt":
                                    questionData.QuestionPrompt = questionItemJson["Text"] as string;
                                    break;
                                case "Correct Feedback":
                                    questionData.CorrectFeedback = (questionItemJson["Text"] as string);
                                    break;
                                case "Target Sentence To Highlight":
                                    questionData.TargetSentence = questionItemJson["Text"] as string;
                                    break;
                                // All three page descriptions feed one list in item order, so a
                                // "Book Page 2" item listed first lands at index 0. The same holds
                                // for the target page sentences below.
                                case "Book Page 1":
                                case "Book Page 2":
                                case "Book Page 3":
                                    var bookPage = questionItemJson["Text"] as string;
                                    questionData.BookPagesSentences.Add(bookPage);
                                    break;
                                case "Target Page Sentence 1":
                                case "Target Page Sentence 2":
                                case "Target Page Sentence 3":
                                    var targetPage = questionItemJson["Text"] as string;
                                    questionData.TargetPageSentences.Add(targetPage);
                                    break;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(String.Format("QuestionItemType of {0} is not supported.", intQuestionItemType));
                    }
                }
                // The question is added even if none of its items matched a known case.
                result.QuestionDatas.Add(questionData);
            }

            return result;
        }
    }
}
