/*
 * Builds a RimasPracticaDatasetData from JSON held by an IDynamicDataProvider. The two-argument
 * constructor loads the JSON into the provider first; the one-argument constructor expects a
 * provider that already holds it. GetDatasetData reads the dataset number, then walks each
 * question info's question items. Each item's Text goes into one RimasPracticaData field, chosen
 * by the item's Description, and one data object is added per question info.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.RimasPractica
{
    public class RimasPracticaDataProvider
    {
        #region Implementation

        private readonly IDynamicDataProvider _dynamicDataProvider;

        public RimasPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first, so the field is assigned before LoadJson is
        /// called on it.
        /// </summary>
        public RimasPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        #region Data Getters

        /// <summary>
        /// Convenience method that fetches all info regarding the current dataset.
        /// </summary>
        public RimasPracticaDatasetData GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);

            // The stored dataset number comes from the JSON's "Dataset" entry, not from the
            // dataset argument.
            var newDataset = Convert.ToInt32(data["Dataset"]);

            var datasetData = new RimasPracticaDatasetData { DatasetNum = newDataset };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(data["QuestionInfos"]);

            if (questionInfos != null)
            {
                foreach (Dictionary<string, object> questionInfo in questionInfos)
                {
                    var rhymeData = new RimasPracticaData();

                    var questionitems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    // A question info whose items convert to null adds no entry, so Data can end
                    // up shorter than QuestionInfos.
                    if (questionitems != null)
                    {
                        foreach (Dictionary<string, object> questionitem in questionitems)
                        {
                            var type = questionitem["Description"];
                            // Descriptions must match exactly, including case. Unknown
                            // descriptions are ignored, and a repeated description overwrites the
                            // earlier text. The `as string` cast yields null when Text is not a
                            // string.
                            switch (type.ToString())
                            {
                                case "Rhyme":
                                    rhymeData.Rhyme = questionitem["Text"] as string;
                                    break;
                                case "Rhyme (English)":
                                    rhymeData.RhymeEng = questionitem["Text"] as string;
                                    break;
                                case "Match":
                                    rhymeData.Match = questionitem["Text"] as string;
                                    break;
                                case "Match (English)":
                                    rhymeData.MatchEng = questionitem["Text"] as string;
                                    break;
                                case "Distractor 1":
                                    rhymeData.Distractor1 = questionitem["Text"] as string;
                                    break;
                                case "Distractor 1 (English)":
                                    rhymeData.Distractor1Eng = questionitem["Text"] as string;
                                    break;
                                case "Distractor 2":
                                    rhymeData.Distractor2 = questionitem["Text"] as string;
                                    break;
                                case "Distractor 2 (English)":
                                    rhymeData.Distractor2Eng = questionitem["Text"] as string;
                                    break;
                                case "Skill Name":
                                    rhymeData.SkillName = questionitem["Text"] as string;
                                    break;
                            }
                        }
                        // Added even when no description matched, in which case every field keeps
                        // its default.
                        datasetData.Data.Add(rhymeData);
                    }
                }
            }

            return datasetData;
        }
        #endregion
    }
}
