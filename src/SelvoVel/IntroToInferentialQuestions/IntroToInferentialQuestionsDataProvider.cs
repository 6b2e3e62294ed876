/*
 * Turns one dataset's JSON, fetched through an injected dynamic data provider, into an
 * IntroToInferentialQuestionsData with one question object per entry in its QuestionInfos list.
 * Each question is built by walking its QuestionItems in order. Every item is routed by its
 * numeric QuestionItemType, and text blocks also by their Description string, into the matching
 * field, answer list or page entry. The provider is the only state: the JSON constructor loads
 * data into it while the object is built, and GetDatasetData then reads from whatever the provider
 * holds.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.IntroToInferentialQuestions
{
    public class IntroToInferentialQuestionsDataProvider
    {
        /// <summary>
        /// Kept for the object's lifetime; it supplies the dataset JSON and turns nested JSON
        /// arrays into dictionaries.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public IntroToInferentialQuestionsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the provider-only constructor first, so the field is set before LoadJson is
        /// called on it.
        /// </summary>
        public IntroToInferentialQuestionsDataProvider(string json, IDynamicDataProvider dynamicDataProvider): this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public IntroToInferentialQuestionsData GetDatasetData(int dataset)
        {
            var jsonData = _dynamicDataProvider.GetDatasetJson(dataset);
            // Dataset is copied from the JSON before any questions are read, so even a dataset
            // without questions returns its number.
            var returnValue = new IntroToInferentialQuestionsData() { Dataset = Convert.ToInt32(jsonData["Dataset"]) };
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(jsonData["QuestionInfos"]);
            // When QuestionInfos yields no array, the result has only Dataset set and no questions
            // added.
            if (questions == null) return returnValue;
            foreach (var questionBlob in questions)
            {
                // A new object is made for each question, and its items fill it in list order. A
                // later item of the same kind overwrites an earlier one: a type 2 item followed by
                // a "Correct Answer Letter" text block leaves the block's letter.
                var questionData = new IntroToInferentialQuestionsQuestionData();
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionBlob["QuestionItems"]);
                foreach (var questionItem in questionItems)
                {
                    var questionItemType = questionItem["QuestionItemType"];
                    // Convert.ToInt32 accepts a number or a numeric string, such as 1 or "1"; a
                    // null value converts to 0 and is then read as the question text.
                    var questionItemTypeInt = Convert.ToInt32(questionItemType);
                    switch (questionItemTypeInt)
                    {
                        case 0:
                            // question
                            questionData.QuestionText = questionItem["Text"] as string;
                            break;
                        case 1:
                            // answer option
                            var string1 = questionItem["Text"] as string;
                            // Answers are appended in item order, so the JSON order of type 1
                            // items becomes the answer order.
                            questionData.Answers.Add(string1);
                            break;
                        case 2:
                            // correct answer
                            questionData.CorrectAnswerLetter = questionItem["Text"] as string;
                            break;
                        case 4:
                            // Text Block
                            switch (questionItem["Description"] as string)
                            {
                                case "Correct Answer Letter":
                                    questionData.CorrectAnswerLetter = questionItem["Text"] as string;
                                    break;
                                case "Text To Highlight 1":
                                    questionData.TextToHighlight1 = questionItem["Text"] as string;
                                    break;
                                case "Text To Highlight 2":
                                    questionData.TextToHighlight2 = questionItem["Text"] as string;
                                    break;
                                case "Page 1 text":
                                    {
                                        var text = questionItem["Text"] as string;
                                        // Pages are keyed "Page1" to "Page3" and created at the
                                        // first text, read or show item that names them. Items for
                                        // one page can therefore arrive in any order and still
                                        // update the same entry.
                                        if (!questionData.Pages.ContainsKey("Page1"))
                                            questionData.Pages["Page1"] = new IntroToInferentialQuestionsPageInfo(null, 1, true, false);
                                        questionData.Pages["Page1"].Text = text;
                                        break;
                                    }
                                case "Page 2 text":
                                    {
                                        var text = questionItem["Text"] as string;
                                        if (!questionData.Pages.ContainsKey("Page2"))
                                            questionData.Pages["Page2"] = new IntroToInferentialQuestionsPageInfo(null, 2, true, false);
                                        questionData.Pages["Page2"].Text = text;
                                        break;
                                    }
                                case "Page 3 text":
                                    {
                                        var text = questionItem["Text"] as string;
                                        if (!questionData.Pages.ContainsKey("Page3"))
                                            questionData.Pages["Page3"] = new IntroToInferentialQuestionsPageInfo(null, 3, true, false);
                                        questionData.Pages["Page3"].Text = text;
                                        break;
                                    }
                                case "Read page 1 to student":
                                    {
                                        // Convert.ToBoolean takes a bool or a "true"/"false"
                                        // string in any letter case; any other string throws a
                                        // FormatException.
                                        var readPage = Convert.ToBoolean(questionItem["Text"]);
                                        if (!questionData.Pages.ContainsKey("Page1"))
                                            questionData.Pages["Page1"] = new IntroToInferentialQuestionsPageInfo(null, 1, true, false);
                                        questionData.Pages["Page1"].ReadPage = readPage;
                                        break;
                                    }
                                case "Read page 2 to student":
                                    {
                                        var readPage = Convert.ToBoolean(questionItem["Text"]);
                                        if (!questionData.Pages.ContainsKey("Page2"))
                                            questionData.Pages["Page2"] = new IntroToInferentialQuestionsPageInfo(null, 2, true, false);
                                        questionData.Pages["Page2"].ReadPage = readPage;
                                        break;
                                    }
                                case "Read page 3 to student":
                                    {
                                        var readPage = Convert.ToBoolean(questionItem["Text"]);
                                        if (!questionData.Pages.ContainsKey("Page3"))
                                            questionData.Pages["Page3"] = new IntroToInferentialQuestionsPageInfo(null, 3, true, false);
                                        questionData.Pages["Page3"].ReadPage = readPage;
                                        break;
                                    }
                                // Only page 1 has a show-text item; pages 2 and 3 keep whatever
                                // the page constructor sets.
                                case "Show Page 1 text":
                                    {
                                        var showText = Convert.ToBoolean(questionItem["Text"]);
                                        if (!questionData.Pages.ContainsKey("Page1"))
                                            questionData.Pages["Page1"] = new IntroToInferentialQuestionsPageInfo(null, 1, true, false);
                                        questionData.Pages["Page1"].ShowText = showText;
                                        break;
                                    }
                                case "Question Target Word":
                                    questionData.QuestionTargetWord = questionItem["Text"] as string;
                                    break;
                            }

                            break;
                        default:
                            // Any type other than 0, 1, 2 or 4, including 3 and negative values,
                            // stops parsing of the whole dataset with this exception instead of
                            // skipping the item.
                            throw new ArgumentOutOfRangeException($"QuestionItemType of {questionItemTypeInt} is not supported.");
                    }
                }
                // A question is added only after all its items have been processed, so a failed
                // item never leaves a partial question in the result, though the whole call still
                // fails.
                returnValue.QuestionDatas.Add(questionData);
            }
            return returnValue;
        }
    }
}
