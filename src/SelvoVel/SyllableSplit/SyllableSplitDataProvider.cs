/*
 * Builds a SyllableSplitData for one dataset from loosely typed dictionaries held by an injected
 * dynamic data provider. The JSON constructor hands its text to that provider through LoadJson
 * before any read, while the other constructor relies on the provider having been filled
 * elsewhere. GetDatasetData walks each question's items and sends each item to a single field of a
 * question object, chosen by a numeric type code and, for most codes, a description string.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.SyllableSplit
{
    public class SyllableSplitDataProvider
    {
        /// <summary>
        /// The instance passed in is the same one LoadJson is called on and GetDatasetData later
        /// reads from.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;
        public SyllableSplitDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor runs first, so the field is already set when LoadJson is called
        /// on it; without the chaining that call would hit a null field.
        /// </summary>
        public SyllableSplitDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            this._dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Convert.ToInt32 accepts any convertible boxed value, so a stored long 5 or the string
        /// "5" both give Dataset = 5.
        /// </summary>
        public SyllableSplitData GetDatasetData(int dataset)
        {
            var dictDatasetData = this._dynamicDataProvider.GetDatasetJson(dataset);
            var dataOut = new SyllableSplitData { Dataset = Convert.ToInt32(dictDatasetData["Dataset"]) };
            var questionInfos = this._dynamicDataProvider.ToArrayOfDictionaries(dictDatasetData["QuestionInfos"]);

            // A null QuestionInfos returns the result with Dataset set and no questions added.
            if (questionInfos == null) return dataOut;

            foreach (var questionDictionary in questionInfos)
            {
                var questionData = new SyllableSplitQuestionData();

                var questionItems = this._dynamicDataProvider.ToArrayOfDictionaries(questionDictionary["QuestionItems"]);

                // Items are applied in order, so if two items share the same type and description,
                // such as two "Syllable1" entries, the later text overwrites the earlier one.
                foreach (var questionItemDictionary in questionItems)
                {
                    var questionItemType = questionItemDictionary["QuestionItemType"];

                    // Type codes other than 0, 1, 3, 4, 6 and 7 match no case and are skipped
                    // without error, as are descriptions not listed under a matched code.
                    switch (Convert.ToInt32(questionItemType))
                    {
                        case 0: // Target word
                            // The as cast yields null when Text holds a non-string value, so a
                            // stored number 12 leaves the field null rather than "12".
                            questionData.TargetWord = questionItemDictionary["Text"] as string;
                            break;
                        case 1: // Syllables
                            switch (questionItemDictionary["Description"] as string)
                            {
                                case "Syllable1":
                                    questionData.Syllable1 = questionItemDictionary["Text"] as string;
                                    break;
                                case "Syllable2":
                                    questionData.Syllable2 = questionItemDictionary["Text"] as string;
                                    break;
                            }
                            break;
                        case 3: // Distractors
                            switch (questionItemDictionary["Description"] as string)
                            {
                                case "Distractor1":
                                    questionData.Distractor1 = questionItemDictionary["Text"] as string;
                                    break;
                                case "Distractor2":
                                    questionData.Distractor2 = questionItemDictionary["Text"] as string;
                                    break;
                            }
                            break;
                        // Under this code the description alone selects among feedback sentences,
                        // highlight letters and target sentences.
                        case 4: // Feedback Sentence
                            switch (questionItemDictionary["Description"] as string)
                            {
                                case "FeedbackSentence1":
                                    questionData.FeedbackSentence1 = questionItemDictionary["Text"] as string;
                                    break;
                                case "FeedbackSentence2":
                                    questionData.FeedbackSentence2 = questionItemDictionary["Text"] as string;
                                    break;
                                case "FeedbackSentence3":
                                    questionData.FeedbackSentence3 = questionItemDictionary["Text"] as string;
                                    break;
                                case "HighlightLetters1":
                                    questionData.HighlightLetters1 = questionItemDictionary["Text"] as string;
                                    break;
                                case "HighlightLetters2":
                                    questionData.HighlightLetters2 = questionItemDictionary["Text"] as string;
                                    break;
                                case "HighlightLetters3":
                                    questionData.HighlightLetters3 = questionItemDictionary["Text"] as string;
                                    break;
                                case "TargetSentence1":
                                    questionData.TargetSentence1 = questionItemDictionary["Text"] as string;
                                    break;
                                case "TargetSentence2":
                                    questionData.TargetSentence2 = questionItemDictionary["Text"] as string;
                                    break;
                            }

                            break;
                        case 6: // Skill names
                            switch (questionItemDictionary["Description"] as string)
                            {
                                case "SkillNameSplit":
                                    questionData.SkillNameSplit = questionItemDictionary["Text"] as string;
                                    break;
                                case "SkillNameIdentify":
                                    questionData.SkillNameIdentify = questionItemDictionary["Text"] as string;
                                    break;
                            }
                            break;
                        // Each question object keeps its own copy of the dataset name, taken from
                        // that question's items rather than from the dataset level.
                        case 7: // DatasetName
                            questionData.DatasetName = questionItemDictionary["Text"] as string;
                            break;
                    }
                }
                // Every question is added even if none of its items matched, so the output keeps
                // one entry per QuestionInfos element, in the same order.
                dataOut.QuestionDatas.Add(questionData);
            }
            return dataOut;
        }
    }
}
