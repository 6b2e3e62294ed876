/*
 * Builds a VowelExplorerData record for one dataset out of JSON held by an injected dynamic data
 * provider. The provider returns the dataset as a keyed object and turns nested arrays into
 * dictionary arrays. GetDatasetData walks each question entry and maps every item's numeric type
 * onto a field of a question record. It then gathers those records under the dataset number. The
 * JSON constructor loads its text into the provider before any lookup.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.VowelExplorer
{
    public class VowelExplorerDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VowelExplorerDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            
        }
        public VowelExplorerDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            // The chained constructor has already run, so the field is set before LoadJson is
            // called on it.
            _dynamicDataProvider.LoadJson(json);
        }

        public VowelExplorerData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var vowelExplorerData = new VowelExplorerData() {Dataset = Convert.ToInt32(datasetJson["Dataset"])};
            var arrayOfDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // When QuestionInfos converts to null, the result carries only its Dataset number.
            if (arrayOfDictionaries != null)
                foreach (var d in arrayOfDictionaries)
                {
                    var questionData = new VowelExplorerQuestionData();
                    questionData.QuestionNumber = Convert.ToInt32(d["QuestionNumber"]);
                    Dictionary<string, object>[] questionItems = _dynamicDataProvider.ToArrayOfDictionaries(d["QuestionItems"]);
                    
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var typeAsObject = questionItem["QuestionItemType"];
                            // Convert.ToInt32 turns a null type into 0, which matches no case.
                            // Such items and any other unlisted types are skipped. A later item of
                            // the same type overwrites the value set by an earlier one.
                            switch (Convert.ToInt32(typeAsObject))
                            {
                                case 2:
                                    questionData.Target = questionItem["Text"] as string;
                                    break;
                                case 3:
                                    string distractorText = questionItem["Text"] as string;

                                    // Only the exact text "n/a" is dropped; any other text, null
                                    // included, is added.
                                    if ( distractorText != "n/a")
                                               questionData.Distractors.Add(distractorText);
                                    break;
                                case 4:
                                    // Descriptions other than these three names leave the item
                                    // unused.
                                    switch (questionItem["Description"] as string)
                                    {
                                        case "QuestionLevel":
                                            questionData.QuestionLevel = Convert.ToInt32(questionItem["Text"]);
                                            break;
                                        case "TargetSound":
                                            questionData.TargetSound = questionItem["Text"] as string;
                                            break;
                                        case "IsDemo":
                                            // Convert.ToBoolean reads text such as "True" or
                                            // "false" regardless of case, and null gives false.
                                            questionData.IsDemo = Convert.ToBoolean(questionItem["Text"]);
                                            break;    
                                    }
                                    break;
                                case 6:
                                    questionData.SkillName = questionItem["Text"] as string;
                                    break;
                            }
                        }
                        // This add sits inside the null check, so a question whose QuestionItems
                        // converts to null is left out entirely.
                        vowelExplorerData.QuestionDatas.Add(questionData);
                    }
                }
            return vowelExplorerData;
        }
    }
}
