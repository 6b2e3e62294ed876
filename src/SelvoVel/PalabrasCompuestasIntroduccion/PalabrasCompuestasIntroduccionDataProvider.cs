/*
 * Turns one dataset from a dynamic-data JSON source into a typed object that holds a dataset
 * number and a list of word entries. The constructor either takes a ready IDynamicDataProvider or
 * first loads JSON into it. GetDatasetData reads the dataset row and walks its QuestionInfos
 * array. For each info it walks the QuestionItems array, storing each item's Text in the
 * word-entry field named by its Description.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PalabrasCompuestasIntroduccion
{
    public class PalabrasCompuestasIntroduccionDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public PalabrasCompuestasIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor so the provider is stored before LoadJson is called on
        /// it; later GetDatasetData calls read from this JSON.
        /// </summary>
        public PalabrasCompuestasIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Get dataset at index
        /// </summary>
        public PalabrasCompuestasIntroduccionDatasetData GetDatasetData(int dataset)
        {
            var rows = _dynamicDataProvider.GetDatasetJson(dataset);

            // each dataset has an object representing a page (dynamicData)
            int currentDs = Convert.ToInt32(rows["Dataset"]);

            // WordData starts as an empty list, so a dataset with no usable QuestionInfos returns
            // an empty list rather than null.
            var datadataset = new PalabrasCompuestasIntroduccionDatasetData()
            {
                DatasetNum = currentDs,
                WordData = new System.Collections.Generic.List<PalabrasCompuestasIntroduccionWordData>()
            };

            // array in dynamicData
            var pagerows = _dynamicDataProvider.ToArrayOfDictionaries(rows["QuestionInfos"]);
            if (pagerows != null)
            {
                foreach (var pagerow in pagerows)
                {
                    var data = new PalabrasCompuestasIntroduccionWordData();

                    // array in dynamicData
                    var qidarray = _dynamicDataProvider.ToArrayOfDictionaries(pagerow["QuestionItems"]);
                    if (qidarray != null)
                    {
                        foreach (var qid in qidarray)
                        {
                            var description = qid["Description"];
                            var qItem = description.ToString();
                            // Descriptions that match none of the five cases are ignored. A
                            // repeated description overwrites the earlier Text, and `as String`
                            // yields null when Text is not a string.
                            switch (qItem)
                            {
                                case "Skill Name 1":
                                    data.SkillNameParts = qid["Text"] as String;
                                    break;
                                case "Skill Name 2":
                                    data.SkillNameMeaning = qid["Text"] as String;
                                    break;
                                case "Target Word":
                                    data.TargetWord = qid["Text"] as String;
                                    break;
                                case "First Word Part":
                                    data.FirstWordPart = qid["Text"] as String;
                                    break;
                                case "Second Word Part":
                                    data.SecondWordPart = qid["Text"] as String;
                                    break;
                            }
                        }
                        // An entry is added only when its QuestionItems array is non-null. An
                        // empty array still adds an entry with every field null. For example, two
                        // QuestionInfos where the second has no QuestionItems give one entry.
                        datadataset.WordData.Add(data);
                    }
                }
            }

            return datadataset;
        }


    }
}
