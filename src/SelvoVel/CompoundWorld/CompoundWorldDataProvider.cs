/*
 * Builds a CompoundWorldData for one dataset out of JSON held by an injected dynamic data
 * provider. The string constructor loads that JSON into the provider first, so GetDatasetData can
 * find the dataset in it. GetDatasetData reads the dataset number, then turns each entry under
 * "QuestionInfos" into one question object. It fills that object from the entry's "QuestionItems",
 * choosing the target field by the item's type code and, for the two custom-field types, by its
 * "Description" text. Items whose type or description matches no case are skipped.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex;
using ValneRex.Framework;

namespace SelvoVel.CompoundWorld
{
    public class CompoundWorldDataProvider
    {
        #region Fields

          private readonly IDynamicDataProvider _dynamicDataProvider;

        #endregion

        #region Constructors

        public CompoundWorldDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Delegates to the single-argument constructor so the field is set before LoadJson runs on
        /// it.
        /// </summary>
        public CompoundWorldDataProvider(string json,
                                         IDynamicDataProvider dynamicDataProvider)
        : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        /// <summary>
        /// Returns the dataset number alone, with an empty question list, when "QuestionInfos"
        /// gives no array; otherwise one question per entry, in source order.
        /// </summary>
        public CompoundWorldData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 accepts a number or numeric string here and throws on non-numeric
            // text.
            var datasetData = new CompoundWorldData
            {
                Dataset = Convert.ToInt32(datasetJson["Dataset"]),
            };

            var jsonOfTimeActivityTurnInfos = _dynamicDataProvider
                .ToArrayOfDictionaries(datasetJson["QuestionInfos"]);

            if (jsonOfTimeActivityTurnInfos == null)
                return datasetData;

            foreach (var activityElement in jsonOfTimeActivityTurnInfos)
            {
                // One question object per activity entry, added to the result even if none of its
                // items matched.
                var questionInfo = new CompoundWorldQuestionData();

                var jsonOfTimeQuestionInfoItems =
                    _dynamicDataProvider.ToArrayOfDictionaries(activityElement["QuestionItems"]);

                foreach (var questionInfoItem in jsonOfTimeQuestionInfoItems)
                {
                    var questionInfoItemType = questionInfoItem["QuestionItemType"];
                    // For example, an entry whose items have the types QuestionForm,
                    // CorrectAnswer, Distractor and Distractor gives one question with its form,
                    // its answer and two distractors, in that order.
                    switch (Convert.ToInt32(questionInfoItemType))
                    {
                        case (int)QuestionInfoItemType.QuestionForm:
                            // The "as string" cast gives null when the value is not a string, so a
                            // non-text value clears the field instead of throwing.
                            questionInfo.QuestionForm = questionInfoItem["Text"] as string;
                            break;
                        case (int)QuestionInfoItemType.CorrectAnswer:
                            questionInfo.CorrectAnswer = questionInfoItem["Text"] as string;
                            break;
                        case (int)QuestionInfoItemType.Distractor:
                            // Distractors accumulate, while every other field keeps only the last
                            // matching item's text.
                            var distractor = questionInfoItem["Text"] as string;
                            questionInfo.Distractors.Add(distractor);
                            break;
                        case (int)QuestionInfoItemType.WordCustomField:
                            // The Description values are matched exactly, including case and
                            // spacing, so "Target word" would fall to the default and be ignored.
                            switch (questionInfoItem["Description"] as string)
                            {
                                case "Target Sentence":
                                    questionInfo.TargetSentence = questionInfoItem["Text"] as string;
                                    break;

                                case "Target Word":
                                    questionInfo.TargetWord = questionInfoItem["Text"] as string;
                                    break;
                                
                                case "TargetBaseWord1":
                                    questionInfo.TargetBaseWord1 = questionInfoItem["Text"] as string;
                                    break;
                                
                                case "TargetBaseWord2":
                                    questionInfo.TargetBaseWord2 = questionInfoItem["Text"] as string;
                                    break;
                                
                                case "[Target word] is/are":
                                    questionInfo.TargetWordIs = questionInfoItem["Text"] as string;
                                    break;
                                
                                default:
                                    break;
                            }

                            break;

                        case (int)QuestionInfoItemType.SkillIdCustomField:
                            // Only the three listed skill descriptions are kept.
                            switch (questionInfoItem["Description"] as string)
                            {
                                case "Skill Name1":
                                    questionInfo.SkillName1 = questionInfoItem["Text"] as string;
                                    break;

                                case "Skill Name2":
                                    questionInfo.SkillName2 = questionInfoItem["Text"] as string;
                                    break;

                                case "Skill Name3":
                                    questionInfo.SkillName3 = questionInfoItem["Text"] as string;
                                    break;

                                default:
                                    break;
                            }

                            break;
                    }
                }
                datasetData.QuestionDatas.Add(questionInfo);
            }
            return datasetData;
        }
    }
}
