/*
 * Turns one dataset from the dynamic data provider into a SyllableCountData holding a list of
 * questions. Each question is read from its items, and each item's numeric type decides which
 * field it fills. The syllabication items are told apart by the first word of their description. A
 * provider built from JSON loads that JSON before any dataset is read.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;
using QuaviTix.Extensions;

namespace SelvoVel.SyllableCount
{
    public class SyllableCountDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SyllableCountDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The JSON is loaded into the shared provider right away, so GetDatasetData can then read
        /// any dataset in it.
        /// </summary>
        public SyllableCountDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SyllableCountData GetDatasetData(int dataset)
        {
            var jsonObject = _dynamicDataProvider.GetDatasetJson(dataset);

            // The data's Dataset number comes from the JSON object, not from the dataset argument.
            var data = new SyllableCountData{ Dataset = Convert.ToInt32(jsonObject["Dataset"]) };
            // If QuestionInfos gives null, the result is returned with no questions.
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(jsonObject["QuestionInfos"]);
            if (questions != null)
            {
                foreach (var question in questions)
                {
                    var questionData = new SyllableCountQuestionData();
                    // A question is added only when its item list is not null, so a question
                    // without items is dropped. When an item type repeats, the later item
                    // overwrites the earlier one, except for syllable texts, which build up.
                    var items = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            var questionItemType = item["QuestionItemType"];
                            // Item types other than 0, 1, 4 and 6 are skipped.
                            switch (Convert.ToInt32(questionItemType))
                            {
                                // Word
                                case 0:
                                    questionData.Word = item["Text"] as string;
                                    break;

                                    // Answer
                                case 1:
                                    // Convert.ToInt32 gives 0 for a null string, so an answer
                                    // whose Text is missing or is not a string reads as 0.
                                    questionData.CorectAnswer = Convert.ToInt32(item["Text"] as string);
                                    break;

                                    // Syllabication
                                case 4:
                                    string description = item["Description"] as string;
                                    // Only the first word of the description picks the sub-case,
                                    // so a description such as "Text 2" counts as "Text".
                                    string flag = description.SplitSentence()[0];
                                    switch (flag)
                                    {
                                        case "Text":
                                            // Syllable texts are added in item order, and that
                                            // order becomes the left-to-right order of the pieces
                                            // in the word.
                                            questionData.SyllableTexts.Add(item["Text"] as string);
                                            break;

                                        case "Display":
                                            // Text is shown only for "image and text"; any other
                                            // value, including a missing one, means image only.
                                            switch (item["Text"] as string)
                                            {
                                                // Show image only
                                                case "image only":
                                                    questionData.ShowText = false;
                                                    break;
                                                    // Show image and text
                                                case "image and text":
                                                    questionData.ShowText = true;
                                                    break;
                                                default:
                                                    questionData.ShowText = false;
                                                    break;
                                            }
                                            break;

                                        case "Is":
                                            // Only "Yes" marks the question as a demo; every other
                                            // value leaves it as a normal question.
                                            switch (item["Text"] as string)
                                            {
                                                case "Yes":
                                                    questionData.IsDemo = true;
                                                    break;
                                                case "No":
                                                    questionData.IsDemo = false;
                                                    break;
                                                default:
                                                    questionData.IsDemo = false;
                                                    break;
                                            }
                                            break;
                                    }
                                    break;

                                    // Skills
                                case 6:
                                    questionData.SkillName = item["Text"] as string;
                                    break;
                            }
                        }
                        data.QuestionDatas.Add(questionData);
                    }
                }
            }
            return data;
        }
    }
}
