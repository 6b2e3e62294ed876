/*
 * Builds a BouncyBlendsData from one dataset held by an IDynamicDataProvider. Either constructor
 * shares the provider, and the JSON overload loads its text into it first, so GetDatasetData can
 * read from it. GetDatasetData reads the dataset number, then walks each entry in QuestionInfos
 * and maps its QuestionItems into one question object by their Description.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.BouncyBlends
{
    public class BouncyBlendsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public BouncyBlendsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The JSON is loaded into the shared provider at construction, so later GetDatasetData
        /// calls read from that loaded content.
        /// </summary>
        public BouncyBlendsDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public BouncyBlendsData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            var bbData = new BouncyBlendsData
                         {
                             Dataset = Convert.ToInt32(datasetJson["Dataset"])
                         };

            // If no data set has been loaded at all - there are no items or questions
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // A missing question list yields null rather than an empty BouncyBlendsData, so
            // callers must check for null.
            if (questionInfos == null) return null;

            foreach (var questionInfo in questionInfos)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);

                var bbQuestionData = new BouncyBlendsQuestionData();
                foreach (var questionItem in questionItems)
                {
                    // Description selects the field to fill. Unmatched descriptions are ignored,
                    // and a non-string Text becomes null through the as cast.
                    switch (questionItem["Description"] as string)
                    {
                        case "SkillName":
                            bbQuestionData.Skill = questionItem["Text"] as string;
                            break;
                        case "TargetWord":
                            bbQuestionData.TargetWord = questionItem["Text"] as string;
                            break;
                        case "Distractor1":
                            // Each distractor goes to the index taken from its name. If items
                            // arrive in order 1 to 4, they fill positions 0 to 3.
                            bbQuestionData.Distractors.Insert(0, questionItem["Text"] as string);
                            break;
                        case "Distractor2":
                            bbQuestionData.Distractors.Insert(1, questionItem["Text"] as string);
                            break;
                        case "Distractor3":
                            bbQuestionData.Distractors.Insert(2, questionItem["Text"] as string);
                            break;
                        case "Distractor4":
                            bbQuestionData.Distractors.Insert(3, questionItem["Text"] as string);
                            break;
                        case "MaxTime":
                            // The four time fields are multiplied by 1000, so a Text of "5"
                            // becomes 5000. AdjustmentFreq is stored unscaled.
                            bbQuestionData.TimeData.Max = Convert.ToInt32(questionItem["Text"]) * 1000;
                            break;
                        case "MinTime":
                            bbQuestionData.TimeData.Min = Convert.ToInt32(questionItem["Text"]) * 1000;
                            break;
                        case "StartTime":
                            bbQuestionData.TimeData.Start = Convert.ToInt32(questionItem["Text"]) * 1000;
                            break;
                        case "Adjustment":
                            bbQuestionData.TimeData.Adjustment = Convert.ToInt32(questionItem["Text"]) * 1000;
                            break;
                        case "AdjustmentFreq":
                            bbQuestionData.TimeData.AdjustmentFrequency = Convert.ToInt32(questionItem["Text"]);
                            break;
                    }
                }

                // Every question is added, even one whose items matched no case, leaving its
                // fields at their defaults.
                bbData.Questions.Add(bbQuestionData);
            }


            return bbData;
        }
    }
}
