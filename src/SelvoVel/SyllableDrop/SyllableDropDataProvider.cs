/*
 * Builds a SyllableDropData object from the dataset JSON held by a dynamic data provider, with one
 * question entry per question record. The second constructor loads JSON into the provider first.
 * GetDatasetData then reads the dataset dictionary, its QuestionInfos list and each question's
 * QuestionItems, mapping item types by number onto question fields.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.SyllableDrop
{
    public class SyllableDropDataProvider
    {
        readonly IDynamicDataProvider _dynamicDataProvider;

        public SyllableDropDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider as soon as it is stored, so GetDatasetData can be
        /// called on the new instance without a separate load step.
        /// </summary>
        public SyllableDropDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SyllableDropData GetDatasetData(int dataset)
        {
            var dictionary = _dynamicDataProvider.GetDatasetJson(dataset);
            var sDatum = new SyllableDropData { Dataset = Convert.ToInt32(dictionary["Dataset"]) };
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(dictionary["QuestionInfos"]);
            // With no question list, the result carries only the dataset number and no added
            // questions.
            if (questions == null)
                return sDatum;
            foreach (Dictionary<string, object> question in questions)
            {
                var qData = new SyllableDropQuestionData();
                var qItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                foreach (Dictionary<string, object> item in qItems)
                {
                    var itemType = item["QuestionItemType"];
                    // Item types not listed here are skipped. If a type appears twice in one
                    // question, the later text replaces TargetWord, CorectAnswer or SkillName,
                    // while each type 3 item adds one more distractor.
                    switch (Convert.ToInt32(itemType))
                    {
                        case 0: //SyllableDropItemTypeEnum.SoundSegment
                            qData.TargetWord = item["Text"] as string;
                            break;
                        case 1: //SyllableDropItemTypeEnum.CorrectAnswer
                            int intPrompt;
                            // Text that is not a string, or not an integer such as "two", is
                            // ignored and leaves the answer unchanged.
                            if (int.TryParse(item["Text"] as string, out intPrompt))
                                qData.CorectAnswer = intPrompt;
                            break;
                        case 3: //SyllableDropItemTypeEnum.IncorrectAnswer
                            int distractor;
                            if (int.TryParse(item["Text"] as string, out distractor))
                                qData.Distractors.Add(distractor);
                            break;
                        case 6: //SyllableDropItemTypeEnum.MethodNames
                            qData.SkillName = item["Text"] as string;
                            break;
                    }
                }
                sDatum.QuestionDatas.Add(qData);
            }

            return sDatum;
        }
    }
}
