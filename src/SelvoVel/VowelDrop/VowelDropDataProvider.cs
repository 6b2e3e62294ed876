/*
 * Builds a VowelDropData for one dataset number from JSON held by an injected dynamic data
 * provider. Each entry of the dataset's "QuestionInfos" array becomes a TargetVowel, filled from
 * its "QuestionItems" according to each item's type code.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VowelDrop
{
    public class VowelDropDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VowelDropDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }
        /// <summary>
        /// Loads the JSON into the shared provider, so later GetDatasetData calls read it; the
        /// single-argument constructor expects the provider to be loaded already.
        /// </summary>
        public VowelDropDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this (dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        public VowelDropData GetDatasetData(int dataset)
        {
            var jsonDataset = _dynamicDataProvider.GetDatasetJson(dataset);
            // The result's Dataset comes from the JSON's own "Dataset" value, not from the
            // requested number.
            int id = Convert.ToInt32(jsonDataset["Dataset"]);
            VowelDropData data = new VowelDropData()
            {
                Dataset = id
            };
            Dictionary<string, object>[] questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(jsonDataset["QuestionInfos"]);
            // When "QuestionInfos" converts to null, only Dataset is set and no target vowels are
            // added.
            if (questionInfos != null)
            {
                foreach (var question in questionInfos)
                {
                    VowelDropData.TargetVowel targetVowels = new VowelDropData.TargetVowel();
                    targetVowels.VowelNumber = Convert.ToInt32(question["QuestionNumber"]);
                    Dictionary<string, object>[] questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    // A question whose "QuestionItems" converts to null is skipped and never added
                    // to TargetVowels.
                    if (questionItems != null)
                    {
                        foreach (var item in questionItems)
                        {
                            object questionItemType = item["QuestionItemType"];
                            switch (Convert.ToInt32(questionItemType))
                            {
                                case (int)VowelDropData.PROPERTY_TYPE.TARGET_VOWEL:
                                    // A later TARGET_VOWEL item replaces an earlier one, and a
                                    // non-string Text becomes null through the as cast.
                                    targetVowels.Vowel =  item["Text"] as string;
                                    break;
                                case (int)VowelDropData.PROPERTY_TYPE.WORD:
                                    // WORD items fill Word1 to Word4 in order; for words A, B, C,
                                    // D, E, Word4 ends as E because each extra word overwrites it.
                                    if (targetVowels.Word1 == null)
                                        targetVowels.Word1 = item["Text"] as string;
                                    else if (targetVowels.Word2 == null)
                                        targetVowels.Word2 = item["Text"] as string;
                                    else if (targetVowels.Word3 == null)
                                        targetVowels.Word3 = item["Text"] as string;
                                    else
                                        targetVowels.Word4 = item["Text"] as string;
                                    break;
                                case (int)VowelDropData.PROPERTY_TYPE.PATTERN:
                                    targetVowels.Pattern = item["Text"] as string;
                                    break;
                                 case (int)VowelDropData.PROPERTY_TYPE.SKILL:
                                    targetVowels.SkillName = item["Text"] as string;
                                    break;
                                // Item types other than the four handled codes are ignored.
                                default:
                                    break;
                            }
                        }
                        data.TargetVowels.Add(targetVowels);
                    }
                }
            }

            return data;
        }
    }
}
