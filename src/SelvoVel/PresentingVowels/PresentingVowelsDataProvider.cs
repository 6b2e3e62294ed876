/*
 * Builds a PresentingVowelsData object from one dataset held by a dynamic JSON provider. The
 * provider is used as given, or the second constructor first loads a JSON string into it.
 * GetDatasetData reads the dataset's JSON and walks each question's items. It sorts them by
 * numeric item type into a target letter description, target words and a target sound.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.PresentingVowels
{
    public class PresentingVowelsDataProvider
    {
         private readonly IDynamicDataProvider _dynamicDataProvider;
        public PresentingVowelsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }
        /// <summary>
        /// Chains to the first constructor, so the field is set before LoadJson is called on it.
        /// </summary>
        public PresentingVowelsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        public PresentingVowelsData GetDatasetData(int dataset)
        {
            var jsonObject = _dynamicDataProvider.GetDatasetJson(dataset);

            var datasetData = new PresentingVowelsData
            {
                Dataset = jsonObject["Dataset"] as string
            };
        
            // If this is null, the loop is skipped and the result carries only its Dataset value.
            var questionItemInfos = _dynamicDataProvider.ToArrayOfDictionaries(jsonObject["QuestionInfos"]);
            if (questionItemInfos != null)                
                foreach (var questionInfo in questionItemInfos)
                {
                    var questionData = new PresentingVowelsQuestionData();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    // A question with no item list is never added, so QuestionDatas can end up
                    // shorter than QuestionInfos.
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var questionItemType = questionItem["QuestionItemType"];
                            // Item types other than 0, 2 and 4 are ignored. For types 0 and 4, a
                            // later matching item overwrites the text of an earlier one.
                            switch (Convert.ToInt32(questionItemType))
                            {
                                case 0:
                                    questionData.TargetLetterDescription = questionItem["Text"] as string;
                                    break;
                                case 2:
                                    var description = questionItem["Description"] as string;
                                    // Only these three descriptions are read, and any with the
                                    // text "n/a" is skipped. For example, graphics 1 and 3 with
                                    // words and graphic 2 set to "n/a" give two target words.
                                    if (description == "TargetGraphic1" || description == "TargetGraphic2" ||
                                        description == "TargetGraphic3")
                                    {
                                        string text = questionItem["Text"] as string;
                                        if (text != "n/a")
                                            questionData.TargetWords.Add(text);
                                    }
                                    break;
                                case 4:
                                    if (questionItem["Description"] as string == "TargetSound")
                                        questionData.TargetSound = questionItem["Text"] as string;
                                    break;
                            }
                        }
                        datasetData.QuestionDatas.Add(questionData);
                    }
                }
            return datasetData;
        }
    }
}
