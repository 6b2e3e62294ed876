/*
 * Reads one dataset from an injected dynamic data provider and turns it into a
 * SilabasRepasoDatasetData that holds one SilabasRepasoTargetData per question. The second
 * constructor first loads JSON into that shared provider. GetDatasetData then takes the dataset
 * number and walks each question's items. It matches each item's Description against fixed labels
 * and copies the item's Text into the matching target field.
 */
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.SilabasRepaso
{
    public class SilabasRepasoDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SilabasRepasoDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Use this constructor when the data is available as JSON.
        /// </summary>
        /// <param name="json">The JSON to read from.</param>
        public SilabasRepasoDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // Loads the JSON into the shared provider so that later GetDatasetData calls have data
            // to read.
            _dynamicDataProvider.LoadJson(json);
        }

        public SilabasRepasoDatasetData GetDatasetData(int dataset)
        {
            var dataset1 = _dynamicDataProvider.GetDatasetJson(dataset);
            // The stored number comes from the payload's own "Dataset" field, not from the
            // argument passed in.
            var dataset1Num = System.Convert.ToInt32(dataset1["Dataset"]);
            var datasetData = new SilabasRepasoDatasetData { DatasetNum = dataset1Num };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(dataset1["QuestionInfos"]);
            // With no question list, the result keeps only its number and an empty target list.
            if (questionInfos == null) return datasetData;

            foreach (var questionInfo in questionInfos)
            {
                var targetData = new SilabasRepasoTargetData();
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                // A question with no item list is skipped, so it adds no target entry.
                if (questionItems == null) continue;

                foreach (var questionItem in questionItems)
                {
                    var questionDescription = questionItem["Description"];
                    // Items whose Description matches no case are ignored, and a repeated label
                    // overwrites the earlier value. Because of "as string", the field stays null
                    // when Text is not a string.
                    switch (questionDescription.ToString())
                    {
                        case "Skill Name":
                            targetData.SkillName = questionItem["Text"] as string;
                            break;
                        case "Target Syllable":
                            targetData.TargetSyllable = questionItem["Text"] as string;
                            break;
                        case "Syllable Location":
                            targetData.SyllableLocation = questionItem["Text"] as string;
                            break;
                        case "Target Word":
                            targetData.TargetWord = questionItem["Text"] as string;
                            break;
                        case "Distractor One":
                            targetData.DistractorOne = questionItem["Text"] as string;
                            break;
                        case "Distractor Two":
                            targetData.DistractorTwo = questionItem["Text"] as string;
                            break;
                        case "Distractor Three":
                            targetData.DistractorThree = questionItem["Text"] as string;
                            break;
                    }
                }

                datasetData.TargetData.Add(targetData);
            }

            return datasetData;
        }
    }
}
